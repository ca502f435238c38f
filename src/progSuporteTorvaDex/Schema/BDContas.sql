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


-- Reading grids and readings (actions 7, 8, 15)


-- Card payment (action 4)


-- E-mail and app notifications (actions 5, 6)


-- Collection XML (action 1)

