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


-- Saved links (action 9)
CREATE TABLE ArquivoLink (
    cod_arquivo INT IDENTITY(1,1) PRIMARY KEY,
    cod_solicitacao INT NULL,
    tipo_arquivo VARCHAR(50),
    data_upload VARCHAR(19),
    conteudo NVARCHAR(MAX)
)
GO

