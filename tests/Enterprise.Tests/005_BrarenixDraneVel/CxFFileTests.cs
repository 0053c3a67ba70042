/*
 * Writes small CxF3 documents to temporary files and reads them back with CxFFile. The tests check
 * which colour objects are kept and their Lab, CMYK and RGB values, check that an object exported
 * with AppendCxFObjectNode reads back equal, and check that each file works out its own decimal
 * separator. Every temporary file is deleted in a finally block.
 */
using System.IO;
using System.Linq;
using System.Xml;
using PSQueueNet.CxFColors;
using Xunit;

namespace Enterprise.Tests.BrarenixDraneVel
{
    public class CxFFileTests
    {
        /// <summary>
        /// The objects are wrapped in the CxF root, Resources and ObjectCollection elements; an
        /// empty string gives an empty collection that an export can fill.
        /// </summary>
        private static string WriteCxF(string objects)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                "<cc:CxF xmlns:cc=\"http://colorexchangeformat.com/CxF3-core\"><cc:Resources><cc:ObjectCollection>" +
                objects +
                "</cc:ObjectCollection></cc:Resources></cc:CxF>");
            return path;
        }

        [Fact]
        public void ReadsTheValidColoursOfACxF3File()
        {
            // The second object has a Lab value without B and no device values, and it is not
            // kept.
            string path = WriteCxF(
                "<cc:Object ObjectType=\"Standard\" Name=\"Warm Red\" Id=\"1\"><cc:ColorValues>" +
                "<cc:ColorCIELab ColorSpecification=\"CS0\"><cc:L>52.5</cc:L><cc:A>71</cc:A><cc:B>48.25</cc:B></cc:ColorCIELab>" +
                "</cc:ColorValues><cc:DeviceColorValues><cc:ColorCMYK><cc:Cyan>0</cc:Cyan><cc:Magenta>85</cc:Magenta>" +
                "<cc:Yellow>90</cc:Yellow><cc:Black>0</cc:Black></cc:ColorCMYK></cc:DeviceColorValues></cc:Object>" +
                "<cc:Object ObjectType=\"Standard\" Name=\"Half\" Id=\"2\"><cc:ColorValues>" +
                "<cc:ColorCIELab ColorSpecification=\"CS0\"><cc:L>50</cc:L><cc:A>1</cc:A></cc:ColorCIELab>" +
                "</cc:ColorValues></cc:Object>");
            try
            {
                CxFFile file = new CxFFile(path);

                CxFColorObject color = Assert.Single(file.m_CxFColors);
                Assert.Equal("Warm Red", color.ColorName);
                Assert.Equal("1", color.ColorID);
                // Item2 holds each numeric value, in file order.
                Assert.Equal(new[] { 52.5m, 71m, 48.25m }, color.ColorValuesLAB.Select(v => v.Item2));
                Assert.Equal(new[] { 0m, 85m, 90m, 0m }, color.ColorValuesCMYK.Select(v => v.Item2));
                // A colour with no RGB element has an empty list, not null.
                Assert.Empty(color.ColorValuesRGB);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AnExportedColourReadsBackTheSame()
        {
            string path = WriteCxF(
                "<cc:Object ObjectType=\"Standard\" Name=\"Orange\" Id=\"3\"><cc:DeviceColorValues><cc:ColorCMYKPlusN>" +
                "<cc:Cyan>0</cc:Cyan><cc:Magenta>60.5</cc:Magenta><cc:Yellow>100</cc:Yellow><cc:Black>0</cc:Black>" +
                "<cc:SpotColor><cc:Name>PANTONE 021 C</cc:Name><cc:Percentage>100</cc:Percentage></cc:SpotColor>" +
                "</cc:ColorCMYKPlusN></cc:DeviceColorValues></cc:Object>");
            string exported = WriteCxF("");
            try
            {
                CxFColorObject color = new CxFFile(path).m_CxFColors.Single();
                XmlDocument doc = new XmlDocument();
                doc.Load(exported);
                int nXCID = 0;
                // DocumentElement.FirstChild.FirstChild is the ObjectCollection under Resources,
                // where the exported object is appended; nXCID is passed by reference starting
                // from zero.
                color.AppendCxFObjectNode(doc.DocumentElement.FirstChild.FirstChild, ref nXCID);
                doc.Save(exported);

                // Four process values plus one spot colour make five entries.
                Assert.Equal(5, color.ColorValuesCMYKN.Count);
                // The read-back object must equal the original under the type's own equality.
                Assert.Equal(color, new CxFFile(exported).m_CxFColors.Single());
            }
            finally
            {
                File.Delete(path);
                File.Delete(exported);
            }
        }

        [Fact]
        public void EachFileFindsItsOwnDecimalSeparator()
        {
            string dotted = WriteCxF("<cc:Object Name=\"A\" Id=\"a\"><cc:DeviceColorValues><cc:ColorRGB>" +
                "<cc:R>10.5</cc:R><cc:G>20</cc:G><cc:B>30</cc:B></cc:ColorRGB></cc:DeviceColorValues></cc:Object>");
            string commaed = WriteCxF("<cc:Object Name=\"B\" Id=\"b\"><cc:DeviceColorValues><cc:ColorRGB>" +
                "<cc:R>40,5</cc:R><cc:G>50</cc:G><cc:B>60</cc:B></cc:ColorRGB></cc:DeviceColorValues></cc:Object>");
            // The first value is whole, so only a later one shows the separator.
            string commaLater = WriteCxF("<cc:Object Name=\"C\" Id=\"c\"><cc:DeviceColorValues><cc:ColorRGB>" +
                "<cc:R>70</cc:R><cc:G>80,5</cc:G><cc:B>90</cc:B></cc:ColorRGB></cc:DeviceColorValues></cc:Object>");
            try
            {
                // The files are read in the order dot, later comma, comma, so a separator carried
                // over from an earlier file would misread the next one.
                Assert.Equal(10.5m, new CxFFile(dotted).m_CxFColors.Single().ColorValuesRGB[0].Item2);
                Assert.Equal(80.5m, new CxFFile(commaLater).m_CxFColors.Single().ColorValuesRGB[1].Item2);
                Assert.Equal(40.5m, new CxFFile(commaed).m_CxFColors.Single().ColorValuesRGB[0].Item2);
            }
            finally
            {
                File.Delete(dotted);
                File.Delete(commaed);
                File.Delete(commaLater);
            }
        }
    }
}
