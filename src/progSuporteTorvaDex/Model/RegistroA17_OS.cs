/*
 * Debt summary for one service order, filled by Newtonsoft through the JsonProperty names, with
 * the due date as a DateTime and the total as a decimal.
 */
using Newtonsoft.Json;
using System;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Dados do Debito - tipo A17
    /// </summary>
    public class RegistroA17_OS
    {
        [JsonProperty("numeroOrdemServico")]
        public string numeroOrdemServico;
        [JsonProperty("dataVencimento")]
        public DateTime dataVencimento;
        [JsonProperty("valorTotalDebito")]
        public decimal valorTotalDebito;
        /// <summary>
        /// codigoBarras is kept as a string, so leading zeros survive deserialization.
        /// </summary>
        [JsonProperty("codigoBarras")]
        public string codigoBarras;
        [JsonProperty("numeroComunicado")]
        public string numeroComunicado;

    }
}
