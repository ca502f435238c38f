/*
 * Links one service order number to one integer material code, mapped from JSON by JsonProperty
 * names.
 */
using Newtonsoft.Json;
using System;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Registro Material Serviço
    /// </summary>
    public class RegistroA50_OS
    {
        [JsonProperty("numeroOrdemServico")]
        public string numeroOrdemServico;
        [JsonProperty("codigoMaterial")]
        public int codigoMaterial; //Int32
    }
}
