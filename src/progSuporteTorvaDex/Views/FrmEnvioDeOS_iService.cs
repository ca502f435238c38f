/*
 * Drives one exchange per service order with a remote integration API and mirrors the outcome in
 * the SQL tables tbOs_iServiceWeb, OS and tbEnviaOS. The form does all of its work inside its
 * constructor. The action code picks one of four paths: EnviaOS builds and posts the full order
 * JSON, CancelarOS and BaixarOS post a short body, and a batch pass reloads pending rows and feeds
 * each one through CancelarOS or BaixarOS; the form then closes. Each request fetches a bearer
 * token first and compares the reply with exact quoted messages that embed the order number,
 * month, year and vDataRef. A match moves the control row to a final status, while other replies
 * raise the tentativas count that the batch query limits. The methods share the num_os, ano_os,
 * vDataRef, comando, reader and sql fields, so the batch loop sets num_os and ano_os before each
 * call, and EnviaOS pads num_os in place.
 */
using Newtonsoft.Json;
using QRCoder;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

namespace progSuporteTorvaDex.Views
{
    public class FrmEnvioDeOS_iService : Form
    {
        /// <summary>
        /// cOrgao is passed to every connection, token and Preenche call, so all of them work
        /// against the same Orgao.
        /// </summary>
        public Model.Orgao cOrgao;
        /// <summary>
        /// These public strings are copied from the constructor arguments. vDataRef has several
        /// jobs: it is the grupo key in tbOs_iServiceWeb, the grupoServico sent to the API and the
        /// source of the month (characters 3 and 4), and in EnviaOS it also supplies the Numarq
        /// value and the suffix of Dataprocarq. vMostrarMensage decides whether the final EnviaOS
        /// reply goes to a message box (empty or "0") or to a text file.
        /// </summary>
        public String username, password, BaseUrl  , idCli , num_os, ano_os, vTipoReqCorteIntegrado, vTipo_Rota_Leit, vDataRef, vEquipe, vMostrarMensage, vReqCorte, vReqRelig;
      
        /// <summary>
        /// token is fetched again at the start of every request method. vAcao holds the action
        /// code, and CancelarOS reads it to skip its warning box when it is "3".
        /// </summary>
        string token, vAcao;
        /// <summary>
        /// comando, reader and sql are shared by all methods and are overwritten by each query. sql
        /// is kept so that the catch blocks can log the statement that failed.
        /// </summary>
        private SqlCommand comando;
        private SqlDataReader reader;
        private string sql;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Identifies a tbEnviaOS row that is stamped with situacao 1 after a send is accepted. The
        /// default of 0 skips that update.
        /// </summary>
        private int cdEnviaOS = 0;
        /// <summary>
        /// Counts EnviaOS calls on this instance, including its own recursive retries. A BadRequest
        /// reply triggers another call only while the count is 20 or less, so at most 21 sends
        /// happen.
        /// </summary>
        private int nuTentativaEnvioOS = 0;
        /// <summary>
        /// Connection helper used by CancelarOS, BaixarOS and EnviaOS. conectarRequerim is called
        /// again before each group of statements, and the helper is disposed in Dispose.
        /// </summary>
        private progSuporteTorvaDex.Repository.ConexaoBD conexao = new progSuporteTorvaDex.Repository.ConexaoBD();
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Everything happens inside this constructor, before a caller could show the form: the
        /// fields are set, the chosen action runs to completion and the form closes. _TipoAcao "0"
        /// sends, "1" cancels, "2" runs the baixa and "3" runs the batch; any other value does
        /// nothing. An exception thrown by an action propagates out of the constructor.
        /// </summary>
        public FrmEnvioDeOS_iService(Model.Orgao _cOrgao, String _num_os, String _ano_os, String _vTipoReqCorteIntegrado, String _vTipo_Rota_Leit, String _username, String _password, String _BaseUrl, String _idCli, String _vDataRef, String _vEquipe, String _vMostrarMensagem, String _vReqCorte, String _vReqRelig, String _TipoAcao = "0", int _cdEnviaOS = 0)
        {
            

            // InitializeComponent must run first because timer1 is created inside it, and timer1
            // is touched on the next line.
            InitializeComponent();
            timer1.Enabled = true;
            // vAcao must be set before the dispatch below because CancelarOS reads it. In batch
            // mode it is "3", which silences the CancelarOS warning boxes for every order in the
            // batch.
            vAcao = _TipoAcao;


            cOrgao = _cOrgao;
            num_os = _num_os;
            ano_os = _ano_os;
            vTipoReqCorteIntegrado = _vTipoReqCorteIntegrado;
            vTipo_Rota_Leit = _vTipo_Rota_Leit;
            username = _username;
            password = _password;
            BaseUrl = _BaseUrl;
            idCli = _idCli;
            vDataRef = _vDataRef;
            vEquipe = _vEquipe;
            vMostrarMensage = _vMostrarMensagem;
            vReqCorte = _vReqCorte;
            vReqRelig = _vReqRelig;
            cdEnviaOS = _cdEnviaOS;

            if (_TipoAcao == "0")
                this.EnviaOS();
            else if (_TipoAcao == "1")
                this.CancelarOS();
            else if (_TipoAcao == "2")
                this.BaixarOS();
            else if (_TipoAcao == "3")
                this.CancelamentoBaixar_Novamento_OS();


            // Close runs after the action returns. EnviaOS has already called Close itself by
            // then.
            this.Close();
        }

