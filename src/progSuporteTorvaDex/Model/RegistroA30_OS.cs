using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Tipo de Situação de ligação - Agua - tipo A30
    /// </summary>
    public class RegistroA30_OS
    {
        /// <summary>
        /// Water connection status, given as a code and a description.
        /// </summary>
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("descricao")]
        public string descricao;


    }
}
