/*
 * Service type entry mapped from JSON by JsonProperty names, holding an integer codigo with
 * localColeta, descricao and tipoServico text.
 */
using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Tipo de Servico - tipo A26
    /// </summary>
    public class RegistroA26_OS
    {
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("localColeta")]
        public string localColeta;
        [JsonProperty("descricao")]
        public string descricao;
        [JsonProperty("tipoServico")]
        public string tipoServico;
    }
}
