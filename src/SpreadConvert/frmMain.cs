/*
 * Browse puts a chosen path in the text box, and Convert passes it to ConvertFile. ConvertFile
 * parses each data row, asks one SpatialHelper for the street and city at the row's point, and
 * fills a DataTable that Export writes out. Rows that fail to parse are logged to messLog and left
 * out, and the form keeps that one log for its whole life.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using NorleRio;

namespace SpreadConvert
{
    /// <summary>
    /// The main window: converts a spreadsheet of readings into a CSV that adds the road at each
    /// reading's GPS point.
    /// </summary>
    public partial class frmMain : Form
    {
        MessLog messLog;

        public frmMain()
        {
            InitializeComponent();
            messLog = new MessLog("SpreadConvert.log");
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "CSV files (*.csv)|*.csv";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtFile.Text = dlg.FileName;
            }
        }

        private void btnConvert_Click(object sender, EventArgs e)
        {
            ConvertFile(txtFile.Text);
        }

        private static bool ParseNum(string str, out double val)
        {
            // With the invariant culture and Float style, "-1.25" parses as -1.25 on any machine,
            // and thousands separators are refused.
            return double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
        }

        /// <summary>
        /// Reads rows of Date, HandCode, Latitude, Longitude, Air, Road after a header row, adds the
        /// street and city at each point and exports the table next to the input file. Returns the
        /// exported file's name, or an empty string when nothing was converted.
        /// </summary>
        public string ConvertFile(string fileName)
        {
            if (fileName.Length == 0 || !myFile.Exists(fileName))
            {
                MessageBox.Show(this, "Choose an existing spreadsheet file first.", Text);
                return string.Empty;
            }

            messLog.Add("Converting " + fileName);
            // The Spatial connection string must be in the configuration file; if it is missing,
            // ConnectionStrings returns null and this line throws.
            SpatialHelper spatial = new SpatialHelper(ConfigurationManager.ConnectionStrings["Spatial"].ConnectionString, messLog);
            DataTable table = new DataTable();
            table.Locale = CultureInfo.InvariantCulture;
            foreach (string col in new string[] { "Date", "HandCode", "Latitude", "Longitude", "Air", "Road", "Street", "City" })
                table.Columns.Add(col);

            string[] lines = File.ReadAllLines(fileName);
            // Starting at 1 skips the header row, so a file with only a header still exports a
            // table with no rows.
            for (int i = 1; i < lines.Length; i++)
            {
                // Fields are split on every comma with no quote handling, and fields after the
                // sixth are ignored.
                string[] fld = lines[i].Split(',');
                DateTime dt;
                int hc;
                double lat, lon, air, road;

                // For example, "not a date,7,43.65,-79.3801,-3,-1" fails the DateTime parse and is
                // logged as row 4, which is its 1-based line number counting the header.
                if (fld.Length < 6 || !DateTime.TryParse(fld[0], CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) ||
                    !int.TryParse(fld[1], out hc) || !ParseNum(fld[2], out lat) || !ParseNum(fld[3], out lon) ||
                    !ParseNum(fld[4], out air) || !ParseNum(fld[5], out road))
                {
                    messLog.Add(string.Format("Row {0} skipped: {1}", i + 1, lines[i]));
                    continue;
                }

                GPSInfo gps = new GPSInfo(hc, lat, lon);
                CSData data = new CSData(dt, air, road);
                // The next line reads StreetName and City from the helper after this call, so the
                // two lines must stay in this order.
                spatial.GetRoadNet(new SpatData(data.Dt, gps.HandCode, gps.Latitude, gps.Longitude));
                table.Rows.Add(data.Dt.ToString("yyyy-MM-dd HH:mm:ss"), gps.HandCode, gps.Latitude, gps.Longitude,
                    data.Air, data.Road, spatial.StreetName, spatial.City);
            }

            // GetFullPath is needed because GetDirectoryName of a bare name such as "readings.csv"
            // gives an empty folder, while the full path gives the current directory.
            string outName = Export.ExportCSV(table, Path.GetDirectoryName(Path.GetFullPath(fileName)));
            lblStatus.Text = string.Format("{0}: {1} rows", outName, table.Rows.Count);
            messLog.Flush("Wrote {0} rows to {1}", table.Rows.Count, outName);
            return outName;
        }
    }
}
