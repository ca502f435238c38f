/*
 * Checks action 5, which mails today's pending messages through an SMTP server, and action 6,
 * which pushes app notifications or reads their status back. Each test seeds mensagemConteudo and
 * mensagemLog rows through Mensagem, runs once, and compares the Situacao of every log row, in
 * insertion order, with what the action must leave. Mail tests point CONTROLE_SMSEMAIL at a server
 * that drops each received mail into Caixa. App tests read what the notification service kept in
 * its data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    /// <summary>Action 5 (e-mails through the SMTP server) and action 6 (app notifications).</summary>
    [Collection("program")]
    public class MailTests
    {
        /// <summary>
        /// Base of the notification service's address. The action 6 arguments append its /cliente,
        /// /mensagens and /iaguas/mensagens paths.
        /// </summary>
        static readonly string App = "http://127.0.0.1:" + StandIns.Port("NOTIFICATION_PORT", 5083);
        static readonly string Dados = StandIns.DataOf("AppNotificationStandIn");
        static readonly string Caixa = Path.Combine(StandIns.Data, "smtp", "mail", "new");

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. Both message
        /// tables and the service's files start empty, and clientes.json maps client code 123 to id
        /// 42.
        /// </summary>
        public MailTests()
        {
            StandIns.Exec("BDContas", "delete from mensagemLog");
            StandIns.Exec("BDContas", "delete from mensagemConteudo");
            foreach (var arquivo in new[] { "clientes.json", "mensagens.json", "iaguas.json" })
                File.Delete(Path.Combine(Dados, arquivo));
            File.WriteAllText(Path.Combine(Dados, "clientes.json"), "[{\"codclientelink\":\"123\",\"id\":\"42\"}]");
        }

        /// <summary>
        /// Inserts the content, takes its id as the highest one, and adds the log row pointing to
        /// it. Tipo and situacao are the values the actions pick rows by.
        /// </summary>
        static void Mensagem(int tipo, int situacao, DateTime envio, string email, int ligacao, string assunto, string conteudo)
        {
            StandIns.Exec("BDContas", "insert into mensagemConteudo (Assunto, ConteudoMsg) values (@a, @c)", ("@a", assunto), ("@c", conteudo));
            var id = StandIns.Query("BDContas", "select max(MensagemConteudoId) as id from mensagemConteudo")[0]["id"];
            StandIns.Exec("BDContas", "insert into mensagemLog (MensagemConteudoId, TipoMensagem, Situacao, DataHoraEnvio, Email, Cod_ligacao) values (@m, @t, @s, @d, @e, @l)",
                ("@m", id), ("@t", tipo), ("@s", situacao), ("@d", envio), ("@e", email), ("@l", ligacao));
        }

        /// <summary>
        /// Returns Situacao of every log row in insertion order, so the arrays line up with the
        /// Mensagem calls.
        /// </summary>
        static int[] Situacoes() =>
            StandIns.Query("BDContas", "select Situacao from mensagemLog order by ControleLogId").Select(r => Convert.ToInt32(r["Situacao"])).ToArray();

        /// <summary>Empties the SMTP server's mailbox before a run.</summary>
        static void EsvaziaCaixa()
        {
            if (Directory.Exists(Caixa))
                foreach (var arquivo in Directory.GetFiles(Caixa)) File.Delete(arquivo);
        }

        /// <summary>
        /// Points CONTROLE_SMSEMAIL at the local SMTP server on the given port and replaces the
        /// controle row whose organisation and address details form the mail footer.
        /// </summary>
        static void Smtp(int porta)
        {
            StandIns.Exec("BDContas", "delete from CONTROLETELAS where Tela = 'CONTROLE_SMSEMAIL'");
            foreach (var (indice, valor) in new[] { (10, "envio@saae.example"), (11, "senha"), (12, "127.0.0.1"), (13, "N"), (19, porta.ToString()) })
                StandIns.Exec("BDContas", "insert into CONTROLETELAS (Sistema, Tela, Indice, Valor) values ('SysMGFContas', 'CONTROLE_SMSEMAIL', @i, @v)", ("@i", indice), ("@v", valor));
            StandIns.Exec("BDContas", "delete from controle");
            StandIns.Exec("BDContas", "insert into controle (empresa, autarquia, nome_orgao_resp, logradouro, bairro, cidade, uf, cep, fone) values " +
                "('SAAE', 'SAAE de Vila Nova', 'Diretoria', 'Rua A, 10', 'Centro', 'Vila Nova', 'SP', '13000-000', '')");
        }

        /// <summary>The HTML part of a mail as received, decoded.</summary>
        static string Html(string mail)
        {
            // Takes the text from the text/html header and skips to the blank line that ends its
            // headers. It then decodes the base64 body up to the next blank line and drops a
            // leading byte order mark. This works only with bare \n line ends.
            var parte = mail.Substring(mail.IndexOf("text/html", StringComparison.OrdinalIgnoreCase));
            parte = parte.Substring(parte.IndexOf("\n\n", StringComparison.Ordinal) + 2);
            return Encoding.UTF8.GetString(Convert.FromBase64String(parte.Substring(0, parte.IndexOf("\n\n", StringComparison.Ordinal)))).TrimStart('\uFEFF');
        }

        [Fact]
        public void Action5SendsTodaysMailsAndMarksThemSent()
        {
            Smtp(StandIns.Port("SMTP_PORT", 2525));
            Mensagem(1, 1, DateTime.Today.AddHours(9), "ana@cliente.example", 1001, "Aviso de debito", "<p>Conta 1001 em aberto</p>");
            Mensagem(1, 1, DateTime.Today.AddHours(10), "rui@cliente.example", 1002, "Aviso de corte", "<p>Conta 1002</p>");
            // A mail dated yesterday must be left unsent.
            Mensagem(1, 1, DateTime.Today.AddDays(-1), "ontem@cliente.example", 1003, "Ontem", "<p>x</p>");
            EsvaziaCaixa();

            var boxes = Ui.Run(Ui.Args("5", "x"));

            Assert.Equal(new[] { "Processo concluído com sucesso." }, boxes);
            // Sent mails go from 1 to 4, while yesterday's stays at 1.
            Assert.Equal(new[] { 4, 4, 1 }, Situacoes());
            var mails = Directory.GetFiles(Caixa).Select(File.ReadAllText).ToList();
            Assert.Equal(2, mails.Count);
            var ana = Assert.Single(mails, m => m.Contains("To: ana@cliente.example"));
            Assert.Contains("Subject: Aviso de debito", ana);
            // The mail carries an image part with Content-ID image.
            Assert.Contains("Content-ID: <image>", ana, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("filename=ImageEmail.jpg", ana);
            // The body opens with the footer built from the controle row, then the stored content
            // follows. An empty fone shows as (000)0000-0000.
            Assert.EndsWith("SAAE de Vila Nova<br />Rua A, 10 - Centro<br />Cep: 13000-000 - Vila Nova - SP<br />Telefone:(000)0000-0000</td></tr></table><p>Conta 1001 em aberto</p>", Html(ana));
            Assert.Single(mails, m => m.Contains("To: rui@cliente.example"));
        }

        [Fact]
        public void Action5MarksAMailTheServerDidNotTakeAsFailed()
        {
            // Port 1, where no server takes the mail, so every send fails.
            Smtp(1);
            Mensagem(1, 1, DateTime.Today.AddHours(9), "ana@cliente.example", 1001, "Aviso", "<p>x</p>");

            var boxes = Ui.Run(Ui.Args("5", "x"));

            // A failed mail gets 6, and the last returned string is the warning.
            Assert.Equal(new[] { 6 }, Situacoes());
            Assert.Equal("Processo concluído com ADVERTÊNCIAS! Verifique:...", boxes.Last());
        }

        [Fact]
        public void Action5GoesOnWithTheMailsAfterAFailedOne()
        {
            Smtp(StandIns.Port("SMTP_PORT", 2525));
            Mensagem(1, 1, DateTime.Today.AddHours(9), "ana@cliente.example", 1001, "Aviso", "<p>1001</p>");
            // This address has no @, so it fails on its own.
            Mensagem(1, 1, DateTime.Today.AddHours(10), "rui.cliente.example", 1002, "Aviso", "<p>1002</p>");
            Mensagem(1, 1, DateTime.Today.AddHours(11), "eva@cliente.example", 1003, "Aviso", "<p>1003</p>");
            EsvaziaCaixa();

            var boxes = Ui.Run(Ui.Args("5", "x"));

            // The mails before and after the failed one are still sent.
            Assert.Equal(new[] { 4, 6, 4 }, Situacoes());
            Assert.Single(Directory.GetFiles(Caixa).Select(File.ReadAllText), m => m.Contains("To: eva@cliente.example"));
            Assert.Equal("Processo concluído com ADVERTÊNCIAS! Verifique:...", boxes.Last());
        }

        [Fact]
        public void Action6PushesTheAppMessagesAndMarksThem()
        {
            Mensagem(3, 4, DateTime.Today, "", 1001, "Aviso", "Sua conta vence hoje");
            Mensagem(3, 4, DateTime.Today, "", 1002, "Aviso", "Falta de água amanhã");
            // The third row is an e-mail (type 1), which action 6 must leave alone.
            Mensagem(1, 4, DateTime.Today, "ana@cliente.example", 1003, "E-mail", "já enviado por e-mail");

            // The fields, split by '+', are client code 123, the client lookup address, the
            // message address, an empty field, and the mode OUTRO.
            var boxes = Ui.Run(Ui.Args("6", "123+" + App + "/cliente+" + App + "/mensagens++OUTRO"));

            Assert.Empty(boxes);
            // App messages go from 4 to 1, and the e-mail stays at 4.
            Assert.Equal(new[] { 1, 1, 4 }, Situacoes());
            var recebidas = JArray.Parse(File.ReadAllText(Path.Combine(Dados, "mensagens.json")));
            // CidadeID 42 is the id that clientes.json gives to code 123.
            Assert.Equal(new[] { "42|1001|Sua conta vence hoje", "42|1002|Falta de água amanhã" },
                recebidas.Select(m => m["CidadeID"] + "|" + m["Ligacao"] + "|" + m["Mensagem"]));
        }

        [Fact]
        public void Action6PushesEachMessageToIaguas()
        {
            Mensagem(3, 4, DateTime.Today, "", 1001, "Aviso", "Sua conta vence hoje");
            Mensagem(3, 4, DateTime.Today, "", 1002, "", "Falta de água amanhã");
            var ids = StandIns.Query("BDContas", "select MensagemConteudoId from mensagemLog order by ControleLogId").Select(r => r["MensagemConteudoId"].ToString()).ToArray();

            // IAGUAS mode needs no client lookup address, so that field is left empty.
            var boxes = Ui.Run(Ui.Args("6", "555++" + App + "/iaguas/mensagens++IAGUAS"));

            Assert.Empty(boxes);
            Assert.Equal(new[] { 1, 1 }, Situacoes());
            var recebidas = JArray.Parse(File.ReadAllText(Path.Combine(Dados, "iaguas.json")));
            // The id is the MensagemConteudoId and tipo is 1. The titulo is the subject, or
            // Notificação App when the subject is empty. codigoUsuarios holds the connection.
            Assert.Equal(new[] { ids[0] + "|Aviso|Sua conta vence hoje|1|1001", ids[1] + "|Notificação App|Falta de água amanhã|1|1002" },
                recebidas.Select(m => m["id"] + "|" + m["titulo"] + "|" + m["corpo"] + "|" + m["tipo"] + "|" + string.Join(",", m["codigoUsuarios"])));
        }

        [Fact]
        public void Action6IaguasLeavesAMessageWithoutContentPending()
        {
            Mensagem(3, 4, DateTime.Today, "", 1001, "Aviso", "Sua conta vence hoje");
            Mensagem(3, 4, DateTime.Today, "", 1002, "Aviso", "Falta de água amanhã");
            Mensagem(3, 4, DateTime.Today, "", 1003, "Aviso", "Leitura amanhã");
            // The middle message now points at content that does not exist.
            StandIns.Exec("BDContas", "update mensagemLog set MensagemConteudoId = 9999 where Cod_ligacao = 1002");

            var boxes = Ui.Run(Ui.Args("6", "555++" + App + "/iaguas/mensagens++IAGUAS"), 90);

            Assert.Empty(boxes);
            // That message stays at 4 and is not posted, while the other two go through.
            Assert.Equal(new[] { 1, 4, 1 }, Situacoes());
            Assert.Equal(new[] { "1001", "1003" }, JArray.Parse(File.ReadAllText(Path.Combine(Dados, "iaguas.json"))).Select(m => (string)m["codigoUsuarios"][0]));
        }

        [Fact]
        public void Action6ShowsAPostThatDoesNotReachTheService()
        {
            Mensagem(3, 4, DateTime.Today, "", 1001, "Aviso", "Sua conta vence hoje");

            // The message address cannot be reached.
            var boxes = Ui.Run(Ui.Args("6", "123+" + App + "/cliente+http://127.0.0.1:1/mensagens++OUTRO"), 90);

            Assert.StartsWith("Falha ao enviar mensagem.", Assert.Single(boxes));
            // The failed message keeps Situacao 4.
            Assert.Equal(new[] { 4 }, Situacoes());
        }

        [Fact]
        public void Action6StatusFillsTbConsultaStatusApp()
        {
            // The service already holds three messages: two of city 42 and one of city 43.
            File.WriteAllText(Path.Combine(Dados, "mensagens.json"), @"[
  {""CidadeID"":""42"",""Ligacao"":""1001"",""Mensagem"":""Sua conta vence hoje"",""DataHoraEnvio"":""2025-03-10 08:00:00"",""DataHoraRecebimento"":""2025-03-10 08:01:00"",""DataHoraLeitura"":""2025-03-10 09:30:00""},
  {""CidadeID"":""42"",""Ligacao"":""1002"",""Mensagem"":""Falta de água"",""DataHoraEnvio"":""2025-03-10 08:00:00"",""DataHoraRecebimento"":null,""DataHoraLeitura"":null},
  {""CidadeID"":""43"",""Ligacao"":""2001"",""Mensagem"":""Outra cidade"",""DataHoraEnvio"":""2025-03-10 08:00:00"",""DataHoraRecebimento"":null,""DataHoraLeitura"":null}]");
            // An older row that the status run must replace.
            StandIns.Exec("BDContas", "insert into tbConsultaStatusAPP (Cod_ligacao, Mensagem, DataHoraEnvio, DataHoraRecebimento, DataHoraLeitura, Status) values ('9', 'antiga', '', '', '', 'Lida')");

            // S in the fourth field asks for the status of sent messages instead of sending.
            var boxes = Ui.Run(Ui.Args("6", "123+++S+OUTRO"));

            Assert.Empty(boxes);
            // Only the city 42 rows are written, and the old row is gone. Null times are stored as
            // empty text. Status is Lida when there is a read time and Enviada when there is none.
            Assert.Equal(new[] { "1001|Sua conta vence hoje|2025-03-10 08:00:00|2025-03-10 08:01:00|2025-03-10 09:30:00|Lida", "1002|Falta de água|2025-03-10 08:00:00|||Enviada" },
                StandIns.Query("BDContas", "select * from tbConsultaStatusAPP order by Cod_ligacao").Select(r =>
                    string.Join("|", r["Cod_ligacao"], r["Mensagem"], r["DataHoraEnvio"], r["DataHoraRecebimento"], r["DataHoraLeitura"], r["Status"])));
        }
    }
}
