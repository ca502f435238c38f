/// <summary>
/// Links a master client code to a dependent one with an int situation type.
/// </summary>
public class RegistroA20ViewModel
{
    public string CliCodigoMestre { get; set; }

    public string CliCodigoDependente { get; set; }

    public int TipoSituacaoDependente { get; set; }
}
