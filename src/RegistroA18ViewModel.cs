/// <summary>
/// Registro A18 - Debitos Cliente - Detalhamento de Debitos
/// </summary>
public class RegistroA18ViewModel
{
    /// <summary>
    /// String client key, the same type as in the other client records.
    /// </summary>
    public string CliCodigo { get; set; }

    public string MesAnoReferenciaDebito { get; set; }

    public string DataVencimentoDebito { get; set; }

    /// <summary>
    /// Each row carries one decimal amount, and no running total is kept here.
    /// </summary>
    public decimal ValorDebito { get; set; }

    public string CobraImprimeDebito { get; set; }

    /// <summary>
    /// Installment identifier and description are free strings, and nothing checks that they match.
    /// </summary>
    public string IdentificadorParcelaDebito { get; set; }

    public string ImprimeDebitoComunicadoDebito { get; set; }

    public string ImprimeDebitoExtratoDebito { get; set; }

    public string DescricaoParcelaDebito { get; set; }

    /// <summary>
    /// Date kept as a string, like DataCorte in A11 and A17.
    /// </summary>
    public string DataCorte { get; set; }
}
