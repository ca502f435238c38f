/*
 * Drives the PDF signing screen that action 14 opens, from start to finish. The test first writes
 * a one-paragraph PDF and a PKCS#12 file that holds a newly generated self-signed RSA certificate.
 * It then fills the screen's text boxes through Ui.OnForm and clicks sign twice, first with a
 * wrong password and then with the right one. The two message texts returned by Ui.Run cover the
 * error path, and the signature read back with iTextSharp checks the signed copy written beside
 * the source.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    /// <summary>
    /// Sharing the xUnit collection "program" keeps this class from running in parallel with the
    /// other classes that drive the same program, folders and tables.
    /// </summary>
    [Collection("program")]
    public class AssinarPdfTests
    {
        [Fact]
        public void SignsThePdfBesideTheOriginalAndReportsAWrongPassword()
        {
            string pasta = Path.Combine(StandIns.Data, "assinar");
            Directory.CreateDirectory(pasta);
            string pdf = Path.Combine(pasta, "conta.pdf"), pfx = Path.Combine(pasta, "teste.pfx");

            var documento = new Document();
            using (var f = File.Create(pdf))
            {
                PdfWriter.GetInstance(documento, f);
                documento.Open();
                documento.Add(new Paragraph("Conta de teste"));
                documento.Close();
            }
            var gerador = new RsaKeyPairGenerator();
            gerador.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var chaves = gerador.GenerateKeyPair();
            var nome = new X509Name("CN=Teste Assinatura");
            var certificado = new X509V3CertificateGenerator();
            certificado.SetSerialNumber(BigInteger.One);
            certificado.SetIssuerDN(nome);
            certificado.SetSubjectDN(nome);
            // The certificate is valid from one day before the run to one day after it, so its
            // validity window always contains the signing time.
            certificado.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificado.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certificado.SetPublicKey(chaves.Public);
            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("teste", new AsymmetricKeyEntry(chaves.Private),
                new[] { new X509CertificateEntry(certificado.Generate(new Asn1SignatureFactory("SHA256WITHRSA", chaves.Private))) });
            using (var f = File.Create(pfx))
                store.Save(f, "senha".ToCharArray(), new SecureRandom());

            bool feito = false;
            Ui.OnForm = form =>
            {
                // OnForm may be called again for later forms, and the flag makes sure only the
                // first form is filled and clicked.
                if (feito) return;
                feito = true;
                // Clicked after this tick, so the ticks that follow can close the boxes.
                form.BeginInvoke((Action)(() =>
                {
                    form.Controls["txtArquivoPdf"].Text = pdf;
                    form.Controls["txtCertificado"].Text = pfx;
                    form.Controls["txtSenha"].Text = "errada";
                    ((Button)form.Controls["btnAssinar"]).PerformClick();
                    form.Controls["txtSenha"].Text = "senha";
                    ((Button)form.Controls["btnAssinar"]).PerformClick();
                    form.Close();
                }));
            };
            // The second argument, WEB-4711, comes back in the signature reason as
            // "id_TorvaDexWEB: WEB-4711".
            var boxes = Ui.Run(Ui.Args("14", "WEB-4711"));

            // The signed copy keeps the source name with "_assinado" added and is written to the
            // same folder.
            string assinado = Path.Combine(pasta, "conta_assinado.pdf");
            Assert.Equal(2, boxes.Count);
            Assert.StartsWith("Não foi possível abrir o certificado", boxes[0]);
            Assert.Equal("PDF assinado salvo em:\n" + assinado, boxes[1]);
            var campos = new PdfReader(assinado).AcroFields;
            string assinatura = campos.GetSignatureNames().Single();
            var pkcs7 = campos.VerifySignature(assinatura);
            Assert.True(pkcs7.Verify());
            Assert.Equal("id_TorvaDexWEB: WEB-4711", pkcs7.Reason);
            Assert.Equal("CN=Teste Assinatura", pkcs7.SigningCertificate.SubjectDN.ToString());
            Assert.True(campos.SignatureCoversWholeDocument(assinatura));
            // GetFieldPositions gives the page, then the lower-left and upper-right corners, so
            // the visible signature sits on page 1 from (36, 36) to (276, 106), a box 240 wide and
            // 70 high.
            Assert.Equal(new float[] { 1, 36, 36, 276, 106 }, campos.GetFieldPositions(assinatura));
        }
    }
}
