/*
 * One inspection question for a service order, mapped from JSON by JsonProperty names. It carries
 * the question text, its display position in ordemExibicao and up to ten fixed answer slots. It
 * also carries the permiteRespostaAberta, tipoRespostaAberta and tamanhoMaximoRespostaAberta
 * settings for an open answer, and the imprimirNoComunicado flag.
 */
using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Dados para vistoria (Opcional) - tipo A60
    /// </summary>
    public class RegistroA60_OS
    {
        [JsonProperty("numeroOrdemServico")]
        public string numeroOrdemServico;
        [JsonProperty("codigoCadastroVistoria")]
        public int codigoCadastroVistoria;
        [JsonProperty("ordemExibicao")]
        public int ordemExibicao;
        [JsonProperty("textoPergunta")]
        public string textoPergunta;
        /// <summary>
        /// Answers are ten separate fields rather than a list, so a question cannot carry more than
        /// ten choices without new fields.
        /// </summary>
        [JsonProperty("textoResposta1")]
        public string textoResposta1;
        [JsonProperty("textoResposta2")]
        public string textoResposta2;
        [JsonProperty("textoResposta3")]
        public string textoResposta3;
        [JsonProperty("textoResposta4")]
        public string textoResposta4;
        [JsonProperty("textoResposta5")]
        public string textoResposta5;
        [JsonProperty("textoResposta6")]
        public string textoResposta6;
        [JsonProperty("textoResposta7")]
        public string textoResposta7;
        [JsonProperty("textoResposta8")]
        public string textoResposta8;
        [JsonProperty("textoResposta9")]
        public string textoResposta9;
        [JsonProperty("textoResposta10")]
        public string textoResposta10;
        [JsonProperty("permiteRespostaAberta")]
        public string permiteRespostaAberta; //S/N
        [JsonProperty("tipoRespostaAberta")]
        public string tipoRespostaAberta; //N (Numerico), T (Alfanumérico), D (Data), L (Múltiplas Linhas)
        /// <summary>
        /// The size limit is held as text, not a number, so any numeric check against it needs a
        /// parse first.
        /// </summary>
        [JsonProperty("tamanhoMaximoRespostaAberta")]
        public string tamanhoMaximoRespostaAberta; //Máximo 50
        [JsonProperty("imprimirNoComunicado")]
        public string imprimirNoComunicado; //S/N

    }
}
