/// <summary>
/// Registro A17 - Debitos Cliente - Debitos
/// </summary>
public class RegistroA17ViewModel
{
    /// <summary>
    /// Client key as a string, the same type as CliCodigo in the other client records.
    /// </summary>
    public string CliCodigo { get; set; }

    public string DataVencimento { get; set; }

    /// <summary>
    /// This total is not computed from A18 detail rows here, so the two can disagree.
    /// </summary>
    public decimal ValorTotalDebitos { get; set; }

    public string CodigoBarras { get; set; }

    public string NumeroComunicado { get; set; }

    public string DataCorte { get; set; }

    public string ImprimeExtratoDebito { get; set; }

    public string ImprimeComunicadoDebito { get; set; }

    /// <summary>
    /// Named TxIdPixEstatico here but txIdEstaticoPix in A11, so mapping by name needs care.
    /// </summary>
    public string TxIdPixEstatico { get; set; }
}
