/*
 * Reads one column by name, either from a SqlHelper of name and value pairs when one is set, or
 * otherwise from a SqlStmt. On the SqlHelper path each value arrives as a string and is converted,
 * and any conversion failure yields the type's default.
 */
using System;

namespace NorleRio
{
    public class StmtHelper
    {
        SqlHelper sql;
        SqlStmt stmt;
        public StmtHelper(SqlHelper sq, SqlStmt st)
        {
            sql = sq;
            stmt = st;
        }

        /// <summary>
        /// Setting this to null sends later reads to the statement instead.
        /// </summary>
        public SqlHelper Sql
        {
            get { return sql; }
            set { sql = value; }
        }

        public SqlStmt Stmt
        {
            get { return stmt; }
        }

        public int ifetch(string colName)
        {
            int ret = 0;

            if (sql != null)
            {
                try
                {
                    ret = Convert.ToInt32(sql.FindValue(colName));
                }
                catch { }
            }
            else
            {
                ret = stmt.ifetch(colName);
            }

            return ret;
        }

        public double dfetch(string colName)
        {
            double ret = 0;

            if (sql != null)
            {
                try
                {
                    ret = Convert.ToDouble(sql.FindValue(colName));
                }
                catch { }
            }
            else
            {
                ret = stmt.dfetch(colName);
            }

            return ret;
        }

        public string fetch(string colName)
        {
            string ret = string.Empty;

            if (sql != null)
            {
                // Returned as FindValue gives it, with no conversion or error handling.
                ret = sql.FindValue(colName);
            }
            else
            {
                ret = stmt.fetch(colName);
            }

            return ret;
        }

        public bool tfetch(string colName)
        {
            bool ret = false;

            if (sql != null)
            {
                try
                {
                    // A numeric string is true when it is non-zero: "1" gives true, while "0" and
                    // non-numeric text give false.
                    ret = (Convert.ToInt32(sql.FindValue(colName)) != 0);
                }
                catch { }
            }
            else
            {
                ret = stmt.tfetch(colName);
            }

            return ret;
        }

        public DateTime dtfetch(string colName)
        {
            DateTime ret = DateTime.MinValue;

            if (sql != null)
            {
                try
                {
                    // Only the exact form yyyy-MM-dd HH:mm:ss parses; anything else returns
                    // DateTime.MinValue.
                    ret = DateTime.ParseExact(sql.FindValue(colName), "yyyy-MM-dd HH:mm:ss", null);
                }
                catch { }
            }
            else
            {
                ret = stmt.dtfetch(colName);
            }

            return ret;
        }
    }
}
