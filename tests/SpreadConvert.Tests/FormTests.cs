/*
 * The test writes a readings file with a header and three rows to a fresh temp folder, runs the
 * form's ConvertFile on it and compares the exported lines. It needs the Spatial connection to
 * reach the sample roads.
 */
using System.IO;
using Xunit;

namespace SpreadConvert.Tests
{
    public class FormTests
    {
        [Fact]
        public void ConvertAddsStreetAndCity()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string input = Path.Combine(dir, "readings.csv");
            File.WriteAllLines(input, new string[]
            {
                "Date,HandCode,Latitude,Longitude,Air,Road",
                "2026-12-01 08:00:00,7,43.6501,-79.395,-3.5,-1.25",
                "2026-12-01 08:05:00,7,43.65,-79.3801,-3,-1",
                "not a date,7,43.65,-79.3801,-3,-1"
            });

            string output;
            using (frmMain form = new frmMain())
            {
                form.Show();
                output = form.ConvertFile(input);
            }

            // The unparseable last row is expected to be missing, and the output name is joined to
            // dir because ConvertFile writes beside its input.
            Assert.Equal(new string[]
            {
                "Date,HandCode,Latitude,Longitude,Air,Road,Street,City",
                "2026-12-01 08:00:00,7,43.6501,-79.395,-3.5,-1.25,KING ST W,TORONTO",
                "2026-12-01 08:05:00,7,43.65,-79.3801,-3,-1,YONGE ST,TORONTO"
            }, File.ReadAllLines(Path.Combine(dir, output)));
        }
    }
}