        /// <summary>
        /// Batch pass for action "3". It reads every pending cancel or baixa row from
        /// tbos_iServiceWeb and then replays each one through CancelarOS or BaixarOS, using the
        /// vDataRef given to the constructor for every row. All rows are buffered into vDados and
        /// the reader is closed before any request is made, because the per-order methods reuse the
        /// shared comando and reader fields.
        /// </summary>
        public void CancelamentoBaixar_Novamento_OS()
        {

            // This local conexao hides the field of the same name. It serves only the selection
            // query; CancelarOS and BaixarOS use the field.
            progSuporteTorvaDex.Repository.ConexaoBD conexao = new Repository.ConexaoBD();

            List<dados_baixaCancela> vDados = new List<dados_baixaCancela>();


            if (conexao.conectarRequerim(cOrgao))
            {

                // Selects rows with nuStatusWeb 11 or 110, which go to CancelarOS, and 12 or 120,
                // which go to BaixarOS. Rows must also be newer than a fixed cutoff and have fewer
                // than five tentativas. Confirmed replies set nuStatusWeb to 111 or 121, which
                // drops the row from this selection. Sorting by nuStatusWeb descending processes
                // 120, 110, 12 and 11 in that order, with the newest cdOs_iService first within
                // each.
                sql = "select i.*, os.Dv_OS from tbos_iServiceWeb i " +
                    "inner join os on os.num_os = i.num_os and os.ano_os = i.ano_os " +
                    "where i.nuStatusWeb in (11, 110, 12, 120) " +
                    " and i.dt_arquivo > convert(datetime, '08/06/2022', 103) " +
                    " and (i.tentativas < 5 or i.tentativas is null) " +
                    "order by i.nuStatusWeb desc, i.cdOs_iService desc";

                comando = new SqlCommand(sql, conexao.conexaoSQL);
                reader = comando.ExecuteReader();

                if (reader.HasRows == true)
                {
                    while (reader.Read())
                    {
                        dados_baixaCancela dtOS = new dados_baixaCancela();

                        // Builds the composite order id the API expects: the last six characters
                        // of "000000" plus the number, then the year, then the check digit. For
                        // num_os 123, ano_os 2019 and Dv_OS 4 this gives "000123" + "2019" + "4" =
                        // "00012320194".
                        dtOS.Num_os = ("000000" + reader["num_os"].ToString()).Substring(reader["num_os"].ToString().Length) + reader["ano_os"].ToString() + reader["DV_OS"].ToString();
                        dtOS.ano_OS = reader["ano_os"].ToString();
                        // tipo keeps nuStatusWeb as text and selects the method in the loop below.
                        dtOS.tipo = reader["nuStatusWeb"].ToString();

                        vDados.Add(dtOS);
                    }

                }

                reader.Dispose();
                reader.Close();
                comando.Dispose();
            }


            // vDados is empty when the connection fails or no rows match, and then no request is
            // sent.
            foreach (dados_baixaCancela itOs in vDados)
            {
                // num_os and ano_os are fields, so assigning them here is how each order reaches
                // CancelarOS or BaixarOS. num_os now holds the composite id: the API receives it
                // whole, and the SQL updates cut it back to its first six characters.
                num_os = itOs.Num_os;
                ano_os = itOs.ano_OS;

                if (itOs.tipo == "11" || itOs.tipo == "110")
                    this.CancelarOS();
                else if (itOs.tipo == "12" || itOs.tipo == "120")
                    this.BaixarOS();
            }


        
                }


