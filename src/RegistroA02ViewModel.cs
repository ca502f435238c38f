/// <summary>
/// Carries one message line, located by TipoMensagem and NumeroLinha.
/// </summary>
public class RegistroA02ViewModel
{
    public int TipoMensagem { get; set; }

    public int NumeroLinha { get; set; }
    public string LinhaMensagem { get; set; }
}
