/*
 * Requested service for one service order, mapped from JSON: the order number, the integer
 * codigoTipoServico and free observation text.
 */
using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Serviços solicitados OS - tipo A90 (Opcional)
    /// </summary>
    public class RegistroA90_OS
    {
        [JsonProperty("numeroOrdemServico")]
        public string numeroOrdemServico;
        [JsonProperty("codigoTipoServico")]
        public int codigoTipoServico;
        [JsonProperty("observacaoServicoSolicitado")]
        public string observacaoServicoSolicitado;


    }
}
