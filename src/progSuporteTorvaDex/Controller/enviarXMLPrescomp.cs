/*
 * Sends each pending collection record (histArrecadacao rows with Situacao 'I') to a web service
 * as a small XML document, one HTTP POST per row. The service's URL, token and institution number
 * come from the screen-control settings. enviarXML connects to the database, loads those settings,
 * counts the rows and reads them into a list. Only after the reader is closed does it pass each
 * entry to enviar. enviar posts the entry, parses the reply with DeserializeObject and gives it to
 * arrecadacaoService to store, while the form shows progress; errors after connecting are logged
 * with a letter tag, (a) to (d), marking where they occurred.
 */
namespace progSuporteTorvaDex.Controller {
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Net;
    using progSuporteTorvaDex.Repository;
    using progSuporteTorvaDex.Service;
    using progSuporteTorvaDex.Model;
    using progSuporteTorvaDex.Views;
    using System.Globalization;
    using System.Xml;
    using System.IO;

    public class enviarXMLPrescomp {
        private Orgao cOrgao;
        private Parametros_XMLPrescomp cParametros;
        private FrmEnviarXMLPrescomp frmEnviarXMLPrescomp;
        /// <summary>
        /// Based on pt-BR, but the constructor switches to a "." decimal separator with no
        /// grouping, so "{0:N}" writes 1234.5 as 1234.50 rather than 1.234,50.
        /// </summary>
        private CultureInfo minhaCultura = new CultureInfo("pt-BR");

        public enviarXMLPrescomp(Orgao cOrgao, Parametros_XMLPrescomp cParametros, FrmEnviarXMLPrescomp frmEnviarXMLPrescomp) {
            this.cOrgao = cOrgao;
            this.cParametros = cParametros;
            this.frmEnviarXMLPrescomp = frmEnviarXMLPrescomp;

            // The instance is changed in place, and enviarXML later gives this same object to the
            // form, so the form formats with these settings too.
            this.minhaCultura.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
            this.minhaCultura.DateTimeFormat.ShortTimePattern = "HH:mm";
            this.minhaCultura.NumberFormat.NumberDecimalDigits = 2;
            this.minhaCultura.NumberFormat.NumberDecimalSeparator = ".";
            this.minhaCultura.NumberFormat.NumberGroupSeparator = "";
        }

