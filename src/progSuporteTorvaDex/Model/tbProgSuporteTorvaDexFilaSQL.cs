/*
 * Row of a queued SQL command: its text, inclusion and execution times and any error message.
 */
using System;

namespace progSuporteTorvaDex.Model
{
    class tbProgSuporteTorvaDexFilaSQL
    {
        public int idProgSuporteTorvaDexFilaSQL { get; set; }
        public string dsComando { get; set; }
        public DateTime dtInclusao { get; set; }
        public DateTime dtExecucao { get; set; }
        public string dsMensagemErroExecucao { get; set; }

    }
}
