/// <summary>
/// One tariff row keyed by Categoria, Subcategoria and TipoServico. No field links rows or orders
/// them, so grouping them and sorting by ConsumoLimiteSuperior falls to the code that reads them.
/// </summary>
public class RegistroA04ViewModel
{
    public int Categoria { get; set; }

    public int Subcategoria { get; set; }

    public int TipoServico { get; set; }

    public long ConsumoLimiteSuperior { get; set; }

    public decimal Valor { get; set; }

    public decimal Desconto { get; set; }

    public decimal ValorTarifaEspecialMinima { get; set; }

    public decimal ValorFixo { get; set; }

    public decimal ValorFixoFaixasAnteriores { get; set; }

    public string CalculaConsumoProximaFaixaComoExcedente { get; set; }
}
