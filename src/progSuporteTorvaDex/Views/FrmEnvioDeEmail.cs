/*
 * Sends the e-mails queued in the database for today, one at a time, and records the outcome of
 * each in the log text boxes, the progress bar and the mensagemLog table. The form's timer fires
 * once; its handler runs BuscaSMTP to fill the server fields, then Prepara_Envio to load the
 * header data into cAutarquia, then counts and reads today's pending rows. Each row goes through
 * EnviarEmail and is then marked by AtualizaEstatus or AtualizaEstatusError, which read the
 * current row from the Id field. cont_Error decides whether the closing message reports success or
 * warnings, and the form closes after the run.
 */
using System;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows.Forms;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;

namespace progSuporteTorvaDex.Views
{
    public partial class FrmEnvioDeEmail : Form
    {
        public string teste;
        public int Cont1 = 0;
        /// <summary>
        /// Connection target passed to every ConexaoBD.conectar call in this form.
        /// </summary>
        public Orgao cOrgao;
        private Orgao cOrgao1 = new Orgao();
        private Autarquia cAutarquia = new Autarquia();
        /// <summary>
        /// Filled row by row in BuscaSMTP and then copied into Email, Senha, smtp, ssl and porta.
        /// </summary>
        private Smtp_email cSmtp = new Smtp_email();
        /// <summary>
        /// Set by the constructor and handed to Prepara_Envio.
        /// </summary>
        public string Tabela_email;

        /// <summary>
        /// Number of pending rows found for today; it becomes progressBar1.Maximum so that each
        /// status update is one step.
        /// </summary>
        public int cont = 0;
        /// <summary>
        /// Email through ssl (apart from the row fields) are set by BuscaSMTP and passed unchanged
        /// to EnviarEmail for every row; they stay null if BuscaSMTP cannot connect.
        /// </summary>
        public string Email;
        public string Senha;
        public string destinatario;
        public string assunto;
        public string mensagem;
        public string Priority;
        public string smtp;
        public string porta;
        /// <summary>
        /// ControleLogId of the row being sent. AtualizaEstatus and AtualizaEstatusError read this
        /// field instead of taking a parameter, so it must be assigned before either is called.
        /// </summary>
        public string Id;
        public bool ssl;

        /// <summary>
        /// Counts failed rows, but is also raised when nothing is pending, so a run with no mail
        /// ends with the warning message.
        /// </summary>
        public int cont_Error = 0;

        /// <summary>
        /// Only stores the arguments; all the work starts on the first timer tick.
        /// </summary>
        public FrmEnvioDeEmail(string _Tabela_Email, Orgao _cOrgao)
        {
            InitializeComponent();
            cOrgao = _cOrgao;
            Tabela_email = _Tabela_Email;
            cont_Error = 0;
        }

