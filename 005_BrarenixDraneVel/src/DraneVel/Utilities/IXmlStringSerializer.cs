using System.Xml;

namespace DraneVel.Utilities
{
    /// <summary>
    /// An object that reads itself from, and writes itself to, an XML node (see XmlStringSerializerHelper).
    /// </summary>
    public interface IXmlStringSerializer
    {
        void ReadXml(XmlNode node);
        XmlElement WriteXml(XmlDocument xdoc, string tag);
    }

    public delegate void XmlReadValueDelegate(XmlNode node);

    public delegate void XmlWriteValueDelegate(XmlDocument xdoc, XmlNode node, string tag);
}
