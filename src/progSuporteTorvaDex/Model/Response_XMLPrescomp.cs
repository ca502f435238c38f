/*
 * Reply holder with an integer codigo, a message and xmlEnvio text.
 */
namespace progSuporteTorvaDex.Model
{
    public class Response_XMLPrescomp
    {
        public int codigo { get; set; }

        public string message { get; set; }

        public string xmlEnvio { get; set; }
    }

}
