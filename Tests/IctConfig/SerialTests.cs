/*
 * Runs two serial command layers through clsComm against a scripted device process, HubDevice,
 * which records every command it receives. Open refreshes the port list, takes the slot from the
 * port name and opens it, expecting the rate search to settle at 460800. MessageBoxes runs a test
 * body while a background thread closes and counts message boxes, so a test can assert how many
 * error boxes the code raised. Each device test checks return values and the static state in
 * Global or AppState, then the command sequence the device recorded. A third test checks the
 * hardware and version classifiers without a device.
 */
extern alias ict;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ict::ICT_Config;
using Xunit;
using BoardCommands = ict::BoardCommands;

namespace Tests.IctConfig
{
    // LACommands (hub) and BoardCommands (board), both through clsComm, against stubs/hub.py.
    public class SerialTests
    {
        /// <summary>
        /// The slot number comes from ParseNumeric over the port name, and baud goes in as 0 and
        /// comes back as the rate that opened.
        /// </summary>
        static int Open(clsComm comm, HubDevice device)
        {
            comm.UpdatePortsList();
            int slot = int.Parse(comm.ParseNumeric(device.PortName)), baud = 0;
            Assert.True(comm.OpenPort(slot, ref baud));
            Assert.Equal(460800, baud);
            return slot;
        }

        // Runs act while closing every message box it shows; returns how many it showed.
        static int MessageBoxes(Action act)
        {
            // The set ensures each box is closed once, because a box can still be listed on the
            // next poll while its queued Close is pending.
            var seen = new HashSet<Form>();
            bool done = false;
            var closer = new Thread(() =>
            {
                // A volatile read lets the loop see the test thread's write to done.
                while (!Volatile.Read(ref done))
                {
                    // ToArray takes a snapshot because OpenForms changes as boxes close, and a
                    // handle must exist before BeginInvoke can send Close to the box's UI thread.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                        if (f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated && seen.Add(f))
                            f.BeginInvoke(new Action(f.Close));
                    Thread.Sleep(50);
                }
            });
            closer.Start();
            // The finally block stops and joins the closer even when an assertion throws, so the
            // thread never outlives the test.
            try { act(); }
            finally { Volatile.Write(ref done, true); closer.Join(); }
            return seen.Count;
        }

        [Fact]
        public void LACommandsAgainstTheHub()
        {
            // Each satellite spec is port:fibres:serial, and the entries with a leading space, an
            // x or empty fibres test what enumeration rejects.
            using (var hub = new HubDevice("--version", "2.7", "--serial", "HUB0360", "--ports", "8",
                "--sat", "1:12:S1", "--sat", "3:0:S3", "--sat", "4:8:S4", "--sat", " 5:6:S5", "--sat", "6:x:S6", "--sat", "7::S7",
                "--error", "GETSERIAL"))
            {
                var la = new LACommands();
                int slot = 0;
                string serial = null;
                // Only the refused GETSERIAL shows a message box; any other would fail the test, not stop it.
                Assert.Equal(1, MessageBoxes(() =>
                {
                    slot = Open(Global.comm, hub);
                    Global.comm.UpdatePortsList();                   // a refresh keeps the open port's slot open
                    int baud = 0;
                    Assert.True(Global.comm.PortsAvailable[slot].Opened);
                    // Opening a slot that is already open fails.
                    Assert.False(Global.comm.OpenPort(slot, ref baud));
                    Assert.Equal("2.7", la.GetFirmwareVersion());
                    Assert.True(la.Satellites_Detect());
                    Assert.True(la.Satellites_SetPort(0));
                    Assert.False(la.Satellites_SetPort(9));            // ERROR: BAD PORT 9

                    // Reset first so the count reflects only what enumeration found.
                    Global.Satellites_Count = 0;
                    Assert.True(la.Satellites_Enumrate());
                    Assert.Equal(3, Global.Satellites_Count);        // port 3 has no fibres; "6 x" and "7 " are no satellites
                    // Only the first three satellites are checked, each flattened to port then
                    // fibre count.
                    Assert.Equal(new[] { 1, 12, 4, 8, 5, 6 }, Global.Satellites.Take(3).SelectMany(s => new[] { s.port, s.nFibers }));

                    Global.comm.SendCommand("GETHW");
                    string hw = Global.comm.ReceiveData(300, 0, Global.LAResponseFormat, true).Response;
                    // 5 is the same code the classifier test expects for every accepted hardware
                    // name.
                    Assert.Equal(5, la.GetLAtype(hw));

                    serial = la.GetSerialNumber();
                }));
                // The refused GETSERIAL returns an empty serial and accounts for the one message
                // box.
                Assert.Equal("", serial);
                // Contains requires these commands to arrive contiguously and in this order, while
                // ignoring anything sent before them.
                Assert.Contains("GETVERSION\r\nDETECT\r\nSETPORT0\r\nSETPORT9\r\nPORTINFO\r\nGETHW\r\nGETSERIAL\r\n", hub.Recorded);
                Global.comm.ClosePort(slot);
            }
        }

