/// <summary>
/// A rate per client and code, with a decimal PercentualAliquota and one string flag for each
/// charge it may apply to.
/// </summary>
public class RegistroA22ViewModel
{
    public string CliCodigo { get; set; }

    public int Codigo { get; set; }

    public string Descricao { get; set; }

    public decimal PercentualAliquota { get; set; }

    /// <summary>
    /// Each IncideSobre flag is a separate string, and nothing restricts its values or requires any
    /// of them to be set.
    /// </summary>
    public string IncideSobreTarifaAgua { get; set; }

    public string IncideSobreTarifaEsgoto { get; set; }

    public string IncideSobreTarifaJuroMulta { get; set; }

    public string IncideSobreTarifaCobrança { get; set; }

    public string IncideSobreTarifaParcelamentoMaterial { get; set; }

    public string IncideSobreTarifaParcelamentoLigacao { get; set; }

    public string IncideSobreTarifaColetaLixo { get; set; }

    public string IncideSobreTarifaParcelamentoFatura { get; set; }

    public string IncideSobreTarifaRestituicao { get; set; }
}
