using System.Windows.Forms;
using progSuporteTorvaDex.Model;

namespace progSuporteTorvaDex.Views
{
    // Placeholder until its issue is done: the constructor that Program.cs calls.
    public class FrmSalvaUploadLink : Form
    {
        public FrmSalvaUploadLink(Orgao cOrgao, string urlUpload, string opcao)
        {
        }

    }
}
