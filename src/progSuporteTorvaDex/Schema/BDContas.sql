-- Tables of the BDContas database that the program's jobs use (T-SQL, applied through the SQL Server stand-in).
-- Each statement ends with a line that holds only GO.

-- Shared: control table, SQL queue, PIX bill rows (actions -1, 0, 17, 18)
CREATE TABLE CONTROLETELAS (
    Sistema VARCHAR(50),
    Tela VARCHAR(50),
    Indice INT,
    Valor VARCHAR(MAX)
)
GO
CREATE TABLE tbProgSuporteTorvaDexFilaSQL (
    idProgSuporteTorvaDexFilaSQL INT IDENTITY(1,1) PRIMARY KEY,
    dsComando VARCHAR(MAX),
    dtInclusao DATETIME,
    dtExecucao DATETIME NULL,
    dsMensagemErroExecucao VARCHAR(MAX) NULL
)
GO
CREATE TABLE ESPELHO_CONTA (
    cod_ligacao INT,
    data_ref INT,
    tipo_conta INT,
    indice_conta INT,
    Cod_cliente INT,
    valor_conta DECIMAL(12,2),
    InfoAdicPIX VARCHAR(72),
    TxIDEstatico VARCHAR(25),
    QRCode VARCHAR(MAX),
    imgQRCode VARBINARY(MAX)
)
GO
CREATE TABLE CONTAARRASTE (
    cod_ligacao INT,
    data_proc INT,
    tipo INT,
    indice INT,
    vr_contaarraste DECIMAL(12,2),
    InfoAdicPIX VARCHAR(72),
    TxIDEstatico VARCHAR(25),
    QRCode VARCHAR(MAX),
    imgQRCode VARBINARY(MAX)
)
GO
CREATE TABLE DA_ESPELHO_CONTA (
    cod_ligacao INT,
    data_proc INT,
    tipoCTa INT,
    indice INT,
    Cod_cliente INT,
    valor DECIMAL(12,2),
    InfoAdicPIX VARCHAR(72),
    TxIDEstatico VARCHAR(25),
    QRCode VARCHAR(MAX),
    imgQRCode VARBINARY(MAX)
)
GO


-- Executed work orders and photos (actions 3, 13, 16, 19)
CREATE TABLE GET_WEBAPI_INOVACAO (
    CodBusca INT,
    linha VARCHAR(MAX),
    D VARCHAR(2),
    Lote VARCHAR(20),
    situacao INT,
    numOs INT,
    anoOs INT
)
GO


