/// <summary>
/// Ties an int code to a category type and subcategory with one decimal value.
/// </summary>
public class RegistroA08ViewModel
{
    public int Codigo { get; set; }

    public int CatTipo { get; set; }

    public int CatSubCategoria { get; set; }

    public decimal Valor { get; set; }
}
