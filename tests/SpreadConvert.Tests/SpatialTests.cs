/*
 * The test asks SpatialHelper for the road at a point beside the sample roads and at a point far
 * from them. It checks the helper's properties and the SqlHelper it returns, read back through
 * StmtHelper. A miss is expected to reset each property to empty, 0 or false.
 */
using System.Configuration;
using NorleRio;
using Xunit;

namespace SpreadConvert.Tests
{
    /// <summary>
    /// Runs against the SQL Server stand-in of stubs/ and its sample roads.
    /// </summary>
    public class SpatialTests
    {
        /// <summary>
        /// This is read once when the class is first used and is shared with SqlTests; a missing
        /// Spatial entry makes that first use throw.
        /// </summary>
        public static string SpatialConn = ConfigurationManager.ConnectionStrings["Spatial"].ConnectionString;

        [Fact]
        public void RoadNetNearAndFar()
        {
            SpatialHelper spatial = new SpatialHelper(SpatialConn, new MessLog("SpatialTests.log"));

            SqlHelper helper = spatial.GetRoadNetSql(new SpatData(System.DateTime.Now, 1, 43.6501, -79.395));

            Assert.Equal("KING ST W", spatial.StreetName);
            Assert.Equal("TORONTO", spatial.City);
            Assert.Equal("150 KING ST W, TORONTO", spatial.FullAddress);
            Assert.Equal(1, spatial.Direction);
            Assert.True(spatial.Toll);
            Assert.Equal("12A", spatial.ExitNum);
            Assert.Equal(3, spatial.RoadClass);
            StmtHelper read = new StmtHelper(helper, null);
            Assert.Equal("KING ST W", read.fetch("street"));
            Assert.Equal(100, read.ifetch("first_house_number"));
            Assert.Equal(1, read.ifetch("direction"));
            Assert.True(read.tfetch("toll"));
            Assert.Equal(3, read.ifetch("road_class"));

            bool found;
            // Latitude 10 and longitude 10 lie far from the sample roads, so found should come
            // back false.
            spatial.GetRoadNetDataEx(new SpatData(System.DateTime.Now, 2, 10, 10), false, out found);

            Assert.False(found);
            Assert.Equal("", spatial.StreetName);
            Assert.Equal("", spatial.City);
            Assert.Equal("", spatial.FullAddress);
            Assert.Equal(0, spatial.RoadClass);
            Assert.False(spatial.Toll);
        }
    }
}
