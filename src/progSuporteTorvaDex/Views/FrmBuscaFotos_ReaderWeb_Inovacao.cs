using System.Windows.Forms;
using progSuporteTorvaDex.Model;

namespace progSuporteTorvaDex.Views
{
    // Placeholder until its issue is done: the constructor that Program.cs calls.
    public class FrmBuscaFotos_ReaderWeb_Inovacao : Form
    {
        public FrmBuscaFotos_ReaderWeb_Inovacao(Orgao cOrgao, string grade, string mes, string ano, string prefixoTenantConfiguracao, string tenantConfiguracao)
        {
        }

    }
}