        private async void timer2_Tick_1(object sender, EventArgs e)
        {
            // The timer has a 1 ms interval and the handler awaits inside its loop, so without
            // this line further ticks would enter the handler again and start a second run over
            // the same rows.
            timer2.Enabled = false;

            try
            {
                // Must run before the loop, since the SMTP settings EnviarEmail receives come from
                // the fields this call sets.
                BuscaSMTP(cOrgao);
                progressBar1.Value = 0;

                txt_log.Clear();
                txt_log.Text = txt_log.Text + DateTime.Now.ToString() + " - Preparando o envio de email. \r\n";

                //### Prepara data para envio de email
                Prepara_Envio(Tabela_email, cOrgao);

                // By now Prepara_Envio has filled cAutarquia, which EnviarEmail uses for the
                // header block of every message.
                txt_log.Text = txt_log.Text + DateTime.Now.ToString() + " - Iniciando o processo envio de email. \r\n";

                // Connection used only for the count and the read loop; the status updates inside
                // the loop open their own connections, so this reader can stay open while they
                // run.
                ConexaoBD conexao = new ConexaoBD();

                if (conexao.conectar(cOrgao))
                {
                    //### Buscar a quantidade de e-mails a serem enviados
                    // fiz a alteração pois estava dando problema, uma vez que a base perde a referência da data.
                    cont = 0;
                    // Selects only rows with situacao '1', a send date equal to today and a
                    // non-empty Email. The day and month are two-digit strings such as '05', which
                    // SQL Server converts to the number 5 before comparing with the integer
                    // DATEPART result.
                    string sql = "Select count(*) as qtd from mensagemLog"
                               + " as ml inner join mensagemConteudo as mc on"
                               + " ml.MensagemConteudoId = mc.MensagemConteudoId "
                               + "where situacao = '1' and DATEPART( day , DataHoraEnvio ) = "
                               + "'" + DateTime.Today.ToString("dd") + "'  and DATEPART( month , DataHoraEnvio ) = '" + DateTime.Today.ToString("MM") + "' " +
                               "and DATEPART( year , DataHoraEnvio ) = '" + DateTime.Today.ToString("yyyy") + "' and Email <> ''";

                    SqlCommand comando = new SqlCommand(sql, conexao.conexaoSQL);
                    var reader = comando.ExecuteReader();

                    if (reader.HasRows)
                    {
                        if (reader.Read())
                        {
                            // qtd comes back as a single row; the value is parsed through its text
                            // form and becomes the progress bar maximum.
                            cont = int.Parse(reader["qtd"].ToString());
                            setQteProgress(cont);
                        }                            
                    }
                    reader.Dispose(); reader.Close(); comando.Dispose();

                    // With zero rows nothing is sent and the else branch counts the run as an
                    // error.
                    if (cont > 0)
                    {
                        //### Buscar os e-mails a serem enviados
                        sql = "Select * from mensagemLog as ml inner join mensagemConteudo as mc on ml.MensagemConteudoId = mc.MensagemConteudoId where situacao = '1' and "
                               + "DATEPART( day , DataHoraEnvio ) = '" + DateTime.Today.ToString("dd") + "'  and DATEPART( month , DataHoraEnvio ) = '" + DateTime.Today.ToString("MM") + "' "
                               + "and DATEPART( year , DataHoraEnvio ) = '" + DateTime.Today.ToString("yyyy") + "' and Email <> ''";

                        // Same filter as the count query, so the rows read here match the progress
                        // maximum as long as the table does not change between the two queries.
                        comando = new SqlCommand(sql, conexao.conexaoSQL);
                        reader = comando.ExecuteReader();

                        if (reader.HasRows)
                        {
                            Cont1 = 0;
                            // The reader stays open across each awaited send, so rows are handled
                            // strictly one after another.
                            while (reader.Read())
                            {
                                try
                                {
                                    // The row values are copied into form fields; Id must be set
                                    // here for the later status update to hit the right row.
                                    Id = reader["ControleLogId"].ToString();
                                    assunto = reader["Assunto"].ToString();
                                    destinatario = reader["Email"].ToString();
                                    mensagem = reader["ConteudoMsg"].ToString();

                                    //### Envia o email cliente.
                                    bool envioDeEmail = await EnviarEmail(assunto, destinatario, mensagem, Email, Senha, smtp, porta, cAutarquia, ssl);
                                    // On success the row is set to situacao '4' and the progress
                                    // bar advances one step.
                                    if (envioDeEmail)
                                    {
                                        AtualizaEstatus();
                                        gravarLogEmail("'" + reader["Cod_ligacao"].ToString() + "'", 0);
                                        txt_log.Text = txt_log.Text + DateTime.Now.ToString() + " - Email enviado para - Cod_lig: " + reader["Cod_ligacao"].ToString() + " - destinatário : " + destinatario + " \r\n";
                                    }
                                    else
                                    {
                                        // On failure the row is set to situacao '6' and counted in
                                        // cont_Error.
                                        txt_log.Text = txt_log.Text + DateTime.Now.ToString() + " - Erro no envio de email - Cod_lig: " + reader["Cod_ligacao"].ToString() + " - destinatário : " + destinatario + " \r\n";
                                        gravarLogEmail("'" + reader["Cod_ligacao"].ToString() + "'", 1);
                                        cont_Error++;
                                        AtualizaEstatusError();

                                        MessageBox.Show("Processo concluído com ADVERTÊNCIAS! Verifique:...", "Envio de email", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        // The run goes on with the next rows; the form closes after the loop.
                                    }
                                }
                                catch
                                {
                                    // Any exception while handling one row is logged and counted,
                                    // and the loop moves on to the next row.
                                    cont_Error++;
                                    txt_log.Text = txt_log.Text + DateTime.Now.ToString() + " - Erro ao Enviar Email - Cod_lig: " + reader["Cod_ligacao"].ToString() + " - destinatário : " + destinatario + " \r\n";
                                }
                            }
                        }

                        reader.Dispose(); reader.Close(); comando.Dispose();
                    }
                    else
                    {
                        // Reached when today's count is zero.
                        txt_log.Text = txt_log.Text + DateTime.Now.ToString() + " - Não exite e-mail a ser enviado . \r\n"; cont_Error++;
                    }
                    // Closed only after the loop, because the reader depends on this connection.
                    conexao.desconectar();
                }

                // Ao finalizar todos os processos

                if (cont_Error > 0)
                {
                    // A single failure, or an empty queue, is enough to choose the warning
                    // message.
                    txt_log.Text = txt_log.Text + DateTime.Now.ToString() + " - Processamento envio de email concluído com ADVERTÊNCIAS. \r\n";
                    MessageBox.Show("Processo concluído com ADVERTÊNCIAS! Verifique:...", "Envio de email", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    txt_log.Text = txt_log.Text + DateTime.Now.ToString() + " - Processamento envio de email concluído com sucesso. \r\n";
                    MessageBox.Show("Processo concluído com sucesso.", "Envio de email", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // The form closes as soon as the final message box is dismissed.
                Close();
            }
            catch (Exception ex)
            {
                // An exception here is written to the console and shown, and the form is closed.
                Console.WriteLine(ex.Message);
                MessageBox.Show(ex.Message, "Envio de email", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        #region * Métodos *

        /// <summary>
        /// Builds an HTML message whose top is a table with an inline image and the sender's
        /// address block, sends it through SMTP, waits five seconds and returns true. Any
        /// exception, including a missing image or a bad address or port, shows a message box and
        /// returns false, which the caller treats as a failed row.
        /// </summary>
        private async Task<bool> EnviarEmail(string assunto, string destinatario, string mensagem, string Email, string Senha, string smtp, string porta,
            Autarquia _cautarquia, bool ssl)
        {
            try
            {
                string pos = "";
                string CaminhoArq = "";
                string formatacamposimagem = "";

                //### verifica o diretório corrente e concatena com nome da imagem para pegar decaminho completo.
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.ToString());
                // Walks the base directory from the root downwards and stops at the first folder
                // holding ImageEmail.jpg. For C:\App\bin it tries C:\ImageEmail.jpg, then
                // C:\App\ImageEmail.jpg, then C:\App\bin\ImageEmail.jpg. If none exists,
                // CaminhoArq keeps the last candidate and the Attachment constructor throws.
                string[] arquivos = di.FullName.Split('\\');
                for (int i = 0; i < arquivos.Length; i++)
                {
                    pos = pos + arquivos[i].ToString() + "\\";
                    CaminhoArq = pos + "ImageEmail.jpg";
                    if (System.IO.File.Exists(CaminhoArq))
                    {
                        break;
                    }
                }
                //### Fim

                try
                {
                    // atribui uma constate para a imagem.
                    string contentId = "image";

                    //### propriedades do e-mail a ser enviado + anexo da imagem
                    MailMessage mailMessage = new MailMessage();
                    mailMessage.IsBodyHtml = true;
                    // The subject is also used as the sender's display name.
                    mailMessage.From = new MailAddress(Email, assunto);
                    mailMessage.To.Add(destinatario);
                    mailMessage.Subject = assunto;

                    // The attachment's ContentId must equal the cid: reference in the HTML below,
                    // or the image will not display inline.
                    Attachment inline = new Attachment(CaminhoArq);
                    inline.ContentId = contentId;
                    inline.ContentDisposition.Inline = true;
                    mailMessage.Attachments.Add(inline);

                    //### Adiciona o conteudo a ser exibido no email.
                    formatacamposimagem = "<table>";
                    formatacamposimagem += "<tr>";
                    formatacamposimagem = formatacamposimagem + "<td><img src=\"cid:" + contentId + "\" height=\"73\" width=\"50\" /></td>";
                    // Address block comes from cAutarquia, which Prepara_Envio loaded from the
                    // controle table.
                    formatacamposimagem = formatacamposimagem + "<td style=\" font-weight:bold;padding-left:14px;\" > " + _cautarquia.autarquia + "<br />";
                    formatacamposimagem = formatacamposimagem + _cautarquia.logradouro + " - " + _cautarquia.bairro + "<br />";
                    formatacamposimagem = formatacamposimagem + "Cep: " + _cautarquia.cep + " - " + _cautarquia.cidade + " - " + _cautarquia.uf + "<br />";
                    // A blank or all-space phone is replaced by a placeholder number in the
                    // header.
                    formatacamposimagem = formatacamposimagem + "Telefone:" + (_cautarquia.fone.Trim().Length > 0 ? _cautarquia.fone : "(000)0000-0000");
                    formatacamposimagem += "</td>";
                    formatacamposimagem += "</tr>";
                    formatacamposimagem += "</table>";
                    //
                    mailMessage.Body = formatacamposimagem;
                    // The row's ConteudoMsg is appended after the header table as HTML.
                    mailMessage.Body += mensagem;

                    //### fim

                    mailMessage.BodyEncoding = System.Text.Encoding.UTF8;
                    mailMessage.Priority = MailPriority.Normal;

                    // Envio do email.
                    SmtpClient smtpClient = new SmtpClient(smtp);
                    // porta is text; a non-numeric value makes Convert.ToInt32 throw, which ends
                    // in the catch below and returns false.
                    smtpClient.Port = Convert.ToInt32(porta);
                    smtpClient.EnableSsl = ssl;
                    smtpClient.UseDefaultCredentials = false;
                    // 600000 ms, that is ten minutes per send before the client gives up.
                    smtpClient.Timeout = 600000;

                    // ServicePointManager.SecurityProtocol is process-wide; the OR adds TLS 1.2
                    // without removing protocols already enabled.
                    if (!System.Net.ServicePointManager.SecurityProtocol.HasFlag(System.Net.SecurityProtocolType.Tls12))
                    {
                        //Caso contrário adicionar:
                        System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
                    }

                    smtpClient.Credentials = new System.Net.NetworkCredential(Email, Senha);

                    //### Envia o email do cliente.
                    await smtpClient.SendMailAsync(mailMessage);
                    mailMessage.Dispose(); smtpClient.Dispose();

                    // A five-second pause follows each successful send, so a run of 12 rows takes
                    // at least 60 seconds.
                    await Task.Delay(5000);

                    return true;
                }
                catch (Exception error)
                {
                    // Compares the exception text with a fixed message; only an exact match shows
                    // the SMTP connection warning, anything else shows the raw message.
                    if (error.Message == "Falha ao enviar email.")
                        MessageBox.Show("Erro ao conectar com servidor de envio(SMTP). Verifique!", "Erro Envio de email", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    else
                        MessageBox.Show(error.Message);

                    return false;
                }
            }
            catch (Exception error)
            {
                // Same handling as the inner catch, for exceptions raised before the message is
                // built.
                if (error.Message == "Falha ao enviar email.")
                    MessageBox.Show("Erro ao conectar com servidor de envio(SMTP). Verifique!", "Erro Envio de email", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(error.Message);

                return false;
            }
        }

        /// <summary>
        /// Advances the progress bar, logs a failure for the current destinatario and counts it in
        /// cont_Error.
        /// </summary>
        public void ExibLogErro()
        {
            Application.DoEvents();
            incrementarProgress();
            txt_log.Text = txt_log.Text + DateTime.Now.ToString() + " - Erro no envio de email - destinatário : " + destinatario + " \r\n";

            cont_Error++;
        }

        /// <summary>
        /// Callers pass the code already wrapped in single quotes, with vTipo 0 after a successful
        /// send and 1 after a failure.
        /// </summary>
        public void gravarLogEmail(string codLigacao, int vTipo = 0)
        {
            string nomeTabela = "";

            ConexaoBD clsBanco = new ConexaoBD();

            string query = "";
        }

        /// <summary>
        /// Resets the bar to zero and makes it visible.
        /// </summary>
        public void iniciarProgress()
        {
            Application.DoEvents();
            this.progressBar1.Value = 0;
            this.progressBar1.Visible = true;
        }

        /// <summary>
        /// Raising Value past Maximum throws, so each call must match a row counted into
        /// setQteProgress.
        /// </summary>
        public void incrementarProgress()
        {
            // incremento-o e calculo percentual
            this.progressBar1.Value++;
            Application.DoEvents();
            // The percentage is computed in integer arithmetic before becoming a Double: Value 1
            // of Maximum 3 gives 100 / 3 = 33, so the text always shows a whole number, such as
            // 33.00 with the N format.
            Double percentual = this.progressBar1.Value * 100 / this.progressBar1.Maximum;
            Application.DoEvents();
            this.txt_log2.Text = "Enviando email [" + String.Format("{0:N}", percentual) + "%] ";
            Application.DoEvents();
        }

        /// <summary>
        /// Sets the number of steps the bar holds; the timer handler calls it with the day's row
        /// count.
        /// </summary>
        public void setQteProgress(int cont)
        {
            Application.DoEvents();
            this.progressBar1.Maximum = cont;
        }

        /// <summary>
        /// Hides the bar and clears the main log text.
        /// </summary>
        public void finalizarProgress()
        {
            Application.DoEvents();
            this.progressBar1.Value = 0;
            this.progressBar1.Visible = false;
            this.txt_log.Text = "";
        }

        /// <summary>
        /// Marks the row in Id as sent (situacao '4'). The progress bar advances only when the
        /// connection opens, so a failed connection leaves both the row and the bar unchanged.
        /// </summary>
        public void AtualizaEstatus()
        {
            string query;

            ConexaoBD clsBanco = new ConexaoBD();

            if (clsBanco.conectar(cOrgao))
            {
                incrementarProgress();

                query = "update mensagemlog set situacao = '4' where ControleLogId = @ControleLogId";
                var comandoSQL = new SqlCommand(query, clsBanco.conexaoSQL);
                comandoSQL.Parameters.Clear();
                comandoSQL.Parameters.AddWithValue("situacao", "4");
                // A null Id is sent as DBNull, which matches no row.
                comandoSQL.Parameters.AddWithValue("@ControleLogId", (object)Id ?? DBNull.Value);
                comandoSQL.ExecuteNonQuery();
                comandoSQL.Dispose(); clsBanco.desconectar();
            }
        }

        /// <summary>
        /// Same as AtualizaEstatus but marks the row as failed with situacao '6'.
        /// </summary>
        public void AtualizaEstatusError()
        {
            string query;

            ConexaoBD clsBanco = new ConexaoBD();

            if (clsBanco.conectar(cOrgao))
            {
                incrementarProgress();

                query = "update mensagemlog set situacao = '6' where ControleLogId = @ControleLogId";
                var comandoSQL = new SqlCommand(query, clsBanco.conexaoSQL);
                comandoSQL.Parameters.Clear();
                comandoSQL.Parameters.AddWithValue("situacao", "6");
                comandoSQL.Parameters.AddWithValue("@ControleLogId", (object)Id ?? DBNull.Value);
                comandoSQL.ExecuteNonQuery();
                comandoSQL.Dispose(); clsBanco.desconectar();
            }
        }

        /// <summary>
        /// Loads the first row of the controle table into cAutarquia by column position, from
        /// column 1 to 9.
        /// </summary>
        public void Prepara_Envio(string Tabela_email, Orgao cOrgao)
        {
            // cont still holds its earlier value here (0 on the first run); the real maximum is
            // set after the count query in the timer handler.
            setQteProgress(cont);

            //### verifica os dados do email
            ConexaoBD clsBanco = new ConexaoBD();

            if (clsBanco.conectar(cOrgao))
            {
                string sql = "select * from controle;";

                var comando = new SqlCommand(sql, clsBanco.conexaoSQL);
                var reader = comando.ExecuteReader();

                if (reader.HasRows)
                {
                    if (reader.Read())
                    {
                        // GetString throws on a NULL or non-string column; the exception reaches
                        // the timer handler's outer catch, which shows it and closes the form.
                        cAutarquia.empresa = reader.GetString(1);
                        cAutarquia.autarquia = reader.GetString(2);
                        cAutarquia.nome_orgao_resp = reader.GetString(3);
                        cAutarquia.logradouro = reader.GetString(4);
                        cAutarquia.bairro = reader.GetString(5);
                        cAutarquia.cidade = reader.GetString(6);
                        cAutarquia.uf = reader.GetString(7);
                        cAutarquia.cep = reader.GetString(8);
                        cAutarquia.fone = reader.GetString(9);
                    }
                }
                else
                {
                }
                reader.Dispose(); reader.Close(); comando.Dispose();
                clsBanco.desconectar();
            }
        }

        /// <summary>
        /// Reads key/value rows for CONTROLE_SMSEMAIL, using column 2 as the index and column 3 as
        /// the value; indices 10, 11, 12, 13 and 19 map to e-mail, password, server, SSL and port,
        /// and others are ignored.
        /// </summary>
        public void BuscaSMTP(Orgao cOrgao)
        {
            //### verifica os dados do email
            ConexaoBD clsBanco = new ConexaoBD();
            if (clsBanco.conectar(cOrgao))
            {
                string sql = "select * from CONTROLETELAS  where tela = 'CONTROLE_SMSEMAIL' and indice > 9;";

                var comando = new SqlCommand(sql, clsBanco.conexaoSQL);
                var reader = comando.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // If an index repeats, the later row overwrites the earlier value.
                        switch (reader[2].ToString())
                        {
                            case "10":
                                cSmtp.email = reader[3].ToString();
                                break;
                            case "11":
                                cSmtp.senha = reader[3].ToString();
                                break;
                            case "12":
                                cSmtp.servidor = reader[3].ToString();
                                break;
                            case "13":
                                cSmtp.Ssl = reader[3].ToString();
                                break;
                            case "19":
                                cSmtp.porta = reader[3].ToString();
                                break;
                        }
                    }
                }
                else
                {
                }

                // These fields are copied only when the connection opens; otherwise they keep
                // their previous values.
                Email = cSmtp.email;
                Senha = cSmtp.senha;
                Priority = "True";
                smtp = cSmtp.servidor;
                // Any SSL value other than exactly "N", including "S", lowercase "n" or null,
                // turns SSL on.
                ssl = (cSmtp.Ssl == "N" ? false : true);
                // An empty port falls back to 25.
                if (cSmtp.porta != "")
                {
                    porta = cSmtp.porta;
                }
                else
                {
                    porta = "25";
                }

                reader.Dispose(); reader.Close(); comando.Dispose();
                clsBanco.desconectar();
            }
        }

        #endregion
    }
}
