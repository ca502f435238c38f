/// <summary>
/// A client-specific message line keyed by CliCodigo, Tipo and NumeroLinha.
/// </summary>
public class RegistroA13ViewModel
{
    public string CliCodigo { get; set; }

    public int Tipo { get; set; }
    public int NumeroLinha { get; set; }
    public string LinhaMensagem { get; set; }
}
