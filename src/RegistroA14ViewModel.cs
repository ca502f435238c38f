/// <summary>
/// One line of a client's consumption history. Ordering has to rely on NumeroLinha, because the
/// reference month is a string.
/// </summary>
public class RegistroA14ViewModel
{
    public string CliCodigo { get; set; }

    public int NumeroLinha { get; set; }

    public string MesAnoReferenciaFatura { get; set; }

    public long ConsumoMes { get; set; }

    public int NumeroDiasConsumoMes { get; set; }

    public decimal MediaConsumoDia { get; set; }

    public int CodigoOcorrencia { get; set; }

    public string SituacaoLeitura { get; set; }

    public long LeituraAnterior { get; set; }

    public string DataPagamentoFatura { get; set; }

    /// <summary>
    /// ConsumoFaturado is int while ConsumoMes is long, so copying between them needs a cast.
    /// </summary>
    public int ConsumoFaturado { get; set; }
}
