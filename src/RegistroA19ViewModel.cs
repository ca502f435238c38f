/// <summary>
/// Per-client configuration that pairs CodigoServicoAguaEsgoto and CodigoServicoOutrosServicos each
/// with its own description, plus int type selectors and one string flag.
/// </summary>
public class RegistroA19ViewModel
{
    public string CliCodigo { get; set; }

    public int TipoConfiguracao { get; set; }

    public int TipoCobranca { get; set; }

    public int CodigoServicoAguaEsgoto { get; set; }
    public string DescricaoServicoAguaEsgoto { get; set; }

    public int CodigoServicoOutrosServicos { get; set; }
    public string DescricaoOutrosServicos { get; set; }
    public string ImprimeDependenteAtoLeitura { get; set; }

}