        /// <summary>
        /// Returns false only when the connection fails or an exception escapes. Missing settings,
        /// no pending rows, or a send loop stopped by a failure still log "#CONCLUÍDO#" and return
        /// true.
        /// </summary>
        public Boolean enviarXML() {
            String url = "";
            String token = "";
            Int32 instituicao = 0;
            String vStrSQL = "";
            // vTela and vSistema pick which control-screen settings are loaded.
            String vTela = "GerarArqBDA";
            String vSistema = this.cParametros.Sistema;
            Boolean vOkControleTelas = false;
            List<DadosEnvio_XMLPrescomp> ordersArrecadacao = null;
            Int32 qteRegistros = 0;
            String vXml;

            ConexaoBD vBanco = new ConexaoBD();

            if (vBanco.conectar(this.cOrgao)) {
                arrecadacaoService arrecadacaoServices = new arrecadacaoService(vBanco, this.cOrgao, this.cParametros);

                try {
                    controleTelasService cTela = new controleTelasService();
                    List<ControleTelas> vControleTela = cTela.listaControleTelas(vSistema, vTela, vBanco);
                    if (vControleTela != null) {
                        vOkControleTelas = true;

                        // Index 11 holds the URL, 12 the token and 13 the institution; other
                        // indices are ignored, and a repeated index overwrites the earlier value.
                        // A non-numeric value at 13 makes Int32.Parse throw, which ends in the
                        // "(a)" handler.
                        foreach (ControleTelas regControleTelas in vControleTela) {
                            switch (regControleTelas.Indice) {
                                case 11:
                                    url = regControleTelas.Valor.Trim();
                                    break;
                                case 12:
                                    token = regControleTelas.Valor.Trim();
                                    break;
                                case 13:
                                    instituicao = Int32.Parse(regControleTelas.Valor.Trim().ToString());
                                    break;
                            }
                        }
                    }

                    if (vOkControleTelas) {
                        // The count sizes the progress bar and lets the row query be skipped when
                        // nothing is pending.
                        vStrSQL = "SELECT COUNT(*) vConta FROM histArrecadacao WHERE Situacao = 'I'";
                        SqlCommand cmdPrescomp = new SqlCommand(vStrSQL, vBanco.conexaoSQL);
                        SqlDataReader vRS_Prescomp = cmdPrescomp.ExecuteReader();
                        if (vRS_Prescomp.HasRows) {
                            if (vRS_Prescomp.Read()) {
                                qteRegistros = Int32.Parse(vRS_Prescomp["vConta"].ToString());
                            }
                        }
                        // The same connection runs the next command, so this reader has to be
                        // closed first unless the connection allows multiple active result sets.
                        vRS_Prescomp.Dispose();
                        vRS_Prescomp.Close();
                        cmdPrescomp.Dispose();

                        if (qteRegistros > 0) {
                            // The column aliases match the XML tag names read in the loop below.
                            vStrSQL = "SELECT Indice, AnoCompetencia idExerins, CodContabil codRubrica, vlrLancto, dtaLancto, codConta, tipo, historico FROM histArrecadacao arrecadacao WHERE Situacao = 'I'";
                            cmdPrescomp = new SqlCommand(vStrSQL, vBanco.conexaoSQL);
                            vRS_Prescomp = cmdPrescomp.ExecuteReader();
                            if (vRS_Prescomp.HasRows) {
                                this.frmEnviarXMLPrescomp.iniciarProgress();
                                this.frmEnviarXMLPrescomp.setQteProgress(qteRegistros);
                                this.frmEnviarXMLPrescomp.minhaCultura = this.minhaCultura;
                                ordersArrecadacao = new List<DadosEnvio_XMLPrescomp>();

                                // Example row: vlrLancto 1500 becomes "1500.00" through the custom
                                // culture, and dtaLancto is written as dd/MM/yyyy. Text fields
                                // pass through SecurityElement.Escape, which turns &, <, > and
                                // quotes into entities; instituicao is an integer and needs no
                                // escaping.
                                while (vRS_Prescomp.Read()) {
                                    vXml = "<arrecadacao>";
                                    vXml = vXml + "\r\n<token>" + System.Security.SecurityElement.Escape(token) + "</token>";
                                    vXml = vXml + "\r\n<instituicao>" + instituicao.ToString() + "</instituicao>";
                                    vXml = vXml + "\r\n<idExerins>" + System.Security.SecurityElement.Escape(vRS_Prescomp["idExerins"].ToString()) + "</idExerins>";
                                    vXml = vXml + "\r\n<codRubrica>" + System.Security.SecurityElement.Escape(vRS_Prescomp["codRubrica"].ToString()) + "</codRubrica>";
                                    vXml = vXml + "\r\n<vlrLancto>" + string.Format(this.minhaCultura, "{0:N}", double.Parse(vRS_Prescomp["vlrLancto"].ToString())) + "</vlrLancto>";
                                    vXml = vXml + "\r\n<dtaLancto>" + Convert.ToDateTime(vRS_Prescomp["dtaLancto"].ToString()).ToString("dd/MM/yyyy") + "</dtaLancto>";
                                    vXml = vXml + "\r\n<codConta>" + System.Security.SecurityElement.Escape(vRS_Prescomp["codConta"].ToString()) + "</codConta>";
                                    vXml = vXml + "\r\n<tipo>" + System.Security.SecurityElement.Escape(vRS_Prescomp["tipo"].ToString()) + "</tipo>";
                                    vXml += "\r\n<historico>VALOR ARRECADADO NESTA DATA</historico>";
                                    vXml += "</arrecadacao>";

                                    DadosEnvio_XMLPrescomp dadosEnvio = new DadosEnvio_XMLPrescomp();
                                    // The name "indice" differs in case from the selected
                                    // "Indice"; the SqlDataReader indexer falls back to a
                                    // case-insensitive match, so it still finds the column.
                                    dadosEnvio.indice = Int32.Parse(vRS_Prescomp["indice"].ToString());
                                    dadosEnvio.xml = vXml;
                                    ordersArrecadacao.Add(dadosEnvio);
                                }
                            }
                            // Every row is collected before any post, so the reader is closed
                            // before the slow network calls and is not held open during them.
                            vRS_Prescomp.Dispose();
                            vRS_Prescomp.Close();
                            cmdPrescomp.Dispose();

                            // Progress moves on before each send. The first send that fails stops
                            // the loop, and the remaining entries are not sent in this run.
                            foreach (DadosEnvio_XMLPrescomp regDadosEnvio in ordersArrecadacao) {
                                this.frmEnviarXMLPrescomp.incrementarProgress();
                                if (!this.enviar(url, regDadosEnvio.xml, regDadosEnvio.indice, arrecadacaoServices)) {
                                    break;
                                }
                            }

                            this.frmEnviarXMLPrescomp.finalizarProgress();
                        }
                    }

                    // Written whether or not anything was sent, so the log always marks where a
                    // run that did not throw ended.
                    arrecadacaoServices.gravarLogProcesso("#CONCLUÍDO#", 0);

                    vBanco.desconectar();

                    return true;
                } catch (Exception e) {
                    // Catches database errors, parse failures on settings or row values, and
                    // exceptions from the form calls.
                    arrecadacaoServices.gravarLogProcesso("Erro ao enviar dados para Prescomp(a): " + e.Message, 1);
                    vBanco.desconectar();
                    return false;
                }
            } else {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the service answered OK, the reply parsed, and
        /// gravaMensagemArrecadacao stored it under indiceArrecadacao. Each failure point logs its
        /// own tag and returns false.
        /// </summary>
        private Boolean enviar(String urlWebService, String xmlEnvio, int indiceArrecadacao, arrecadacaoService arrecadacaoServices) {
            try {
                HttpWebRequest requestWebService = (HttpWebRequest)HttpWebRequest.Create(urlWebService);
                byte[] data = System.Text.Encoding.ASCII.GetBytes(xmlEnvio);

                requestWebService.ContentType = @"application/xml; encoding='utf-8'";
                // ContentLength has to equal the number of bytes written, so it is taken from the
                // encoded array, not from the string length.
                requestWebService.ContentLength = data.Length;
                requestWebService.Method = "POST";

                // The body is written and its stream closed before GetResponse, which completes
                // the request and waits for the reply.
                Stream accessWebService = requestWebService.GetRequestStream();
                accessWebService.Write(data, 0, data.Length);
                accessWebService.Close();

                HttpWebResponse response = (HttpWebResponse)requestWebService.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK) {
                    Stream stream = response.GetResponseStream();
                    string responeWebService = new StreamReader(stream).ReadToEnd();
                    // Closing the response frees its connection: only two are kept per host, so
                    // without this the third entry waited for one until it timed out.
                    response.Close();
                    Response_XMLPrescomp response_XMLPrescomp = this.DeserializeObject(responeWebService, arrecadacaoServices);
                    // A reply that could not be parsed was already logged as "(d)".
                    if (response_XMLPrescomp == null)
                        return false;

                    // The posted XML is attached to the reply object, so the stored record keeps
                    // what was sent.
                    response_XMLPrescomp.xmlEnvio = xmlEnvio;
                    if (arrecadacaoServices.gravaMensagemArrecadacao(response_XMLPrescomp, indiceArrecadacao)) {
                        return true;
                    } else {
                        // mensagemErro is read from the service right after
                        // gravaMensagemArrecadacao reports failure.
                        arrecadacaoServices.gravarLogProcesso("Erro ao enviar dados para Prescomp(d): " + arrecadacaoServices.mensagemErro.Trim(), 1);
                        return false;
                    }

                } else {
                    // Closed on this path as well, so a non-OK reply also releases its connection.
                    response.Close();
                    arrecadacaoServices.gravarLogProcesso("Erro ao enviar dados para Prescomp(c)", 1);
                    return false;
                }
            } catch (Exception e) {
                arrecadacaoServices.gravarLogProcesso("Erro ao enviar dados para Prescomp(b): " + e.Message, 1);
                return false;
            }
        }

        /// <summary>
        /// The reply is parsed as XML. Parse errors are logged as "(d)"
        /// and null is returned.
        /// </summary>
        public Response_XMLPrescomp DeserializeObject(string xml, arrecadacaoService arrecadacaoServices) {
            try {
                // If the reply has no "answers" element, codigo and message keep their defaults
                // and this object is still returned, not null.
                Response_XMLPrescomp response = new Response_XMLPrescomp();

                StringReader stringReader = new StringReader(xml);

                XmlDocument vXMLDoc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities named in the
                // reply.
                vXMLDoc.XmlResolver = null;
                vXMLDoc.Load(stringReader);

                var xmlnodelist = vXMLDoc.GetElementsByTagName("answers");

                // When several "answers" elements appear, each one overwrites the fields, so the
                // last one wins. A missing codigo or message child makes the indexer return null;
                // the access then throws and reaches the catch.
                foreach (XmlNode _node in xmlnodelist) {
                    // atribute respostas
                    response.codigo = Int32.Parse(_node["codigo"].InnerText);
                    response.message = _node["message"].InnerText.Trim();
                }
                return response;
            } catch (Exception e) {
                arrecadacaoServices.gravarLogProcesso("Erro ao enviar dados para Prescomp(d): " + e.Message, 1);
                return null;
            }
        }
    }
}