-- Work orders (actions 10, 11, 12, 20)
-- VW_USUARIO_CLIENTE and VW_USUARIO_CLIENTE_LEITURA are views of the customers database, here tables with
-- the columns the jobs read (the latter also with those of the reading grids).
CREATE TABLE VW_USUARIO_CLIENTE (
    cod_ligacao INT,
    nome VARCHAR(100),
    end_imo INT,
    num_imo VARCHAR(10),
    compl_imo VARCHAR(50),
    quadrante_zona INT,
    sub_quadrante_rota INT,
    setor INT,
    quadra INT,
    sub_quadra INT,
    lote INT,
    sub_lote INT,
    CadSetor VARCHAR(10),
    CadQuadra VARCHAR(10),
    CadSubQuadra VARCHAR(10),
    CadLote VARCHAR(10),
    CadSubLote VARCHAR(10),
    sequencia INT,
    economia_dom INT,
    economia_com INT,
    economia_ind INT,
    economia_pub INT,
    economia_out INT,
    telefone VARCHAR(20),
    hidrometro VARCHAR(20),
    Situacao VARCHAR(1),
    dt_ligacao_h VARCHAR(10),
    area_construida DECIMAL(10,2),
    servico INT,
    cons_medio INT,
    leitura14 VARCHAR(30)
)
GO
CREATE TABLE VW_USUARIO_CLIENTE_LEITURA (
    cod_ligacao INT,
    quadrante_zona INT,
    sub_quadrante_rota INT,
    setor INT,
    quadra INT,
    sub_quadra INT,
    lote INT,
    sub_lote INT,
    sequencia INT,
    hidrometro VARCHAR(20),
    leitura8 VARCHAR(30),
    leitura9 VARCHAR(30),
    leitura10 VARCHAR(30),
    leitura11 VARCHAR(30),
    leitura12 VARCHAR(30),
    leitura13 VARCHAR(30),
    leitura14 VARCHAR(30)
)
GO
CREATE TABLE rota_leitura (
    quadrante_zona INT,
    sub_quadrante_rota INT,
    setor INT,
    quadra INT,
    grade INT,
    seq_grade INT
)
GO
CREATE TABLE LEITURA_E_OUTROS (
    cod_ligacao INT,
    cod_servico INT,
    situacao VARCHAR(1),
    data_leitura DATETIME,
    leitura INT
)
GO
CREATE TABLE LOGRADOURO (
    cod_logradouro INT,
    tipo VARCHAR(10),
    nome_logradouro VARCHAR(100),
    cod_bairro INT,
    cep VARCHAR(9),
    setor VARCHAR(10),
    valor_m2 DECIMAL(12,2)
)
GO
CREATE TABLE BAIRRO (
    cod_bairro INT,
    nome_bairro VARCHAR(60),
    cod_localidade INT
)
GO
CREATE TABLE LOCALIDADE (
    cod_localidade INT,
    nome_localidade VARCHAR(60),
    cod_municipio INT
)
GO
CREATE TABLE MUNICIPIO (
    cod_municipio INT,
    nome_municipio VARCHAR(60),
    uf VARCHAR(2)
)
GO
CREATE TABLE materialrederamal (
    codigo INT,
    tipo INT,
    descricao VARCHAR(60)
)
GO
CREATE TABLE tipo_corte (
    cod_tipocorte INT,
    Descricao VARCHAR(60)
)
GO
CREATE TABLE Hidrometro (
    Hidrometro VARCHAR(20),
    QtdeDigitos INT
)
GO
CREATE TABLE ocorrencias (
    cod_ocorrencia INT,
    descricao VARCHAR(60),
    ViradaHidr VARCHAR(1),
    hidrInvertido VARCHAR(1)
)
GO
CREATE TABLE DadosAdicionaisUsuarioLayout (
    indice INT,
    titulocampo VARCHAR(60),
    tipodados VARCHAR(30),
    itenscaixaopcao VARCHAR(500),
    tamanho INT,
    ordemvisualizacao INT
)
GO
CREATE TABLE DadosAdicionaisUsuario02 (
    cod_ligacao INT,
    lado_rede_agua VARCHAR(1),
    Loc_Rede_Agua INT,
    extensao_rede_agua DECIMAL(10,2),
    profundidade_rede_agua DECIMAL(10,2),
    Diametro_rede_agua DECIMAL(10,2),
    Cod_RedeMat_Agua INT,
    lado_ramal_agua VARCHAR(1),
    ref_ramal_agua VARCHAR(20),
    extensao_ramal_agua DECIMAL(10,2),
    profundidade_ramal_agua DECIMAL(10,2),
    Diametro_ramal_agua DECIMAL(10,2),
    Cod_RamalMat_Agua INT,
    lado_rede_esgoto VARCHAR(1),
    Loc_Rede_Esgo INT,
    extensao_rede_esgoto DECIMAL(10,2),
    profundidade_rede_esgoto DECIMAL(10,2),
    Diametro_rede_esgoto DECIMAL(10,2),
    Cod_RedeMat_Esgo INT,
    lado_ramal_esgoto VARCHAR(1),
    ref_ramal_esgoto VARCHAR(20),
    extensao_ramal_esgoto DECIMAL(10,2),
    profundidade_ramal_esgoto DECIMAL(10,2),
    Diametro_ramal_esgoto DECIMAL(10,2),
    Cod_RamalMat_Esgo INT
)
GO


