/*
 * Plain data holder for one accounting entry: year, codes, amount, date, history text and a Tipo
 * flag whose documented values are 0 and 1. It has no methods or checks.
 */
using System;
using System.Data.SqlClient;
using System.Security.Policy;
using System.Windows.Forms;

namespace progSuporteTorvaDex.Model
{
    public class Arrecadacao
    {
        public int Indice { get; set; }
        public int AnoCompetencia { get; set; }
        public string CodigoContabil { get; set; }
        public double vlrLancamento { get; set; }
        public DateTime DtLancamento { get; set; }
        public string CodigoConta { get; set; }
        /// <summary>
        /// 0 = Baixa
        /// 1 = Cancleamento
        /// </summary>
        public int Tipo { get; set; }
        public string Historico { get; set; }
    }
}
