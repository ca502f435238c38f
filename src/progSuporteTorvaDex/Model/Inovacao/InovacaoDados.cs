/*
 * Declares plain data holders with public auto-properties and no behavior: four record shapes
 * named D01, D02, D03 and D10, plus a text-and-count pair. Nothing in these classes validates,
 * converts or links values, so the code that fills them decides what each value means. D02, D03
 * and D10 refer to a customer through a string cliCodigo, the same type as the string codigo in
 * D01.
 */
using System.Data.SqlClient;

namespace progSuporteTorvaDex.Model.Inovacao
{
    /// <summary>
    /// The widest shape, mixing strings, ints and decimals. Until set, string properties are null
    /// and numeric ones are 0, so an unset leituraAtual reads 0 and cannot be told apart from a
    /// real zero reading.
    /// </summary>
    public class RegistroD01
    {
        public string codigo { get; set; }
        public string efetuouVisita { get; set; }
        public int leituraAtual { get; set; }
        /// <summary>
        /// Date and time are kept as two separate strings, and no parsing or format check happens
        /// in this class.
        /// </summary>
        public string dataColeta { get; set; }
        public string horaColeta { get; set; }
        /// <summary>
        /// Three numbered slots stand in for a collection, so a fourth value has nowhere to go
        /// unless a property is added.
        /// </summary>
        public string codigoOcorrencia01 { get; set; }
        public string codigoOcorrencia02 { get; set; }
        public string codigoOcorrencia03 { get; set; }
        public string impressaoConta { get; set; }
        /// <summary>
        /// Amounts use decimal, which avoids binary rounding; nothing here checks that valorTotal
        /// equals the sum of the other amounts.
        /// </summary>
        public decimal valorTBOAgua { get; set; }
        public decimal valorAgua { get; set; }
        public decimal valorTBOEsgoto { get; set; }
        public decimal valorEsgoto { get; set; }
        public decimal valorICMS { get; set; }
        public decimal valorFISAN { get; set; }
        public decimal valorTotal { get; set; }
        public int consumoReal { get; set; }
        public int consumoFaturado { get; set; }
        public int leituraCalculada { get; set; }
        /// <summary>
        /// Yes/no-style values are strings rather than bool, so any text, including null, is
        /// accepted.
        /// </summary>
        public string existeFotoHidrometro { get; set; }
        public string existeFotoFachada { get; set; }
        public string existeFotoAdulteracaoHidrometro { get; set; }
        public string existeFotoOutros { get; set; }
        public string mesAnoReferenciaFatura { get; set; }
        public string numeroFatura { get; set; }
        public string campoLivre { get; set; }
        public string clienteRecadastrado { get; set; }
        public string dataVencimento { get; set; }
        public int consumoRealElevado { get; set; }
        public int consumoFaturadoElevado { get; set; }
        public int numeroContasImpressas { get; set; }
        public string codigoBarrasCalculado { get; set; }
        public string calculouConta { get; set; }
        public int leiCodigo { get; set; }
        public string nomeFotoImpressa { get; set; }
        public string calculouConsumoProporcionalNumeroDias { get; set; }
        public string grupo { get; set; }
        public string campoParaUsoFuturo { get; set; }
        public string setor { get; set; }
        public string face { get; set; }
        public string subQuadranteRota { get; set; }
        public int sequencia { get; set; }
        public string tipoAgente { get; set; }
        public int codigoAgente { get; set; }
        public string isentouFaturaGrupoCalculo { get; set; }
        public string imprimiuComunicadoDebito { get; set; }
        public string imprimiuComunicadoConsumoAlterado { get; set; }
        public string imprimiuComunicadoQuitacaoAnual { get; set; }
        public string imprimiuComunicadoPorOcorrencia { get; set; }
        public string tipoRepasse { get; set; }
        public int codigoFonteAlternativa { get; set; }
        /// <summary>
        /// Longitude is declared before latitude; both are decimal, and no range is enforced.
        /// </summary>
        public decimal longitudeGPS { get; set; }
        public decimal latitudeGPS { get; set; }
        public int codigoTipoEntregaFatura { get; set; }
        public int creditoRemanescente { get; set; }
        public string linhaDigitavelCalculada { get; set; }
        public int consumoRealComDebitoConsumo { get; set; }
        /// <summary>
        /// prefixo and linha also appear at the end of D02 and D10, but not in D03.
        /// </summary>
        public string prefixo { get; set; }
        public int linha { get; set; }
    }

