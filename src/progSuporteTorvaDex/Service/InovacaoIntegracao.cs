/*
 * Gets a bearer token from a web API and uses it to download service-order data, keeping the token
 * in the controletelas table so it can be reused. postToken first reads the stored row for the
 * base URL and returns its token if it is at most 240 minutes old. Otherwise it calls postTokenEX
 * up to three times. Each call posts the credentials and then writes the current time and the
 * token it received, which may be empty, back to that row. GetDadosOS retries GetDadosOS_EX up to
 * three times to fetch JSON, which is deserialized into RootObject and the classes below it.
 * Progress and errors are logged through Program.log_ProgSuporteTorvaDex.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace progSuporteTorvaDex.Service
{
    class InovacaoIntegracao
    {
        /// <summary>
        /// Database connection used to read and write the stored token row; it is reconnected at
        /// the start of each token lookup.
        /// </summary>
        Repository.ConexaoBD conexaoBD;
        /// <summary>
        /// Stored by the constructor, but both token methods take their own cOrgao argument, which
        /// hides this field, so the connection target comes from the caller's argument.
        /// </summary>
        Model.Orgao cOrgao;
        public InovacaoIntegracao(Model.Orgao _cOrgao)
        {
            cOrgao = _cOrgao;
            conexaoBD = new Repository.ConexaoBD();
        }
        string postTokenEX(string URLBase, string username, string password, Model.Orgao cOrgao, string idCli)
        {
            Program.log_ProgSuporteTorvaDex.subGravaLOG("postToken", "postToken()", 0);

            string Token = "";
            string vMensagem = "";

            HttpStatusCode vstResultado = HttpStatusCode.UpgradeRequired;
            try
            {
                FormUrlEncodedContent data;
                // An idCli of "-1" means the icm_hdn form field is left out; any other value,
                // including an empty string, is sent.
                if (idCli != "-1")
                {
                    data = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("grant_type", "password"),
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("icm_hdn", idCli)
                    });
                }
                else
                {
                    data = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("grant_type", "password"),
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password)
                    });
                }
                var client = new HttpClient();

                // Achou esses ajustes no https://stackoverflow.com/questions/13859676/after-inactivity-httpclient-request-hangs
                client.DefaultRequestHeaders.Add("Connection", "Keep-Alive");
                client.DefaultRequestHeaders.Add("Keep-Alive", "3600");
                // This changes the process-wide ServicePointManager setting, so every later
                // connection in the process also allows TLS 1.2; the existing protocols are kept
                // by OR-ing the flag in.
                if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Result blocks until the POST completes; a network failure throws here and is
                // caught by the outer handler, which returns "" and skips the database write.
                HttpResponseMessage result = client.PostAsync(URLBase + "/api/seguranca/token", data).Result;
                vMensagem = result.ReasonPhrase;
                vstResultado = result.StatusCode;
                if (vstResultado == HttpStatusCode.OK)
                {
                    string resultContent = result.Content.ReadAsStringAsync().Result;
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("postToken", "resultContent: token recebido", 0);
                    Model.postToken obj_return = JsonConvert.DeserializeObject<Model.postToken>(resultContent);
                    // Only access_token is read from the response; the rest of the postToken model
                    // is ignored.
                    Token = obj_return.access_token;
                }
                else
                {
                    Token = "";
                    try
                    {
                        // Encoding.GetEncoding throws when the charset is missing or not
                        // recognised; the catch then sets utf-8 so the error body below can still
                        // be read as text.
                        string charset = result.Content.Headers.ContentType.CharSet;
                        Encoding encoding = Encoding.GetEncoding(charset);
                    }
                    catch
                    {
                        result.Content.Headers.ContentType.CharSet = "utf-8";
                    }


                    // The error body is read only for logging, so a failure to read it just leaves
                    // an empty string.
                    string vCont = "";
                    try
                    {
                        vCont = result.Content.ReadAsStringAsync().Result;
                    }
                    catch
                    {
                        vCont = "";
                    }

                    try { Program.log_ProgSuporteTorvaDex.subGravaLOG("result.ReasonPhrase: " + result.ReasonPhrase, "postToken()", 1); } catch (Exception) { }
                    try { Program.log_ProgSuporteTorvaDex.subGravaLOG("result.Content: " + vCont, "postToken()", 1); } catch (Exception) { }
                    try { Program.log_ProgSuporteTorvaDex.subGravaLOG("ReasonPhrase: " + vMensagem, "postToken()", 1); } catch (Exception) { }
                    try { Program.log_ProgSuporteTorvaDex.subGravaLOG("StatusCode: " + vstResultado.ToString(), "postToken()", 1); } catch (Exception) { }
                }
                // Both objects are disposed on the normal path only; an exception above goes
                // straight to the catch without disposing them.
                result.Dispose();
                client.Dispose();
                // Grava no banco a data e o token acima para ser reaproveitado por 4 horas (240 minutos)
                string sTela = (URLBase ?? "").Replace("'", "''");
                if (conexaoBD.conectar(cOrgao))
                {
                    // When no row exists for this URL, a row with an empty Valor is inserted so
                    // the UPDATE below has something to change.
                    if (conexaoBD.funBDRetornaValor("select * from controletelas where Sistema='WebApi' and Tela=left('" + sTela + "',50) and indice = 1;", "") == "")
                    {
                        conexaoBD.subBDExecutar("insert into CONTROLETELAS(Sistema, Tela, Indice, Valor) values ('WebApi', left('" + sTela + "',50),'1','')");
                    }
                    string sSQL = "update controletelas set valor = @valor where Sistema = 'WebApi' and Tela = left('" + sTela + "',50) and indice = 1 ";
                    try
                    {
                        SqlCommand cmm = new SqlCommand(sSQL, conexaoBD.conexaoSQL);
                        // Valor is stored as a 19-character timestamp, a space, then the token;
                        // postToken relies on these exact positions. A failed request still writes
                        // the time followed by an empty token, e.g. 20 characters with nothing
                        // after the space.
                        cmm.Parameters.AddWithValue("@valor", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + Token);
                        cmm.ExecuteNonQuery();
                        cmm.Dispose();
                    }
                    catch (Exception) { }
                }
                // The token is returned even when the connection failed and nothing was stored.
                return Token;
            }
            catch (Exception ex)
            {
                try { Program.log_ProgSuporteTorvaDex.subGravaLOG(ex.ToString(), "postToken()", 1); } catch (Exception) { }
                // An empty string is the failure signal that postToken uses to decide whether to
                // try again.
                return "";
            }
        }
        /// <summary>
        /// Returns a usable token for URLBase, or "" if the stored token is too old and three fresh
        /// requests all fail. username, password and idCli are used only when a new token has to be
        /// requested.
        /// </summary>
        public string postToken(string URLBase, string username, string password, Model.Orgao cOrgao, string idCli)
        {
            string Token = "";

            // Verifica se ainda pode reaproveitar o token do sistema antes de pedir um novo
            string sTela = (URLBase ?? "").Replace("'", "''");
            if (conexaoBD.conectar(cOrgao))
            {
                string result = conexaoBD.funBDRetornaValor("select valor from controletelas where Sistema='WebApi' and Tela=left('" + sTela + "',50) and indice = 1;", "");
                // A placeholder row with an empty Valor, or no row at all, skips the age check and
                // leads to a new request.
                if (result.Trim() != "")
                {
                    // The first 19 characters must parse as a date. If they do not,
                    // Convert.ToDateTime throws, and the exception is not caught in this method.
                    DateTime dtInicio = Convert.ToDateTime(result.ToString().Substring(0, 19));
                    TimeSpan varTempo = DateTime.Now.Subtract(dtInicio);
                    // Convert.ToInt32 rounds to the nearest whole minute, so an age of 240.4
                    // minutes gives 240 and the token is reused, while 240.6 gives 241 and a new
                    // one is requested.
                    int nMinutos = Convert.ToInt32(varTempo.TotalMinutes);
                    if (nMinutos > 240)
                    {
                        // passou mais de 4 horas - tem que pedir novo token
                        Token = "";
                    }
                    else
                    {
                        // Everything after the space at index 20 is the token. For a stored value
                        // "<timestamp> abc" of length 23, this takes Substring(20, 3) = "abc". For
                        // a value written after a failed request (length 20), it gives "", which
                        // triggers a new request below.
                        Token = result.ToString().Substring(20, (result.ToString().Length - 20));
                    }
                }
            }

            if (Token == "")
            {
                for (int i = 0; i < 3; i++) // Trata de nova tentativa de chamada a API caso uma venha a falhar.
                {
                    // Each attempt also rewrites the stored row, so after three failures the row
                    // holds the current time and an empty token.
                    Token = postTokenEX(URLBase, username, password, cOrgao, idCli);
                    if (Token != "")
                        break;
                }
            }
            return Token;
        }
        /// <summary>
        /// Calls GET {URLBase}/api/integracao/{chave} with the bearer token. Any non-OK status
        /// returns an empty RootObject whose lists are all null, and only an exception returns
        /// null.
        /// </summary>
        RootObject GetDadosOS_EX(string token, string URLBase, string chave)
        {
            RootObject listaResultado = new RootObject();
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    // chave is trimmed and added to the path without escaping; a null chave throws
                    // here and produces the null return.
                    HttpResponseMessage result = client.GetAsync(URLBase + "/api/integracao/" + chave.Trim()).Result;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        string resultContent = result.Content.ReadAsStringAsync().Result;

                        // Keys missing from the JSON leave the matching RootObject lists null, so
                        // callers must check each list before use.
                        listaResultado = JsonConvert.DeserializeObject<RootObject>(resultContent);
                    }
                }
                return listaResultado;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Retries only when GetDadosOS_EX returns null, which means an exception. A non-OK
        /// response counts as success and is returned straight away. If all three attempts throw,
        /// null is returned.
        /// </summary>
        public RootObject GetDadosOS(string token, string URLBase, string chave)
        {
            RootObject listaResultado = new RootObject();
            for (int i = 0; i < 3; i++) // Trata de nova tentativa de chamada a API caso uma venha a falhar.
            {
                listaResultado = GetDadosOS_EX(token, URLBase, chave);
                if (listaResultado != null)
                {
                    break;
                }
            }
            return listaResultado;
        }
    }
    /// <summary>
    /// Every field is a string, so values are kept exactly as the JSON text and any conversion is
    /// left to the code that reads them.
    /// </summary>
    public class OrdemServico
    {
        public string numeroOrdemServico { get; set; }
        public string tipoStatusExecutado { get; set; }
        public string retornarParaExecucao { get; set; }
        public string leituraAtual { get; set; }
        public string dataExecucao { get; set; }
        public string horaExecucao { get; set; }
        public string existeFotoCapturada { get; set; }
        public string numeroHidrometro { get; set; }
        public string numeroHidrometroNovo { get; set; }
        public string leituraAnterior { get; set; }
        public string numeroLacreNovo { get; set; }
        public string codigoTipoServicoExecutado { get; set; }
        public string codigoMotivoImpedimento { get; set; }
        public string codigoTipoCorte { get; set; }
        public string codigoVeiculo { get; set; }
        public string quilometragemVeiculo { get; set; }
        public string leituraAtualHidrometroAntigo { get; set; }
        public string hdRetirado { get; set; }
        public string horaInicioExecucao { get; set; }
        public string solicitarSupervisao { get; set; }
        public string observacao { get; set; }
        public string existeAssinatura { get; set; }
        public string codigoTipoCorte02 { get; set; }
        public string codigoEquipeServico { get; set; }
        public string longitudeGPS { get; set; }
        public string latitudeGPS { get; set; }
        public string servicoProcedente { get; set; }
        public string statusSupervisao { get; set; }
        public string parecerSupervisao { get; set; }
    }

    public class MembrosEquipeExecucao
    {
        public string numeroOrdemServico { get; set; }
        public string codigoEquipe { get; set; }
        public string codigoAgenteResponsavel { get; set; }
        public string codigoAgente { get; set; }
    }

    public class FraudeOrdemServico
    {
        public string numeroOrdemServico { get; set; }
        public string codigoProvidencia { get; set; }
        public string grupoCorte { get; set; }
        public string existeVazamentoRamal { get; set; }
        public string existeVazamentoCavalete { get; set; }
        public string localFoiPreservado { get; set; }
        public string numeroBoletimOcorrencia { get; set; }
        public string hidrometroFoiRemovido { get; set; }
        public string existeFonteAbastecimentoAuxiliar { get; set; }
        public string valorPesquisaVazamento { get; set; }
        public string numeroInfracao { get; set; }
        public string codigoImpedimentoLeitura { get; set; }
        public string numeroMoradores { get; set; }
    }

    public class ClassificacaoesOrdensServico
    {
        public string numeroOrdemServico { get; set; }
        public string codigoClassificacao { get; set; }
    }

    public class MateriaisOrdemServico
    {
        public string numeroOrdemServico { get; set; }
        public string codigoMaterial { get; set; }
        public string quantidadeUtilizada { get; set; }
    }

    public class AfericaoHidrometroTipo1
    {
        public string numeroOrdemServico { get; set; }
        public string leituraInicialVLC { get; set; }
        public string leituraInicialVLP { get; set; }
        public string leituraFinalVLC { get; set; }
        public string leituraFinalVLP { get; set; }
        public string diferencaVLC { get; set; }
        public string diferencaVLP { get; set; }
        public string resultadoAfericao { get; set; }
    }

    public class AfericaoHidrometroTipo2
    {
        public string numeroOrdemServico { get; set; }
        public string leituraInicialQMinimo { get; set; }
        public string leituraFinalQMinimo { get; set; }
        public string diferencaQMinimo { get; set; }
        public string leituraInicialQTransicao { get; set; }
        public string leituraFinalQTransicao { get; set; }
        public string diferencaQTransicao { get; set; }
        public string leituraInicialQMaximo { get; set; }
        public string leituraFinalQMaximo { get; set; }
        public string diferencaQMaximo { get; set; }
        public string resultadoQMinimo { get; set; }
        public string resultadoQTransicao { get; set; }
        public string resultadoQMaximo { get; set; }
    }

    public class DadosTecnico
    {
        public string numeroOrdemServico { get; set; }
        public string tipoServico { get; set; }
        public string localColeta { get; set; }
        public string lado { get; set; }
        public string codigoLocalizacao { get; set; }
        public string distancia { get; set; }
        public string profundidade { get; set; }
        public string diametro { get; set; }
        public string codigoMaterial { get; set; }
        public string conservacao { get; set; }
        public string pavimentacao { get; set; }
    }

    public class QuestoesVistoria
    {
        public string numeroOrdemServico { get; set; }
        public string codigoCadastroVistoria { get; set; }
        public string respostaAgente1 { get; set; }
        public string respostaAgente2 { get; set; }
        public string respostaAgente3 { get; set; }
        public string respostaAgente4 { get; set; }
        public string respostaAgente5 { get; set; }
        public string respostaAgente6 { get; set; }
        public string respostaAgente7 { get; set; }
        public string respostaAgente8 { get; set; }
        public string respostaAgente9 { get; set; }
        public string respostaAgente10 { get; set; }
        public string textoRespostaAberta { get; set; }
    }

    public class LancamentoTipoServico
    {
        public string numeroOrdemServico { get; set; }
        public string codigoTipoServico { get; set; }
        public string observacaoServicoSolicitado { get; set; }
    }

    /// <summary>
    /// Unlike the other classes, these four fields are DateTime. A JSON value that cannot be read
    /// as a date makes deserialization throw, so GetDadosOS_EX returns null and GetDadosOS tries
    /// again.
    /// </summary>
    public class servicosLancamentoOrdemServico
    {
        public string numeroOrdemServico { get; set; }
        public string codigoServico { get; set; }
        public DateTime horaInicialServico { get; set; }
        public DateTime horaFinalServico { get; set; }
        public DateTime tempoGastoServico { get; set; }
        public DateTime dataExecucaoServico { get; set; }
    }

    /// <summary>
    /// Top-level shape of the /api/integracao response. Each property receives the JSON array with
    /// the matching key, and Json.NET matches key names without regard to case by default.
    /// </summary>
    public class RootObject
    {
        public List<OrdemServico> ordemServico { get; set; }
        public List<servicosLancamentoOrdemServico> servicosLancamentoOrdemServico { get; set; }
        public List<MembrosEquipeExecucao> membrosEquipeExecucao { get; set; }
        public List<FraudeOrdemServico> fraudeOrdemServico { get; set; }
        public List<ClassificacaoesOrdensServico> classificacaoesOrdensServico { get; set; }
        public List<MateriaisOrdemServico> materiaisOrdemServico { get; set; }
        public List<AfericaoHidrometroTipo1> afericaoHidrometroTipo1 { get; set; }
        public List<AfericaoHidrometroTipo2> afericaoHidrometroTipo2 { get; set; }
        public List<DadosTecnico> dadosTecnicos { get; set; }
        public List<QuestoesVistoria> questoesVistoria { get; set; }
        public List<LancamentoTipoServico> lancamentoTipoServico { get; set; }
    }
}
