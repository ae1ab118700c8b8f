/*
 * Opens a SQL Server connection from a connection string for SqlStmt to use through Connection,
 * and sends failure messages to the optional Mess log, which is skipped when Mess is null.
 */
using System;
using System.Data.SqlClient;

namespace NorleRio
{
    /// <summary>
    /// One SQL Server connection; failures are logged to Mess and reported as false.
    /// </summary>
    public class SqlConn
    {
        string connStr;
        SqlConnection conn;

        public SqlConn(string connectionString)
        {
            connStr = connectionString;
        }

        public MessLog Mess { get; set; }

        internal SqlConnection Connection
        {
            get { return conn; }
        }

        public bool dbConnect()
        {
            try
            {
                // Each call builds a new SqlConnection in conn, so Connection returns the latest
                // one; if Open throws, conn still holds the unopened object.
                conn = new SqlConnection(connStr);
                conn.Open();
                return true;
            }
            catch (Exception e)
            {
                Log("dbConnect() Excp: {0}", e.Message);
            }

            return false;
        }

        internal void Log(string msg, params object[] args)
        {
            if (Mess != null)
                Mess.Flush(msg, args);
        }
    }
}
