/// <summary>
/// One category share of a client. FracaoCategoria is a decimal, and nothing here checks that a
/// client's fractions add up to a whole.
/// </summary>
public class RegistroA16ViewModel
{
    public string CliCodigo { get; set; }

    public int TipoCategoria { get; set; }

    public int SubCategoria { get; set; }

    public decimal FracaoCategoria { get; set; }

    public string CobraEsgotoCategoria { get; set; }

    public int TipoCobrancaEsgoto { get; set; }

    public decimal PercCobrancaEsgoto { get; set; }

    public int TipoDescontoFaixa { get; set; }

    public int TipoAcaoPrimeiraFaixa { get; set; }

    /// <summary>
    /// String flag, paired with the int TipoCriterioFaturaIsenta below.
    /// </summary>
    public string IsentaFaturaTarifaMinima { get; set; }

    public string ImprimeFaturaIsenta { get; set; }

    public int TipoCriterioFaturaIsenta { get; set; }
}
