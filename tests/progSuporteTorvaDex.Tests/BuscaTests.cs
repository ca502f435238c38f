/*
 * Checks the program's calls to the field API. Action -2 shows the API version and a token, which
 * is reused while it is under four hours old. Actions 3 and 19 turn the executed orders the API
 * returns into GET_WEBAPI_INOVACAO rows, and actions 13 and 16 copy order photos into the folder
 * registered in CONTROLETELAS. Each test places JSON and photo files under the API's data folder
 * with NaApi, runs the program through Ui.Run with separated arguments, and checks the returned
 * message texts, the database rows and the photo folder. The constructor resets every folder and
 * table the tests read, so each test starts from empty.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    /// <summary>Action -2 (API version and token) and actions 3, 13, 16, 19 (executed work orders and photos).</summary>
    [Collection("program")]
    public class BuscaTests
    {
        /// <summary>
        /// Root of the files the field API serves; paths below it follow
        /// executadas/year/month/group.json and fotos/year/month/group/order/file.
        /// </summary>
        static readonly string Api = StandIns.DataOf("FieldApiStandIn");
        /// <summary>
        /// Destination of copied photos. The constructor records it as Indice 4 of the CONTROLE_OS
        /// screen, and the tests expect one subfolder per full order number inside it.
        /// </summary>
        static readonly string PastaFotos = Path.Combine(StandIns.Data, "fotos-os");

        // What the field reported for May 2023, group 0012: OS 123/2023 executed, OS 124/2023 not.
        const string Executadas = @"{""ordemServico"": [
            {""numeroOrdemServico"": ""00012320234"", ""tipoStatusExecutado"": ""01"", ""retornarParaExecucao"": ""N"", ""leituraAtual"": ""1234"",
             ""dataExecucao"": ""2023-05-10"", ""horaExecucao"": ""2023-05-10T14:30:00"", ""observacao"": ""feito""},
            {""numeroOrdemServico"": ""00012420235"", ""tipoStatusExecutado"": ""00"", ""observacao"": """"}],
          ""servicosLancamentoOrdemServico"": [{""numeroOrdemServico"": ""00012320234"", ""codigoServico"": ""77"", ""dataExecucaoServico"": ""2023-05-10T00:00:00"",
             ""horaInicialServico"": ""2023-05-10T14:30:00"", ""horaFinalServico"": ""2023-05-10T15:10:00"", ""tempoGastoServico"": ""2023-05-10T00:40:00""}],
          ""materiaisOrdemServico"": [{""numeroOrdemServico"": ""00012320234"", ""codigoMaterial"": ""501"", ""quantidadeUtilizada"": ""2""}]}";

        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each one: old API
        /// files and photos are removed, the photo folder is recreated empty, and the tables the
        /// assertions count are cleared.
        /// </summary>
        public BuscaTests()
        {
            foreach (var pasta in new[] { Path.Combine(Api, "executadas"), Path.Combine(Api, "fotos"), PastaFotos })
                if (Directory.Exists(pasta))
                    Directory.Delete(pasta, true);
            Directory.CreateDirectory(PastaFotos);
            StandIns.ApiUser("integracao", "senha-integracao");
            StandIns.Exec("BDContas", "delete from GET_WEBAPI_INOVACAO");
            StandIns.Exec("BDContas", "delete from CONTROLETELAS where Sistema = 'SysWELTENEXContas' and Tela = 'CONTROLE_OS'");
            StandIns.Exec("BDContas", "insert into CONTROLETELAS (Sistema, Tela, Indice, Valor) values ('SysWELTENEXContas', 'CONTROLE_OS', 4, @v)", ("@v", PastaFotos));
            try { StandIns.Exec("BDContas", "delete from tbLOG_progSuporteTorvaDex"); } catch { } // the program creates it on its first run
        }

        /// <summary>Puts a file where the field API stand-in holds what the field reported.</summary>
        static void NaApi(string caminho, string conteudo)
        {
            // Creates the year, month, group and order folders named in the path before writing
            // the file.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Api, caminho)));
            File.WriteAllText(Path.Combine(Api, caminho), conteudo);
        }

        /// <summary>
        /// Returns the linha texts of the rows whose D column equals d, such as "12".
        /// </summary>
        static string[] Linhas(string d) =>
            StandIns.Query("BDContas", "select linha from GET_WEBAPI_INOVACAO where D = '" + d + "'").Select(r => (string)r["linha"]).ToArray();

        /// <summary>
        /// Texts of the log rows with nuTipoLog 1; the import tests expect none after a clean run.
        /// </summary>
        static string[] Erros() =>
            StandIns.Query("BDContas", "select dsLog from tbLOG_progSuporteTorvaDex where nuTipoLog = 1").Select(r => (string)r["dsLog"]).ToArray();

        [Fact]
        public void ActionMinus2ShowsTheVersionAndAToken()
        {
            // The version file is written only when it is absent, so a file placed earlier is
            // kept, and the final assertion compares against whatever file is there.
            if (!File.Exists(Path.Combine(Api, "versao.json")))
                NaApi("versao.json", @"{""produto"": ""API"", ""versao"": ""9.3"", ""release"": ""6/2024"", ""compatibilidade"": ""9"", ""versaoBancoDados"": ""112"", ""codigoCliente"": ""42""}");
            // Removing the WebApi rows drops any stored token, so this run must request a fresh
            // one.
            StandIns.Exec("BDContas", "delete from CONTROLETELAS where Sistema = 'WebApi'");

            // The third underscore field carries the API address; a, b, c and d only fill the
            // other slots.
            var boxes = Ui.Run(Ui.Args("-2", "a_b_" + StandIns.FieldApi + "_c_d"));

            Assert.Equal(2, boxes.Count);
            Assert.StartsWith("versao framework:  ", boxes[0]);
            var token = File.ReadLines(Path.Combine(Api, "tokens.txt")).Last();
            Assert.Equal("Retorno Token: " + token + " ", boxes[1]);
            // The program copies the raw version JSON to Logs/myfile.txt beside its executable.
            Assert.Equal(File.ReadAllText(Path.Combine(Api, "versao.json")), File.ReadAllText(Path.Combine(StandIns.ExeFolder, "Logs", "myfile.txt")));
        }

        [Fact]
        public void TokenIsKeptForFourHours()
        {
            StandIns.Exec("BDContas", "delete from CONTROLETELAS where Sistema = 'WebApi'");
            // The stored value is a timestamp, a space and the token. At 250 minutes old it is
            // past the four-hour limit of 240 minutes, so the first run replaces it.
            StandIns.Exec("BDContas", "insert into CONTROLETELAS (Sistema, Tela, Indice, Valor) values ('WebApi', @t, 1, @v)",
                ("@t", StandIns.FieldApi), ("@v", DateTime.Now.AddMinutes(-250).ToString("yyyy-MM-dd HH:mm:ss") + " velho"));

            var novo = Ui.Run(Ui.Args("-2", "a_b_" + StandIns.FieldApi + "_c_d"))[1];
            // The second run comes straight after the first, finds a token under four hours old,
            // and must reuse it without another request.
            var guardado = Ui.Run(Ui.Args("-2", "a_b_" + StandIns.FieldApi + "_c_d"))[1];

            var token = File.ReadLines(Path.Combine(Api, "tokens.txt")).Last();
            Assert.Equal("Retorno Token: " + token + " ", novo);
            Assert.Equal(novo, guardado);
            // The token appears only once in tokens.txt, which shows the API issued it a single
            // time across both runs.
            Assert.Single(File.ReadLines(Path.Combine(Api, "tokens.txt")), token);
            Assert.EndsWith(" " + token, (string)StandIns.Query("BDContas", "select Valor from CONTROLETELAS where Sistema = 'WebApi'").Single()["Valor"]);
        }

        [Fact]
        public void Action3ImportsTheExecutedOrdersAndTheirPhotos()
        {
            NaApi("executadas/2023/05/0012.json", Executadas);
            NaApi("fotos/2023/05/0012/00012320234/frente.jpg", "foto frente");

            // The month/year/group key selects the file placed at executadas/2023/05/0012.json.
            var boxes = Ui.Run(Ui.Args("3", "integracao_senha-integracao_" + StandIns.FieldApi + "_05/2023/0012_7"));

            Assert.Empty(boxes);
            var linhas = StandIns.Query("BDContas", "select CodBusca, D, Lote, situacao, numOs, anoOs from GET_WEBAPI_INOVACAO order by D");
            // Only order 00012320234 has status 01, and it yields rows with D 10, 12 and 50; order
            // 00012420235, with status 00, yields none.
            Assert.Equal(new[] { "10", "12", "50" }, linhas.Select(r => (string)r["D"]));
            // With the table empty, CodBusca starts at 1, and the order number 00012320234 splits
            // into numOs 123 and anoOs 2023.
            Assert.All(linhas, r => Assert.Equal("1 0012 0 123 2023", string.Join(" ", r["CodBusca"], r["Lote"], r["situacao"], r["numOs"], r["anoOs"])));
            // The D12 line is fixed-width: D12, the order number, the padded service code 77, the
            // execution date as dd/MM/yyyy, then the start, end and spent times as HH:mm:ss.
            Assert.Equal("D1200012320234    77   10/05/202314:30:0015:10:0000:40:00", Linhas("12").Single());
            Assert.StartsWith("D1000012320234    01N", Linhas("10").Single());
            // Photos land in a subfolder named after the full order number.
            Assert.Equal("foto frente", File.ReadAllText(Path.Combine(PastaFotos, "00012320234", "frente.jpg")));
            Assert.Empty(Erros());
        }

        [Fact]
        public void Action3WithSeveralKeysSharesOneCodBuscaAndFetchesNoPhotos()
        {
            NaApi("executadas/2023/05/0012.json", Executadas);
            // The second key's file reuses the same content under order 00013020237, so each group
            // brings three rows.
            NaApi("executadas/2023/06/0013.json", Executadas.Replace("00012320234", "00013020237"));
            NaApi("fotos/2023/05/0012/00012320234/frente.jpg", "foto frente");
            // A row with CodBusca 41 is left in the table, so the run's rows get 42, one more than
            // the largest value present.
            StandIns.Exec("BDContas", "insert into GET_WEBAPI_INOVACAO (CodBusca, linha, D, Lote, situacao, numOs, anoOs) values (41, 'x', '99', '0001', 1, 1, 2023)");

            // Several keys are joined with '*', including a trailing one.
            Assert.Empty(Ui.Run(Ui.Args("3", "integracao_senha-integracao_" + StandIns.FieldApi + "_05/2023/0012*06/2023/0013*_7")));

            var linhas = StandIns.Query("BDContas", "select CodBusca, Lote, numOs from GET_WEBAPI_INOVACAO where CodBusca = 42 order by Lote, D");
            Assert.Equal(new[] { "0012 123", "0012 123", "0012 123", "0013 130", "0013 130", "0013 130" }, linhas.Select(r => r["Lote"] + " " + r["numOs"]));
            // A photo exists on the API for the first key, yet the photo folder stays empty when
            // several keys are given.
            Assert.Empty(Directory.GetFileSystemEntries(PastaFotos));
        }

        [Fact]
        public void Action13FetchesThePhotosOfOneOrder()
        {
            NaApi("fotos/2023/05/0012/00012320234/frente.jpg", "foto 123");
            NaApi("fotos/2023/05/0012/00012420235/frente.jpg", "foto 124");

            // The last argument names the one order whose photos are fetched, so the other order's
            // photo on the API is left alone.
            Assert.Empty(Ui.Run(Ui.Args("13", "integracao_senha-integracao_" + StandIns.FieldApi + "_05/2023/0012_7_00012420235")));

            Assert.Equal(new[] { "00012420235" }, Directory.GetDirectories(PastaFotos).Select(Path.GetFileName));
            Assert.Equal("foto 124", File.ReadAllText(Path.Combine(PastaFotos, "00012420235", "frente.jpg")));
            Assert.Empty(Erros());
        }

        [Fact]
        public void Action13ShowsPhotosItCouldNotExtract()
        {
            NaApi("fotos/2023/05/0012/00012420235/frente.jpg", "foto 124");
            NaApi("fotos/2023/05/0012/00012420235/verso.jpg", "verso 124");
            // A file with the same name already at the destination makes extraction fail, and the
            // message reports the photo folder.
            Directory.CreateDirectory(Path.Combine(PastaFotos, "00012420235"));
            File.WriteAllText(Path.Combine(PastaFotos, "00012420235", "frente.jpg"), "baixada antes");

            var boxes = Ui.Run(Ui.Args("13", "integracao_senha-integracao_" + StandIns.FieldApi + "_05/2023/0012_7_00012420235"));

            Assert.StartsWith("Erro ao extrair as fotos! Diretório (" + PastaFotos + ")", Assert.Single(boxes));
        }

        [Fact]
        public void Action16FetchesThePendingPhotosAndFlagsThem()
        {
            StandIns.Exec("BDRequerim", "delete from tbOs_iServiceWeb");
            StandIns.Exec("BDRequerim", "delete from OS");
            // Order 123 is flagged N and must be fetched; order 124 is already S and must be
            // skipped, even though the API holds a photo for it.
            foreach (var (os, fotos) in new[] { (123, "N"), (124, "S") })
            {
                StandIns.Exec("BDRequerim", "insert into OS (num_os, ano_os, Dv_OS) values (@n, 2023, 4)", ("@n", os));
                StandIns.Exec("BDRequerim", "insert into tbOs_iServiceWeb (num_os, ano_os, grupo, situacao, FotosBaixadas) values (@n, 2023, '2305', 1, @f)", ("@n", os), ("@f", fotos));
            }
            // The folder name is num_os padded to six digits, then the year, then Dv_OS: 123, 2023
            // and 4 give 00012320234. The group in the path comes from tbOs_iServiceWeb.
            NaApi("fotos/2023/05/2305/00012320234/frente.jpg", "foto 123");
            NaApi("fotos/2023/05/2305/00012420234/frente.jpg", "foto 124");

            Assert.Empty(Ui.Run(Ui.Args("16", "integracao_senha-integracao_" + StandIns.FieldApi + "_x_7")));

            Assert.Equal(new[] { "00012320234" }, Directory.GetDirectories(PastaFotos).Select(Path.GetFileName));
            // After the run both orders are S: 123 was flagged once its photos were copied, and
            // 124 already was.
            Assert.Equal("S S", string.Join(" ", StandIns.Query("BDRequerim", "select FotosBaixadas from tbOs_iServiceWeb order by num_os").Select(r => r["FotosBaixadas"])));
            Assert.Empty(Erros());
        }

        [Fact]
        public void Action16FlagsAnOrderWithSixDigits()
        {
            StandIns.Exec("BDRequerim", "delete from tbOs_iServiceWeb");
            StandIns.Exec("BDRequerim", "delete from OS");
            StandIns.Exec("BDRequerim", "insert into OS (num_os, ano_os, Dv_OS) values (123456, 2023, 4)");
            StandIns.Exec("BDRequerim", "insert into tbOs_iServiceWeb (num_os, ano_os, grupo, situacao, FotosBaixadas) values (123456, 2023, '2305', 1, 'N')");
            // A six-digit number needs no padding: 123456, 2023 and 4 give 12345620234.
            NaApi("fotos/2023/05/2305/12345620234/frente.jpg", "foto 123456");

            Assert.Empty(Ui.Run(Ui.Args("16", "integracao_senha-integracao_" + StandIns.FieldApi + "_x_7")));

            Assert.Equal("foto 123456", File.ReadAllText(Path.Combine(PastaFotos, "12345620234", "frente.jpg")));
            Assert.Equal("S", StandIns.Query("BDRequerim", "select FotosBaixadas from tbOs_iServiceWeb").Single()["FotosBaixadas"]);
        }

        [Fact]
        public void Action3ShowsAnOrderItCouldNotSaveAndKeepsNoPartOfIt()
        {
            // OS 124 is executed too, but the field sent no observation for it.
            NaApi("executadas/2023/05/0012.json", Executadas.Replace(@"""tipoStatusExecutado"": ""00"", ""observacao"": """"", @"""tipoStatusExecutado"": ""01"""));

            // Order 124 now has status 01 but no observacao field, so saving it fails.
            var boxes = Ui.Run(Ui.Args("3", "integracao_senha-integracao_" + StandIns.FieldApi + "_05/2023/0012_7"));

            Assert.StartsWith("Erro ao salvar os dados das Ordens de Serviço!", Assert.Single(boxes));
            // No row remains, not even those for order 123, so the orders of one run are saved all
            // or nothing.
            Assert.Empty(StandIns.Query("BDContas", "select linha from GET_WEBAPI_INOVACAO"));
        }

        [Fact]
        public void Action19QueriesEveryOrderOfTheTableAgain()
        {
            StandIns.Exec("BDRequerim", "delete from tbOs_iServiceWeb");
            StandIns.Exec("BDRequerim", "delete from OS");
            foreach (var (os, situacao) in new[] { (123, 1), (124, 1), (125, 0) })
            {
                // Dv_OS is os minus 119, so orders 123 and 124 get 4 and 5, matching 00012320234
                // and 00012420235 in the JSON. numarq 2305 is the group of the file at
                // executadas/2023/05/2305.json.
                StandIns.Exec("BDRequerim", "insert into OS (num_os, ano_os, Dv_OS, numarq) values (@n, 2023, @d, 2305)", ("@n", os), ("@d", os - 119));
                StandIns.Exec("BDRequerim", "insert into tbOs_iServiceWeb (num_os, ano_os, grupo, situacao, FotosBaixadas) values (@n, 2023, '2305', @s, 'N')", ("@n", os), ("@s", situacao));
            }
            NaApi("executadas/2023/05/2305.json", Executadas);

            // This action separates its arguments with '+', and it queries the orders listed in
            // tbOs_iServiceWeb again.
            Assert.Empty(Ui.Run(Ui.Args("19", "integracao+senha-integracao+" + StandIns.FieldApi + "+T+OS")));

            var linhas = StandIns.Query("BDContas", "select D, Lote, numOs, linha from GET_WEBAPI_INOVACAO order by numOs, D");
            // Order 123 brings its three rows. Order 124 is in the JSON with status 00 and gets
            // one row with D 0. Order 125 has situacao 0 and gets none.
            Assert.Equal(new[] { "10 123", "12 123", "50 123", "0 124" }, linhas.Select(r => r["D"] + " " + r["numOs"]));
            Assert.All(linhas, r => Assert.Equal("2305", r["Lote"]));
            // The D 0 row carries the text "Consulta na api" instead of a fixed-width line.
            Assert.Equal("Consulta na api", linhas[3]["linha"]);
            Assert.Empty(Erros());
        }
    }
}
