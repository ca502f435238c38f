using System.Windows.Forms;
using progSuporteTorvaDex.Model;

namespace progSuporteTorvaDex.Views
{
    // Placeholder until its issue is done: the constructor that Program.cs calls.
    public class FrmAssinarPDF : Form
    {
        public FrmAssinarPDF(Orgao cOrgao, string id_TorvaDexWEB)
        {
        }

    }
}
