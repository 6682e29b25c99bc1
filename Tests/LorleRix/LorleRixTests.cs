extern alias legend;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using legend::Legend_Operator_Mode;
using Tests.LegendOperatorMode;
using Xunit;

namespace Tests.LorleRix
{
    // 002's files inside Legend_Operator_Mode: its project file on 004's hub list, its options form.
    // 002's classes are reached by name in the program's assembly (other programs of the suite have a MainForm too).
    public class LorleRixTests
    {
        static readonly Assembly Legend = typeof(frmMain).Assembly;

        // PrinterOptionsForm's browse button (`...`) with a result path shown: Cancel in the save dialog, and No to the
        // form's overwrite question for an existing file, keep that path; Yes takes the file.
        [Fact]
        public void BrowseKeepsTheResultPathUnlessAFileIsTaken()
        {
            string existing = Path.GetTempFileName();
            try
            {
                Ui.Run(ui =>
                {
                    // One form for each browse: the save dialog shows the same window again, which the Ui answers once.
                    string Browse(bool accept, DialogResult answer)
                    {
                        using (var options = (Form)Activator.CreateInstance(Legend.GetType("LorleRix.PrinterOptionsForm", true)))
                        {
                            var path = Ui.Control<TextBox>(options, "resultPathTextBox");
                            object dialog = Ui.Field(options, "saveFileDialog");
                            path.Text = "/tmp/saved.log";
                            ui.OnForm = f =>
                            {
                                ((ComboBox)Ui.Field(dialog, "fileNameComboBox")).Text = existing;
                                ((Button)Ui.Field(dialog, accept ? "openSaveButton" : "cancelButton")).PerformClick();
                            };
                            ui.Answer = answer;   // the dialog's own OK/Cancel overwrite box goes on unless Cancel
                            Ui.Call(options, "OnBrowseClick", options, EventArgs.Empty);
                            return path.Text;
                        }
                    }

                    Assert.Equal("/tmp/saved.log", Browse(false, DialogResult.Yes));
                    Assert.Empty(ui.Messages);
                    Assert.Equal("/tmp/saved.log", Browse(true, DialogResult.No));
                    Assert.Equal(2, ui.Messages.Count);   // the dialog's box, then the form's
                    Assert.Equal("要檢" + Environment.NewLine + "覆蓋", ui.Messages[1]);
                    Assert.Equal(existing, Browse(true, DialogResult.Yes));
                });
            }
            finally
            {
                File.Delete(existing);
            }
        }

        // 002's project file under the stand-in's texts: the block marks and keys that Settings.LoadSections reads.
        static string Line(int id, string value = null) => "STRING." + id + (value == null ? "" : "=" + value) + "\n";

        [Fact]
        public void ProjectFileOf002LoadsIntoTheProgramsHubs()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lorlerix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "STRING.-154173645"), Line(-154173659) + Line(-154173560, "HUB7") +
                Line(-154173566, "/dev/ttyUSB-none") + Line(-154173520, "2") + Line(-154173525, "12") + Line(-154173861, "SAT2") + Line(-154174558));
            try
            {
                Global.Hubs = new List<Hubs_Satellites.t_Hub>();   // as frmHardware's Cancel does
                Assert.True((bool)Legend.GetType("Settings", true).GetMethod("ge").Invoke(null, new object[] { folder }));
                var hub = Assert.Single(Global.Hubs);
                Assert.Equal("HUB7", hub.SN);
                Assert.Equal("/dev/ttyUSB-none", hub.port);
                Assert.Equal("SAT2", Assert.Single(hub.Satellites).SerialNumber);
                Assert.Equal(12, new Hubs_Satellites().Hubs_GetTotalNumFibers());
            }
            finally
            {
                Global.Hubs.Clear();
                Directory.Delete(folder, true);
            }
        }
    }
}
