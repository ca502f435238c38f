/*
 * Runs the program through Ui.Run with the work-order actions and checks what it leaves behind:
 * the message boxes it shows, rows in BDRequerim and BDContas, and the JSON files in the field
 * API's data folder. The constructor empties every table these actions touch and seeds one address
 * chain and one geocoding entry, so each test starts from the same state. Ordem, Enviada and
 * Cliente add the rows a case needs, and OrdensNaApi, SituacaoNaApi, Controle and Arquivo read
 * results back. Order numbers on the API side are built by Numero, so helpers and assertions must
 * use it for their lookups to match.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    /// <summary>Work orders: action 10 (one order and a batch), 11 (cancel), 12 (close), 20 (pending cancels and closes).</summary>
    [Collection("program")]
    public class OsTests
    {
        /// <summary>
        /// Folder whose ordens.json lists the orders the field API holds; each entry's "arquivo"
        /// names a further file in the same folder that holds that order's records.
        /// </summary>
        static readonly string Api = StandIns.DataOf("FieldApiStandIn");
        static readonly string Ordens = Path.Combine(Api, "ordens.json");
        /// <summary>
        /// Prefix of the underscore-separated parameter string, and each test appends the order's
        /// own fields to it. The batch test instead passes the part before "_-1_" together with a
        /// separate session filter, and the queued rows carry the full prefix.
        /// </summary>
        static readonly string Acesso = "integracao_senha-integracao_" + StandIns.FieldApi + "_-1_";

        /// <summary>
        /// xUnit builds a new instance for every test, so this setup runs before each one. The
        /// shared "program" collection keeps these tests from running at the same time as the other
        /// collections' tests, since they all use the same databases and files.
        /// </summary>
        public OsTests()
        {
            StandIns.ApiUser("integracao", "senha-integracao");
            // With ordens.json gone, OrdensNaApi starts from an empty array and Enviada starts a
            // fresh list.
            File.Delete(Ordens);
            // The key must equal the address the program builds from the LOGRADOURO, BAIRRO,
            // LOCALIDADE and MUNICIPIO rows seeded below (501 → 11 → 21 → 31).
            // Action10SendsTheOrderWithItsRecords expects these coordinates back in record a10.
            File.WriteAllText(Path.Combine(StandIns.DataOf("GeocodingStandIn"), "enderecos.json"),
                @"[{""endereco"": ""RUA DAS FLORES, 120 SAO CARLOS 13560000"", ""lat"": -22.0175, ""lng"": -47.8908}]");
            StandIns.Exec("BDContas", "delete from CONTROLETELAS where Sistema = 'WebApi'");
            foreach (var tabela in new[] { "tbOs_iServiceWeb", "OS", "tbOs_LOG_iServiceWeb", "tbEnviaOS", "REQUERIMENTO", "TIPO_REQUERIMENTO", "EQUIPE", "EQUIPE_MEMBRO" })
                StandIns.Exec("BDRequerim", "delete from " + tabela);
            foreach (var tabela in new[] { "VW_USUARIO_CLIENTE", "VW_USUARIO_CLIENTE_LEITURA", "ocorrencias", "LOGRADOURO", "BAIRRO", "LOCALIDADE", "MUNICIPIO", "DadosAdicionaisUsuarioLayout" })
                StandIns.Exec("BDContas", "delete from " + tabela);
            // Only grid 922 is removed, because that is the one row Cliente adds to rota_leitura.
            StandIns.Exec("BDContas", "delete from rota_leitura where grade = 922");
            StandIns.Exec("BDContas", "insert into LOGRADOURO (cod_logradouro, tipo, nome_logradouro, cod_bairro, cep, valor_m2) values (501, 'RUA', 'DAS FLORES', 11, '13560000', 0)");
            StandIns.Exec("BDContas", "insert into BAIRRO values (11, 'CENTRO', 21)");
            StandIns.Exec("BDContas", "insert into LOCALIDADE values (21, 'SAO CARLOS', 31)");
            StandIns.Exec("BDContas", "insert into MUNICIPIO values (31, 'SAO CARLOS', 'SP')");
            try { StandIns.Exec("BDContas", "delete from tbLOG_progSuporteTorvaDex"); } catch { } // the program creates it on its first run
        }

        /// <summary>An order of request type 10 at 501 RUA DAS FLORES, 120; ligacao 0 is a request with no customer.</summary>
        static void Ordem(int num, int dv, int ligacao = 0)
        {
            StandIns.Exec("BDRequerim", "insert into REQUERIMENTO (num_requerimento, data_ref_requerimento, tipo_requerimento, cod_ligacao, end_servico, end_num_servico, nome_requerente, Telefone, Observacao) " +
                "values (@n, 2406, 10, @l, 501, '120', 'MARIA SOUZA', '1633334444', 'HIDROMETRO PARADO')", ("@n", num), ("@l", ligacao));
            // The order starts at situacao 0 with no Numarq or Dataprocarq. A successful action 10
            // sets these to 2406 and 202406.
            StandIns.Exec("BDRequerim", "insert into OS (num_os, ano_os, Dv_OS, situacao, num_requerimento, data_ref_requerimento, Natureza, data_os_emissao, cod_ligacao) " +
                "values (@n, 2024, @d, 0, @n, 2406, 'TROCA DE HIDROMETRO', '2024-06-03 10:00', @l)", ("@n", num), ("@d", dv), ("@l", ligacao));
        }

        /// <summary>An order already sent (situacao 1) and held by the API, with tbOs_iServiceWeb at nuStatusWeb.</summary>
        static void Enviada(int num, int dv, int nuStatusWeb)
        {
            Ordem(num, dv);
            StandIns.Exec("BDRequerim", "update OS set Numarq = 2406, Dataprocarq = '202406' where num_os = @n", ("@n", num));
            // Situacao 1 with FotosBaixadas 'N' is the state a successful action 10 leaves ("1 N
            // 101"), so Enviada(…, 101) reproduces a freshly sent order.
            StandIns.Exec("BDRequerim", "insert into tbOs_iServiceWeb (num_os, ano_os, grupo, dt_arquivo, situacao, FotosBaixadas, nuStatusWeb) values (@n, 2024, '2406', GETDATE(), 1, 'N', @s)",
                ("@n", num), ("@s", nuStatusWeb));
            // The list is read and appended to rather than replaced, so several Enviada calls
            // build up orders in the same file, as Action20 needs.
            var ordens = OrdensNaApi();
            ordens.Add(new JObject { ["numeroOrdemServico"] = Numero(num, dv), ["grupo"] = "2406", ["situacao"] = "disponivel" });
            File.WriteAllText(Ordens, ordens.ToString());
        }

        /// <summary>The orders the field API stand-in holds.</summary>
        static JArray OrdensNaApi() => File.Exists(Ordens) ? JArray.Parse(File.ReadAllText(Ordens)) : new JArray();

        /// <summary>
        /// Example: Numero(901, 5) gives "000901" + "2024" + "5" = "00090120245". The year is fixed
        /// at 2024 to match the rows Ordem inserts.
        /// </summary>
        static string Numero(int num, int dv) => num.ToString("000000") + "2024" + dv;

        /// <summary>
        /// Single throws unless exactly one API order has that number, so a duplicate entry also
        /// fails the test.
        /// </summary>
        static string SituacaoNaApi(int num, int dv) =>
            (string)OrdensNaApi().Single(o => (string)o["numeroOrdemServico"] == Numero(num, dv))["situacao"];

        /// <summary>
        /// Gives, for example, "1 N 101" for situacao 1, FotosBaixadas N and nuStatusWeb 101.
        /// Single fails the test when the order has no control row or more than one.
        /// </summary>
        static string Controle(int num) =>
            string.Join(" ", StandIns.Query("BDRequerim", "select situacao, FotosBaixadas, nuStatusWeb from tbOs_iServiceWeb where num_os = " + num).Single().Values);

        [Fact]
        public void Action10SendsTheOrderWithItsRecords()
        {
            // Customer 1001 ties this order to the VW_USUARIO_CLIENTE row that Cliente inserts.
            Ordem(901, 5, 1001);
            // A triage request (survey 13) with two option questions; a crew 'Z' with an active executing member.
            Cliente("13");
            StandIns.Exec("BDContas", "insert into DadosAdicionaisUsuarioLayout values (1, 'Tipo de imóvel', 'Caixa Opção', 'Casa;Apartamento;', 30, 1)");
            StandIns.Exec("BDContas", "insert into DadosAdicionaisUsuarioLayout values (2, 'Padrão', 'Caixa Opção', 'Alto;Médio;Baixo;', 30, 2)");
            StandIns.Exec("BDRequerim", "insert into EQUIPE values (7, 'EQUIPE NORTE', 31, 31, 'Z')");
            StandIns.Exec("BDRequerim", "insert into EQUIPE_MEMBRO values (31, 'JOSE DA SILVA', 'N', 'A')");

            var boxes = Ui.Run(Ui.Args("10", Acesso + "901_2024_20_1_2406_7___"));

            Assert.Equal(new[] { "Exportação realizada com sucesso." }, boxes);
            Assert.Equal("1 N 101", Controle(901));
            Assert.Equal("2406 202406", string.Join(" ", StandIns.Query("BDRequerim", "select Numarq, Dataprocarq from OS where num_os = 901").Single().Values));
            // The log keeps both steps in key order: 1000 first, then 101, which is the status the
            // control row ends with.
            Assert.Equal(new object[] { 1000, 101 }, StandIns.Query("BDRequerim", "select nuStatusWeb from tbOs_LOG_iServiceWeb where Num_os = 901 order by cdOs_LOG_iServiceWeb").Select(r => r["nuStatusWeb"]));
            var ordem = OrdensNaApi().Single();
            Assert.Equal(Numero(901, 5) + " disponivel", ordem["numeroOrdemServico"] + " " + ordem["situacao"]);
            // The API entry only names the records file, so the file is read separately from the
            // same folder.
            var arquivo = JObject.Parse(File.ReadAllText(Path.Combine(Api, (string)ordem["arquivo"])));
            Assert.Equal("24062406.REM", (string)arquivo["nomeArquivo"]);
            // a10 carries the coordinates from the geocoding file written by the constructor,
            // which shows the address lookup matched.
            Assert.Equal((-22.0175m, -47.8908m), ((decimal)arquivo["a10"][0]["localizacaoOSLatitudeGPS"], (decimal)arquivo["a10"][0]["localizacaoOSLongitudeGPS"]));
            Assert.Equal("EQUIPE NORTE", (string)arquivo["a08"].Single()["nomeEquipe"]);
            // The option text 'Alto;Médio;Baixo;' comes out as one answer per field, in
            // textoResposta1 to textoResposta3.
            var padrao = arquivo["a60"].Single(q => (string)q["textoPergunta"] == "Padrão");
            Assert.Equal("Alto Médio Baixo", padrao["textoResposta1"] + " " + padrao["textoResposta2"] + " " + padrao["textoResposta3"]);
        }

        /// <summary>Customer 1001 at 501 RUA DAS FLORES, 120, in grid 922; request type 10 with the codes tipoOs.</summary>
        static void Cliente(string tipoOs)
        {
            // quadrante_zona 1 and sub_quadrante_rota 3 are the keys of the rota_leitura row
            // inserted next, which places this customer in grid 922.
            StandIns.Exec("BDContas", "insert into VW_USUARIO_CLIENTE (cod_ligacao, nome, end_imo, num_imo, quadrante_zona, sub_quadrante_rota, economia_dom, economia_com, economia_ind, economia_pub, economia_out, servico, Situacao, leitura14) " +
                "values (1001, 'MARIA SOUZA', 501, '120', 1, 3, 1, 0, 0, 0, 0, 2, 'A', '0000012340015052024')");
            StandIns.Exec("BDContas", "insert into rota_leitura (quadrante_zona, sub_quadrante_rota, grade) values (1, 3, 922)");
            // tipoOs fills the fourth column. The tests pass "13", "13  " and "" to get a survey
            // type, the same codes padded with spaces, and no codes at all.
            StandIns.Exec("BDRequerim", "insert into TIPO_REQUERIMENTO values (10, 'TROCA DE HIDROMETRO', 1, @t, 'NNNN', 'N', 'S', 'N', 'S', 'A')", ("@t", tipoOs));
        }

        /// <summary>The records of the one order the API stand-in holds.</summary>
        static JObject Arquivo() => JObject.Parse(File.ReadAllText(Path.Combine(Api, (string)OrdensNaApi().Single()["arquivo"])));

        [Fact]
        public void Action10SendsTheSurveyOfATriageTypeWhoseCodesAreSpacePadded()
        {
            Ordem(910, 6, 1001);
            // These are the same codes with trailing spaces, and the survey must still be chosen,
            // so the program has to match the codes regardless of that padding.
            Cliente("13  ");
            StandIns.Exec("BDContas", "insert into DadosAdicionaisUsuarioLayout values (1, 'Padrão', 'Caixa Opção', 'Alto;Médio;Baixo;', 30, 1)");

            Assert.Equal(new[] { "Exportação realizada com sucesso." }, Ui.Run(Ui.Args("10", Acesso + "910_2024_20_1_2406_7___")));

            Assert.Equal("Padrão", (string)Arquivo()["a60"].Single()["textoPergunta"]);
        }

        [Fact]
        public void Action10TakesTheRolloverBaseOfAnEarlierReadingFromItsPreviousReading()
        {
            Ordem(911, 4, 1001);
            // With empty codes there is no survey, so only the reading records matter in this
            // test.
            Cliente("");
            // Meter Z (no prefix rule) turned over between the 4th reading (15, occurrence 11, on 15/05/2024) and the
            // 3rd (99990, no date): 5 digits, so the base is 100000. The other readings are empty.
            StandIns.Exec("BDContas", "insert into ocorrencias values (11, 'VIRADA DE HIDROMETRO', 'S', 'N')");
            StandIns.Exec("BDContas", "insert into VW_USUARIO_CLIENTE_LEITURA (cod_ligacao, hidrometro, leitura8, leitura9, leitura10, leitura11, leitura12, leitura13, leitura14) " +
                "values (1001, 'Z123', @z, @z, @z, '0000999900000000000', '0000000150115052024', @z, @z)", ("@z", "0000000000000000000"));

            Assert.Equal(new[] { "Exportação realizada com sucesso." }, Ui.Run(Ui.Args("10", Acesso + "911_2024_20_1_2406_7___")));

            var leitura = Arquivo()["a15"].Single();
            // The consumption across the rollover is 100000 − 99990 + 15 = 25, dated by the 4th
            // reading, the only one that has a date.
            Assert.Equal((new DateTime(2024, 5, 15), 25), ((DateTime)leitura["dataLeitura"], (int)leitura["consumo"]));
        }

        [Fact]
        public void TheLookupsOfTheOrderRecordsGiveTheirConnectionsBack()
        {
            // Only the rows the lookups read are seeded. No program run is involved, and the model
            // classes are called directly.
            Cliente("");
            StandIns.Exec("BDContas", "insert into ocorrencias values (11, 'VIRADA DE HIDROMETRO', 'S', 'N')");
            // These connection settings point the model classes straight at the test databases.
            var orgao = new progSuporteTorvaDex.Model.Orgao { NomeServidor = StandIns.SqlServer, UID_Conn = "sa", PWD_Conn = "senha", BDContas = "BDContas", BDRequerim = "BDRequerim" };
            var os = new progSuporteTorvaDex.Model.iServiceWeb();
            // Counting before the calls makes connections held elsewhere in the process cancel out
            // of the comparison.
            var antes = ConexoesAbertas();

            Assert.Equal("MARIA SOUZA", progSuporteTorvaDex.Model.Usuario_OS.BuscarUsuario(orgao, "1001").nome);
            Assert.Equal("DAS FLORES", progSuporteTorvaDex.Model.Logradouro_OS.BuscaLogradouro(orgao, "501").nome_logradouro);
            Assert.Equal("SAO CARLOS", progSuporteTorvaDex.Model.OS_Municipio.BuscaMunicipioOS(orgao, "501").nome_municipio);
            progSuporteTorvaDex.Model.OS_Corte.BuscaOSCorte(orgao, "1001");
            Assert.Equal(0, os.HidrometrosA15(orgao, "Z123"));
            Assert.Equal("11", os.OcorrenciaA15(orgao, "select * from ocorrencias where ViradaHidr = 'S'"));
            Assert.Equal("11 - VIRADA DE HIDROMETRO", os.OcorrenciaA15_desc(orgao, "select cod_ocorrencia, descricao from ocorrencias where cod_ocorrencia = 11"));

            // An equal count means every lookup gave its connection back. One left open would
            // still show as established after the pools are cleared.
            Assert.Equal(antes, ConexoesAbertas());
        }

        /// <summary>
        /// Connections this process still holds to the SQL Server stand-in once the pools have closed the ones
        /// given back to them (Linux: the established TCP connections to its port).
        /// </summary>
        static int ConexoesAbertas()
        {
            // Clearing the pools first closes the idle pooled connections, so only those still
            // held open by code are counted.
            SqlConnection.ClearAllPools();
            // /proc/net/tcp writes ports as four upper-case hex digits, so 1433 becomes ":0599"
            // and the remote-address column can be matched by its suffix.
            var porta = ":" + StandIns.Port("SQL_PORT", 1433).ToString("X4");
            // Column 2 is the remote address and column 3 the state, where "01" means established.
            // The header line fails both checks, and the Length check skips short lines.
            return new[] { "/proc/net/tcp", "/proc/net/tcp6" }.Where(File.Exists).SelectMany(File.ReadAllLines)
                .Select(linha => linha.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Count(colunas => colunas.Length > 3 && colunas[2].EndsWith(porta) && colunas[3] == "01");
        }

        [Fact]
        public void Action10MarksAnOrderTheApiAlreadyHoldsAsSent()
        {
            // The test starts from a sent order, then rolls the control row and OS back so they
            // look unsent, while ordens.json still lists the order.
            Enviada(902, 3, 101);
            StandIns.Exec("BDRequerim", "update tbOs_iServiceWeb set situacao = 0, nuStatusWeb = 10");
            StandIns.Exec("BDRequerim", "update OS set Numarq = null, Dataprocarq = null");

            var boxes = Ui.Run(Ui.Args("10", Acesso + "902_2024_20_1_2406____"));

            // Besides showing the refusal, the program restores the sent state. It leaves two
            // control rows, both "1 10", and puts Numarq 2406 with Dataprocarq 202406 back on the
            // OS row.
            Assert.Equal(new[] { "Problemas ao importar os dados do arquivo. Descrição: As ordens de serviços " + Numero(902, 3) + " existem na base de dados e não podem ser exportadas novamente." }, boxes);
            Assert.Equal(new[] { "1 10", "1 10" }, StandIns.Query("BDRequerim", "select situacao, nuStatusWeb from tbOs_iServiceWeb").Select(r => r["situacao"] + " " + r["nuStatusWeb"]));
            Assert.Equal("2406 202406", string.Join(" ", StandIns.Query("BDRequerim", "select Numarq, Dataprocarq from OS").Single().Values));
        }

        [Fact]
        public void Action10ShowsOneReplyWhenTheApiKeepsRefusingTheOrder()
        {
            // An order number BDRequerim does not hold: the file has no orders, and the API answers 400 to every try.
            var boxes = Ui.Run(Ui.Args("10", Acesso + "909_2024_20_1_2406_7___"));

            Assert.Equal(new[] { "Problemas ao importar os dados do arquivo. Descrição: O arquivo não contém ordens de serviço." }, boxes);
            // The table starts empty, so all 21 rows come from this single run, while the user
            // still sees only one box.
            Assert.Equal(21, StandIns.Query("BDRequerim", "select * from tbOs_iServiceWeb").Count);
        }

        [Fact]
        public void Action10BatchSendsTheSessionsOrdersInTurn()
        {
            // Neither order has a customer (ligacao 0).
            Ordem(903, 1);
            Ordem(904, 9);
            foreach (var num in new[] { 903, 904 })
                StandIns.Exec("BDRequerim", "insert into tbEnviaOS (idSessaoSistema, Parametros, situacao) values ('SESSAO42', @p, 0)", ("@p", Acesso + num + "_2024_20_1_2406_7___"));
            // SHOW is empty, so each order's reply is a box, and the progress window is open on the tick that closes it.
            string progresso = null;
            // The ternary keeps the last text read from the progress window and leaves it
            // unchanged when any other form opens.
            Ui.OnForm = f => progresso = f.GetType().Name == "FrmEnvioDeOS_iService_Progresso" ? f.Controls.OfType<TextBox>().Single().Text : progresso;

            // No order fields are given here, so the action takes each order's parameters from the
            // tbEnviaOS rows of session SESSAO42 and shows one success box per order.
            Assert.Equal(new[] { "Exportação realizada com sucesso.", "Exportação realizada com sucesso." }, Ui.Run(Ui.Args("10", "integracao_senha-integracao_" + StandIns.FieldApi, "tbEnviaOS.idSessaoSistema=SESSAO42")));

            // Orders reach the API in the order their rows were queued.
            Assert.Equal(new[] { Numero(903, 1), Numero(904, 9) }, OrdensNaApi().Select(o => (string)o["numeroOrdemServico"]));
            // Every queued row must end at situacao 1 with idSessao filled.
            Assert.All(StandIns.Query("BDRequerim", "select situacao, idSessao from tbEnviaOS"), r => Assert.Equal((1, true), (Convert.ToInt32(r["situacao"]), r["idSessao"] != null)));
            Assert.Equal(new[] { "1 N 101", "1 N 101" }, new[] { Controle(903), Controle(904) });
            Assert.Contains("Enviando Ordem de Serviço 000903/2024", progresso);
            Assert.Contains("Enviando Ordem de Serviço 000904/2024", progresso);
        }

        [Fact]
        public void Action11CancelsTheOrder()
        {
            Enviada(905, 7, 101);

            // Actions 11 and 12 take the full order number from Numero, followed by the year and
            // the group. Success shows no box.
            Assert.Empty(Ui.Run(Ui.Args("11", Acesso + Numero(905, 7) + "_2024_2406")));

            Assert.Equal("cancelada", SituacaoNaApi(905, 7));
            Assert.Equal("5 S 111", Controle(905));
            // Cancelling puts OS at situacao 2, with Numarq at 0 and Dataprocarq empty where
            // Enviada had set 2406 and 202406.
            Assert.Equal("2 0 ", string.Join(" ", StandIns.Query("BDRequerim", "select situacao, Numarq, Dataprocarq from OS").Single().Values));
        }

        [Fact]
        public void Action12ClosesTheOrder()
        {
            Enviada(906, 2, 101);

            Assert.Empty(Ui.Run(Ui.Args("12", Acesso + Numero(906, 2) + "_2024_2406")));

            Assert.Equal("baixada", SituacaoNaApi(906, 2));
            Assert.Equal("4 S 121", Controle(906));
            // Closing leaves OS at situacao 0, unlike the 2 of a cancel, with the same cleared
            // file fields.
            Assert.Equal("0 0 ", string.Join(" ", StandIns.Query("BDRequerim", "select situacao, Numarq, Dataprocarq from OS").Single().Values));
            // A close must write no log rows of type 1.
            Assert.Empty(StandIns.Query("BDContas", "select * from tbLOG_progSuporteTorvaDex where nuTipoLog = 1"));
        }

        [Fact]
        public void Action20HandlesThePendingCancelsAndCloses()
        {
            // Statuses 110 and 120 are the pending states. The results below match what actions 11
            // and 12 leave, so one order is cancelled and the other closed.
            Enviada(907, 4, 110);
            Enviada(908, 6, 120);

            // The order and year are 0, so action 20 is given no single order and still handles
            // both.
            Assert.Empty(Ui.Run(Ui.Args("20", Acesso + "0_0_2406")));

            Assert.Equal(("cancelada", "baixada"), (SituacaoNaApi(907, 4), SituacaoNaApi(908, 6)));
            Assert.Equal(new[] { "5 S 111", "4 S 121" }, new[] { Controle(907), Controle(908) });
        }
    }
}
