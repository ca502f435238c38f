/*
 * One order line item, with every field, price and quantity included, kept as text.
 */
namespace progSuporteTorvaDex.Model
{
    public class ItemPedido_Cielo
     {
        public string sku { get; set; }
        public string name { get; set; }
        public string unit_price { get; set; }
        public string quantity { get; set; }
        public string unit_of_measure { get; set; }
    }
}