        /// <summary>
        /// Asks the API to cancel the order in num_os and ano_os and records the outcome. The reply
        /// texts for already cancelled and for cancelled successfully both set the control row to
        /// situacao 5 and nuStatusWeb 111. Both also reset OS to situacao '2' with Numarq and
        /// Dataprocarq blanked. The reply for an order that does not exist only adds one to
        /// tentativas. Any other reply is logged with code 110, shown in a warning box unless vAcao
        /// is "3", and also adds one to tentativas.
        /// </summary>
        public void CancelarOS()
        {
            Program.log_ProgSuporteTorvaDex.subGravaLOG("Iniciando CancelarOS()", "CancelarOS()");
            // A new token is requested on every call, so the batch makes one token request per
            // order.
            token = Program.inovacaoIntegracao.postToken(BaseUrl, username, password, cOrgao, idCli);


            // mesReferencia comes from the characters at index 2 and 3 of the trimmed vDataRef, so
            // "190601" gives 6. A vDataRef shorter than four characters, non-digits at those
            // positions, or a non-numeric ano_os throw here, before any request is made.
            StructAPI vStructAPI = new StructAPI
            {
                anoReferencia = Convert.ToInt32(ano_os),
                numeroOrdemServico = num_os,
                mesReferencia = Convert.ToInt32(this.vDataRef.Trim().Substring(2, 2)),
                grupoServico = this.vDataRef.Trim()
            };

            string bodyApi = JsonConvert.SerializeObject(vStructAPI);
            // Every reply text checked below embeds the same num_os that is sent in
            // numeroOrdemServico.
            var client = new RestClient(BaseUrl + "/api/integracao/realizarcancelamentoordemservico/");
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddParameter("application/json", bodyApi, ParameterType.RequestBody);

            Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + client.BaseUrl.ToString(), "CancelarOS()");
            IRestResponse response = null;
            try
            {
                response = client.Execute(request);

            }
            catch (Exception ee)
            {
                Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + client.BaseUrl.ToString(), "CancelarOS()", 1, response);

                Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os.Substring(0, 6), this.ano_os, this.vDataRef, bodyApi, ee.ToString(), 110);

                Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, Erro: " + ee.Message, "CancelarOS()", 1, response);
                // No reply to compare; the failure is logged above with status 110.
                return;
            }




            Console.WriteLine(response.Content);


            // The API reply is a JSON string, so Content carries its surrounding double quotes;
            // @"""" is a single quote character, and the whole text must match exactly. With
            // num_os 00012320194, ano_os 2019 and vDataRef 190601, the expected text is "A ordem
            // de serviço 00012320194 (06/2019 - 190601) já está cancelada." including the quotes.
            if (response.Content == @""""+"A ordem de serviço " + num_os + " (" +
                this.vDataRef.Trim().Substring(2, 2) + "/" + this.ano_os +
                " - " + this.vDataRef.Trim() + ") já está cancelada." +
                @"""")
            {
                // An order the API already reports as cancelled is treated as a successful cancel.
                // Switching vAcao to "3" also keeps the warning box from any later failure of this form.
                vAcao = "3";


                Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + response.Content.ToString(), "CancelarOS()", 0, response);

                // A failed connection in this branch is not logged, unlike in the branch below.
                if (conexao.conectarRequerim(cOrgao))
                {
                    try
                    {

                        if (response.Content == @""""+"A ordem de serviço " + num_os + " (" +
                            this.vDataRef.Trim().Substring(2, 2) + "/" + this.ano_os +
                            " - " + this.vDataRef.Trim() + ") já está cancelada." +
                            @"""")

                        {
                            // situacao 5 with nuStatusWeb 111 takes the row out of the batch
                            // selection, which picks only 11, 110, 12 and 120. FotosBaixadas is
                            // set to 'S' in the same statement.
                            sql = "update tbOs_iServiceWeb set " +
                                   "   situacao = 5, " +
                                   "  FotosBaixadas = 'S', " +
                                   "   nuStatusWeb = 111 " +
                                   " where " +
                                   "   num_os = convert(int, @num_os) " +
                                   "   and ano_os = convert(int, @ano_os) " +
                                   "   and grupo = @grupo ";

                            comando = new SqlCommand(sql, conexao.conexaoSQL);
                            // Substring(0, 6) expects num_os to begin with the six-digit order
                            // number, as the batch id does, and it throws on a shorter value; that
                            // exception is caught below and logged. convert(int, ...) turns
                            // "000123" into 123, so the padded prefix matches the stored number.
                            comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                            comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                            comando.Parameters.AddWithValue("@grupo", this.vDataRef.Trim());
                            comando.ExecuteNonQuery();



                            // Puts the OS row back to situacao '2' with supervisao 'N' and clears
                            // Numarq and Dataprocarq, the two columns EnviaOS fills when a send is
                            // accepted.
                            sql = "update OS set " +
                                    "situacao = '2', " +
                                    "supervisao = 'N', " +
                                    "Numarq = '' , " +
                                    "Dataprocarq = '' " +
                                  "where " +
                                    "num_os = convert(int, @num_os)" +
                                    " and ano_os = convert(int, @ano_os)";


                            comando = new SqlCommand(sql, conexao.conexaoSQL);
                            comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                            comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                            comando.ExecuteNonQuery();
                            comando.Dispose();
                            Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados atualizados", "CancelarOS()", 0, response);



                            // Records the reply under code 111, the same value written to
                            // nuStatusWeb above.
                            Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os.Substring(0, 6), this.ano_os, this.vDataRef, bodyApi, response.Content, 111);
                        }
                        else
                        {
                            sql = "update tbOs_iServiceWeb set " +
                                    "   tentativas = isnull(tentativas,0) + 1 " +
                                    " where " +
                                    "   num_os = convert(int, @num_os) " +
                                    "   and ano_os = convert(int, @ano_os) " +
                                    "   and grupo = @grupo ";

                            comando = new SqlCommand(sql, conexao.conexaoSQL);
                            comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                            comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                            comando.Parameters.AddWithValue("@grupo", this.vDataRef);
                            comando.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure in either update lands here and is only logged; the order is
                        // not retried within this call.
                        Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados NÃO atualizados - " + e.Message + " -- " + sql, "CancelarOS()", 1, response);
                    }

                }
            }

            else if (response.Content == @""""+ "A ordem de serviço "+ num_os + " foi cancelada com sucesso."+@"""" ||
                response.Content == @""""+"A ordem de serviço " + num_os + " (" +
                     this.vDataRef.Trim().Substring(2, 2) + "/" + this.ano_os +
                    " - " + this.vDataRef.Trim() + ") não existe no sistema."+@"""")
            {


                // This branch is reached for both the successful-cancel text and the
                // does-not-exist text; the two are told apart inside it.
                Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + response.Content.ToString(), "CancelarOS()", 0, response);

                if (conexao.conectarRequerim(cOrgao))
                {
                    try
                    {

                        // Only the success text updates the order. The does-not-exist reply falls
                        // to the else branch and counts as a failed attempt by raising tentativas.
                        if (response.Content == @""""+"A ordem de serviço "+num_os+" foi cancelada com sucesso."+@"""")
                        {
                            sql = "update tbOs_iServiceWeb set " +
                                   "   situacao = 5, " +
                                   "  FotosBaixadas = 'S', " +
                                   "   nuStatusWeb = 111 " +
                                   " where " +
                                   "   num_os = convert(int, @num_os) " +
                                   "   and ano_os = convert(int, @ano_os) " +
                                   "   and grupo = @grupo ";

                            comando = new SqlCommand(sql, conexao.conexaoSQL);
                            comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                            comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                            comando.Parameters.AddWithValue("@grupo", this.vDataRef.Trim());
                            comando.ExecuteNonQuery();



                            sql = "update OS set " +
                                    "situacao = '2', " +
                                    "supervisao = 'N', " +
                                    "Numarq = '' , " +
                                    "Dataprocarq = '' " +
                                  "where " +
                                    "num_os = convert(int, @num_os)" +
                                    " and ano_os = convert(int, @ano_os)";


                            comando = new SqlCommand(sql, conexao.conexaoSQL);
                            comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                            comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                            comando.ExecuteNonQuery();
                            comando.Dispose();
                            Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados atualizados", "CancelarOS()", 0, response);



                            Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os.Substring(0, 6), this.ano_os, this.vDataRef, bodyApi, response.Content, 111);

                        }
                        else
                        {
                            sql = "update tbOs_iServiceWeb set " +
                                   "   tentativas = isnull(tentativas,0) + 1 " +
                                   " where " +
                                   "   num_os = convert(int, @num_os) " +
                                   "   and ano_os = convert(int, @ano_os) " +
                                   "   and grupo = @grupo ";

                            comando = new SqlCommand(sql, conexao.conexaoSQL);
                            comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                            comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                            comando.Parameters.AddWithValue("@grupo", this.vDataRef);
                            comando.ExecuteNonQuery();

                        }



                    }
                    catch (Exception e)
                    {
                        Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados NÃO atualizados - " + e.Message + " -- " + sql, "CancelarOS()", 1, response);
                    }

                }
                else
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("falha ao conectar na base de requerimentos", "CancelarOS()", 1, response);
                }
            }
            else
            {
                // Any other reply lands here, including an HTTP error body or an empty one.
                Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + response.Content.ToString(), "CancelarOS()", 1, response);

                Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os.Substring(0, 6), this.ano_os, this.vDataRef, bodyApi, response.Content, 110);

                // In batch mode vAcao is "3", so each failure is recorded without a separate
                // dialog for every order.
                if(vAcao!="3")
                System.Windows.Forms.MessageBox.Show(response.Content, "Controle de Dados", MessageBoxButtons.OK,
                                               MessageBoxIcon.Warning);


                // tentativas is raised only when the connection succeeds, and a failed connection
                // here is not logged.
                if (conexao.conectarRequerim(cOrgao))
                {
                    sql = "update tbOs_iServiceWeb set " +
                        "   tentativas = isnull(tentativas,0) + 1 " +
                        " where " +
                        "   num_os = convert(int, @num_os) " +
                        "   and ano_os = convert(int, @ano_os) " +
                        "   and grupo = @grupo ";

                    comando = new SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                    comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                    comando.Parameters.AddWithValue("@grupo", this.vDataRef);
                    comando.ExecuteNonQuery();
                }
            }



            Program.log_ProgSuporteTorvaDex.subGravaLOG("Finalizado CancelarOS()", "CancelarOS()", 0, response);


        }

        /// <summary>
        /// Follows the same pattern as CancelarOS but calls the baixa endpoint. The success text
        /// sets the control row to situacao 4 and nuStatusWeb 121 and blanks Numarq and Dataprocarq
        /// on OS without changing its situacao. The does-not-exist text adds one to tentativas.
        /// Other replies are logged with code 120, always shown in a warning box, and add one to
        /// tentativas. A request that throws is logged with 120 and its message is shown, but
        /// tentativas stays unchanged.
        /// </summary>
        public void BaixarOS()
        {
            Program.log_ProgSuporteTorvaDex.subGravaLOG("Iniciando BaixarOS()", "BaixarOS()");
            token = Program.inovacaoIntegracao.postToken(BaseUrl, username, password, cOrgao, idCli);


            // Built exactly as in CancelarOS, so the same vDataRef and ano_os preconditions apply.
            StructAPI vStructAPI = new StructAPI
            {
                anoReferencia = Convert.ToInt32(ano_os),
                numeroOrdemServico = num_os,
                mesReferencia = Convert.ToInt32(this.vDataRef.Trim().Substring(2, 2)),
                grupoServico = this.vDataRef.Trim()
            };

            string bodyApi = JsonConvert.SerializeObject(vStructAPI);
            var client = new RestClient(BaseUrl + "/api/integracao/realizarbaixaordemservico/");
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddParameter("application/json", bodyApi, ParameterType.RequestBody);

            Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + client.BaseUrl.ToString(), "BaixaOS()");
            IRestResponse response = null;
            // erroExecute stays empty unless Execute throws. When it does throw, erroExecute is
            // logged and shown in place of a reply.
            string erroExecute = "";
            try
            {
                response = client.Execute(request);
            }
            catch (Exception ee)
            {
                erroExecute = ee.Message;
                Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os.Substring(0, 6), this.ano_os, this.vDataRef, bodyApi, ee.ToString(), 120);
                Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, Erro: " + ee.Message, "BaixaOS()", 1, response);
            }

            // Unlike CancelarOS, a thrown request does not return early; response stays null and
            // the else branch at the end handles it.
            if (response != null)
            {

                Console.WriteLine(response.Content);




                // Uses the same exact-match rule as CancelarOS. With num_os 00012320194 the
                // success reply is "Ordem de serviço 00012320194 baixada com sucesso." in quotes,
                // and this text has no leading "A".
                if (response.Content == @""""+"Ordem de serviço " + num_os + " baixada com sucesso." + @"""" ||
                    response.Content == @""""+"A ordem de serviço " + num_os + " (" +
                     this.vDataRef.Trim().Substring(2, 2) + "/" + this.ano_os +
                    " - " + this.vDataRef.Trim() + ") não existe no sistema." + @"""")
                {


                    Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + response.Content.ToString(), "BaixaOS()", 0, response);

                    if (conexao.conectarRequerim(cOrgao))
                    {
                        try
                        {

                            // Only the success text updates the order; the does-not-exist reply
                            // raises tentativas in the else branch.
                            if (response.Content == @""""+"Ordem de serviço " + num_os + " baixada com sucesso."+ @"""")
                            {
                                // situacao 4 with nuStatusWeb 121 takes the row out of the batch
                                // selection.
                                sql = "update tbOs_iServiceWeb set " +
                                       "   situacao = 4, " +
                                       "  FotosBaixadas = 'S', " +
                                       "   nuStatusWeb = 121 " +
                                       " where " +
                                       "   num_os = convert(int, @num_os) " +
                                       "   and ano_os = convert(int, @ano_os) " +
                                       "   and grupo = @grupo ";

                                comando = new SqlCommand(sql, conexao.conexaoSQL);
                                comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                                comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                                comando.Parameters.AddWithValue("@grupo", this.vDataRef);
                                comando.ExecuteNonQuery();



                                // Only Numarq and Dataprocarq are cleared. Unlike the cancel path,
                                // situacao and supervisao on OS keep their values.
                                sql = "update OS set " +
                                        "Numarq = '' , " +
                                        "Dataprocarq = '' " +
                                      "where " +
                                        "num_os = convert(int, @num_os)" +
                                        " and ano_os = convert(int, @ano_os)";


                                comando = new SqlCommand(sql, conexao.conexaoSQL);
                                comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                                comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                                comando.ExecuteNonQuery();
                                comando.Dispose();
                                Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados atualizados", "BaixaOS()", 0, response);



                                Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os.Substring(0, 6), this.ano_os, this.vDataRef, bodyApi, response.Content, 121);
                            }
                            else
                            {
                                sql = "update tbOs_iServiceWeb set " +
                                       "   tentativas = isnull(tentativas,0) + 1 " +
                                       " where " +
                                       "   num_os = convert(int, @num_os) " +
                                       "   and ano_os = convert(int, @ano_os) " +
                                       "   and grupo = @grupo ";

                                comando = new SqlCommand(sql, conexao.conexaoSQL);
                                comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                                comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                                comando.Parameters.AddWithValue("@grupo", this.vDataRef);
                                comando.ExecuteNonQuery();
                            }
                        }
                        catch (Exception e)
                        {
                            Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados NÃO atualizados - " + e.Message + " -- " + sql, "BaixaOS()", 1, response);
                        }

                    }
                    else
                    {
                        Program.log_ProgSuporteTorvaDex.subGravaLOG("falha ao conectar na base de requerimentos", "BaixaOS()", 1, response);
                    }
                }
                else
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + response.Content.ToString(), "BaixaOS()", 1, response);

                    Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os.Substring(0, 6), this.ano_os, this.vDataRef, bodyApi, response.Content, 120);

                    // Shown even during the batch run. MessageBox.Show blocks, so each failing
                    // baixa order waits until its box is closed.
                    System.Windows.Forms.MessageBox.Show(response.Content, "Controle de Dados", MessageBoxButtons.OK,
                                                   MessageBoxIcon.Warning);


                    // As in CancelarOS, the count rises only when the connection succeeds.
                    if (conexao.conectarRequerim(cOrgao))
                    {

                        sql = "update tbOs_iServiceWeb set " +
                            "   tentativas = isnull(tentativas,0) + 1 " +
                            " where " +
                            "   num_os = convert(int, @num_os) " +
                            "   and ano_os = convert(int, @ano_os) " +
                            "   and grupo = @grupo ";

                        comando = new SqlCommand(sql, conexao.conexaoSQL);
                        comando.Parameters.AddWithValue("@num_os", this.num_os.Substring(0, 6));
                        comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                        comando.Parameters.AddWithValue("@grupo", this.vDataRef);
                        comando.ExecuteNonQuery();

                    }
                }
            }
            else
            {
                Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + erroExecute, "BaixaOS()", 1, response);
                Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os.Substring(0, 6), this.ano_os, this.vDataRef, bodyApi, erroExecute, 120);
                System.Windows.Forms.MessageBox.Show(erroExecute, "Controle de Dados", MessageBoxButtons.OK,
                                                  MessageBoxIcon.Warning);
            }
            Program.log_ProgSuporteTorvaDex.subGravaLOG("Finalizado BaixaOS()", "BaixaOS()", 0, response);
        }

        /// <summary>
        /// Builds the full order payload, inserts it into tbOs_iServiceWeb as a new row with
        /// situacao 0 and nuStatusWeb 10, and posts it to disponibilizardadosordemservicomgf. An
        /// accepted reply moves the row to situacao 1 and nuStatusWeb 101 and stamps Numarq and
        /// Dataprocarq on OS. A reply saying the order already exists is stamped the same way on
        /// OS. A BadRequest reply repeats the whole call. The final reply is shown or saved
        /// according to vMostrarMensage, and the method closes the form.
        /// </summary>
        public void EnviaOS()
        {
            // Incremented before anything else, so the first call counts 1 and a call whose count
            // is 20 still qualifies for one more retry.
            this.nuTentativaEnvioOS++;
            Program.log_ProgSuporteTorvaDex.subGravaLOG("Iniciando EnviaOS()", "EnviaOS()");
            token = Program.inovacaoIntegracao.postToken(BaseUrl, username, password, cOrgao, idCli);
            Program.log_ProgSuporteTorvaDex.subGravaLOG("carregando listas", "EnviaOS()");

            Model.iServiceWeb cOS = new Model.iServiceWeb();
            Model.Registro_OS cReg = new Model.Registro_OS();
            List<Model.RegistroA05_OS> vLisA05 = new List<Model.RegistroA05_OS>();
            List<Model.RegistroA06_OS> vLisA06 = new List<Model.RegistroA06_OS>();
            List<Model.RegistroA07_OS> vLisA07 = new List<Model.RegistroA07_OS>();
            List<Model.RegistroA08_OS> vLisA08 = new List<Model.RegistroA08_OS>();
            List<Model.RegistroA09_OS> vLisA09 = new List<Model.RegistroA09_OS>();
            List<Model.RegistroA10_OS> vLisA10 = new List<Model.RegistroA10_OS>();
            List<Model.RegistroA11_OS> vLisA11 = new List<Model.RegistroA11_OS>();
            List<Model.RegistroA12_OS> vLisA12 = new List<Model.RegistroA12_OS>();
            List<Model.RegistroA13_OS> vLisA13 = new List<Model.RegistroA13_OS>();
            List<Model.RegistroA15_OS> vLisA15 = new List<Model.RegistroA15_OS>();
            List<Model.RegistroA17_OS> vLisA17 = new List<Model.RegistroA17_OS>();
            List<Model.RegistroA18_OS> vLisA18 = new List<Model.RegistroA18_OS>();
            List<Model.RegistroA20_OS> vLisA20 = new List<Model.RegistroA20_OS>();
            List<Model.RegistroA25_OS> vLisA25 = new List<Model.RegistroA25_OS>();
            List<Model.RegistroA26_OS> vLisA26 = new List<Model.RegistroA26_OS>();
            List<Model.RegistroA30_OS> vLisA30 = new List<Model.RegistroA30_OS>();
            List<Model.RegistroA40_OS> vLisA40 = new List<Model.RegistroA40_OS>();
            List<Model.RegistroA45_OS> vLisA45 = new List<Model.RegistroA45_OS>();
            List<Model.RegistroA50_OS> vLisA50 = new List<Model.RegistroA50_OS>();
            List<Model.RegistroA60_OS> vLisA60 = new List<Model.RegistroA60_OS>();
            List<Model.RegistroA70_OS> vLisA70 = new List<Model.RegistroA70_OS>();
            List<Model.RegistroA80_OS> vLisA80 = new List<Model.RegistroA80_OS>();
            List<Model.RegistroA90_OS> vLisA90 = new List<Model.RegistroA90_OS>();



            // vTipoReqCorteIntegrado must parse as an integer; otherwise this line throws before
            // any row is written.
            vLisA05 = cOS.PreencheA05(cOrgao, Convert.ToInt32(vTipoReqCorteIntegrado));
            vLisA06 = cOS.PreencheA06(cOrgao);
            vLisA07 = cOS.PreencheA07(cOrgao);
            vLisA08 = cOS.PreencheA08(cOrgao);
            vLisA09 = cOS.PreencheA09(cOrgao);
            // The lists built with num_os and ano_os are specific to this order, and the others
            // depend only on cOrgao. PreencheA10 also receives vTipo_Rota_Leit, vReqCorte and
            // vReqRelig.
            vLisA10 = cOS.PreencheA10(cOrgao, num_os, ano_os, vTipo_Rota_Leit, vReqCorte, vReqRelig);
            vLisA12 = cOS.PreencheA12(cOrgao);
            vLisA13 = cOS.PreencheA13(cOrgao, num_os, ano_os);
            vLisA15 = cOS.PreencheA15(cOrgao, num_os, ano_os);
            vLisA17 = cOS.PreencheA17(cOrgao, num_os, ano_os);
            vLisA18 = cOS.PreencheA18(cOrgao, num_os, ano_os);
            vLisA20 = cOS.PreencheA20(cOrgao);
            vLisA25 = cOS.PreencheA25(cOrgao);
            vLisA26 = cOS.PreencheA26(cOrgao);
            vLisA40 = cOS.PreencheA40(cOrgao);
            vLisA45 = cOS.PreencheA45(cOrgao, num_os, ano_os);
            vLisA50 = cOS.PreencheA50(cOrgao, num_os, ano_os);
            vLisA60 = cOS.PreencheA60(cOrgao, num_os, ano_os);
            vLisA70 = cOS.PreencheA70(cOrgao);
            vLisA80 = cOS.PreencheA80(cOrgao, num_os, ano_os);
            vLisA90 = cOS.PreencheA90(cOrgao, num_os, ano_os);
            



            // nomeArquivo is the trimmed vDataRef written twice followed by .REM, so "190601"
            // gives "190601190601.REM".
            cReg.nomeArquivo = this.vDataRef.Trim() + this.vDataRef.Trim() +".REM";

            // A blank vEquipe becomes team code 0; any other value must parse as an integer.
            if(vEquipe.Trim() == "")
            {
                cReg.codigoEquipe = 0;
            }
            else
            {
                cReg.codigoEquipe = Convert.ToInt32(vEquipe);
            }


            cReg.Registro_A05 = vLisA05;
            cReg.Registro_A06 = vLisA06;
            cReg.Registro_A07 = vLisA07;
            cReg.Registro_A08 = vLisA08;
            cReg.Registro_A09 = vLisA09;
            cReg.Registro_A10 = vLisA10;
            cReg.Registro_A11 = vLisA11;
            cReg.Registro_A12 = vLisA12;
            cReg.Registro_A13 = vLisA13;
            cReg.Registro_A15 = vLisA15;
            cReg.Registro_A17 = vLisA17;
            cReg.Registro_A18 = vLisA18;
            cReg.Registro_A20 = vLisA20;
            cReg.Registro_A25 = vLisA25;
            cReg.Registro_A26 = vLisA26;
            cReg.Registro_A30 = vLisA30;
            cReg.Registro_A40 = vLisA40;
            cReg.Registro_A45 = vLisA45;
            cReg.Registro_A50 = vLisA50;
            cReg.Registro_A60 = vLisA60;
            cReg.Registro_A70 = vLisA70;
            cReg.Registro_A80 = vLisA80;
            cReg.Registro_A90 = vLisA90;

            // The JSON body is built once and reused for the control row, the request and the log
            // entries.
            string bodyApi = JsonConvert.SerializeObject(cReg);

            // Every apostrophe is removed from the serialised JSON, including those inside field
            // values. Where the source data held one, the text that is sent and stored differs
            // from it.
            bodyApi = bodyApi.Replace("'", "");

            Program.log_ProgSuporteTorvaDex.subGravaLOG("Add na tabela de  controle", "EnviaOS()");
            // A new control row is inserted on every call, including each BadRequest retry, so a
            // single send can leave several rows for the same order and grupo. If the connection
            // fails, no row is written, but the request is still sent.
            if (conexao.conectarRequerim(cOrgao))
            {

                // situacao 0, FotosBaixadas 'N' and nuStatusWeb 10 mark the row as recorded but
                // not yet accepted. GETDATE() sets dt_arquivo, the column the batch query filters
                // on.
                sql = "insert into tbOs_iServiceWeb(num_os, ano_os, json_gerado ,grupo, dt_arquivo, situacao,FotosBaixadas,nuStatusWeb) "
                    + "values(convert(int, @num_os), @ano_os, @json_gerado, @grupo , GETDATE(), 0,'N',10)";

                comando = new SqlCommand(sql, conexao.conexaoSQL);
                comando.Parameters.AddWithValue("@num_os", num_os);
                comando.Parameters.AddWithValue("@ano_os", ano_os);
                comando.Parameters.AddWithValue("@json_gerado", bodyApi.Replace("'", ""));
                comando.Parameters.AddWithValue("@grupo", vDataRef);
                comando.ExecuteNonQuery();
                comando.Dispose();
                Program.log_ProgSuporteTorvaDex.subGravaLOG("Add na tabela de  controle - Incluído na tbOs_iServiceWeb", "EnviaOS()");
            }

            Program.log_ProgSuporteTorvaDex.subGravaLOG("Chamando api: " + BaseUrl + "/api/integracao/disponibilizardadosordemservicomgf", "EnviaOS()");

            var client = new RestClient(BaseUrl + "/api/integracao/disponibilizardadosordemservicomgf");
            var request = new RestRequest(Method.POST);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddParameter("application/json", bodyApi, ParameterType.RequestBody);
            // Timeout is in milliseconds, so 600000 allows the call up to ten minutes.
            client.Timeout = 600000;


            Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + client.BaseUrl.ToString(), "EnviaOS()");
            IRestResponse response = null;
            string erroExecute = "";
            try
            {
                // The body is logged under code 1000 before the call, so the attempt is on record
                // even if no reply ever comes back.
                Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os, this.ano_os,
                this.vDataRef, bodyApi, "", 1000);

                response = client.Execute(request);

            }
            catch (Exception ee)
            {
                erroExecute = ee.Message;
                Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os, this.ano_os,
                this.vDataRef, bodyApi, ee.ToString(), 100);

                Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, Erro: " + ee.Message, "EnviaOS()", 1, response);
            }

            if (response != null)
            {
                Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, response.Content='" + response.Content.ToString() + "'", "EnviaOS()", 0, response);

                // Either the exact quoted success text or an HTTP 200 status counts as accepted. A
                // 200 with any other body, an empty one included, still takes this branch.
                if (response.Content == @"""Exportação realizada com sucesso.""" || response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (conexao.conectarRequerim(cOrgao))
                    {
                        // The loop repeats until all updates succeed, waiting 4 seconds and
                        // reconnecting between tries. After the fifth failure the error is
                        // thrown to the caller, which logs it.
                        bool tentativa = true;
                        int nuFalhas = 0;
                        while (tentativa == true)
                        {
                            try
                            {
                                // Only rows whose situacao is not 2 to 6 are moved to 1 and 101,
                                // so a row that has already reached one of those states keeps its
                                // values. num_os goes through convert(int) on both sides, so
                                // padded and unpadded forms match.
                                sql = "update tbOs_iServiceWeb set " +
                                        "   situacao = 1, " +
                                        "   nuStatusWeb = 101 " +
                                        " where " +
                                        "  convert(int, num_os) = convert(int, @num_os) " +
                                        "   and ano_os = convert(int, @ano_os) " +
                                        "   and grupo = @grupo " +
                                        "   and situacao not in ( 2, 3, 4, 5, 6 ) ";

                                comando = new SqlCommand(sql, conexao.conexaoSQL);
                                comando.Parameters.AddWithValue("@num_os", this.num_os);
                                comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                                comando.Parameters.AddWithValue("@grupo", this.vDataRef);
                                comando.ExecuteNonQuery();



                                // Numarq receives vDataRef as a bigint and Dataprocarq receives
                                // "20" followed by vDataRef; with vDataRef 190601 that gives
                                // 190601 and "20190601". OS rows in situacao 1 to 5 are left
                                // untouched.
                                sql = "update OS set " +
                                        "   Numarq = convert(bigint, @Numarq) , " +
                                        "   Dataprocarq = @Dataprocarq " +
                                      " where " +
                                        "   num_os = convert(int, @num_os) " +
                                        "   and ano_os = convert(int, @ano_os) " +
                                       "   and situacao not in ( 1, 2, 3, 4, 5 ) ";


                                comando = new SqlCommand(sql, conexao.conexaoSQL);
                                comando.Parameters.AddWithValue("@Numarq", this.vDataRef);
                                comando.Parameters.AddWithValue("@Dataprocarq", "20" + this.vDataRef);
                                comando.Parameters.AddWithValue("@num_os", this.num_os);
                                comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                                comando.ExecuteNonQuery();
                                comando.Dispose();

                                // tbEnviaOS is updated only when the constructor received a
                                // cdEnviaOS above 0, and the row is stamped with the current log
                                // session id.
                                if (cdEnviaOS > 0)
                                {
                                    sql = "update tbEnviaOS " +
                                        "    set " +
                                        "       situacao = 1, " +
                                        "       idSessao = @idSessao " +
                                        " where" +
                                        "   cdEnviaOS = @cdEnviaOS ";

                                    comando = new SqlCommand(sql, conexao.conexaoSQL);
                                    comando.Parameters.AddWithValue("@idSessao", "" + Program.log_ProgSuporteTorvaDex.get_idSessao());
                                    comando.Parameters.AddWithValue("@cdEnviaOS", cdEnviaOS);
                                    comando.ExecuteNonQuery();
                                    comando.Dispose();
                                }

                                // Reached only after every update has run. The reconnect below
                                // still runs once more before the loop test ends the loop.
                                tentativa = false;
                            }
                            catch (Exception e)
                            {
                                tentativa = true;
                                Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados NÃO atualizados - " + e.Message + " -- " + sql, "EnviaOS()", 1, response);
                                if (++nuFalhas >= 5)
                                    throw;
                                System.Threading.Thread.Sleep(4000);
                            }

                            try
                            {
                                // Reconnects after every pass, whether or not it succeeded. A
                                // failure here is logged and does not stop the loop.
                                conexao.conectarRequerim(cOrgao);
                            }
                            catch (Exception e)
                            {

                                Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados NÃO atualizados RECONEXAO - " + e.Message, "EnviaOS()", 1, response);
                            }

                        }
                        // An accepted send with an empty body is logged with flag 1, the same flag
                        // the error entries use.
                        if (response.Content.Trim() == "")
                        {
                            Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados atualizados - response.Content VAZIO", "EnviaOS()", 1, response);
                        }
                        else
                        {
                            Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados atualizados - Exportação realizada com sucesso", "EnviaOS()", 0, response);
                        }

                     

                        // Code 101 matches the nuStatusWeb set above, and the request body is left
                        // out of this entry.
                        Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os, this.ano_os,
                        this.vDataRef, "", response.Content, 101);
                    }
                    else
                    {
                        Program.log_ProgSuporteTorvaDex.subGravaLOG("falha ao conectar na base de requerimentos", "EnviaOS()", 1, response);
                    }
                }
                else if (response.Content != @"""Exportação realizada com sucesso.""")
                {
                    // nDV stays empty when the order is not found in OS, and the expected
                    // duplicate text is then built without a check digit.
                    string nDV = "";
                    if (conexao.conectarRequerim(cOrgao))
                    {

                        // Reads the check digit needed to rebuild the composite id that the API
                        // uses in its duplicate message.
                        sql = "select num_os,ano_os,Dv_OS,data_ref_requerimento from os "
                                + "where convert(int, num_os) = convert(int, @num_os) and ano_os = convert(int, @ano_os)";

                        comando = new SqlCommand(sql, conexao.conexaoSQL);
                        comando.Parameters.AddWithValue("@num_os", this.num_os);
                        comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                        reader = comando.ExecuteReader();

                        if (reader.HasRows == true)
                        {
                            if (reader.Read())
                            {
                                nDV = reader["DV_OS"].ToString();
                            }
                        }

                        reader.Dispose();
                        reader.Close();

                        // Pads num_os in place to six digits: "123" becomes "000000123" and then
                        // its last six characters, "000123". Padding again gives the same result,
                        // so a retry keeps "000123". The padded value is what every later step,
                        // the retry and salvaLogTxt receive.
                        this.num_os = "000000" + this.num_os;
                        this.num_os = this.num_os.Substring(this.num_os.Length - 6, 6);

                        // The duplicate reply names the composite id, made of the padded number,
                        // the year and the check digit, for example "000123" + "2019" + "4". A
                        // match means the API already holds the order, and it is then recorded
                        // locally as sent.
                        if (response.Content == @""""+"Problemas ao importar os dados do arquivo. Descrição: As ordens de serviços "
                            + this.num_os + ano_os + nDV + " existem na base de dados e não podem ser exportadas novamente." + @"""")
                        {
                            bool tentativa = true;
                            int nuFalhas = 0;
                            while (tentativa == true)
                            {
                                try
                                {
                                    // The same OS stamp as on the accepted path, with the same
                                    // guard excluding situacao 1 to 5.
                                    sql = "update OS set " +
                                        "Numarq = convert(bigint, @Numarq), " +
                                        "Dataprocarq = @Dataprocarq " +
                                      " where " +
                                        "convert(int, num_os) = convert(int, @num_os)" +
                                        " and ano_os = convert(int, @ano_os)" +
                                         "   and situacao not in ( 1, 2, 3, 4, 5 ) ";




                                    comando = new SqlCommand(sql, conexao.conexaoSQL);
                                    comando.Parameters.AddWithValue("@Numarq", this.vDataRef);
                                    comando.Parameters.AddWithValue("@Dataprocarq", "20" + this.vDataRef);
                                    comando.Parameters.AddWithValue("@num_os", this.num_os);
                                    comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                                    comando.ExecuteNonQuery();
                                    comando.Dispose();


                                    // Only situacao is set and nuStatusWeb is left unchanged.
                                    // grupo is not part of the filter, so every row for this order
                                    // and year outside situacao 2 to 6 is updated.
                                    sql = "update tbOs_iServiceWeb set " +
                                               "   situacao = 1 " +
                                               " where " +
                                               "   convert(int, num_os) = convert(int, @num_os) " +
                                               "   and ano_os = convert(int, @ano_os) " +
                                                  "   and situacao not in ( 2, 3, 4, 5, 6 ) ";

                                    comando = new SqlCommand(sql, conexao.conexaoSQL);
                                    comando.Parameters.AddWithValue("@num_os", this.num_os);
                                    comando.Parameters.AddWithValue("@ano_os", this.ano_os);
                                    comando.ExecuteNonQuery();
                                    comando.Dispose();
                                    if (cdEnviaOS > 0)
                                    {
                                        sql = "update tbEnviaOS " +
                                        "    set " +
                                        "       situacao = 1, " +
                                        "       idSessao = @idSessao " +
                                        " where" +
                                        "   cdEnviaOS = @cdEnviaOS ";

                                        comando = new SqlCommand(sql, conexao.conexaoSQL);
                                        comando.Parameters.AddWithValue("@idSessao", "" + Program.log_ProgSuporteTorvaDex.get_idSessao());
                                        comando.Parameters.AddWithValue("@cdEnviaOS", cdEnviaOS);
                                        comando.ExecuteNonQuery();
                                        comando.Dispose();
                                    }

                                    tentativa = false;
                                }
                                catch (Exception e)
                                {
                                    tentativa = true;
                                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados NÃO atualizados - " + e.Message + " -- " + sql, "EnviaOS()", 1, response);
                                    if (++nuFalhas >= 5)
                                        throw;
                                    System.Threading.Thread.Sleep(4000);
                                }

                                try
                                {
                                    conexao.conectarRequerim(cOrgao);
                                }
                                catch (Exception e)
                                {

                                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados NÃO atualizados RECONEXAO - " + e.Message, "EnviaOS()", 1, response);
                                }
                            }

                            Program.log_ProgSuporteTorvaDex.subGravaLOG("Dados atualizados - OS Existe", "EnviaOS()", 0, response);

                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest &&
                            this.nuTentativaEnvioOS <= 20)
                        {
                            // For a BadRequest with an attempt count of 20 or less, the whole send
                            // is repeated: a new token, new lists and a new control row.
                            Program.log_ProgSuporteTorvaDex.subGravaLOG("Tentativa " + this.nuTentativaEnvioOS.ToString() + ", response.Content='" + response.Content.ToString() + "'", "EnviaOS()", 1, response);
                            this.EnviaOS();
                            // The retry shows its own reply and closes the form.
                            return;
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest &&
                            this.nuTentativaEnvioOS > 20)
                        {
                            // Once the cap is reached, only a log entry is written here; the reply
                            // is still shown or saved by the code at the end.
                            Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro de Envio após " + this.nuTentativaEnvioOS.ToString() + " tentativas, response.Content='" + response.Content.ToString() + "'", "EnviaOS()", 1, response);
                        }
                        else
                        {
                            Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + response.Content.ToString(), "EnviaOS()", 1, response);

                            // Other replies are recorded with the request body under code 101.
                            Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os, this.ano_os,
                            this.vDataRef, bodyApi, response.Content, 101);
                        }

                    

                        // comando is disposed again here. On the error paths it is the last
                        // command created or the reader's command.
                        comando.Dispose();
                    }
                    else
                    {
                        Program.log_ProgSuporteTorvaDex.subGravaLOG("falha ao conectar na base de requerimentos", "EnviaOS()", 1, response);
                    }
                }
                else
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, " + response.Content.ToString(), "EnviaOS()", 1, response);

                    Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os, this.ano_os,
                    this.vDataRef, bodyApi, response.Content, 100);
                }


            }
            else
            {
                Program.log_ProgSuporteTorvaDex.subGravaLOG("client.Execute, status_code <> 200, " + erroExecute, "EnviaOS()", 1, response);

                Program.log_ProgSuporteTorvaDex.subGrava_Os_LOG_iServiceWeb(this.num_os, this.ano_os,
                    this.vDataRef, bodyApi, erroExecute, 100);
                // The message below then shows the error in place of a reply.
                response = new RestResponse { Content = erroExecute };
            }

            // With vMostrarMensage empty or "0", every reply is shown with its JSON quotes
            // removed. Otherwise, any reply that is not the exact success text is written to a
            // file by salvaLogTxt, even one that came with HTTP 200, and the success text produces
            // no output.
            if (vMostrarMensage == "" || vMostrarMensage == "0")
            {
                System.Windows.Forms.MessageBox.Show(response.Content.ToString().Replace("\"", ""), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (response.Content != @"""Exportação realizada com sucesso.""")
                    salvaLogTxt(response.Content.ToString().Replace("\"", ""), num_os, ano_os);
            }

            

            Program.log_ProgSuporteTorvaDex.subGravaLOG("Finalizado EnviaOS()", "EnviaOS()", 0, response);

            // The form closes as soon as the reply has been handled. During a BadRequest retry,
            // the inner call closes the form and the outer call returns right after it.
            this.Close();
        }

        /// <summary>
        /// When this handler runs, it turns timer1 off, so the timer stops after that tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
        }

        /// <summary>
        /// Writes one reply per file under Logs next to the executable. File.CreateText throws if
        /// the Logs folder does not exist. The name uses a 24-hour clock (HH) to the second, so only
        /// two writes in the same second overwrite each other.
        /// </summary>
        public void salvaLogTxt(String retorno , String num_os , String ano_os)
        {
            StreamWriter sw;
            String vPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // The current time is appended after EnviaOS in yyyyMMdd_HHmmss format (eight digits,
            // an underscore, six digits). BaseDirectory ties the folder to the executable's
            // location rather than to the working directory.
            vPath = vPath + @"\Logs\EnviaOS" + string.Format("{0:yyyyMMdd_HHmmss}", DateTime.Now) + ".txt";

            sw = File.CreateText(vPath);
            // Writes one line per file: the order number as passed (already padded once EnviaOS
            // reached its error branch), the year and the reply text.
            sw.WriteLine("Num_OS: " + num_os + " | Ano_OS:" + ano_os + "| Mensagem retorno inovação: " + retorno);
            sw.Close();
        }

        /// <summary>
        /// components is disposed only when disposing is true, but the connection helper is
        /// disposed on every call, after the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            conexao.Dispose();
        }

        /// <summary>
        /// Sets up one 410 by 350 picture box showing the carregando resource image, plus a timer
        /// with a 1 ms interval. The timer is created in components, so Dispose releases it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmEnvioDeOS_iService));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::progSuporteTorvaDex.Properties.Resources.carregando;
            this.pictureBox1.Location = new System.Drawing.Point(0, 1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(410, 350);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1;
            // 
            // FrmEnvioDeOS_iService
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(411, 353);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmEnvioDeOS_iService";
            this.Text = "FrmEnvioDeOS_iService";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Body for the cancel and baixa requests; the JsonProperty names fix the keys. With ano_os
        /// 2019, num_os 00012320194 and vDataRef 190601 it serialises to
        /// {"anoReferencia":2019,"mesReferencia":6,"grupoServico":"190601","numeroOrdemServico":"00012320194"}.
        /// </summary>
        public class StructAPI
        {
            [JsonProperty("anoReferencia")]
            public int anoReferencia { get; set; }

            [JsonProperty("mesReferencia")]
            public int mesReferencia { get; set; }

            [JsonProperty("grupoServico")]
            public string grupoServico { get; set; }

            [JsonProperty("numeroOrdemServico")]
            public String numeroOrdemServico { get; set; }
        }

        /// <summary>
        /// Holds one pending row from the batch query: Num_os is the composite id, ano_OS the year,
        /// and tipo the nuStatusWeb text that picks CancelarOS or BaixarOS. It is a struct, so each
        /// row added to vDados is stored as its own copy.
        /// </summary>
        struct dados_baixaCancela
        {
            public String Num_os;
            public String ano_OS;
            public string tipo;
        }


    }
}
