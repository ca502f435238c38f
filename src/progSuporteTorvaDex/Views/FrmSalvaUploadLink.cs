/*
 * Downloads the text at urlUpload and inserts it into the requirements database that
 * ConexaoBD.conectarRequerim opens for cOrgao, as one ArquivoLink row tagged with opcao and the
 * download time. The constructor only stores the three values and starts timer1, so the work runs
 * on its first tick, 500 ms later, once the message loop is running. Every step is logged in
 * tx_visor, and timer_finaliza closes the window two seconds after the save attempt.
 */
using System;
using System.Data.SqlClient;
using System.Net;
using System.Text;
using System.Windows.Forms;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;

namespace progSuporteTorvaDex.Views
{
    /// <summary>
    /// Lê o conteúdo de um link (página de status do iServiceWeb ou HTML do cliente) e o salva
    /// como um registro de ArquivoLink na base de requerimentos.
    /// </summary>
    public partial class FrmSalvaUploadLink : Form
    {
        public Orgao cOrgao;
        public string urlUpload;
        public string opcao;

        public FrmSalvaUploadLink(Orgao _cOrgao, string _urlUpload, string _opcao)
        {
            InitializeComponent();
            // Each log line goes in front of the existing text, so the newest step is always the
            // top line.
            tx_visor.Text = DateTime.Now.ToString() + " - Recebendo parâmetros. \r\n" + tx_visor.Text;
            cOrgao = _cOrgao;
            urlUpload = _urlUpload;
            opcao = _opcao;
            timer1.Enabled = true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer is turned off first so the job runs only once.
            timer1.Enabled = false;

            ArquivoLink arquivo = new ArquivoLink();
            arquivo.tipo_arquivo = opcao;

            tx_visor.Text = DateTime.Now.ToString() + " - Lendo o link: " + urlUpload + " \r\n" + tx_visor.Text;
            tx_visor.Refresh();
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    // A charset in the reply's Content-Type wins over this default.
                    webClient.Encoding = Encoding.UTF8;
                    // DownloadString blocks the UI thread until the whole reply is read; a bad
                    // URL, a network failure or an HTTP error status throws and is handled by the
                    // catch below.
                    arquivo.conteudo = webClient.DownloadString(urlUpload);
                }
                // Kept as text in year-month-day 24-hour form, which does not depend on the
                // machine's culture settings.
                arquivo.data_upload = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception ex)
            {
                tx_visor.Text = DateTime.Now.ToString() + " - Link não lido, nada foi salvo. \r\n" + tx_visor.Text;
                MessageBox.Show("Não foi possível ler o link " + urlUpload + "\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                // After a failed download the form closes at once, timer_finaliza is never started
                // and nothing reaches the database.
                this.Close();
                return;
            }
            tx_visor.Text = DateTime.Now.ToString() + " - Link lido: " + arquivo.conteudo.Length.ToString() + " caracteres. \r\n" + tx_visor.Text;

            tx_visor.Text = DateTime.Now.ToString() + " - Salvando Arquivo Link no Banco de Dados. \r\n" + tx_visor.Text;
            tx_visor.Refresh();
            ConexaoBD con = new ConexaoBD();
            // When the connection cannot be opened nothing is inserted and no message is shown
            // here; the form still closes through timer_finaliza.
            if (con.conectarRequerim(cOrgao))
            {
                try
                {
                    // The values are passed as parameters, so quotes or markup in the downloaded
                    // content cannot break the statement.
                    SqlCommand cmm = new SqlCommand("insert into ArquivoLink (tipo_arquivo, data_upload, conteudo) values (@tipo_arquivo, @data_upload, @conteudo)", con.conexaoSQL);
                    cmm.Parameters.AddWithValue("@tipo_arquivo", arquivo.tipo_arquivo);
                    cmm.Parameters.AddWithValue("@data_upload", arquivo.data_upload);
                    cmm.Parameters.AddWithValue("@conteudo", arquivo.conteudo);
                    cmm.ExecuteNonQuery();
                    cmm.Dispose();
                    tx_visor.Text = DateTime.Now.ToString() + " - Arquivo Link salvo (" + arquivo.tipo_arquivo + "). \r\n" + tx_visor.Text;
                }
                catch (Exception ex)
                {
                    tx_visor.Text = DateTime.Now.ToString() + " - Erro ao salvar Arquivo Link. \r\n" + tx_visor.Text;
                    MessageBox.Show("Erro ao salvar Arquivo Link!\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                // This is reached after a successful insert and after a caught error, so the
                // connection is closed either way.
                con.desconectar();
            }

            // The window stays a moment so the steps can be read, then timer_finaliza closes it.
            timer_finaliza.Enabled = true;
        }

        private void timer_finaliza_Tick(object sender, EventArgs e)
        {
            timer_finaliza.Enabled = false;
            this.Close();
        }
    }
}
