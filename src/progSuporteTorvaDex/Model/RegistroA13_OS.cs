using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Dados do Morador - tipo A13 (Opcional)
    /// </summary>
    public class RegistroA13_OS
    {
        /// <summary>
        /// Links the resident to its service order by number.
        /// </summary>
        [JsonProperty("numeroOrdemServico")]
        public string numeroOrdemServico;
        [JsonProperty("nome")]
        public string nome;
        [JsonProperty("telefone")]
        public string telefone;
    }
}
