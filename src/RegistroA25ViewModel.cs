/// <summary>
/// Links a principal and a dependent client with an int TipoCota and a long Consumo.
/// </summary>
public class RegistroA25ViewModel
{
    public string CliCodigoCotaPrincipal { get; set; }

    public string CliCodigoCotaDependente { get; set; }

    public int TipoCota { get; set; }

    public long Consumo { get; set; }
}
