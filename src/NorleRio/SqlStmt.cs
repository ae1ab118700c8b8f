/*
 * DoSQLFormat opens a reader through the SqlConn's Connection, dbSkip moves it on, and every typed
 * fetch goes through value, which reports read errors with SqlConn.Log and turns them and NULL
 * into null before Convert maps null to the type's empty value.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;

namespace NorleRio
{
    /// <summary>
    /// Runs one query at a time on a SqlConn and reads the current row; a NULL or an unreadable
    /// column gives an empty string, 0, false or DateTime.MinValue.
    /// </summary>
    public class SqlStmt
    {
        SqlConn conn;
        SqlDataReader reader;

        public SqlStmt(SqlConn con)
        {
            conn = con;
        }

        /// <summary>
        /// Runs string.Format(sql, args) and stands on the first row; true when there is one.
        /// </summary>
        public bool DoSQLFormat(string sql, params object[] args)
        {
            // The earlier reader is closed first, because without MARS SqlClient refuses a second
            // open reader on the same connection.
            Close();
            try
            {
                // The arguments go into the SQL text through string.Format under the current
                // culture, not as parameters, so a double is written however it prints there.
                SqlCommand cmd = new SqlCommand(string.Format(sql, args), conn.Connection);
                reader = cmd.ExecuteReader();
                return reader.Read();
            }
            catch (Exception e)
            {
                conn.Log("DoSQLFormat() Excp: {0}", e.Message);
                Close();
            }

            return false;
        }

        public bool dbSkip()
        {
            try
            {
                // With no open reader, as after a failed query or Close, this returns false
                // instead of throwing.
                return reader != null && reader.Read();
            }
            catch (Exception e)
            {
                conn.Log("dbSkip() Excp: {0}", e.Message);
            }

            return false;
        }

        private object value(string colName)
        {
            try
            {
                object ret = reader[colName];
                if (ret != DBNull.Value)
                    return ret;
            }
            catch (Exception e)
            {
                conn.Log("fetch({0}) Excp: {1}", colName, e.Message);
            }

            return null;
        }

        public string fetch(string colName)
        {
            return Convert.ToString(value(colName), CultureInfo.InvariantCulture);
        }

        public int ifetch(string colName)
        {
            // Convert.ToInt32 turns null into 0, but a value out of int range or text that does
            // not parse throws here, since value only catches errors from the reader itself.
            return Convert.ToInt32(value(colName));
        }

        public long lfetch(string colName)
        {
            return Convert.ToInt64(value(colName));
        }

        public double dfetch(string colName)
        {
            return Convert.ToDouble(value(colName));
        }

        public bool tfetch(string colName)
        {
            return Convert.ToBoolean(value(colName));
        }

        public DateTime dtfetch(string colName)
        {
            object ret = value(colName);
            return (ret == null) ? DateTime.MinValue : Convert.ToDateTime(ret);
        }

        public void Close()
        {
            if (reader != null)
            {
                reader.Close();
                reader = null;
            }
        }
    }
}