-- Reading grids and readings (actions 7, 8, 15)
-- vw_usuario_cliente_leitura and rota_leitura are in the work orders' section above.
CREATE TABLE GradeLeit (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    Cod_leiturista INT,
    NomeArquivo VARCHAR(100),
    Dt_Envio DATETIME,
    Dt_Retorno DATETIME,
    Dt_Cancelamento DATETIME,
    Observacao VARCHAR(255),
    Situacao INT,
    Arquivo NVARCHAR(MAX),
    ArquivoRet NVARCHAR(MAX)
)
GO
CREATE TABLE GradeLeit_Log (
    CodGradeLeituraLog INT,
    Linha INT,
    IdMaquina NVARCHAR(50),
    Grade INT,
    Data_ref NVARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    DataEvento DATETIME,
    TipoEvento INT,
    Mensagem NVARCHAR(MAX),
    Operador NVARCHAR(50),
    Operacao INT
)
GO
CREATE TABLE GradeLeit_A01 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    TipoCategoriaPrioritaria01 INT,
    TipoCategoriaPrioritaria02 INT,
    TipoCategoriaPrioritaria03 INT,
    TipoCategoriaPrioritaria04 INT,
    TipoCategoriaPrioritaria05 INT,
    ImprimeContaDescontoTotal VARCHAR(100),
    TipoAcaoOcorrencia INT,
    TipoTransmissao VARCHAR(100),
    DescricaoAgua VARCHAR(255),
    DescricaoEsgoto VARCHAR(255),
    DescricaoTBOAgua VARCHAR(255),
    DescricaoTBOEsgoto VARCHAR(255),
    ImprimeTBOUnificada VARCHAR(100),
    OmitirConsumoFaturaTarifaMinima VARCHAR(100),
    ValorMinimoConta DECIMAL(18,4),
    ImprimeAguaEsgotoIsento VARCHAR(100),
    ImprimeCodigoBarras VARCHAR(100),
    TipoAcaoFaixaConsumo VARCHAR(100),
    LimiteInferiorFaixa BIGINT,
    LimiteSuperiorFaixa BIGINT,
    Percentual DECIMAL(18,4),
    TipoCodigoBarras INT,
    PermiteReimpressaoConta VARCHAR(100),
    ImprimeMensagemAdicionalConta VARCHAR(100),
    ImprimeServicoAguaEsgotoUnificado VARCHAR(100),
    DescricaoAguaEsgotoUnificada VARCHAR(255)
)
GO
CREATE TABLE GradeLeit_A02 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    TipoMensagem INT,
    NumeroLinha INT,
    LinhaMensagem VARCHAR(255)
)
GO
CREATE TABLE GradeLeit_A03 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    Categoria VARCHAR(100),
    Subcategoria INT,
    TBOAgua DECIMAL(18,4),
    TBOEsgoto DECIMAL(18,4),
    Descricao VARCHAR(255),
    Abreviacao VARCHAR(100),
    tbdLixo DECIMAL(18,4)
)
GO
CREATE TABLE GradeLeit_A04 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    Categoria INT,
    Subcategoria INT,
    TipoServico INT,
    ConsumoLimiteSuperior BIGINT,
    Valor DECIMAL(18,4),
    Desconto DECIMAL(18,4),
    ValorTarifaEspecialMinima DECIMAL(18,4),
    ValorFixo DECIMAL(18,4),
    ValorFixoFaixasAnteriores DECIMAL(18,4),
    CalculaConsumoProximaFaixaComoExcedente VARCHAR(100)
)
GO
CREATE TABLE GradeLeit_A05 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    Codigo INT,
    Descricao VARCHAR(255),
    PermiteImpressaoConta VARCHAR(100),
    ImprimeDescricaoConta VARCHAR(255),
    TipoAcaoOcorrencia INT,
    ConsumoFixoDeterminado INT,
    DesconsideraLeitura VARCHAR(100),
    CodigoValorFixoDeterminado INT,
    PermiteCreditoConsumo VARCHAR(100),
    GeraLeituraCalculada VARCHAR(100),
    AcaoOcorrenciaAnterior INT,
    ConsideraOcorrenciaSomenteCalculoImpressaoConta VARCHAR(100),
    PermiteDigitarLeitura VARCHAR(100),
    ExigeCapturarFoto VARCHAR(100),
    ImprimeComunicadoSeparado VARCHAR(100),
    GeraRepasse VARCHAR(100),
    CalculaFaturaQuandoOcorrenciaBloquear VARCHAR(100),
    GeraLeituraCalculadaConsumoMinimoQuandoConsumoMenorMinimo VARCHAR(100)
)
GO
CREATE TABLE GradeLeit_A06 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    Codigo INT,
    Descricao VARCHAR(255),
    Cabecalho VARCHAR(255),
    Rodape VARCHAR(255)
)
GO
CREATE TABLE GradeLeit_A07 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    ReservatorioCodigo INT,
    DescricaoParametroAnalise VARCHAR(255),
    UnidadeParametro VARCHAR(100),
    ReferenciaParametro VARCHAR(100),
    DataInicialAnalise VARCHAR(10),
    DataFinalAnalise VARCHAR(10),
    QuantidadeAnalise INT,
    ResultadoAnalise VARCHAR(100),
    Observacoes VARCHAR(255),
    ValorMinimo VARCHAR(100),
    ValorMaximo VARCHAR(100),
    QuantidadeAmostraPrevistaTratamento VARCHAR(100),
    QuantidadeAmostraRealizadaTratamento VARCHAR(100),
    QuantidadeAmostraForaPadraoTratamento VARCHAR(100),
    QuantidadeAmostraPrevistaDistribuicao VARCHAR(100),
    QuantidadeAmostraRealizadaDistribuicao VARCHAR(100),
    QuantidadeAmostraForaPadraoDistribuicao VARCHAR(100),
    QuantidadeAnaliseElevado INT
)
GO
CREATE TABLE GradeLeit_A08 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    Codigo INT,
    CatTipo INT,
    CatSubCategoria INT,
    Valor DECIMAL(18,4)
)
GO
CREATE TABLE GradeLeit_A09_A10 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    TipoTabela INT,
    Codigo INT,
    Descricao VARCHAR(255)
)
GO
CREATE TABLE GradeLeit_A11 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    Codigo INT,
    ExportacaoGrupo VARCHAR(100),
    QuadranteZona VARCHAR(100),
    SubQuadranteRota VARCHAR(100),
    Setor VARCHAR(100),
    Quadra VARCHAR(100),
    SubQuadra VARCHAR(100),
    Lote VARCHAR(100),
    SubLote VARCHAR(100),
    Sequencia INT,
    CodigoLigacao VARCHAR(100),
    DigitoLigacao VARCHAR(100),
    Hidrometro VARCHAR(100),
    SituacaoUsuario VARCHAR(100),
    Servico VARCHAR(100),
    Nome VARCHAR(255),
    Documento VARCHAR(100),
    NomeUsuario VARCHAR(255),
    Rua VARCHAR(255),
    Numero VARCHAR(100),
    Complemento VARCHAR(100),
    Bairro VARCHAR(100),
    Cidade VARCHAR(100),
    UF VARCHAR(100),
    Cep VARCHAR(100),
    TipoCategoria01 INT,
    EconomiaCategoria01 INT,
    SubCategoria01 INT,
    TipoCategoria02 INT,
    EconomiaCategoria02 INT,
    SubCategoria02 INT,
    TipoCategoria03 INT,
    EconomiaCategoria03 INT,
    SubCategoria03 INT,
    TipoCategoria04 INT,
    EconomiaCategoria04 INT,
    SubCategoria04 INT,
    TipoCategoria05 INT,
    EconomiaCategoria05 INT,
    SubCategoria05 INT,
    LeituraAnterior INT,
    CodigoOcorrenciaAnterior INT,
    ConsumoMinimo INT,
    ConsumoMaximo INT,
    ConsumoMedio INT,
    AliquotaICMS DECIMAL(18,4),
    AliquotaFISAN DECIMAL(18,4),
    TipoServico INT,
    UtilizaDebitoAutomatico VARCHAR(100),
    NumeroAtendimentoInternet VARCHAR(100),
    NumeroFatura VARCHAR(100),
    CodigoBarras VARCHAR(100),
    DataVencimento VARCHAR(10),
    MesAnoReferenciaFatura VARCHAR(100),
    DataLeituraAnterior VARCHAR(10),
    DataProximaLeitura VARCHAR(10),
    Vazao VARCHAR(100),
    Diametro VARCHAR(100),
    AreaConstruida VARCHAR(100),
    DataInstalacao VARCHAR(10),
    Excecao VARCHAR(100),
    TipoCalculo INT,
    TipoAplicacaoTabela INT,
    TipoCobrancaEsgoto INT,
    PercCobrancaEsgoto DECIMAL(18,4),
    NumeroDigitoHidrometro INT,
    ValorConsumoEstimadoAgua DECIMAL(18,4),
    ValorConsumoEstimadoEsgoto DECIMAL(18,4),
    ConsumoEstimado INT,
    ImprimeSomenteConsumo VARCHAR(100),
    ContaRetida VARCHAR(100),
    NaoImprimeConta VARCHAR(100),
    ResCodigo INT,
    Observacao VARCHAR(255),
    ConsumoCredito INT,
    ConsumoDebito INT,
    IsentaEsgotoTarifaMinima VARCHAR(100),
    CampoLivre VARCHAR(255),
    NumeroMoradores INT,
    CalculaConsumoEstimado VARCHAR(100),
    GeraAltoConsumo VARCHAR(100),
    ConsumoMinimoElevado INT,
    ConsumoMedioElevado INT,
    ConsumoMaximoElevado INT,
    UtilizaCalculoProporcional VARCHAR(100),
    DataCorte VARCHAR(10),
    DataReligacao VARCHAR(10),
    Telefone01 VARCHAR(100),
    Telefone02 VARCHAR(100),
    ImprimeContaUnicaCondominio VARCHAR(100),
    UtilizaGrupoCalculo VARCHAR(100),
    CalculaTipoAcaoOcorrenciaAnterior VARCHAR(100),
    RuaCodigo INT,
    BaiCodigo INT,
    ContaUnificada VARCHAR(100),
    UtilizaTarifaEspecialConsumoMinimo VARCHAR(100),
    VinculadoLigacaoMestre VARCHAR(100),
    CodigoSequenciaQuebrada VARCHAR(100),
    RoteirizacaoEspecial VARCHAR(100),
    EnderecoEspecial VARCHAR(255),
    CobraSomenteEsgotoExcecao VARCHAR(100),
    EnderecoEntrega VARCHAR(255),
    NumeroDocumentoReferenciaBoleto VARCHAR(100),
    NossoNumeroBoleto VARCHAR(100),
    CampoFuturo VARCHAR(255),
    Face VARCHAR(100),
    CampoReservadoExclusivamenteExportacaoMultiplosArquivosReader VARCHAR(255),
    ConsumoMedioAlternativo INT,
    LimiteConsumoCobrado INT,
    ImprimeComunicadoQuitacaoAnualDebito VARCHAR(100),
    ClienteComIsencaoAgua VARCHAR(100),
    ClienteComIsencaoEsgoto VARCHAR(100),
    UtilizaLeituraPorTelemetria VARCHAR(100),
    CalculaFaturaSemImpressao VARCHAR(100),
    RG VARCHAR(100),
    CPF VARCHAR(100),
    CNPJ VARCHAR(100),
    CodigoEquipamentoRadioTelemetria INT,
    VinculadoLigacaoPrincipalPoco VARCHAR(100),
    IsentaAguaEsgotoCreditoMaiorIgualConsumo VARCHAR(100),
    LocalizacaoHidrometro VARCHAR(100),
    ConsumoFixo INT,
    NumeroAtendimentoInternetAlternativo VARCHAR(100),
    TipoDeClassificacaoDeHidrometro VARCHAR(100),
    VinculadoLigacaoCota VARCHAR(100),
    FatorConversao DECIMAL(18,4),
    FatorCorrecao DECIMAL(18,4),
    TxIDEstatico VARCHAR(100),
    TxIDDinamico VARCHAR(100),
    InfoAdicPIX VARCHAR(255)
)
GO
CREATE TABLE GradeLeit_A12 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigo INT,
    Codigo INT,
    DescricaoServico VARCHAR(255),
    Tipo INT,
    TipoAplicacao INT,
    TipoValor INT,
    ValorPercentualConsumo DECIMAL(18,4),
    ImprimeServicoDiscriminado VARCHAR(100),
    ServicoVinculado VARCHAR(100),
    ConsideraServicoCalculoPercentualTotalConta VARCHAR(100),
    ConsideraServicoCalculoEsgotoGrupoCalculo VARCHAR(100),
    FaturaValorOutrosServicosMaiorZero VARCHAR(100),
    StringEspecial VARCHAR(100),
    ConsideraServicoCalculoTotalConta VARCHAR(100),
    CobraServicoVinculadoValorServicosIgualA0 VARCHAR(100),
    CampoReservadoExclusivamenteExportacaoMultiplosArquivosReader VARCHAR(255),
    ValorMaximoAcrescimoDesconto DECIMAL(18,4),
    UtilizaDescontoCalculoValorMinimo VARCHAR(100),
    TipoServicoImposto INT,
    DesconsideraCobrancaQuandoConsumoMenorTarifaMinima VARCHAR(100),
    ConsumoLimite INT,
    CobraServicoApenasQuandoHouverLeituraDigitada VARCHAR(100)
)
GO
CREATE TABLE GradeLeit_A13 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigo INT,
    Tipo INT,
    NumeroLinha INT,
    LinhaMensagem VARCHAR(255)
)
GO
CREATE TABLE GradeLeit_A14 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigo INT,
    NumeroLinha INT,
    MesAnoReferenciaFatura VARCHAR(100),
    ConsumoMes INT,
    NumeroDiasConsumoMes INT,
    MediaConsumoDia DECIMAL(18,4),
    CodigoOcorrencia INT,
    SituacaoLeitura VARCHAR(100),
    LeituraAnterior INT,
    DataPagamentoFatura VARCHAR(10),
    ConsumoFaturado INT
)
GO
CREATE TABLE GradeLeit_A15 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigo INT,
    ServCodigo INT,
    ConsumoLimiteSuperior INT,
    ValorPercentual DECIMAL(18,4)
)
GO
CREATE TABLE GradeLeit_A16 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigo INT,
    TipoCategoria INT,
    SubCategoria INT,
    FracaoCategoria DECIMAL(18,4),
    CobraEsgotoCategoria VARCHAR(100),
    TipoCobrancaEsgoto INT,
    PercCobrancaEsgoto DECIMAL(18,4),
    TipoDescontoFaixa INT,
    TipoAcaoPrimeiraFaixa INT,
    IsentaFaturaTarifaMinima VARCHAR(100),
    ImprimeFaturaIsenta VARCHAR(100),
    TipoCriterioFaturaIsenta INT
)
GO
CREATE TABLE GradeLeit_A17 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigo INT,
    DataVencimento VARCHAR(10),
    ValorTotalDebitos DECIMAL(18,4),
    CodigoBarras VARCHAR(100),
    NumeroComunicado VARCHAR(100),
    DataCorte VARCHAR(10),
    ImprimeExtratoDebito VARCHAR(100),
    ImprimeComunicadoDebito VARCHAR(100),
    txIdEstaticoPix VARCHAR(100)
)
GO
CREATE TABLE GradeLeit_A18 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigo INT,
    MesAnoReferenciaDebito VARCHAR(100),
    DataVencimentoDebito VARCHAR(10),
    ValorDebito DECIMAL(18,4),
    CobraImprimeDebito VARCHAR(100),
    IdentificadorParcelaDebito VARCHAR(100),
    ImprimeDebitoComunicadoDebito VARCHAR(100),
    ImprimeDebitoExtratoDebito VARCHAR(100),
    DescricaoParcelaDebito VARCHAR(255),
    DataCorte VARCHAR(10)
)
GO
CREATE TABLE GradeLeit_A19 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigo INT,
    TipoConfiguracao INT,
    TipoCobranca INT,
    CodigoServicoAguaEsgoto INT,
    DescricaoServicoAguaEsgoto VARCHAR(255),
    CodigoServicoOutrosServicos INT,
    DescricaoOutrosServicos VARCHAR(255),
    ImprimeDependenteAtoLeitura VARCHAR(100)
)
GO
CREATE TABLE GradeLeit_A20 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigoMestre INT,
    CliCodigoDependente INT,
    TipoSituacaoDependente INT
)
GO
CREATE TABLE GradeLeit_A21 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigo INT,
    MesAnoReferencia VARCHAR(100),
    DataVencimento VARCHAR(10),
    DataPagamento VARCHAR(10),
    Descricao VARCHAR(255)
)
GO
CREATE TABLE GradeLeit_A22 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigo INT,
    Codigo INT,
    Descricao VARCHAR(255),
    PercentualAliquota DECIMAL(18,4),
    IncideSobreTarifaAgua VARCHAR(100),
    IncideSobreTarifaEsgoto VARCHAR(100),
    IncideSobreTarifaJuroMulta VARCHAR(100),
    [IncideSobreTarifaCobrança] VARCHAR(100),
    IncideSobreTarifaParcelamentoMaterial VARCHAR(100),
    IncideSobreTarifaParcelamentoLigacao VARCHAR(100),
    IncideSobreTarifaColetaLixo VARCHAR(100),
    IncideSobreTarifaParcelamentoFatura VARCHAR(100),
    IncideSobreTarifaRestituicao VARCHAR(100)
)
GO
CREATE TABLE GradeLeit_A23 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    Codigo INT,
    Descricao VARCHAR(255)
)
GO
CREATE TABLE GradeLeit_A24 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigoLigacaoPrincipal INT,
    CliCodigoLigacaoPoco INT,
    CodigoServico INT,
    DescricaoServico VARCHAR(255),
    ValorPercentual DECIMAL(18,4)
)
GO
CREATE TABLE GradeLeit_A25 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    CliCodigoCotaPrincipal INT,
    CliCodigoCotaDependente INT,
    TipoCota INT,
    Consumo INT
)
GO
CREATE TABLE GradeLeit_A27 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    ChavePIX VARCHAR(255),
    Nome_Empresa VARCHAR(255),
    Cidade_Recebedora VARCHAR(100),
    EnderecoAPI_dinamico VARCHAR(255)
)
GO
CREATE TABLE GradeLeit_D01 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    codigo NVARCHAR(100),
    efetuouVisita NVARCHAR(100),
    leituraAtual INT,
    dataColeta NVARCHAR(100),
    horaColeta NVARCHAR(100),
    codigoOcorrencia01 NVARCHAR(100),
    codigoOcorrencia02 NVARCHAR(100),
    codigoOcorrencia03 NVARCHAR(100),
    impressaoConta NVARCHAR(100),
    valorTBOAgua DECIMAL(12,2),
    valorAgua DECIMAL(12,2),
    valorTBOEsgoto DECIMAL(12,2),
    valorEsgoto DECIMAL(12,2),
    valorICMS DECIMAL(12,2),
    valorFISAN DECIMAL(12,2),
    valorTotal DECIMAL(12,2),
    consumoReal INT,
    consumoFaturado INT,
    leituraCalculada INT,
    existeFotoHidrometro NVARCHAR(100),
    existeFotoFachada NVARCHAR(100),
    existeFotoAdulteracaoHidrometro NVARCHAR(100),
    existeFotoOutros NVARCHAR(100),
    mesAnoReferenciaFatura NVARCHAR(100),
    numeroFatura NVARCHAR(100),
    campoLivre NVARCHAR(100),
    clienteRecadastrado NVARCHAR(100),
    dataVencimento NVARCHAR(100),
    consumoRealElevado INT,
    consumoFaturadoElevado INT,
    numeroContasImpressas INT,
    codigoBarrasCalculado NVARCHAR(100),
    calculouConta NVARCHAR(100),
    leiCodigo INT,
    nomeFotoImpressa NVARCHAR(100),
    calculouConsumoProporcionalNumeroDias NVARCHAR(100),
    grupo NVARCHAR(100),
    campoParaUsoFuturo NVARCHAR(100),
    setor NVARCHAR(100),
    face NVARCHAR(100),
    subQuadranteRota NVARCHAR(100),
    sequencia INT,
    tipoAgente NVARCHAR(100),
    codigoAgente INT,
    isentouFaturaGrupoCalculo NVARCHAR(100),
    imprimiuComunicadoDebito NVARCHAR(100),
    imprimiuComunicadoConsumoAlterado NVARCHAR(100),
    imprimiuComunicadoQuitacaoAnual NVARCHAR(100),
    imprimiuComunicadoPorOcorrencia NVARCHAR(100),
    tipoRepasse NVARCHAR(100),
    codigoFonteAlternativa INT,
    longitudeGPS DECIMAL(12,8),
    latitudeGPS DECIMAL(12,8),
    codigoTipoEntregaFatura INT,
    creditoRemanescente INT,
    linhaDigitavelCalculada NVARCHAR(100)
)
GO
CREATE TABLE GradeLeit_D02 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    cliCodigo VARCHAR(20),
    codigo INT,
    tipo INT,
    valorCalculado DECIMAL(12,2),
    descricaoServico NVARCHAR(100),
    stringEspecial NVARCHAR(100),
    valorRemanescenteDesconto DECIMAL(12,2)
)
GO
CREATE TABLE GradeLeit_D03 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    cliCodigo VARCHAR(20),
    numeroMoradores INT,
    rua NVARCHAR(100),
    numero NVARCHAR(100),
    complemento NVARCHAR(100),
    bairro NVARCHAR(100),
    nome NVARCHAR(100),
    numeroSerieHidrometro NVARCHAR(100),
    economiaCategoria01 INT,
    economiaCategoria02 INT,
    economiaCategoria03 INT,
    economiaCategoria04 INT,
    economiaCategoria05 INT,
    observacao NVARCHAR(100),
    telefone01 NVARCHAR(100),
    telefone02 NVARCHAR(100),
    tipoCategoria01 INT,
    subCategoria01 INT,
    tipoCategoria02 INT,
    subCategoria02 INT,
    tipoCategoria03 INT,
    subCategoria03 INT,
    tipoCategoria04 INT,
    subCategoria04 INT,
    tipoCategoria05 INT,
    subCategoria05 INT,
    ruaCodigo INT,
    baiCodigo INT,
    documento NVARCHAR(100),
    subQuadranteRota NVARCHAR(100),
    unidadeSequencia INT,
    rg NVARCHAR(100),
    cpf NVARCHAR(100),
    cnpj NVARCHAR(100),
    localizacaoHidrometro NVARCHAR(100)
)
GO
CREATE TABLE GradeLeit_D08 (
    Grade INT,
    Data_ref VARCHAR(6),
    cliCodigo VARCHAR(20),
    txid NVARCHAR(100),
    tipopix INT,
    qrcode NVARCHAR(MAX)
)
GO
CREATE TABLE GradeLeit_D10 (
    Grade INT,
    Data_ref VARCHAR(6),
    Cod_gradeMista INT,
    Indice INT,
    cliCodigo VARCHAR(20),
    leiCodigo INT,
    tipoOperacao INT,
    dataHoraOperacao DATETIME,
    leitura INT,
    ocorrencia INT,
    valorTotal DECIMAL(12,2),
    consumoReal INT,
    consumoFaturado INT,
    consumoAlterado INT,
    tempoProcessamentoImpressao NVARCHAR(100),
    versaoDesktop NVARCHAR(100),
    versaoColetor NVARCHAR(100),
    prefixo NVARCHAR(100),
    linha INT
)
GO
CREATE TABLE LEITURAS (
    cod_ligacao INT,
    data_ref INT,
    tipo INT,
    data_leitura DATETIME,
    leitura INT,
    ocorrencia INT,
    cod_leiturista INT,
    leitura_orig INT,
    ocorrencia_orig INT,
    hidrometro VARCHAR(20),
    cons_medio INT,
    latitude DECIMAL(12,8),
    longitude DECIMAL(12,8),
    ocorrencia_aux INT,
    consumo_faturado INT,
    consumo_medido INT,
    situacao_usuario CHAR(1),
    cod_cliente INT
)
GO


