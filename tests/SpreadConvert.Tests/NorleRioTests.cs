/*
 * These tests check the NorleRio file and log helpers against real files in the fresh temp folders
 * that NewDir makes: CSV export with quoting, the day log file and its item limit, unique names on
 * move, and folder create, list and delete.
 */
using System.Data;
using System.IO;
using NorleRio;
using Xunit;

namespace SpreadConvert.Tests
{
    public class NorleRioTests
    {
        static string NewDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void ExportCSVWritesHeaderAndRows()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id");
            table.Columns.Add("Name");
            table.Rows.Add("1", "x");
            table.Rows.Add("2", "y");
            table.Rows.Add("3", "a,\"b\"");
            string dir = NewDir();

            string name = Export.ExportCSV(table, dir);

            // The last expected line shows the quoting rule: a field holding a comma or quote is
            // wrapped in quotes and each inner quote is doubled, so a,"b" becomes "a,""b""".
            Assert.Equal(new string[] { "Id,Name", "1,x", "2,y", "3,\"a,\"\"b\"\"\"" }, File.ReadAllLines(Path.Combine(dir, name)));
            // An export folder that does not exist is expected to give an empty name rather than
            // throw.
            Assert.Equal("", Export.ExportCSV(table, Path.Combine(dir, "missing")));
        }

        [Fact]
        public void MessLogFlushesToTheDayFile()
        {
            MessLog log = new MessLog("MessLogTest.log");
            log.Add("first");
            log.Flush("rows {0}", 2);

            string[] lines = File.ReadAllLines(log.GetDtFileName());
            // The checks count back from the end of the file, so they hold whatever lines the day
            // file already had.
            Assert.StartsWith(".....................  Version - ", lines[lines.Length - 4]);
            Assert.EndsWith(" - Start Log", lines[lines.Length - 3]);
            Assert.EndsWith(" - first", lines[lines.Length - 2]);
            Assert.EndsWith(" - rows 2", lines[lines.Length - 1]);

            // With these flags and maxItems set to 2, the second Add is expected to return 0,
            // leave the log empty and write exactly two lines to MessLogMax.log under
            // ApplicationPath.
            MessLog full = new MessLog("MessLogMax.log", true, false, false, true);
            full.maxItems = 2;
            full.Add("a");
            Assert.Equal(0, full.Add("b"));
            Assert.Empty(full);
            Assert.Equal(2, File.ReadAllLines(Path.Combine(MessLog.ApplicationPath(), "MessLogMax.log")).Length);
        }

        [Fact]
        public void MoveMakesUniqueNames()
        {
            string dir = NewDir();
            string target = Path.Combine(dir, "report.txt");
            File.WriteAllText(target, "0");
            File.WriteAllText(Path.Combine(dir, "a.txt"), "1");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "2");

            // Both moves target report.txt, which already exists, so with the last argument true
            // each is expected to take the next free suffix: report_1.txt, then report_2.txt.
            string first = myFile.Move(Path.Combine(dir, "a.txt"), target, true);
            string second = myFile.Move(Path.Combine(dir, "b.txt"), target, true);

            Assert.Equal("1", File.ReadAllText(Path.Combine(dir, "report_1.txt")));
            Assert.Equal("2", File.ReadAllText(Path.Combine(dir, "report_2.txt")));
            Assert.True(myFile.Exists(first) && myFile.Exists(second));
            Assert.False(myFile.Exists(Path.Combine(dir, "a.txt")));

            string cwd = Directory.GetCurrentDirectory();
            // The relative-name case runs with dir as the current directory, and finally restores
            // the old one; the returned name is expected to stay relative.
            Directory.SetCurrentDirectory(dir);
            try
            {
                File.WriteAllText("c.txt", "3");
                Assert.Equal("report_3.txt", myFile.Move("c.txt", "report.txt", true));
                Assert.Equal("3", File.ReadAllText(Path.Combine(dir, "report_3.txt")));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void DirectoryCreateListDelete()
        {
            string dir = Path.Combine(NewDir(), "sub");
            Assert.NotNull(myDirectory.Create(dir));
            Assert.True(myDirectory.Exists(dir));
            File.WriteAllText(Path.Combine(dir, "x.csv"), "");
            File.WriteAllText(Path.Combine(dir, "y.txt"), "");

            Assert.Equal(2, myDirectory.GetFiles(dir).Length);
            Assert.Single(myDirectory.GetFiles(dir, "*.csv"));

            myDirectory.Delete(dir);
            // Deleting a folder that still holds files is expected to leave it in place without
            // throwing.
            Assert.True(myDirectory.Exists(dir));
            myFile.Delete(Path.Combine(dir, "x.csv"));
            myFile.Delete(Path.Combine(dir, "y.txt"));
            myDirectory.Delete(dir);
            Assert.False(myDirectory.Exists(dir));
        }
    }
}
