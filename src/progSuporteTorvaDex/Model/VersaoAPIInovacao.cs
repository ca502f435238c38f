/*
 * Holds version details reported by a remote API and fetches them with consultaAPI. The method
 * sends a blocking GET to the given base path plus /api/versao. It deserializes the JSON body into
 * a temporary instance of this same class and copies its fields into the current object.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Windows;

namespace progSuporteTorvaDex.Model
{
    class VersaoAPIInovacao
    {
        public string produto { get; set; }
        public string versao { get; set; }
        public string release { get; set; }
        public string compatibilidade { get; set; }
        public string versaoBancoDados { get; set; }
        public string codigoCliente { get; set; }
        public string versaoAPI { get; set; }

        public void consultaAPI (string caminhoAPI)
        {

            // caminhoAPI is used as given, so a trailing slash in it yields a double slash before
            // api.
            string Url = caminhoAPI + "/api/versao";


            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Connection", "Keep-Alive");
                httpClient.DefaultRequestHeaders.Add("Keep-Alive", "3600"); // 1 hour in seconds
                // ServicePointManager.SecurityProtocol is a static, process-wide setting, so this
                // adds TLS 1.2 for later connections too, while keeping any protocols already
                // enabled.
                if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                   


                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                // Result blocks the calling thread until the reply arrives. Network failures
                // surface here as exceptions outside the try block, so they reach the caller.
                HttpResponseMessage httpResponseMessage = httpClient.GetAsync(Url).Result;
                int statusCode = (int)httpResponseMessage.StatusCode;

                // Any status other than 200 is ignored silently, and every property keeps its
                // previous value.
                if (statusCode == 200)
                {

                    try

                    {
                        string json = httpResponseMessage.Content.ReadAsStringAsync().Result;
                        var jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<VersaoAPIInovacao>(json);

                        // The parsed number is not used; the conversion only throws into the catch
                        // below when versao is non-numeric text. That happens before any property
                        // changes, so the object stays as it was.
                        double Versao = Convert.ToDouble(jsonObj.versao);

                        this.produto = jsonObj.produto;
                        this.versao = jsonObj.versao;
                        this.release = jsonObj.release;
                        this.compatibilidade = jsonObj.compatibilidade;
                        this.versaoBancoDados = jsonObj.versaoBancoDados;
                        this.codigoCliente = jsonObj.codigoCliente;
                        // versaoAPI takes the response's versao value, not its versaoAPI value, so
                        // both properties end up equal.
                        this.versaoAPI = jsonObj.versao;

                    }
                    catch (Exception ex)
                    {
                        // Read, deserialize and convert failures are shown in a message box rather
                        // than rethrown, so the caller cannot tell the properties were left
                        // unchanged.
                        System.Windows.Forms.MessageBox.Show("Versão da api incompatível - necessário atualizar o prog! " + ex.ToString(), "Controle de Dados");
                    }
                }
            }




        }



    }
}
