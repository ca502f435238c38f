/*
 * Holds two text settings: Sistema and tokenTorvaDex.
 */
namespace progSuporteTorvaDex.Model
{
    public class Parametros_XMLPrescomp
    {
        public string Sistema { get; set; }

        public string tokenTorvaDex { get; set; }

        
    }

}
