
namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// Model de dados para realizar envio_XMLPrescomp.
    /// </summary>
    public class DadosEnvio_XMLPrescomp
    {
        /// <summary>
        /// XML a ser enviado.
        /// </summary>
        public string xml { get; set; }

        /// <summary>
        /// Indice do XML.
        /// </summary>
        public int indice { get; set; }
    }
}
