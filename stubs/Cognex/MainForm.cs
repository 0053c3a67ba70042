// Stand-in for the barcode reader SDK's test form (Cognex.DataMan.SDK.MainForm), which can't be had:
// the reader is a device. The user types or scans the code the reader would read; OK hands it back
// in m_ReturnString, Cancel leaves it empty.
using System.Windows.Forms;

namespace Cognex.DataMan.SDK
{
    public class MainForm : Form
    {
        public string m_ReturnString = "";

        public MainForm(string cognexVPMPath, string spoolerID)
        {
            Text = "Barcode reader " + spoolerID;
            var code = new TextBox { Dock = DockStyle.Top };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            ok.Click += (s, e) => m_ReturnString = code.Text;
            Controls.AddRange(new Control[] { code, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