        [Fact]
        public void BoardCommandsAgainstTheBoard()
        {
            // The --silent entry makes the board ignore that one command, which produces the
            // timeout below.
            using (var board = new HubDevice("--mode", "board", "--board-version", "VERSION 2.0", "--dut-serial", "DUT0360",
                "--entry", "7:2", "--entry", "8:0", "--entry", "9:5", "--silent", "D7,500"))
            {
                var commands = new BoardCommands();
                int slot = 0;
                Assert.Equal(0, MessageBoxes(() =>
                {
                    // The board layer has its own connection in AppState.Comm, separate from
                    // Global.comm.
                    slot = Open(ict::AppState.Comm, board);
                    // The read keeps the board's terminator (AppState.ReplyTerminator) after the text.
                    Assert.Equal("VERSION 2.0" + ict::AppState.ReplyTerminator, commands.GetBoardVersion());
                    Assert.Equal("DUT0360" + ict::AppState.ReplyTerminator, commands.GetDutSerialNumber());
                    Assert.True(commands.ReadDeviceInformation());
                    Assert.True(commands.SendDCommand(3));
                    Assert.False(commands.SendDCommand(7));    // no reply within 500 ms

                    // Reset so the count below holds only the entries just read.
                    ict::AppState.EntryCount = 0;
                    Assert.True(commands.ReadDutSupportedList());
                    Assert.Equal(2, ict::AppState.EntryCount);            // 8 has quantity 0, "OK" is no entry
                    Assert.Equal(new[] { 7, 2, 9, 5 }, ict::AppState.Entries.Take(2).SelectMany(e => new[] { e.Number, e.Quantity }));
                }));
                // The board must have received this exact run of commands, in call order.
                Assert.Contains("L,0,4\r\nL,0,0\r\nI\r\nD3,500\r\nD7,500\r\nY\r\n", board.Recorded);
                ict::AppState.Comm.ClosePort(slot);
            }
        }

        // Both classifiers, with the accepted texts read from the code (LACommands' hardware names, BoardCommands' versions).
        [Fact]
        public void HardwareAndVersionTextsAreClassified()
        {
            // The test reads LACommands' own source for the names it compares against, so it
            // follows those names if they change.
            string code = File.ReadAllText(Path.Combine(Repo.Root, "003_ICTConfig", "src", "ICT_Config", "LACommands.cs"));
            string[] names = Regex.Matches(code, @"hwdesc == ""([^""]+)""").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            var la = new LACommands();
            // The source is expected to hold exactly four such comparisons.
            Assert.Equal(4, names.Length);
            Assert.All(names, n => Assert.Equal(5, la.GetLAtype(n)));
            // A suffix makes a name unrecognised, so a name must match exactly.
            Assert.Equal(-1, la.GetLAtype(names[0] + "-4"));
            Assert.Equal(-1, la.GetLAtype(""));

            var commands = new BoardCommands();
            // Accepted version texts each give 5.
            foreach (string v in new[] { "VERSION 2.5.4", "VERSION 1.4", "VERSION 2.0", "NVRAM_V1.3", "NVRAM_V1.2", "NVRAMxV1" })
                Assert.Equal(5, commands.GetBoardType(v));
            // The rest, including the empty string, give -1.
            foreach (string v in new[] { "VERSION 2.5", "NVRAM_V2.0", "NVRAM", "2.5.4", "" })
                Assert.Equal(-1, commands.GetBoardType(v));
        }
    }
}
