-- Tables of the BDRequerim database that the program's jobs use (T-SQL, applied through the SQL Server stand-in).
-- Each statement ends with a line that holds only GO.

-- Shared: PIX bill rows of the requests database (action 18)
CREATE TABLE ESPELHO_CONTA (
    num_requerimento INT,
    data_ref_requerimento INT,
    tipo INT,
    indice INT,
    valor DECIMAL(12,2),
    InfoAdicPIX VARCHAR(72),
    TxIDEstatico VARCHAR(25),
    QRCode VARCHAR(MAX),
    imgQRCode VARBINARY(MAX)
)
GO


-- Executed work orders and photos (actions 3, 13, 16, 19)
-- (also the work orders' tables: the columns of actions 10, 11, 12, 20 are here too)
CREATE TABLE tbOs_iServiceWeb (
    cdOs_iService INT IDENTITY(1,1) PRIMARY KEY,
    num_os INT,
    ano_os INT,
    json_gerado VARCHAR(MAX),
    grupo VARCHAR(20),
    dt_arquivo DATETIME,
    situacao INT,
    FotosBaixadas VARCHAR(1),
    nuStatusWeb INT,
    tentativas INT NULL
)
GO
CREATE TABLE OS (
    num_os INT,
    ano_os INT,
    Dv_OS INT,
    situacao INT,
    supervisao VARCHAR(1),
    Numarq INT,
    Dataprocarq VARCHAR(10),
    num_requerimento INT,
    data_ref_requerimento INT,
    Natureza VARCHAR(50),
    data_os_emissao DATETIME,
    observacao VARCHAR(MAX),
    cod_ligacao INT,
    tipo INT,
    leitura_hidrometro INT
)
GO


-- Work orders (actions 10, 11, 12, 20)
-- (tbOs_iServiceWeb and OS are in the section above)
CREATE TABLE tbEnviaOS (
    cdEnviaOS INT IDENTITY(1,1) PRIMARY KEY,
    idSessaoSistema VARCHAR(100),
    Parametros VARCHAR(1000),
    situacao INT,
    idSessao UNIQUEIDENTIFIER
)
GO
CREATE TABLE tbOs_LOG_iServiceWeb (
    cdOs_LOG_iServiceWeb INT IDENTITY(1,1) PRIMARY KEY,
    Num_os INT,
    Ano_os INT,
    grupo VARCHAR(20),
    Json_gerado VARCHAR(MAX),
    Dt_arquivo DATETIME,
    retorno VARCHAR(MAX),
    nuStatusWeb INT,
    idSessao UNIQUEIDENTIFIER
)
GO
CREATE TABLE REQUERIMENTO (
    num_requerimento INT,
    data_ref_requerimento INT,
    tipo_requerimento INT,
    cod_ligacao INT,
    data_requerimento DATETIME,
    end_servico INT NULL,
    end_num_servico VARCHAR(10),
    end_compl_servico VARCHAR(50),
    nome_requerente VARCHAR(100),
    Telefone VARCHAR(20),
    telefone_celular_requerente VARCHAR(20),
    Observacao VARCHAR(500),
    end_requerente VARCHAR(100),
    end_num_requerente VARCHAR(10),
    end_compl_requerente VARCHAR(50),
    data_agendamentoOS DATETIME NULL
)
GO
CREATE TABLE TIPO_REQUERIMENTO (
    cod_requerimento INT,
    descricao VARCHAR(100),
    tipo INT,
    tipo_os VARCHAR(40),
    validacampos_coletor VARCHAR(10),
    supervisionar VARCHAR(1),
    servico_triagem VARCHAR(1),
    coletarDadosTecnicos_os VARCHAR(1),
    emite_os VARCHAR(1),
    situacao VARCHAR(1)
)
GO
CREATE TABLE requerimento_os (
    cod_requerimento INT,
    cod_requerimento_OS INT
)
GO
CREATE TABLE OS_CADCLASSIF (
    cod_requerimento INT,
    cod_classif INT,
    descricao VARCHAR(100)
)
GO
CREATE TABLE veiculo (
    cod_veiculo INT,
    placa VARCHAR(10),
    modelo VARCHAR(50),
    fabricante VARCHAR(50)
)
GO
CREATE TABLE OS_CADVISTORIA (
    Cod_CadVistoria INT,
    Pergunta VARCHAR(100),
    resp01 VARCHAR(50),
    resp02 VARCHAR(50),
    resp03 VARCHAR(50),
    resp04 VARCHAR(50),
    resp05 VARCHAR(50),
    resp06 VARCHAR(50),
    resp07 VARCHAR(50),
    resp08 VARCHAR(50),
    resp09 VARCHAR(50),
    resp10 VARCHAR(50)
)
GO
CREATE TABLE OS_ADICIONAL08 (
    num_os INT,
    ano_os INT,
    OrdemExibicao INT,
    Cod_CadVistoria INT
)
GO
CREATE TABLE OS_Adicional01 (
    num_os INT,
    ano_os INT
)
GO
-- Joined by PreencheA60 with no condition of its own: the building-exam questions need one row here.
CREATE TABLE TemporarioReq3 (
    num_requerimento INT
)
GO
CREATE TABLE TIPO_REQUERIMENTO_MATERIAL_OS (
    cod_requerimento INT,
    cod_servico_e_outros INT
)
GO
CREATE TABLE SERVICO (
    Cod_Servico INT,
    nome_servico VARCHAR(100),
    tipo VARCHAR(1),
    Situacao VARCHAR(1),
    vl_fixo DECIMAL(12,2)
)
GO
CREATE TABLE RegistroA17_OS (
    num_os INT,
    ano_os INT,
    dt_lancamento DATETIME,
    dataVencimento DATETIME,
    valorTotalDebito DECIMAL(12,2),
    codigoBarras VARCHAR(60),
    numeroComunicado VARCHAR(20)
)
GO
CREATE TABLE RegistroA18_OS (
    num_os INT,
    ano_os INT,
    dt_lancamento DATETIME,
    anoMesDebito VARCHAR(7),
    valorDebito DECIMAL(12,2),
    dataVencimentoDebito DATETIME
)
GO
CREATE TABLE EQUIPE (
    COD_EQUIPE INT,
    descricao VARCHAR(60),
    cod_membro INT,
    cod_membro_exec INT,
    situacao VARCHAR(1)
)
GO
CREATE TABLE EQUIPE_MEMBRO (
    cod_membro INT,
    Nome VARCHAR(100),
    supervisor_os VARCHAR(1),
    situacao VARCHAR(1)
)
GO
CREATE TABLE impedimento (
    codimpedimento INT,
    Descricao VARCHAR(100),
    tipo INT
)
GO


-- Saved links (action 9)
CREATE TABLE ArquivoLink (
    cod_arquivo INT IDENTITY(1,1) PRIMARY KEY,
    cod_solicitacao INT NULL,
    tipo_arquivo VARCHAR(50),
    data_upload VARCHAR(19),
    conteudo NVARCHAR(MAX)
)
GO

