/*
 * Each call opens its own connection from the "Library" connection string. Command binds the
 * values by position, so the first is @p0, and leaves closing to the caller, while Fill and Table
 * open, run and close in one step.
 */
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;

namespace NsCAPDAL
{
    // Runs the DAL's SQL on the site's SQLite database, its values as the parameters @p0, @p1, ...
    internal static class Db
    {
        public static SqliteConnection Open()
        {
            SqliteConnection con = new SqliteConnection(ConfigurationManager.ConnectionStrings["Library"].ConnectionString);
            con.Open();
            return con;
        }

        public static SqliteCommand Command(SqliteConnection con, string sql, params object[] values)
        {
            SqliteCommand cmd = new SqliteCommand(sql, con);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }

        // The query's result sets, or null on a database error.
        public static DataSet Fill(string sql, params object[] values)
        {
            try
            {
                using (SqliteConnection con = Open())
                {
                    DataSet ds = new DataSet();
                    // The adapter makes one table per result set, so a query of two statements
                    // gives Tables[0] and Tables[1]. Only SqliteException becomes null; other
                    // errors reach the caller.
                    new SqliteDataAdapter(Command(con, sql, values)).Fill(ds);
                    return ds;
                }
            }
            catch (SqliteException)
            {
                return null;
            }
        }

        public static DataTable Table(string sql, params object[] values)
        {
            DataSet ds = Fill(sql, values);
            return ds == null ? null : ds.Tables[0];
        }
    }
}
