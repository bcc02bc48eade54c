using System;
using System.Data;
using System.Data.SqlClient;

namespace UserDBQuery
{
    /// <summary>Runs the SQL a user types against one SQL Server connection.</summary>
    public class QueryMaster
    {
        readonly string connectionString;

        public QueryMaster(string connStr)
        {
            connectionString = connStr;
        }

        /// <summary>Every result set of sql; err is "" on success, else the server's message.</summary>
        public DataSet ExecuteQuery(string sql, out string err)
        {
            var dataSet = new DataSet();
            err = "";
            try
            {
                using (var connection = new SqlConnection(connectionString))
                using (var adapter = new SqlDataAdapter(sql, connection))
                    adapter.Fill(dataSet);
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }
            return dataSet;
        }
    }
}
