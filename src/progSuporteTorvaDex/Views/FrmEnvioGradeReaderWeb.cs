/*
 * Runs one grade operation per form instance against a remote HTTP API and the local data, chosen
 * by Operacao: 1 builds and sends a grade, 2 and 3 take a returned grade from the API or from a
 * JSON file, 5 prints a file's lines, 6 cancels a sent grade, and 7 fetches one reading. A
 * constructor stores the inputs, then the designer's enabled one-millisecond timer fires
 * timer1_Tick, which disables the timer, runs the chosen case and disposes the form. Data access
 * and logging go through an EnvioGradeWeb built from the Orgao and this form. API tokens are
 * cached per slot and renewed when stale, and a local passo counter records how far each case got
 * for the error logs.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using progSuporteTorvaDex.Controller;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Model.Inovacao;
using System.IO;
using RestSharp;

namespace progSuporteTorvaDex.Views
{
    public partial class FrmEnvioGradeReaderWeb : Form
    {
        private int envioRecebimento;
        /// <summary>
        /// Grade record passed in by the caller. timer1_Tick replaces it with the copy that
        /// BuscaDadosGradeLeit returns, then writes status, payload and dates back through it with
        /// AtualizarDadosGradeLeit.
        /// </summary>
        GradeLeit gradeLeit = null;
        /// <summary>
        /// Key of the grade's log row. It is passed unchanged to every EnvioGradeWeb lookup and
        /// update, so all of them work on the same grade.
        /// </summary>
        int codGradeLeituraLog;
        /// <summary>
        /// Selects the case that timer1_Tick runs. A value with no case (such as 4) runs nothing
        /// and the form is simply disposed.
        /// </summary>
        int Operacao;
        /// <summary>
        /// Handed to the EnvioGradeWeb constructor at the start of each tick.
        /// </summary>
        Orgao orgao = null;
        public string sistema;
        public int linhaLog;
        public string idMaquina;
        /// <summary>
        /// File path read by cases 3 and 5. It defaults to an empty string, for which File.Exists
        /// returns false, so case 3 logs that the file is missing and case 5 does nothing.
        /// </summary>
        public string endArquivo;
        /// <summary>
        /// Set from the object argument of the first constructor. It chooses between the two
        /// payload shapes in case 1 and is passed to the A11 and A27 lookups.
        /// </summary>
        VersaoAPIInovacao versaoapi;
        /// <summary>
        /// Month and year of the reading asked for in case 7. Both go into the query string as
        /// given, and year followed by month, with no separator, forms the reference passed to
        /// AtualizaLeitura_Web.
        /// </summary>
        public string mes_leit;
        public string ano_leit;
        /// <summary>
        /// Base URL for case 7; both the token request and the reading query are built on it,
        /// unlike the other cases, which read their base URL from the service.
        /// </summary>
        public string url_leit;
        /// <summary>
        /// Sent as the codigoCliente query value in case 7, while cod_cliente_leit is passed
        /// separately to AtualizaLeitura_Web.
        /// </summary>
        public string cod_ligacao_leit;
        public string cod_cliente_leit;


        /// <summary>
        /// pt-BR culture used to format the date strings stored on the grade. The first constructor
        /// adjusts its patterns and number format; the second leaves the pt-BR defaults, which does
        /// not change the strings built here because they use explicit patterns.
        /// </summary>
        System.Globalization.CultureInfo minhaCultura = new System.Globalization.CultureInfo("pt-BR");
        /// <summary>
        /// Body or summary of the last API reply, shared between the request and the log lines that
        /// report the outcome. Cases 1 and 6 reset it before sending.
        /// </summary>
        private string resultadoTransm = "";
        /// <summary>
        /// Set only by SendRequestAsync from the reply's status code.
        /// </summary>
        private int statusCode = 0;
        /// <summary>
        /// Sets up the form for the grade operations: it stores gradeLeit, codGradeLeituraLog,
        /// endArquivo and versaoapi, which cases 1, 2, 3, 5 and 6 read, while case 7 reads the
        /// fields set by the other constructor. versaoapi arrives as object and is cast, so an
        /// object of another type throws InvalidCastException, and null fails when the label text
        /// is built.
        /// </summary>
        public FrmEnvioGradeReaderWeb(Model.Orgao vOrgao, GradeLeit gradeLeit, int vCodGradeLeituraLog, int Operacao, string idMaquina, string sistema, object versaoapi, string endArquivo = "")
        {
            InitializeComponent();
            this.gradeLeit = gradeLeit;
            codGradeLeituraLog = vCodGradeLeituraLog;
            orgao = vOrgao;
            linhaLog = 0;
            this.Operacao = Operacao;
            this.idMaquina = idMaquina;
            this.sistema = sistema;
            this.endArquivo = endArquivo;
            this.versaoapi = (Model.VersaoAPIInovacao)versaoapi;
            // Showing the form and pumping pending messages lets the window, the version label and
            // the progress bar paint before the work starts.
            this.Visible = true;
            // Text reads "Versao API Inovação: " then versaoAPI, two spaces and release; both
            // values are also what the version test in case 1 parses.
            lblversaoapi.Text = "Versao API Inovação: " + this.versaoapi.versaoAPI + "  " + this.versaoapi.release;
            progressBar1.Visible = true;
            Application.DoEvents();
            lstMensagem.Items.Clear();

            // Adjusts the pt-BR culture to day/month/year short dates, 24-hour times, a dot as
            // decimal separator with two digits and no group separator; for example, 1234.5
            // formatted with "N" becomes "1234.50" instead of the default "1.234,50".
            minhaCultura.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
            minhaCultura.DateTimeFormat.ShortTimePattern = "HH:mm:ss";
            minhaCultura.NumberFormat.NumberDecimalDigits = 2;
            minhaCultura.NumberFormat.NumberDecimalSeparator = ".";
            minhaCultura.NumberFormat.NumberGroupSeparator = "";
        }

        /// <summary>
        /// Sets up the form for the single-reading query of case 7, storing month, year, connection
        /// code, base URL and client code. gradeLeit, versaoapi and endArquivo stay at their
        /// defaults, and the progress bar is hidden because case 7 never advances it.
        /// </summary>
        public FrmEnvioGradeReaderWeb(Orgao vOrgao, int Operacao, string mes, string ano, string cod_ligacao, string url, string cod_cliente)
        {
            InitializeComponent();
            orgao = vOrgao;
            this.Operacao = Operacao;
            mes_leit = mes;
            ano_leit = ano;
            cod_ligacao_leit = cod_ligacao;
            url_leit = url;
            cod_cliente_leit = cod_cliente;
            Application.DoEvents();
            progressBar1.Visible = false;
            lstMensagem.Items.Clear();
        }

        /// <summary>
        /// Wired to Load by the designer but empty, so all work starts from the timer tick instead.
        /// </summary>
        private void FrmEnvioGradeReaderWeb_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Advances the progress bar by one and pumps window messages so it redraws during the long
        /// synchronous steps. Value must stay within Minimum and Maximum: the designer leaves
        /// Maximum at the ProgressBar default of 100, and a Value past it throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        void carrega_progressbar()
        {
            progressBar1.Value = progressBar1.Value + 1;
            Application.DoEvents();
        }

        /// <summary>
        /// Posts the grade as UTF-8 JSON to urlEnvio and always returns a response object. A reply
        /// from the server comes back as is, including non-success codes, and its code is kept in
        /// statusCode; any exception is turned into a response with status 500 and logged through
        /// serviceGradeWeb with the step reached.
        /// </summary>
        public async Task<HttpResponseMessage> SendRequestAsync(progSuporteTorvaDex.Model.Inovacao.ArquivoPadraoViewModel Grade, string token, string urlEnvio, EnvioGradeWeb serviceGradeWeb)
        {
            // Restarts the bar at 0 with a maximum of 58, so later calls to carrega_progressbar
            // count against that range.
            progressBar1.Value = 0;
            progressBar1.Maximum = 58;
            int passo = 0;
            carrega_progressbar();
            using (var client = new HttpClient())
            {
                // passo values 500 to 506 mark each step; the catch writes the last one into the
                // log, so a log entry of 505 means the POST itself failed.
                passo = 500;
                string jsonGrade = JsonConvert.SerializeObject(Grade);
                HttpResponseMessage responseMessage = null;
                passo = 501;
                try
                {
                    passo = 502;
                    StringContent contentString = new StringContent(jsonGrade, System.Text.Encoding.UTF8, "application/json");
                    passo = 503;
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    passo = 504;
                    // The Authorization header is added only for a non-blank token. A null token
                    // throws at Trim inside the try, which the catch turns into a 500 response.
                    if (token.Trim().Length > 0)
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                    passo = 505;
                    // PostAsync does not throw on error status codes, so a 4xx or 5xx reply lands
                    // here as a normal response and is reported through statusCode.
                    responseMessage = await client.PostAsync(urlEnvio, contentString);
                    passo = 506;
                    statusCode = (int)responseMessage.StatusCode;
                }
                catch (Exception ex)
                {
                    // With no response from the server yet, a new one is created so the caller
                    // never receives null. The reason phrase carries the full exception text,
                    // while the log gets only its message.
                    if (responseMessage == null) responseMessage = new HttpResponseMessage();

                    responseMessage.StatusCode = System.Net.HttpStatusCode.InternalServerError;
                    responseMessage.ReasonPhrase = string.Format("Falha ao enviar grade: {0}", ex);
                    serviceGradeWeb.gravarLogExterno(0, "Erro ao transmitir grade[" + passo.ToString() + "]\n" + ex.Message, 1);
                }
                return responseMessage;
                
            }
        }

        /// <summary>
        /// Does all the form's work in one run. Although marked async, the body awaits nothing:
        /// HTTP calls are waited on with .Result or run through RestSharp's synchronous Execute, so
        /// the whole operation runs on the UI thread within this tick. Each case ends with a break,
        /// and Dispose below closes the form afterwards.
        /// </summary>
        private async void timer1_Tick(object sender, EventArgs e)
        {
            string urlEnvio = "";
            string urlBase = "";
            string usuarioToken = "";
            string senhaToken = "";
            string token = "";
            string tokenResp = "";
            // AppDomain.BaseDirectory normally ends with a directory separator, so appending
            // "Logs" names a subfolder of the application folder where the sent and returned JSON
            // copies are written.
            string pathPadrao = AppDomain.CurrentDomain.BaseDirectory;
            string pathLog = pathPadrao + "Logs";
            string nomeArquivoJson = "";
            int status = 0;
            // Progress marker for error logs. Each case uses its own range (1 to 29 for sending,
            // 30 to 58 for receiving, 100 to 133 for cancelling), so a logged number shows both
            // the operation and how far it got.
            int passo = 0;
            // Set when the cached token is missing or stale; a token request is then made with the
            // stored user and password.
            bool novoToken =false;
            // Filled from the screen setting read with buscaValorTelas; a positive whole number
            // sets both.
            bool utilizaTimeOut = false;
            double timeOut = 0;
            string tempControleTelas = "";
                
            // Turned off before anything else: the interval is one millisecond and
            // carrega_progressbar pumps messages, so a timer left running could enter this handler
            // again while the first run is still working.
            timer1.Enabled = false;
            // One service object per tick; it receives this form together with the Orgao.
            EnvioGradeWeb serviceGradeWeb = new EnvioGradeWeb(orgao, this);
            GradeLeit grade = null;
            switch (Operacao)
            {
                // Send: load the grade, build the payload from its records, store a copy, get a
                // token, post it and record the outcome on the grade.
                case 1:
                    // The third argument is the operation number; when the lookup returns null the
                    // case ends without a log entry from this method.
                    grade = serviceGradeWeb.BuscaDadosGradeLeit(gradeLeit, codGradeLeituraLog, 1);
                    passo = 1;
                    carrega_progressbar();
                    if (grade != null)
                    {
                        gradeLeit = grade;
                        passo = 2;
                        carrega_progressbar();
                        try
                        {
                            serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (06).", 1);
                            serviceGradeWeb.ajustarRegistrosEnvio(Operacao, gradeLeit, codGradeLeituraLog);
                            passo = 3;
                            carrega_progressbar();
                            // A01 is a single object and A02 to A25 and A27 are lists; there is no
                            // A26 lookup. A11 and A27 also receive versaoapi, so their content can
                            // vary with the API version.
                            RegistroA01ViewModel a01 = serviceGradeWeb.BuscaDadosGradeA01(gradeLeit, codGradeLeituraLog);
                            List<RegistroA02ViewModel> a02 = serviceGradeWeb.BuscaDadosGradeA02(gradeLeit, codGradeLeituraLog);
                            List<RegistroA03ViewModel> a03 = serviceGradeWeb.BuscaDadosGradeA03(gradeLeit, codGradeLeituraLog);
                            List<RegistroA04ViewModel> a04 = serviceGradeWeb.BuscaDadosGradeA04(gradeLeit, codGradeLeituraLog);
                            List<RegistroA05ViewModel> a05 = serviceGradeWeb.BuscaDadosGradeA05(gradeLeit, codGradeLeituraLog);
                            List<RegistroA06ViewModel> a06 = serviceGradeWeb.BuscaDadosGradeA06(gradeLeit, codGradeLeituraLog);
                            List<RegistroA07ViewModel> a07 = serviceGradeWeb.BuscaDadosGradeA07(gradeLeit, codGradeLeituraLog);
                            List<RegistroA08ViewModel> a08 = serviceGradeWeb.BuscaDadosGradeA08(gradeLeit, codGradeLeituraLog);
                            List<RegistroA09ViewModel> a09 = serviceGradeWeb.BuscaDadosGradeA09(gradeLeit, codGradeLeituraLog);
                            List<RegistroA10ViewModel> a10 = serviceGradeWeb.BuscaDadosGradeA10(gradeLeit, codGradeLeituraLog);
                            List<RegistroA11ViewModel> a11 = serviceGradeWeb.BuscaDadosGradeA11(gradeLeit, codGradeLeituraLog, versaoapi);
                            List<RegistroA12ViewModel> a12 = serviceGradeWeb.BuscaDadosGradeA12(gradeLeit, codGradeLeituraLog);
                            List<RegistroA13ViewModel> a13 = serviceGradeWeb.BuscaDadosGradeA13(gradeLeit, codGradeLeituraLog);
                            List<RegistroA14ViewModel> a14 = serviceGradeWeb.BuscaDadosGradeA14(gradeLeit, codGradeLeituraLog);
                            List<RegistroA15ViewModel> a15 = serviceGradeWeb.BuscaDadosGradeA15(gradeLeit, codGradeLeituraLog);
                            List<RegistroA16ViewModel> a16 = serviceGradeWeb.BuscaDadosGradeA16(gradeLeit, codGradeLeituraLog);
                            List<RegistroA17ViewModel> a17 = serviceGradeWeb.BuscaDadosGradeA17(gradeLeit, codGradeLeituraLog);
                            List<RegistroA18ViewModel> a18 = serviceGradeWeb.BuscaDadosGradeA18(gradeLeit, codGradeLeituraLog);
                            List<RegistroA19ViewModel> a19 = serviceGradeWeb.BuscaDadosGradeA19(gradeLeit, codGradeLeituraLog);
                            List<RegistroA20ViewModel> a20 = serviceGradeWeb.BuscaDadosGradeA20(gradeLeit, codGradeLeituraLog);
                            List<RegistroA21ViewModel> a21 = serviceGradeWeb.BuscaDadosGradeA21(gradeLeit, codGradeLeituraLog);
                            List<RegistroA22ViewModel> a22 = serviceGradeWeb.BuscaDadosGradeA22(gradeLeit, codGradeLeituraLog);
                            List<RegistroA23ViewModel> a23 = serviceGradeWeb.BuscaDadosGradeA23(gradeLeit, codGradeLeituraLog);
                            List<RegistroA24ViewModel> a24 = serviceGradeWeb.BuscaDadosGradeA24(gradeLeit, codGradeLeituraLog);
                            List<RegistroA25ViewModel> a25 = serviceGradeWeb.BuscaDadosGradeA25(gradeLeit, codGradeLeituraLog);
                            List<RegistroA27ViewModel> a27 = serviceGradeWeb.BuscaDadosGradeA27(gradeLeit, codGradeLeituraLog, versaoapi);

                            // At this point Dt_Envio holds only the date, as "dd/MM/yyyy", because
                            // this is the value placed in the payload built next.
                            grade.Dt_Envio = DateTime.Now.ToString("dd/MM/yyyy", minhaCultura);
                            passo = 4;
                            carrega_progressbar();
                            object Grade;
                            if (Convert.ToDouble(versaoapi.versaoAPI) >= 9.2 && Convert.ToInt32(versaoapi.release.Split('/')[0]) >= 6 || Convert.ToDouble(versaoapi.versaoAPI) >= 9.3)
                            {

                                // Both shapes receive the trimmed file name, reader code and send
                                // date ahead of the record sets; only this one takes a27.
                                Grade = new ArquivoPadraoViewModel_920(grade.NomeArquivo.Trim(), grade.Cod_leiturista, grade.Dt_Envio, a01, a02, a03, a04, a05, a06, a07, a08, a09, a10, a11, a12,
                                                            a13, a14, a15, a16, a17, a18, a19, a20, a21, a22, a23, a24, a25,
                                                            a27);
                            }
                            else
                            {

                                Grade = new ArquivoPadraoViewModel(grade.NomeArquivo.Trim(), grade.Cod_leiturista, grade.Dt_Envio, a01, a02, a03, a04, a05, a06, a07, a08, a09, a10, a11, a12,
                                                            a13, a14, a15, a16, a17, a18, a19, a20, a21, a22, a23, a24, a25);
                            }
                            passo = 5;
                            carrega_progressbar();

                            serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (07).", 1);
                            // Serialized once: the same string is saved on the grade, written to
                            // the log folder and sent as the request body, so all three hold
                            // identical content.
                            string jsonGrade = JsonConvert.SerializeObject(Grade);

                            gradeLeit.Arquivo = jsonGrade;
                            serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (07b).", 1);
                            if (!Directory.Exists(pathLog)) { Directory.CreateDirectory(pathLog); }
                            serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (07c).", 1);
                            nomeArquivoJson = "";
                            // The name is read by reflection because Grade is typed as object;
                            // both payload types need a public NomeArquivo property. The last two
                            // characters are dropped, so "ABCDEF" gives
                            // "Grade_ENV_ABCD_<yyyyMMddHHmmss>.json", and a name shorter than two
                            // characters makes Substring throw into the outer catch.
                            nomeArquivoJson = pathLog + "\\Grade_ENV_" + Grade.GetType().GetProperty("NomeArquivo").GetValue(Grade).ToString().Substring(0, Grade.GetType().GetProperty("NomeArquivo").GetValue(Grade).ToString().Length - 2) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss", minhaCultura) + ".json";
                            // WriteAllText replaces any file of the same name, so two sends within
                            // the same second leave only the later copy.
                            File.WriteAllText(nomeArquivoJson, jsonGrade);
                            serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (07d).", 1);
                            // The stored send time now includes hours, minutes and seconds, while
                            // the payload already built keeps the date only.
                            grade.Dt_Envio = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", minhaCultura);

                            // A failure to save is only logged; the send goes on with the payload
                            // already built.
                            if (!serviceGradeWeb.AtualizarDadosGradeLeit(grade, codGradeLeituraLog, 0))
                                serviceGradeWeb.gravarLogExterno(0, "Problema ao gerar grade para envio (d)", 1);


                            passo = 6;
                            carrega_progressbar();
                            // Settings read with position 4, 5 and 6 supply the base URL, the
                            // token user and the token password; the send endpoint is appended to
                            // the trimmed base.
                            urlBase = serviceGradeWeb.buscaURLEnvio(1, 4);
                            urlEnvio = urlBase.Trim() + "/api/integracao/disponibilizarcarga";
                            usuarioToken = serviceGradeWeb.buscaURLEnvio(1, 5);
                            senhaToken = serviceGradeWeb.buscaURLEnvio(1, 6);
                            passo = 7;
                            carrega_progressbar();
                            novoToken = false;
                            // With no token user configured, no token is fetched and token stays
                            // empty.
                            if (usuarioToken.Trim().Length > 0)
                            {
                                serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (01).", 1);
                                // The cached value for slot 1 holds a timestamp and the token: its
                                // first 18 characters are parsed as a date, characters 18 and 19
                                // are skipped, and the token runs from index 20 to the end.
                                tokenResp = serviceGradeWeb.buscaTokenAPICadastrado(1);
                                passo = 8;
                                carrega_progressbar();
                                if (tokenResp.Trim().Length > 0)
                                {
                                    passo = 9;
                                    carrega_progressbar();
                                    // Convert.ToDateTime parses with the current thread culture,
                                    // so the stored timestamp must match it or this throws into
                                    // the outer catch.
                                    DateTime data = Convert.ToDateTime(tokenResp.Substring(0, 18));
                                    token = tokenResp.Substring(20, tokenResp.Length - 20);
                                    TimeSpan final = DateTime.Now.Subtract(data);
                                    // Convert.ToInt32 rounds the elapsed minutes to the nearest
                                    // whole number, ties to even: 1.4 minutes gives 1 and keeps
                                    // the token, 1.6 gives 2 and forces a new one, and 2.5 gives
                                    // 2.
                                    int min = Convert.ToInt32(final.TotalMinutes);
                                    if (min > 1)
                                        novoToken = true;
                                    serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (02).", 1);
                                }
                                else
                                    novoToken = true;
                                passo = 10;
                                carrega_progressbar();
                                if (novoToken)
                                {
                                    serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (03).", 1);
                                    passo = 11;
                                    // Password-grant form body with the trimmed user and password,
                                    // posted to /api/seguranca/token on the base URL.
                                    var dadosPost = new FormUrlEncodedContent(new[]
                                    {
                            new KeyValuePair<string, string>("grant_type", "password"),
                            new KeyValuePair<string, string>("username", usuarioToken.Trim()),
                            new KeyValuePair<string, string>("password", senhaToken.Trim())
                        });
                                    passo = 12;
                                    carrega_progressbar();
                                    using (var client = new HttpClient())
                                    {
                                        serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (04).", 1);
                                        passo = 13;
                                        carrega_progressbar();
                                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                                        // .Result waits for the reply synchronously; a transport
                                        // failure arrives wrapped in an AggregateException and
                                        // ends in the outer catch of this case.
                                        var result = client.PostAsync(urlBase + "/api/seguranca/token", dadosPost).Result;

                                        string resultContent = result.Content.ReadAsStringAsync().Result;
                                        postToken retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<postToken>(resultContent);
                                        // A reply with an error_description or any status other
                                        // than 200 counts as failure. The break leaves the whole
                                        // switch, so nothing is sent, the grade is not updated and
                                        // the form is disposed.
                                        if (retorno?.error_description != null || result.StatusCode != System.Net.HttpStatusCode.OK)
                                        {
                                            serviceGradeWeb.gravarLogExterno(0, "Retorno do token inválido da API(b). StatusCode=" + result.StatusCode.ToString() + ", MensgemAPI=" + retorno?.error_description?.Trim(), 2);
                                            MessageBox.Show("Retorno do token inválido da API(b). StatusCode=" + result.StatusCode.ToString() + ", MensgemAPI=" + retorno?.error_description?.Trim(), "Mensagem API");
                                            break;
                                        }
                                        passo = 14;
                                        carrega_progressbar();
                                        // The new token is saved in slot 1 so the next run within
                                        // about a minute can reuse it; a failed save is only
                                        // logged.
                                        token = retorno.access_token;

                                        if (!serviceGradeWeb.AtualizarTokenAPIReaderWeb(token, 1))
                                        {
                                            serviceGradeWeb.gravarLogExterno(0, "Problema ao gravar registro de token de comunicação com a API.", 1);
                                        }
                                        passo = 15;
                                        carrega_progressbar();
                                        client.Dispose();
                                    }
                                    serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (05).", 1);
                                    passo = 16;
                                    carrega_progressbar();
                                }
                                passo = 17;
                                carrega_progressbar();
                            }
                            passo = 18;
                            carrega_progressbar();
                            serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (08).", 1);
                            status = 0;
                            resultadoTransm = "";
                            passo = 19;
                            carrega_progressbar();
                            // Only a positive whole number sets utilizaTimeOut and timeOut; a
                            // blank value leaves both unset.
                            tempControleTelas = serviceGradeWeb.buscaValorTelas("WEBAPIINOVACAO", 10, Operacao);
                            if (tempControleTelas.Trim().Length > 0)
                            {
                                // int.Parse throws on text that is not a whole number, such as
                                // "30.5". Here that lands in the outer catch, which stops the
                                // send. In the cancel path it is logged and stops the cancel.
                                if (int.Parse(tempControleTelas.Trim()) > 0)
                                {
                                    utilizaTimeOut = true;
                                    timeOut = double.Parse(tempControleTelas.Trim());
                                }
                            }

                            try
                            {
                                // RestClient.Timeout is in milliseconds, so 600000 allows the send
                                // up to ten minutes.
                                var client = new RestClient(urlEnvio);
                                var request = new RestRequest(Method.POST);
                                status = 0;
                                client.Timeout = 600000;
                                passo = 20;
                                carrega_progressbar();
                                request.AddHeader("content-type", "application/json");
                                // The JSON string is sent unchanged as the raw request body with a
                                // JSON content type.
                                request.AddParameter("application/json", jsonGrade, ParameterType.RequestBody);
                                passo = 21;
                                carrega_progressbar();
                                // Added whatever the token holds; when no user is configured the
                                // header carries only "Bearer ".
                                request.AddHeader("Authorization", "Bearer " + token);
                                passo = 210;
                                carrega_progressbar();

                                serviceGradeWeb.gravarLogExterno(1, "Enviando grade ao endereço: '" + urlEnvio + "'", 1);
                                DateTime dtIniTrans = DateTime.Now;
                                // RestSharp reports a transport failure or a timeout through the
                                // response rather than by throwing, and the status code then reads
                                // 0, which the check after the catches handles.
                                IRestResponse resposta = client.Execute(request);                               
                                DateTime dtFimTrans = DateTime.Now;
                                // The cast truncates the elapsed seconds, so 12.9 seconds is
                                // logged as 12.
                                int nuTempoDecorrido=(int)(dtFimTrans - dtIniTrans).TotalSeconds;
                                serviceGradeWeb.gravarLogExterno(1, "Tempo decorrido: " + nuTempoDecorrido.ToString() + " segundos", 1);
                                passo = 211;
                                carrega_progressbar();

                                // The reply body is kept as the transmission result and shown in
                                // the outcome log.
                                string resultContent = resposta.Content.ToString();

                                passo = 212;
                                carrega_progressbar();
                                resultadoTransm = resultContent;
                                passo = 22;
                                carrega_progressbar();
                                status = (int)resposta.StatusCode;

                                serviceGradeWeb.gravarLogExterno(1, "Tratando resposta", 1);

                            }catch(AggregateException ex)
                            {
                                foreach (var innerException in ex.InnerExceptions)
                                {
                                    serviceGradeWeb.gravarLogExterno(0, "Erro ao buscar dados do resultado da transmissão [Status_Code=" + status.ToString() + "] [" + passo.ToString() + "]\n" + innerException.Message, 1);
                                }
                                status=205;
                            }
                            catch (Exception ex)
                            {
                                serviceGradeWeb.gravarLogExterno(0, "Erro ao consultar a grade na API [" + passo.ToString() + "]\n" + ex.Message, 1);
                                status = 205;
                            }

                            // A status of 0 means no reply was read, so the grade is looked up on
                            // the API with the return-file endpoint to get a status from the
                            // server instead.
                            if (status == 0)
                            {
                                try
                                {
                                    serviceGradeWeb.gravarLogExterno(1, "Tratando retorno inválido (Status_Code=0). Consultando grade na API", 1);
                                    // The trimmed file name goes into the query string as is,
                                    // without URL encoding.
                                    urlEnvio = urlBase.Trim() + "/api/integracao/gerarArquivoRetorno?nomeArquivo=" + grade.NomeArquivo.Trim();
                                    var client = new RestClient(urlEnvio);
                                    var request = new RestRequest(Method.GET);
                                    serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (099).", 2);
                                    carrega_progressbar();
                                    request.AddHeader("content-type", "application/json");
                                    if (token.Trim().Length > 0)
                                        request.AddHeader("Authorization", "Bearer " + token);
                                    serviceGradeWeb.gravarLogExterno(1, "Recebendo dados.", 2);
                                    client.Timeout = 600000;
                                    DateTime dtIniTrans = DateTime.Now;
                                    serviceGradeWeb.gravarLogExterno(1, "Consultando Grade na API: " + urlBase, 1);
                                    IRestResponse result = client.Execute(request);
                                    DateTime dtFimTrans = DateTime.Now;
                                    int nuTempoDecorrido = (int)(dtFimTrans - dtIniTrans).TotalSeconds;
                                    serviceGradeWeb.gravarLogExterno(1, "Tempo decorrido: " + nuTempoDecorrido.ToString() + " segundos", 1);
                                    passo = 2112;
                                    carrega_progressbar();
                                    string resultContent = result.Content.ToString();
                                    passo = 2122;
                                    carrega_progressbar();
                                    // resultadoTransm now holds a summary with the file name, the
                                    // numeric status and the body, and that status replaces 0 for
                                    // the outcome check.
                                    resultadoTransm = "Resposta para consulta do Arquivo " + grade.NomeArquivo.Trim() + ": Status_code=" + ((int)result.StatusCode).ToString() + " - " + resultContent;
                                    status = (int)result.StatusCode;
                                    carrega_progressbar();
                                }
                                catch (Exception ex)
                                {
                                    serviceGradeWeb.gravarLogExterno(0, "Erro ao consultar a grade na API [" + passo.ToString() + "]\n" + ex.Message, 1);
                                    status = 205;
                                }
                            }

                            passo = 23;
                            carrega_progressbar();
                            serviceGradeWeb.gravarLogExterno(1, "Concluindo transimissão.", 1);
                            // 200 marks the grade as sent, 205 from either catch logs a notice to
                            // check the grade on the remote side, and any other code, including
                            // one returned by the lookup above, is logged as an error. Only the
                            // 200 branch changes Situacao.
                            if (status == 200)
                            {
                                gradeLeit.Situacao = 3; //atualiza a grade para enviada
                                serviceGradeWeb.gravarLogExterno(1, "Grade enviada com sucesso!\nStatus code: " + status.ToString() + "\nRetorno API: " + resultadoTransm.Trim(), 1);
                                passo = 24;
                                carrega_progressbar();
                            }
                            else if (status == 205)
                            {
                                serviceGradeWeb.gravarLogExterno(1, "Servidor não retornou Status code. Confirmar no ReaderWeb se a grade está com status de envio. Caso não, entre em contato com a empresa de Desenvolvimento.", 1);
                                passo = 241;
                            }
                            else
                            {
                                serviceGradeWeb.gravarLogExterno(0, "Problema ao enviar grade para API.\nStatus code: " + status.ToString() + "\nRetornoAPI: " + resultadoTransm.Trim(), 1);
                                passo = 25;
                                carrega_progressbar();
                            }

                            passo = 26;
                            carrega_progressbar();
                            // Payload and send time are stored whatever the outcome, so a failed
                            // send still keeps the JSON and the time of the attempt.
                            gradeLeit.Arquivo = jsonGrade;
                            gradeLeit.Dt_Envio = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", minhaCultura);
                            passo = 27;
                            carrega_progressbar();
                            // Saves with the same third argument, 0, as the earlier save in this
                            // case; failures are logged with passo.
                            if (!serviceGradeWeb.AtualizarDadosGradeLeit(gradeLeit, codGradeLeituraLog, 0))
                                serviceGradeWeb.gravarLogExterno(0, "Problema ao gerar grade para envio (a) [" + passo.ToString() + "]", 1);


                            passo = 28;
                            carrega_progressbar();
                            serviceGradeWeb.gravarLogExterno(1, "Final do processo.", 1);
                        }
                        catch (Exception ex)
                        {
                            // Any exception in the send case ends here with the last status and
                            // step in the log; the grade keeps whatever was saved before the
                            // failure.
                            serviceGradeWeb.gravarLogExterno(0, "Problema ao gerar grade para envio [Status_Code=" + status.ToString() + "] [" + passo.ToString() + "]:\n" + ex.Message, 1);
                            passo = 29;
                            carrega_progressbar();
                        }
                        
                    }
                    break;
                case 2: //RECEBIMENTO COM API
                    try
                    {
                        // Loads the grade with operation number 2; a null result skips straight to
                        // the final log line.
                        grade = serviceGradeWeb.BuscaDadosGradeLeit(gradeLeit, codGradeLeituraLog, 2);
                        if (grade != null)
                        {
                            gradeLeit = grade;
                            passo = 30;
                            carrega_progressbar();
                            // Same setting positions as the send case but read with 2; the return
                            // file is requested by the grade's trimmed name.
                            urlBase = serviceGradeWeb.buscaURLEnvio(2, 4);
                            urlEnvio = urlBase.Trim() + "/api/integracao/gerarArquivoRetorno?nomeArquivo=" + gradeLeit.NomeArquivo.Trim();
                            usuarioToken = serviceGradeWeb.buscaURLEnvio(2, 5);
                            senhaToken = serviceGradeWeb.buscaURLEnvio(2, 6);
                            // Reset so that, when no token user is set, the request below goes out
                            // without an Authorization header.
                            token = "";
                            passo = 31;
                            carrega_progressbar();
                            serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (01).", 2);
                            novoToken = false;
                            if (usuarioToken.Trim().Length > 0)
                            {
                                serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (02).", 2);
                                passo = 32;
                                carrega_progressbar();
                                // The cached token for slot 2 has the same layout as in the send
                                // case: 18 characters of timestamp, two skipped, then the token.
                                tokenResp = serviceGradeWeb.buscaTokenAPICadastrado(2);
                                if (tokenResp.Trim().Length > 0)
                                {
                                    serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (03).", 2);
                                    passo = 33;
                                    carrega_progressbar();
                                    DateTime data = Convert.ToDateTime(tokenResp.Substring(0, 18));
                                    token = tokenResp.Substring(20, tokenResp.Length - 20);
                                    TimeSpan final = DateTime.Now.Subtract(data);
                                    int min = Convert.ToInt32(final.TotalMinutes);
                                    if (min > 1)
                                        novoToken = true;
                                    passo = 34;
                                    carrega_progressbar();
                                }
                                else
                                    novoToken = true;
                                serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (04).", 2);
                                passo = 35;
                                carrega_progressbar();
                                if (novoToken)
                                {
                                    serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (05).", 2);
                                    passo = 36;
                                    carrega_progressbar();
                                    var dadosPost = new FormUrlEncodedContent(new[]
                                    {
                            new KeyValuePair<string, string>("grant_type", "password"),
                            new KeyValuePair<string, string>("username", usuarioToken.Trim()),
                            new KeyValuePair<string, string>("password", senhaToken.Trim())
                        });
                                    passo = 37;
                                    carrega_progressbar();
                                    using (var client = new HttpClient())
                                    {
                                        serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (06).", 2);
                                        passo = 38;
                                        carrega_progressbar();
                                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                        // Synchronous token request as in the send case; a failure
                                        // reply is logged, shown in a message box, and the break
                                        // leaves the switch before any data is requested.
                                        var result = client.PostAsync(urlBase + "/api/seguranca/token", dadosPost).Result;

                                        string resultContent = result.Content.ReadAsStringAsync().Result;
                                        postToken retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<postToken>(resultContent);
                                        if (retorno?.error_description != null || result.StatusCode != System.Net.HttpStatusCode.OK)
                                        {
                                            serviceGradeWeb.gravarLogExterno(0, "Retorno do token inválido da API(b). StatusCode=" + result.StatusCode.ToString() + ", MensgemAPI=" + retorno?.error_description?.Trim(), 2);
                                            MessageBox.Show("Retorno do token inválido da API(b). StatusCode=" + result.StatusCode.ToString() + ", MensgemAPI=" + retorno?.error_description?.Trim(), "Mensagem API");
                                            break;
                                        }
                                        passo = 39;
                                        carrega_progressbar();
                                        token = retorno.access_token;

                                        // A new token is saved in slot 2, separate from the send
                                        // case's slot 1.
                                        if (!serviceGradeWeb.AtualizarTokenAPIReaderWeb(token, 2))
                                        {
                                            serviceGradeWeb.gravarLogExterno(0, "Problema ao gravar registro de token de comunicação com a API(b).", 2);
                                        }
                                        passo = 40;
                                        carrega_progressbar();
                                        client.Dispose();
                                        serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (07).", 2);
                                    }



                                    passo = 41;
                                    carrega_progressbar();
                                }

                                serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (08).", 2);
                                passo = 42;
                                carrega_progressbar();
                            }
                            passo = 43;
                            carrega_progressbar();
                            try
                            {


                                // GET to the return-file endpoint with a ten-minute timeout; as
                                // with the send, a transport failure gives status 0 rather than an
                                // exception.
                                var client = new RestClient(urlEnvio);
                                var request = new RestRequest(Method.GET);
                                serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (09).", 2);
                                passo = 44;
                                carrega_progressbar();
                                request.AddHeader("content-type", "application/json");
                                if (token.Trim().Length > 0)
                                    request.AddHeader("Authorization", "Bearer " + token);
                                serviceGradeWeb.gravarLogExterno(1, "Recebendo dados.", 2);
                                client.Timeout = 600000;
                                IRestResponse result = client.Execute(request);
                                status = (int)result.StatusCode;
                                resultadoTransm = "";
                                passo = 45;
                                carrega_progressbar();
                                serviceGradeWeb.gravarLogExterno(1, "Preparando resposta.", 2);
                                try
                                {
                                    // The raw reply is saved whatever its status. A failure here
                                    // is only logged and does not stop processing the reply.
                                    if (!Directory.Exists(pathLog))
                                    {
                                        Directory.CreateDirectory(pathLog);
                                    }
                                    // The last two characters of the trimmed name are dropped, so
                                    // "ABCDEF" gives "Grade_RET_ABCD_<yyyyMMddHHmmss>.json".
                                    nomeArquivoJson = pathLog + "\\Grade_RET_" + gradeLeit.NomeArquivo.Trim().Substring(0, gradeLeit.NomeArquivo.Trim().Length - 2) +
                                                     "_" + DateTime.Now.ToString("yyyyMMddHHmmss", minhaCultura) + ".json";
                                    File.WriteAllText(nomeArquivoJson, result.Content);
                                }
                                catch (Exception)
                                {
                                    serviceGradeWeb.gravarLogExterno(0, "Problema ao gravar JSON.", 2);
                                }

                                // Any status other than 200, including 0, is logged with the body
                                // and nothing is written to the grade.
                                if (status != 200)
                                {
                                    passo = 46;
                                    carrega_progressbar();
                                    resultadoTransm = result.Content;
                                    serviceGradeWeb.gravarLogExterno(0, "Problema ao recuperar dados da API:\nStatusCode: " + status.ToString() +
                                                      "\nMensagem: " + resultadoTransm, 2);
                                }
                                else
                                {
                                    resultadoTransm = result.Content;
                                    serviceGradeWeb.gravarLogExterno(1, "Grade recebida com sucesso:\nStatusCode: " + status.ToString() +
                                                      "\nMensagem: " + resultadoTransm.Trim(), 2);

                                    // The body is a JSON string whose text is itself JSON, so it
                                    // is decoded twice: first to a string, then to
                                    // ArquivoPadraoRecebimento. NullValueHandling.Ignore leaves
                                    // members whose JSON value is null at their defaults.
                                    string arquivoS = result.Content;
                                    string arquivo = JsonConvert.DeserializeObject<string>(arquivoS);
                                    passo = 47;
                                    carrega_progressbar();
                                    ArquivoPadraoRecebimento gradeReceber = JsonConvert.DeserializeObject<ArquivoPadraoRecebimento>(arquivo
                                        , new JsonSerializerSettings
                                        {
                                            NullValueHandling = NullValueHandling.Ignore,
                                        }
                                        );
                                    passo = 48;
                                    carrega_progressbar();
                                    serviceGradeWeb.gravarLogExterno(1, "Gravando dados.", 2);
                                    // Situacao 10, the return time and the decoded return file are
                                    // stored only when gravarRegistroLeitura reports success; the
                                    // save uses third argument 1, as do the other receive paths.
                                    if (serviceGradeWeb.gravarRegistroLeitura(gradeReceber, gradeLeit, codGradeLeituraLog))
                                    {
                                        gradeLeit.Situacao = 10;
                                        gradeLeit.Dt_Retorno = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", minhaCultura);
                                        gradeLeit.ArquivoRet = arquivo;
                                        passo = 49;
                                        carrega_progressbar();
                                        if (!serviceGradeWeb.AtualizarDadosGradeLeit(gradeLeit, codGradeLeituraLog, 1))
                                        {
                                            serviceGradeWeb.gravarLogExterno(0, "Problema ao gravar registro de retorno(a).", 2);
                                        }

                                        passo = 50;
                                        carrega_progressbar();
                                    }
                                    else
                                    {
                                        passo = 51;
                                        carrega_progressbar();
                                        serviceGradeWeb.gravarLogExterno(0, "Problema ao gravar registro de leitura.", 2);
                                        passo = 52;
                                        carrega_progressbar();
                                        // When storing the readings fails, Situacao is set back to
                                        // 3, the value the send case uses for a sent grade, and
                                        // that is saved with the grade.
                                        gradeLeit.Situacao = 3;
                                        if (!serviceGradeWeb.AtualizarDadosGradeLeit(gradeLeit, codGradeLeituraLog, 1))
                                        {
                                            passo = 53;
                                            carrega_progressbar();
                                            serviceGradeWeb.gravarLogExterno(0, "Problema ao gravar registro de retorno(c).", 2);
                                        }
                                        passo = 54;
                                        carrega_progressbar();
                                    }
                                    passo = 55;
                                    carrega_progressbar();
                                }

                                passo = 56;
                                carrega_progressbar();

                            }
                            catch (Exception ex)
                            {
                                // Catches failures from the request, decoding or storing; both the
                                // generic message and the exception text are logged.
                                serviceGradeWeb.gravarLogExterno(0, "Problema ao gravar registro de leitura.", 2);
                                serviceGradeWeb.gravarLogExterno(0, ex.Message, 2);
                            }
                            passo = 57;
                            carrega_progressbar();
                        }
                        passo = 58;
                        // Sets the bar to 58, the last step number of this case, without going
                        // through carrega_progressbar.
                        progressBar1.Value = 58;
                        serviceGradeWeb.gravarLogExterno(1, "Final do processo.", 2);
                    }
                    catch (Exception ex)
                    {
                        // Catches failures outside the inner try, such as the grade lookup, token
                        // parsing or the token request.
                        serviceGradeWeb.gravarLogExterno(0, "Problema ao receber grade de leitura [" + passo.ToString() + "]:\n" + ex.Message, 2);
                    }
                    break;
                case 3: //RECEBIMENTO COM ARQUIVO
                    if (File.Exists(endArquivo))
                    {
                        try
                        {
                            // The file is read as plain JSON in one step, unlike the API reply in
                            // case 2, which is a JSON string holding JSON.
                            string arquivo = File.ReadAllText(endArquivo);

                            // An empty or whitespace-only file does nothing and logs nothing.
                            if (arquivo.Trim().Length > 0)
                            {
                                ArquivoPadraoRecebimento gradeReceber = JsonConvert.DeserializeObject<ArquivoPadraoRecebimento>(arquivo);

                                // When storing the readings fails, nothing is updated on the grade
                                // and no message is logged here.
                                if (serviceGradeWeb.gravarRegistroLeitura(gradeReceber, gradeLeit, codGradeLeituraLog))
                                {
                                    gradeLeit.Situacao = 10;
                                    gradeLeit.Dt_Retorno = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", minhaCultura);
                                    gradeLeit.ArquivoRet = arquivo;

                                    if (!serviceGradeWeb.AtualizarDadosGradeLeit(gradeLeit, codGradeLeituraLog, 1))
                                    {
                                        serviceGradeWeb.gravarLogExterno(0, "Problema ao gravar registro de retorno(a)", 3);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A parse or storage error is logged with the operation number 3.
                            serviceGradeWeb.gravarLogExterno(0, "Problema ao gerar retorno via arquivo:\n" + ex.Message, 3);
                        }
                    }
                    else
                    {
                        serviceGradeWeb.gravarLogExterno(0, "Arquivo não existe(a). Verifique!", 3);
                    }
                    break;
                case 5: //EXIBE ARQUIVOS CNL.TXT E HST.TXT
                    if (File.Exists(endArquivo))
                    {
                        // Each line goes to standard output with a leading tab; a missing file
                        // ends the case with no message.
                        String[] linhas = System.IO.File.ReadAllLines(endArquivo);
                        foreach (var linha in linhas)
                        {
                            Console.WriteLine("\t" + linha);
                        }
                    }
                    else
                    {
                        break;
                    }
                    break;
                case 6: //Baixar Grade
                    passo = 100;
                    // Loads the grade with operation number 6; when it returns null the case ends
                    // without a log entry.
                    grade = serviceGradeWeb.BuscaDadosGradeLeit(gradeLeit, codGradeLeituraLog, 6);
                    if (grade != null)
                    {

                        gradeLeit = grade;
                        passo = 101;
                        // The base URL is read with 6, while the token user and password are read
                        // with 1, the same values the send case uses.
                        urlBase = serviceGradeWeb.buscaURLEnvio(6, 4);
                        passo = 102;
                        urlEnvio = urlBase.Trim() + "/api/cancelamentocarga/cancelarcarga";
                        usuarioToken = serviceGradeWeb.buscaURLEnvio(1, 5);
                        senhaToken = serviceGradeWeb.buscaURLEnvio(1, 6);
                        passo = 103;
                        novoToken = false;
                        if (usuarioToken.Trim().Length > 0)
                        {
                            passo = 104;
                            serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (01).", 6);
                            // The cached token is read from slot 1 and parsed with the same
                            // 18-character timestamp layout.
                            tokenResp = serviceGradeWeb.buscaTokenAPICadastrado(1);
                            passo = 105;
                            if (tokenResp.Trim().Length > 0)
                            {
                                passo = 106;
                                DateTime data = Convert.ToDateTime(tokenResp.Substring(0, 18));
                                token = tokenResp.Substring(20, tokenResp.Length - 20);
                                TimeSpan final = DateTime.Now.Subtract(data);
                                int min = Convert.ToInt32(final.TotalMinutes);
                                if (min > 1)
                                    novoToken = true;
                                serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (02).", 6);
                            }
                            else
                                novoToken = true;
                            passo = 107;
                            if (novoToken)
                            {
                                serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (03).", 6);
                                passo = 108;
                                // Same password-grant request as the other cases, posted to the
                                // base URL read for this case.
                                var dadosPost = new FormUrlEncodedContent(new[]
                                        {
                                                new KeyValuePair<string, string>("grant_type", "password"),
                                                new KeyValuePair<string, string>("username", usuarioToken.Trim()),
                                                new KeyValuePair<string, string>("password", senhaToken.Trim())
                                        });
                                passo = 109;

                                using (var client = new HttpClient())
                                {
                                    serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (04).", 6);
                                    passo = 110;
                                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                    var result = client.PostAsync(urlBase + "/api/seguranca/token", dadosPost).Result;
                                    string resultContent = result.Content.ReadAsStringAsync().Result;
                                    postToken retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<postToken>(resultContent);
                                    if (retorno?.error_description != null || result.StatusCode != System.Net.HttpStatusCode.OK)
                                    {
                                        serviceGradeWeb.gravarLogExterno(0, "Retorno do token inválido da API(b). StatusCode=" + result.StatusCode.ToString() + ", MensgemAPI=" + retorno?.error_description?.Trim(), 2);
                                        // On token failure the message box is shown and the break
                                        // leaves the switch before the cancel request.
                                        MessageBox.Show("Retorno do token inválido da API(b). StatusCode=" + result.StatusCode.ToString() + ", MensgemAPI=" + retorno?.error_description?.Trim(), "Mensagem API");
                                        break;
                                    }
                                    passo = 111;
                                    token = retorno.access_token;

                                    // The new token is saved in slot 6, while the next cancel
                                    // reads its cached token from slot 1.
                                    if (!serviceGradeWeb.AtualizarTokenAPIReaderWeb(token, 6))
                                    {
                                        serviceGradeWeb.gravarLogExterno(0, "Problema ao gravar registro de token de comunicação com a API.", 6);
                                    }
                                    passo = 112;
                                    client.Dispose();
                                }

                                serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (05).", 6);
                                passo = 113;
                            }
                            passo = 114;
                        }


                        try
                        {
                            passo = 115;
                            urlEnvio = urlBase.Trim() + "/api/cancelamentocarga/cancelarcarga";
                            serviceGradeWeb.gravarLogExterno(1, "Preparando dados para transmissão (06).", 6);
                            // The cancel body holds only the grade's file name and reader code.
                            ArquivoPadraoCancelamento arquivoCancelar = new ArquivoPadraoCancelamento(grade.NomeArquivo, grade.Cod_leiturista);
                            passo = 116;
                            if (arquivoCancelar != null)
                            {
                                passo = 118;
                                string jsonCancelar = JsonConvert.SerializeObject(arquivoCancelar);
                                status = 0;
                                resultadoTransm = "";
                                passo = 119;

                                // Reads the timeout setting with this case's Operacao value; a
                                // non-numeric value throws into the catch below and is logged.
                                tempControleTelas = serviceGradeWeb.buscaValorTelas("WEBAPIINOVACAO", 10, Operacao);
                                if (tempControleTelas.Trim().Length > 0)
                                {
                                    if (int.Parse(tempControleTelas.Trim()) > 0)
                                    {
                                        utilizaTimeOut = true;
                                        timeOut = double.Parse(tempControleTelas.Trim());
                                    }
                                }

                                using (var client = new HttpClient())
                                {
                                    // The timeout comes from the setting in seconds when positive
                                    // and is 300 seconds otherwise: a setting of "30" allows 30
                                    // seconds, and "0" or blank allows 300.
                                    if (utilizaTimeOut)
                                        client.Timeout = TimeSpan.FromSeconds(timeOut);
                                    else
                                        client.Timeout = TimeSpan.FromSeconds(300);

                                    passo = 120;
                                    StringContent contentString = new StringContent(jsonCancelar, System.Text.Encoding.UTF8, "application/json");
                                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                    passo = 121;
                                    // No Authorization header is added when the token is blank.
                                    if (token.Trim().Length > 0)
                                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                                    passo = 122;
                                    // .Result waits synchronously; a failure or a timeout arrives
                                    // as an AggregateException, whose inner exceptions are logged
                                    // one by one in the catch below.
                                    var result = client.PostAsync(urlEnvio, contentString).Result;
                                    passo = 123;
                                    string resultContent = result.Content.ReadAsStringAsync().Result;
                                    passo = 124;
                                    resultadoTransm = resultContent;
                                    status = (int)result.StatusCode;
                                    passo = 125;
                                }
                                serviceGradeWeb.gravarLogExterno(1, "Concluindo transimissão.", 6);
                                passo = 126;
                                // Only a 200 reply records the cancel time and sets Situacao to 9;
                                // any other code is logged with the body and leaves the grade as
                                // it was.
                                if (status == 200)
                                {
                                    grade.Dt_Cancelamento = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", minhaCultura);
                                    grade.Situacao = 9;
                                    passo = 132;
                                    // The third argument is 0 here, the same value the send case
                                    // uses.
                                    if (serviceGradeWeb.AtualizarDadosGradeLeit(grade, codGradeLeituraLog, 0))
                                    {
                                        serviceGradeWeb.gravarLogExterno(1, "Grade cancelada com sucesso!\nStatus code: " + status.ToString() + "\nRetorno API: " + resultadoTransm.Trim(), 6);
                                        passo = 127;
                                    }
                                    else
                                    {
                                        serviceGradeWeb.gravarLogExterno(0, "Problema ao gerar grade para envio (a)", 6);
                                        passo = 133;
                                    }


                                }
                                else
                                {
                                    serviceGradeWeb.gravarLogExterno(0, "Problema ao cancelar grade para API.\nStatus code: " + status.ToString() + "\nRetornoAPI: " + resultadoTransm.Trim(), 6);
                                    passo = 128;
                                }

                                serviceGradeWeb.gravarLogExterno(1, "Final do processo.", 6);
                                passo = 129;
                            }
                        }
                        catch (AggregateException ex)
                        {

                            // Exceptions from .Result are wrapped in AggregateException, so each
                            // inner one is logged with the step reached.
                            foreach (var innerException in ex.InnerExceptions)
                            {
                                serviceGradeWeb.gravarLogExterno(0, "Problema ao cancelar grade [" + passo.ToString() + "]:\n" + innerException.Message, 6);
                            }
                            passo = 130;
                        }
                        catch (Exception ex)
                        {
                            // Other exceptions, such as a failing setting parse, are logged here
                            // with the step reached.
                            serviceGradeWeb.gravarLogExterno(0, "Problema ao cancelar grade [" + passo.ToString() + "]:\n" + ex.Message, 6);
                            passo = 130;
                        }
                        passo = 131;
                    }


                    break;

                // Reads one reading for a single connection and month from the API and stores it
                // with AtualizaLeitura_Web. It uses the fields set by the second constructor and
                // never advances the progress bar.
                case 7:
                    // User and password are read with 7, and the cached token comes from slot 7,
                    // with the same timestamp layout as the other cases.
                    usuarioToken = serviceGradeWeb.buscaURLEnvio(7, 5);
                    senhaToken = serviceGradeWeb.buscaURLEnvio(7, 6);
                    novoToken = false;
                    if (usuarioToken.Trim().Length > 0)
                    {
                        tokenResp = serviceGradeWeb.buscaTokenAPICadastrado(7);
                        if (tokenResp.Trim().Length > 0)
                        {
                            DateTime data = Convert.ToDateTime(tokenResp.Substring(0, 18));
                            token = tokenResp.Substring(20, tokenResp.Length - 20);
                            TimeSpan final = DateTime.Now.Subtract(data);
                            int min = Convert.ToInt32(final.TotalMinutes);
                            if (min > 1)
                                novoToken = true;

                        }
                        else
                            novoToken = true;

                        if (novoToken)
                        {
                            var dadosPost = new FormUrlEncodedContent(new[]
                            {
                             new KeyValuePair<string, string>("grant_type", "password"),
                             new KeyValuePair<string, string>("username", usuarioToken.Trim()),
                             new KeyValuePair<string, string>("password", senhaToken.Trim())
                         });

                            using (var client = new HttpClient())
                            {

                                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                // The token is requested from url_leit, the URL given to the
                                // constructor, not from a stored setting.
                                var result = client.PostAsync(url_leit + "/api/seguranca/token", dadosPost).Result;
                                string resultContent = result.Content.ReadAsStringAsync().Result;
                                postToken retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<postToken>(resultContent);


                                if (retorno?.error_description != null || result.StatusCode != System.Net.HttpStatusCode.OK)
                                {
                                    serviceGradeWeb.gravarLogExterno(0, "Retorno do token inválido da API(b). StatusCode=" + result.StatusCode.ToString() + ", MensgemAPI=" + retorno?.error_description?.Trim(), 2);
                                    MessageBox.Show("Retorno do token inválido da API(b). StatusCode=" + result.StatusCode.ToString() + ", MensgemAPI=" + retorno?.error_description?.Trim(), "Mensagem API");
                                    // On token failure the break leaves the switch, so no reading
                                    // is requested and the form is disposed.
                                    break;
                                }
                                // Unlike the other cases, the new token is not saved, so the next
                                // run requests another one.
                                token = retorno.access_token;

                                client.Dispose();
                            }
                        }
                    }
                    // Month and year go into the query as given, and the connection code is
                    // trimmed; none of them is URL-encoded.
                    var clientLeitura = new RestClient(url_leit + "/api/integracao/consultarLeituraIndividual?codigoCliente=" + cod_ligacao_leit.Trim() + "&mes=" + mes_leit + "&ano=" + ano_leit);
                    var requestLeitura = new RestRequest(Method.GET);
                    requestLeitura.AddHeader("content-type", "application/json");
                    // Sent whatever the token holds; with no user configured it carries only
                    // "Bearer ".
                    requestLeitura.AddHeader("Authorization", "Bearer " + token);
                    IRestResponse response = clientLeitura.Execute(requestLeitura);

                    // The body is written to standard output before it is checked.
                    Console.WriteLine(response.Content);
                    // Index 1 skips the opening quote of a JSON string body, so a reply whose
                    // message text starts with "Não" is taken as "no reading" and nothing is
                    // stored. A shorter body, as from a failed request, goes on to the parse below.
                    if (response.Content.Length < 4 || response.Content.Substring(1, 3) != "Não")
                    {
                        try
                        {
                            // The request is executed a second time here, and only this second
                            // body is parsed. JObject.Parse needs a JSON object, so a body holding
                            // a string or an array throws into the catch.
                            dynamic jsonLeitura = JObject.Parse(clientLeitura.Execute(requestLeitura).Content);
                            var leituraRecebida = JsonConvert.DeserializeObject<progSuporteTorvaDex.Model.Inovacao.ArquivoPadraoRecebimento>(jsonLeitura.ToString());
                            // Stores the reading with operation 7, the trimmed connection and
                            // client codes, and the year-then-month reference.
                            serviceGradeWeb.AtualizaLeitura_Web(7, cod_ligacao_leit.Trim(), cod_cliente_leit.Trim(), leituraRecebida, ano_leit + mes_leit);
                        }
                        catch (Exception ex)
                        {
                            // A failure while parsing or storing the reading is logged, and the
                            // form is closed.
                            Program.log_ProgSuporteTorvaDex.subGravaLOG("consultarLeituraIndividual - Erro: " + ex.Message, "FrmEnvioGradeReaderWeb", 1);
                            // The form is disposed right after the failure is logged.
                            Dispose();
                        }
                    }                        


                    break;
            }
            // Ends the form's life after whichever case ran, including when a token failure broke
            // out of the switch early, so each instance carries out only one operation.
            Dispose();
            progressBar1.Value = 58;
        }
    }
}
