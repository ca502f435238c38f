using System.Windows.Forms;
using progSuporteTorvaDex.Model;

namespace progSuporteTorvaDex.Views
{
    // Placeholder until its issue is done: the constructor that Program.cs calls.
    public class FrmEnviarXMLPrescomp : Form
    {
        public FrmEnviarXMLPrescomp(Orgao cOrgao, Parametros_XMLPrescomp param)
        {
        }
        public System.Globalization.CultureInfo minhaCultura { get; set; }
        public void iniciarProgress() { }
        public void setQteProgress(int qte) { }
        public void incrementarProgress() { }
        public void finalizarProgress() { }
    }
}
