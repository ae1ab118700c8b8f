/*
 * These tests check that StmtHelper reads the same typed values from a SqlHelper's stored text as
 * from a live SqlStmt, and how both handle a missing column, a NULL, a bad table and an
 * unreachable server.
 */
using System;
using NorleRio;
using Xunit;

namespace SpreadConvert.Tests
{
    public class SqlTests
    {
        [Fact]
        public void StmtHelperOverSqlHelper()
        {
            SqlHelper sql = new SqlHelper();
            sql.Add("count", 42);
            sql.Add("ratio", 2.5);
            sql.Add("toll", true);
            sql.Add("when", new DateTime(2026, 12, 1, 8, 5, 0));
            sql.Add("street", "KING ST W");
            StmtHelper read = new StmtHelper(sql, null);

            // Each value was stored as invariant SQL text, so these reads convert it back: "1" to
            // true, "2.5" to 2.5 and the date text to the same DateTime.
            Assert.Equal(42, read.ifetch("count"));
            Assert.Equal(2.5, read.dfetch("ratio"));
            Assert.True(read.tfetch("toll"));
            Assert.Equal(new DateTime(2026, 12, 1, 8, 5, 0), read.dtfetch("when"));
            Assert.Equal("KING ST W", read.fetch("street"));
            Assert.Equal("", read.fetch("missing"));
            Assert.Equal(0, read.ifetch("missing"));
            Assert.Equal(DateTime.MinValue, read.dtfetch("missing"));
        }

        [Fact]
        public void StmtHelperOverLiveStmt()
        {
            SqlConn conn = new SqlConn(SpatialTests.SpatialConn);
            conn.Mess = new MessLog("SqlTests.log");
            Assert.True(conn.dbConnect());
            SqlStmt stmt = new SqlStmt(conn);
            StmtHelper read = new StmtHelper(null, stmt);

            // The longitude is passed first here; the rows within 0.002 should come back by
            // distance, object 101 then 103, after which dbSkip gives false.
            Assert.True(stmt.DoSQLFormat("SELECT * FROM MyDistance({0},{1},0.002) order by distance", -79.395, 43.6501));
            Assert.Equal(101, stmt.lfetch("OBJECT_ID"));
            Assert.Equal(0.0001, read.dfetch("distance"), 6);
            Assert.True(stmt.dbSkip());
            Assert.Equal(103, read.ifetch("object_id"));
            Assert.False(stmt.dbSkip());

            // The exit_number of object 102 is expected to be NULL, which each typed read turns
            // into its empty value.
            Assert.True(stmt.DoSQLFormat("SELECT * FROM orn_road_net_element WITH (nolock) WHERE fmf_object_id = {0}", 102));
            Assert.Equal("Both", read.fetch("direction_of_traffic_flow"));
            Assert.Equal("", read.fetch("exit_number"));
            Assert.Equal(0, read.ifetch("exit_number"));
            Assert.False(read.tfetch("exit_number"));
            Assert.Equal(DateTime.MinValue, read.dtfetch("exit_number"));
            stmt.Close();

            Assert.False(stmt.DoSQLFormat("SELECT * FROM no_such_table"));
            // Nothing is expected to listen on loopback port 1, so the connect fails within the
            // two-second timeout and dbConnect returns false.
            Assert.False(new SqlConn("Data Source=127.0.0.1,1;Connect Timeout=2").dbConnect());
        }
    }
}
