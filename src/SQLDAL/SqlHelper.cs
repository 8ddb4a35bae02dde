/*
 * Runs SQL against the database of the "Connection String" entry in the application config, with a
 * new connection for each call. CreateCommand returns a command on a connection it has already
 * opened, and every public method disposes both the command and that connection once the result is
 * read. ExecuteSql returns true only when at least one row was affected. ObjectToInt32 maps null
 * and DBNull to 0 for scalar results.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace EvreTix.SQLDAL
{
    public class SqlHelper
    {
        private static SqlCommand CreateCommand(CommandType commandType, string strSql)
        {
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Connection String"].ConnectionString);
            connection.Open();
            return new SqlCommand(strSql, connection) { CommandType = commandType };
        }
        public static bool ExecuteSql(string strSql, SqlParameter[] parameters)
        {
            using (SqlCommand command = CreateCommand(CommandType.Text, strSql))
            using (command.Connection)
            {
                command.Parameters.AddRange(parameters);
                return command.ExecuteNonQuery() > 0;
            }
        }
        public static object ExecuteScalar(CommandType commandType, string strSql)
        {
            using (SqlCommand command = CreateCommand(commandType, strSql))
            using (command.Connection)
            {
                return command.ExecuteScalar();
            }
        }
        public static DataTable ExecuteTable(CommandType commandType, string strSql)
        {
            using (SqlCommand command = CreateCommand(commandType, strSql))
            using (command.Connection)
            {
                DataTable table = new DataTable();
                // The table is filled completely before the connection closes, so callers can use
                // it after the connection is gone.
                new SqlDataAdapter(command).Fill(table);
                return table;
            }
        }
        public static int ObjectToInt32(object value)
        {
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }
    }
}
