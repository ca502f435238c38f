/*
 * One debt line of a service order. anoMesDebito stays a year-month string, while the due date and
 * amount are parsed as DateTime and decimal.
 */
using Newtonsoft.Json;
using System;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Detalhe do Debito - tipo A18
    /// </summary>
    public class RegistroA18_OS
    {
        [JsonProperty("numeroOrdemServico")]
        public string numeroOrdemServico;
        [JsonProperty("anoMesDebito")]
        public string anoMesDebito; //AAAAMM
        [JsonProperty("dataVencimentoDebito")]
        public DateTime dataVencimentoDebito;
        [JsonProperty("valorDebito")]
        public decimal valorDebito;


    }
}
