using System;
using System.Data;
using System.IO;

namespace NorleRio
{
    /// <summary>
    /// Writes a DataTable to a CSV file in aPath and returns only the file name, not the full path,
    /// or an empty string when the file could not be written.
    /// </summary>
    public static class Export
    {
        public static string ExportCSV(DataTable data, string aPath)
        {
            // A temp file is created only to borrow a unique name, and is deleted at once.
            String fileName = System.IO.Path.GetTempFileName();
            myFile.Delete(fileName);
            if (!aPath.EndsWith("\\"))
                aPath += "\\";
            fileName = System.IO.Path.GetFileNameWithoutExtension(fileName) + ".csv";
            try
            {
                // A backslash was already ensured above, so the path gets a doubled separator,
                // which Windows accepts.
                if (myFile.Exists(aPath + "\\" + fileName))
                    myFile.Delete(aPath + "\\" + fileName);

                FileStream fStream = new FileStream(aPath + "\\" + fileName, FileMode.OpenOrCreate);
                try
                {
                    StreamWriter sWriter = new StreamWriter(fStream);
                    try
                    {
                        string line = string.Empty;
                        for (int i = 0; i < data.Columns.Count; i++)
                        {

                            if (i > 0)
                            {
                                line += ",";
                            }
                            line += CsvField(data.Columns[i].ColumnName);
                        }
                        sWriter.WriteLine(line);

                        foreach (DataRow dr in data.Rows)
                        {
                            line = string.Empty;
                            for (int i = 0; i < data.Columns.Count; i++)
                            {
                                if (i > 0)
                                {
                                    line += ",";
                                }
                                line += CsvField(dr[i].ToString());
                            }

                            sWriter.WriteLine(line);
                        }
                    }
                    finally
                    {
                        sWriter.Close();
                    }
                }
                finally
                {
                    fStream.Close();
                }

            }
            catch
            {
                fileName = string.Empty;
            }

            return fileName;
        }

        /// <summary>
        /// Quotes a field that holds a comma, quote or line break, doubling its quotes.
        /// </summary>
        private static string CsvField(string value)
        {
            if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
