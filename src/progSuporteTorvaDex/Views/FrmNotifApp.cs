/*
 * The form does one pass of work on a single timer tick fifteen seconds after it opens, and
 * consultaStatus chooses the job. With a blank value it reads pending MENSAGEMLOG rows, builds
 * notifications from their mensagemconteudo text, posts them to linkPost and marks the posted
 * rows. With any other value it downloads message statuses for idTorvaDex and replaces the
 * contents of tbConsultaStatusAPP with them. A tipoAPP of "IAGUAS" sends one dataIAguas per
 * request and needs HTTP 200, while other values send one batch of data objects with a CidadeID
 * and need 202. Each database step opens and closes its own ConexaoBD from cOrgao, and in most
 * paths the form closes itself when the work ends or an error is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using Newtonsoft.Json;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Properties;
using progSuporteTorvaDex.Repository;

namespace progSuporteTorvaDex.Views
{
    public class FrmNotifApp : Form
    {
        private IContainer components = null;
        private TextBox tx_visor;
        private PictureBox pictureBox1;
        private Timer timer1;
        public string idTorvaDex = "";
        /// <summary>
        /// Filled by GetIDClienteApp, or copied from idTorvaDex for IAGUAS. It goes into the batch
        /// JSON without quotes, so it must be valid JSON on its own, such as 57.
        /// </summary>
        public string idCliApp = "";
        /// <summary>
        /// Base address for the client id lookup; "?codclientelink=" plus idTorvaDex is appended to
        /// it.
        /// </summary>
        public string linkBusca = "";
        public string linkPost = "";
        public Orgao cOrgao;
        /// <summary>
        /// A blank value selects sending notifications; any other text selects downloading
        /// statuses.
        /// </summary>
        public string consultaStatus;
        public string tipoAPP;


        /// <summary>
        /// Only the timer is started here; the work waits for its first tick, 15000 ms later as set
        /// in InitializeComponent.
        /// </summary>
        public FrmNotifApp(Orgao _cOrgao, string _idTorvaDex, string _linkBusca, string _linkPost, string _consultaStatus, string tipoApp)
        {
            InitializeComponent();
            cOrgao = _cOrgao;
            idTorvaDex = _idTorvaDex;
            linkBusca = _linkBusca;
            linkPost = _linkPost;
            consultaStatus = _consultaStatus;
            tipoAPP = tipoApp;
            tx_visor.Text = DateTime.Now + " - Iniciando Processo. \r\n";
            timer1.Enabled = true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            string idLista = "";
            // Stopping the timer first makes the work run only once, even while the message boxes
            // below are open and still processing messages.
            timer1.Enabled = false;
            
            if (consultaStatus.Trim() == "")
            {
                if (tipoAPP == "IAGUAS")
                {
                    // IAGUAS skips the lookup and uses idTorvaDex as the client id, so the checks
                    // below stop it only when idTorvaDex itself is "-1" or "0".
                    idCliApp = idTorvaDex;
                }
                else
                {
                    idCliApp = GetIDClienteApp(idTorvaDex);
                }

                // GetIDClienteApp returns "-1" for a failed call, and "0" is treated as the
                // service not finding the user.
                if (idCliApp == "-1" || idCliApp == "0")
                {
                    if (idCliApp == "0")
                    {
                        MessageBox.Show("Usuario não encontrado! Tente novamente ou Entre em contato com o suporte.");
                        // Close does not leave this method, so each error path also needs the
                        // return after it.
                        Close();
                        return;
                    }
                    else
                    {
                        MessageBox.Show(
                            "Erro ao buscar ID do Cliente no APP! Tente novamente ou Entre em contato com o suporte.");
                        Close();
                        return;
                    }
                }

                SqlCommand sqlCommand;
                SqlDataReader dataReader;
                string query;
                var conexaoBD = new ConexaoBD();
                data data = null;
                dataIAguas notificacaoIAguas = null;
                var lista = new ArrayList();
                // If the connection fails, lista stays empty: the batch branch still posts an
                // empty data array, and the IAGUAS loop posts nothing.
                if (conexaoBD.conectar(cOrgao))
                {
                    // Only rows with TipoMensagem 3 and Situacao 4 are read. AlteraSituacao later
                    // sets Situacao to 1 on posted rows, which keeps them out of the next run.
                    query = "select * from MENSAGEMLOG where TipoMensagem = 3 and Situacao = 4;";
                    sqlCommand = new SqlCommand(query, conexaoBD.conexaoSQL);
                    dataReader = sqlCommand.ExecuteReader();
                    
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // Both objects are created for each row, but only the one that matches
                            // tipoAPP is added.
                            data = new data();
                            notificacaoIAguas = new dataIAguas();
                            // The result is "ConteudoMsg*Assunto", so [0] is the body and [1] is
                            // the subject. If the content row is missing the string is empty and
                            // Split returns one element; that row is skipped and stays pending. A
                            // '*' inside the body shifts the parts.
                            var texto = BuscaMensegem(dataReader["MensagemConteudoId"].ToString()).Split('*');
                            if (texto.Length < 2)
                                continue;

                            if (tipoAPP == "IAGUAS")
                            {
                                // A DBNull or non-numeric MensagemConteudoId throws here, outside
                                // any try in this method.
                                notificacaoIAguas.id = Convert.ToInt32(dataReader["MensagemConteudoId"]);
                                if (texto[1].Length > 0)
                                {
                                    notificacaoIAguas.titulo = texto[1];
                                }
                                else
                                {
                                    notificacaoIAguas.titulo = "Notificação App";
                                }

                                notificacaoIAguas.corpo = texto[0];
                                notificacaoIAguas.tipo = 1;
                                // Each notification goes to a single user, the row's cod_ligacao.
                                notificacaoIAguas.codigoUsuarios = new[] { dataReader["cod_ligacao"].ToString() };
                                lista.Add(notificacaoIAguas);
                            }
                            else
                            {
                                data.Ligacao = dataReader["cod_ligacao"].ToString();
                                data.Mensagem = texto[0];
                                lista.Add(data);
                            }

                            // Ids collect with a trailing comma; for example, rows 12 and 15 give
                            // "12,15,".
                            idLista += dataReader["ControleLogId"] + ",";
                        }
                    }
                    else
                    {
                        // Close does not end the method; the code below still runs, so the batch
                        // branch posts an empty list.
                        Close();
                    }

                    dataReader.Dispose();
                    dataReader.Close();
                    sqlCommand.Dispose();
                    conexaoBD.desconectar();
                }

                if (tipoAPP != "IAGUAS")
                {
                    try
                    {
                        using (var clientApi = new HttpClient())
                        {
                            clientApi.DefaultRequestHeaders.Accept.Add(
                                new MediaTypeWithQualityHeaderValue("application/json"));

                            var json = JsonConvert.SerializeObject(lista);
                            // Built by hand around the serialized list, for example
                            // {"data":[{"Mensagem":"Aviso","Ligacao":"100"}],"CidadeID":57}.
                            var corpo = "{\"data\":" + json + ",\"CidadeID\":" + idCliApp + "}";

                            var conteudo = new StringContent(corpo, System.Text.Encoding.UTF8, "application/json");
                            // .Result blocks the UI thread until the post finishes.
                            var response = clientApi.PostAsync(linkPost, conteudo).Result;
                            // Only 202 Accepted counts as success here, and it marks every row of
                            // the batch at once.
                            if (response.StatusCode == HttpStatusCode.Accepted)
                            {
                                if (idLista.Length > 0)
                                {
                                    // Drops the trailing comma, so "12,15," becomes "12,15" for
                                    // the IN list.
                                    idLista = idLista.Substring(0, idLista.Length - 1);
                                    var altera = AlteraSituacao(idLista);
                                }

                                Close();
                                tx_visor.Text = DateTime.Now + " - Fim do Processo. \r\n";
                            }
                            else
                            {
                                MessageBox.Show(
                                    "Erro ao enviar mensagem para API do Aplicativo! Entre em contato com o suporte.");
                                Close();
                                return;
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // The whole exception, stack trace included, is shown.
                        MessageBox.Show("Falha ao enviar mensagem." + err);
                        Close();
                    }
                }
                else
                {
                    try
                    {
                        using (var clientApi = new HttpClient())
                        {
                            clientApi.DefaultRequestHeaders.Accept.Add(
                                new MediaTypeWithQualityHeaderValue("application/json"));
                            int count = 0;
                            // idLista holds the ids in the order of lista.
                            string[] ids = idLista.Split(',');
                            // With "12,15," the split gives "12", "15" and an empty last part, so
                            // ids[0] and ids[1] pair with lista[0] and lista[1].
                            while (count < lista.Count)
                            {
                                var json = JsonConvert.SerializeObject(lista[count]);

                                var conteudo = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                                var response = clientApi.PostAsync(linkPost, conteudo).Result;
                                // This branch needs 200 OK; the 202 that counts as success in the
                                // batch branch is treated as a failure here.
                                if (response.StatusCode == HttpStatusCode.OK)
                                {
                                    // Each successful post marks only its own row.
                                    var altera = AlteraSituacao(ids[count]);

                                    // Close is called after each success, but the loop still sends
                                    // the remaining notifications.
                                    Close();
                                    tx_visor.Text = DateTime.Now + " - Fim do Processo. \r\n";
                                }
                                else
                                {
                                    // A failed post leaves its row at Situacao 4, so the next run
                                    // reads it again.
                                    MessageBox.Show(
                                        "Falha ao enviar mensagem para API do Aplicativo! Entre em contato com o suporte. \r\n\r\n Mensagem: " +
                                        response, "Controle de Dados!");
                                    Close();
                                }

                                count++;
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        MessageBox.Show("Falha ao enviar mensagem." + err);
                        Close();
                    }
                }
            }
            else
            {
                SqlCommand sqlcmd;
                var linha = "";
                var conexaoBD = new ConexaoBD();
                // Called before connecting. On an HTTP failure it returns an empty list, and the
                // steps below then clear the table and insert nothing.
                var status = GetStatusMsgAPP(idTorvaDex);

                if (conexaoBD.conectar(cOrgao))
                {
                    tx_visor.Text = DateTime.Now + " - Inserindo registros tbConsultaStatusAPP \r\n";
                    // Every row is removed first, so the table holds only this download.
                    sqlcmd = new SqlCommand("DELETE FROM tbConsultaStatusAPP", conexaoBD.conexaoSQL);
                    sqlcmd.ExecuteNonQuery();


                    foreach (var valor in status)
                    {
                        linha = "";

                        linha = " INSERT INTO tbConsultaStatusAPP (Cod_ligacao,Mensagem,DataHoraEnvio,DataHoraRecebimento,DataHoraLeitura, Status )";

                        linha += "VALUES( ";

                        linha = linha + Environment.NewLine + "@Cod_ligacao, ";
                        linha = linha + Environment.NewLine + "@Mensagem, ";
                        linha = linha + Environment.NewLine + "@DataHoraEnvio, ";
                        linha = linha + Environment.NewLine + "@DataHoraRecebimento, ";
                        linha = linha + Environment.NewLine + "@DataHoraLeitura, ";
                        linha = linha + Environment.NewLine + "@Status)";

                        sqlcmd = new SqlCommand(linha, conexaoBD.conexaoSQL);
                        // Null values from the JSON are stored as empty strings.
                        sqlcmd.Parameters.AddWithValue("@Cod_ligacao", (object)valor.Cod_ligacao ?? "");
                        sqlcmd.Parameters.AddWithValue("@Mensagem", (object)valor.Mensagem ?? "");
                        sqlcmd.Parameters.AddWithValue("@DataHoraEnvio", (object)valor.DataHoraEnvio ?? "");
                        sqlcmd.Parameters.AddWithValue("@DataHoraRecebimento", (object)valor.DataHoraRecebimento ?? "");
                        sqlcmd.Parameters.AddWithValue("@DataHoraLeitura", (object)valor.DataHoraLeitura ?? "");
                        sqlcmd.Parameters.AddWithValue("@Status", (object)valor.Status ?? "");
                        sqlcmd.ExecuteNonQuery();
                    }

                    sqlcmd.Dispose();
                    conexaoBD.desconectar();
                    tx_visor.Text = DateTime.Now + " - Fim do Processo. \r\n";
                    // If conectar fails, this branch neither writes anything nor closes the form.
                    Close();
                }
            }
        }

        /// <summary>
        /// Sets situacao to 1 on the MENSAGEMLOG rows whose ControleLogId is in codigos, a
        /// comma-separated list such as "12,15" placed straight into the SQL. Returns true when at
        /// least one row changed, and false when none did or the connection failed.
        /// </summary>
        private bool AlteraSituacao(string codigos)
        {
            var sucesso = false;
            SqlCommand sqlCommand;
            string query;
            var conexaoBD = new ConexaoBD();
            if (conexaoBD.conectar(cOrgao))
            {
                query = "update MENSAGEMLOG set situacao= 1 where ControleLogId in (" + codigos + ")";
                sqlCommand = new SqlCommand(query, conexaoBD.conexaoSQL);
                var status = sqlCommand.ExecuteNonQuery();

                if (status > 0)
                {
                    sucesso = true;
                }
                sqlCommand.Dispose();
                conexaoBD.desconectar();
            }

            return sucesso;
        }

        /// <summary>
        /// Returns "ConteudoMsg*Assunto" for the first matching mensagemconteudo row, or an empty
        /// string when the connection fails or no row matches; the no-row case also closes the
        /// form.
        /// </summary>
        private string BuscaMensegem(string idmensagem)
        {
            var resposta = "";
            SqlCommand sqlCommand;
            SqlDataReader dataReader;
            string query;
            var conexaoBD = new ConexaoBD();

            if (conexaoBD.conectar(cOrgao))
            {
                query = "select * from mensagemconteudo where MensagemConteudoId = @MensagemConteudoId";
                sqlCommand = new SqlCommand(query, conexaoBD.conexaoSQL);
                sqlCommand.Parameters.AddWithValue("@MensagemConteudoId", (object)idmensagem ?? "");
                dataReader = sqlCommand.ExecuteReader();
                if (dataReader.HasRows)
                {
                    if (dataReader.Read())
                    {
                        resposta = dataReader["ConteudoMsg"] + "*" + dataReader["Assunto"];
                    }
                }
                else
                {
                    Close();
                }

                dataReader.Dispose();
                dataReader.Close();
                sqlCommand.Dispose();
                conexaoBD.desconectar();
            }

            return resposta;
        }

        /// <summary>
        /// Shape of the lookup response, {"id":"..."}; only id is read.
        /// </summary>
        public class jsonID
        {
            public string id { get; set; }
        }

        /// <summary>
        /// One entry of the status download; its six strings are copied unchanged into the matching
        /// tbConsultaStatusAPP columns.
        /// </summary>
        public class jsonConsultaStatus
        {
            public string Cod_ligacao { get; set; }
            public string Mensagem { get; set; }
            public string DataHoraEnvio { get; set; }
            public string DataHoraRecebimento { get; set; }
            public string DataHoraLeitura { get; set; }
            public string Status { get; set; }
        }

        /// <summary>
        /// One item of the batch post; it serializes as {"Mensagem":...,"Ligacao":...}.
        /// </summary>
        public class data
        {
            public string Mensagem { get; set; }
            public string Ligacao { get; set; }
        }

        /// <summary>
        /// Body of one IAGUAS post, sent on its own rather than inside a list.
        /// </summary>
        public class dataIAguas
        {
            public int id { get; set; }
            public string titulo { get; set; }
            public string corpo { get; set; }
            public int tipo { get; set; }
            public string[] codigoUsuarios { get; set; }
        }

        /// <summary>
        /// Returns the app's client id from the lookup endpoint, or "-1" when the status is not
        /// 200 or the call fails. A JSON body without "id" gives null.
        /// </summary>
        private string GetIDClienteApp(string idTorvaDex)
        {
            var idCliente = "-1";
            try
            {
                using (var cliente = new HttpClient())
                {
                    // idTorvaDex is appended without URL encoding.
                    var response = cliente.GetAsync(linkBusca + "?codclientelink=" + idTorvaDex).Result;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var responseString = response.Content.ReadAsStringAsync().Result;
                        var parser = JsonConvert.DeserializeObject<jsonID>(responseString);
                        idCliente = parser.id;
                    }
                    else
                    {
                        MessageBox.Show("Api de buscar ID do Cliente no APP sem resposta! Tente novamente ou Entre em contato com o suporte.");
                        // The form closes here, and the caller then shows its own "-1" error and
                        // closes the form again.
                        Close();
                    }
                }
            }
            catch
            {
                // A call that fails, such as one that does not reach the service, gives "-1", as a
                // failed status does.
            }

            return idCliente;
        }

        /// <summary>
        /// Fetches the status list. When the response is a single entry with a null Cod_ligacao,
        /// the server found nothing, the whole application exits and the list comes back empty.
        /// On HTTP failure or an exception it returns an empty list.
        /// </summary>
        private List<jsonConsultaStatus> GetStatusMsgAPP(string idTorvaDex)
        {
            var retorno = new List<jsonConsultaStatus>();
            try
            {
                using (var cliente = new HttpClient())
                {
                    // The address comes from the NotifAppStatusUrl setting, the service's own one by default.
                    var response = cliente.GetAsync(
                        (System.Configuration.ConfigurationManager.AppSettings["NotifAppStatusUrl"] ?? "http://autoatendimento.example/suporteTorvaDex/Rest/listMsmApp.php") + "?codclientelink=" +
                        idTorvaDex).Result;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var responseString = response.Content.ReadAsStringAsync().Result;
                        // A body of "null" gives a null list; the Count check then throws into the
                        // catch, which returns an empty list.
                        retorno =
                            JsonConvert.DeserializeObject<List<jsonConsultaStatus>>(responseString);
                        if (retorno.Count == 1)
                            if (retorno[0].Cod_ligacao == null)
                            {
                                MessageBox.Show("Nenhum registro encontrado!", "Controle de Dados");
                                Application.Exit();
                                retorno.Clear();
                            }

                        return retorno;
                    }
                    else
                    {
                        MessageBox.Show(
                            "Api de buscar status da mensagem no APP sem resposta! Tente novamente ou Entre em contato com o suporte.");
                        retorno = new List<jsonConsultaStatus>();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                retorno = new List<jsonConsultaStatus>();
            }

            return retorno;
        }

        protected override void Dispose(bool disposing)
        {
            // components owns timer1, so disposing it also frees the timer.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout of the form: a read-only multiline tx_visor placed over the pictureBox1 image,
        /// and timer1 ticking every 15000 ms into timer1_Tick.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tx_visor = new TextBox();
            pictureBox1 = new PictureBox();
            timer1 = new Timer(components);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // tx_visor
            // 
            tx_visor.BorderStyle = BorderStyle.None;
            tx_visor.ForeColor = Color.MidnightBlue;
            tx_visor.Location = new Point(24, 260);
            tx_visor.Multiline = true;
            tx_visor.Name = "tx_visor";
            tx_visor.ReadOnly = true;
            tx_visor.Size = new Size(386, 93);
            tx_visor.TabIndex = 3;
            // 
            // pictureBox1
            // 
            pictureBox1.Image = Resources.carregando;
            pictureBox1.Location = new Point(12, 12);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(410, 350);
            pictureBox1.TabIndex = 2;
            pictureBox1.TabStop = false;
            // 
            // timer1
            // 
            timer1.Interval = 15000;
            timer1.Tick += timer1_Tick;
            // 
            // FrmNotifApp
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(427, 369);
            Controls.Add(tx_visor);
            Controls.Add(pictureBox1);
            Name = "FrmNotifApp";
            Text = "FrmNotifApp";
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
    }
}
