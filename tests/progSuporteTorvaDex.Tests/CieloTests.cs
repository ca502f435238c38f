/*
 * Checks action 4, which reads the Cielo order linked to the configured guia, closes it on the
 * Cielo side and updates the cielo table. PedidoComStatus prepares each case: it writes the
 * settings and an order file with a given status to the CieloStandIn data folder and replaces the
 * guia's cielo row. After Ui.Run, the tests read back the order file, the row's two status columns
 * and cieloBaixa.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    /// <summary>
    /// The shared "program" collection keeps this class from running alongside other tests that
    /// drive the same program and tables.
    /// </summary>
    [Collection("program")]
    public class CieloTests
    {
        // The guia the job finalizes is a setting (CieloLojaId), so each test puts its own order
        // behind that guia's cielo row.
        static readonly string Guia = ConfigurationManager.AppSettings["CieloLojaId"];

        static string PedidoComStatus(string id, string status)
        {
            // The settings file is rewritten on every call with three values taken from the test
            // configuration.
            var pasta = StandIns.DataOf("CieloStandIn");
            Directory.CreateDirectory(Path.Combine(pasta, "orders"));
            File.WriteAllText(Path.Combine(pasta, "settings.json"),
                "{\"client-id\": \"" + ConfigurationManager.AppSettings["CieloMerchantId"] + "\", \"access-token\": \"" + ConfigurationManager.AppSettings["CieloMerchantKey"] +
                "\", \"merchant-id\": \"" + ConfigurationManager.AppSettings["CieloTokenBanco"] + "\"}");
            File.WriteAllText(Path.Combine(pasta, "orders", id + ".json"), "{\"id\": \"" + id + "\", \"number\": \"cc01234032024\", \"status\": \"" + status + "\", \"price\": \"4567\"}");
            // Deleting first leaves exactly one cielo row for the guia, pointing at this order
            // with situacaoCielo 2 and situacao 0.
            StandIns.Exec("BDContas", "DELETE FROM cielo WHERE guia = @g", ("@g", Guia));
            StandIns.Exec("BDContas", "INSERT INTO cielo (guia, idPedidoCielo, situacaoCielo, nomeMaqCartao, data, situacao) VALUES (@g, @id, 2, 'MaquinaTeste', GETDATE(), 0)", ("@g", Guia), ("@id", id));
            // The path is returned so the test can read back the status the program writes into
            // the order file.
            return Path.Combine(pasta, "orders", id + ".json");
        }

        /// <summary>"situacaoCielo/situacao" of the order's cielo row.</summary>
        static string Situacao(string id)
        {
            // Single throws unless exactly one row matches the order id.
            var linha = StandIns.Query("BDContas", "SELECT situacaoCielo, situacao FROM cielo WHERE idPedidoCielo = '" + id + "'").Single();
            return linha["situacaoCielo"] + "/" + linha["situacao"];
        }

        [Fact]
        public void PaidOrderIsClosedAndSettled()
        {
            var pedido = PedidoComStatus("pedido-pago-1", "PAID");

            var boxes = Ui.Run(Ui.Args("4"));

            Assert.Equal(new[] { "Pedido finalizado com sucesso!" }, boxes);
            // The order file now holds CLOSED, and the row has moved from 2/0 to 4/1.
            Assert.Contains("\"CLOSED\"", File.ReadAllText(pedido));
            Assert.Equal("4/1", Situacao("pedido-pago-1"));
            var baixa = StandIns.Query("BDContas", "SELECT guia, situacao FROM cieloBaixa WHERE idPedidoCielo = 'pedido-pago-1'").Single();
            // A paid order also gets a cieloBaixa row for the configured guia.
            Assert.Equal(Guia, baixa["guia"]);
        }

        [Fact]
        public void UnpaidOrderIsClosedUnpaidWhenTheUserCancels()
        {
            var pedido = PedidoComStatus("pedido-aberto-1", "ENTERED");

            var boxes = Ui.Run(Ui.Args("4"));

            Assert.Equal(new[] { "Pedido ainda não foi pago na maquina da Cielo / ou ainda não foi atualizado!",
                "Conta ainda não foi pago na maquina Cielo. Deseja cancelar conta na Cielo?" }, boxes);
            // After the notice and the question, the expected outcome is a closed order, a row
            // ending at 4/4, and no cieloBaixa row.
            Assert.Contains("\"CLOSED\"", File.ReadAllText(pedido));
            Assert.Equal("4/4", Situacao("pedido-aberto-1"));
            Assert.Empty(StandIns.Query("BDContas", "SELECT guia FROM cieloBaixa WHERE idPedidoCielo = 'pedido-aberto-1'"));
        }
    }
}
