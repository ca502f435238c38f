/*
 * Reads the command line of a Windows Forms support tool and runs one task chosen by the integer
 * in args[9]. If args[0] is a help switch, the program only shows a help text. Otherwise args[0]
 * to args[8] fill one Orgao with connection data, and the log and integration objects kept in
 * static fields are built from it before any task runs. The startup arguments are then logged with
 * the passwords masked, and a switch on args[9] splits args[10] (and, for some tasks, later
 * arguments) into fields and hands them, with the Orgao, to a form or service. Each task catches
 * its own errors, and whatever escapes reaches the outer catch, which shows message boxes.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Service;
using progSuporteTorvaDex.Views;
using progSuporteTorvaDex.Repository;
using progSuporteTorvaDex.Properties;
using System.Reflection;
using System.Net;

namespace progSuporteTorvaDex
{
    /// <summary>
    /// Classe para executar a aplicação com as respectivas chamadas de acordo com a finalidade de uso.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Shared log object, assigned once from the filled Orgao just before the task switch.
        /// Until then it is null, which is why the outer catch tests it. Task 10 also sets its
        /// cdEnviaOS for each processed row and resets it to 0 afterwards, so writes through this
        /// object in between see the current row's code.
        /// </summary>
        public static LOG_ProgSuporteTorvaDex log_ProgSuporteTorvaDex;
        /// <summary>
        /// Integration object built from the same Orgao right after the log. Inside Main only task
        /// -2 calls it, to request a token.
        /// </summary>
        public static InovacaoIntegracao inovacaoIntegracao;
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            //varialvel utilizada para manter todos os parametros passados através da chamada do programa
            Orgao parametros = new Orgao();
            // Covers the whole run. An index error from too few arguments, a FormatException from
            // a non-numeric args[9] or args[7], and any error a task does not catch all end in the
            // catch at the bottom.
            try
            {
                //verificar se existem parametros passados
                if (args.Length > 0)
                {
                    //validaçao
                    // Caso o parametro de usuario de solicitação de ajuda seja passado
                    if (args[0].Trim().ToUpper().Equals("-H") ||
                        args[0].Trim().ToUpper().Equals("--H") ||
                        args[0].Trim().ToUpper().Equals("-HELP") ||
                        args[0].Trim().ToUpper().Equals("--HELP"))
                    {

                        // Only args[0] is read in this branch, so "-h" alone is enough. The four
                        // spellings are compared after Trim and ToUpper, so " --Help " also
                        // matches. The text shown comes from the project resource.
                        string txtMsgHelp = Resource1.docHelp.ToString();

                        // After the box is closed Main ends, because the task switch sits in the
                        // else branch and nothing follows it here.
                        MessageBox.Show(txtMsgHelp, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    // Executa os procedimentos necessários para carregar os programas
                    else
                    switch (int.Parse(args[9]))
                    {
                        // This switch has only a default section, so every value of args[9] lands
                        // here once it parses. A call therefore needs at least ten arguments with
                        // an integer in the tenth, for example "srv base usr pw N contas req 1433
                        // oper 0".
                        default:
                            //chamado 131402
                            if (int.Parse(args[9]) == 10 || int.Parse(args[9]) == 11 || int.Parse(args[9]) == 12)
                            {
                                //validar se existe api terceirizada configura na baser passada para não rodar a api terceirizada por existir
                                string[] auxParametros = args[10].Split('_');
                                // The API address is the third '_' field of args[10]:
                                // "ana_pw_URL_k_7" gives "URL". The log does not exist yet at this
                                // point. A missing args[10], or a value with fewer than three
                                // fields, throws into the outer catch and is only shown in message
                                // boxes, not logged.
                                string urlBase = auxParametros[2];
                                // Fixed text compared below with the machine's external IP as
                                // returned by the lookup. The comparison is an exact string match.
                                string host = "203.0.113.10";
                                // Test API address. When urlBase equals this text, the warning
                                // below cannot fire.
                                string hostMitero = "http://api-teste.example";

                                // Only this exact text, with one trailing slash, is mapped. Any
                                // other variant, such as different letter case or an added path,
                                // stays different from hostMitero and counts as another API in the
                                // check below.
                                if (urlBase == "http://api-teste.example/")
                                {
                                    // From here on, both spellings compare equal to hostMitero.
                                    urlBase = hostMitero;
                                }



                                //valida se a origem html é da interface suporteni caso seja continua ja sera validado depois 
                                if (!urlBase.Contains("http://suporte.example"))
                                {
                                    // The lookups and the check share one try with an empty catch.
                                    // If both lookups fail, or anything else in here throws, the
                                    // guard is skipped and the run goes on as if the address were
                                    // allowed.
                                    try
                                    {
                                        //pegar meu IP externo
                                        string ip;
                                        // The HTTPS lookup is tried first, and the plain HTTP one
                                        // only when it throws. If the second also throws, control
                                        // passes to the empty catch around this block.
                                        try
                                        {
                                            // DownloadString blocks until the whole reply is read,
                                            // so tasks 10 to 12 wait on the network here unless
                                            // urlBase was the support address. The reply text is
                                            // kept as is and compared exactly with host.
                                            ip = new WebClient().DownloadString("https://api.ipify.org");
                                        }
                                        catch (Exception)
                                        {
                                            ip = new WebClient().DownloadString("http://api.ipify.org");
                                        }

                                        //se o ip for o da empresa e esta usando api de outro cliente alerta sobre possivel problema
                                        if ((urlBase != hostMitero) && ip == host)
                                        {
                                            // The run stops only when both conditions hold: the
                                            // API address differs from hostMitero, and the
                                            // external IP equals host. Any other API address used
                                            // from a machine whose IP is host shows this box and
                                            // returns. The same address from any other IP, or the
                                            // test address from host, goes on. Returning here
                                            // leaves Main before the log is created, so this stop
                                            // writes no log line.
                                            MessageBox.Show("Você esta usando endereço de API (" + urlBase + ") que não corresponde a API de teste. Caso prossiga, podera ocasionar problemas na rotina de trabalho da API que esta sendo utilizada!. Altere o endereço para api de teste: " + hostMitero + " ", "Atenção!"); return;
                                        }

                                    }
                                    catch { }

                                }

                            }

                            {


                                //carrega os paramentros pôem um array para que a cada uso do programa, possar passar esses parametros, evitando
                                //assim a duplicação de localização de método.
                                parametros.NomeServidor = args[0];
                                // Arguments are read by fixed position: args[0] NomeServidor, [1]
                                // BDutilizado, [2] UID_Conn, [3] PWD_Conn, [4] Trusted_Conn, [5]
                                // BDContas, [6] BDRequerim, [7] Porta and [8] OperadorSys. Every
                                // task relies on this layout and reads its own data from args[10]
                                // onwards.
                                parametros.BDutilizado = args[1];
                                parametros.UID_Conn = args[2];
                                parametros.PWD_Conn = args[3];
                                parametros.Trusted_Conn = args[4];
                                parametros.BDContas = args[5];
                                parametros.BDRequerim = args[6];
                                // Porta is the only one of these that is parsed. A non-numeric
                                // args[7] throws a FormatException into the outer catch while the
                                // log is still null, so it is shown but not logged.
                                parametros.Porta = int.Parse(args[7]);
                                parametros.OperadorSys = args[8];

                                // Both objects receive the Orgao after all nine fields are set, so
                                // they see the full connection data. They must exist before the
                                // masking block and the task switch, which both write through the
                                // log.
                                log_ProgSuporteTorvaDex = new LOG_ProgSuporteTorvaDex(parametros);
                                inovacaoIntegracao = new InovacaoIntegracao(parametros);

                                // Failures while building or writing the startup line are
                                // swallowed, so a missing Logs folder or a log error never stops
                                // the task that follows.
                                try
                                {
                                    // Collects every argument in order, each followed by one
                                    // space, with the masked fields replaced.
                                    string parametrosForaLog = "";
                                    int acao = int.Parse(args[9]);
                                    // Task 19 splits args[10] on '+' and every other masked task
                                    // splits on '_', so the same character is used here to find
                                    // the password field. For tasks that split on '+' but are not
                                    // masked (6, 9, 17 and 18), the separator has no effect.
                                    char separador = acao == 19 ? '+' : '_';
                                    for (int i = 0; i < args.Length; i++)
                                    {
                                        // Index 3 is PWD_Conn and is replaced with "****". For
                                        // "srv db sa pw0 ..." the log line reads "srv db sa ****
                                        // ...". So are the API password, the second field of
                                        // args[10] in actions 3, 10-13, 16, 19 and 20, and the
                                        // token of action 1 (args[11]). Every other argument is
                                        // written exactly as received.
                                        string valor = args[i];
                                        // The split is made for every argument, but its fields are
                                        // used only for args[10].
                                        string[] campos = valor.Split(separador);
                                        // An args[10] without the separator has one field, fails
                                        // the length test and is written unchanged.
                                        if (i == 10 && campos.Length > 1 && Array.IndexOf(new[] { 3, 10, 11, 12, 13, 16, 19, 20 }, acao) >= 0)
                                        {
                                            campos[1] = "****";
                                            // For task 3, "ana_pw1_URL_k_7" splits into five
                                            // fields, the second becomes "****", and the join
                                            // gives "ana_****_URL_k_7". For task 19,
                                            // "ana+pw1+URL+k+t" gives "ana+****+URL+k+t".
                                            valor = string.Join(separador.ToString(), campos);
                                        }
                                        // The conditional picks "****" over valor for index 3, and
                                        // for index 11 when the task is 1. The result always ends
                                        // with a trailing space.
                                        parametrosForaLog += (i == 3 || (i == 11 && acao == 1) ? "****" : valor) + " ";
                                    }
                                    // The startup line goes through the shared log with "Main()"
                                    // as origin, like every log call in this method.
                                    log_ProgSuporteTorvaDex.subGravaLOG("Inicializacao: " + parametrosForaLog, "Main()");

                                    //cria o log no path
                                    System.IO.File.WriteAllText(new System.IO.FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName + @"\Logs\progSuporteTorvaDex_LOG.txt",
                                        DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "" + "Parametros de inicializacao: " + parametrosForaLog + "\n" + "-----------------" + "\n");

                                }
                                catch (Exception)
                                {
                                }




                                // The same args[9] is parsed again for the real dispatch. A number
                                // with no case here, such as 2 or 21, runs nothing and goes
                                // straight to the end-of-run log line.
                                switch (int.Parse(args[9]))
                                {
                                    //acao para teste
                                    case -2://TESTE -2


                                        // Diagnostic task. It shows the runtime version, downloads
                                        // the version endpoint of the given API into
                                        // Logs\myfile.txt, then asks the integration object for a
                                        // token using the credentials from the settings.
                                        try
                                        {
                                            // args[10] needs at least five '_' fields. With fewer,
                                            // the index error goes to this task's catch, and only
                                            // its message is shown.
                                            string[] auxParametros = args[10].Split('_');
                                            string usuario = auxParametros[0];
                                            string senha = auxParametros[1];
                                            string urlBase = auxParametros[2];
                                            string chave = auxParametros[3];
                                            string idCliente = auxParametros[4];

                                            MessageBox.Show("versao framework:  " + Environment.Version.ToString());

                                            try
                                            {
                                                WebClient w = new WebClient();
                                                // The reply is written to Logs\myfile.txt beside the
                                                // executable, replacing any earlier file. A failure
                                                // shows its message and stack trace but does not
                                                // stop the token request below.
                                                w.DownloadFile(urlBase + "/api/versao", new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName + @"\Logs\myfile.txt");
                                            }
                                            catch (Exception v)
                                            {
                                                MessageBox.Show(v.Message + "\n" + v.StackTrace.ToString());
                                            }

                                            // Both settings fall back to placeholder literals when
                                            // the key is missing from the application settings.
                                            // Both values are trimmed before use.
                                            string inovaUser = System.Configuration.ConfigurationManager.AppSettings["UsuarioIntegracao"] ?? "<USUARIO_INTEGRACAO>";
                                            string SENHINHA = System.Configuration.ConfigurationManager.AppSettings["SenhaIntegracao"] ?? "<SENHA_INTEGRACAO>";

                                            // The token call gets the API address from args[10],
                                            // the credentials from the settings, the Orgao, and
                                            // "-1" as its last argument.
                                            string res = inovacaoIntegracao.postToken(urlBase, inovaUser.Trim(), SENHINHA.Trim(), parametros, "-1");
                                            // A null result makes res.ToString throw. That ends in
                                            // the catch below, which shows only the exception
                                            // message.
                                            MessageBox.Show("Retorno Token: " + res.ToString() + " ");

                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }

                                        break;

                                    //acao para teste temp
                                    case -1:
                                        //teste conexao GOV

                                        ConexaoBD con = new ConexaoBD();
                                        // Connection test. con is declared in this section, but
                                        // all sections of a switch share one scope, so task 10
                                        // assigns and uses the same variable.
                                        MessageBox.Show("Conectando (this.cOrgao): ... ");

                                        // conectar reports success as a bool. The connection
                                        // string of con.conexaoSQL is shown whether or not it
                                        // succeeded.
                                        if (con.conectar(parametros))
                                        {
                                            MessageBox.Show("Conectado a: " + con.conexaoSQL.ConnectionString + " ");
                                        }
                                        else
                                        {
                                            MessageBox.Show("Falha ao conectar a: " + con.conexaoSQL.ConnectionString + " ");
                                        }

                                        break;
                                    //Nenhum programa selecionado
                                    case 0:
                                        // Code 0 runs no task. The box is shown before the line is
                                        // logged, so the log entry appears only after the user
                                        // closes it.
                                        MessageBox.Show("Nenhum programa de suporte selecionado!\nOperação finalizada.", "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);

                                        log_ProgSuporteTorvaDex.subGravaLOG("0 - Nenhum programa de suporte selecionado", "Main()");

                                        break;

                                    //Envio do XML do PrescComp
                                    case 1:
                                        // Task 1 takes args[10] whole as the system name and
                                        // args[11] as the token, so it needs twelve arguments.
                                        // Only for this task is args[11] masked in the startup
                                        // line.
                                        log_ProgSuporteTorvaDex.subGravaLOG("1 - FrmEnviarXMLPrescomp", "Main()");

                                        Parametros_XMLPrescomp param = new Parametros_XMLPrescomp();
                                        param.Sistema = args[10];
                                        param.tokenTorvaDex = args[11];

                                        // These two calls must come before the first window of the
                                        // process is created, since
                                        // SetCompatibleTextRenderingDefault throws once any window
                                        // exists. Each task therefore makes them just before its
                                        // own form.
                                        Application.EnableVisualStyles();
                                        Application.SetCompatibleTextRenderingDefault(false);
                                        FrmEnviarXMLPrescomp frmEnviarXMLPrescomp = new FrmEnviarXMLPrescomp(parametros, param);
                                        // Application.Run blocks until the form closes. Only then
                                        // does the switch end and the end-of-run line get logged.
                                        Application.Run(frmEnviarXMLPrescomp);

                                        break;

                                    //Busca dados do Atena para o Inovação
                                    case 3:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("3 - FrmBuscaDados_WebAPi_Inovacao", "Main()");

                                            // Five '_' fields are required: user, password, API
                                            // address, key and client id. Fewer throw into this
                                            // task's catch, which logs and shows the error.
                                            string[] auxParametros = args[10].Split('_');
                                            string usuario = auxParametros[0];
                                            string senha = auxParametros[1];
                                            string urlBase = auxParametros[2];
                                            string chave = auxParametros[3];
                                            string idCliente = auxParametros[4];

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            // The last three arguments are empty strings here.
                                            // Tasks 16 and 19 use the same nine-argument
                                            // constructor with other values in those places.
                                            Application.Run(new FrmBuscaDados_WebAPi_Inovacao(parametros, usuario, senha, urlBase, chave, idCliente, "", "", ""));
                                        }
                                        catch (Exception e)
                                        {
                                            // Error lines pass 1 as a third argument, as every
                                            // error log call in this method does. The ordinary log
                                            // calls use two arguments.
                                            log_ProgSuporteTorvaDex.subGravaLOG("3 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Erro ao executar progSuporteTorvaDex - OS online - " + e.ToString());
                                        }
                                        break;

                                    //Integração com o cartao
                                    case 4:
                                        try
                                        {
                                            // No part of args[10] is read. Apart from the Orgao,
                                            // every value comes from the settings or from the
                                            // fixed literals below.
                                            log_ProgSuporteTorvaDex.subGravaLOG("4 - FrmIntegracaoCiello", "Main()");
                                            // The payment account, the guia and the service address come
                                            // from the settings (App.config); the literals are the defaults.
                                            string merchant_id = System.Configuration.ConfigurationManager.AppSettings["CieloMerchantId"] ?? "<CIELO_MERCHANT_ID>";
                                            string merchant_key = System.Configuration.ConfigurationManager.AppSettings["CieloMerchantKey"] ?? "<CIELO_MERCHANT_KEY>";
                                            string token_banco = System.Configuration.ConfigurationManager.AppSettings["CieloTokenBanco"] ?? "<TOKEN_BANCO>";
                                            // Operation "2" (finalize) is converted to Int16 for the
                                            // form's constructor.
                                            string tipoOP = "2";
                                            // Defaults to the sandbox endpoint of the card service.
                                            string servicoItegraCielo = System.Configuration.ConfigurationManager.AppSettings["CieloServico"] ?? "https://api.cielo.com.br/sandbox-lio/order-management/v1";
                                            string guia = System.Configuration.ConfigurationManager.AppSettings["CieloLojaId"] ?? "<LOJA_ID>";
                                            // The machine name is fixed and passed as is. It is
                                            // not read from the settings or the command line.
                                            string nomeMaqCartao = "MaquinaTeste";

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            // Convert.ToInt16("2") gives 2. The form is built with
                                            // the service address first and the Orgao third.
                                            FrmIntegracaoCiello frmIntegracaoCiello = new FrmIntegracaoCiello(servicoItegraCielo, Convert.ToInt16(tipoOP), parametros, merchant_id, merchant_key, token_banco, guia, nomeMaqCartao);
                                            Application.Run(frmIntegracaoCiello);
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("4 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Erro ao executar progSuporteTorvaDex - Integração Ciello -" + e.ToString());


                                        }
                                        break;

                                    // Envio de E-mail
                                    case 5:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("5 - FrmEnvioDeEmail", "Main()");

                                            // Only the first '_' field is used. With no '_' at
                                            // all, the whole args[10] becomes tabelaEmail.
                                            string[] auxParametros = args[10].Split('_');
                                            string tabelaEmail = auxParametros[0];

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            // The form receives the table name and the Orgao.
                                            // Application.Run keeps the process alive until it
                                            // closes.
                                            FrmEnvioDeEmail frmEnvioDeEmail = new FrmEnvioDeEmail(tabelaEmail, parametros);
                                            Application.Run(frmEnvioDeEmail);
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("5 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Erro ao executar progSuporteTorvaDex - Envio e-mail - " + e.ToString());
                                        }
                                        break;

                                    //Envio de Notificações para o APP
                                    case 6:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("6 - FrmNotifApp", "Main()");

                                            // Task 6 splits on '+', so '_' inside the links stays
                                            // part of a field. "7+L1+L2+S+A" gives idTorvaDex "7",
                                            // linkBusca "L1", linkPost "L2", consultaStatus "S"
                                            // and tipoApp "A".
                                            string[] auxParametros = args[10].Split('+');
                                            string idTorvaDex = auxParametros[0];
                                            string linkBusca = auxParametros[1];
                                            string linkPost = auxParametros[2];
                                            string consultaStatus = auxParametros[3];
                                            // tipoApp is the fifth field. Fewer than five fields
                                            // throws and reaches the catch below.
                                            string tipoApp = auxParametros[4];

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            // All five fields plus the Orgao go to the form. This
                                            // task's catch both logs the error and shows it.
                                            FrmNotifApp frmNotificacaoApp = new FrmNotifApp(parametros, idTorvaDex, linkBusca, linkPost, consultaStatus, tipoApp);
                                            Application.Run(frmNotificacaoApp);
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("6 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Erro ao executar progSuporteTorvaDex - Notif. APP -" + e.ToString());
                                        }
                                        break;

                                    //Busca Fotos Leitura Web para o Inovação
                                    case 7:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("7 - FrmBuscaFotos_ReaderWeb_Inovacao", "Main()");

                                            // Five '_' fields: grade, month, year, tenant prefix
                                            // and tenant. They are passed to the form as strings,
                                            // without conversion.
                                            string[] auxParametros = args[10].Split('_');
                                            string grade = auxParametros[0];
                                            string mes = auxParametros[1];
                                            string ano = auxParametros[2];
                                            string prefixoTenantConfiguracao = auxParametros[3];
                                            string tenantConfiguracao = auxParametros[4];

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            Application.Run(new FrmBuscaFotos_ReaderWeb_Inovacao(parametros, grade, mes, ano, prefixoTenantConfiguracao, tenantConfiguracao));
                                        }
                                        // The form does its work in its constructor and closes
                                        // itself, so Application.Run gets a disposed form.
                                        catch (ObjectDisposedException)
                                        {
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("7 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Errso ao executar progSuporteTorvaDex - Reader Web Fotos -" + e.ToString());
                                        }

                                        break;

                                    //Envio e Recebimento da Grade de Leitura Reader Web - Atena para o Inovação
                                    case 8:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("8 - FrmEnvioGradeReaderWeb", "Main()");

                                            //Pegando versao pai da API
                                            VersaoAPIInovacao versaoAPIInovacao = new VersaoAPIInovacao();
                                            // args[18] is read before any validation, so task 8
                                            // needs at least nineteen arguments. A shorter call
                                            // throws here and reaches the generic catch of this
                                            // task, which only logs and writes to the console.
                                            versaoAPIInovacao.consultaAPI(args[18]);

                                            // Task 8 takes its values from the separate arguments
                                            // args[10] to args[17] instead of splitting args[10].
                                            string env_recebe = args[10];
                                            string grade = args[11];
                                            string refer = args[12];
                                            string mis = args[13];
                                            string indice = args[14];
                                            string logerror = args[15];
                                            string idMaquina = args[16];
                                            string sistema = args[17];

                                            //validacoes
                                            Boolean validacaoOK = true;
                                            // Each later check also requires validacaoOK to be
                                            // true, so only the first empty value is reported,
                                            // with its number in brackets from [1] to [6]. With
                                            // both grade and refer empty, only the "[2]" box
                                            // appears. The checks use Trim, so a value made of
                                            // spaces counts as empty.
                                            if (env_recebe.Trim().Length == 0)
                                            {
                                                MessageBox.Show("Erro ao executar progSuporteTorvaDex - Envio/Recebimento Grade de Leitura" + "\n\n" +
                                                                "Parâmetro de Envio/Recebimento vazio [1].", "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                                validacaoOK = false;
                                            }

                                            if (grade.Trim().Length == 0 & validacaoOK == true)
                                            {
                                                MessageBox.Show("Erro ao executar progSuporteTorvaDex - Envio/Recebimento Grade de Leitura" + "\n\n" +
                                                                "Parâmetro de Grade vazio [2].", "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                                validacaoOK = false;

                                            }

                                            if (refer.Trim().Length == 0 & validacaoOK == true)
                                            {
                                                MessageBox.Show("Erro ao executar progSuporteTorvaDex - Envio/Recebimento Grade de Leitura" + "\n\n" +
                                                                "Parâmetro de Data de Referência vazio [3].", "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                                validacaoOK = false;
                                            }

                                            if (mis.Trim().Length == 0 & validacaoOK == true)
                                            {
                                                MessageBox.Show("Erro ao executar progSuporteTorvaDex - Envio/Recebimento Grade de Leitura" + "\n\n" +
                                                                "Parâmetro de Código de grade Mista vazio [4].", "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                                validacaoOK = false;
                                            }

                                            if (indice.Trim().Length == 0 & validacaoOK == true)
                                            {
                                                MessageBox.Show("Erro ao executar progSuporteTorvaDex - Envio/Recebimento Grade de Leitura" + "\n\n" +
                                                                "Parâmetro de Índice vazio [5].", "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                                validacaoOK = false;
                                            }

                                            if (logerror.Trim().Length == 0 & validacaoOK == true)
                                            {
                                                MessageBox.Show("Erro ao executar progSuporteTorvaDex - Envio/Recebimento Grade de Leitura" + "\n\n" +
                                                                "Parâmetro de Controle de Log vazio [6].", "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                                validacaoOK = false;
                                            }

                                            // An empty sistema is not an error. It falls back to
                                            // the fixed name so the form always gets one.
                                            if (sistema.Trim().Length == 0 & validacaoOK == true) sistema = "SysWELTENEXContas";

                                            // After the checks, grade, mis, indice, logerror and
                                            // env_recebe must be integers, because they go through
                                            // Convert.ToInt32. A non-numeric one throws a
                                            // FormatException into the generic catch below.
                                            if (validacaoOK == true)
                                            {
                                                //Monto os parametros necessários em uma variavel do tipo gradeleit()
                                                GradeLeit gl = new GradeLeit(Convert.ToInt32(grade), refer, Convert.ToInt32(mis), Convert.ToInt32(indice));

                                                Application.EnableVisualStyles();
                                                Application.SetCompatibleTextRenderingDefault(false);
                                                // The form gets the API version object queried
                                                // above, the machine id, the system name and an
                                                // empty last argument.
                                                Application.Run(new FrmEnvioGradeReaderWeb(parametros, gl, Convert.ToInt32(logerror), Convert.ToInt32(env_recebe), idMaquina, sistema, versaoAPIInovacao, ""));
                                            }
                                        }
                                        // The form's timer runs the job and disposes the form while
                                        // its constructor pumps messages (Application.DoEvents), so
                                        // Application.Run gets a disposed form.
                                        catch (ObjectDisposedException)
                                        {
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("8 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            // The message and the stack trace go into two separate
                                            // log lines.
                                            log_ProgSuporteTorvaDex.subGravaLOG("8 - stack: " + e.StackTrace.ToString(), "Main()", 1);
                                            // This task reports errors only through the log and
                                            // Console.WriteLine. Unlike most tasks, it shows no
                                            // message box.
                                            Console.WriteLine("Erro ao executar progSuporteTorvaDex - Envio/Recebimento Grade de Leitura  [7] -" + e.ToString());
                                        }
                                        break;

                                    //Salvar StatusIserviceWeb e Html do Cliente
                                    case 9:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("9 - FrmSalvaUploadLink", "Main()");

                                            // Two '+' fields: the upload address and the option.
                                            // The option stays a string.
                                            string[] auxParametros = args[10].Split('+');
                                            string urlUpload = auxParametros[0];
                                            string opcao = auxParametros[1];

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            Application.Run(new FrmSalvaUploadLink(parametros, urlUpload, opcao));
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("9 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Erro ao executar progSuporteTorvaDex - Salvar Arquivo Link -" + e.ToString(), "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        }
                                        break;

                                    //Enviar dados do iServiceWeb
                                    case 10:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("10 - FrmEnvioDeOS_iService", "Main()");

                                            // There are two modes. When args[11] has the form
                                            // "tbEnviaOS.idSessaoSistema=value" with a non-blank
                                            // value, every row of tbEnviaOS for that session is
                                            // sent. Otherwise a single OS is read from args[10].
                                            // The key is compared case-insensitively, so
                                            // "TBENVIAOS.IDSESSAOSISTEMA=ab" gives opcao "ab".
                                            string opcao = "";
                                            if (args.Length > 11)
                                            {
                                                // Split('=')[0] is the text before the first '='. An
                                                // args[11] equal to the key with no '=' passes this
                                                // test, then Split('=')[1] throws, and the outer
                                                // catch of this task logs "10 - 1".
                                                if (args[11].Split('=')[0].ToUpper() == "tbEnviaOS.idSessaoSistema".ToUpper())
                                                {
                                                    if (args[11].Split('=')[1].ToString().Trim() != "")
                                                    {
                                                        // Only the text between the first and second '=' is
                                                        // taken, trimmed. For " ab =c" after the key, opcao
                                                        // is "ab".
                                                        opcao = args[11].Split('=')[1].ToString().Trim();
                                                    }
                                                }
                                            }

                                            if (opcao != "")
                                            {
                                                log_ProgSuporteTorvaDex.subGravaLOG("Enviando OS da sessão (" + opcao + ")", "Main()");
                                                Application.EnableVisualStyles();
                                                Application.SetCompatibleTextRenderingDefault(false);
                                                // Here con is connected with conectarRequerim, not
                                                // conectar as in task -1.
                                                con = new ConexaoBD();
                                                con.conectarRequerim(parametros);

                                                // The progress form is shown modelessly with Show,
                                                // so control returns at once and the loop below
                                                // drives it. It is disposed after the loop.
                                                FrmEnvioDeOS_iService_Progresso prog = new FrmEnvioDeOS_iService_Progresso();

                                                // ficar em primeiro plano
                                                prog.ShowInTaskbar = true;
                                                prog.Show();
                                                // progresso gets a total and a position: (1, 1) for
                                                // the two opening lines, then (row count, rows done)
                                                // in the loop. Three rows give (3, 1), (3, 2) and
                                                // (3, 3).
                                                prog.progresso(1, 1, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - Iniciando processo ");

                                                prog.progresso(1, 1, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - Consultando dados da sessão: '" + args[11].Split('=')[1] + "'");
                                                DataSet ds = new DataSet();

                                                // Each single quote in the session id is doubled, so
                                                // "a'b" goes into the SQL literal as 'a''b'. The id
                                                // is the text between the first and second '=' of
                                                // args[11], without Trim.
                                                string comando = "SELECT * FROM tbEnviaOS WHERE idSessaoSistema = '" + args[11].Split('=')[1].Replace("'", "''") + "'";
                                                ds = con.funBDRetornaDataSet(comando);
                                                int cont = 0;
                                                // Only the first table of the result is used. With
                                                // no rows the loop is skipped, and the progress form
                                                // shows only the opening lines before it is
                                                // disposed.
                                                int registros = ds.Tables[0].Rows.Count;
                                                foreach (DataRow row in ds.Tables[0].Rows)
                                                {
                                                    // Each row's Parametros column holds the same
                                                    // thirteen '_' fields as args[10] in single mode.
                                                    // These reads, and the parsing of cdEnviaOS and
                                                    // numOS below, sit outside the inner try. A
                                                    // malformed row therefore ends the whole batch in
                                                    // the outer catch of this task.
                                                    string[] auxParametros = (row["Parametros"].ToString()).Split('_');

                                                    string usuario = auxParametros[0];
                                                    string senha = auxParametros[1];
                                                    string urlBase = auxParametros[2];
                                                    string idCliente = auxParametros[3];
                                                    string numOS = auxParametros[4];
                                                    string anoOS = auxParametros[5];
                                                    string tipoReqCorte = auxParametros[6];
                                                    string tipoRotaLeit = auxParametros[7];
                                                    string dataRef = auxParametros[8];
                                                    string equipe = auxParametros[9];
                                                    string mostrarMensagem = auxParametros[10];
                                                    string reqCorte = auxParametros[11];
                                                    string reqRelig = auxParametros[12];

                                                    int cdEnviaOS = int.Parse(row["cdEnviaOS"].ToString());
                                                    // The row's code is set on the shared log while this
                                                    // OS is sent and is reset to 0 at the end of the
                                                    // iteration.
                                                    log_ProgSuporteTorvaDex.cdEnviaOS = cdEnviaOS;

                                                    cont++;
                                                    // numOS is printed with six digits, so "42" becomes
                                                    // "000042", followed by "/" and anoOS.
                                                    prog.progresso(registros, cont, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - Enviando Ordem de Serviço " + Convert.ToInt32(numOS).ToString("000000") + "/" + anoOS.ToString());
                                                    try
                                                    {
                                                        // The form gets mode "0" and the row's cdEnviaOS.
                                                        // ShowDialog runs one modal form at a time, so rows
                                                        // are sent strictly in order. An
                                                        // ObjectDisposedException is ignored. Any other
                                                        // error is logged as "10 - 0", and the loop goes on
                                                        // with the next row.
                                                        FrmEnvioDeOS_iService frmEnvioOSiService = new FrmEnvioDeOS_iService(parametros, numOS, anoOS, tipoReqCorte, tipoRotaLeit, usuario, senha, urlBase, idCliente, dataRef, equipe, mostrarMensagem, reqCorte, reqRelig, "0", cdEnviaOS);
                                                        frmEnvioOSiService.ShowDialog();
                                                        frmEnvioOSiService.Dispose();
                                                        frmEnvioOSiService = null;
                                                    }
                                                    catch (ObjectDisposedException)
                                                    {

                                                    }
                                                    catch (Exception e)
                                                    {
                                                        log_ProgSuporteTorvaDex.subGravaLOG("10 - 0 - Erro: " + e.GetType().Name + " - " + e.Message.ToString(), "Main()", 1);
                                                    }

                                                    // This sits after the inner try and catch, so it
                                                    // runs after both a sent and a failed OS.
                                                    log_ProgSuporteTorvaDex.cdEnviaOS = 0;
                                                }

                                                // The progress form and the connection are both
                                                // released only when the loop ends normally.
                                                prog.Dispose();
                                                prog = null;

                                                con.Dispose();
                                                con = null;

                                            }
                                            else
                                            {
                                                // In single mode, args[10] needs thirteen '_'
                                                // fields, in the same order as the Parametros
                                                // column. Fewer fields throw into the outer catch of
                                                // this task.
                                                string[] auxParametros = args[10].Split('_');

                                                string usuario = auxParametros[0];
                                                string senha = auxParametros[1];
                                                string urlBase = auxParametros[2];
                                                string idCliente = auxParametros[3];
                                                string numOS = auxParametros[4];
                                                string anoOS = auxParametros[5];
                                                string tipoReqCorte = auxParametros[6];
                                                string tipoRotaLeit = auxParametros[7];
                                                string dataRef = auxParametros[8];
                                                string equipe = auxParametros[9];
                                                string mostrarMensagem = auxParametros[10];
                                                string reqCorte = auxParametros[11];
                                                string reqRelig = auxParametros[12];

                                                Application.EnableVisualStyles();
                                                Application.SetCompatibleTextRenderingDefault(false);
                                                try
                                                {
                                                    log_ProgSuporteTorvaDex.subGravaLOG("Tratando OS " + numOS.ToString() + " ano " + anoOS.ToString(), "Main()");

                                                    // Uses Application.Run instead of ShowDialog, with
                                                    // cdEnviaOS 0 since there is no row. A disposed form
                                                    // is ignored, and other form errors are only logged.
                                                    Application.Run(new FrmEnvioDeOS_iService(parametros, numOS, anoOS, tipoReqCorte, tipoRotaLeit, usuario, senha, urlBase, idCliente, dataRef, equipe, mostrarMensagem, reqCorte, reqRelig, "0", 0));
                                                }
                                                catch (ObjectDisposedException)
                                                {
                                                }
                                                catch (Exception e)
                                                {
                                                    log_ProgSuporteTorvaDex.subGravaLOG("10 - 0 - Erro: " + e.GetType().Name + " - " + e.Message.ToString(), "Main()", 1);
                                                }
                                            }


                                        }
                                        catch (Exception e)
                                        {
                                            // "10 - 1" marks failures outside the per-OS sending,
                                            // such as argument parsing, connection, query or row
                                            // parsing. "10 - 0" marks the failure of one OS.
                                            log_ProgSuporteTorvaDex.subGravaLOG("10 - 1 - Erro: " + e.GetType().Name + " - " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + e.ToString(), "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        }
                                        break;

                                    //Enviar dados do iServiceWeb
                                    case 11:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("11 - FrmEnvioDeOS_iService", "Main()");

                                            // Needs seven '_' fields. The fifth is the OS number and
                                            // the sixth its year.
                                            string[] auxParametros = args[10].Split('_');

                                            string usuario = auxParametros[0];
                                            string senha = auxParametros[1];
                                            string urlBase = auxParametros[2];
                                            string idCliente = auxParametros[3];
                                            string numOS = auxParametros[4];
                                            string anoOS = auxParametros[5];
                                            string dataRef = auxParametros[6];

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            try
                                            {
                                                // Runs in mode "1", with empty values in the places
                                                // task 10 fills. Any exception from the form,
                                                // including ObjectDisposedException, is dropped
                                                // without a log line.
                                                Application.Run(new FrmEnvioDeOS_iService(parametros, numOS, anoOS, "", "", usuario, senha, urlBase, idCliente, dataRef, "", "", "", "", "1", 0));
                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("11 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + e.ToString(), "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        }
                                        break;

                                    //Atualizar dados do iServiceWeb
                                    case 12:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("12 - FrmEnvioDeOS_iService", "Main()");

                                            // Seven '_' fields, in the same order as task 11:
                                            // user, password, API address, client id, OS number,
                                            // year and reference date.
                                            string[] auxParametros = args[10].Split('_');

                                            string usuario = auxParametros[0];
                                            string senha = auxParametros[1];
                                            string urlBase = auxParametros[2];
                                            string idCliente = auxParametros[3];
                                            string numOS = auxParametros[4];
                                            string anoOS = auxParametros[5];
                                            string dataRef = auxParametros[6];

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            try
                                            {
                                                // Mode "2". Unlike action 11, errors from the form
                                                // are logged. The form closes itself in its
                                                // constructor, so Application.Run finds it disposed,
                                                // as in action 10.
                                                Application.Run(new FrmEnvioDeOS_iService(parametros, numOS, anoOS, "", "", usuario, senha, urlBase, idCliente, dataRef, "", "", "", "", "2", 0));
                                            }
                                            catch (ObjectDisposedException)
                                            {
                                            }
                                            catch (Exception e)
                                            {
                                                log_ProgSuporteTorvaDex.subGravaLOG("12 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("12 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + e.ToString(), "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        }
                                        break;

                                    //Dados do Web para o Inovação - Erps
                                    case 13:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("13 - FrmBuscaDados_WebAPi_Inovacao", "Main()");

                                            // Needs six '_' fields. The fifth is the client id and
                                            // the sixth the OS number.
                                            string[] auxParametros = args[10].Split('_');
                                            string usuario = auxParametros[0];
                                            string senha = auxParametros[1];
                                            string urlBase = auxParametros[2];
                                            string chave = auxParametros[3];
                                            string idCliente = auxParametros[4];
                                            string numOS = auxParametros[5];

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            // This is the eight-argument constructor, ending with
                                            // the OS number and "N", not the nine-argument one of
                                            // tasks 3, 16 and 19. Errors are only logged.
                                            Application.Run(new FrmBuscaDados_WebAPi_Inovacao(parametros, usuario, senha, urlBase, chave, idCliente, numOS, "N"));
                                        }
                                        catch (ObjectDisposedException)
                                        {
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("13 - Erro: " + e.Message.ToString(), "Main()", 1);
                                        }
                                        break;

                                    // Assinar pdf atraves da API ou da janela a titulo de teste
                                    case 14:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("14 - FrmAssinarPDF", "Main()");
                                            // args[10] is taken whole as the id, without
                                            // splitting. Errors are only logged, with no message
                                            // box.
                                            string id_TorvaDexWEB = args[10];

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            Application.Run(new FrmAssinarPDF(parametros, id_TorvaDexWEB));
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("14 - Erro: " + e.Message.ToString(), "Main()", 1);
                                        }
                                        break;

                                    // Envio da grade de leitura para o cliente
                                    case 15:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("15 - FrmEnvioGradeReaderWeb", "Main()");

                                            // Five '_' fields: address, month, year, link code and
                                            // client code.
                                            string[] auxParametros = args[10].Split('_');
                                            string url = auxParametros[0];
                                            string mes = auxParametros[1];
                                            string ano = auxParametros[2];
                                            string codLigacao = auxParametros[3];
                                            string codCliente = auxParametros[4];

                                            //Primeira opção é falsa
                                            int operacao = 7;
                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            // This is the FrmEnvioGradeReaderWeb constructor that
                                            // takes an operation number and strings, not the
                                            // GradeLeit one of task 8. The operation passed is
                                            // always 7.
                                            Application.Run(new FrmEnvioGradeReaderWeb(parametros, operacao, mes, ano, codLigacao, url, codCliente));
                                        }
                                        // The form's timer runs the job and disposes the form while
                                        // its constructor pumps messages (Application.DoEvents), so
                                        // Application.Run gets a disposed form.
                                        catch (ObjectDisposedException)
                                        {
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("15 - Erro: " + e.Message.ToString(), "Main()", 1);
                                        }
                                        break;

                                    //Dados do Web para o Inovação
                                    case 16:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("16 - FrmBuscaDados_WebAPi_Inovacao", "Main()");

                                            string[] auxParametros = args[10].Split('_');
                                            string usuario = auxParametros[0];
                                            string senha = auxParametros[1];
                                            string urlBase = auxParametros[2];
                                            // Always empty. The fourth field of args[10] is
                                            // skipped, but the client id is still read from the fifth,
                                            // so five fields are required.
                                            string chave = "";
                                            string idCliente = auxParametros[4];

                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            // "S" goes in the seventh place, where tasks 3 and 19
                                            // pass an empty string.
                                            Application.Run(new FrmBuscaDados_WebAPi_Inovacao(parametros, usuario, senha, urlBase, chave, idCliente, "S", "", ""));
                                        }
                                        catch (ObjectDisposedException)
                                        {
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("16 - Erro: " + e.Message.ToString(), "Main()", 1);
                                        }
                                        break;

                                    //Executar servico Query usado no service progsuporteGust    
                                    case 17:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("17 - execucaoQueryService", "Main()");

                                            // The whole '+' field array is passed as is. This task
                                            // opens no window, so the run ends once
                                            // subProcessarParametros returns.
                                            string[] auxParametros = args[10].Split('+');


                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);

                                            // The service is built with the Orgao and then
                                            // processes the array synchronously. Errors are only
                                            // logged.
                                            execucaoQueryService execucao = new execucaoQueryService(parametros);

                                            //processar o comando passado na string
                                            execucao.subProcessarParametros(auxParametros);



                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("17 - Erro: " + e.Message.ToString(), "Main()", 1);
                                        }
                                        break;

                                    // chamar pix service
                                    case 18:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("18 - pixService", "Main()");

                                            // Same pattern as task 17: the '+' fields of args[10]
                                            // go unchanged to the service, and no window is run.
                                            string[] auxParametros = args[10].Split('+');


                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);

                                            // Built with the Orgao and run synchronously. Errors
                                            // are only logged.
                                            pixService service = new pixService(parametros);

                                            //processar o comando passado na string
                                            service.subProcessarParametros(auxParametros);
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("18 - Erro: " + e.Message.ToString(), "Main()", 1);
                                        }
                                        break;
                                    // Busca Fundo quantidade Web para o Inovação
                                    case 19:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("19 - FrmBuscaDados_WebAPi_Inovacao", "Main()");

                                            // Needs five '+' fields. The key is the fourth field
                                            // and the table the fifth.
                                            string[] auxParametros = args[10].Split('+');
                                            string usuario = auxParametros[0];
                                            string senha = auxParametros[1];
                                            string urlBase = auxParametros[2];
                                            string chave = auxParametros[3];
                                            // Fixed at "-1". The client id does not come from the
                                            // command line in this action.
                                            string idCliente = "-1";
                                            string tabela = auxParametros[4];

                                            try
                                            {

                                                Application.EnableVisualStyles();
                                                Application.SetCompatibleTextRenderingDefault(false);


                                                //tenants
                                                Application.Run(new FrmBuscaDados_WebAPi_Inovacao(parametros, usuario, senha, urlBase, chave, idCliente, "", tabela, "3"));
                                            }
                                            catch (Exception e)
                                            {
                                                log_ProgSuporteTorvaDex.subGravaLOG("19 - Erro: " + e.Message.ToString(), "Main()", 1);


                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("19 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + e.ToString(), "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        }
                                        break;
                                    //Atualizar dados status para o iServiceWeb
                                    case 20:
                                        try
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("20 - FrmEnvioDeOS_iService", "Main()");

                                            // Same layout of args[10] as actions 11 and 12.
                                            string[] auxParametros = args[10].Split('_');

                                            string usuario = auxParametros[0];
                                            string senha = auxParametros[1];
                                            string urlBase = auxParametros[2];
                                            string idCliente = auxParametros[3];
                                            string numOS = auxParametros[4];
                                            string anoOS = auxParametros[5];
                                            string dataRef = auxParametros[6];


                                            Application.EnableVisualStyles();
                                            Application.SetCompatibleTextRenderingDefault(false);
                                            try
                                            {
                                                // Runs in mode "3"; otherwise it is the same call as
                                                // tasks 11 and 12. Errors from the form are dropped
                                                // without a log line.
                                                Application.Run(new FrmEnvioDeOS_iService(parametros, numOS, anoOS, "", "", usuario, senha, urlBase, idCliente, dataRef, "", "", "", "", "3", 0));
                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            log_ProgSuporteTorvaDex.subGravaLOG("11 - Erro: " + e.Message.ToString(), "Main()", 1);
                                            MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + e.ToString(), "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        }
                                        break;
                                }
                                try
                                {
                                    // Reached after every task and after unknown codes. It is not
                                    // reached after the early return of the API guard or an error
                                    // that reaches the outer catch. A logging failure here is
                                    // ignored.
                                    log_ProgSuporteTorvaDex.subGravaLOG("Fim da execucao", "Main()");
                                }
                                catch (Exception)
                                {
                                }



                            }
                            break;
                    }


                }
                else
                {
                    // Shown when the program is started with no arguments at all.
                    MessageBox.Show("Nenhum parâmetro informado!" + "\n" + "Programa finalizado...", "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (Exception e)
            {

                // The log is still null when the failure happened before it was created, for
                // example with fewer than ten arguments or a non-numeric args[9]. Such errors are
                // only shown.
                if (log_ProgSuporteTorvaDex != null)
                {
                    log_ProgSuporteTorvaDex.subGravaLOG("Erro de Execução: " + e.GetType().Name + " - " + e.Message.ToString(), "Main()", 1);
                }
                // Two separate boxes appear, first the message and then the stack trace.
                MessageBox.Show(e.Message);
                MessageBox.Show(e.StackTrace.ToString());
            }
        }
    }
}
