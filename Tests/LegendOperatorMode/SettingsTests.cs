/*
 * Drives frmSettings through the F9 hotkey, with a handler on ui.OnForm that fills its controls
 * and presses its buttons, then checks setup.ini and the Global values read back after a restart.
 * One test saves every option and changes the engineering password through several restarts. The
 * other checks that OK refuses incomplete settings with a message each time and that Cancel leaves
 * setup.ini as it was. C is a shorthand for Ui.Control.
 */
extern alias legend;
using System;
using System.Windows.Forms;
using legend::Legend_Operator_Mode;
using Xunit;

namespace Tests.LegendOperatorMode
{
    // Configure Test (F9 → frmSettings) and the setup.ini it writes.
    public class SettingsTests
    {
        static T C<T>(Form f, string name) => Ui.Control<T>(f, name);

        [Fact]
        public void ConfigureTestSavesSetupIni()
        {
            using (var data = new DataFolder())
                Ui.Run(ui =>
                {
                    var form = Program.Start();   // no hardware and no password: unlocked
                    string port = null;
                    // OnForm fires for frmSettings and again for the logging-file picker that
                    // "..." opens inside it, so the handler tells them apart by name.
                    ui.OnForm = f =>
                    {
                        if (f.Name != "frmSettings")
                        {
                            f.Close();   // the logging file's picker: cancelled
                            return;
                        }
                        C<RadioButton>(f, "rbtnONPrintResults").Checked = true;
                        C<ComboBox>(f, "lstPrinters").SelectedIndex = 0;   // [SERIAL PRINTER]
                        var ports = C<ComboBox>(f, "lstSerialPrinterPort");
                        // The last listed port is taken and remembered, so the assertions can name
                        // it without knowing the list.
                        ports.SelectedIndex = ports.Items.Count - 1;
                        port = (string)ports.SelectedItem;
                        // This is written to setup.ini as the bare number,
                        // SerialPrinter_Baudrate=19200.
                        C<ComboBox>(f, "lstSerialPrinterBaudrate").SelectedItem = "19200 baud";
                        // Only PASS printing is ticked, so Global.AutoPrinting_FAIL must be
                        // written as 0.
                        C<CheckBox>(f, "chkPrintPass").Checked = true;
                        C<RadioButton>(f, "rbtnONSaveResults").Checked = true;
                        C<TextBox>(f, "txtLoggingFile").Text = "/tmp/results.log";
                        Ui.Call(f, "cmdSelectLoggingFile_Click", f, EventArgs.Empty);   // "..." then Cancel keeps the file
                        C<RadioButton>(f, "rbtnONSerialize").Checked = true;
                        C<CheckBox>(f, "chkSerialClearPass").Checked = true;
                        C<TextBox>(f, "txtEMPass").Text = "Pw";
                        C<Button>(f, "cmdOK").PerformClick();
                        if (ui.Messages.Count > 0)
                            C<Button>(f, "cmdCancel").PerformClick();   // OK refused: the asserts below tell why
                    };
                    Ui.Key(form, Keys.F9, "frmMain_KeyUp");
                    Assert.Equal(new[] { "frmSettings", "" }, ui.Forms);   // the file picker's form has no name
                    Assert.Empty(ui.Messages);
                    string setup = data.Read("setup.ini");
                    // Each line is matched together with its line break, so a value is checked
                    // whole and not as the start of a longer one.
                    foreach (string line in new[] { "Global.AutoPrinting=1", "SerialPrinter=1", "SerialPrinter_Port=" + port,
                        "SerialPrinter_Baudrate=19200", "Global.AutoPrinting_PASS=1", "Global.AutoPrinting_FAIL=0", "AutoLogging=1",
                        "LoggingFile=/tmp/results.log", "Serialize=1", "Serialize_ClearPass=1", "EMP=" + Program.Password("Pw") })
                        Assert.Contains(line + "\n", setup.Replace("\r", ""));
                    Assert.Equal("Serialize ON", form.txtSerializeStatus.Text);
                    Program.Stop(form);

                    // read back at the next start
                    form = Program.Start();
                    Assert.True(Global.SerialPrinter && Global.AutoPrinting_PASS && Global.Serialize_ClearPass);
                    Assert.Equal(port, Global.SerialPrinter_Port);
                    Assert.Equal(19200, Global.SerialPrinter_Baudrate);
                    Assert.Equal("Pw", Global.EngineeringMode_Pass);

                    // Slip mended: a password whose encrypted text holds a line break (Legend3) or ends in a
                    // space (Admin68) was read back cut or trimmed, and no longer opened engineering mode.
                    string current = "Pw";
                    foreach (string next in new[] { "Legend3", "Admin68" })
                    {
                        // Each round answers the password box with the current password to enter
                        // engineering mode, which F9 needs once a password is set. It then types
                        // the next password into frmSettings and saves it.
                        ui.OnForm = f =>
                        {
                            if (f.Name == "frmInputBox")
                                C<TextBox>(f, "txtPassword").Text = current;
                            else
                                C<TextBox>(f, "txtEMPass").Text = next;
                            C<Button>(f, "cmdOK").PerformClick();
                        };
                        Ui.Key(form, Keys.F12, "frmMain_KeyUp");
                        Assert.True(Global.EngineeringMode);
                        Ui.Key(form, Keys.F9, "frmMain_KeyUp");
                        // Restarting reads setup.ini again, so the check below sees what was
                        // saved.
                        Program.Stop(form);
                        form = Program.Start();
                        Assert.Equal(next, Global.EngineeringMode_Pass);
                        // The saved password is the one the next round must type.
                        current = next;
                    }
                    Program.Stop(form);
                });
        }

        [Fact]
        public void OkRefusesIncompleteSettingsAndCancelKeepsThem()
        {
            // Logging starts off, and the last assertion requires the file to be exactly as
            // written here after Cancel.
            using (var data = new DataFolder(Program.Setup("AutoLogging=0")))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    var steps = new System.Collections.Generic.Queue<System.Action<Form>>();
                    // The handler presses OK three times, each time with one required field left
                    // empty, and each press must be refused with its own message before Cancel
                    // closes the dialog.
                    ui.OnForm = f =>
                    {
                        C<RadioButton>(f, "rbtnONSaveResults").Checked = true;        // logging without a file
                        C<Button>(f, "cmdOK").PerformClick();
                        C<RadioButton>(f, "rbtnONPrintResults").Checked = true;       // printing without a printer
                        C<ComboBox>(f, "lstPrinters").SelectedIndex = -1;
                        C<Button>(f, "cmdOK").PerformClick();
                        // Index 0 is the serial printer. With a port chosen but no rate, OK is
                        // refused over the rate.
                        C<ComboBox>(f, "lstPrinters").SelectedIndex = 0;              // serial printer without a rate
                        C<CheckBox>(f, "chkPrintFails").Checked = true;
                        C<ComboBox>(f, "lstSerialPrinterPort").SelectedIndex = 0;
                        C<Button>(f, "cmdOK").PerformClick();
                        C<Button>(f, "cmdCancel").PerformClick();
                    };
                    Ui.Key(form, Keys.F9, "frmMain_KeyUp");
                    Assert.Equal(new[] { "The logging file has not been selected!", "The printer has not been selected!",
                        "The Serial printer Baudrate has not been selected!" }, ui.Messages);
                    // Cancel drops the choices made in the dialog, so neither flag turns on.
                    Assert.False(Global.AutoLogging || Global.AutoPrinting);
                    Assert.Equal("AutoLogging=0\n", data.Read("setup.ini"));
                    Program.Stop(form);
                });
        }
    }
}
