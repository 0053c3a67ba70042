using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ClrInterface;
using PSQueueNet.CxFColors;

namespace Brarenix.DraneVel.CxFColors
{
    /// <summary>
    /// The host's LOAD_CXF_FILE_COLORS action. In-data: [0] the CxF3 file, then the optional
    /// picker texts [1] title, [2] message when the file has colours, [3] message when it has none.
    /// Out data: the chosen colour space (0 LAB, 1 LAB FOGRA, 2 CMYK, 3 RGB), then each colour's
    /// name followed by its values in that space ("v___v___").
    /// </summary>
    public static class CxFLoader
    {
        /// <summary>
        /// Returns false with no out data when the file cannot be read or the user cancels.
        /// </summary>
        public static bool LoadFile(ClrActionEvent actionEvent)
        {
            StringCollection inData = actionEvent.GetInData();
            if (inData.Count < 1)
                return false;

            CxFFile cxfFile;
            try
            {
                cxfFile = new CxFFile(inData[0]);
            }
            catch (Exception)
            {
                return false;
            }

            List<string> args = inData.Cast<string>().Skip(1).ToList();
            CxFCSPicker picker = new CxFCSPicker(cxfFile, ref args);
            if (picker.m_nCxF_CS == -1)
                return false;

            StringCollection outData = new StringCollection();
            outData.Add(picker.m_nCxF_CS.ToString());
            foreach (CxFColorObject color in cxfFile.m_CxFColors)
            {
                outData.Add(color.ColorName);
                outData.Add(color.GetColorValuesString(picker.m_nCxF_CS));
            }
            actionEvent.SetOutData(outData);
            return true;
        }
    }
}
