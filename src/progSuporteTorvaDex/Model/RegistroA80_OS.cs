using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Tipo de Serviço Solicitados - tipo 80 (Opcional)
    /// </summary>
    public class RegistroA80_OS
    {
        /// <summary>
        /// Requested service type code. RegistroA90_OS.codigoTipoServico refers to this code.
        /// </summary>
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("descricao")]
        public string descricao;


    }
}
