/*
 * Checks two pieces. CRC32Util must give the CRC-32 check value for the nine ASCII digits whether
 * it is fed a stream, a string or a byte array. CeeElementBuffer and CeeLog must number buffered
 * elements, hand them over to the log and round-trip through XmlSerializer with the expected
 * element and attribute markup.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Xunit;

namespace TotalCareSetup.Common.Utility.Tests
{
    [Collection("Library")]
    public class CRC32UtilTests
    {
        [Fact]
        public void StreamStringAndBytesGiveTheStandardCheckValue()
        {
            CRC32Util crc = new CRC32Util();
            byte[] bytes = Encoding.ASCII.GetBytes("123456789");
            using (BufferedStream stream = new BufferedStream(new MemoryStream(bytes)))
            {
                // 0xCBF43926 is the well-known CRC-32 check value for "123456789". The three
                // overloads must agree, and empty input gives 0.
                Assert.Equal(0xCBF43926L, crc.getCRC32(stream));
            }
            Assert.Equal(0xCBF43926L, crc.getCRC32("123456789"));
            Assert.Equal(0xCBF43926L, crc.getCRC32(bytes));
            Assert.Equal(0L, crc.getCRC32(new byte[0]));
        }
    }

    [Collection("Library")]
    public class CeeLogTests
    {
        [Fact]
        public void BufferedElementsSerializeWithSessionAndAttributes()
        {
            CeeElementBuffer buffer = new CeeElementBuffer();
            ICeeElementSequence first = buffer.addElement("Start", "click");
            // A null type or attribute value is written as an empty string, as the type="" and
            // value="" asserts below show.
            ICeeElementSequence second = buffer.addElement("Offer", null);
            buffer.addElementAttribute(second, "id", "42");
            buffer.addElementAttribute(first, "page", null);
            Assert.Equal(2, buffer.Count);

            CeeLog log = new CeeLog("TCS");
            log.addSessionAttribute("platform", "HPD");
            // Taking the elements empties the buffer but keeps its counter: the two elements used
            // ids 1 and 2, so Seq is already 3.
            log.addElements(buffer.getElements());
            Assert.Equal(0, buffer.Count);
            Assert.Equal(3, buffer.Seq);

            XmlSerializer serializer = new XmlSerializer(typeof(CeeLog));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, log);
            string xml = writer.ToString();
            Assert.Contains("<session-tracking-info appName=\"TCS\">", xml);
            Assert.Contains("<attribute name=\"platform\" value=\"HPD\" />", xml);
            Assert.Contains("<element name=\"Offer\" type=\"\" sequence-id=\"2\">", xml);
            Assert.Contains("<attribute name=\"page\" value=\"\" />", xml);

            // Deserializing must restore the app name, the sequence ids and the attribute values,
            // so the format reads back what it writes.
            CeeLog back = (CeeLog)serializer.Deserialize(new StringReader(xml));
            Assert.Equal("TCS", back.SessionInfo.AppName);
            Assert.Equal(1, back.Elements[0].Sequence);
            Assert.Equal("42", back.Elements[1].Attributes[0].Value);
        }
    }
}
