/*
 * Plain data holder for a file tied to a request, with upload date and content kept as strings; no
 * behaviour.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using progSuporteTorvaDex;

namespace progSuporteTorvaDex.Model
{
    internal class ArquivoLink
    {
        public int cod_arquivo { get; set; }
        public int cod_solicitacao { get; set; }
        public string tipo_arquivo { get; set; }
        public string data_upload { get; set; }
        public string conteudo { get; set; }
    }

}
