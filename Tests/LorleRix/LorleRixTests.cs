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

        // MainForm's start when its data folder cannot be made (a file stands where it goes): the fallback under the
        // user's data folder is made where the program then reads and writes its files.
        [Fact]
        public void StartFallsBackToADataFolderItMakes()
        {
            string scratch = Path.Combine(Path.GetTempPath(), "lorlerix-" + Guid.NewGuid().ToString("N"));
            string cwd = Environment.CurrentDirectory, config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Directory.CreateDirectory(scratch);
            File.WriteAllText(Path.Combine(scratch, "STRING.-154175878"), "");   // the data folder's first segment, relative
            try
            {
                Environment.CurrentDirectory = scratch;
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(scratch, "config"));   // the user's data folder
                Ui.Run(ui =>
                {
                    using (var main = (Form)Activator.CreateInstance(Legend.GetType("MainForm", true)))
                    {
                        Ui.Call(main, "MainForm_Load", main, EventArgs.Empty);
                        string folder = (string)Legend.GetType("Settings", true).GetField("cnsDataFolder").GetValue(null);
                        Assert.StartsWith(Path.Combine(scratch, "config") + "/", folder);
                        Assert.True(Directory.Exists(folder));
                        Assert.Empty(ui.Messages);
                    }
                });
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                Global.Hubs.Clear();
                Directory.Delete(scratch, true);
            }
        }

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
                Assert.True((bool)Legend.GetType("Settings", true).GetMethod("LoadSections").Invoke(null, new object[] { folder }));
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
