/// <summary>
/// One category entry with decimal rates; Categoria is a string here, though A04 types it as int.
/// </summary>
public class RegistroA03ViewModel
{
    public string Categoria { get; set; }

    public int Subcategoria { get; set; }

    public decimal TBOAgua { get; set; }

    public decimal TBOEsgoto { get; set; }
    public string Descricao { get; set; }
    public string Abreviacao { get; set; }

    public decimal tbdLixo { get; set; }
}
