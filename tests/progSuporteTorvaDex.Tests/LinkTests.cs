/*
 * Serves a small HTML page on a local port and checks that action 9 stores the content of a link
 * it can read in the ArquivoLink table of BDRequerim, and reports a link it cannot read. The page
 * server answers 200 only for /status and 404 for any other path, with the same body both times.
 * The listener is closed in finally so the port is freed even when an assert fails.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    [Collection("program")]
    public class LinkTests
    {
        [Fact]
        public void SavesWhatTheLinkHoldsAndReportsALinkItCannotRead()
        {
            const string pagina = "<html><body>Situação da OS: concluída</body></html>";
            // Binding to port 0 lets the system pick a free port, which is released at once so
            // HttpListener can take it.
            var porta = new TcpListener(IPAddress.Loopback, 0);
            porta.Start();
            string site = "http://127.0.0.1:" + ((IPEndPoint)porta.LocalEndpoint).Port + "/";
            porta.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(site);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var contexto = listener.GetContext();
                    var corpo = Encoding.UTF8.GetBytes(pagina);
                    contexto.Response.StatusCode = contexto.Request.Url.AbsolutePath == "/status" ? 200 : 404;
                    contexto.Response.ContentType = "text/html; charset=utf-8";
                    contexto.Response.OutputStream.Write(corpo, 0, corpo.Length);
                    contexto.Response.Close();
                }
            });
            try
            {
                // Starting one second early keeps a stored time that was rounded down inside the
                // range.
                var antes = DateTime.Now.AddSeconds(-1);

                // The argument is the link, then the file type after '+'.
                Assert.Empty(Ui.Run(Ui.Args("9", site + "status+html")));
                var boxes = Ui.Run(Ui.Args("9", site + "naoexiste+html"));

                var linhas = StandIns.Query("BDRequerim", "SELECT tipo_arquivo, data_upload, conteudo FROM ArquivoLink");
                // Only the readable link leaves a row; the 404 link adds none.
                Assert.Single(linhas);
                Assert.Equal("html", linhas[0]["tipo_arquivo"]);
                Assert.Equal(pagina, linhas[0]["conteudo"]);
                Assert.InRange(DateTime.Parse((string)linhas[0]["data_upload"]), antes, DateTime.Now);
                Assert.Single(boxes);
                Assert.StartsWith("Não foi possível ler o link " + site + "naoexiste", boxes[0]);
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