    /// <summary>
    /// Nothing here makes cliCodigo unique, so several instances may carry the same customer. The
    /// int codigo is a separate value from D01's string codigo.
    /// </summary>
    public class RegistroD02
    {
        public string cliCodigo { get; set; }
        public int codigo { get; set; }
        public int tipo { get; set; }
        public decimal valorCalculado { get; set; }
        public string descricaoServico { get; set; }
        public string stringEspecial { get; set; }
        public decimal valorRemanescenteDesconto { get; set; }
        public int identificadorControle { get; set; }
        public string prefixo { get; set; }
        public int linha { get; set; }
    }

    /// <summary>
    /// Unlike the other record shapes, this one has no prefixo or linha.
    /// </summary>
    public class RegistroD03
    {
        public string cliCodigo { get; set; }
        public int numeroMoradores { get; set; }
        public string rua { get; set; }
        public string numero { get; set; }
        public string complemento { get; set; }
        public string bairro { get; set; }
        public string nome { get; set; }
        public string numeroSerieHidrometro { get; set; }
        /// <summary>
        /// The five economiaCategoria slots line up by their numeric suffix with the tipoCategoria
        /// and subCategoria pairs declared below.
        /// </summary>
        public int economiaCategoria01 { get; set; }
        public int economiaCategoria02 { get; set; }
        public int economiaCategoria03 { get; set; }
        public int economiaCategoria04 { get; set; }
        public int economiaCategoria05 { get; set; }
        public string observacao { get; set; }
        public string telefone01 { get; set; }
        public string telefone02 { get; set; }
        public int tipoCategoria01 { get; set; }
        public int subCategoria01 { get; set; }
        public int tipoCategoria02 { get; set; }
        public int subCategoria02 { get; set; }
        public int tipoCategoria03 { get; set; }
        public int subCategoria03 { get; set; }
        public int tipoCategoria04 { get; set; }
        public int subCategoria04 { get; set; }
        public int tipoCategoria05 { get; set; }
        public int subCategoria05 { get; set; }
        public int ruaCodigo { get; set; }
        public int baiCodigo { get; set; }
        public string documento { get; set; }
        public string subQuadranteRota { get; set; }
        public int unidadeSequencia { get; set; }
        /// <summary>
        /// Identity documents are free strings, with no length or digit check.
        /// </summary>
        public string rg { get; set; }
        public string cpf { get; set; }
        public string cnpj { get; set; }
        public string localizacaoHidrometro { get; set; }
    }

    /// <summary>
    /// The date-time and both version values are kept as plain strings; leitura and ocorrencia are
    /// ints that default to 0 when unset.
    /// </summary>
    public class RegistroD10
    {
        public string cliCodigo { get; set; }
        public int leiCodigo { get; set; }
        public int tipoOperacao { get; set; }
        public string dataHoraOperacao { get; set; }
        public int leitura { get; set; }
        public int ocorrencia { get; set; }
        public decimal valorTotal { get; set; }
        public int consumoReal { get; set; }
        public int consumoFaturado { get; set; }
        public int consumoAlterado { get; set; }
        public string tempoProcessamentoImpressao { get; set; }
        public string versaoDesktop { get; set; }
        public string versaoColetor { get; set; }
        public string prefixo { get; set; }
        public int linha { get; set; }
    }

    /// <summary>
    /// Pairs a text value tab with an int count qte. An unset qte reads 0 and an unset tab reads
    /// null.
    /// </summary>
    public class RegistrosValidar
    {
        public string tab { get; set; }
        public int qte { get; set; }
    }
}
