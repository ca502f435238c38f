/*
 * Holds the name, address and phone data of an autarquia, every field a plain string with no
 * validation. The class only carries values and has no methods.
 */
using System.Data.SqlClient;
using System.Security.Policy;
using System.Windows.Forms;
using progSuporteTorvaDex.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace progSuporteTorvaDex.Model
{
    internal class Autarquia
    {
        public string empresa { get; set; }
        public string autarquia { get; set; }
        public string nome_orgao_resp { get; set; }
        public string logradouro { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
        public string cep { get; set; }
        public string fone { get; set; }
    }

}
