namespace progSuporteTorvaDex.Controller {
    using RestSharp;
    using System.Windows.Forms;
    using System.Drawing.Imaging;
    using System.Security.Cryptography;
    using System.Data.SqlClient;
    using progSuporteTorvaDex.Repository;
    using progSuporteTorvaDex.Service;
    using progSuporteTorvaDex.Model;
    using progSuporteTorvaDex.Views;
    using Ionic.Zip;
    using Newtonsoft.Json;
    public partial class EnvioGradeWeb {
    }
}
