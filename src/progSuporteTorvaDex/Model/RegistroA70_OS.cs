/*
 * Vehicle entry mapped from JSON: an integer codigo with placa, modelo and fabricante text.
 */
using Newtonsoft.Json;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// === Veiculos - tipo A70 (Opcional)
    /// </summary>
    public class RegistroA70_OS
    {
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("placa")]
        public string placa;
        [JsonProperty("modelo")]
        public string modelo;
        [JsonProperty("fabricante")]
        public string fabricante;


    }
}
