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
            var servico = "http://127.0.0.1:" + StandIns.Port("COLLECTION_PORT", 5084) + "/arrecadacao";
            File.WriteAllText(Path.Combine(StandIns.DataOf("CollectionStandIn"), "instituicoes.json"), "[{\"instituicao\": 321, \"token\": \"tk-prescomp\"}]");
            StandIns.Exec("BDContas", "DELETE FROM CONTROLETELAS WHERE Sistema = 'SysXmlTeste'");
            foreach (var (indice, valor) in new[] { (11, servico), (12, "tk-prescomp"), (13, "321") })
                StandIns.Exec("BDContas", "INSERT INTO CONTROLETELAS (Sistema, Tela, Indice, Valor) VALUES ('SysXmlTeste', 'GerarArqBDA', @i, @v)", ("@i", indice), ("@v", valor));
            StandIns.Exec("BDContas", "DELETE FROM histArrecadacao");
            // The second entry is the same as the first, which the service already holds then.
            for (int i = 0; i < 2; i++)
                StandIns.Exec("BDContas", "INSERT INTO histArrecadacao (AnoCompetencia, CodContabil, vlrLancto, dtaLancto, codConta, tipo, historico, Situacao) VALUES (2024, '4.1.2.1', 1234.5, @d, '77', 0, 'x', 'I')",
                    ("@d", new DateTime(2024, 3, 5)));

            var boxes = Ui.Run(Ui.Args("1", "SysXmlTeste", "TOKEN-TORVADEX"));

            Assert.Empty(boxes);
            var linhas = StandIns.Query("BDContas", "SELECT Situacao, codigoMensagem, mensagem, xmlEnvio, dtEnvio FROM histArrecadacao ORDER BY Indice");
            Assert.Equal(new[] { "E", "E" }, linhas.Select(l => ((string)l["Situacao"]).Trim()));
            Assert.Equal(new object[] { 0, 3 }, linhas.Select(l => l["codigoMensagem"]));
            Assert.StartsWith("Lançamento já recebido", (string)linhas[1]["mensagem"]);
            Assert.NotNull(linhas[0]["dtEnvio"]);
            var recebido = Assert.Single(Directory.GetFiles(Path.Combine(StandIns.DataOf("CollectionStandIn"), "recebidos")));
            Assert.Equal(linhas[0]["xmlEnvio"], File.ReadAllText(recebido));
            Assert.Contains("<vlrLancto>1234.50</vlrLancto>\r\n<dtaLancto>05/03/2024</dtaLancto>", File.ReadAllText(recebido));
            var auditoria = StandIns.Query("BDContas", "SELECT Auditoria FROM auditoria WHERE Sistema = 'SysXmlTeste' AND Operacao = 485");
            Assert.Equal("$XML_PRESCOMP - #CONCLUÍDO#", auditoria.Last()["Auditoria"]);
        }
    }
}
