using System;
using System.Globalization;
using System.Windows.Forms;
using progSuporteTorvaDex.Controller;
using progSuporteTorvaDex.Model;

namespace progSuporteTorvaDex.Views
{
    /// <summary>
    /// Window of the collection XML sending (action 1): runs enviarXMLPrescomp once it is shown,
    /// shows its progress, and closes when the sending ends.
    /// </summary>
    public partial class FrmEnviarXMLPrescomp : Form
    {
        public Orgao cOrgao;
        public Parametros_XMLPrescomp cParametros;
        /// <summary>
        /// The culture the controller formats with; set by the controller before the first
        /// incrementarProgress.
        /// </summary>
        public CultureInfo minhaCultura { get; set; }

        public FrmEnviarXMLPrescomp(Orgao _cOrgao, Parametros_XMLPrescomp _cParametros)
        {
            InitializeComponent();
            cOrgao = _cOrgao;
            cParametros = _cParametros;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer is turned off first so the sending runs only once; its 1 ms interval starts
            // it as soon as the form shows.
            timer1.Enabled = false;
            txt_log.Text = DateTime.Now.ToString() + " - Enviando os lançamentos de arrecadação.";
            Application.DoEvents();

            new enviarXMLPrescomp(cOrgao, cParametros, this).enviarXML();

            this.Close();
        }

        public void iniciarProgress()
        {
            Application.DoEvents();
            this.progressBar1.Value = 0;
            this.progressBar1.Visible = true;
        }

        public void setQteProgress(int qte)
        {
            Application.DoEvents();
            this.progressBar1.Maximum = qte;
        }

        public void incrementarProgress()
        {
            this.progressBar1.Value++;
            Double percentual = this.progressBar1.Value * 100 / this.progressBar1.Maximum;
            this.txt_log2.Text = "Enviando lançamento " + this.progressBar1.Value + " de " + this.progressBar1.Maximum + " [" + String.Format(minhaCultura, "{0:N}", percentual) + "%]";
            Application.DoEvents();
        }

        public void finalizarProgress()
        {
            Application.DoEvents();
            this.progressBar1.Value = 0;
            this.progressBar1.Visible = false;
            this.txt_log2.Text = "";
        }
    }
}
