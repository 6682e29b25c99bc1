using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests.Part006
{
    // The terminal (F4) over the instrument link, against the stand-in instrument on a pty.
    public class TerminalTests
    {
        static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < 5000)
                Application.DoEvents();
        }

        static void Type(TerminalForm terminal, string text)
        {
            var input = Ui.Field<TextBox>(terminal, "inputBox");
            input.Text = text;
            Ui.Call(terminal, "KeyPress", input, new KeyPressEventArgs('\r'));
        }

        [Fact]
        public void TerminalSendsReceivesKeepsHistoryClearsAndPrints()
        {
            string marker = StringTable.Get(218838722);
            using (var device = HubDevice.Instrument(marker))
            {
                AppState.lz = device.PortName;
                MainForm form;
                try
                {
                    AppState.ly = System.IO.Path.GetTempPath();
                    form = new MainForm();
                }
                finally
                {
                    AppState.lz = null;
                }
                try
                {
                    form.Show();
                    // The start-up probe opened the named port and the instrument answered.
                    Assert.True(AppState.Device.IsOpen);
                    Assert.Equal(StringTable.Get(218853729) + AppState.DeviceId, Ui.Field<ToolStripStatusLabel>(form, "secondaryRightLabel").Text);
                    string output = null, recalled = null;
                    bool printed = false;
                    using (var answers = new Answers(f =>
                    {
                        var terminal = (TerminalForm)f;
                        var box = Ui.Field<RichTextBox>(terminal, "outputBox");
                        Type(terminal, "ABC1");
                        Until(() => box.Text.Contains(marker));
                        output = box.Text;
                        Ui.Call(terminal, "KeyDown", null, new KeyEventArgs(Keys.Up));
                        recalled = Ui.Field<TextBox>(terminal, "inputBox").Text;
                        terminal.PrintOutput(null, EventArgs.Empty);
                        printed = true;
                        // Save stops at its file filter, a hidden text without '|'.
                        Assert.Throws<ArgumentException>(() => Ui.Click(terminal, "SaveOutput"));
                        terminal.Enabled = true; // the throw left the terminal disabled
                        Ui.Click(terminal, "RemoveDisplay");
                        Assert.Equal(string.Empty, box.Text);
                        terminal.PrintOutput(null, EventArgs.Empty); // nothing to print: a notice
                        terminal.Close();
                    }, Answers.Press("OK"), Answers.Press("Yes")))
                    {
                        Ui.Call(form, "OnKeyDown", form, new KeyEventArgs(Keys.F4));
                        Ui.Call(form, "OnKeyUp", form, new KeyEventArgs(Keys.F4));
                        Assert.Equal(new[] { "TerminalForm", "DialogForm", "MessageBoxForm", "MessageBoxForm" }, answers.Seen.Select(s => s.Split(':')[0]).ToArray());
                    }
                    Assert.Equal("ABC1" + StringTable.Get(218833316) + marker, output);
                    Assert.Equal("ABC1", recalled);
                    Assert.True(printed);
                    Assert.Equal(StringTable.Get(218834212) + "ABC1", device.Recorded);
                }
                finally
                {
                    form.Close();
                    AppState.Device.Close();
                }
            }
        }
    }
}
