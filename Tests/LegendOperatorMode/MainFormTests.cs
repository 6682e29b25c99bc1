/*
 * Starts the whole program through Program.Start on a prepared data folder, with no hub answering,
 * and drives frmMain through its key handlers, buttons and event methods. Each test builds its
 * inputs with Devices, which sets the devices present (none here), and with DataFolder, which
 * writes setup.ini and project.dat from Program.Setup and Program.Project. The tests then check
 * Global state, control states, and the dialogs and messages that Ui recorded. ui.OnForm answers
 * each modal dialog as it opens and ui.Answer answers message boxes, so both must be set before
 * the key that opens the dialog. Every test ends with Program.Stop on the form it started.
 */
extern alias legend;
using System;
using System.IO;
using System.Windows.Forms;
using legend::Legend_Operator_Mode;
using Xunit;

namespace Tests.LegendOperatorMode
{
    // Jobs of the main window that need no hub: start-up, hotkeys, engineering mode, help, exit.
    public class MainFormTests
    {
        // A project's hub is on this port, which is not there; start-up looks for it on the ports that a Devices shows: none.
        const string Port = "/dev/ttyUSB-none";

        [Fact]
        public void StartUpReadsSetupAndProjectFromTheDataFolder()
        {
            // The password goes through Program.Password before it is written, and the assertions
            // expect start-up to turn it back into "pw".
            using (new Devices())
            using (var data = new DataFolder(Program.Setup("AutoLogging=1", "LoggingFile=/tmp/x.log", "EMP=" + Program.Password("pw")), Program.Project(Port)))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    Assert.Equal(DataFolder.Folder, Global.AppData);
                    Assert.True(Global.AutoLogging);
                    Assert.Equal("/tmp/x.log", Global.LoggingFile);
                    Assert.Equal("pw", Global.EngineeringMode_Pass);
                    // Program.Project(Port) holds one hub, HUB100, whose satellites total 8
                    // fibres, as the fibre check below shows.
                    Assert.Equal("HUB100", Assert.Single(Global.Hubs).SN);
                    Assert.Equal("", Global.Hubs[0].port);   // the hub is not connected: start-up finds no port for it
                    Assert.Equal(8, new Hubs_Satellites().Hubs_GetTotalNumFibers());
                    Assert.True(form.cmdTest1.Enabled);
                    Assert.False(form.cmdConfig.Visible);   // locked behind the password
                    Assert.Equal("Logging ON", form.txtLoggingStatus.Text);
                    Assert.Empty(ui.Messages);
                    Program.Stop(form);
                });
        }

        [Fact]
        public void StartUpWithoutDataCreatesTheFolderAndUnlocksTheSettings()
        {
            // With no setup or project given, start-up must create the folder itself. With no
            // password set, engineering mode is on from the start, so cmdConfig is shown.
            using (new DataFolder())
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    Assert.True(Directory.Exists(DataFolder.Folder));
                    Assert.Empty(Global.Hubs);
                    Assert.True(Global.EngineeringMode);
                    Assert.True(form.cmdConfig.Visible);
                    Program.Stop(form);
                });
        }

        // Slip mended: off Windows the fallback folder was made under other names than the ones then used.
        [Fact]
        public void StartUpFallsBackToTheUsersConfigFolder()
        {
            string config = Path.Combine(Path.GetTempPath(), "lom-" + Guid.NewGuid().ToString("N"));
            // The real Company folder is moved aside and restored afterwards, because a file must
            // take its path during the test.
            string aside = DataFolder.Company + ".aside";
            using (new DataFolder())
            {
                bool moved = Directory.Exists(DataFolder.Company);
                if (moved)
                    Directory.Move(DataFolder.Company, aside);
                File.WriteAllText(DataFolder.Company, "");   // a file where the folder goes: making it fails
                // The fallback root is taken from XDG_CONFIG_HOME, as the expected path below
                // shows. A fresh temporary path keeps the test away from the user's real
                // configuration.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                try
                {
                    Ui.Run(ui =>
                    {
                        var form = Program.Start();
                        // The fallback nests the two DataFolder.Names under the config root.
                        Assert.Equal(Path.Combine(config, DataFolder.Names[0], DataFolder.Names[1]), Global.AppData);
                        Assert.True(Directory.Exists(Global.AppData));
                        Program.Stop(form);
                    });
                }
                finally
                {
                    // Setting null removes the variable. The file is deleted before the folder is
                    // moved back, because both use the same path.
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                    File.Delete(DataFolder.Company);
                    if (moved)
                        Directory.Move(aside, DataFolder.Company);
                    if (Directory.Exists(config))
                        Directory.Delete(config, true);
                }
            }
        }

        [Fact]
        public void F2F3F4ToggleAndSaveTheFlags()
        {
            // Printing starts off. F2, F3 and F4 each toggle one flag (printing, logging and
            // serializing, in that order) and rewrite setup.ini at once.
            using (var data = new DataFolder(Program.Setup("Global.AutoPrinting=0")))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    foreach (Keys key in new[] { Keys.F2, Keys.F3, Keys.F4 })
                        Ui.Key(form, key, "frmMain_KeyUp");
                    Assert.Equal(new[] { "Printing ON", "Logging ON", "Serialize ON" },
                        new[] { form.txtPrintingStatus.Text, form.txtLoggingStatus.Text, form.txtSerializeStatus.Text });
                    string setup = data.Read("setup.ini");
                    Assert.Contains("Global.AutoPrinting=1", setup);
                    Assert.Contains("AutoLogging=1", setup);
                    Assert.Contains("Serialize=1", setup);
                    Ui.Key(form, Keys.F2, "frmMain_KeyUp");
                    Assert.Equal("Printing OFF", form.txtPrintingStatus.Text);
                    Assert.Contains("Global.AutoPrinting=0", data.Read("setup.ini"));
                    Program.Stop(form);
                });
        }

        [Fact]
        public void ResetClearsTheCountersAndTheSerialNumber()
        {
            using (new Devices())
            using (new DataFolder(null, Program.Project(Port)))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    // The counters and the serial number are set by hand so that F7 has something
                    // to clear.
                    form.lblPassCount.Text = "4";
                    form.lblFailCount.Text = "2";
                    form.txtSN.Text = "SN1";
                    Ui.Key(form, Keys.F7, "frmMain_KeyUp");
                    Assert.Equal(new[] { "0", "0", "" }, new[] { form.lblPassCount.Text, form.lblFailCount.Text, form.txtSN.Text });
                    Program.Stop(form);
                });
        }

        [Fact]
        public void EngineeringModeAsksForThePasswordWhenOneIsSet()
        {
            using (new Devices())
            using (new DataFolder(Program.Setup("EMP=" + Program.Password("Secret1")), Program.Project(Port)))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    // The handler reads typed when the box opens, so setting it before each F12
                    // decides what that press enters.
                    string typed = null;
                    ui.OnForm = f =>
                    {
                        ((TextBox)f.Controls["txtPassword"]).Text = typed;
                        ((Button)f.Controls["cmdOK"]).PerformClick();
                    };
                    // This differs from the stored password only in case, so the refusal shows
                    // that the comparison is case-sensitive.
                    typed = "secret1";
                    Ui.Key(form, Keys.F12, "frmMain_KeyUp");
                    Assert.False(Global.EngineeringMode);
                    Assert.False(form.cmdHwSettings.Visible);
                    typed = "Secret1";
                    Ui.Key(form, Keys.F12, "frmMain_KeyUp");
                    Assert.True(Global.EngineeringMode);
                    Assert.True(form.cmdHwSettings.Visible && form.cmdConfig.Visible);
                    // There are only two boxes, because leaving the mode with a third F12 asks
                    // nothing.
                    Assert.Equal(new[] { "frmInputBox", "frmInputBox" }, ui.Forms);
                    Ui.Key(form, Keys.F12, "frmMain_KeyUp");   // a second press leaves the mode
                    Assert.False(Global.EngineeringMode);
                    Program.Stop(form);
                });
        }

        [Fact]
        public void EngineeringModeWithoutPasswordNeedsNoBox()
        {
            using (new Devices())
            using (new DataFolder(null, Program.Project(Port)))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    // With no EMP line in setup the mode starts off, yet F12 enters it without any
                    // input box.
                    Assert.False(Global.EngineeringMode);
                    Ui.Key(form, Keys.F12, "frmMain_KeyUp");
                    Assert.True(Global.EngineeringMode);
                    Assert.Empty(ui.Forms);
                    Program.Stop(form);
                });
        }

        // Slip mended: after the refusal the hardware dialog opened all the same.
        [Fact]
        public void HardwareSettingsStayClosedOutsideEngineeringMode()
        {
            using (new Devices())
            using (new DataFolder(Program.Setup("EMP=" + Program.Password("pw")), Program.Project(Port)))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    ui.OnForm = f => ((Button)f.Controls["cmdCancel"]).PerformClick();
                    Ui.Key(form, Keys.F12, "frmMain_KeyUp");   // wrong (empty) password
                    // Closes any dialog that opens, so the Forms check below would record it.
                    ui.OnForm = f => f.Close();
                    Ui.Key(form, Keys.F10, "frmMain_KeyUp");
                    Ui.Key(form, Keys.F9, "frmMain_KeyUp");
                    // F10 and F9 refuse with messages that differ in the case of one letter. The
                    // expected list pins both texts and their order.
                    Assert.Equal(new[] { "Enter Engineering Mode First", "Enter Engineering Mode first" }, ui.Messages);
                    Assert.Equal(new[] { "frmInputBox" }, ui.Forms);
                    Program.Stop(form);
                });
        }

        [Fact]
        public void HelpOpensFromF1AndFromTheHelpButton()
        {
            using (new DataFolder())
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    Ui.Key(form, Keys.F1, "frmMain_KeyUp");
                    // The help event is raised through its handler by name, and default gives a
                    // mouse position of Point.Empty.
                    Ui.Call(form, "frmMain_HelpRequested", form, new HelpEventArgs(default));
                    Assert.Equal(new[] { "frmHelp", "frmHelp" }, ui.Forms);
                    // KeyPreview lets the form's KeyUp handler receive F1 and the other hotkeys
                    // while a child control has focus.
                    Assert.True(form.KeyPreview);
                    Program.Stop(form);
                });
        }

        [Fact]
        public void ExitAsksFirst()
        {
            using (new DataFolder())
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    // Answering No keeps the program open. Ui.Pump lets anything the key queued
                    // run before the form's state is checked.
                    ui.Answer = DialogResult.No;
                    Ui.Key(form, Keys.Escape, "frmMain_KeyUp");
                    Ui.Pump();
                    Assert.False(form.IsDisposed);
                    Assert.True(form.Visible);
                    ui.Answer = DialogResult.Yes;
                    // Closing the form directly asks the same question, and Yes lets it close.
                    form.Close();
                    Ui.Pump();
                    Assert.Equal(new[] { "Are you sure you want to exit?", "Are you sure you want to exit?" }, ui.Messages);
                    Assert.False(form.Visible);
                    Program.Stop(form);
                });
        }

        [Fact]
        public void StartStopsAtWhatItCannotReach()
        {
            using (new Devices())
            using (var data = new DataFolder(Program.Setup("Global.AutoPrinting=1", "DefaultPrinter=", "AutoLogging=1", "LoggingFile="), Program.Project(Port)))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    form.cmdTest1_Click(form, EventArgs.Empty);          // printing on, no printer
                    // Each later run removes the condition the previous run stopped at, so the
                    // four messages arrive in the order START checks them.
                    Global.DefaultPrinter = "NoSuchPrinter";
                    form.cmdTest1_Click(form, EventArgs.Empty);
                    Global.AutoPrinting = false;
                    form.cmdTest1_Click(form, EventArgs.Empty);          // logging on, no file
                    Global.AutoLogging = false;
                    form.cmdTest1_Click(form, EventArgs.Empty);          // the hub's port is not there
                    Assert.Equal(new[] { "No Printer selected.", "The printer selected is not connected or has not been found.",
                        "The logging file has not been selected!", "Unable to open communications port!" }, ui.Messages);
                    // No refused start counts as a pass or a fail, and START stays enabled for
                    // another try.
                    Assert.Equal(new[] { "0", "0" }, new[] { form.lblPassCount.Text, form.lblFailCount.Text });
                    Assert.True(form.cmdTest1.Enabled);
                    Program.Stop(form);
                });
        }

        // The harmless mistake the code checks for: START with serialising on and no serial number.
        [Fact]
        public void StartWithSerialisingAndNoSerialNumberIsRefused()
        {
            using (new Devices())
            using (new DataFolder(Program.Setup("Serialize=1"), Program.Project(Port)))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    Assert.True(form.txtSN.Visible);
                    // A serial number of only spaces counts as none.
                    form.txtSN.Text = "  ";
                    form.cmdTest1_Click(form, EventArgs.Empty);
                    Assert.Equal(new[] { "Please, enter the Serial Number." }, ui.Messages);
                    Assert.Equal("0", form.lblPassCount.Text);
                    Assert.Equal("0", form.lblFailCount.Text);
                    Program.Stop(form);
                });
        }
    }
}
