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


-- Card payment (action 4)


-- E-mail and app notifications (actions 5, 6)


-- Collection XML (action 1)

