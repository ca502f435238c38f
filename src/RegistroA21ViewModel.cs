/// <summary>
/// One dated entry per client; the reference, due and payment dates are unparsed strings.
/// </summary>
public class RegistroA21ViewModel
{
    public string CliCodigo { get; set; }

    public string MesAnoReferencia { get; set; }

    public string DataVencimento { get; set; }

    public string DataPagamento { get; set; }

    public string Descricao { get; set; }
}
