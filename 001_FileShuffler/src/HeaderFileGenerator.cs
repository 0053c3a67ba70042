/*
 * Turns a print file's name into job-header XML. For each of the two name formats, a Parse method
 * splits the name on underscores. A Generate method then reads the parts into a BrarenixHeaderData
 * and hands it to generateHeaderFile, which writes the XML. The Nordevik format is positional and
 * supplies only print mode, media name and an offset, whose millimetre values are first converted
 * to points. The Brarenix format uses key;value tokens in any order and validates the numeric
 * ones. All three generators catch any failure and rethrow it as a plain Exception carrying only
 * the message.
 */
using Brarenix.Localize;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace FileShuffler
{
    /// <summary>
    /// Builds job-header XML from settings carried in a file name. Two name formats are supported:
    /// a positional one (Nordevik) and a keyed one (Brarenix).
    /// </summary>
    public class HeaderFileGenerator
    {
        /// <summary>
        /// Splits on every underscore with no trimming, so "A__B" yields an empty middle part and
        /// each part keeps the position GenerateNordevikHeaderFile reads it by.
        /// </summary>
        public static string[] ParseNordevikFilename(string filename)
        {
            return filename.Split('_');
        }

        /// <summary>
        /// Only indices 0, 1, 4 and 5 are read, so a name with fewer than six parts fails with an
        /// index error that surfaces as the rethrown Exception. The slot, size, alignment and
        /// orientation positions are not passed on.
        /// </summary>
        public static string GenerateNordevikHeaderFile(string[] nameParts)
        {
            try
            {
                // map: printmode _ mediaName _ slot _ sizeFixed(widthXheight) _ spaceFromRight(mm) _ spaceFromTop(mm)_ spaceFromLeft(mm)_ spaceFromBottom(mm) _ rightAlign_ centerVertical_ orientation
                double x = Convert.ToDouble(nameParts[4], CultureInfo.InvariantCulture);
                // Both offsets are parsed with invariant culture, so a decimal point is expected,
                // e.g. "12.5".
                double y = Convert.ToDouble(nameParts[5], CultureInfo.InvariantCulture);

                // convert to PT
                if (x > 0)
                    x *= 2.835;
                // Only positive values are scaled, which leaves -1 intact so generateHeaderFile
                // can still treat it as the marker for a non-zero PositionType; 10 mm becomes
                // 28.35 pt and 0 stays 0.
                if (y > 0)
                    y *= 2.835;

                // Values are written back with invariant culture, so -1 becomes exactly "-1" and
                // matches the string test in generateHeaderFile.
                return generateHeaderFile(new BrarenixHeaderData
                {
                    deleteFile = true,
                    printMode = nameParts[0],
                    mediaName = nameParts[1],
                    x = x.ToString(CultureInfo.InvariantCulture),
                    y = y.ToString(CultureInfo.InvariantCulture)
                });
            }
            catch (Exception ex)
            {
                // Rewrapping keeps only the message, so callers see a plain Exception whatever the
                // underlying cause was.
                throw new Exception(ex.Message);
            }
        }
        //Convert file name to header file values
        public static string[] ParseBrarenixFilename(string filename)
        {
            // Produces the key;value tokens that GenerateBrarenixHeaderFile matches one by one,
            // e.g. "PM;Fast_MN;Gloss_CG;2-3" gives three tokens.
            return filename.Split('_');
        }

        /// <summary>
        /// Tokens can come in any order. A repeated key overwrites the earlier value, and a token
        /// whose key is not handled below is ignored.
        /// </summary>
        public static string GenerateBrarenixHeaderFile(string[] nameParts)
        {
            try
            {
                // The constructor already sets this flag; setting it again here guarantees every
                // Brarenix header carries the delete flag.
                BrarenixHeaderData headerData = new BrarenixHeaderData();
                headerData.deleteFile = true;

                foreach (string namePart in nameParts)
                {
                    //Split header value parts with ;
                    string[] keyValue = namePart.Split(';');

                    // Keys are matched case-insensitively by uppercasing, so "pm;Fast" acts like
                    // "PM;Fast" while the value keeps its case. A handled key with no ';' has no
                    // keyValue[1] and fails with an index error. Text after a second ';' is
                    // dropped.
                    string key = keyValue[0].ToUpper();
                    switch (key)
                    {
                        case "PM":
                            //printmode
                            headerData.printMode = keyValue[1];
                            break;
                        case "MN":
                            //medianame
                            headerData.mediaName = keyValue[1];
                            break;
                        case "SL":
                            //slot
                            headerData.slot = keyValue[1];
                            break;
                        case "SF":
                            //sizefixed
                            headerData.sizeFixed = keyValue[1];
                            break;
                        case "SP":
                            //sizeperc
                            headerData.sizePerc = keyValue[1];
                            break;
                        case "XR":
                            //x
                            headerData.x = keyValue[1];
                            break;
                        case "YR":
                            //y
                            headerData.y = keyValue[1];
                            break;
                        case "RO":
                            //rot
                            headerData.rot = keyValue[1];
                            break;
                        // The value must be two integers joined by '-', e.g. "2-3" gives 2 columns
                        // and 3 rows; with no '-', gr[1] does not exist and the index error is
                        // rethrown.
                        case "CG":
                            //copygroup
                            string[] gr = keyValue[1].Split('-');

                            //validate input is number
                            int col;
                            int row;
                            // The check only gates the assignment: the original strings are stored
                            // rather than the parsed integers, so "02" is written as "02".
                            if (!int.TryParse(gr[0], out col) || !int.TryParse(gr[1], out row))
                            {
                                throw new Exception(LocalizationManager.Localize("(*v*)Invalid numbers used for header file: copy group info"));
                            }

                            headerData.CG1 = gr[0];
                            headerData.CG2 = gr[1];
                            break;
                        // Works like CG but accepts decimals parsed with the current culture, e.g.
                        // "5.5-10" for x and y spacing.
                        case "CS":
                            //copyspace
                            string[] sp = keyValue[1].Split('-');

                            //validate input is number
                            decimal x;
                            decimal y;
                            if (!decimal.TryParse(sp[0], out x) || !decimal.TryParse(sp[1], out y))
                            {
                                throw new Exception(LocalizationManager.Localize("(*v*)Invalid numbers used for header file: copy group info"));
                            }

                            headerData.CS1 = sp[0];
                            headerData.CS2 = sp[1];
                            break;
                        // The value is stored before it is checked, but a failed check throws and
                        // abandons the whole header, so the stored value is never used.
                        case "CO":
                            //copies
                            headerData.CO = keyValue[1];

                            int co;
                            if (!int.TryParse(headerData.CO, out co))
                            {
                                throw new Exception(LocalizationManager.Localize("(*v*)Invalid numbers used for header file: copy group info"));
                            }
                            break;
                        case "PC":
                            //pagecopies
                            headerData.pageCopies = keyValue[1];

                            int pc;
                            if (!int.TryParse(headerData.pageCopies, out pc))
                            {
                                throw new Exception(LocalizationManager.Localize("(*v*)Invalid numbers used for header file: page copies"));
                            }
                            break;
                    }
                }

                // Only fields named by a token leave their "" default and reach the XML.
                return generateHeaderFile(headerData);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Generate Header File XML
        /// </summary>
        /// <param name="headerData">Header data to use when generating file</param>
        /// <returns>File contents</returns>
        public static string generateHeaderFile(BrarenixHeaderData headerData)
        {
            // Text values pass through SecurityElement.Escape, so characters such as &, <, > and
            // quotes become entities instead of breaking the markup.
            try
            {
                // Elements are written in a fixed order. Any field holding "" is omitted, so a
                // default BrarenixHeaderData yields only the delete flag inside JHDR.
                StringBuilder headerFile = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>\n");
                headerFile.Append("<JHDR>\n");

                if (headerData.deleteFile == true)
                {
                    headerFile.Append(" <DeleteJHDRfile type=\"bool\">1</DeleteJHDRfile>\n");
                }

                // A null field would count as present here, because null != "" is true.
                if (headerData.pageCopies != "")
                {
                    headerFile.Append(" <PageCopies type=\"int\">");
                    headerFile.Append(SecurityElement.Escape(headerData.pageCopies));
                    headerFile.Append("</PageCopies>\n");
                }

                // The wrapper opens if any of CG1, CS1 or CO is set, but each inner pair needs
                // both halves. So CG1 set without CG2 produces an empty CopyGroupInfo element.
                if (headerData.CG1 != "" || headerData.CS1 != "" || headerData.CO != "")
                {
                    headerFile.Append(" <CopyGroupInfo>\n");

                    if (headerData.CG1 != "" && headerData.CG2 != "")
                    {
                        headerFile.Append("   <Columns>");
                        headerFile.Append(SecurityElement.Escape(headerData.CG1));
                        headerFile.Append("</Columns>\n");

                        headerFile.Append("   <Rows>");
                        headerFile.Append(SecurityElement.Escape(headerData.CG2));
                        headerFile.Append("</Rows>\n");
                    }

                    if (headerData.CS1 != "" && headerData.CS2 != "")
                    {
                        headerFile.Append("   <XSpacing>");
                        headerFile.Append(SecurityElement.Escape(headerData.CS1));
                        headerFile.Append("</XSpacing>\n");

                        headerFile.Append("   <YSpacing>");
                        headerFile.Append(SecurityElement.Escape(headerData.CS2));
                        headerFile.Append("</YSpacing>\n");
                    }

                    if (headerData.CO != "")
                    {
                        headerFile.Append("   <Copies>");
                        headerFile.Append(SecurityElement.Escape(headerData.CO));
                        headerFile.Append("</Copies>\n");
                    }

                    headerFile.Append(" </CopyGroupInfo>\n");
                }

                if (headerData.printMode != "")
                {
                    headerFile.Append(" <PrintMode name=\"");
                    headerFile.Append(SecurityElement.Escape(headerData.printMode));
                    headerFile.Append("\" />\n");
                }

                if (headerData.mediaName != "")
                {
                    headerFile.Append(" <Media name=\"");
                    headerFile.Append(SecurityElement.Escape(headerData.mediaName));
                    headerFile.Append("\" />\n");
                }

                if (headerData.slot != "")
                {
                    //Must have either mediaName and slot, or slot
                    headerFile.Append(" <Template name=\"");
                    // With no media name, the template is written with name="" and only the slot,
                    // e.g. slot "2" gives name="" slot="2".
                    if (headerData.mediaName != "")
                    {
                        headerFile.Append(SecurityElement.Escape(headerData.mediaName));
                    }
                    headerFile.Append("\"");
                    headerFile.Append(" slot=\"");
                    headerFile.Append(SecurityElement.Escape(headerData.slot));
                    headerFile.Append("\" />\n");
                }

                // A fixed size takes precedence, and sizePerc is ignored when both are set.
                // "210-297" gives width 210 and height 297; a value with no '-' fails on
                // sizeParts[1].
                if (headerData.sizeFixed != "")
                {
                    string[] sizeParts = headerData.sizeFixed.Split('-');
                    string width = sizeParts[0];
                    string height = sizeParts[1];

                    headerFile.Append(" <Size SizeType=\"0\"");
                    headerFile.Append(" width=\"");
                    headerFile.Append(SecurityElement.Escape(width));
                    headerFile.Append("\" height=\"");
                    headerFile.Append(SecurityElement.Escape(height));
                    headerFile.Append("\" />\n");
                }
                else if (headerData.sizePerc != "")
                {
                    decimal perc;
                    // The percentage is parsed with en-US rules regardless of the machine's
                    // culture, and a non-number aborts the whole header.
                    if (!decimal.TryParse(headerData.sizePerc, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out perc))
                    {
                        throw new Exception(LocalizationManager.Localize("(*v*)Invalid numbers used for header file: size percent"));
                    }

                    // The percentage becomes a fraction used for both width and height, e.g. "50"
                    // gives 0.5 and "150" gives 1.5.
                    perc = Convert.ToDecimal(headerData.sizePerc, CultureInfo.GetCultureInfo("en-US")) / 100;

                    headerFile.Append(" <Size SizeType=\"1\"");
                    headerFile.Append(" width=\"");
                    headerFile.Append(perc.ToString(CultureInfo.InvariantCulture));
                    headerFile.Append("\" height=\"");
                    headerFile.Append(perc.ToString(CultureInfo.InvariantCulture));
                    headerFile.Append("\" />\n");
                }

                // An offset is written only when both x and y are present.
                if (headerData.x != "" && headerData.y != "")
                {
                    // PositionType comes from exact string comparison with "-1": both give 3, x
                    // alone gives 1, y alone gives 2, otherwise 0. For example, x "28.35" with y
                    // "-1" gives 2. "-1.0" does not match and counts as an ordinary offset. The -1
                    // values themselves are still written into x and y.
                    headerFile.Append(" <Offset PositionType=\"");
                    //offset position type
                    if (headerData.x == "-1" && headerData.y == "-1")
                    {
                        headerFile.Append("3");
                    }
                    else if (headerData.x == "-1")
                    {
                        headerFile.Append("1");
                    }
                    else if (headerData.y == "-1")
                    {
                        headerFile.Append("2");
                    }
                    else
                    {
                        headerFile.Append("0");
                    }
                    headerFile.Append("\" x=\"");
                    headerFile.Append(SecurityElement.Escape(headerData.x));
                    headerFile.Append("\" y=\"");
                    headerFile.Append(SecurityElement.Escape(headerData.y));
                    headerFile.Append("\" />\n");
                }

                // Rotation is copied as given, with no check that it is an integer.
                if (headerData.rot != "")
                {
                    headerFile.Append(" <Rotate type=\"int\">");
                    headerFile.Append(SecurityElement.Escape(headerData.rot));
                    headerFile.Append("</Rotate>\n");
                }

                // The XML is returned as a string; nothing is written to disk here.
                headerFile.Append("</JHDR>\n");
                return headerFile.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }

    /// <summary>
    /// Carries header values as strings, with "" meaning absent to generateHeaderFile. CG1/CG2
    /// become Columns/Rows, CS1/CS2 become XSpacing/YSpacing, and CO becomes Copies.
    /// </summary>
    public class BrarenixHeaderData
    {
        /// <summary>
        /// Every string starts as "" so that unset fields are skipped rather than, as null, passing
        /// the != "" tests.
        /// </summary>
        public BrarenixHeaderData()
        {
            deleteFile = true;
            pageCopies = "";
            CG1 = "";
            CG2 = "";
            CS1 = "";
            CS2 = "";
            CO = "";
            printMode = "";
            mediaName = "";
            slot = "";
            sizeFixed = "";
            sizePerc = "";
            x = "";
            y = "";
            rot = "";
        }

        /// <summary>
        /// When true, generateHeaderFile writes DeleteJHDRfile with value 1; when false, the
        /// element is omitted.
        /// </summary>
        public bool deleteFile { get; set; }
        public string pageCopies { get; set; }
        public string CG1 { get; set; }
        public string CG2 { get; set; }
        public string CS1 { get; set; }
        public string CS2 { get; set; }
        public string CO { get; set; }
        public string printMode { get; set; }
        public string mediaName { get; set; }
        public string slot { get; set; }
        public string sizeFixed { get; set; }
        public string sizePerc { get; set; }
        /// <summary>
        /// On the Nordevik path these hold offsets already converted to points; "-1" in either
        /// selects a PositionType other than 0.
        /// </summary>
        public string x { get; set; }
        public string y { get; set; }
        public string rot { get; set; }
    }
}
