/*
 * Prints every SINTEGRA record of one company and period to the console. Main fills the connection
 * string, then asks Sintegra_DB for each record in turn into one reused DataRow or DataTable. Each
 * result goes with its label to Imprimir, which writes one line per row.
 */
using System;
using System.Data;
using dllSintegra;

namespace Exemplo
{
    // Prints the rows of every SINTEGRA record of one company and period, one line a row.
    // Arguments: connection string, company code, CNPJ, first date, last date, operations option
    // ("1", "2" or "3") and inventory date, for example
    // "Server=127.0.0.1;..." 1 11222333000181 2023-01-01 2023-01-31 3 2023-01-31
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // This has to run before any query, since every Conexao reads this static value when
            // it opens a connection.
            Conexao.StringConexao = args[0];
            // A non-numeric company code makes int.Parse throw before anything is queried.
            int pEmpresa = int.Parse(args[1]);
            string pCNPJ = args[2], pDataInicial = args[3], pDataFinal = args[4], pNatureza = args[5], pData74 = args[6];
            Sintegra_DB Sintegra = new Sintegra_DB();
            DataRow DR = null;
            DataTable DT = null;

            // Rewrites rows in the database (the tests expect entry CFOPs and sale rates changed),
            // and runs before the record queries so they read the rows it leaves.
            Sintegra.PreparaTabelaNFeSaida_MANUTENCAO();
            Sintegra.RetornaRegistro_10(pEmpresa, ref DR);
            Imprimir("10", DR);
            Sintegra.RetornaRegistro_11(pEmpresa, ref DR);
            Imprimir("11", DR);
            Sintegra.RetornarRegistro_50(pCNPJ, ref DT, pDataInicial, pDataFinal, pNatureza);
            Imprimir("50", DT);
            Sintegra.RetornaRegistro_51(pCNPJ, ref DT, pDataInicial, pDataFinal, pNatureza);
            Imprimir("51", DT);
            Sintegra.RetornaRegistro_54(ref DT, pCNPJ, pDataInicial, pDataFinal, pNatureza, false);
            Imprimir("54", DT);
            // With true, purchase items carry the supplier's product code instead of the internal
            // one.
            Sintegra.RetornaRegistro_54(ref DT, pCNPJ, pDataInicial, pDataFinal, pNatureza, true);
            Imprimir("54 inventario", DT);
            Sintegra.RetornaRegistro_70(pCNPJ, ref DT, pDataInicial, pDataFinal, pNatureza);
            Imprimir("70", DT);
            Sintegra.RetornaRegistro_71(pCNPJ, ref DT, pDataInicial, pDataFinal, pNatureza);
            Imprimir("71", DT);
            Sintegra.RetornaRegistro_74(pCNPJ, ref DT, pDataInicial, pDataFinal, pData74);
            Imprimir("74", DT);
            Sintegra.RetornaRegistro_75(pCNPJ, ref DT, pDataInicial, pDataFinal, pNatureza, false, pData74);
            Imprimir("75", DT);
            Sintegra.RetornaRegistro_75(pCNPJ, ref DT, pDataInicial, pDataFinal, pNatureza, true, pData74);
            Imprimir("75 inventario", DT);
            // An unknown company code leaves DR null, and Imprimir then prints nothing.
            Sintegra.RetornaRegistro_90(pEmpresa, ref DR);
            Imprimir("90", DR);
        }

        private static void Imprimir(string pRegistro, DataTable DT)
        {
            foreach (DataRow DR in DT.Rows)
                Imprimir(pRegistro, DR);
        }

        private static void Imprimir(string pRegistro, DataRow DR)
        {
            if (DR != null)
                Console.WriteLine(pRegistro + ": " + string.Join(" | ", DR.ItemArray));
        }
    }
}
