/// <summary>
/// Holds every per-client field of one A11 record in one flat object: location, address,
/// categories, readings, consumption bounds, billing data and many string flags. Codigo is a
/// string, the same type as the CliCodigo fields in the client-keyed records A12 to A25, and no
/// property checks another. Unset numbers read as 0 and unset strings as null. Dates, the reference
/// month and yes/no options are all stored unparsed as strings, so every conversion is left to the
/// code that consumes the object.
/// </summary>
public class RegistroA11ViewModel
{
    /// <summary>
    /// Kept as a string rather than a number, so leading zeros and non-digits are preserved: "0042"
    /// stays "0042".
    /// </summary>
    public string Codigo { get; set; }

    public string ExportacaoGrupo { get; set; }

    public string QuadranteZona { get; set; }

    public string SubQuadranteRota { get; set; }

    public string Setor { get; set; }

    public string Quadra { get; set; }

    public string SubQuadra { get; set; }

    public string Lote { get; set; }

    public string SubLote { get; set; }

    /// <summary>
    /// Long sequence number; nothing here keeps it unique across records.
    /// </summary>
    public long Sequencia { get; set; }

    public string CodigoLigacao { get; set; }

    public string DigitoLigacao { get; set; }

    public string Hidrometro { get; set; }

    public string SituacaoUsuario { get; set; }

    public string Servico { get; set; }

    public string Nome { get; set; }

    public string Documento { get; set; }

    public string NomeUsuario { get; set; }

    public string Rua { get; set; }

    public string Numero { get; set; }

    public string Complemento { get; set; }

    public string Bairro { get; set; }

    public string Cidade { get; set; }

    public string UF { get; set; }

    public string CEP { get; set; }

    /// <summary>
    /// Categories occupy five fixed slots of type, economy count and subcategory. An unused slot
    /// reads as 0, 0, 0, which looks the same as a filled slot holding zeros.
    /// </summary>
    public int TipoCategoria01 { get; set; }

    public int EconomiaCategoria01 { get; set; }

    public int SubCategoria01 { get; set; }

    public int TipoCategoria02 { get; set; }

    public int EconomiaCategoria02 { get; set; }

    public int SubCategoria02 { get; set; }

    public int TipoCategoria03 { get; set; }

    public int EconomiaCategoria03 { get; set; }

    public int SubCategoria03 { get; set; }

    public int TipoCategoria04 { get; set; }

    public int EconomiaCategoria04 { get; set; }

    public int SubCategoria04 { get; set; }

    public int TipoCategoria05 { get; set; }

    public int EconomiaCategoria05 { get; set; }

    public int SubCategoria05 { get; set; }

    public long LeituraAnterior { get; set; }

    public int CodigoOcorrenciaAnterior { get; set; }

    /// <summary>
    /// Nothing here enforces ConsumoMinimo ≤ ConsumoMedio ≤ ConsumoMaximo.
    /// </summary>
    public long ConsumoMinimo { get; set; }

    public long ConsumoMaximo { get; set; }

    public long ConsumoMedio { get; set; }

    /// <summary>
    /// Both rates are decimals and default to 0, so an unset rate applies no charge when
    /// multiplied.
    /// </summary>
    public decimal AliquotaICMS { get; set; }

    public decimal AliquotaFISAN { get; set; }

    public int TipoServico { get; set; }

    public string UtilizaDebitoAutomatico { get; set; }

    public string NumeroAtendimentoInternet { get; set; }

    public string NumeroFatura { get; set; }

    public string CodigoBarras { get; set; }

    /// <summary>
    /// Stored as raw strings in whatever format the source supplies; no date parsing happens here.
    /// </summary>
    public string DataVencimento { get; set; }

    public string MesAnoReferenciaFatura { get; set; }

    public string DataLeituraAnterior { get; set; }

    public string DataProximaLeitura { get; set; }

    public string Vazao { get; set; }

    public string Diametro { get; set; }

    public string AreaConstruida { get; set; }

    public string DataInstalacao { get; set; }

    public string Excecao { get; set; }

    public int TipoCalculo { get; set; }

    public int TipoAplicacaoTabela { get; set; }

    public int TipoCobrancaEsgoto { get; set; }

