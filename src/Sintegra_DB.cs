/*
 * Builds and runs the SQL queries behind the Sintegra registers 10, 11, 50, 51, 54, 70, 71, 74, 75
 * and 90, in the MySQL dialect (IF, ISNULL, MID, LIMIT, CONCAT). Each method turns its arguments
 * into one SQL string (company code, CNPJ, a date range, and a nature-of-operations code "1", "2"
 * or "3") and hands it to CN.ExecutarQuery together with its ref result parameter. String
 * arguments that end up inside the SQL text go through Seguro first. Registers 50 and 51 read
 * nfs_cfop_SINTEGRA_IN and nfs_icms_SINTEGRA_DB, which only PreparaTabelaNFeSaida_MANUTENCAO fills
 * on rows where they are null, so that method has to run before those registers for the columns to
 * have values.
 */
using System;
using System.Data;

namespace dllSintegra
{
    /// <summary>
    /// Declares no fields of its own, so each method depends only on its arguments and on what it
    /// inherits from ClasseBase, and calls on one instance do not affect each other.
    /// </summary>
    internal class Sintegra_DB : ClasseBase
    {
        /// <summary>
        /// Gives the inherited _Tabela and _CampoPK fields the table name and primary-key column
        /// that ClasseBase works with for this class.
        /// </summary>
        public override void DefinirTabelaECampoPK()
        {
            _Tabela = "sintegra";
            _CampoPK = "sin_codigo_IN";
        }

