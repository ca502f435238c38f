/*
 * Runs action 1 for system SysXmlTeste and checks that each pending histArrecadacao entry is
 * posted as XML to the collection service. Each entry must be stamped with the service's reply,
 * and the run must be audited as completed.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    [Collection("program")]
    public class XmlPrescompTests
    {
        [Fact]
        public void EachPendingEntryIsSentAndMarkedWithTheReply()
        {
            // The service address and token must match instituicoes.json, which lists institution
            // 321 with token tk-prescomp.
            var servico = "http://127.0.0.1:" + StandIns.Port("COLLECTION_PORT", 5084) + "/arrecadacao";
            File.WriteAllText(Path.Combine(StandIns.DataOf("CollectionStandIn"), "instituicoes.json"), "[{\"instituicao\": 321, \"token\": \"tk-prescomp\"}]");
            StandIns.Exec("BDContas", "DELETE FROM CONTROLETELAS WHERE Sistema = 'SysXmlTeste'");
            // Indices 11 to 13 of screen GerarArqBDA hold the URL, the token and the institution
            // the program reads.
            foreach (var (indice, valor) in new[] { (11, servico), (12, "tk-prescomp"), (13, "321") })
                StandIns.Exec("BDContas", "INSERT INTO CONTROLETELAS (Sistema, Tela, Indice, Valor) VALUES ('SysXmlTeste', 'GerarArqBDA', @i, @v)", ("@i", indice), ("@v", valor));
            StandIns.Exec("BDContas", "DELETE FROM histArrecadacao");
            // Three entries, more than the two connections kept per host; the third is the same as
            // the first, which the service already holds then.
            foreach (var valor in new[] { 1234.5m, 10m, 1234.5m })
                StandIns.Exec("BDContas", "INSERT INTO histArrecadacao (AnoCompetencia, CodContabil, vlrLancto, dtaLancto, codConta, tipo, historico, Situacao) VALUES (2024, '4.1.2.1', @v, @d, '77', 0, 'x', 'I')",
                    ("@v", valor), ("@d", new DateTime(2024, 3, 5)));

            var boxes = Ui.Run(Ui.Args("1", "SysXmlTeste", "TOKEN-TORVADEX"));

            // A successful run shows no box.
            Assert.Empty(boxes);
            var linhas = StandIns.Query("BDContas", "SELECT Situacao, codigoMensagem, mensagem, xmlEnvio, dtEnvio FROM histArrecadacao ORDER BY Indice");
            Assert.Equal(new[] { "E", "E", "E" }, linhas.Select(l => ((string)l["Situacao"]).Trim()));
            // The codes are 0, 0 and 3: the service refuses the repeat of the first entry, yet it
            // is still marked E, with the refusal text in mensagem.
            Assert.Equal(new object[] { 0, 0, 3 }, linhas.Select(l => l["codigoMensagem"]));
            Assert.StartsWith("Lançamento já recebido", (string)linhas[2]["mensagem"]);
            Assert.NotNull(linhas[0]["dtEnvio"]);
            var recebidos = Directory.GetFiles(Path.Combine(StandIns.DataOf("CollectionStandIn"), "recebidos")).OrderBy(f => f).ToList();
            // Only the two accepted entries are saved as files.
            Assert.Equal(2, recebidos.Count);
            var recebido = recebidos[0];
            // The saved body equals xmlEnvio, so that column must keep exactly what was sent.
            Assert.Equal(linhas[0]["xmlEnvio"], File.ReadAllText(recebido));
            // The value 1234.5 must be written with two decimals and the date as dd/MM/yyyy, with
            // lines ending in CRLF.
            Assert.Contains("<vlrLancto>1234.50</vlrLancto>\r\n<dtaLancto>05/03/2024</dtaLancto>", File.ReadAllText(recebido));
            var auditoria = StandIns.Query("BDContas", "SELECT Auditoria FROM auditoria WHERE Sistema = 'SysXmlTeste' AND Operacao = 485");
            // Earlier audit rows for this operation may remain because the table is never cleared,
            // so only the newest row is checked for the completion text.
            Assert.Equal("$XML_PRESCOMP - #CONCLUÍDO#", auditoria.Last()["Auditoria"]);
        }
    }
}
