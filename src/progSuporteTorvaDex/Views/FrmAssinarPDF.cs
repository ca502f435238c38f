/*
 * Signs a chosen PDF with the private key and certificate chain from a PKCS#12 file and writes the
 * signed copy next to the source file. The two browse buttons only fill the path boxes.
 * btnAssinar_Click then runs three guarded steps in order: open the certificate, open the PDF,
 * then stamp the signature. Any failure is written to the log and shown in a message box, and the
 * later steps do not run. Each step puts a timestamped line before the text already in tx_visor,
 * so the newest message is on top.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using progSuporteTorvaDex.Model;

namespace progSuporteTorvaDex.Views
{
    /// <summary>
    /// Assina um PDF com um certificado .pfx (assinatura visível na primeira página) e salva a
    /// cópia assinada ao lado do original.
    /// </summary>
    public partial class FrmAssinarPDF : Form
    {
        public Orgao cOrgao;
        /// <summary>
        /// Shown in the title and written into the signature reason.
        /// </summary>
        public string id_TorvaDexWEB;

        public FrmAssinarPDF(Orgao _cOrgao, string _id_TorvaDexWEB)
        {
            InitializeComponent();
            cOrgao = _cOrgao;
            id_TorvaDexWEB = _id_TorvaDexWEB;
            lblTitulo.Text = "Assinar PDF - id: " + id_TorvaDexWEB;
            tx_visor.Text = DateTime.Now.ToString() + " - Escolha o PDF, o certificado e a senha. \r\n";
        }

        private void btnProcurarPdf_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialogo = new OpenFileDialog { Filter = "PDF (*.pdf)|*.pdf|Todos (*.*)|*.*" })
            {
                if (dialogo.ShowDialog() == DialogResult.OK) txtArquivoPdf.Text = dialogo.FileName;
            }
        }

        private void btnProcurarCertificado_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialogo = new OpenFileDialog { Filter = "Certificado (*.pfx;*.p12)|*.pfx;*.p12|Todos (*.*)|*.*" })
            {
                if (dialogo.ShowDialog() == DialogResult.OK) txtCertificado.Text = dialogo.FileName;
            }
        }

        private void btnAssinar_Click(object sender, EventArgs e)
        {
            //### Certificado: chave privada e cadeia
            AsymmetricKeyParameter chave;
            X509Certificate[] cadeia;
            tx_visor.Text = DateTime.Now.ToString() + " - Abrindo o certificado. \r\n" + tx_visor.Text;
            try
            {
                Pkcs12Store store = new Pkcs12StoreBuilder().Build();
                using (FileStream fs = File.OpenRead(txtCertificado.Text))
                {
                    store.Load(fs, txtSenha.Text.ToCharArray());
                }
                // Takes the first alias that holds a private key. A file with no key entry makes
                // First throw, and that lands in the same catch as a wrong password.
                string alias = store.Aliases.Cast<string>().First(a => store.IsKeyEntry(a));
                chave = store.GetKey(alias).Key;
                // Only the bare X509 certificates of the chain are kept, because SetCrypto takes
                // them as an array.
                cadeia = store.GetCertificateChain(alias).Select(c => c.Certificate).ToArray();
            }
            catch (Exception ex)
            {
                tx_visor.Text = DateTime.Now.ToString() + " - Certificado não aberto. \r\n" + tx_visor.Text;
                MessageBox.Show("Não foi possível abrir o certificado (senha incorreta ou arquivo inválido).\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            //### PDF original
            PdfReader reader;
            tx_visor.Text = DateTime.Now.ToString() + " - Abrindo o PDF. \r\n" + tx_visor.Text;
            try
            {
                reader = new PdfReader(txtArquivoPdf.Text);
            }
            catch (Exception ex)
            {
                tx_visor.Text = DateTime.Now.ToString() + " - PDF não aberto. \r\n" + tx_visor.Text;
                MessageBox.Show("O arquivo escolhido não é um PDF válido.\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            //### Cópia assinada ao lado do original: <nome>_assinado.pdf
            string destino = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(txtArquivoPdf.Text)), Path.GetFileNameWithoutExtension(txtArquivoPdf.Text) + "_assinado.pdf");
            tx_visor.Text = DateTime.Now.ToString() + " - Assinando o PDF. \r\n" + tx_visor.Text;
            try
            {
                // FileMode.Create overwrites an existing copy. For example, C:\docs\laudo.pdf
                // gives C:\docs\laudo_assinado.pdf, and GetFullPath makes a bare file name resolve
                // to a real directory.
                using (FileStream saida = new FileStream(destino, FileMode.Create))
                {
                    // '\0' keeps the source PDF's version. The stamper writes into saida and
                    // leaves the original file untouched.
                    PdfStamper stamper = PdfStamper.CreateSignature(reader, saida, '\0');
                    PdfSignatureAppearance sap = stamper.SignatureAppearance;
                    // Uses the key and chain from the first step; null means no CRLs are embedded.
                    sap.SetCrypto(chave, cadeia, null, PdfSignatureAppearance.WincerSigned);
                    sap.Reason = "id_TorvaDexWEB: " + id_TorvaDexWEB;
                    sap.Acro6Layers = true;
                    // Rectangle takes the lower-left and upper-right corners in points.
                    // (36,36)-(276,106) is a 240 by 70 box, half an inch from the bottom-left
                    // corner of page 1. The null lets iText name the signature field.
                    sap.SetVisibleSignature(new Rectangle(36, 36, 276, 106), 1, null);
                    // Closing the stamper finishes the signature and writes it to saida, so it
                    // must run before the using disposes the stream, or the file is left
                    // incomplete.
                    stamper.Close();
                }
            }
            catch (Exception ex)
            {
                tx_visor.Text = DateTime.Now.ToString() + " - Erro ao assinar o PDF. \r\n" + tx_visor.Text;
                MessageBox.Show("Erro ao assinar o PDF.\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            finally
            {
                // Runs whether signing succeeds or fails, and releases the source PDF.
                reader.Close();
            }

            tx_visor.Text = DateTime.Now.ToString() + " - PDF assinado salvo em: " + destino + " \r\n" + tx_visor.Text;
            MessageBox.Show("PDF assinado salvo em:\n" + destino, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
