/*
 * Holds one grade record keyed by grade, reference date, mixed-grade code and index, plus a reader
 * code, file names and contents, send, return and cancel times, a note and a status. Its
 * constructors fill it at three depths: the shorter ones set the key fields and reset the rest to
 * fixed defaults, while the longest takes every value as given. Dates and times are kept as text
 * and never parsed.
 */
using System.Windows.Forms;

namespace progSuporteTorvaDex.Model
{
    public class GradeLeit
    {
        public int Grade { get; set; }
        public string Data_ref { get; set; }
        public int Cod_gradeMista { get; set; }
        public int Indice { get; set; }
        public int Cod_leiturista { get; set; }
        public string NomeArquivo { get; set; }
        public string Dt_Envio { get; set; }
        public string Dt_Retorno { get; set; }
        public string Dt_Cancelamento { get; set; }
        public string Observacao { get; set; }
        /// <summary>
        /// 0 = Pendente,
        /// 1 = Enviada,
        /// 2 = Processada,
        /// 3 = Cancelada,
        /// 4 = Retorno Incompleto,
        /// 5 = Retorno Completo,
        /// 6 = Retorno Completo com Crítica
        /// </summary>
        public int Situacao { get; set; }

        public string Arquivo { get; set; }
        public string ArquivoRet { get; set; }

        /// <summary>
        /// Leaves every property at its type default, so string properties are null here, unlike
        /// the other constructors, which set them to empty text.
        /// </summary>
        public GradeLeit()
        {

        }

        public GradeLeit(int Grade, string Data_ref, int Cod_gradeMista, int Indice)
        {
            this.Grade = Grade;
            this.Data_ref = Data_ref;
            this.Cod_gradeMista = Cod_gradeMista;
            this.Indice = Indice;

            // Every field besides the four keys gets a default: reader 0, empty texts, Situacao 0
            // (Pendente) and the text "00:00:00" in each date field.
            this.Cod_leiturista = 0;
            this.NomeArquivo = "";
            this.Dt_Envio = "00:00:00";
            this.Dt_Retorno = "00:00:00";
            this.Dt_Cancelamento = "00:00:00";
            this.Observacao = "";
            this.Situacao = 0;
            this.Arquivo = "";
            this.ArquivoRet = "";
        }

        /// <summary>
        /// Uses the same defaults as the four-argument form, except that the reader code and file
        /// name come from the caller.
        /// </summary>
        public GradeLeit(int Grade, string Data_ref, int Cod_gradeMista, int Indice, int Cod_leiturista, string NomeArquivo)
        {
            this.Grade = Grade;
            this.Data_ref = Data_ref;
            this.Cod_gradeMista = Cod_gradeMista;
            this.Indice = Indice;

            this.Cod_leiturista = Cod_leiturista;
            this.NomeArquivo = NomeArquivo;
            this.Dt_Envio = "00:00:00";
            this.Dt_Retorno = "00:00:00";
            this.Dt_Cancelamento = "00:00:00";
            this.Observacao = "";
            this.Situacao = 0;
            this.Arquivo = "";
            this.ArquivoRet = "";
        }

        /// <summary>
        /// Copies each argument unchanged and checks none of them, so nulls or a Situacao outside 0
        /// to 6 are stored as given.
        /// </summary>
        public GradeLeit(int Grade, string Data_ref, int Cod_gradeMista, int Indice, int Cod_leiturista, string NomeArquivo, string Dt_Envio, string Dt_Retorno, string Dt_Cancelamento, string Observacao, int Situacao, string Arquivo, string ArquivoRet)
        {
            this.Grade = Grade;
            this.Data_ref = Data_ref;
            this.Cod_gradeMista = Cod_gradeMista;
            this.Indice = Indice;

            this.Cod_leiturista = Cod_leiturista;
            this.NomeArquivo = NomeArquivo;
            this.Dt_Envio = Dt_Envio;
            this.Dt_Retorno = Dt_Retorno;
            this.Dt_Cancelamento = Dt_Cancelamento;
            this.Observacao = Observacao;
            this.Situacao = Situacao;
            this.Arquivo = Arquivo;
            this.ArquivoRet = ArquivoRet;
        }
    }
}
