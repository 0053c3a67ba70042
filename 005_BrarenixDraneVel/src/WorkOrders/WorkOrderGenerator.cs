using System.Collections.Specialized;
using System.Net;
using System.Text;
using Brarenix.DraneVel.Common;
using ClrInterface;

namespace Brarenix.DraneVel.WorkOrders
{
    /// <summary>
    /// The host's WORK_ORDER action: the work order document, as a PDF. In-data: [0] the PDF file to
    /// write, then one "name=value" entry a line of the order. Out-data: [0] the PDF file written.
    /// </summary>
    public static class WorkOrderGenerator
    {
        public static bool CreateWorkOrder(ClrActionEvent actionEvt)
        {
            StringCollection inData = actionEvt.GetInData();
            if (inData.Count < 1)
                return false;

            StringBuilder html = new StringBuilder("<html><body><h1>Work Order</h1><table>");
            for (int i = 1; i < inData.Count; i++)
            {
                int eq = inData[i].IndexOf('=');
                string name = eq < 0 ? inData[i] : inData[i].Substring(0, eq);
                string value = eq < 0 ? "" : inData[i].Substring(eq + 1);
                html.Append("<tr><td>" + WebUtility.HtmlEncode(name) + ":</td><td>" + WebUtility.HtmlEncode(value) + "</td></tr>");
            }
            html.Append("</table></body></html>");

            HtmlToPdfConverter.Convert(html.ToString(), inData[0]);
            actionEvt.SetOutData(new StringCollection { inData[0] });
            return true;
        }
    }
}
