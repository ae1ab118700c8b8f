/*
 * These tests build DualList and TripleList values and compare them with expected strings. A
 * DualList should survive a round trip through its own XML, print its fields joined by | and its
 * rows by ^, and keep only the first row when the XML repeats a key. A TripleList should be
 * indexed by its first value.
 */
using NorleRio;
using Xunit;

namespace SpreadConvert.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void DualListXmlRoundTrip()
        {
            DualList<string, int, string> list = new DualList<string, int, string>();
            list.Add("a", 1, "x");
            list.Add("b", 2, "y");

            Assert.Equal("a|1|x^b|2|y", list.DeserializeObject(list.SerializeObject()).ToString());

            string twice = "<ArrayOfTripleValuesOfStringInt32String>" +
                "<TripleValuesOfStringInt32String><Value1>a</Value1><Value2>1</Value2><Value3>x</Value3></TripleValuesOfStringInt32String>" +
                "<TripleValuesOfStringInt32String><Value1>a</Value1><Value2>2</Value2><Value3>y</Value3></TripleValuesOfStringInt32String>" +
                "</ArrayOfTripleValuesOfStringInt32String>";
            Assert.Equal("a|1|x", list.DeserializeObject(twice).ToString());

            TripleList<string, int, int, string> triple = new TripleList<string, int, int, string>();
            triple.Add("a", 1, 2, "x");
            Assert.Equal("x", triple["a"].Value3);
        }
    }
}
