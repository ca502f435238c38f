/*
 * Drives the reading-grid actions through Ui.Run and checks the GradeLeit tables, the grid log and
 * the files kept on the field API side. Each test calls ApiDaGrade so the API user, its version
 * file and the tenant's settings exist, then Grade to insert a GradeLeit row in the state the
 * action starts from. Where the field's reply matters, the test also seeds API files before the
 * run. Tests that need a broken setting give it to a tenant name of their own through Telas, so
 * the shared GradeTests settings stay valid for the rest. Log reads the grid log back by the code
 * each test passes.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    /// <summary>Reading grids (action 8: send, receive, cancel), one reading (15) and grid photos (7).</summary>
    [Collection("program")]
    public class GradeTests
    {
        /// <summary>
        /// This is the Sistema value of the CONTROLETELAS rows, passed as the tenant by every test
        /// that needs no settings of its own.
        /// </summary>
        const string Sistema = "GradeTests";
        /// <summary>
        /// Folder behind the field API: tests seed its reply files and read back the grids it
        /// received.
        /// </summary>
        static readonly string Api = StandIns.DataOf("FieldApiStandIn");

        [Fact]
        public void SendMakesAMixedGridAvailableAndMarksItSent()
        {
            ApiDaGrade();
            // Mixed grid 2 starts in state 1 with no send date, which is the state a send starts
            // from.
            Grade(201, 2, "G0201202406AB", 1, null);
            // A12 row of a customer the grid does not hold: removed before sending.
            StandIns.Exec("BDContas", "INSERT INTO GradeLeit_A12 (Grade, Data_ref, Cod_gradeMista, Indice, CliCodigo) VALUES (201, '202406', 2, 1, 9999)");

            // The arguments are action 8, operation 1 (send), the grid, the reference, the mixed
            // code, the index, the GradeLeit_Log code that Log reads, the machine, the tenant and
            // the API address. A successful send returns nothing.
            Assert.Empty(Ui.Run(Ui.Args("8", "1", "201", "202406", "2", "1", "61", "MAQ01", Sistema, StandIns.FieldApi)));

            var grade = StandIns.Query("BDContas", "SELECT Situacao, Arquivo FROM GradeLeit WHERE Grade = 201").Single();
            // Situacao goes from 1 to 3, and Arquivo keeps a JSON holding the file name the API
            // received.
            Assert.Equal(3, Convert.ToInt32(grade["Situacao"]));
            Assert.Equal("G0201202406AB", (string)JObject.Parse((string)grade["Arquivo"])["NomeArquivo"]);
            // The grid file on the API side carries as LeituristaCodigo the Cod_leiturista 7
            // written by Grade.
            Assert.Equal(7, (int)JObject.Parse(File.ReadAllText(Path.Combine(Api, "grades", "G0201202406AB.json")))["LeituristaCodigo"]);
            Assert.Empty(StandIns.Query("BDContas", "SELECT * FROM GradeLeit_A12 WHERE Grade = 201"));
            Assert.Contains(Log(61), m => m.StartsWith("Grade enviada com sucesso!"));
            Assert.Empty(StandIns.Query("BDContas", "SELECT * FROM tbLOG_progSuporteTorvaDex WHERE dsLog LIKE '8 - Erro%'"));
        }

        [Fact]
        public void SendRemovesA16RowsOfACustomerTheGridDoesNotHold()
        {
            ApiDaGrade();
            Grade(207, 0, "G0207202406AB", 1, null);
            StandIns.Exec("BDContas", "INSERT INTO GradeLeit_A16 (Grade, Data_ref, Cod_gradeMista, Indice, CliCodigo, TipoCategoria, SubCategoria, FracaoCategoria, CobraEsgotoCategoria, TipoCobrancaEsgoto, PercCobrancaEsgoto, TipoDescontoFaixa, TipoAcaoPrimeiraFaixa, IsentaFaturaTarifaMinima, ImprimeFaturaIsenta, TipoCriterioFaturaIsenta) " +
                "VALUES (207, '202406', 0, 1, 9999, 1, 0, 1, 'S', 0, 0, 0, 0, 'N', 'N', 0)");

            // This is the same send, but for a grid that is not mixed, with its own log code.
            Assert.Empty(Ui.Run(Ui.Args("8", "1", "207", "202406", "0", "1", "67", "MAQ01", Sistema, StandIns.FieldApi)));

            Assert.Empty(StandIns.Query("BDContas", "SELECT * FROM GradeLeit_A16 WHERE Grade = 207"));
            Assert.Contains(Log(67), m => m.StartsWith("Grade enviada com sucesso!"));
        }

        [Fact]
        public void SendCarriesTheSewageFlagOfEachService()
        {
            ApiDaGrade();
            Grade(208, 0, "G0208202406AB", 1, null);
            // An A11 row for customer 1234 makes the A12 row of that customer one the grid holds,
            // so the row is kept and sent.
            StandIns.Exec("BDContas", "INSERT INTO GradeLeit_A11 (Grade, Data_ref, Cod_gradeMista, Indice, Codigo) VALUES (208, '202406', 0, 1, 1234)");
            StandIns.Exec("BDContas", "INSERT INTO GradeLeit_A12 (Grade, Data_ref, Cod_gradeMista, Indice, CliCodigo, Codigo, DescricaoServico, Tipo, TipoAplicacao, TipoValor, ValorPercentualConsumo, " +
                "ConsideraServicoCalculoEsgotoGrupoCalculo, FaturaValorOutrosServicosMaiorZero, ValorMaximoAcrescimoDesconto, TipoServicoImposto, ConsumoLimite) VALUES (208, '202406', 0, 1, 1234, 5, 'TAXA', 1, 1, 1, 2.5, 'S', 'N', 0, 0, 0)");

            Assert.Empty(Ui.Run(Ui.Args("8", "1", "208", "202406", "0", "1", "68", "MAQ01", Sistema, StandIns.FieldApi)));

            var a12 = JObject.Parse(File.ReadAllText(Path.Combine(Api, "grades", "G0208202406AB.json")))["A12"].Single();
            // Both flags reach the API as the 'S' and 'N' strings stored in the A12 row.
            Assert.Equal(("S", "N"), ((string)a12["ConsideraServicoCalculoEsgotoGrupoCalculo"], (string)a12["FaturaValorOutrosServicosMaiorZero"]));
        }

        [Fact]
        public void ReceiveWritesTheReadingsTheFieldReturned()
        {
            ApiDaGrade();
            // State 3 with a send date is a grid already sent and ready to receive.
            Grade(202, 0, "G0202202406AB", 3, new DateTime(2024, 6, 1, 8, 0, 0));
            Directory.CreateDirectory(Path.Combine(Api, "retornos"));
            // The reply has d01 readings, d02 services, d03 customer data, d10 operations and d08
            // PIX data, each keyed by customer 5678 and named after the grid file.
            File.WriteAllText(Path.Combine(Api, "retornos", "G0202202406AB.json"), @"{""nomeArquivo"":""G0202202406AB"",
                ""d01"":[{""codigo"":""5678"",""leituraAtual"":345,""dataColeta"":""10/06/2024"",""horaColeta"":""14:30:00"",""codigoOcorrencia01"":"""",""valorTotal"":52.3}],
                ""d02"":[{""cliCodigo"":""5678"",""codigo"":5,""valorCalculado"":6.8,""descricaoServico"":""TAXA DE LIXO""}],
                ""d03"":[{""cliCodigo"":""5678"",""nome"":""MARIA DA SILVA"",""numeroMoradores"":3}],
                ""d10"":[{""cliCodigo"":""5678"",""leiCodigo"":7,""tipoOperacao"":1,""dataHoraOperacao"":""10/06/2024 14:30:00"",""leitura"":345,""linha"":1}],
                ""d08"":[{""codigoCliente"":""5678"",""txid"":""TX5678"",""tipopix"":1,""qrcode"":""000201""}]}");

            // The form joins "Logs" straight onto BaseDirectory, which has no final separator in the test host.
            var logs = AppDomain.CurrentDomain.BaseDirectory + "Logs";
            // Return files of earlier runs are removed, so the Single below sees only this run's
            // file.
            foreach (var anterior in Directory.Exists(logs) ? Directory.GetFiles(logs, "Grade_RET_G0202202406_*.json") : new string[0])
                File.Delete(anterior);

            // Operation 2 receives the grid.
            Assert.Empty(Ui.Run(Ui.Args("8", "2", "202", "202406", "0", "1", "62", "MAQ01", Sistema, StandIns.FieldApi)));

            // Receiving moves Situacao from 3 to 10.
            Assert.Equal(10, Convert.ToInt32(StandIns.Query("BDContas", "SELECT Situacao FROM GradeLeit WHERE Grade = 202").Single()["Situacao"]));
            var d01 = StandIns.Query("BDContas", "SELECT leituraAtual, codigoOcorrencia01 FROM GradeLeit_D01 WHERE Grade = 202").Single();
            // An empty codigoOcorrencia01 in the reply is stored as 0000.
            Assert.Equal((345, "0000"), (Convert.ToInt32(d01["leituraAtual"]), (string)d01["codigoOcorrencia01"]));
            Assert.Equal("TAXA DE LIXO", StandIns.Query("BDContas", "SELECT descricaoServico FROM GradeLeit_D02 WHERE Grade = 202").Single()["descricaoServico"]);
            Assert.Equal("MARIA DA SILVA", StandIns.Query("BDContas", "SELECT nome FROM GradeLeit_D03 WHERE Grade = 202").Single()["nome"]);
            Assert.Equal("TX5678", StandIns.Query("BDContas", "SELECT txid FROM GradeLeit_D08 WHERE Grade = 202").Single()["txid"]);
            // The d10 text of date and time is stored as one DateTime value.
            Assert.Equal(new DateTime(2024, 6, 10, 14, 30, 0), StandIns.Query("BDContas", "SELECT dataHoraOperacao FROM GradeLeit_D10 WHERE Grade = 202").Single()["dataHoraOperacao"]);
            // The reply body is what Logs/Grade_RET_*.json keeps.
            var retorno = Directory.GetFiles(logs, "Grade_RET_G0202202406_*.json").Single();
            // Parsing twice accepts the body whether the file holds the JSON object itself or a
            // JSON string that wraps it.
            Assert.Equal("G0202202406AB", (string)JObject.Parse(JToken.Parse(File.ReadAllText(retorno)).ToString())["nomeArquivo"]);
        }

        [Fact]
        public void CancelRemovesTheGridFromTheFieldAndMarksItCancelled()
        {
            ApiDaGrade();
            Grade(203, 0, "G0203202406AB", 3, new DateTime(2024, 6, 1, 8, 0, 0));
            Directory.CreateDirectory(Path.Combine(Api, "grades"));
            // This grid file on the API side is the one the cancel must delete.
            File.WriteAllText(Path.Combine(Api, "grades", "G0203202406AB.json"), "{\"NomeArquivo\":\"G0203202406AB\"}");

            // Operation 6 cancels the grid.
            Assert.Empty(Ui.Run(Ui.Args("8", "6", "203", "202406", "0", "1", "63", "MAQ01", Sistema, StandIns.FieldApi)));

            // Cancelling moves Situacao from 3 to 9 and removes the API's grid file.
            Assert.Equal(9, Convert.ToInt32(StandIns.Query("BDContas", "SELECT Situacao FROM GradeLeit WHERE Grade = 203").Single()["Situacao"]));
            Assert.False(File.Exists(Path.Combine(Api, "grades", "G0203202406AB.json")));
            Assert.Contains(Log(63), m => m.StartsWith("Grade cancelada com sucesso!"));
        }

        [Fact]
        public void CancelWithATokenRefusedWithoutDescriptionShowsTheStatus()
        {
            ApiDaGrade();
            // The address has a path the API does not serve, so the token request gets a 404 with no body.
            Telas("GradeTestsUrl", (4, StandIns.FieldApi + "/x"), (5, "leitura"), (6, "segredo"));
            Grade(205, 0, "G0205202406AB", 3, new DateTime(2024, 6, 1, 8, 0, 0));

            // The message keeps an empty API description after MensgemAPI=. Nothing is cancelled,
            // so the grid stays at 3.
            Assert.Equal(new[] { "Retorno do token inválido da API(b). StatusCode=NotFound, MensgemAPI=" },
                Ui.Run(Ui.Args("8", "6", "205", "202406", "0", "1", "65", "MAQ01", "GradeTestsUrl", StandIns.FieldApi), 60));
            Assert.Equal(3, Convert.ToInt32(StandIns.Query("BDContas", "SELECT Situacao FROM GradeLeit WHERE Grade = 205").Single()["Situacao"]));
        }

        [Fact]
        public void CancelWithATimeoutSettingThatIsNoWholeNumberIsLogged()
        {
            ApiDaGrade();
            // Index 10 holds a timeout of 30.5, which is not a whole number. A tenant of its own
            // keeps this value away from the other tests.
            Telas("GradeTestsTempo", (4, StandIns.FieldApi), (5, "leitura"), (6, "segredo"), (10, "30.5"));
            Grade(206, 0, "G0206202406AB", 3, new DateTime(2024, 6, 1, 8, 0, 0));

            // Nothing is returned, and the failure reaches only the grid log under code 66.
            Assert.Empty(Ui.Run(Ui.Args("8", "6", "206", "202406", "0", "1", "66", "MAQ01", "GradeTestsTempo", StandIns.FieldApi), 60));
            Assert.Contains(Log(66), m => m.StartsWith("Problema ao cancelar grade"));
        }

        [Fact]
        public void OneReadingWithATokenRefusedWithoutDescriptionShowsTheStatus()
        {
            ApiDaGrade();
            // The shared SysMGFContas rows are removed, so only a user and password are left and
            // there is no address row. The address then comes from the argument.
            StandIns.Exec("BDContas", "DELETE FROM CONTROLETELAS WHERE Sistema = 'SysMGFContas' AND Tela = 'WEBAPIINOVACAO'");
            Telas("SysMGFContas", (5, "leitura"), (6, "segredo"));

            Assert.Contains("Retorno do token inválido da API(b). StatusCode=NotFound, MensgemAPI=",
                Ui.Run(Ui.Args("15", StandIns.FieldApi + "/x_06_2024_5681_88"), 60));
        }

        [Fact]
        public void OneReadingFromAnApiThatCannotBeReachedIsLogged()
        {
            StandIns.Exec("BDContas", "DELETE FROM CONTROLETELAS WHERE Sistema = 'SysMGFContas' AND Tela = 'WEBAPIINOVACAO'");

            // An API that cannot be reached is logged under consultarLeituraIndividual, and the
            // run returns nothing.
            Assert.Empty(Ui.Run(Ui.Args("15", "http://127.0.0.1:1_06_2024_5682_88"), 60));
            Assert.NotEmpty(StandIns.Query("BDContas", "SELECT * FROM tbLOG_progSuporteTorvaDex WHERE dsLog LIKE 'consultarLeituraIndividual - Erro%'"));
        }

        [Fact]
        public void OneReadingGoesIntoLeiturasAndNoneWhenTheFieldHasNone()
        {
            ApiDaGrade();
            StandIns.Exec("BDContas", "DELETE FROM CONTROLETELAS WHERE Sistema = 'SysMGFContas' AND Tela = 'WEBAPIINOVACAO'");
            StandIns.Exec("BDContas", "INSERT INTO CONTROLETELAS (Sistema, Tela, Indice, Valor) VALUES ('SysMGFContas', 'WEBAPIINOVACAO', 5, 'leitura')");
            StandIns.Exec("BDContas", "INSERT INTO CONTROLETELAS (Sistema, Tela, Indice, Valor) VALUES ('SysMGFContas', 'WEBAPIINOVACAO', 6, 'segredo')");
            // The field holds one reading for connection 5679, for month 06 only.
            File.WriteAllText(Path.Combine(Api, "leituras.json"), @"[{""codigoCliente"":""5679"",""mes"":""06"",""ano"":""2024"",
                ""d01"":[{""dataColeta"":""10/06/2024"",""horaColeta"":""14:30:00"",""leituraAtual"":345,""codigoOcorrencia01"":""12"",""codigoAgente"":7,""latitudeGPS"":-23.5,""longitudeGPS"":-46.6,""consumoFaturado"":45,""consumoReal"":45}]}]");

            Assert.Empty(Ui.Run(Ui.Args("15", StandIns.FieldApi + "_06_2024_5679_88")));
            // This call asks for month 07, for which the file has no reading, so it must add no
            // row. The Single below proves it.
            Assert.Empty(Ui.Run(Ui.Args("15", StandIns.FieldApi + "_07_2024_5679_88")));

            // From _06_2024_5679_88 come data_ref 202406, cod_ligacao 5679 and cod_cliente 88.
            // data_leitura joins dataColeta with horaColeta.
            var leitura = StandIns.Query("BDContas", "SELECT data_ref, data_leitura, leitura, cod_cliente FROM LEITURAS WHERE cod_ligacao = 5679").Single();
            Assert.Equal((202406, new DateTime(2024, 6, 10, 14, 30, 0), 345, 88),
                (Convert.ToInt32(leitura["data_ref"]), (DateTime)leitura["data_leitura"], Convert.ToInt32(leitura["leitura"]), Convert.ToInt32(leitura["cod_cliente"])));
            Assert.Empty(StandIns.Query("BDContas", "SELECT * FROM tbLOG_progSuporteTorvaDex WHERE dsLog LIKE '15 - Erro%'"));
        }

        [Fact]
        public void PhotosOfAGridAreExtractedIntoThePhotoFolder()
        {
            ApiDaGrade();
            var pasta = Path.Combine(StandIns.Data, "fotos-leitura");
            Directory.CreateDirectory(pasta);
            // CONTROLE_OS index 4 of SysWELTENEXContas names the folder the photos are extracted
            // to.
            StandIns.Exec("BDContas", "DELETE FROM CONTROLETELAS WHERE Sistema = 'SysWELTENEXContas' AND Tela = 'CONTROLE_OS' AND Indice = 4");
            StandIns.Exec("BDContas", "INSERT INTO CONTROLETELAS (Sistema, Tela, Indice, Valor) VALUES ('SysWELTENEXContas', 'CONTROLE_OS', 4, @v)", ("@v", pasta));
            // On the API side, photos sit under year, month, grid and connection.
            var fotos = Path.Combine(Api, "fotos", "2024", "06", "0204", "5680");
            Directory.CreateDirectory(fotos);
            File.WriteAllText(Path.Combine(fotos, "5680_hidrometro.jpg"), "JPEG");

            // The action 7 argument is grid, month, year, machine and tenant joined by
            // underscores.
            Assert.Empty(Ui.Run(Ui.Args("7", "0204_06_2024_MAQ01_" + Sistema)));

            // The photo lands unchanged in a subfolder named after the connection.
            Assert.Equal("JPEG", File.ReadAllText(Path.Combine(pasta, "5680", "5680_hidrometro.jpg")));
            Assert.Empty(StandIns.Query("BDContas", "SELECT * FROM tbLOG_progSuporteTorvaDex WHERE dsLog LIKE '7 - Erro%'"));
        }

        /// <summary>The API user, its version and the tenant's ControleTelas rows (4 address, 5 user, 6 password).</summary>
        static void ApiDaGrade()
        {
            StandIns.ApiUser("leitura", "segredo");
            // The version file and the tenant rows are written only when missing, so later tests
            // reuse what the first one wrote. The check looks at any Tela of Sistema.
            if (!File.Exists(Path.Combine(Api, "versao.json")))
                File.WriteAllText(Path.Combine(Api, "versao.json"), "{\"produto\":\"ReaderWeb\",\"versao\":\"9.3\",\"release\":\"6/2024\"}");
            if (StandIns.Query("BDContas", "SELECT Valor FROM CONTROLETELAS WHERE Sistema = '" + Sistema + "'").Count == 0)
                Telas(Sistema, (4, StandIns.FieldApi), (5, "leitura"), (6, "segredo"));
        }

        /// <summary>
        /// Replaces the WEBAPIINOVACAO rows of one tenant. Existing rows are deleted first, so the
        /// given index and value pairs are the complete set afterwards.
        /// </summary>
        static void Telas(string sistema, params (int indice, string valor)[] linhas)
        {
            StandIns.Exec("BDContas", "DELETE FROM CONTROLETELAS WHERE Sistema = @s AND Tela = 'WEBAPIINOVACAO'", ("@s", sistema));
            foreach (var (indice, valor) in linhas)
                StandIns.Exec("BDContas", "INSERT INTO CONTROLETELAS (Sistema, Tela, Indice, Valor) VALUES (@s, 'WEBAPIINOVACAO', @i, @v)", ("@s", sistema), ("@i", indice), ("@v", valor));
        }

        /// <summary>
        /// Inserts a GradeLeit row for reference 202406, index 1 and reader 7, with empty
        /// Observacao, Arquivo and ArquivoRet. The envio argument is the send date, and tests
        /// starting from an unsent grid pass null.
        /// </summary>
        static void Grade(int grade, int mista, string nomeArquivo, int situacao, DateTime? envio) =>
            StandIns.Exec("BDContas", "INSERT INTO GradeLeit (Grade, Data_ref, Cod_gradeMista, Indice, Cod_leiturista, NomeArquivo, Dt_Envio, Observacao, Situacao, Arquivo, ArquivoRet) " +
                "VALUES (@g, '202406', @m, 1, 7, @n, @e, '', @s, '', '')", ("@g", grade), ("@m", mista), ("@n", nomeArquivo), ("@e", envio), ("@s", situacao));

        /// <summary>
        /// Returns the messages in GradeLeit_Log under the code a test passed as the seventh action
        /// 8 argument. A distinct code per test keeps their messages apart.
        /// </summary>
        static string[] Log(int codigo) =>
            StandIns.Query("BDContas", "SELECT Mensagem FROM GradeLeit_Log WHERE CodGradeLeituraLog = " + codigo).Select(r => (string)r["Mensagem"]).ToArray();
    }
}
