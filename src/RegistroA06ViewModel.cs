/// <summary>
/// Holds an int code with a description and header and footer text.
/// </summary>
public class RegistroA06ViewModel
{

    public int Codigo { get; set; }

    public string Descricao { get; set; }

    public string Cabecalho { get; set; }

    public string Rodape { get; set; }

}
