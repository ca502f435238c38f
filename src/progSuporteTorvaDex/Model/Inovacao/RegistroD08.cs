/*
 * Carries one D08 record: codigoCliente, qrcode and txid as text, plus an integer tipopix.
 */
namespace progSuporteTorvaDex.Model.Inovacao
{
    public class RegistroD08
    {

        public string codigoCliente { get; set; }
        public string qrcode { get; set; }
        public string txid { get; set; }
        public int tipopix { get; set; }
    }
}