-- Card payment (action 4)
CREATE TABLE cielo (
    guia NVARCHAR(50),
    idPedidoCielo NVARCHAR(100),
    situacaoCielo INT,
    nomeMaqCartao NVARCHAR(50),
    data DATETIME,
    situacao INT
)
GO
CREATE TABLE cieloBaixa (
    guia NVARCHAR(50),
    idPedidoCielo NVARCHAR(100),
    data DATETIME,
    situacao INT
)
GO


-- E-mail and app notifications (actions 5, 6)
CREATE TABLE controle (
    idControle INT IDENTITY(1,1) PRIMARY KEY,
    empresa VARCHAR(100),
    autarquia VARCHAR(100),
    nome_orgao_resp VARCHAR(100),
    logradouro VARCHAR(100),
    bairro VARCHAR(60),
    cidade VARCHAR(60),
    uf VARCHAR(2),
    cep VARCHAR(9),
    fone VARCHAR(20)
)
GO
CREATE TABLE mensagemConteudo (
    MensagemConteudoId INT IDENTITY(1,1) PRIMARY KEY,
    Assunto VARCHAR(200),
    ConteudoMsg NVARCHAR(MAX)
)
GO
CREATE TABLE mensagemLog (
    ControleLogId INT IDENTITY(1,1) PRIMARY KEY,
    MensagemConteudoId INT,
    TipoMensagem INT,
    Situacao INT,
    DataHoraEnvio DATETIME,
    Email VARCHAR(200),
    Cod_ligacao INT
)
GO
CREATE TABLE tbConsultaStatusAPP (
    Cod_ligacao VARCHAR(20),
    Mensagem NVARCHAR(MAX),
    DataHoraEnvio VARCHAR(30),
    DataHoraRecebimento VARCHAR(30),
    DataHoraLeitura VARCHAR(30),
    Status VARCHAR(30)
)
GO


-- Collection XML (action 1)
CREATE TABLE histArrecadacao (
    Indice INT IDENTITY(1,1) PRIMARY KEY,
    AnoCompetencia INT,
    CodContabil VARCHAR(30),
    vlrLancto DECIMAL(12,2),
    dtaLancto DATETIME,
    codConta VARCHAR(30),
    tipo INT,
    historico VARCHAR(200),
    Situacao CHAR(1),
    codigoMensagem INT NULL,
    mensagem VARCHAR(500) NULL,
    dtEnvio DATETIME NULL,
    xmlEnvio VARCHAR(MAX) NULL
)
GO
CREATE TABLE auditoria (
    Cod_Ligacao INT,
    Operacao INT,
    AltCad_CampoModif VARCHAR(100),
    AltCad_Antigo VARCHAR(255),
    AltCad_Novo VARCHAR(255),
    Data_operacao DATETIME,
    Auditoria VARCHAR(MAX),
    Valor DECIMAL(12,2),
    SujeitoCobr CHAR(1),
    Id_operador VARCHAR(50),
    Sistema VARCHAR(50),
    NomeForm VARCHAR(100)
)
GO

