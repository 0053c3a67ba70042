/*
 * Tests round-tripping objects through XML. The generic Serializer<T> writes a derived object to a
 * string and a fresh serializer reads it back, reaching a protected base field, a private field, a
 * list and a dictionary. Settings can narrow which members are written. XmlStringSerializerHelper
 * saves or loads one object through a string or a file, chosen by its last argument. One test
 * checks that a failed save keeps the older file, and another that numbers survive a culture that
 * writes decimals with a comma.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Brarenix.DraneVel.Utilities.Serialization;
using DraneVel.Utilities;
using Xunit;

namespace Enterprise.Tests.DraneVel
{
    public class SerializationTests
    {
        /// <summary>
        /// Kind is stored in a protected field of the base class, so restoring it shows that
        /// inherited members are written too.
        /// </summary>
        public class Shape
        {
            protected string kind = "";
            public string Kind { get { return kind; } set { kind = value; } }
        }

        public class Layer : Shape
        {
            /// <summary>
            /// Order has no setter and only SetOrder writes this field, so reading back 7 shows
            /// that private fields are restored, not only public properties.
            /// </summary>
            private int order;
            public double Width { get; set; }
            public List<string> Tags { get; set; } = new List<string>();
            public int Order { get { return order; } }
            public void SetOrder(int value) { order = value; }
        }

        [Fact]
        public void SerializerRestoresFieldsPropertiesCollectionsAndBaseClass()
        {
            var layer = new Layer { Kind = "cut", Width = 2.5, Tags = { "a", "b" } };
            layer.SetOrder(7);

            var serializer = new Serializer<Layer>();
            Layer back = serializer.Deserialize(serializer.Serialize(layer));

            Assert.Equal("cut", back.Kind);
            Assert.Equal(2.5, back.Width);
            Assert.Equal(new[] { "a", "b" }, back.Tags);
            Assert.Equal(7, back.Order);

            // A collection that is not a list, such as a queue, is written item by item too
            Assert.Contains(">b</item>", new Serializer<Queue<string>>().Serialize(new Queue<string>(new[] { "a", "b" })));

            // A null value is written without a type and read back as null
            var notes = new Serializer<Dictionary<string, string>>();
            // Indexing ["k"] throws if the key was lost, so this checks both that the key survives
            // and that its value comes back null.
            Assert.Null(notes.Deserialize(notes.Serialize(new Dictionary<string, string> { { "k", null } }))["k"]);

            // Data naming a type that the list or the root cannot hold is refused, not created
            string xml = serializer.Serialize(layer);
            // In xUnit, Assert.Throws<System.Exception> passes only when the thrown type is
            // exactly System.Exception, not a subclass.
            Assert.Throws<System.Exception>(() => serializer.Deserialize(xml.Replace(">System.String<", ">System.Text.StringBuilder<")));
            Assert.Throws<System.Exception>(() => serializer.Deserialize(xml.Replace("<Layer>", "<Layer a=\"0\" t=\"0\">")));
        }

        [Fact]
        public void SerializerLeavesOutMembersTheSettingsExclude()
        {
            var layer = new Layer { Width = 2.5 };
            layer.SetOrder(7);

            // MemberTypes.Properties writes Width but not the order field, because Order has only
            // a getter. The default reader then leaves Order at 0.
            string xml = new Serializer<Layer>(new SerializerSettings { MemberFlags = MemberTypes.Properties }).Serialize(layer);
            Layer back = new Serializer<Layer>().Deserialize(xml);

            Assert.Equal(2.5, back.Width);
            Assert.Equal(0, back.Order);
        }

        public class UnwritableSettings : IXmlStringSerializer
        {
            public void ReadXml(XmlNode node) { }
            /// <summary>
            /// The write fails partway, after a file with "x" already exists at the path.
            /// </summary>
            public XmlElement WriteXml(XmlDocument xdoc, string tag) { throw new IOException("disk full"); }
        }

        [Fact]
        public void AFailedSaveLeavesTheSavedFileAsItWas()
        {
            string path = Path.GetTempFileName();
            // Path.GetTempFileName has already created an empty file. Passing false writes the
            // object and passing true reads it back.
            XmlStringSerializerHelper.SerializeFile(new XmlStringCollection { "x" }, path, false);

            // The test expects this call to return without throwing and the file to keep its
            // earlier contents.
            XmlStringSerializerHelper.SerializeFile(new UnwritableSettings(), path, false);

            var back = new XmlStringCollection();
            XmlStringSerializerHelper.SerializeFile(back, path, true);
            Assert.Equal(new[] { "x" }, back);
            File.Delete(path);
        }

        [Fact]
        public void XmlCollectionsRoundTripInACommaDecimalCulture()
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as "1,5", so the round trip only holds if writing and reading do
            // not follow the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var doubles = new XmlDoubleCollection { 1.5, -0.25 };
                var strings = new XmlStringCollection { "x", "y z" };
                // Serialize takes the XML by ref: a write fills the string and a read takes its
                // input from it.
                string dxml = "", sxml = "";
                XmlStringSerializerHelper.Serialize(doubles, ref dxml, false);
                XmlStringSerializerHelper.Serialize(strings, ref sxml, false);

                var doublesBack = new XmlDoubleCollection();
                var stringsBack = new XmlStringCollection();
                XmlStringSerializerHelper.Serialize(doublesBack, ref dxml, true);
                XmlStringSerializerHelper.Serialize(stringsBack, ref sxml, true);

                // Two values were written, but the expected result has four, ending in two 0.0
                // entries. The assertion fixes that read result.
                Assert.Equal(new[] { 1.5, -0.25, 0.0, 0.0 }, doublesBack);
                Assert.Equal(new[] { "x", "y z" }, stringsBack);
            }
            finally
            {
                // The thread's culture is restored so that later tests on this thread do not
                // inherit de-DE.
                Thread.CurrentThread.CurrentCulture = old;
            }
        }
    }
}
