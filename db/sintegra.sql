-- Tables and columns of the ERP's database that dllSintegra reads and updates. Types follow the
-- column suffix: _IN INT, _VC VARCHAR, _CH CHAR, _DB DOUBLE, _DT DATETIME, _BT TINYINT(1), _NM DECIMAL.

CREATE TABLE uf (
    uf_codigo_IN INT PRIMARY KEY,
    uf_abreviatura_CH CHAR(3)
);

CREATE TABLE empresa (
    emp_codigo_IN INT PRIMARY KEY,
    emp_bairro_VC VARCHAR(255),
    emp_CEP_VC VARCHAR(255),
    emp_cnpj_VC VARCHAR(255),
    emp_complemento_VC VARCHAR(255),
    emp_contato_VC VARCHAR(255),
    emp_IE_VC VARCHAR(255),
    emp_logradouro_VC VARCHAR(255),
    emp_nomemunicipio_VC VARCHAR(255),
    emp_numero_VC VARCHAR(255),
    emp_razao_VC VARCHAR(255),
    emp_telefone_VC VARCHAR(255),
    emp_UF_IN INT
);

CREATE TABLE cliente (
    cli_codigo_IN INT PRIMARY KEY,
    cli_cnpj_VC VARCHAR(255),
    cli_cpf_VC VARCHAR(255),
    cli_IE_VC VARCHAR(255)
);

CREATE TABLE enderecocliente (
    end_codigo_IN INT PRIMARY KEY,
    end_uf_IN INT
);

CREATE TABLE fornecedor (
    for_codigo_IN INT PRIMARY KEY,
    for_cnpj_VC VARCHAR(255),
    for_cpf_VC VARCHAR(255),
    for_enduf_IN INT,
    for_IE_VC VARCHAR(255)
);

CREATE TABLE unidade (
    uni_codigo_IN INT PRIMARY KEY,
    uni_referencia_CH CHAR(3)
);

CREATE TABLE produto (
    pro_codigo_IN INT PRIMARY KEY,
    pro_descricao_VC VARCHAR(255),
    pro_ncm_VC VARCHAR(255),
    pro_precovenda_DB DOUBLE,
    pro_unidadevenda_IN INT
);

CREATE TABLE produtocortamanho (
    pct_produto_IN INT
);

CREATE TABLE operacaoentradasaida (
    oes_codigo_IN INT PRIMARY KEY,
    oes_saida_BT TINYINT(1)
);

CREATE TABLE movimentacaoestoque (
    mov_codigo_IN INT PRIMARY KEY,
    mov_armazem_IN INT,
    mov_datamovimentacao_DT DATETIME,
    mov_produto_IN INT,
    mov_saldo_NM DECIMAL(15,3)
);

CREATE TABLE notafiscalsaida (
    nfs_codigo_IN INT PRIMARY KEY,
    nfs_cfop_SINTEGRA_IN INT,
    nfs_cliente_IN INT,
    nfs_cnpj_VC VARCHAR(255),
    nfs_endereco_IN INT,
    nfs_enviosefaz_DT DATETIME,
    nfs_icms_SINTEGRA_DB DOUBLE,
    nfs_modelo_CH CHAR(3),
    nfs_numero_IN INT,
    nfs_operacao_IN INT,
    nfs_serie_CH CHAR(3),
    nfs_status_IN INT,
    nfs_valorBCICMS_DB DOUBLE,
    nfs_valorBCICMSST_DB DOUBLE,
    nfs_valoricms_DB DOUBLE,
    nfs_valoripi_DB DOUBLE,
    nfs_valornota_DB DOUBLE
);

CREATE TABLE itemnotafiscalsaida (
    ins_cfop_IN INT,
    ins_cstICMS_CH CHAR(3),
    ins_icms_DB DOUBLE,
    ins_IPI_DB DOUBLE,
    ins_item_IN INT,
    ins_notafiscalsaida_IN INT,
    ins_preco_DB DOUBLE,
    ins_produto_IN INT,
    ins_quantidade_DB DOUBLE,
    ins_valorBCicmsst_DB DOUBLE,
    ins_valordesconto_DB DOUBLE,
    ins_valorICMS_DB DOUBLE,
    ins_valorIPI_DB DOUBLE
);

CREATE TABLE notafiscalentrada (
    nfe_codigo_IN INT PRIMARY KEY,
    nfe_cnpj_VC VARCHAR(255),
    nfe_cnpjdestino_VC VARCHAR(255),
    nfe_dataemissao_DT DATETIME,
    nfe_empresa_IN INT,
    nfe_fornecedor_IN INT,
    nfe_modelo_VC VARCHAR(255),
    nfe_numeroNFe_VC VARCHAR(255),
    nfe_serie_CH CHAR(3),
    nfe_status_IN INT,
    nfe_TotalBC_DB DOUBLE,
    nfe_UF_VC VARCHAR(255),
    nfe_valoricms_DB DOUBLE,
    nfe_valorIPI_DB DOUBLE,
    nfe_valornotafiscal_DB DOUBLE
);

CREATE TABLE itemnotafiscalentrada (
    ine_CFOP_IN INT,
    ine_codigoproduto_VC VARCHAR(255),
    ine_descricaoproduto_VC VARCHAR(255),
    ine_icms_DB DOUBLE,
    ine_IPI_DB DOUBLE,
    ine_NCM_VC VARCHAR(255),
    ine_notafiscalentrada_IN INT,
    ine_preco_DB DOUBLE,
    ine_produto_IN INT,
    ine_quantidade_DB DOUBLE,
    ine_sequencia_IN INT,
    ine_unidade_VC VARCHAR(255),
    ine_valorBCICMS_DB DOUBLE,
    ine_valorBCST_DB DOUBLE,
    ine_valorICMS_DB DOUBLE,
    ine_valorIPI_DB DOUBLE
);

CREATE TABLE notafiscalentradacte (
    cte_CFOP_IN INT,
    cte_cif_fob_IN INT,
    cte_cnpj_VC VARCHAR(255),
    cte_cnpjtomador_VC VARCHAR(255),
    cte_dataEmiConhec_DT DATETIME,
    cte_dataemissao_DT DATETIME,
    cte_IE_VC VARCHAR(255),
    cte_IEtomador_VC VARCHAR(255),
    cte_isenta_DB DOUBLE,
    cte_modelo_VC VARCHAR(255),
    cte_numeroNFe_VC VARCHAR(255),
    cte_serie_CH CHAR(3),
    cte_status_CH CHAR(3),
    cte_subserie_CH CHAR(3),
    cte_TotalOutro_DB DOUBLE,
    cte_UF_VC VARCHAR(255),
    cte_UFtomador_VC VARCHAR(255),
    cte_valorBCICMS_DB DOUBLE,
    cte_valorCFOP_DB DOUBLE,
    cte_valorICMS_DB DOUBLE,
    cte_valorTotal_DB DOUBLE
);
