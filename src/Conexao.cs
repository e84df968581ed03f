using System.Data;
using MySqlConnector;

namespace dllSintegra
{
    // Runs SQL on the ERP's MySQL/MariaDB database, on a connection of its own for each call.
    // Errors reach the caller.
    internal class Conexao
    {
        // Set by the caller before the first query, for example
        // "Server=127.0.0.1;Port=3307;Database=sintegra;User ID=sintegra;Password=sintegra".
        public static string StringConexao;

        public void ExecutarQuery(string pSql)
        {
            using (MySqlConnection Conn = new MySqlConnection(StringConexao))
            using (MySqlCommand Cmd = new MySqlCommand(pSql, Conn))
            {
                Conn.Open();
                Cmd.ExecuteNonQuery();
            }
        }

        public void ExecutarQuery(string pSql, ref DataTable DT)
        {
            DT = new DataTable();
            using (MySqlDataAdapter DA = new MySqlDataAdapter(pSql, StringConexao))
                DA.Fill(DT);
        }

        // Hands back the first row of the result, or null when there is none.
        public void ExecutarQuery(string pSql, ref DataRow DR)
        {
            DataTable DT = null;
            ExecutarQuery(pSql, ref DT);
            DR = DT.Rows.Count > 0 ? DT.Rows[0] : null;
        }
    }
}
