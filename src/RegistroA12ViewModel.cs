/// <summary>
/// Describes one service for a client, keyed by CliCodigo and Codigo. It combines int selectors
/// (Tipo, TipoAplicacao, TipoValor) with a decimal amount and many string flags. No property
/// constrains another, so every rule about how they combine lives in the code that reads the
/// object.
/// </summary>
public class RegistroA12ViewModel
{
    public string CliCodigo { get; set; }

    public int Codigo { get; set; }

    public string DescricaoServico { get; set; }

    public int Tipo { get; set; }

    public int TipoAplicacao { get; set; }

    public int TipoValor { get; set; }

    /// <summary>
    /// One decimal covers both readings its name allows; nothing here ties its meaning to
    /// TipoValor.
    /// </summary>
    public decimal ValorPercentualConsumo { get; set; }

    public string ImprimeServicoDiscriminado { get; set; }

    public string ServicoVinculado { get; set; }

    public string ConsideraServicoCalculoPercentualTotalConta { get; set; }

    public string ConsideraServicoCalculoEsgotoGrupoCalculo { get; set; }

    public string FaturaValorOutrosServicosMaiorZero { get; set; }

    public string StringEspecial { get; set; }

    public string ConsideraServicoCalculoTotalConta { get; set; }

    public string CobraServicoVinculadoValorServicosIgualA0 { get; set; }

    public string CampoReservadoExclusivamenteExportacaoMultiplosArquivosReader { get; set; }

    /// <summary>
    /// Defaults to 0, so code applying this cap cannot tell an unset cap from a real zero one.
    /// </summary>
    public decimal ValorMaximoAcrescimoDesconto { get; set; }

    public string UtilizaDescontoCalculoValorMinimo { get; set; }

    public int TipoServicoImposto { get; set; }

    public string DesconsideraCobrancaQuandoConsumoMenorTarifaMinima { get; set; }

    /// <summary>
    /// Long limit with no link enforced to the flag below it.
    /// </summary>
    public long ConsumoLimite { get; set; }

    public string CobraServicoApenasQuandoHouverLeituraDigitada { get; set; }
}
