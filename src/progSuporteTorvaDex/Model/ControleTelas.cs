/*
 * Plain holder of Sistema, Tela, an integer Indice and Valor text.
 */
namespace progSuporteTorvaDex.Model
{
    public class ControleTelas
    {
        public string Sistema { get; set; }
        public string Tela { get; set; }
        public int Indice { get; set; }
        public string Valor { get; set; }
    }
}
