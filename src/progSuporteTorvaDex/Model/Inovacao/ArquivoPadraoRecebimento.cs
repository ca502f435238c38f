/*
 * Groups the parsed contents of one received file: its name plus one list per D record kind (D01,
 * D02, D03, D10, D08). The constructor starts the name empty and every list empty, so callers can
 * add records without null checks.
 */
using System.Collections.Generic;

namespace progSuporteTorvaDex.Model.Inovacao
{
    public class ArquivoPadraoRecebimento
    {

        public string nomeArquivo { get; set; }
        public List<RegistroD01> d01 { get; set; }
        public List<RegistroD02> d02 { get; set; }
        public List<RegistroD03> d03 { get; set; }
        public List<RegistroD10> d10 { get; set; }

        public List<RegistroD08> d08 { get; set; }


        public ArquivoPadraoRecebimento()
        {
            nomeArquivo = "";
            d01 = new List<RegistroD01>();
            d02 = new List<RegistroD02>();
            d03 = new List<RegistroD03>();
            d10 = new List<RegistroD10>();
            d08 = new List<RegistroD08>();
        }
    }
}
