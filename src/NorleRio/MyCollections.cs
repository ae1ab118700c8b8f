/*
 * Generic dictionaries whose values bundle two or three items, with Add overloads that build the
 * bundle from separate arguments. DualValueDictionary can also flatten itself to a delimited
 * string. It round-trips through XML by copying each entry into a list of TripleValues, key first,
 * because XmlSerializer cannot handle dictionaries; DeserializeObject rebuilds a DualList from
 * that list.
 */
using System;
using System.Collections.Generic;


namespace NorleRio
{
    public class TripleValueDictionary<Tkey, V1, V2, V3> : Dictionary<Tkey, TripleValues<V1, V2, V3>>
    {
        public void Add(Tkey key, V1 value1, V2 value2, V3 value3)
        {
            Add(key, new TripleValues<V1, V2, V3>(value1, value2, value3));
        }
    }

    /// <summary>
    /// Adds nothing to TripleValueDictionary; it only gives it another name.
    /// </summary>
    public class TripleList<Tkey, V1, V2, V3> : TripleValueDictionary<Tkey, V1, V2, V3>
    {
    }

    public class DualValueDictionary<Tkey, V1, V2> : Dictionary<Tkey, DualValues<V1, V2>>
    {
        public void Add(Tkey key, V1 value1, V2 value2)
        {
            Add(key, new DualValues<V1, V2>(value1, value2));
        }

        /// <summary>
        /// Each entry becomes key|value1|value2 followed by ^, and the Trim drops the final ^, so
        /// two entries give 1|a|b^2|c|d.
        /// </summary>
        public override string ToString()
        {
            string res = string.Empty;

            foreach (Tkey key in Keys)
            {
                res += key.ToString() + "|" + this[key].Value1.ToString() + "|" + this[key].Value2.ToString() + "^";
            }

            return res.Trim(new char[] { '^' });
        }

        public string SerializeObject()
        {
            List<TripleValues<Tkey, V1, V2>> list = new List<TripleValues<Tkey, V1, V2>>();

            foreach (Tkey key in Keys)
            {
                list.Add(new TripleValues<Tkey, V1, V2>(key, this[key].Value1, this[key].Value2));
            }

            return SerializeObject(list, typeof(List<TripleValues<Tkey, V1, V2>>));
        }

        private string SerializeObject(object obj, Type objType)
        {
            string result = string.Empty;
            System.IO.StringWriter writer = new System.IO.StringWriter();

            // Any serialization failure is swallowed, and the result stays an empty string.
            try
            {
                
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(objType);
                System.Xml.Serialization.XmlSerializerNamespaces xsn = new System.Xml.Serialization.XmlSerializerNamespaces();
                // An empty prefix and namespace stop the serializer writing the xsi and xsd
                // namespace declarations on the root element.
                xsn.Add("", "");
                xmlSerializer.Serialize(writer, obj, xsn);
                result = writer.ToString();
            }
            catch {}
            finally
            {
                writer.Close();
            }


            return result;
        }

        /// <summary>
        /// Returns a new DualList and leaves this dictionary unchanged.
        /// </summary>
        public DualList<Tkey, V1, V2> DeserializeObject(string xmlString)
        {
            DualList<Tkey, V1, V2> res = new DualList<Tkey, V1, V2>();
            // The private overload returns null on bad XML, which gives an empty DualList.
            List<TripleValues<Tkey, V1, V2>> list = (List<TripleValues<Tkey, V1, V2>>)DeserializeObject(xmlString, typeof(List<TripleValues<Tkey, V1, V2>>));
            if (list == null)
                return res;

            foreach (TripleValues<Tkey, V1, V2> entry in list)
            {
                // Duplicate keys in the XML are skipped, so the first entry for a key wins.
                if (!res.ContainsKey(entry.Value1))
                   res.Add(entry.Value1, entry.Value2, entry.Value3);
            }


            return res;

         }

        /// <summary>
        /// Returns null for malformed XML or for content that does not match objType.
        /// </summary>
        private object DeserializeObject(string xmlString, Type objType)
        {
            object result = null;
            System.IO.StringReader reader = new System.IO.StringReader(xmlString);

            try
            {
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(objType);
                result = xmlSerializer.Deserialize(reader);
            }
            catch
            {
                result = null;
            }
            finally
            {
                reader.Close();
            }

            return result;
        }
    }

    public class DualList<Tkey, V1, V2> : DualValueDictionary<Tkey, V1, V2>
    {
    }

    /// <summary>
    /// Values are set only by the constructor and are read-only afterwards. There is no
    /// parameterless constructor, and the XML form uses TripleValues instead.
    /// </summary>
    public class DualValues<V1, V2>
    {
        V1 value1;
        V2 value2;
        public DualValues(V1 v1, V2 v2)
        {
            value1 = v1;
            value2 = v2;
        }

        public V1 Value1
        {
            get { return value1; }

        }
        public V2 Value2
        {
            get { return value2; }
        }

    }

    /// <summary>
    /// The parameterless constructor is needed by XmlSerializer.
    /// </summary>
    public class TripleValues<V1, V2, V3>
    {
        V1 value1;
        V2 value2;
        V3 value3;

        public TripleValues() { }
        public TripleValues(V1 v1, V2 v2, V3 v3)
        {
            value1 = v1;
            value2 = v2;
            value3 = v3;
        }

        public V1 Value1
        {
            get { return value1; }
            set { value1 = value; }
        }
        public V2 Value2
        {
            get { return value2; }
            set { value2 = value; }
        }
        public V3 Value3
        {
            get { return value3; }
            set { value3 = value; }
        }

    }
}
