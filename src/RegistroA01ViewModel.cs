/// <summary>
/// Holds one A01 set of options as public auto-properties with no validation. Unset ints and
/// decimals read as 0 and unset strings as null, so a caller cannot tell a missing number from a
/// real zero. Yes/no options are kept as strings, and their parsing is left to whoever reads them.
/// </summary>
public class RegistroA01ViewModel
{
    public int TipoCategoriaPrioritaria01 { get; set; }

    public int TipoCategoriaPrioritaria02 { get; set; }

    public int TipoCategoriaPrioritaria03 { get; set; }

    public int TipoCategoriaPrioritaria04 { get; set; }

    public int TipoCategoriaPrioritaria05 { get; set; }

    public string ImprimeContaDescontoTotal { get; set; }

    public int TipoAcaoOcorrencia { get; set; }

    public string TipoTransmissao { get; set; }

    public string DescricaoAgua { get; set; }

    public string DescricaoEsgoto { get; set; }

    public string DescricaoTBOAgua { get; set; }

    public string DescricaoTBOEsgoto { get; set; }

    public string ImprimeTBOUnificada { get; set; }

    public string OmitirConsumoFaturaTarifaMinima { get; set; }

    public decimal ValorMinimoConta { get; set; }

    public string ImprimeAguaEsgotoIsento { get; set; }

    public string ImprimeCodigoBarras { get; set; }

    public string TipoAcaoFaixaConsumo { get; set; }

    /// <summary>
    /// With LimiteSuperiorFaixa and Percentual this forms one range, and nothing here checks that
    /// the lower limit stays at or below the upper one.
    /// </summary>
    public long LimiteInferiorFaixa { get; set; }

    public long LimiteSuperiorFaixa { get; set; }

    public decimal Percentual { get; set; }

    public int TipoCodigoBarras { get; set; }

    public string PermiteReimpressaoConta { get; set; }

    public string ImprimeMensagemAdicionalConta { get; set; }
    public string ImprimeServicoAguaEsgotoUnificado { get; set; }
    public string DescricaoAguaEsgotoUnificada { get; set; }
}
