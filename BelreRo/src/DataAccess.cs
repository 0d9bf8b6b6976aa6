using System;
using System.Data;
using System.Data.SqlClient;

namespace BelreRo
{
    /// <summary>
    /// Dostep do bazy danych SQL Server.
    /// </summary>
    public class DataAccess
    {
        /// <summary>
        /// Zwraca otwarty reader; jego zamkniecie zamyka tez polaczenie.
        /// </summary>
        public SqlDataReader GetDataReader(string connectionString, string sql)
        {
            // The connection is not disposed here: ownership passes to the returned reader, and
            // closing that reader closes it. The catch closes it only when Open or ExecuteReader
            // fails, then rethrows.
            SqlConnection cnn = new SqlConnection(connectionString);
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand(sql, cnn);
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                cnn.Close();
                throw;
            }
        }

        /// <summary>
        /// Pierwsze pole pierwszego wiersza jako tekst (pusty gdy brak wiersza) z glownej bazy.
        /// </summary>
        public string GetFieldFromDB(string sql)
        {
            object value = ExecuteScalar(CnnString.Get(), sql);
            // ExecuteScalar gives null when there is no row; a NULL value arrives as DBNull, whose
            // ToString is also "".
            return value == null ? "" : value.ToString();
        }

        public object ExecuteScalar(string connectionString, string sql)
        {
            using (SqlConnection cnn = new SqlConnection(connectionString))
            {
                cnn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, cnn))
                    return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Wykonuje polecenie; zwraca true gdy sie NIE powiodlo.
        /// </summary>
        public bool RunProc(string connectionString, string sql, out string message)
        {
            string number;
            return RunProc(connectionString, sql, out message, out number);
        }

        /// <summary>
        /// Wykonuje polecenie; zwraca true gdy sie NIE powiodlo, z trescia i numerem bledu SQL.
        /// </summary>
        public bool RunProc(string connectionString, string sql, out string message, out string number)
        {
            // The result is inverted: true means the command failed. Message and number stay "" on
            // success.
            message = "";
            number = "";
            try
            {
                Execute(connectionString, sql);
                return false;
            }
            catch (SqlException ex)
            {
                // Only the first SQL error of the batch is reported; the number lets callers skip
                // known codes.
                message = ex.Errors.Count > 0 ? ex.Errors[0].Message : ex.Message;
                number = ex.Number.ToString();
                return true;
            }
            catch (Exception ex)
            {
                // Non-SQL failures leave number as "".
                message = ex.Message;
                return true;
            }
        }

        /// <summary>
        /// Wartosc opcji z tabeli ew1_opcje; wyjatek gdy brak opcji lub tabeli.
        /// </summary>
        public string GetOptionFromEw1Opcjie(string name)
        {
            object value = ExecuteScalar(CnnString.Get(),
                "SELECT wartosc FROM dbo.ew1_opcje WHERE nazwa = '" + Escape(name) + "'");
            // Both a missing row (null) and a NULL wartosc (DBNull) throw; HaveToFix treats that
            // exception as a new database.
            if (value == null || value is DBNull)
                throw new InvalidOperationException("Brak opcji: " + name);
            return value.ToString();
        }

        public void SetOptionToEw1Opcjie(string name, string value)
        {
            string cnn = CnnString.Get();
            // Update first, insert only when no row was affected. The two statements run on
            // separate connections without a transaction.
            if (Execute(cnn, "UPDATE dbo.ew1_opcje SET wartosc = '" + Escape(value) + "' WHERE nazwa = '" + Escape(name) + "'") < 1)
                Execute(cnn, "INSERT INTO dbo.ew1_opcje (nazwa, wartosc) VALUES ('" + Escape(name) + "', '" + Escape(value) + "')");
        }

        private static int Execute(string connectionString, string sql)
        {
            using (SqlConnection cnn = new SqlConnection(connectionString))
            {
                cnn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, cnn))
                    return cmd.ExecuteNonQuery();
            }
        }

        private static string Escape(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
