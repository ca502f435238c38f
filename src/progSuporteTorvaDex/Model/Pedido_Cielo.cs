/*
 * Order with number, reference, status, notes and price as text; items stays null until assigned,
 * since nothing initializes it.
 */
using System.Collections.Generic;

namespace progSuporteTorvaDex.Model
{
    public class Pedido_Cielo
    {
        public string number { get; set; }
        public string reference { get; set; }
        public string status { get; set; }

        public List<ItemPedido_Cielo> items { get; set; }

        public string notes { get; set; }
        public string price { get; set; }


    }



    


}
