/*
 * JSON-mapped reading data for one service order. Newtonsoft fills each public field by its
 * JsonProperty name, parsing dataLeitura into a DateTime and leitura and consumo as integers.
 */
using Newtonsoft.Json;
using System;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Dados da Leitura - tipo A15
    /// </summary>
    public class RegistroA15_OS
    {
        [JsonProperty("numeroOrdemServico")]
        public string numeroOrdemServico;
        [JsonProperty("dataLeitura")]
        public DateTime dataLeitura;
        [JsonProperty("leitura")]
        public int leitura;
        [JsonProperty("consumo")]
        public int consumo;
        [JsonProperty("ocorrencia")]
        public string ocorrencia; //S/N

    }
}
