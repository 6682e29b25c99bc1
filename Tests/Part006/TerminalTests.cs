/*
 * Opens the terminal from the main window with an F4 key press and release, with an instrument
 * from HubDevice answering on the port. The terminal is modal, so the whole terminal session runs
 * inside the first Answers callback: send a line, wait for the reply, recall it, print, clear and
 * print again. The later replies answer the dialogs that printing opens. Afterwards the test
 * checks the captured output against what the device recorded.
 */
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
        /// <summary>
        /// Pumps the message loop until the condition holds or 5000 ms pass; a timeout returns
        /// quietly and leaves the failure to the assertion that follows.
        /// </summary>
        static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < 5000)
                Application.DoEvents();
        }

        /// <summary>
        /// Sends a line the way a user would, through the input box's key-press handler with Enter
        /// ('\r').
        /// </summary>
        static void Type(TerminalForm terminal, string text)
        {
            var input = Ui.Field<TextBox>(terminal, "inputBox");
            input.Text = text;
            Ui.Call(terminal, "InputKeyPress", input, new KeyPressEventArgs('\r'));
        }

        [Fact]
        public void TerminalSendsReceivesKeepsHistoryClearsAndPrints()
        {
            // The device is given this marker, so its reply can be recognised in the output.
            string marker = StringTable.Get(218838722);
            using (var device = HubDevice.Instrument(marker))
            {
                MainForm form = Ui.Open(device.PortName);
                AppState.PortName = null;
                try
                {
                    // The start-up probe opened the named port.
                    Assert.True(AppState.Device.IsOpen);
                    string output = null, recalled = null;
                    bool printed = false;
                    using (var answers = new Answers(f =>
                    {
                        var terminal = (TerminalForm)f;
                        var box = Ui.Field<RichTextBox>(terminal, "outputBox");
                        Type(terminal, "ABC1");
                        // The reply arrives asynchronously, so the test waits until the marker
                        // shows up in the output box.
                        Until(() => box.Text.Contains(marker));
                        output = box.Text;
                        Ui.Call(terminal, "InputKeyDown", null, new KeyEventArgs(Keys.Up));
                        recalled = Ui.Field<TextBox>(terminal, "inputBox").Text;
                        terminal.PrintOutput(null, EventArgs.Empty);
                        printed = true;
                        Ui.Click(terminal, "RemoveDisplay");
                        Assert.Equal(string.Empty, box.Text);
                        terminal.PrintOutput(null, EventArgs.Empty); // nothing to print: a notice
                        terminal.Close();
                    }, Answers.Press("OK"), Answers.Press("Yes")))
                    {
                        // The terminal opens during these key calls, and the whole callback runs
                        // before they return.
                        Ui.Call(form, "OnKeyDown", form, new KeyEventArgs(Keys.F4));
                        Ui.Call(form, "OnKeyUp", form, new KeyEventArgs(Keys.F4));
                        // Four dialogs, compared by type name in the order they opened: the
                        // terminal, then the ones opened while printing and clearing.
                        Assert.Equal(new[] { "TerminalForm", "DialogForm", "MessageBoxForm", "MessageBoxForm" }, answers.Seen.Select(s => s.Split(':')[0]).ToArray());
                    }
                    // The output holds the typed line, a separator from the string table, and the
                    // device's reply.
                    Assert.Equal("ABC1" + StringTable.Get(218833316) + marker, output);
                    Assert.Equal("ABC1", recalled);
                    Assert.True(printed);
                    // The device received a prefix from the string table followed by the typed
                    // text.
                    Assert.Equal(StringTable.Get(218834212) + "ABC1", device.Recorded);
                }
                finally
                {
                    // Runs even when an assertion fails, so the window and the port are always
                    // closed.
                    form.Close();
                    AppState.Device.Close();
                }
            }
        }
    }
}