    /// <summary>
    /// Decimal percentage next to the int TipoCobrancaEsgoto; the pairing between them is not
    /// enforced.
    /// </summary>
    public decimal PercCobrancaEsgoto { get; set; }

    public long NumeroDigitoHidrometro { get; set; }

    public decimal ValorConsumoEstimadoAgua { get; set; }

    public decimal ValorConsumoEstimadoEsgoto { get; set; }

    public long ConsumoEstimado { get; set; }

    public string ImprimeSomenteConsumo { get; set; }

    public string ContaRetida { get; set; }

    public string NaoImprimeConta { get; set; }

    public int ResCodigo { get; set; }

    public string Observacao { get; set; }

    /// <summary>
    /// Credit and debit consumption are separate longs, and any netting of the two happens
    /// elsewhere.
    /// </summary>
    public long ConsumoCredito { get; set; }

    public long ConsumoDebito { get; set; }

    public string IsentaEsgotoTarifaMinima { get; set; }

    public string CampoLivre { get; set; }

    public int NumeroMoradores { get; set; }

    public string CalculaConsumoEstimado { get; set; }

    public string GeraAltoConsumo { get; set; }

    /// <summary>
    /// A second set of bounds parallel to ConsumoMinimo, ConsumoMedio and ConsumoMaximo, with the
    /// same long type and no checks.
    /// </summary>
    public long ConsumoMinimoElevado { get; set; }

    public long ConsumoMedioElevado { get; set; }

    public long ConsumoMaximoElevado { get; set; }

    public string UtilizaCalculoProporcional { get; set; }

    public string DataCorte { get; set; }

    public string DataReligacao { get; set; }

    public string Telefone01 { get; set; }

    public string Telefone02 { get; set; }

    public string ImprimeContaUnicaCondominio { get; set; }

    public string UtilizaGrupoCalculo { get; set; }

    public string CalculaTipoAcaoOcorrenciaAnterior { get; set; }

    public int RuaCodigo { get; set; }

    public int BaiCodigo { get; set; }

    public string ContaUnificada { get; set; }

    public string UtilizaTarifaEspecialConsumoMinimo { get; set; }

    public string VinculadoLigacaoMestre { get; set; }

    public string CodigoSequenciaQuebrada { get; set; }

    public string RoteirizacaoEspecial { get; set; }

    public string EnderecoEspecial { get; set; }

    public string CobraSomenteEsgotoExcecao { get; set; }

    public string EnderecoEntrega { get; set; }

    public string NumeroDocumentoReferenciaBoleto { get; set; }

    public string NossoNumeroBoleto { get; set; }

    public string CampoFuturo { get; set; }

    public string Face { get; set; }

    public string CampoReservadoExclusivamenteExportacaoMultiplosArquivosReader { get; set; }

    public long ConsumoMedioAlternativo { get; set; }

    public long LimiteConsumoCobrado { get; set; }

    public string ImprimeComunicadoQuitacaoAnualDebito { get; set; }

    public string ClienteComIsencaoAgua { get; set; }

    public string ClienteComIsencaoEsgoto { get; set; }

    public string UtilizaLeituraPorTelemetria { get; set; }

    public string CalculaFaturaSemImpressao { get; set; }

    /// <summary>
    /// RG, CPF and CNPJ are independent strings, so any, all or none may be set.
    /// </summary>
    public string RG { get; set; }

    public string CPF { get; set; }

    public string CNPJ { get; set; }

    public long CodigoEquipamentoRadioTelemetria { get; set; }

    public string VinculadoLigacaoPrincipalPoco { get; set; }

    public string IsentaAguaEsgotoCreditoMaiorIgualConsumo { get; set; }

    public string LocalizacaoHidrometro { get; set; }

    public long ConsumoFixo { get; set; }

    public string NumeroAtendimentoInternetAlternativo { get; set; }

    public string TipoDeClassificacaoDeHidrometro { get; set; }

    public string VinculadoLigacaoCota { get; set; }

    /// <summary>
    /// Both factors default to 0, so code that multiplies by an unset factor gets 0. For example,
    /// 15 × 0 = 0.
    /// </summary>
    public decimal FatorConversao { get; set; }

    public decimal FatorCorrecao { get; set; }

    public string txIdEstaticoPix { get; set;  }

    public string txIdDinamicoPix { get; set; }
    public string informacoesAdicionaisPix { get; set;  }
}
