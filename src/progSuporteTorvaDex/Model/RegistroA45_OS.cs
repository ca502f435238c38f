using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Registro do Local da ligação
    /// </summary>
    public class RegistroA45_OS
    {
        /// <summary>
        /// Where the connection sits for one service order: side, distance, depth and diameter.
        /// </summary>
        [JsonProperty("numeroOrdemServico")]
        public string numeroOrdemServico;
        [JsonProperty("tipoServico")]
        public string tipoServico; //Ver tabela de Colunas
        [JsonProperty("localColeta")]
        public string localColeta;  //Ver tabela de Colunas
        [JsonProperty("lado")]
        public string lado;
        /// <summary>
        /// Held as text even though it points to an A26 code, which is an integer.
        /// </summary>
        [JsonProperty("codigoLocalizacao")]
        public string codigoLocalizacao; //Codigo de Serviço do tipo A26
        [JsonProperty("distancia")]
        public decimal distancia;
        [JsonProperty("profundidade")]
        public decimal profundidade;
        [JsonProperty("diametro")]
        public decimal diametro;
        /// <summary>
        /// Nullable, so a location record may have no material.
        /// </summary>
        [JsonProperty("codigoMaterial")]
        public int? codigoMaterial;
    }
}
