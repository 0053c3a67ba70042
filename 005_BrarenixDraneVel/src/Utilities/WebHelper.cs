using System.Collections.Specialized;
using System.Net;
using System.Text;
using ClrInterface;

namespace Brarenix.DraneVel.Utilities
{
    /// <summary>
    /// The host's UPLOAD_FILE action: posts a file (multipart form data) to a web address.
    /// In-data: [0] the file, [1] the address. Out-data: [0] the server's answer, or the error.
    /// </summary>
    public static class WebHelper
    {
        public static bool UploadFile(ClrActionEvent actionEvt)
        {
            StringCollection inData = actionEvt.GetInData();
            if (inData.Count < 2)
                return false;

            try
            {
                using (WebClient client = new WebClient())
                {
                    byte[] answer = client.UploadFile(inData[1], "POST", inData[0]);
                    actionEvt.SetOutData(new StringCollection { Encoding.UTF8.GetString(answer) });
                    return true;
                }
            }
            catch (WebException ex)
            {
                actionEvt.SetOutData(new StringCollection { ex.Message });
                return false;
            }
        }
    }
}
