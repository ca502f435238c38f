/*
 * Holds the two values the constructor requires for a cancellation file: the export file name and
 * the integer codigoLeiturista. Both can also be changed afterwards through their setters.
 */
namespace progSuporteTorvaDex.Model.Inovacao
{
    public class ArquivoPadraoCancelamento
    {


        public string nomeArquivoExportacao
        {
            get;
            set;
        }


        public int codigoLeiturista
        {
            get;
            set;
        }

        public ArquivoPadraoCancelamento(string nomeArquivoExportacao, int codigoLeiturista)
        {
            this.nomeArquivoExportacao = nomeArquivoExportacao;
            this.codigoLeiturista = codigoLeiturista;
        }
    }

}
