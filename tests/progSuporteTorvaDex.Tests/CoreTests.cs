/*
 * Checks, for several action codes given to Ui.Args, what Ui.Run returns and what is left in
 * BDContas. The actions covered are the connection test, the empty run and its session log, the
 * hidden API password in the start log, the SQL command queue and the PIX code written into bills.
 * Each test first seeds its own rows through StandIns, then calls Ui.Run once and reads the tables
 * afterwards. A PIX test must call Pix before the run, because Pix replaces the CONTROLE_PIX
 * settings that the code is built from.
 */
using System;
using System.Linq;
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so every class in "program" takes
    /// its turn with the shared database and folders.
    /// </summary>
    [Collection("program")]
    public class CoreTests
    {
        [Fact]
        public void ConnectionTestConnectsToTheAccountsDatabase()
        {
            var boxes = Ui.Run(Ui.Args("-1"));
            // Two strings come back, and the second must carry the connection string, with
            // BDContas as its catalog.
            Assert.Equal(2, boxes.Count);
            Assert.StartsWith("Conectado a: ", boxes[1]);
            Assert.Contains("Initial Catalog=BDContas", boxes[1]);
        }

        [Fact]
        public void NoJobSaysSoAndLogsTheRun()
        {
            var boxes = Ui.Run(Ui.Args("0"));
            Assert.Equal(new[] { "Nenhum programa de suporte selecionado!\nOperação finalizada." }, boxes);
            // The session id of the latest empty run is found by its log line. Every line of that
            // session is then read in insertion order, so the first is the start line and the last
            // is the end line.
            var sessao = StandIns.Query("BDContas", "SELECT idSessao FROM tbLOG_progSuporteTorvaDex WHERE dsLog = '0 - Nenhum programa de suporte selecionado'").Last()["idSessao"];
            var logs = StandIns.Query("BDContas", "SELECT dsLog FROM tbLOG_progSuporteTorvaDex WHERE idSessao = '" + sessao + "' ORDER BY cdLOG_progSuporteTorvaDex")
                .Select(r => (string)r["dsLog"]).ToList();
            // The start line shows the server, database and user, but the database password only
            // as ****. Text after N is not checked.
            Assert.StartsWith("Inicializacao: " + StandIns.SqlServer + " BDContas sa **** N", logs[0]);
            Assert.Equal("Fim da execucao", logs.Last());
        }

        [Fact]
        public void StartLogHidesTheApiPassword()
        {
            // The second argument is split by underscores. Its second field holds the password,
            // which the start log must show as **** while the other fields stay as given.
            Ui.Run(Ui.Args("3", "integracao_senha-integracao_" + StandIns.FieldApi + "_01/1999/0001_7"));

            var inicio = (string)StandIns.Query("BDContas", "SELECT dsLog FROM tbLOG_progSuporteTorvaDex WHERE dsLog LIKE 'Inicializacao:%' ORDER BY cdLOG_progSuporteTorvaDex").Last()["dsLog"];
            Assert.Contains(" 3 integracao_****_" + StandIns.FieldApi + "_01/1999/0001_7", inicio);
            Assert.DoesNotContain("senha-integracao", inicio);
        }

        [Fact]
        public void QueueSkipsAnIdWithNoRowAndRunsTheNext()
        {
            StandIns.Exec("BDContas", "CREATE TABLE tbFilaSemLinha (nome VARCHAR(20))");
            StandIns.Exec("BDContas", "INSERT INTO tbProgSuporteTorvaDexFilaSQL (dsComando, dtInclusao) VALUES ('INSERT INTO tbFilaSemLinha (nome) VALUES (''executado'')', @d)", ("@d", DateTime.Now));
            // The highest id is the command just queued.
            var id = (int)StandIns.Query("BDContas", "SELECT MAX(idProgSuporteTorvaDexFilaSQL) id FROM tbProgSuporteTorvaDexFilaSQL")[0]["id"];

            // Id plus 1000 has no queue row. It comes first in the '+' list, so the run must skip
            // it and still execute the real command that follows.
            Ui.Run(Ui.Args("17", (id + 1000) + "+" + id));

            Assert.Equal("executado", StandIns.Query("BDContas", "SELECT nome FROM tbFilaSemLinha").Single()["nome"]);
        }

        [Fact]
        public void QueueRunsEachCommandAndKeepsTheOneThatFails()
        {
            StandIns.Exec("BDContas", "CREATE TABLE tbFilaTeste (nome VARCHAR(20))");
            int Enfileira(string comando)
            {
                StandIns.Exec("BDContas", "INSERT INTO tbProgSuporteTorvaDexFilaSQL (dsComando, dtInclusao) VALUES (@c, @d)", ("@c", comando), ("@d", DateTime.Now));
                return (int)StandIns.Query("BDContas", "SELECT MAX(idProgSuporteTorvaDexFilaSQL) id FROM tbProgSuporteTorvaDexFilaSQL")[0]["id"];
            }
            int ok = Enfileira("INSERT INTO tbFilaTeste (nome) VALUES ('executado')");
            // The second command names a table that does not exist, so it fails when executed.
            int falha = Enfileira("INSERT INTO tabelaQueNaoExiste (nome) VALUES ('x')");

            Ui.Run(Ui.Args("17", ok + "+" + falha));

            Assert.Equal("executado", StandIns.Query("BDContas", "SELECT nome FROM tbFilaTeste").Single()["nome"]);
            // Only the failing command is left in the queue, now stamped with its execution time
            // and the database error text. The command that succeeded is gone.
            var fila = StandIns.Query("BDContas", "SELECT * FROM tbProgSuporteTorvaDexFilaSQL WHERE idProgSuporteTorvaDexFilaSQL IN (" + ok + ", " + falha + ")");
            var restante = Assert.Single(fila);
            Assert.Equal(falha, restante["idProgSuporteTorvaDexFilaSQL"]);
            Assert.NotNull(restante["dtExecucao"]);
            Assert.Contains("tabelaQueNaoExiste", (string)restante["dsMensagemErroExecucao"]);
        }

        [Fact]
        public void PixWritesTheBrCodeAndItsQrImageIntoTheBill()
        {
            Pix("CIDADE");
            // Two bills share one connection, but only the month named in the argument should get
            // a code.
            StandIns.Exec("BDContas", "INSERT INTO ESPELHO_CONTA (cod_ligacao, data_ref, tipo_conta, indice_conta, Cod_cliente, valor_conta, InfoAdicPIX, TxIDEstatico) VALUES (4321, 202401, 1, 0, 7, 123.40, '', 'TX0001')");
            StandIns.Exec("BDContas", "INSERT INTO ESPELHO_CONTA (cod_ligacao, data_ref, tipo_conta, indice_conta, Cod_cliente, valor_conta, InfoAdicPIX, TxIDEstatico) VALUES (4321, 202402, 1, 0, 7, 50, '', 'TX0002')");

            // The argument names the database and table, then the connection after '+' and the
            // reference month after '-'.
            Ui.Run(Ui.Args("18", "BDContas.ESPELHO_CONTA+4321-202401"));

            var contas = StandIns.Query("BDContas", "SELECT data_ref, QRCode, imgQRCode FROM ESPELHO_CONTA WHERE cod_ligacao = 4321 ORDER BY data_ref");
            // Each BR Code field is a two-digit id, a two-digit length and the value. For example,
            // 5406123.40 is the amount 123.40 in six characters, fields 59 and 60 carry the
            // receiver name and city set by Pix, 62100506TX0001 wraps the bill's TxIDEstatico in
            // subfield 05, and the closing 6304 field holds the checksum.
            Assert.Equal("00020126360014br.gov.bcb.pix0114123456780001995204000053039865406123.405802BR5910SAAE TESTE6006CIDADE62100506TX0001630458CE", contas[0]["QRCode"]);
            var jpeg = (byte[])contas[0]["imgQRCode"];
            // Every JPEG file opens with 0xFF 0xD8, so the image column holds a JPEG.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
            // The bill of the other month is not touched.
            Assert.Null(contas[1]["QRCode"]);
        }

        [Fact]
        public void PixLengthOfAnAccentedCityCountsItsBytes()
        {
            Pix("SÃO CARLOS");
            StandIns.Exec("BDContas", "INSERT INTO ESPELHO_CONTA (cod_ligacao, data_ref, tipo_conta, indice_conta, Cod_cliente, valor_conta, InfoAdicPIX, TxIDEstatico) VALUES (4322, 202401, 1, 0, 7, 10, '', 'TX0003')");

            Ui.Run(Ui.Args("18", "BDContas.ESPELHO_CONTA+4322-202401"));

            // The city has ten characters, but Ã takes two bytes in UTF-8, so the length field
            // must read 11 rather than 10.
            Assert.Contains("5910SAAE TESTE6011SÃO CARLOS6210", (string)StandIns.Query("BDContas", "SELECT QRCode FROM ESPELHO_CONTA WHERE cod_ligacao = 4322").Single()["QRCode"]);
        }

        [Fact]
        public void PixKeepsTheStoredCodeOfABillWithNoAmount()
        {
            Pix("CIDADE");
            // This bill has no amount but already holds a code.
            StandIns.Exec("BDContas", "INSERT INTO ESPELHO_CONTA (cod_ligacao, data_ref, tipo_conta, indice_conta, Cod_cliente, valor_conta, InfoAdicPIX, TxIDEstatico, QRCode) VALUES (4323, 202401, 1, 0, 7, NULL, '', 'TX0004', 'ANTERIOR')");

            Ui.Run(Ui.Args("18", "BDContas.ESPELHO_CONTA+4323-202401"));

            // With a null valor_conta, the stored code stays as it was.
            Assert.Equal("ANTERIOR", StandIns.Query("BDContas", "SELECT QRCode FROM ESPELHO_CONTA WHERE cod_ligacao = 4323").Single()["QRCode"]);
        }

        /// <summary>The CONTROLE_PIX rows: key, agreement, receiver name and the city given.</summary>
        static void Pix(string cidade)
        {
            // Deleting first lets each test set its own city without rows of an earlier test
            // staying behind.
            StandIns.Exec("BDContas", "DELETE FROM CONTROLETELAS WHERE Tela = 'CONTROLE_PIX'");
            foreach (var (indice, valor) in new[] { (3, "12345678000199"), (4, "1"), (5, "SAAE TESTE"), (6, cidade) })
                StandIns.Exec("BDContas", "INSERT INTO CONTROLETELAS (Sistema, Tela, Indice, Valor) VALUES ('SysMGFContas', 'CONTROLE_PIX', @i, @v)", ("@i", indice), ("@v", valor));
        }
    }
}
