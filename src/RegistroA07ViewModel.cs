/// <summary>
/// One A07 analysis entry linked by the int ReservatorioCodigo, with most values stored as strings.
/// </summary>
public class RegistroA07ViewModel
{
    public int ReservatorioCodigo { get; set; }

    public string DescricaoParametroAnalise { get; set; }

    public string UnidadeParametro { get; set; }

    public string ReferenciaParametro { get; set; }

    /// <summary>
    /// Both dates are strings, so parsing and ordering the analysis period is left to callers.
    /// </summary>
    public string DataInicialAnalise { get; set; }

    public string DataFinalAnalise { get; set; }

    public int QuantidadeAnalise { get; set; }

    public string ResultadoAnalise { get; set; }

    public string Observacoes { get; set; }

    /// <summary>
    /// Minimum and maximum are text, so comparing them as strings can misorder numbers: "9" sorts
    /// after "10".
    /// </summary>
    public string ValorMinimo { get; set; }

    public string ValorMaximo { get; set; }

    /// <summary>
    /// The six sample counts are strings, unlike the int QuantidadeAnalise fields.
    /// </summary>
    public string QuantidadeAmostraPrevistaTratamento { get; set; }

    public string QuantidadeAmostraRealizadaTratamento { get; set; }

    public string QuantidadeAmostraForaPadraoTratamento { get; set; }

    public string QuantidadeAmostraPrevistaDistribuicao { get; set; }

    public string QuantidadeAmostraRealizadaDistribuicao { get; set; }

    public string QuantidadeAmostraForaPadraoDistribuicao { get; set; }

    public int QuantidadeAnaliseElevado { get; set; }
}
