/// <summary>
/// Describes one A05 code by its int Codigo, with int settings and string flags stored unparsed and
/// with no checks between them.
/// </summary>
public class RegistroA05ViewModel
{
    public int Codigo { get; set; }

    public string Descricao { get; set; }

    public string PermiteImpressaoConta { get; set; }

    public string ImprimeDescricaoConta { get; set; }

    public int TipoAcaoOcorrencia { get; set; }

    public int ConsumoFixoDeterminado { get; set; }

    public string DesconsideraLeitura { get; set; }

    public int CodigoValorFixoDeterminado { get; set; }

    public string PermiteCreditoConsumo { get; set; }

    public string GeraLeituraCalculada { get; set; }

    /// <summary>
    /// Int code kept beside TipoAcaoOcorrencia; when unset, both read as 0, which is also a
    /// valid-looking code.
    /// </summary>
    public int AcaoOcorrenciaAnterior { get; set; }

    public string ConsideraOcorrenciaSomenteCalculoImpressaoConta { get; set; }

    public string PermiteDigitarLeitura { get; set; }

    public string ExigeCapturarFoto { get; set; }

    public string ImprimeComunicadoSeparado { get; set; }

    public string GeraRepasse { get; set; }

    public string CalculaFaturaQuandoOcorrenciaBloquear { get; set; }

    public string GeraLeituraCalculadaConsumoMinimoQuandoConsumoMenorMinimo { get; set; }
}
