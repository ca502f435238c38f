/// <summary>
/// Pairs an int code with its description.
/// </summary>
public class RegistroA09ViewModel
{
    public int Codigo { get; set; }

    public string Descricao { get; set; }
}
