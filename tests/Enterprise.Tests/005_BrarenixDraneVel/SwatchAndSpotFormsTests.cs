/*
 * xUnit tests that drive the Brarenix.DraneVel WinForms dialogs directly: they set fields and
 * controls, click buttons with PerformClick and check either the files written or the enabled
 * state of controls. The swatch test writes PostScript jobs into a temporary hot folder under a
 * German culture. The spot-table test edits a grid cell, saves and reopens the form to see the
 * value persist. Tests that read resource data wrap their work in HostData so the dialogs find
 * their files under the host's startup folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Brarenix.DraneVel.Forms;
using Xunit;

namespace Enterprise.Tests.BrarenixDraneVel
{
    public class SwatchAndSpotFormsTests
    {
        /// <summary>
        /// The dialogs read their data from Application.StartupPath\PDF\Resource, the folder of the
        /// host program. Under dotnet test that is the test host's folder, so the data 005 ships
        /// is copied there for the test and removed afterwards.
        /// </summary>
        private sealed class HostData : IDisposable
        {
            /// <summary>
            /// Application.StartupPath is the test host's folder, not the test assembly's, so this
            /// differs from the copy source below.
            /// </summary>
            public readonly string Folder = Path.Combine(Application.StartupPath, "PDF", "Resource");
            private readonly bool created;

            public HostData()
            {
                // Must be read before CreateDirectory, which would otherwise always make the
                // folder exist.
                created = !Directory.Exists(Folder);
                Directory.CreateDirectory(Folder);
                // Overwrites existing files so stale copies from an earlier run are replaced by
                // the shipped ones.
                foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PDF", "Resource")))
                    File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)), true);
            }

            public void Dispose()
            {
                // Removes the whole PDF folder above Resource, recursively, but only when this
                // instance created Resource.
                if (created)
                    Directory.Delete(Path.GetDirectoryName(Folder), true);
            }
        }

        [Fact]
        public void CreateWritesTheSwatchJobIntoTheHotFolder()
        {
            // A GUID in "N" format gives each run its own folder, so parallel or leftover runs
            // cannot collide.
            string hotFolder = Path.Combine(Path.GetTempPath(), "swatch-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(hotFolder);
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // The PostScript numbers keep a decimal point under a comma-decimal culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The try/finally is the using body, so the culture is restored and the hot folder
            // deleted before HostData is disposed.
            using (new HostData())
            try
            {
                // A queue name shorter than five characters names the file in full.
                foreach (string queue in new[] { "Proof01", "Q1" })
                using (CreateSwatchDialog dialog = new CreateSwatchDialog())
                {
                    // The queue and hot-folder fields are set before Show so the dialog uses them
                    // when writing the job.
                    dialog.m_szQName = queue;
                    dialog.m_szQueueName = queue;
                    dialog.m_szHotFolder = hotFolder;
                    dialog.Show();
                    dialog.Spot1ComboBox.Text = "Warm Red";
                    dialog.Cmyk1SpotRadioButton.Checked = true;
                    dialog.Tint1TextBox.Text = "40";
                    // Clicking Create is what writes the job file for the current queue into the
                    // hot folder.
                    dialog.CreateButton.PerformClick();
                    dialog.Close();
                }

                // "Proof01" is longer than five characters and is cut to its first five, giving
                // Proof.ps.
                string job = File.ReadAllText(Path.Combine(hotFolder, "Proof.ps"));
                Assert.StartsWith("%!PS-Adobe-3.0", job);
                Assert.Contains("/Primary1 (Warm Red) def", job);
                // A tint of 40 is written as 0.4, with a point even under de-DE.
                Assert.Contains("/MyTint 0.4 def", job);
                Assert.Contains("/PrintNoBlack {", job);
                Assert.EndsWith("/MyBlack 1 def" + Environment.NewLine + "PrintNoBlack" + Environment.NewLine + "\u0004" + Environment.NewLine, job);

                // "Q1" keeps its full name, so its job lands in Q1.ps.
                Assert.Contains("/Primary1 (Warm Red) def", File.ReadAllText(Path.Combine(hotFolder, "Q1.ps")));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
                Directory.Delete(hotFolder, true);
            }
        }

        [Fact]
        public void ThreeSpotLayoutOffersThreeSpotsAndNoTints()
        {
            using (CreateSwatchDialog dialog = new CreateSwatchDialog())
            {
                dialog.Show();
                // The tint layout is chosen first, so the assertions show that switching to three
                // spots turns the tint box off again.
                dialog.Spot31TintRadioButton.Checked = true;
                dialog.Spot3RadioButton.Checked = true;
                Assert.True(dialog.Spot2ComboBox.Enabled && dialog.Spot3ComboBox.Enabled);
                Assert.False(dialog.Spot4ComboBox.Enabled || dialog.Tint1TextBox.Enabled);
                dialog.Close();
            }
        }

        /// <summary>
        /// Runs on the shipped SpotAppend.xml, and reopens it through the form after Save &amp; Exit.
        /// </summary>
        [Fact]
        public void SpotTableLoadsRejectsOutOfRangeValuesAndSaves()
        {
            using (new HostData())
            {
                using (SystemSpot form = new SystemSpot())
                {
                    form.Show();
                    DataGridView lab = form.DataGridView1;
                    Assert.Equal("Paper", lab.Rows[0].Cells["name"].Value);
                    Assert.Equal("Screen Red", form.DataGridView2.Rows[0].Cells["name"].Value);
                    Assert.Equal("Press Blue", form.DataGridView3.Rows[0].Cells["name"].Value);

                    // Editing goes through the grid's editing control so the form's cell
                    // validation runs on EndEdit.
                    lab.CurrentCell = lab.Rows[0].Cells["f1"];
                    lab.BeginEdit(true);
                    lab.EditingControl.Text = "150";
                    // 150 is out of range: EndEdit fails and the row gets an error text.
                    Assert.False(lab.EndEdit());
                    Assert.NotEqual("", lab.Rows[0].ErrorText);

                    lab.EditingControl.Text = "50";
                    Assert.True(lab.EndEdit());
                    // Button2 saves the edited tables before the form is disposed.
                    form.Button2.PerformClick();
                }

                // A new form reloads from disk, proving the edit was saved and the other two
                // tables survived unchanged.
                using (SystemSpot form = new SystemSpot())
                {
                    form.Show();
                    Assert.Equal("50", form.DataGridView1.Rows[0].Cells["f1"].Value);
                    Assert.Equal("Screen Red", form.DataGridView2.Rows[0].Cells["name"].Value);
                    Assert.Equal("Press Blue", form.DataGridView3.Rows[0].Cells["name"].Value);
                    form.Close();
                }
            }
        }
    }
}