        /// <summary>
        /// Doubles backslashes and single quotes so that a value placed between quotes in the SQL
        /// keeps its quote characters as text. For example, O'Brien becomes O''Brien and a\b
        /// becomes a\\b. A null argument returns null, and concatenating null into a string adds
        /// nothing.
        /// </summary>
        private static string Seguro(string pValor)
        {
            return pValor == null ? null : pValor.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Register 10 has one row per company: CNPJ, IE, name, municipality and UF abbreviation,
        /// plus an empty fax column. pEmpresa is an int, so concatenating it can add nothing but
        /// digits and an optional minus sign.
        /// </summary>
        public void RetornaRegistro_10(int pEmpresa, ref DataRow DR)
        {
            // The INNER JOIN on uf means a company whose emp_UF_IN matches no uf row returns no
            // row at all.
            string Sql = "SELECT  '10' AS Registro, emp_cnpj_VC,emp_IE_VC, emp_razao_VC,emp_nomemunicipio_VC, uf_abreviatura_CH AS UF_VC,'' AS FAX_VC " +
                         " FROM empresa " +
                         " INNER JOIN uf ON uf_codigo_IN = emp_UF_IN " +
                         " WHERE emp_codigo_IN =" + pEmpresa;

            CN.ExecutarQuery(Sql, ref DR);
        }

        /// <summary>
        /// Normalises CFOP values and fills the per-invoice Sintegra columns that registers 50 and
        /// 51 read. It runs five UPDATEs in sequence with no WHERE on the first one, so every entry
        /// item is rewritten on every call.
        /// </summary>
        public void PreparaTabelaNFeSaida_MANUTENCAO()
        {
            string Sql = "";
            // Replaces the first digit of each entry item's CFOP with '1' when its invoice's
            // nfe_UF_VC is 'MG' and with '2' otherwise, keeping the rest of the code. For example,
            // 5102 on an MG invoice becomes '1' + '102' = 1102, and 6102 on an SP invoice becomes
            // 2102. A null UF makes the comparison null, and IF treats that as false, so it takes
            // '2'.
            Sql = "UPDATE itemnotafiscalentrada "
                + " SET ine_CFOP_IN = CONCAT(IF((SELECT nfe_UF_VC "
                + "                            FROM notafiscalentrada "
                + "                            WHERE nfe_codigo_IN = ine_notafiscalentrada_IN) = 'MG','1', " +
                "'2'), SUBSTRING(ine_CFOP_IN, 2, 4)) ; ";
            CN.ExecutarQuery(Sql);
            // Copies the rounded ICMS rate of a single item (the one LIMIT 1 returns) into the
            // invoice. IF(ISNULL(x), -1, x) = -1 matches both null and -1, so only unset rows
            // change and values already filled are kept. An invoice with no items gets null from
            // the subquery and stays unset.
            Sql = " UPDATE notafiscalsaida SET nfs_icms_SINTEGRA_DB = "
                  + "(SELECT  ROUND(ins_icms_DB, 2) FROM itemnotafiscalsaida WHERE ins_notafiscalsaida_IN = nfs_codigo_IN LIMIT 1) WHERE IF(ISNULL(" +
                  "nfs_icms_SINTEGRA_DB), -1, nfs_icms_SINTEGRA_DB) = -1;";
            CN.ExecutarQuery(Sql);
            // Same selection rule as the ICMS update above, for the CFOP: only invoices whose
            // nfs_cfop_SINTEGRA_IN is null or -1 receive the CFOP of one of their items.
            Sql = " UPDATE notafiscalsaida SET nfs_cfop_SINTEGRA_IN = "
                  + "(SELECT(ins_cfop_IN) FROM itemnotafiscalsaida WHERE ins_notafiscalsaida_IN = nfs_codigo_IN LIMIT 1) " +
                  " WHERE IF(ISNULL(nfs_cfop_SINTEGRA_IN),-1,nfs_cfop_SINTEGRA_IN) =-1; ";
            CN.ExecutarQuery(Sql);

            // A CTe CFOP starting with 6 gets 2 as its first digit, so 6353 becomes 2353. The
            // result starts with 2, which neither this update nor the next one matches, so running
            // them again changes nothing further.
            Sql = " UPDATE notafiscalentradacte SET cte_CFOP_IN = CONCAT(2, SUBSTRING(cte_CFOP_IN, 2, 4)) WHERE "
                  + "SUBSTRING(cte_CFOP_IN, 1 ,1) = 6 ";
            CN.ExecutarQuery(Sql);
            // A CTe CFOP starting with 5 gets 1 as its first digit, so 5353 becomes 1353.
            Sql = " UPDATE notafiscalentradacte SET cte_CFOP_IN = CONCAT(1, SUBSTRING(cte_CFOP_IN, 2, 4)) WHERE "
                  + "SUBSTRING(cte_CFOP_IN, 1 ,1) = 5 ";
            CN.ExecutarQuery(Sql);
        }

        /// <summary>
        /// Register 11 holds the company's address and contact in one row. A null emp_contato_VC is
        /// reported as 0, not as an empty value.
        /// </summary>
        public void RetornaRegistro_11(int pEmpresa, ref DataRow DR)
        {
            string Sql = "SELECT  '11' AS Registro, emp_logradouro_VC AS Logradouro, emp_numero_VC AS Numero, " +
                         "emp_complemento_VC AS Complemento, emp_bairro_VC AS Bairro, emp_CEP_VC AS CEP, " +
                         "IF(ISNULL(emp_contato_VC), 0, emp_contato_VC) AS NomeContato, emp_telefone_VC AS Telefone " +
                         " FROM empresa WHERE emp_codigo_IN = " + pEmpresa;

            CN.ExecutarQuery(Sql, ref DR);
        }

        /// <summary>
        /// Register 50 has one row per invoice, with entries from notafiscalentrada and exits from
        /// notafiscalsaida put together by UNION ALL. pNaturezaOperacoes is only compared with
        /// literals and never concatenated, which is why it is the one string argument not passed
        /// through Seguro.
        /// </summary>
        public void RetornarRegistro_50(string pCNPJ, ref DataTable DT, string pDataInicial, string pDataFinal,
            string pNaturezaOperacoes)
        {
            pCNPJ = Seguro(pCNPJ);
            pDataInicial = Seguro(pDataInicial);
            pDataFinal = Seguro(pDataFinal);

            string Sql = "";
            string Sql1 = "";
            string Sql2 = "";
            // Exit half. It ends right after its joins so that the branches below can append the
            // WHERE clause, and in case "1" an extra join as well. Its 17 columns must stay in the
            // same order as the entry half because UNION ALL pairs columns by position.
            Sql2 = "SELECT  '50' AS Registro, IF(ISNULL(cli_cnpj_VC), cli_cpf_VC, cli_cnpj_VC) AS CNPJ_CPF, "
                 + "IF(ISNULL(cli_IE_VC)  OR cli_IE_VC = '', 'ISENTO', cli_IE_VC) AS IE, " +
                   "IF(ISNULL(nfs_enviosefaz_DT), 0, nfs_enviosefaz_DT) AS DataSaida, " +
                   "uf_abreviatura_CH AS UF, nfs_modelo_CH AS Modelo, nfs_serie_CH AS Serie, " +
                   "nfs_numero_IN AS Numero, nfs_cfop_SINTEGRA_IN  AS CFOP, IF(oes_saida_BT  = '1' ,'P','T') AS EmitenteNotaFiscal, " +
                   "IF(ISNULL(nfs_valornota_DB), 0,  ROUND(nfs_valornota_DB, 2)) AS ValorNotaFiscal, " +
                   "IF(ISNULL(nfs_valorBCICMS_DB), 0,  ROUND(nfs_valorBCICMS_DB, 2)) AS BaseCalculoICMS, " +
                   "IF(ISNULL(nfs_valoricms_DB), 0, ROUND(nfs_valoricms_DB, 2)) AS ValorICMS, " +
                   "'0' AS ValorAmparado, '0' AS ValorNaoFiraDebCred, nfs_icms_SINTEGRA_DB  AS ALI_ICMS, " +
                   "IF(IF(ISNULL(nfs_status_IN), 0, nfs_status_IN) = 4, 'S', 'N') AS Situacao " +
                 " FROM notafiscalsaida " +
                 " inner join operacaoentradasaida on oes_codigo_IN = nfs_operacao_IN " +
                 " INNER JOIN empresa ON replace(replace(replace(emp_cnpj_VC,'-',''),'/',''),'.','') = replace(replace(replace(nfs_cnpj_VC,'-',''),'/',''),'.','') " +
                 " INNER JOIN cliente ON cli_codigo_IN = nfs_cliente_IN " +
                 " INNER JOIN enderecocliente ON end_codigo_IN = nfs_endereco_IN " +
                 " INNER JOIN uf ON uf_codigo_IN = end_uf_IN ";
            // Entry half. Its filter is fixed: the first ten characters of the emission date,
            // compared as text, must fall within the range, so dates must arrive as yyyy-MM-dd.
            // For example, '2023-01-15 10:20:00' is kept for the range 2023-01-01 to 2023-01-31.
            // The CNPJ is compared after '-', '/' and '.' are removed, so pCNPJ must be digits
            // only. CFOP and rate come from a single item row picked by LIMIT 1.
            Sql1 = "SELECT  '50' AS Registro, IF(ISNULL(for_cnpj_VC), '', for_cnpj_VC) AS CNPJ_CPF, " +
                   "IF(ISNULL(for_IE_VC) OR for_IE_VC = '', 'ISENTO', for_IE_VC) AS IE, " +
                   "IF(ISNULL(nfe_dataemissao_DT), 0, nfe_dataemissao_DT) AS DataSaida, " +
                   "uf_abreviatura_CH AS UF, nfe_modelo_VC AS Modelo, nfe_serie_CH AS Serie, " +
                   "nfe_numeroNFe_VC AS Numero, (SELECT ine_cfop_IN FROM itemnotafiscalentrada WHERE ine_notafiscalentrada_IN = nfe_codigo_IN LIMIT 1)  AS CFOP, " +
                   "'P' AS EmitenteNotaFiscal, IF(ISNULL(nfe_valornotafiscal_DB), 0, nfe_valornotafiscal_DB) AS ValorNotaFiscal, " +
                   "IF(ISNULL(nfe_TotalBC_DB), 0, nfe_TotalBC_DB) AS BaseCalculoICMS, " +
                   "IF(ISNULL(nfe_valoricms_DB), 0, nfe_valoricms_DB) AS ValorICMS, " +
                   "'0' AS ValorAmparado, '0' AS ValorNaoFiraDebCred, " +
                   "(SELECT ine_icms_DB FROM itemnotafiscalentrada WHERE ine_notafiscalentrada_IN = nfe_codigo_IN LIMIT 1)  AS ALI_ICMS, " +
                   "'N' AS Situacao " +
                   " FROM notafiscalentrada " +
                   " INNER JOIN fornecedor ON for_codigo_IN = nfe_fornecedor_IN " +
                   " INNER JOIN uf ON uf_codigo_IN = for_enduf_IN" +
                   " where MID(nfe_dataemissao_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "'  " +
                   " and replace(replace(replace(nfe_cnpjdestino_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";
            // Case "1" puts no status filter on exits, unlike cases "2" and "3". Any code other
            // than "1" to "3" appends nothing, so the exit half then has no date, status or CNPJ
            // condition at all.
            if (pNaturezaOperacoes == "1")
            {
                // The items are joined to keep interstate sales (company UF different from
                // customer UF) with an item whose CST is other than 0; grouping by invoice leaves
                // one row per invoice.
                Sql2 += " INNER JOIN itemnotafiscalsaida ON ins_notafiscalsaida_IN = nfs_codigo_IN where MID(nfs_enviosefaz_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "'  " +
                    "AND NOT emp_UF_IN = end_uf_IN AND NOT ins_cstICMS_CH = 0 and replace(replace(replace(nfs_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "' GROUP BY nfs_codigo_IN";
            }
            if (pNaturezaOperacoes == "2")
            {
                // Interstate sales with status 2 or 4 only, one row per invoice.
                Sql2 += " WHERE MID(nfs_enviosefaz_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "' AND NOT " +
                    "emp_UF_IN = end_uf_IN AND nfs_status_IN IN(2,4)  and replace(replace(replace(nfs_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";
            }
            // All exits in the period with status 2 or 4, whatever the customer's UF.
            if (pNaturezaOperacoes == "3")
            {
                Sql2 += " where MID(nfs_enviosefaz_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "'  " +
                    " and nfs_status_IN IN(2,4)  and replace(replace(replace(nfs_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";
            }

            // Column names come from the first SELECT of the union, here the entry half, and the
            // outer SELECT only wraps the union as a derived table.
            Sql = "SELECT * from ( " + Sql1 + " UNION ALL " + Sql2 + ") AS T";
            CN.ExecutarQuery(Sql, ref DT);
        }

        /// <summary>
        /// Register 51 has one row per invoice with its IPI values. Entries need status 2 or 4 and
        /// must match the company on both the issuing CNPJ (through the join) and the destination
        /// CNPJ. Situacao is 'S' only for status 4, and a null status counts as 0.
        /// </summary>
        public void RetornaRegistro_51(string pCNPJ, ref DataTable DT, string pDataInicial, string pDataFinal,
            string pNaturezaOperacoes)
        {
            pCNPJ = Seguro(pCNPJ);
            pDataInicial = Seguro(pDataInicial);
            pDataFinal = Seguro(pDataFinal);

            string Sql = "";
            string Sql1 = "";
            string Sql2 = "";

            // Exit half, left open after its joins for the branch that matches pNaturezaOperacoes.
            // Its 14 columns must line up by position with the entry half, and the unnamed first
            // column carries the 'SAÍDA' tag.
            Sql1 = "SELECT  'SAÍDA', IF(ISNULL(cli_cnpj_VC), cli_cpf_VC, cli_cnpj_VC) AS CNPJ_CPF, " +
                      "IF(ISNULL(cli_IE_VC) OR cli_IE_VC = '', 'ISENTO', cli_IE_VC) AS IE, IF(ISNULL(nfs_enviosefaz_DT) " +
                      "OR nfs_enviosefaz_DT = '',0, nfs_enviosefaz_DT) AS DataEmissao, " +
                      "uf_abreviatura_CH AS UF, nfs_serie_CH AS Serie, nfs_numero_IN AS Numero, nfs_cfop_SINTEGRA_IN  " +
                      "AS CFOP, IF(ISNULL(nfs_valornota_DB), 0, ROUND(nfs_valornota_DB, 2)) AS ValorNotaFiscal, " +
                      "IF(ISNULL(nfs_valoripi_DB), 0, ROUND(nfs_valoripi_DB, 2)) AS ValorIPI, '0' AS ValorAmparado, " +
                      "'0' AS ValorNaoFiraDebCred, ' ' AS EspacoEmBranco, " +
                      "IF(IF(ISNULL(nfs_status_IN), 0, nfs_status_IN) = 4, 'S', 'N') AS Situacao " +
                    " FROM notafiscalsaida INNER JOIN empresa ON replace(replace(replace(emp_cnpj_VC,'-',''),'/',''),'.','') = replace(replace(replace(nfs_cnpj_VC,'-',''),'/',''),'.','') " +
                    " INNER JOIN cliente ON cli_codigo_IN = nfs_cliente_IN " +
                    " INNER JOIN enderecocliente ON end_codigo_IN = nfs_endereco_IN " +
                    " INNER JOIN uf ON uf_codigo_IN = end_uf_IN";
            // Entry half. Because it comes first in the union, its unnamed tag column and its
            // aliases set the result's column names. An empty emission date, and not only a null
            // one, is reported as 0.
            Sql2 = "SELECT  'ENTRADA', IF(ISNULL(for_cnpj_VC), for_cpf_VC, for_cnpj_VC) AS CNPJ_CPF, " +
                   "IF(ISNULL(for_IE_VC) OR for_IE_VC = '', 'ISENTO', for_IE_VC) AS IE, IF(ISNULL(nfe_dataemissao_DT) OR " +
                   "nfe_dataemissao_DT = '',0, nfe_dataemissao_DT) AS DataEmissao, uf_abreviatura_CH AS UF, " +
                   "nfe_serie_CH AS Serie, nfe_numeroNFe_VC AS Numero, " +
                   "(SELECT ine_CFOP_IN FROM itemnotafiscalentrada WHERE ine_notafiscalentrada_IN = nfe_codigo_IN LIMIT 1) " +
                   " AS CFOP, IF(ISNULL(nfe_valornotafiscal_DB), 0, ROUND(nfe_valornotafiscal_DB, 2)) AS " +
                   "ValorNotaFiscal, IF(ISNULL(nfe_valorIPI_DB), 0, ROUND(nfe_valorIPI_DB, 2)) AS ValorIPI, '0' AS " +
                   "ValorAmparado, '0' AS ValorNaoFiraDebCred, ' ' AS EspacoEmBranco, " +
                   "IF(IF(ISNULL(nfe_status_IN), 0, nfe_status_IN) = 4, 'S', 'N') AS Situacao " +
                 " FROM notafiscalentrada" +
                 " INNER JOIN empresa ON replace(replace(replace(emp_cnpj_VC,'-',''),'/',''),'.','') = replace(replace(replace(nfe_cnpj_VC,'-',''),'/',''),'.','') " +
                 " INNER JOIN fornecedor ON for_codigo_IN = nfe_fornecedor_IN " +
                 " INNER JOIN uf ON uf_codigo_IN = for_enduf_IN" +
                 " where MID(nfe_dataemissao_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "'  " +
                 " and nfe_status_IN IN(2,4)  and replace(replace(replace(nfe_cnpjdestino_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";

            // Interstate exits with status 2 or 4 that have at least one item with CST other than
            // 0. The item join repeats the invoice once per item, and GROUP BY nfs_codigo_IN puts
            // it back to one row.
            if (pNaturezaOperacoes == "1")
            {
                Sql1 += " INNER JOIN itemnotafiscalsaida ON ins_notafiscalsaida_IN = nfs_codigo_IN " +
                        "WHERE MID(nfs_enviosefaz_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "' AND NOT " +
                        "emp_UF_IN = end_uf_IN AND NOT ins_cstICMS_CH = 0 AND nfs_status_IN IN(2,4)  AND " +
                        "replace(replace(replace(nfs_CNPJ_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "' GROUP BY nfs_codigo_IN";
            }
            // Interstate exits with status 2 or 4, with no item join, so each invoice appears
            // once.
            if (pNaturezaOperacoes == "2")
            {
                Sql1 += " WHERE MID(nfs_enviosefaz_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "' AND NOT " +
                        "emp_UF_IN = end_uf_IN AND nfs_status_IN IN(2,4)  AND replace(replace(replace(nfs_CNPJ_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";
            }
            // Every exit with status 2 or 4 in the period, whatever the UF. Any other code leaves
            // the exit half without filters.
            if (pNaturezaOperacoes == "3")
            {
                Sql1 += " where MID(nfs_enviosefaz_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "'" +
                        "   AND  nfs_status_IN IN(2,4)  AND  replace(replace(replace(nfs_CNPJ_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";
            }

            // Entries come first, then exits; the first column tells them apart.
            Sql = " SELECT * from (" + Sql2 + " UNION ALL " + Sql1 + ") AS T";
            CN.ExecutarQuery(Sql, ref DT);
        }

        /// <summary>
        /// Register 54 has one row per invoice item, entries first and exits second. The
        /// tax-substitution code is always '040'. Gross value is price times quantity rounded to
        /// two places, so 3 × 10.005 = 30.015 is reported as 30.02 or 30.01 depending on how the
        /// stored double rounds.
        /// </summary>
        public void RetornaRegistro_54(ref DataTable DT, string pCNPJ, string pDataInicial, string pDataFinal,
            string pNaturezaOperacao, bool pRegistro74)
        {
            pCNPJ = Seguro(pCNPJ);
            pDataInicial = Seguro(pDataInicial);
            pDataFinal = Seguro(pDataFinal);

            string Sql = "";
            // VENDA
            string Sql1 = " SELECT '54' AS Registro, IF(ISNULL(cli_cnpj_VC), cli_cpf_VC, cli_cnpj_VC) AS CNPJ_CPF, " +
                          "nfs_modelo_CH AS Modelo, nfs_serie_CH  AS Serie, nfs_numero_IN AS Numero, ins_cfop_IN AS CFOP, " +
                          "'040'  AS CodigoSubstituicaoTributaria, ins_item_IN   AS NumeroOrdemItemNF, " +
                          "pro_codigo_IN AS CodigoProduto, IF(ISNULL(ins_quantidade_DB), 0, ins_quantidade_DB) AS " +
                          "QuantidadeProduto, IF(ISNULL(ins_preco_DB), 0, ROUND(ins_preco_DB * ins_quantidade_DB, 2)) AS " +
                          "ValorBrutoProduto, IF(ISNULL(ins_valordesconto_DB), 0, ROUND(ins_valordesconto_DB, 2)) AS ValorDesconto, " +
                          "IF(ISNULL(ins_valorICMS_DB), 0, ROUND(ins_valorICMS_DB, 2)) AS BaseCalculoICMS, " +
                          "IF(ISNULL(ins_valorBCicmsst_DB), 0, ROUND(ins_valorBCicmsst_DB, 2)) AS BaseCalculoICMSST, " +
                          "IF(ISNULL(ins_valorIPI_DB), 0, ROUND(ins_valorIPI_DB, 2)) AS ValorIPI, ins_icms_DB AS ALI_ICMS " +
                          " FROM itemnotafiscalsaida INNER JOIN notafiscalsaida ON nfs_codigo_IN = ins_notafiscalsaida_IN " +
                          " INNER JOIN empresa ON  replace(replace(replace(emp_cnpj_VC,'-',''),'/',''),'.','') = replace(replace(replace(nfs_cnpj_VC,'-',''),'/',''),'.','') " +
                          " INNER JOIN produto ON pro_codigo_IN = ins_produto_IN  INNER JOIN cliente ON cli_codigo_IN = nfs_cliente_IN ";

            // Entry items are tied to the company through nfe_empresa_IN rather than by CNPJ, but
            // rows are still restricted to the destination CNPJ and the date range. There is no
            // status filter on entries here.
            string Sql2 = " SELECT '54' AS Registro, IF(ISNULL(for_cnpj_VC), ' ', for_cnpj_VC) AS CNPJ_CPF, " +
                          "nfe_modelo_VC AS Modelo, nfe_serie_CH  AS Serie, nfe_numeroNFe_VC AS Numero, ine_cfop_IN AS CFOP, " +
                          "'040'         AS CodigoSubstituicaoTributaria, ine_sequencia_IN AS NumeroOrdemItemNF, " +
                          "pro_codigo_IN AS CodigoProduto, IF(ISNULL(ine_quantidade_DB), 0, ine_quantidade_DB)  AS " +
                          "QuantidadeProduto, IF(ISNULL(ine_preco_DB), 0, ROUND(ine_preco_DB * ine_quantidade_DB, 2)) AS " +
                          "ValorBrutoProduto, '0' AS ValorDesconto, IF(ISNULL(ine_valorICMS_DB), 0, ROUND(ine_valorICMS_DB, 2)) AS " +
                          "BaseCalculoICMS, IF(ISNULL(ine_valorBCST_DB), 0, ROUND(ine_valorBCST_DB, 2)) AS " +
                          "BaseCalculoICMSST, " +
                          "IF(ISNULL(ine_valorIPI_DB), 0, ROUND(ine_valorIPI_DB, 2)) AS ValorIPI, ROUND(ine_ICMS_DB, 2) AS " +
                          "ALI_ICMS " +
                          "FROM itemnotafiscalentrada " +
                          "INNER JOIN notafiscalentrada ON nfe_codigo_IN = ine_notafiscalentrada_IN " +
                          "INNER JOIN empresa ON  nfe_empresa_IN = emp_codigo_IN " +
                          "INNER JOIN produto ON pro_codigo_IN = ine_produto_IN  " +
                          "INNER JOIN fornecedor ON for_codigo_IN = nfe_fornecedor_IN " +
                          "where MID(nfe_dataemissao_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal +
                          "'  " +
                          " and replace(replace(replace(nfe_cnpjdestino_VC,'-',''),'/',''),'.','')  = '" + pCNPJ + "'";

            // For the inventory variant, the entry half truncates fields to fixed widths: model 2,
            // series 3, number 6, CFOP 4 and product code 14 characters, so number 123456789 is
            // reported as 123456. It uses the item's own product code and drops the produto join,
            // so items with no produto row are reported too.
            if (pRegistro74)
            {
                Sql2 = " SELECT '54' AS Registro, " +
                       "IF(ISNULL(for_cnpj_VC), ' ', for_cnpj_VC) AS CNPJ_CPF, " +
                       "SUBSTRING(nfe_modelo_VC,1,2) AS Modelo, SUBSTRING(nfe_serie_CH,1,3)  AS Serie, " +
                       "SUBSTRING(nfe_numeroNFe_VC,1,6) AS Numero, SUBSTRING(ine_cfop_IN,1,4) AS CFOP, " +
                       "'040'         AS CodigoSubstituicaoTributaria, ine_sequencia_IN AS NumeroOrdemItemNF, " +
                       "SUBSTRING(ine_codigoproduto_VC,1,14) AS CodigoProduto, IF(ISNULL(ine_quantidade_DB), 0, ine_quantidade_DB)  AS " +
                       "QuantidadeProduto, IF(ISNULL(ine_preco_DB), 0, ROUND(ine_preco_DB * ine_quantidade_DB, 2)) AS " +
                       "ValorBrutoProduto, '0' AS ValorDesconto, IF(ISNULL(ine_valorICMS_DB), 0, ROUND(ine_valorICMS_DB, 2)) AS " +
                       "BaseCalculoICMS, IF(ISNULL(ine_valorBCST_DB), 0, ROUND(ine_valorBCST_DB, 2)) AS " +
                       "BaseCalculoICMSST, " +
                       "IF(ISNULL(ine_valorIPI_DB), 0, ROUND(ine_valorIPI_DB, 2)) AS ValorIPI, ROUND(ine_ICMS_DB, 2) AS " +
                       "ALI_ICMS " +
                       "FROM itemnotafiscalentrada " +
                       "INNER JOIN notafiscalentrada ON nfe_codigo_IN = ine_notafiscalentrada_IN " +
                       "INNER JOIN empresa ON  nfe_empresa_IN = emp_codigo_IN " +
                       "INNER JOIN fornecedor ON for_codigo_IN = nfe_fornecedor_IN " +
                       "where MID(nfe_dataemissao_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal +
                       "'  " +
                       " and replace(replace(replace(nfe_cnpjdestino_VC,'-',''),'/',''),'.','')  = '" + pCNPJ + "'";
            }

            // Cases "1" and "2" join the customer address. Case "1" keeps all exits with status 2
            // or 4, and case "2" also requires a UF different from the company's.
            if (pNaturezaOperacao == "1")
                Sql1 += " INNER JOIN enderecocliente ON end_codigo_IN = nfs_endereco_IN  " +
                        " WHERE MID(nfs_enviosefaz_DT,1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal +
                        "' AND nfs_status_IN IN(2, 4) AND  replace(replace(replace(nfs_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";
            if (pNaturezaOperacao == "2")
                Sql1 += " INNER JOIN enderecocliente ON end_codigo_IN = nfs_endereco_IN  " +
                        " WHERE MID(nfs_enviosefaz_DT,1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal +
                        "' AND NOT emp_UF_IN = end_uf_IN AND nfs_status_IN IN(2, 4) AND  replace(replace(replace(nfs_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";
            // Case "3" has no WHERE to extend, so these conditions are appended to the cliente
            // join's ON clause. For an inner join this filters the same rows a WHERE would.
            if (pNaturezaOperacao == "3")
                Sql1 += " AND MID(nfs_enviosefaz_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal +
                        "'   and nfs_status_IN IN(2,4)  and  replace(replace(replace(nfs_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";

            // With no matching code the exit half has no filter, and every exit item joined to a
            // company and a customer is returned.
            Sql = " SELECT * from (" + Sql2 + " UNION ALL " + Sql1 + ") AS T";

            CN.ExecutarQuery(Sql, ref DT);
        }

        /// <summary>
        /// Register 70 has one row per CTe entry. Its rows are chosen only by the first ten
        /// characters of cte_dataemissao_DT within the range. Nulls become '' or 0, CIF_FOB
        /// defaults to 1 and Situacao defaults to 'N'.
        /// </summary>
        public void RetornaRegistro_70(string pCNPJ, ref DataTable DT, string pDataInicial, string pDataFinal,
            string pNaturezaOperacoes)
        {
            pDataInicial = Seguro(pDataInicial);
            pDataFinal = Seguro(pDataFinal);

            string Sql = "";

            // Registro 70 CTE Entradas
            Sql =
                "SELECT '70' AS Registro, IF(ISNULL(cte_cnpj_VC),'',cte_cnpj_VC) AS CNPJ, " +
                " IF(ISNULL(cte_IE_VC),'',cte_IE_VC) as IE, " +
                " IF(ISNULL(cte_dataemissao_DT),'',cte_dataemissao_DT) AS DataEmissao, IF(ISNULL(cte_UF_VC),'',cte_UF_VC) AS UF, " +
                " IF(ISNULL(cte_modelo_VC),'',cte_modelo_VC) AS Modelo, IF(ISNULL(cte_serie_CH),'',cte_serie_CH) AS Serie, " +
                " IF(ISNULL(cte_subserie_CH),'',cte_subserie_CH) AS Subserie, IF(ISNULL(cte_numeroNFe_VC),'',cte_numeroNFe_VC) AS NumeroDocumento, " +
                " IF(ISNULL(cte_CFOP_IN),0,cte_CFOP_IN) AS CFOP, IF(ISNULL(cte_valorTotal_DB),0,cte_valorTotal_DB) AS ValorDocumento, " +
                " IF(ISNULL(cte_valorBCICMS_DB),0,cte_valorBCICMS_DB) AS BaseDeCalculoICMS, IF(ISNULL(cte_valorICMS_DB),0,cte_valorICMS_DB) AS ValorICMS, " +
                " IF(ISNULL(cte_isenta_DB),0,cte_isenta_DB) AS ValorAmparadoPorIsencao, IF(ISNULL(cte_TotalOutro_DB),0,cte_TotalOutro_DB) AS ValorNaoFiraDebCred, " +
                " IF(ISNULL(cte_cif_fob_IN),1,cte_cif_fob_IN)  AS CIF_FOB, IF(ISNULL(cte_status_CH),'N',cte_status_CH) AS Situacao " +
                " FROM notafiscalentradacte  WHERE MID(cte_dataemissao_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "'  ";

            CN.ExecutarQuery(Sql, ref DT);
        }


        /// <summary>
        /// Register 71 uses the same CTe rows and date filter as register 70, adding the payer's
        /// CNPJ, IE and UF and the bill's own date. Here the CFOP column comes from
        /// cte_valorCFOP_DB, not cte_CFOP_IN.
        /// </summary>
        public void RetornaRegistro_71(string pCNPJ, ref DataTable DT, string pDataInicial, string pDataFinal,
            string pNaturezaOperacoes)
        {
            pDataInicial = Seguro(pDataInicial);
            pDataFinal = Seguro(pDataFinal);

            string Sql = "";

            // Registro 71 CTE Entradas
            Sql =
                "SELECT '71' AS Registro, IF(ISNULL(cte_cnpj_VC),'',cte_cnpj_VC) AS CNPJ, " +
                " IF(ISNULL(cte_IE_VC),'',cte_IE_VC) as IE, " +
                " IF(ISNULL(cte_dataemissao_DT),'',cte_dataemissao_DT) AS DataEmissao, IF(ISNULL(cte_UF_VC),'',cte_UF_VC) AS UF, " +
                " IF(ISNULL(cte_modelo_VC),'',cte_modelo_VC) AS Modelo, IF(ISNULL(cte_serie_CH),'',cte_serie_CH) AS Serie, " +
                " IF(ISNULL(cte_subserie_CH),'',cte_subserie_CH) AS Subserie, IF(ISNULL(cte_numeroNFe_VC),'',cte_numeroNFe_VC) AS NumeroDocumento, " +
                " IF(ISNULL(cte_valorCFOP_DB),0,cte_valorCFOP_DB) AS CFOP, IF(ISNULL(cte_valorTotal_DB),0,cte_valorTotal_DB) AS ValorDocumento, " +
                " IF(ISNULL(cte_valorBCICMS_DB),0,cte_valorBCICMS_DB) AS BaseDeCalculoICMS, IF(ISNULL(cte_valorICMS_DB),0,cte_valorICMS_DB) AS ValorICMS, " +
                " IF(ISNULL(cte_isenta_DB),0,cte_isenta_DB) AS ValorAmparadoPorIsencao, IF(ISNULL(cte_TotalOutro_DB),0,cte_TotalOutro_DB) AS ValorNaoFiraDebCred, " +
                " IF(ISNULL(cte_cif_fob_IN),1,cte_cif_fob_IN)  AS CIF_FOB, IF(ISNULL(cte_status_CH),'N',cte_status_CH) AS Situacao, " +
                " IF(ISNULL(cte_cnpjtomador_VC),'',cte_cnpjtomador_VC) AS CnpjTomador, " +
                " IF(ISNULL(cte_IEtomador_VC),'',cte_IEtomador_VC) AS IeTomador, " +
                " IF(ISNULL(cte_UFtomador_VC),'',cte_UFtomador_VC) AS UFTomador, " +
                " IF(ISNULL(cte_dataEmiConhec_DT),'',cte_dataEmiConhec_DT) AS DataEmissaoConhecimento " +
                " FROM notafiscalentradacte  WHERE MID(cte_dataemissao_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "'  ";

            CN.ExecutarQuery(Sql, ref DT);
        }
        /// <summary>
        /// Register 74 returns inventory from entry items in the year up to pData74. pData74 must
        /// be parseable; Seguro passes null on unchanged, and DateTime.Parse then throws
        /// ArgumentNullException.
        /// </summary>
        public void RetornaRegistro_74(string pCNPJ, ref DataTable DT, string pDataInicial, string pDataFinal,
            string pData74)
        {
            pCNPJ = Seguro(pCNPJ);
            pData74 = Seguro(pData74);

            // Start of a one-year window ending at pData74, built from its parts with month and day
            // padded to two digits. For example, 2023-03-05 gives "2022-03-05". Because the string is
            // assembled rather than computed with DateTime, 2024-02-29 yields "2023-02-29" without throwing.
            // DateTime.Parse throws when pData74 cannot be parsed under the current culture.
            string Data74Sql = (DateTime.Parse(pData74).Year - 1) + "-" + DateTime.Parse(pData74).Month.ToString("00") + "-" +
                               DateTime.Parse(pData74).Day.ToString("00");
            string Sql = "";

            string Sql1 = "";
            string Sql2 = "";

            Sql2 = " SELECT DISTINCT 'SAIDA' ,   pro_codigo_IN AS CodigoProduto, " +
                   "IF(ISNULL((SELECT  IF(ISNULL(MOV.mov_saldo_NM), 0, MOV.mov_saldo_NM) " +
                   " FROM movimentacaoestoque AS MOV " +
                   " WHERE  MOV.mov_produto_IN = pro_codigo_IN AND MOV.mov_armazem_IN = 1 " +
                   " AND MID(MOV.mov_datamovimentacao_DT, 1, 10) BETWEEN '" + Data74Sql + "' AND '" + pData74 + "' " +
                   " ORDER BY MOV.mov_codigo_IN DESC LIMIT 1))  " +
                   " ,0, (SELECT   IF(ISNULL(MOV.mov_saldo_NM), 0, MOV.mov_saldo_NM) " +
                   " FROM movimentacaoestoque AS MOV " +
                   " WHERE MOV.mov_produto_IN = pro_codigo_IN " +
                   " AND MOV.mov_armazem_IN = 1 " +
                   " AND MID(MOV.mov_datamovimentacao_DT,1,10) BETWEEN '" + Data74Sql + "' " +
                   " AND '" + pData74 + "' " +
                   " ORDER BY MOV.mov_codigo_IN DESC LIMIT 1)  " +
                   " ) AS Quantidade, " +
                   " pro_precovenda_DB AS ValorProduto, " +
                   " '1' AS CodigoDePosse, '000' AS CNPJ, '' AS InscricaoEstadual , " +
                   " IF(ISNULL(uf_abreviatura_CH), '', uf_abreviatura_CH) AS UF " +
                   " FROM itemnotafiscalsaida " +
                   " INNER JOIN notafiscalsaida ON nfs_codigo_IN = ins_notafiscalsaida_IN " +
                   " INNER JOIN produto ON pro_codigo_IN = ins_produto_IN " +
                   " INNER JOIN unidade ON uni_codigo_IN = pro_unidadevenda_IN " +
                   " INNER JOIN empresa ON REPLACE(REPLACE(REPLACE(emp_cnpj_VC, '-', ''), '/', ''), '.', '') = " +
                   "REPLACE(REPLACE(REPLACE(nfs_cnpj_VC, '-', ''), '/', ''), '.', '') " +
                   " INNER JOIN uf ON uf_codigo_IN = emp_UF_IN " +
                   " INNER JOIN produtocortamanho ON pct_produto_IN = pro_codigo_IN" +
                   " WHERE MID(nfe_dataemissao_DT, 1,10) <= '" + pData74 + "' AND nfs_status_IN IN(2,4) and " +
                   " replace(replace(replace(emp_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "' ";

            // Groups entry items with status 2 or 4 by their own product code within the one-year
            // window. Each quantity is rounded to three places before summing, so 1.2344 and 2
            // give 1.234 + 2.000 = 3.234. ValorProduto sums price times quantity unrounded, so
            // price 10 on 1.2344 plus price 5 on 2 gives 22.344.
            Sql1 = " SELECT  ine_codigoproduto_VC AS CodigoProduto,  " +
                   " SUM(ROUND(ine_quantidade_DB,3)) AS Qtd,  " +
                   " SUM(ine_preco_DB*ine_quantidade_DB) AS ValorProduto,  " +
                   " '1' AS CodigoDePosse,  " +
                   " '000' AS CNPJ,  " +
                   " '' AS InscricaoEstadual,  " +
                   " IF(ISNULL(uf_abreviatura_CH), '', uf_abreviatura_CH) AS UF  " +
                   " FROM itemnotafiscalentrada  " +
                   " INNER JOIN notafiscalentrada ON nfe_codigo_IN = ine_notafiscalentrada_IN  " +
                   " INNER JOIN empresa ON REPLACE(REPLACE(REPLACE(emp_cnpj_VC, '-', ''), '/', ''), '.', '') = " +
                   "REPLACE(REPLACE(REPLACE(nfe_cnpjdestino_VC, '-', ''), '/', ''), '.', '') " +
                   " INNER JOIN uf ON uf_codigo_IN = emp_UF_IN  " +
                   " WHERE MID(nfe_dataemissao_DT, 1,10) BETWEEN '" + Data74Sql + "' AND '" + pData74 + "' AND " +
                   "nfe_status_IN IN(2,4) and replace(replace(replace(emp_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "' " +
                   " GROUP BY ine_codigoproduto_VC";

            // The query that runs is the grouped entry query alone.
            Sql = Sql1;
            CN.ExecutarQuery(Sql, ref DT);
        }
        /// <summary>
        /// Register 75 has one row per product code, taken from entry and exit items. Data74Sql is
        /// computed before pRegistro74 is checked, so pData74 must parse even when the inventory
        /// variant is off, or DateTime.Parse throws.
        /// </summary>
        public void RetornaRegistro_75(string pCNPJ, ref DataTable DT, string pDataInicial, string pDataFinal,
            string pNaturezaOperacoes, bool pRegistro74, string pData74)
        {
            pCNPJ = Seguro(pCNPJ);
            pDataInicial = Seguro(pDataInicial);
            pDataFinal = Seguro(pDataFinal);
            pData74 = Seguro(pData74);

            // Same one-year window start as in RetornaRegistro_74, for example 2023-03-05 gives
            // "2022-03-05".
            string Data74Sql = (DateTime.Parse(pData74).Year - 1) + "-" + DateTime.Parse(pData74).Month.ToString("00") + "-" +
                               DateTime.Parse(pData74).Day.ToString("00");

            string Sql = "";

            string Sql1 = "";
            string Sql2 = "";

            // Exit half, left open after its joins for the branch that matches pNaturezaOperacoes.
            // Its 11 columns must line up by position with the entry half; the first column is the
            // unnamed 'SAIDA' tag, and the date columns are left empty.
            Sql2 = "SELECT  DISTINCT 'SAIDA' , '' AS DataInicial, '' AS DataFinal, pro_codigo_IN AS CodMercadoria, pro_ncm_VC AS CodigoNCM, pro_descricao_VC AS DescricaoProduto, " +
                   "IF(ISNULL(uni_referencia_CH), '', uni_referencia_CH) AS UnidadeMedida, ROUND(ins_IPI_DB, 2) AS ALI_IPI, ROUND(ins_icms_DB, 2) AS ALI_ICMS, '0' AS " +
                   "PorcentagemReducaoICMS, IF(ISNULL(nfs_valorBCICMSST_DB), 0, ROUND(nfs_valorBCICMSST_DB, 2)) AS BaseCalculoICMSST " +
                   "FROM itemnotafiscalsaida INNER JOIN notafiscalsaida ON nfs_codigo_IN = ins_notafiscalsaida_IN INNER JOIN produto ON pro_codigo_IN = ins_produto_IN " +
                   "INNER JOIN unidade ON uni_codigo_IN = pro_unidadevenda_IN " +
                   "INNER JOIN empresa ON replace(replace(replace(emp_cnpj_VC,'-',''),'/',''),'.','') = replace(replace(replace(nfs_cnpj_VC,'-',''),'/',''),'.','') ";

            // Entry half for the requested period, using the produto and unidade rows for code,
            // NCM, description and unit. Only items with status 2 or 4 sent to pCNPJ are kept.
            Sql1 = "SELECT  DISTINCT 'ENTRADA', '' AS DataInicial, '' AS DataFinal, pro_codigo_IN AS CodMercadoria, pro_ncm_VC AS CodigoNCM, pro_descricao_VC AS DescricaoProduto, " +
                   "IF(ISNULL(uni_referencia_CH), '', uni_referencia_CH) AS UnidadeMedida, ROUND(ine_IPI_DB, 2) AS ALI_IPI, ROUND(ine_icms_DB, 2) AS ALI_ICMS, '0' AS " +
                   "PorcentagemReducaoICMS, IF(ISNULL(ine_valorBCICMS_DB), 0, ROUND(ine_valorBCICMS_DB, 2)) AS BaseCalculoICMSST " +
                   "FROM itemnotafiscalentrada INNER JOIN notafiscalentrada ON nfe_codigo_IN = ine_notafiscalentrada_IN INNER JOIN produto ON pro_codigo_IN = ine_produto_IN " +
                   "INNER JOIN unidade ON uni_codigo_IN = pro_unidadevenda_IN" +
                   " where MID(nfe_dataemissao_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "'  " +
                   " and nfe_status_IN IN(2,4)  and replace(replace(replace(nfe_cnpjdestino_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";

            // In the inventory variant, entries are read from the item's own fields, so products
            // with no produto row also appear. The result is the union of period items and items
            // from the year ending at pData74.
            if (pRegistro74)
            {
                // First part of the variant: period items grouped by their own full product code.
                Sql1 = " SELECT DISTINCT   'ENTRADA',  ''               AS DataInicial,  ''               AS DataFinal,  ine_codigoproduto_VC AS CodMercadoria,  ine_NCM_VC " +
                       "       AS CodigoNCM,  ine_descricaoproduto_VC AS DescricaoProduto,  ine_unidade_VC AS UnidadeMedida,  ROUND(ine_IPI_DB, 2) AS ALI_IPI,  ROUND(ine_icms_DB, 2) AS ALI_ICMS,  '0'              AS " +
                       "PorcentagemReducaoICMS,  IF(ISNULL(ine_valorBCICMS_DB), 0, ROUND(ine_valorBCICMS_DB, 2)) AS BaseCalculoICMSST " +
                       " FROM itemnotafiscalentrada " +
                       "   INNER JOIN notafiscalentrada  ON nfe_codigo_IN = ine_notafiscalentrada_IN " +
                       " where MID(nfe_dataemissao_DT, 1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "'  " +
                       " AND nfe_status_IN IN(2, 4) and replace(replace(replace(nfe_cnpjdestino_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "' group by ine_codigoproduto_VC";

                // Second part, for the one-year window, truncates the code to 14 characters. A
                // code longer than that appears in both forms, and the outer DISTINCT removes only
                // rows that match in every column.
                Sql1 = " SELECT DISTINCT * from (" + Sql1 + " UNION ALL  SELECT DISTINCT   'ENTRADA',  ''               AS DataInicial,  ''               AS DataFinal,  SUBSTRING(ine_codigoproduto_VC,1,14) AS CodMercadoria,  ine_NCM_VC " +
                       "       AS CodigoNCM,  ine_descricaoproduto_VC AS DescricaoProduto,  ine_unidade_VC AS UnidadeMedida,  ROUND(ine_IPI_DB, 2) AS ALI_IPI,  ROUND(ine_icms_DB, 2) AS ALI_ICMS,  '0'              AS " +
                       "PorcentagemReducaoICMS,  IF(ISNULL(ine_valorBCICMS_DB), 0, ROUND(ine_valorBCICMS_DB, 2)) AS BaseCalculoICMSST " +
                       " FROM itemnotafiscalentrada " +
                       "   INNER JOIN notafiscalentrada  ON nfe_codigo_IN = ine_notafiscalentrada_IN " +
                       " WHERE MID(nfe_dataemissao_DT, 1,10) BETWEEN '" + Data74Sql + "' AND '" + pData74 + "' AND nfe_status_IN IN(2, 4) and replace(replace(replace(nfe_cnpjdestino_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "' group by ine_codigoproduto_VC) AS E";
            }

            // Interstate exits with status 2 or 4 and an item CST other than 0. This filters on
            // the company's CNPJ, where registers 50 to 54 filter on the invoice's.
            if (pNaturezaOperacoes == "1")
                Sql2 += " INNER JOIN enderecocliente ON end_codigo_IN = nfs_endereco_IN  " +
                        " WHERE MID(nfs_enviosefaz_DT,1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "' AND NOT " +
                        "emp_UF_IN = end_uf_IN AND NOT ins_cstICMS_CH = 0 AND nfs_status_IN IN(2,4) and  replace(replace(replace(emp_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";
            // Interstate exits with status 2 or 4, whatever their CST.
            if (pNaturezaOperacoes == "2")
                Sql2 += " INNER JOIN enderecocliente ON end_codigo_IN = nfs_endereco_IN  " +
                        " WHERE MID(nfs_enviosefaz_DT,1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "' AND NOT " +
                        "emp_UF_IN = end_uf_IN AND nfs_status_IN IN(2,4) and  replace(replace(replace(emp_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";
            // Every exit with status 2 or 4 in the period; any other code leaves the exit half
            // unfiltered.
            if (pNaturezaOperacoes == "3")
                Sql2 += " WHERE MID(nfs_enviosefaz_DT,1,10) BETWEEN '" + pDataInicial + "' AND '" + pDataFinal + "' " +
                        "AND nfs_status_IN IN(2,4) and replace(replace(replace(emp_cnpj_VC,'-',''),'/',''),'.','') = '" + pCNPJ + "'";

            // GROUP BY CodMercadoria keeps one row per product code, so a product seen in both
            // entries and exits is reported once, and its other columns come from one of its rows.
            // Column names come from the entry half, which is first.
            Sql = "SELECT DISTINCT * from (" + Sql1 + " UNION ALL " + Sql2 + ") AS T Group by CodMercadoria";

            CN.ExecutarQuery(Sql, ref DT);
        }

        /// <summary>
        /// Register 90 has one row with the company's CNPJ and IE, selected by company code like
        /// registers 10 and 11.
        /// </summary>
        public void RetornaRegistro_90(int pEmpresa, ref DataRow DR)
        {
            string Sql = "SELECT '90' AS Registro__, emp_cnpj_VC AS CNPJ, emp_IE_VC AS IE FROM empresa WHERE emp_codigo_IN = " + pEmpresa + "; ";

            CN.ExecutarQuery(Sql, ref DR);
        }
    }
}
