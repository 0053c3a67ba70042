/*
 * Holds one colour read from a CxF document as separate component lists per colour space, and can
 * write it back as a cc:Object element. ReadCxFObjectNode fills the lists by sending ColorCIELab
 * and device colour nodes to LoadColorValues. LoadColorValues parses each child as a decimal in a
 * culture chosen once from the text and then kept in static fields shared by every instance.
 * GetColorValuesString flattens one list for a colour-space index from the picker dialog.
 * AppendCxFObjectNode writes only the lists whose component counts pass the same checks as
 * HasValidColorValues, and always writes numbers in en-US form.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using System.Globalization;


namespace PSQueueNet.CxFColors
{
    public class CxFColorObject : IEquatable<CxFColorObject>, IComparable<CxFColorObject>
    {
        /// <summary>
        /// Static, so once any instance in the process detects a culture, every later parse uses
        /// it. In this code it is only ever set to true.
        /// </summary>
        public static bool cultureFlag = false;
        /// <summary>
        /// Used by both decimal parsers, for example "12.5" under en-US and "12,5" under fr-FR,
        /// both giving 12.5.
        /// </summary>
        public static CultureInfo importCultureType = new CultureInfo("en-US");
        /// <summary>
        /// Each entry pairs a component's element local name, or a spot colour's name, with its
        /// value, in document order.
        /// </summary>
        public List<Tuple<string, decimal>> ColorValuesLAB;
        public List<Tuple<string, decimal>> ColorValuesFogra;
        public List<Tuple<string, decimal>> ColorValuesCMYK;
        /// <summary>
        /// Holds the four process values first, then one entry per spot colour, which
        /// AppendCxFObjectNode relies on when it splits the list at index 4.
        /// </summary>
        public List<Tuple<string, decimal>> ColorValuesCMYKN;
        public List<Tuple<string, decimal>> ColorValuesRGB;
        private const string namespaceURI = "http://colorexchangeformat.com/CxF3-core";


        public CxFColorObject()
        {
            ColorName = "";
            ColorNameFogra = "";
            ColorID = "";
            ColorValuesLAB = new List<Tuple<string, decimal>>();
            ColorValuesFogra = new List<Tuple<string, decimal>>();
            ColorValuesCMYK = new List<Tuple<string, decimal>>();
            ColorValuesCMYKN = new List<Tuple<string, decimal>>();
            ColorValuesRGB = new List<Tuple<string, decimal>>();
        }

        public string ColorName { get; set; }
        public string ColorNameFogra { get; set; }
        public string ColorID { get; set; }

        /// <summary>
        /// Component lists of different lengths compare unequal; otherwise values are compared
        /// pairwise in order.
        /// </summary>
        public bool Equals(CxFColorObject other)
        {
            if (other == null)
                return false;

            // string.Equals here is an ordinal comparison; a null ColorName on this side would
            // throw.
            bool bObjEquals = ColorName.Equals(other.ColorName);
            bObjEquals &= ColorNameFogra.Equals(other.ColorNameFogra);
            bObjEquals &= ColorID.Equals(other.ColorID);

            if (ColorValuesLAB.Count != other.ColorValuesLAB.Count || ColorValuesFogra.Count != other.ColorValuesFogra.Count
                || ColorValuesCMYK.Count != other.ColorValuesCMYK.Count || ColorValuesCMYKN.Count != other.ColorValuesCMYKN.Count
                || ColorValuesRGB.Count != other.ColorValuesRGB.Count)
                return false;

            // Tuple equality compares the name and the decimal. Decimal equality ignores trailing
            // zeros, so 1.0 and 1.00 match.
            for (int nCheck = 0; nCheck < ColorValuesLAB.Count; ++nCheck) bObjEquals &= ColorValuesLAB[nCheck].Equals(other.ColorValuesLAB[nCheck]);
            for (int nCheck = 0; nCheck < ColorValuesFogra.Count; ++nCheck) bObjEquals &= ColorValuesFogra[nCheck].Equals(other.ColorValuesFogra[nCheck]);
            for (int nCheck = 0; nCheck < ColorValuesCMYK.Count; ++nCheck) bObjEquals &= ColorValuesCMYK[nCheck].Equals(other.ColorValuesCMYK[nCheck]);
            for (int nCheck = 0; nCheck < ColorValuesCMYKN.Count; ++nCheck) bObjEquals &= ColorValuesCMYKN[nCheck].Equals(other.ColorValuesCMYKN[nCheck]);
            for (int nCheck = 0; nCheck < ColorValuesRGB.Count; ++nCheck) bObjEquals &= ColorValuesRGB[nCheck].Equals(other.ColorValuesRGB[nCheck]);

            return bObjEquals;
        }

        /// <summary>
        /// Sorts by ColorID using the string's culture-sensitive CompareTo; a null argument sorts
        /// before this object.
        /// </summary>
        public int CompareTo(CxFColorObject compare_clr)
        {
            if (compare_clr == null)
                return 1;
            else
                return this.ColorID.CompareTo(compare_clr.ColorID);
        }

        /// <summary>
        /// Drops the component names and writes each value with Convert.ToString in the current
        /// culture, followed by "___". For LAB 50, 20, -10 the result is "50___20___-10___". An
        /// empty list gives "".
        /// </summary>
        private string GetColorValuesStringFromList(ref List<Tuple<string, decimal>> ColorValues)
        {
            string strColorValues = "";

            ColorValues.ForEach((colorValue) => {
                strColorValues += Convert.ToString(colorValue.Item2) + "___";
            });

            return strColorValues;
        }

        /// <summary>
        /// Indexes 0 to 3 match the picker dialog's radio buttons; 4 selects the CMYK+N list, and
        /// any other index returns "".
        /// </summary>
        public string GetColorValuesString(int nColorSpace)
        {
            string strColorValues = "";

            switch (nColorSpace)
            {
                case 0:
                    strColorValues = GetColorValuesStringFromList(ref ColorValuesLAB);
                    break;
                case 1:
                    strColorValues = GetColorValuesStringFromList(ref ColorValuesFogra);
                    break;
                case 2:
                    strColorValues = GetColorValuesStringFromList(ref ColorValuesCMYK);
                    break;
                case 3:
                    strColorValues = GetColorValuesStringFromList(ref ColorValuesRGB);
                    break;
                case 4:
                    strColorValues = GetColorValuesStringFromList(ref ColorValuesCMYKN);
                    break;
            }
            return strColorValues;
        }

        private void LoadColorValues_SpotColorNode(XmlNode SpotColorNode, ref List<Tuple<string, decimal>> ColorValues)
        {
            string strCompName = "";
            Decimal compValue = 0m;
            XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(SpotColorNode.OwnerDocument.NameTable);
            xmlnsManager.AddNamespace("cc", CxFColorObject.namespaceURI);
            // A spot colour with no Name descendant adds nothing.
            XmlNode SpotColorNameNode = SpotColorNode.SelectSingleNode("descendant::cc:Name", xmlnsManager);

            if (SpotColorNameNode != null)
            {
                strCompName = SpotColorNameNode.InnerText;

                XmlNode SpotColorCompValueNode = SpotColorNode.SelectSingleNode("descendant::cc:Percentage", xmlnsManager);

                // A missing Percentage leaves the value at 0, so the spot colour is still
                // recorded.
                if (SpotColorCompValueNode != null)
                    compValue = Convert.ToDecimal(SpotColorCompValueNode.InnerText, CxFColorObject.importCultureType);

                ColorValues.Add(Tuple.Create(strCompName, compValue));
            }
        }

        private void LoadColorValues(XmlNode node, ref List<Tuple<string, decimal>> ColorValues)
        {
            // Detection looks at the text of all the node's children: a dot selects en-US and a comma
            // selects fr-FR; with neither, the previous culture stays in place and detection runs
            // again on the next node.
            if (!cultureFlag)
            {
                // we don't know what the culture of the current CxF file is yet. let's try and find out...
                // NOTE, does not play nice with mixed colors per file. this will take the first one we can
                Boolean dotted = false;
                Boolean commaed = false;
                // An empty colour element has no text, so detection runs again on the next node.
                dotted = node.InnerText.IndexOf('.') != -1;
                commaed = node.InnerText.IndexOf(',') != -1;

                if (dotted)
                {
                    CxFColorObject.importCultureType = new CultureInfo("en-US");
                    cultureFlag = true;
                }
                else if (commaed)
                {
                    CxFColorObject.importCultureType = new CultureInfo("fr-FR");
                    cultureFlag = true;
                }
            }

            // Values are appended, so a second node of the same kind extends the list. Two unnamed
            // ColorCIELab nodes give six LAB entries, which then fail every count-of-3 check.
            foreach (XmlNode subnode in node.ChildNodes)
            {
                if (subnode.LocalName == "SpotColor")
                {
                    LoadColorValues_SpotColorNode(subnode, ref ColorValues);
                }
                else
                {
                    // Text that cannot be parsed in the chosen culture throws here and stops the
                    // read.
                    ColorValues.Add(Tuple.Create(subnode.LocalName, Convert.ToDecimal(subnode.InnerText, CxFColorObject.importCultureType)));
                }
            }
        }

        /// <summary>
        /// xmlnsManager must map the "cc" prefix, because every XPath here uses it; ColorName and
        /// ColorID are not set by this method.
        /// </summary>
        public void ReadCxFObjectNode(XmlNode objNode, ref XmlNamespaceManager xmlnsManager)
        {
            XmlNode ColorValuesNode = objNode.SelectSingleNode("descendant::cc:ColorValues", xmlnsManager);

            if (ColorValuesNode != null)
            {
                XmlNodeList ColorCIELabNodeList = ColorValuesNode.SelectNodes("descendant::cc:ColorCIELab", xmlnsManager);

                foreach (XmlNode labNode in ColorCIELabNodeList)
                {
                    // An unnamed ColorCIELab counts as plain LAB. A name containing FOGRA in any
                    // case goes to the Fogra list, and any other name is skipped.
                    XmlAttribute ColorAttrib = (XmlAttribute)labNode.Attributes.GetNamedItem("Name");

                    // CIE LAB COLOR

                    if (ColorAttrib == null)
                    {
                        LoadColorValues(labNode, ref ColorValuesLAB);
                    }
                    // FOGRA-39L COLOR
                    else if (ColorAttrib.Value.ToUpper().Contains("FOGRA"))
                    {
                        LoadColorValues(labNode, ref ColorValuesFogra);
                        // With several such nodes, the last name read is kept.
                        ColorNameFogra = ColorAttrib.Value;
                    }
                }
            }

            XmlNode DeviceColorValuesNode = objNode.SelectSingleNode("descendant::cc:DeviceColorValues", xmlnsManager);

            if (DeviceColorValuesNode != null)
            {
                foreach (XmlNode childNode in DeviceColorValuesNode.ChildNodes)
                {
                    // CMYK + N COLOR
                    if (childNode.LocalName == "ColorCMYKPlusN")
                    {
                        LoadColorValues(childNode, ref ColorValuesCMYKN);
                    }
                    // CMYK COLOR
                    else if (childNode.LocalName == "ColorCMYK")
                    {
                        LoadColorValues(childNode, ref ColorValuesCMYK);
                    }
                    // RGB COLOR
                    else if (childNode.Name.Contains("RGB"))
                    {
                        LoadColorValues(childNode, ref ColorValuesRGB);
                    }
                }
            }
        }

        public bool HasValidColorValues()
        {
            // Process CMYK needs exactly four values, and CMYK+N needs more than four, meaning at
            // least one spot colour.
            return (ColorValuesLAB.Count == 3 || ColorValuesFogra.Count == 3 || ColorValuesCMYK.Count == 4 || ColorValuesCMYKN.Count > 4 || ColorValuesRGB.Count == 3);
        }

        private void CreateColorValuesNodes(ref XmlElement parentNode, ref List<Tuple<string, decimal>> ColorValues)
        {
            XmlDocument ownerDoc = parentNode.OwnerDocument;

            for (int nIndex = 0; nIndex < ColorValues.Count; nIndex++)
            {
                XmlNode ValueItemNode = ownerDoc.CreateNode(XmlNodeType.Element, "cc", ColorValues[nIndex].Item1, CxFColorObject.namespaceURI);
                // Always writes en-US text, so a value read as "12,5" comes back out as "12.5".
                ValueItemNode.InnerText = ColorValues[nIndex].Item2.ToString(new CultureInfo("en-US"));
                parentNode.AppendChild(ValueItemNode);
            }
        }

        public void AppendCxFObjectNode(XmlNode ObjectCollection, ref int nXCID)
        {
            XmlDocument ownerDoc = ObjectCollection.OwnerDocument;

            XmlElement NewObjectNode = ownerDoc.CreateElement("cc", "Object", CxFColorObject.namespaceURI);
            NewObjectNode.SetAttribute("ObjectType", "Standard");
            NewObjectNode.SetAttribute("Name", ColorName);
            // nXCID is advanced only when an Id has to be made up. With nXCID 7 the Id is "EXC_7"
            // and the caller's counter becomes 8.
            if (ColorID.Length > 0)
                NewObjectNode.SetAttribute("Id", ColorID);
            else
                NewObjectNode.SetAttribute("Id", "EXC_" + (nXCID++).ToString());

            /*
			 * Add the ColorValues Node where appropriate
			 * <cc:ColorValues> 
			 * ...
			 * </cc:ColorValues>
			 */
            if (ColorValuesLAB.Count == 3 || ColorValuesFogra.Count == 3)
            {
                XmlElement ColorValuesNode = ownerDoc.CreateElement("cc", "ColorValues", CxFColorObject.namespaceURI);

                /*
				 * Add the ColorCIELab Node _LAB where appropriate
				 * <cc:ColorCIELab ColorSpecification="CS0">
				 * ...
				 * </cc:ColorCIELab>
				 */
                if (ColorValuesLAB.Count == 3)
                {
                    XmlElement ColorCIELabNode = ownerDoc.CreateElement("cc", "ColorCIELab", CxFColorObject.namespaceURI);
                    ColorCIELabNode.SetAttribute("ColorSpecification", "CS0");
                    CreateColorValuesNodes(ref ColorCIELabNode, ref ColorValuesLAB);
                    ColorValuesNode.AppendChild(ColorCIELabNode);
                }

                /*
                 * Add the ColorCIELab Node _LAB Fogra where appropriate
                 * <cc:ColorCIELab Name="N1112" ColorSpecification="CS0">
                 * ...
                 * </cc:ColorCIELab>
                 */
                if (ColorValuesFogra.Count == 3)
                {
                    XmlElement ColorCIELabNode = ownerDoc.CreateElement("cc", "ColorCIELab", CxFColorObject.namespaceURI);
                    ColorCIELabNode.SetAttribute("Name", ColorNameFogra);
                    ColorCIELabNode.SetAttribute("ColorSpecification", "CS0");
                    CreateColorValuesNodes(ref ColorCIELabNode, ref ColorValuesFogra);
                    ColorValuesNode.AppendChild(ColorCIELabNode);
                }

                NewObjectNode.AppendChild(ColorValuesNode);
            }



            /*
			 * Add the DeviceColorValuesNode Nodes where appropriate 
			 * <cc:DeviceColorValues>
			 * ...
			 * </cc:DeviceColorValues>
			 */
            if (ColorValuesRGB.Count == 3 || ColorValuesCMYK.Count == 4 || ColorValuesCMYKN.Count > 4)
            {
                XmlElement DeviceColorValuesNode = ownerDoc.CreateElement("cc", "DeviceColorValues", CxFColorObject.namespaceURI);

                /*
				 * Add the ColorRGB Node where appropriate
				 * <cc:ColorRGB>
				 * ...
				 * </cc:ColorRGB>
				 */
                if (ColorValuesRGB.Count == 3)
                {
                    XmlElement ColorRGBNode = ownerDoc.CreateElement("cc", "ColorRGB", CxFColorObject.namespaceURI);
                    CreateColorValuesNodes(ref ColorRGBNode, ref ColorValuesRGB);
                    DeviceColorValuesNode.AppendChild(ColorRGBNode);
                }

                /*
				 * Add the ColorCMYK Node where appropriate
				 * <cc:ColorCMYK>
				 * ...
				 * </cc:ColorCMYK>
				 */
                if (ColorValuesCMYK.Count == 4)
                {
                    XmlElement ColorCMYKNode = ownerDoc.CreateElement("cc", "ColorCMYK", CxFColorObject.namespaceURI);
                    CreateColorValuesNodes(ref ColorCMYKNode, ref ColorValuesCMYK);
                    DeviceColorValuesNode.AppendChild(ColorCMYKNode);
                }

                /*
				 * Add the ColorCMYKPlusN Node where appropriate: the four CMYK values, then each spot colour
				 * <cc:ColorCMYKPlusN>
				 * ...
				 * <cc:SpotColor><cc:Name>...</cc:Name><cc:Percentage>...</cc:Percentage></cc:SpotColor>
				 * </cc:ColorCMYKPlusN>
				 */
                if (ColorValuesCMYKN.Count > 4)
                {
                    XmlElement ColorCMYKNNode = ownerDoc.CreateElement("cc", "ColorCMYKPlusN", CxFColorObject.namespaceURI);
                    // Only the first four entries are written as process components. Each later
                    // entry becomes a SpotColor element, the same shape
                    // LoadColorValues_SpotColorNode reads back.
                    List<Tuple<string, decimal>> ColorValuesProcess = ColorValuesCMYKN.GetRange(0, 4);
                    CreateColorValuesNodes(ref ColorCMYKNNode, ref ColorValuesProcess);
                    for (int nIndex = 4; nIndex < ColorValuesCMYKN.Count; nIndex++)
                    {
                        XmlElement SpotColorNode = ownerDoc.CreateElement("cc", "SpotColor", CxFColorObject.namespaceURI);
                        // AppendChild returns the new Name element, so InnerText is set on it and
                        // not on SpotColorNode.
                        SpotColorNode.AppendChild(ownerDoc.CreateElement("cc", "Name", CxFColorObject.namespaceURI)).InnerText = ColorValuesCMYKN[nIndex].Item1;
                        List<Tuple<string, decimal>> SpotPercentage = new List<Tuple<string, decimal>> { Tuple.Create("Percentage", ColorValuesCMYKN[nIndex].Item2) };
                        CreateColorValuesNodes(ref SpotColorNode, ref SpotPercentage);
                        ColorCMYKNNode.AppendChild(SpotColorNode);
                    }
                    DeviceColorValuesNode.AppendChild(ColorCMYKNNode);
                }

                NewObjectNode.AppendChild(DeviceColorValuesNode);
            }

            ObjectCollection.AppendChild(NewObjectNode);
        }

    }
}
