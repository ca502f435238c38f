using System.Windows.Forms;
using progSuporteTorvaDex.Model;

namespace progSuporteTorvaDex.Views
{
    // Placeholder until its issue is done: the constructor that Program.cs calls.
    public class FrmEnvioDeOS_iService_Progresso : Form
    {
        public FrmEnvioDeOS_iService_Progresso()
        {
        }
        public void progresso(int total, int atual, string texto) { }
    }
}
