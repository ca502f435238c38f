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


-- Work orders (actions 10, 11, 12, 20)


-- Reading grids and readings (actions 7, 8, 15)


-- Card payment (action 4)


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

