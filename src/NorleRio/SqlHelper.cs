using System;
using System.Collections.Generic;
using System.Globalization;

namespace NorleRio
{
    /// <summary>
    /// Named values held as SQL text: a bool as 1 or 0, a date as yyyy-MM-dd HH:mm:ss, numbers in
    /// the invariant culture.
    /// </summary>
    public class SqlHelper
    {
        Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void Add(string key, object value)
        {
            string str;

            if (value is bool)
                str = (bool)value ? "1" : "0";
            else if (value is DateTime)
                str = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            else
                str = Convert.ToString(value, CultureInfo.InvariantCulture);

            values[key] = str;
        }

        public string FindValue(string key)
        {
            string ret;

            if (!values.TryGetValue(key, out ret))
                ret = string.Empty;

            return ret;
        }
    }
}
