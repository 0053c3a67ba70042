using System.Collections.Generic;
using System.Xml;

namespace PSQueueNet.CxFColors
{
    /// <summary>
    /// The colours of one CxF3 file: every cc:Object with valid colour values, in file order.
    /// </summary>
    public class CxFFile
    {
        private const string namespaceURI = "http://colorexchangeformat.com/CxF3-core";

        public List<CxFColorObject> m_CxFColors = new List<CxFColorObject>();

        /// <summary>
        /// Throws when the file cannot be read or is not XML. The decimal separator is detected
        /// afresh for each file.
        /// </summary>
        public CxFFile(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(doc.NameTable);
            xmlnsManager.AddNamespace("cc", namespaceURI);

            CxFColorObject.cultureFlag = false;
            foreach (XmlNode objNode in doc.SelectNodes("//cc:Object", xmlnsManager))
            {
                CxFColorObject color = new CxFColorObject();
                color.ColorName = objNode.Attributes["Name"]?.Value ?? "";
                color.ColorID = objNode.Attributes["Id"]?.Value ?? "";
                color.ReadCxFObjectNode(objNode, ref xmlnsManager);
                if (color.HasValidColorValues())
                    m_CxFColors.Add(color);
            }
        }
    }
}
