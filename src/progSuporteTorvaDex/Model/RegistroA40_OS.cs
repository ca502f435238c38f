/*
 * Category entry mapped from JSON by JsonProperty names: an integer codigo plus descricao and
 * unidadeMedida text.
 */
using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Cadastro de categoria - tipo A40
    /// </summary>
    public class RegistroA40_OS
    {
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("descricao")]
        public string descricao;
        [JsonProperty("unidadeMedida")]
        public string unidadeMedida;

    }
}
