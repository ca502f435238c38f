using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Motivo de Cancelamento - tipo 20
    /// </summary>
    public class RegistroA20_OS
    {
        /// <summary>
        /// A code table entry, not tied to any service order.
        /// </summary>
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("descricao")]
        public string descricao;


    }
}
