/*
 * Material type entry mapped from JSON by JsonProperty names: an integer codigo plus tipoMaterial
 * and descricao text.
 */
using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Tipo de Material - tipo A25
    /// </summary>
    public class RegistroA25_OS
    {
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("tipoMaterial")]
        public string tipoMaterial;
        [JsonProperty("descricao")]
        public string descricao;

    }
}
