/// <summary>
/// Links CliCodigoLigacaoPrincipal to CliCodigoLigacaoPoco for one service. CodigoServico is a long
/// here, unlike the int service codes elsewhere.
/// </summary>
public class RegistroA24ViewModel
{
    public string CliCodigoLigacaoPrincipal { get; set; }

    public string CliCodigoLigacaoPoco { get; set; }

    public long CodigoServico { get; set; }

    public string DescricaoServico { get; set; }

    public decimal ValorPercentual { get; set; }
}
