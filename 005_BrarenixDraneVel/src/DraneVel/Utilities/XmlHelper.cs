/*
 * Converts objects implementing IXmlStringSerializer to and from XML text and files, and provides
 * helpers for building and reading their child elements. Serialize either builds a document from
 * the object's WriteXml element and turns it into a string, or parses a string and hands its root
 * element to ReadXml. SerializeFile adds reading and writing the file around that step. ReadNodes
 * and WriteNodes dispatch child elements by name through a HybridDictionary of
 * XmlStringReaderWriter entries keyed by tag. The two collection classes store their items as
 * child elements and restore them from those elements.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Xml;
using System.Xml.Schema;

namespace DraneVel.Utilities
{
    public class XmlAttributePair
    {
        public string Name;
        public string Value;

        public XmlAttributePair(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public XmlAttribute MakeAttribute(XmlDocument xdoc)
        {
            // An empty name is rejected here before CreateAttribute is reached; a null Name fails
            // on the Length check itself.
            if (Name.Length == 0)
            {
                throw new XmlException("Improper use of attribute during node creation.  Must provide at least a name");
            }

            //Create attribute
            XmlAttribute attribute = xdoc.CreateAttribute(Name);
            // The attribute belongs to xdoc but is not attached to any element yet; callers append
            // it themselves.
            attribute.Value = Value;

            //Return
            return attribute;
        }
    }

    /// <summary>
    /// Pairs a read delegate and a write delegate for one element tag; ReadNodes and WriteNodes
    /// look these up by tag, and either delegate may be null to skip that direction.
    /// </summary>
    public class XmlStringReaderWriter
    {
        public XmlReadValueDelegate Read;
        public XmlWriteValueDelegate Write;

        public XmlStringReaderWriter(XmlReadValueDelegate read, XmlWriteValueDelegate write)
        {
            Read = read;
            Write = write;
        }
    }

    public static class XmlStringSerializerHelper
    {
        /// <summary>
        /// Any exception is printed to the console and swallowed; xmlstring is assigned only as the
        /// last step of a save, so a failed save leaves it unchanged.
        /// </summary>
        public static void Serialize(IXmlStringSerializer o, ref string xmlstring, bool loading)
        {
            try
            {
                if (loading == false)
                {
                    XmlDocument xdoc = new XmlDocument();
                    // The root tag is the object's runtime type name, e.g.
                    // "DraneVel.Utilities.XmlStringCollection".
                    XmlElement node = o.WriteXml(xdoc, o.GetType().ToString());
                    // The new document has no root yet, so inserting before a null reference
                    // appends the element and makes it the document element.
                    xdoc.InsertBefore(node, xdoc.DocumentElement);

                    //get the string of xml out of the document.

                    TextWriter writer = new StringWriter();
                    System.Xml.XmlTextWriter xmlWriter = new XmlTextWriter(writer);
                    // Only the root element is written, so the string carries no XML declaration;
                    // SerializeFile adds one.
                    xdoc.FirstChild.WriteTo(xmlWriter);
                    // Closing the XML writer flushes it before writer.ToString reads the text.
                    xmlWriter.Close();
                    writer.Close();

                    xmlstring = writer.ToString();
                }
                else
                {
                    XmlDocument xdocload = new XmlDocument();
                    xdocload.LoadXml(xmlstring);
                    o.ReadXml(xdocload.DocumentElement);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// On save, an XML declaration is written first and the serialized text is appended raw
        /// without being parsed again. If the save failed, the file is left as it was.
        /// </summary>
        public static void SerializeFile(IXmlStringSerializer o, string filepath, bool loading)
        {
            string xmlstring = "";
            // The file is read only when loading; on save it may not exist yet.
            if (loading == true)
            {
                xmlstring = File.ReadAllText(filepath);
            }
            Serialize(o, ref xmlstring, loading);

            if (loading == false && xmlstring.Length != 0) // Write the file
            {
                // Creating the writer on a path creates the file or truncates an existing one.
                XmlWriter writer = XmlWriter.Create(filepath);
                writer.WriteStartDocument();
                writer.WriteRaw(xmlstring);
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// The value is written in the invariant culture, as GetValue reads it back.
        /// </summary>
        public static void AddNode(XmlDocument xdoc, XmlNode node, string tag, object value)
        {
            XmlElement subnode = xdoc.CreateElement(tag);
            // For example, 1.5 is written as "1.5" whatever the current culture, and true as
            // "True", which Convert.ToBoolean accepts.
            subnode.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
            node.AppendChild(subnode);
        }

        public static void AddNode(XmlNode node, XmlNode childnode)
        {
            node.AppendChild(childnode);
        }

        public static void AddNode(XmlDocument xdoc, XmlNode node, string tag, string value, params XmlAttributePair[] attributes)
        {
            XmlElement subnode = xdoc.CreateElement(tag);
            subnode.InnerText = value;

            // The params array may be empty; each pair's MakeAttribute throws on an empty name
            // before the element is appended.
            foreach (XmlAttributePair attrib in attributes)
            {
                subnode.Attributes.Append(attrib.MakeAttribute(xdoc));
            }

            node.AppendChild(subnode);
        }

        /// <summary>
        /// The serializer creates the element under the given tag, so its content is whatever its
        /// WriteXml builds.
        /// </summary>
        public static void AddNode(XmlDocument xdoc, XmlNode node, string tag, IXmlStringSerializer obj)
        {
            node.AppendChild(obj.WriteXml(xdoc, tag));
        }

        public static void AddNode(XmlDocument xdoc, XmlNode node, string tag, IXmlStringSerializer obj, params XmlAttributePair[] attributes)
        {
            XmlElement subnode = obj.WriteXml(xdoc, tag);
            foreach (XmlAttributePair attr in attributes)
            {
                subnode.Attributes.Append(attr.MakeAttribute(xdoc));
            }

            node.AppendChild(subnode);
        }

        public static void GetValue(XmlNode node, out bool value)
        {
            // Accepts "True" or "False" in any letter case and throws FormatException on other
            // text.
            value = Convert.ToBoolean(node.InnerText);
        }

        public static void GetValue(XmlNode node, out string value)
        {
            value = node.InnerText;
        }

        public static void GetValue(XmlNode node, out double value)
        {
            // Unlike the other overloads, bad text does not throw: the result of TryParse is
            // ignored and value is left at 0. NumberStyles.Any also allows group separators, so
            // "1,234.5" reads as 1234.5.
            double.TryParse(node.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        public static void GetValue(XmlNode node, out int value)
        {
            value = Convert.ToInt32(node.InnerText);
        }

        public static void GetValue(XmlNode node, out long value)
        {
            value = Convert.ToInt64(node.InnerText);
        }

        public static void GetValue(XmlNode node, out uint value)
        {
            value = Convert.ToUInt32(node.InnerText);
        }

        /// <summary>
        /// The object is filled in place from the node rather than returned through an out
        /// parameter.
        /// </summary>
        public static void GetValue(XmlNode node, IXmlStringSerializer value)
        {
            value.ReadXml(node);
        }

        /// <summary>
        /// Each child is matched to an entry by its element name; children with no entry, or whose
        /// entry has no Read delegate, are skipped. An exception from one delegate is discarded and
        /// the remaining children are still read.
        /// </summary>
        public static void ReadNodes(XmlNode node, HybridDictionary readwritedelegates)
        {
            //Enumerate through nodes
            foreach (XmlNode subnode in node.ChildNodes)
            {
                try
                {
                    //Invoke each node
                    if (readwritedelegates.Contains(subnode.Name))
                    {
                        if ((readwritedelegates[subnode.Name] as XmlStringReaderWriter).Read != null)
                            (readwritedelegates[subnode.Name] as XmlStringReaderWriter).Read(subnode);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Each entry's Write delegate receives the key's string as the tag to write under; an
        /// exception from one writer is discarded and the other entries still run.
        /// </summary>
        public static void WriteNodes(XmlDocument xdoc, XmlNode node, HybridDictionary readwritedelegates)
        {
            //Enumerate through delegates
            foreach (System.Collections.DictionaryEntry entry in readwritedelegates)
            {
                try
                {
                    //Invoke each node
                    XmlStringReaderWriter readwritedelegate = entry.Value as XmlStringReaderWriter;
                    if (readwritedelegate.Write != null)
                        readwritedelegate.Write(xdoc, node, entry.Key.ToString());
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Names are compared with exact, case-sensitive equality; when no attribute matches, an
        /// XmlException is thrown.
        /// </summary>
        public static void GetAttribute(XmlNode node, string attribute, out string value)
        {
            //Enumerate through attributes
            foreach (XmlNode subnode in node.Attributes)
            {
                //Get attribute
                if (subnode.Name == attribute)
                {
                    value = subnode.Value;
                    return;
                }
            }

            //Sanity check
            throw new XmlException(string.Format("invalid syntax: expected attribute of name {0}",attribute));
        }

        /// <summary>
        /// Unlike XmlAttributePair.MakeAttribute, there is no empty-name check, and the caller
        /// still has to append the result.
        /// </summary>
        public static XmlAttribute CreateAttribute(XmlDocument xdoc, string attribute, string value)
        {
            XmlAttribute attr = xdoc.CreateAttribute(attribute);
            attr.Value = value;
            return attr;
        }
    }

    public class XmlStringCollection : ObservableCollection<string>, IXmlStringSerializer
    {
        public void ReadXml(XmlNode node)
        {
            // Clearing first makes reading replace the contents rather than append to them; the
            // text of every child node is added, whatever its name.
            Clear();
            foreach (XmlNode subnode in node.ChildNodes)
            {
                Add(subnode.InnerText);
            }
        }

        public XmlElement WriteXml(XmlDocument xdoc, string tag)
        {
            XmlElement node = xdoc.CreateElement(tag);
            foreach (string item in this)
            {
                XmlStringSerializerHelper.AddNode(xdoc, node, "Value", item, new XmlAttributePair[0]);
            }
            return node;
        }

        public void Serialize(ref string xmlstring, bool loading)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    /// <summary>
    /// Doubles are written through the invariant-culture AddNode overload, and both reading and
    /// writing pad the list to at least four entries.
    /// </summary>
    public class XmlDoubleCollection : ObservableCollection<double>, IXmlStringSerializer
    {
        public XmlDoubleCollection()
        {
        }

        /// <summary>
        /// For example, initsize 3 adds three zeros; zero or a negative size leaves the list empty.
        /// </summary>
        public XmlDoubleCollection(int initsize)
        {
            for (; initsize > 0; initsize--)
                Add(0.0);
        }

        /// <summary>
        /// This hides the public Clear for callers that use an XmlDoubleCollection reference; calls
        /// through a base-class or interface reference still clear the list.
        /// </summary>
        protected new void Clear()
        {
            base.Clear();
        }

        public void ReadXml(XmlNode node)
        {
            Clear();
            foreach (XmlNode subnode in node.ChildNodes)
            {
                double value = 0.0;
                // Unparsable text yields 0.0 rather than an error, so a bad entry keeps its
                // position as a zero.
                double.TryParse(subnode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
                Add(value);
            }

            // For example, two values read give [a, b, 0, 0]; lists of four or more are kept
            // whole.
            if (Count < 4)
            {
                while (Count < 4)
                {
                    Add(0.0);
                }
            }
        }

        public XmlElement WriteXml(XmlDocument xdoc, string tag)
        {
            XmlElement node = xdoc.CreateElement(tag);
            // Writing changes the collection itself: a one-item list gains three zeros, each
            // raising a change notification, before anything is written.
            while (Count < 4)
            {
                Add(0.0);
            }
            foreach (double item in this)
            {
                // Each double goes through the object overload in the invariant culture, so 0.5 is
                // written as "0.5".
                XmlStringSerializerHelper.AddNode(xdoc, node, "Value", item);
            }
            return node;
        }

        public void Serialize(ref string xmlstring, bool loading)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
