/*
 * Checks Sintegra_DB record by record against a live MySQL database. xUnit builds a new instance
 * for each test, and the constructor wipes the listed tables and reloads the same rows, so every
 * test starts alike. Linhas reduces a result to a sorted string of chosen columns, so assertions
 * do not depend on row order. Consulta does the same for ad-hoc SQL that inspects tables after
 * maintenance. Each expected string is the seed data traced through one record's filters.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace dllSintegra.Tests
{
    // Runs Sintegra_DB against the database in SINTEGRA_CONEXAO (see db/start.sh). Each test starts
    // from the rows below: company 1 in MG, period 2023-01-01 to 2023-01-31, inventory date 2023-01-31.
    public class Sintegra_DBTests
    {
        /// <summary>
        /// Digits only, while the seed keeps the masked form '11.222.333/0001-81'; company 2's rows
        /// ('44.555.666/0001-77') must never appear in results for this value.
        /// </summary>
        private const string CNPJ = "11222333000181";

        /// <summary>
        /// One multi-statement batch sent through ExecutarQuery; the DELETEs come first, so running
        /// it again yields the same rows instead of duplicate keys.
        /// </summary>
        private const string Dados =
            "DELETE FROM uf; DELETE FROM empresa; DELETE FROM cliente; DELETE FROM enderecocliente; DELETE FROM fornecedor; " +
            "DELETE FROM unidade; DELETE FROM produto; DELETE FROM operacaoentradasaida; DELETE FROM notafiscalsaida; " +
            "DELETE FROM itemnotafiscalsaida; DELETE FROM notafiscalentrada; DELETE FROM itemnotafiscalentrada; DELETE FROM notafiscalentradacte; " +
            "INSERT INTO uf VALUES (1, 'MG'), (2, 'SP'); " +
            "INSERT INTO empresa (emp_codigo_IN, emp_cnpj_VC, emp_IE_VC, emp_razao_VC, emp_nomemunicipio_VC, emp_UF_IN, emp_logradouro_VC, " +
            "  emp_numero_VC, emp_bairro_VC, emp_CEP_VC, emp_telefone_VC) " +
            "  VALUES (1, '11.222.333/0001-81', '0012345670099', 'Empresa Teste Ltda', 'Belo Horizonte', 1, 'Rua A', '100', 'Centro', '30100000', '3133334444'), " +
            "  (2, '44.555.666/0001-77', '', 'Outra Ltda', 'Sao Paulo', 2, '', '', '', '', ''); " +
            "INSERT INTO cliente (cli_codigo_IN, cli_cnpj_VC, cli_cpf_VC, cli_IE_VC) VALUES (1, '22.333.444/0001-55', NULL, ''), (2, NULL, '123.456.789-09', '7654321'); " +
            "INSERT INTO enderecocliente (end_codigo_IN, end_uf_IN) VALUES (1, 2), (2, 1); " +
            "INSERT INTO fornecedor (for_codigo_IN, for_cnpj_VC, for_IE_VC, for_enduf_IN) VALUES (1, '33.444.555/0001-66', '', 2); " +
            "INSERT INTO unidade VALUES (1, 'UN'); " +
            "INSERT INTO produto (pro_codigo_IN, pro_descricao_VC, pro_unidadevenda_IN) VALUES (7, 'Parafuso', 1), (8, 'Porca', 1); " +
            "INSERT INTO operacaoentradasaida VALUES (1, 1); " +
            // Sales: 101 to another state with CST 00, 102 to another state with status 4 on the last day, 103 inside MG.
            "INSERT INTO notafiscalsaida (nfs_codigo_IN, nfs_numero_IN, nfs_cliente_IN, nfs_endereco_IN, nfs_operacao_IN, nfs_cnpj_VC, " +
            "  nfs_enviosefaz_DT, nfs_status_IN, nfs_icms_SINTEGRA_DB, nfs_cfop_SINTEGRA_IN) " +
            "  VALUES (1, 101, 1, 1, 1, '11.222.333/0001-81', '2023-01-10', 2, NULL, NULL), (2, 102, 2, 1, 1, '11.222.333/0001-81', '2023-01-31 10:00:00', 4, 12, 6102), " +
            "  (3, 103, 1, 2, 1, '11.222.333/0001-81', '2023-01-12', 2, -1, -1); " +
            "INSERT INTO itemnotafiscalsaida (ins_notafiscalsaida_IN, ins_produto_IN, ins_cstICMS_CH, ins_icms_DB, ins_cfop_IN) " +
            "  VALUES (1, 7, '00', 18, 6102), (2, 8, '10', 18, 6403), (2, 7, '10', 18, 6403), (3, 7, '10', 18, 5102); " +
            // Purchases: 501 in the period, 502 in the year before the inventory date, 503 before that, 601 of company 2.
            "INSERT INTO notafiscalentrada (nfe_codigo_IN, nfe_numeroNFe_VC, nfe_fornecedor_IN, nfe_empresa_IN, nfe_cnpj_VC, nfe_cnpjdestino_VC, " +
            "  nfe_UF_VC, nfe_dataemissao_DT, nfe_status_IN) " +
            "  VALUES (1, '501', 1, 1, '11.222.333/0001-81', '11.222.333/0001-81', 'SP', '2023-01-10', 2), " +
            "  (2, '502', 1, 1, '11.222.333/0001-81', '11.222.333/0001-81', 'MG', '2022-06-10', 2), " +
            "  (3, '503', 1, 1, '11.222.333/0001-81', '11.222.333/0001-81', 'MG', '2021-12-01', 2), " +
            "  (4, '601', 1, 2, '44.555.666/0001-77', '44.555.666/0001-77', 'SP', '2023-01-12', 2); " +
            "INSERT INTO itemnotafiscalentrada (ine_notafiscalentrada_IN, ine_produto_IN, ine_codigoproduto_VC, ine_quantidade_DB, ine_CFOP_IN, ine_sequencia_IN) " +
            "  VALUES (1, 7, 'FORN-10', 100, 5102, 1), (2, 7, 'FORN-10', 50, 6102, 1), (2, 8, 'FORN-20-CODIGO-LONGO', 5, 5102, 2), (3, 7, 'FORN-10', 7, 5102, 1), (4, 7, 'FORN-10', 900, 6102, 1); " +
            "INSERT INTO notafiscalentradacte (cte_numeroNFe_VC, cte_CFOP_IN, cte_valorCFOP_DB, cte_dataemissao_DT, cte_cnpjtomador_VC) " +
            "  VALUES ('9001', 6353, 2353, '2023-01-15', '11.222.333/0001-81'), ('9002', 5353, 1353, '2023-01-20', '11.222.333/0001-81'), " +
            "  ('9003', 6353, 2353, '2023-02-05', '11.222.333/0001-81');";

        private readonly Sintegra_DB Sintegra;

        public Sintegra_DBTests()
        {
            // Set before anything touches Conexao, since every Conexao instance reads this static
            // value.
            Conexao.StringConexao = Environment.GetEnvironmentVariable("SINTEGRA_CONEXAO");
            // Reseeds before Sintegra_DB is built, so tests that call
            // PreparaTabelaNFeSaida_MANUTENCAO and rewrite rows do not affect the others.
            new Conexao().ExecutarQuery(Dados);
            Sintegra = new Sintegra_DB();
        }

        // The given columns of each row joined by '|', rows sorted and joined by ','.
        private static string Linhas(DataTable DT, params string[] pColunas)
        {
            // The ordinal sort makes expected strings independent of query order; for example,
            // rows for notes 501 and 102 always come out as '102|...,501|...'.
            return string.Join(",", DT.Rows.Cast<DataRow>()
                .Select(DR => string.Join("|", pColunas.Select(C => DR[C])))
                .OrderBy(L => L, StringComparer.Ordinal));
        }

        private static string Consulta(string pSql)
        {
            DataTable DT = null;
            new Conexao().ExecutarQuery(pSql, ref DT);
            // Only the first column is kept, so callers CONCAT several values into one column when
            // they need more.
            return Linhas(DT, DT.Columns[0].ColumnName);
        }

        [Fact]
        public void Registros10_11_90_DaEmpresa()
        {
            DataRow DR = null;
            Sintegra.RetornaRegistro_10(1, ref DR);
            // The trailing '|' is an empty last item; a DBNull would also join as an empty string.
            Assert.Equal("10|11.222.333/0001-81|0012345670099|Empresa Teste Ltda|Belo Horizonte|MG|", string.Join("|", DR.ItemArray));
            Sintegra.RetornaRegistro_11(1, ref DR);
            Assert.Equal("11|Rua A|100||Centro|30100000|0|3133334444", string.Join("|", DR.ItemArray));
            Sintegra.RetornaRegistro_90(1, ref DR);
            Assert.Equal("90|11.222.333/0001-81|0012345670099", string.Join("|", DR.ItemArray));
            // Company 3 is not seeded, so the row comes back null instead of throwing.
            Sintegra.RetornaRegistro_90(3, ref DR);
            Assert.Null(DR);
        }

        [Fact]
        public void Manutencao_AcertaCfopsEAliquotas()
        {
            // Worked example: entry CFOPs 5102 and 6102 become 1102 and 2102, and CT-e 5353 and
            // 6353 become 1353 and 2353. Sale 101 (rate NULL) and sale 103 (-1) take 18 and their
            // item's CFOP. Sale 102 keeps 12|6102.
            Sintegra.PreparaTabelaNFeSaida_MANUTENCAO();
            Assert.Equal("1102,1102,1102,2102,2102", Consulta("SELECT ine_CFOP_IN FROM itemnotafiscalentrada"));
            Assert.Equal("12|6102,18|5102,18|6102",
                Consulta("SELECT CONCAT(nfs_icms_SINTEGRA_DB, '|', nfs_cfop_SINTEGRA_IN) FROM notafiscalsaida"));
            Assert.Equal("1353,2353,2353", Consulta("SELECT cte_CFOP_IN FROM notafiscalentradacte"));
        }

        /// <summary>
        /// Only the sales set changes with the option. '1' gives 102, '2' adds 101 and '3' also
        /// adds 103, while purchase 501 is in every result.
        /// </summary>
        [Theory]
        [InlineData("1", "102|7654321|S,501|ISENTO|N")]
        [InlineData("2", "101|ISENTO|N,102|7654321|S,501|ISENTO|N")]
        [InlineData("3", "101|ISENTO|N,102|7654321|S,103|ISENTO|N,501|ISENTO|N")]
        public void Registro50_ComprasEVendasDaOpcao(string pOpcao, string pEsperado)
        {
            DataTable DT = null;
            Sintegra.RetornarRegistro_50(CNPJ, ref DT, "2023-01-01", "2023-01-31", pOpcao);
            // Client 1 and the supplier have an empty IE and come out as 'ISENTO'. Only note 102,
            // with status 4, is marked 'S'.
            Assert.Equal(pEsperado, Linhas(DT, "Numero", "IE", "Situacao"));
        }

        [Fact]
        public void Registro50_CnpjComAspaNaoQuebraOSql()
        {
            DataTable DT = null;
            // A CNPJ ending in a quoted OR clause must match nothing. Were it pasted into the SQL
            // text, it would match every note and the table would not be empty.
            Sintegra.RetornarRegistro_50(CNPJ + "' OR '1'='1", ref DT, "2023-01-01", "2023-01-31", "3");
            Assert.Empty(DT.Rows);
        }

        [Theory]
        [InlineData("1", "ENTRADA|501,SAÍDA|102")]
        [InlineData("2", "ENTRADA|501,SAÍDA|101,SAÍDA|102")]
        [InlineData("3", "ENTRADA|501,SAÍDA|101,SAÍDA|102,SAÍDA|103")]
        public void Registro51_EntradasESaidasDaOpcao(string pOpcao, string pEsperado)
        {
            DataTable DT = null;
            Sintegra.RetornaRegistro_51(CNPJ, ref DT, "2023-01-01", "2023-01-31", pOpcao);
            // The first column's name is read from the table, so the test does not fix it; its
            // values are 'ENTRADA' or 'SAÍDA'.
            Assert.Equal(pEsperado, Linhas(DT, DT.Columns[0].ColumnName, "Numero"));
        }

        /// <summary>
        /// Only the purchase row changes with the flag: note 501's product goes from the internal
        /// code 7 to the supplier code FORN-10.
        /// </summary>
        [Theory]
        [InlineData(false, "101|7,102|7,102|8,103|7,501|7")]
        [InlineData(true, "101|7,102|7,102|8,103|7,501|FORN-10")]
        public void Registro54_ItensDaOpcao1(bool pRegistro74, string pEsperado)
        {
            DataTable DT = null;
            Sintegra.RetornaRegistro_54(ref DT, CNPJ, "2023-01-01", "2023-01-31", "1", pRegistro74);
            Assert.Equal(pEsperado, Linhas(DT, "Numero", "CodigoProduto"));
        }

        [Fact]
        public void Registros70_71_CteDoPeriodo()
        {
            DataTable DT = null;
            // CT-e 9003, dated 2023-02-05, falls outside the period and is left out.
            Sintegra.RetornaRegistro_70(CNPJ, ref DT, "2023-01-01", "2023-01-31", "3");
            Assert.Equal("9001|6353,9002|5353", Linhas(DT, "NumeroDocumento", "CFOP"));
            Sintegra.RetornaRegistro_71(CNPJ, ref DT, "2023-01-01", "2023-01-31", "3");
            // Record 71 shows CFOPs 2353 and 1353 for the same documents that record 70 shows as
            // 6353 and 5353, plus the taker's masked CNPJ.
            Assert.Equal("9001|2353|11.222.333/0001-81,9002|1353|11.222.333/0001-81", Linhas(DT, "NumeroDocumento", "CFOP", "CnpjTomador"));
        }

        [Fact]
        public void Registro74_SomaComprasDoAnoAteOInventario()
        {
            DataTable DT = null;
            Sintegra.RetornaRegistro_74(CNPJ, ref DT, "2023-01-01", "2023-01-31", "2023-01-31");
            // Trace: FORN-10 sums note 501 (100) and 502 (50) for 150. Note 503 (7, 2021-12-01) is
            // older than a year before 2023-01-31, and 601 (900) belongs to company 2. FORN-20 has
            // only 502's 5.
            Assert.Equal("FORN-10|150,FORN-20-CODIGO-LONGO|5", Linhas(DT, "CodigoProduto", "Qtd"));
        }

        /// <summary>
        /// With the flag, supplier codes join the internal ones 7 and 8, and 'FORN-20-CODIGO-LONGO'
        /// comes out cut to its first 14 characters.
        /// </summary>
        [Theory]
        [InlineData("1", false, "7,8")]
        [InlineData("2", true, "7,8,FORN-10,FORN-20-CODIGO")]
        public void Registro75_ProdutosDaOpcao(string pOpcao, bool pRegistro74, string pEsperado)
        {
            DataTable DT = null;
            Sintegra.RetornaRegistro_75(CNPJ, ref DT, "2023-01-01", "2023-01-31", pOpcao, pRegistro74, "2023-01-31");
            Assert.Equal(pEsperado, Linhas(DT, "CodMercadoria"));
        }
    }
}
