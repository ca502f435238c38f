/// <summary>
/// A per-client limit for one service, with a decimal value or percentage.
/// </summary>
public class RegistroA15ViewModel
{
    public string CliCodigo { get; set; }

    public int ServCodigo { get; set; }

    public long ConsumoLimiteSuperior { get; set; }

    public decimal ValorPercentual { get; set; }
}
