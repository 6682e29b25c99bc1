/*
 * Runs tests through START, F5 and Enter in the serial-number box against devices that answer as
 * hubs or as a serial printer. It checks the result label, the pass and fail counters, the
 * commands each device recorded, the log box, the log file and the printed output. WithHubs sets
 * up the devices, a data folder whose setup may name a device's port, and a project that puts the
 * first device as HUB0001. It then starts the program, always stops it, and deletes the shared log
 * file. Printed returns the text of what was sent to a named printer.
 */
extern alias legend;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using legend::Legend_Operator_Mode;
using Xunit;

namespace Tests.LegendOperatorMode
{
    // Run a test (START / F5 / Enter in the SN box) against hub stand-ins: results, yield counters,
    // logging and printing.
    public class TestRunTests
    {
        /// <summary>
        /// One path serves every test in this class. WithHubs deletes it after each test, and
        /// File.Delete does nothing if no log was written.
        /// </summary>
        static readonly string Log = Path.Combine(Path.GetTempPath(), "lom-test-" + Guid.NewGuid().ToString("N") + ".log");

        static void WithHub(string[] hub, string setup, Action<Ui, frmMain, Devices> body) =>
            WithHubs(new[] { hub }, d => setup, body);

        // Starts the program on a project of the first device (HUB0001), runs body, cleans up.
        static void WithHubs(string[][] hubs, Func<Devices, string> setup, Action<Ui, frmMain, Devices> body)
        {
            // setup receives the devices, so a setting can name one of their ports, as the serial
            // printer test does.
            using (var devices = new Devices(hubs))
            using (new DataFolder(setup(devices), Program.Project(devices[0].PortName, "HUB0001")))
                try
                {
                    Ui.Run(ui =>
                    {
                        var form = Program.Start();
                        // Stop runs even when an assertion fails, so the form is closed before the
                        // devices and the folder are disposed.
                        try { body(ui, form, devices); }
                        finally { Program.Stop(form); }
                    });
                }
                finally { File.Delete(Log); }
        }

        [Fact]
        public void TestPassesAndCountsIt()
        {
            WithHub(Devices.Hub(), "", (ui, form, devices) =>
            {
                Ui.Key(form, System.Windows.Forms.Keys.F5, "frmMain_KeyUp");
                Assert.Equal("PASS", form.txtResult().Text);
                Assert.Equal(new[] { "1", "0" }, new[] { form.lblPassCount.Text, form.lblFailCount.Text });
                Assert.Empty(ui.Messages);
                // The $ anchors the two commands as the last ones the device received.
                Assert.Matches("SETPORT0\r\nCAPTURETEST\r\n$", devices[0].Recorded);
                Assert.Contains("PORT 2 SN SAT0002 FIBERS 24: PASS", form.txtLog().Text);
            });
        }

        [Fact]
        public void TestFailsAndCountsIt()
        {
            WithHub(Devices.Hub("--capture", "fail"), "", (ui, form, devices) =>
            {
                // Two failing runs, so the fail counter must reach 2.
                form.cmdTest1_Click(form, EventArgs.Empty);
                form.cmdTest1_Click(form, EventArgs.Empty);
                Assert.Equal("FAIL", form.txtResult().Text);
                Assert.Equal(new[] { "0", "2" }, new[] { form.lblPassCount.Text, form.lblFailCount.Text });
                Assert.StartsWith("--------------- HUB HUB0001 ---------------", form.txtLog().Text);
                Assert.Empty(ui.Messages);
            });
        }

        [Fact]
        public void OneFailingHubFailsTheRun()
        {
            using (var devices = new Devices(Devices.Hub(), Devices.Hub("--serial", "HUB0002", "--capture", "fail")))
            using (new DataFolder("", Program.Project(devices[0].PortName, "HUB0001") + Program.Project(devices[1].PortName, "HUB0002")))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    form.cmdTest1_Click(form, EventArgs.Empty);
                    Assert.Equal("FAIL", form.txtResult().Text);
                    // Exactly one hub header appears, and it is HUB0002's, so only the failing
                    // hub's section reaches the log.
                    Assert.Equal(1, System.Text.RegularExpressions.Regex.Matches(form.txtLog().Text, "-- HUB ").Count);
                    Assert.Contains("--------------- HUB HUB0002 ---------------", form.txtLog().Text);
                    // The passing hub was still captured.
                    Assert.EndsWith("CAPTURETEST\r\n", devices[0].Recorded);
                    Program.Stop(form);
                });
        }

        // Slip mended: start-up checked the stored hubs before it had loaded them, so a hub on another port kept the old one.
        [Fact]
        public void StartUpFindsStoredHubsAgainBySerialNumber()
        {
            using (var devices = new Devices(Devices.Hub(), Devices.Hub("--serial", "HUB0002", "--capture", "fail")))
            using (new DataFolder("", Program.Project(devices[1].PortName, "HUB0001") + Program.Project(devices[0].PortName, "HUB0002")))
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    Assert.Equal(new[] { devices[0].PortName, devices[1].PortName }, Global.Hubs.Select(h => h.port).ToArray());
                    form.cmdTest1_Click(form, EventArgs.Empty);
                    // The failing hub's section shows that the run reached HUB0002 on its
                    // corrected port.
                    Assert.Matches("-- HUB HUB0002 -+\\s+PORT 1 SN SAT0001 FIBERS 12: FAIL", form.txtLog().Text);
                    Assert.Empty(ui.Messages);
                    Program.Stop(form);
                });
        }

        [Fact]
        public void CaptureErrorIsReportedAndNotCounted()
        {
            WithHub(Devices.Hub("--capture", "error"), "", (ui, form, devices) =>
            {
                form.cmdTest1_Click(form, EventArgs.Empty);
                // A capture error shows one message and counts neither a pass nor a fail.
                Assert.StartsWith("Error detected while trying to capture from the Legend:\r\nERROR: CAPTURE", Assert.Single(ui.Messages));
                Assert.Equal(new[] { "0", "0" }, new[] { form.lblPassCount.Text, form.lblFailCount.Text });
                Assert.True(form.cmdTest1.Enabled);
            });
        }

        [Fact]
        public void DetectNotDoneDetectsAndCapturesAgain()
        {
            WithHub(Devices.Hub("--detect-first"), "", (ui, form, devices) =>
            {
                form.cmdTest1_Click(form, EventArgs.Empty);
                Assert.Equal("PASS", form.txtResult().Text);
                // The device answers the first capture so that the program sends DETECT and
                // captures again, all within one run.
                Assert.Matches("SETPORT0\r\nCAPTURETEST\r\nDETECT\r\nCAPTURETEST\r\n$", devices[0].Recorded);
                Assert.Contains("FIBERS 12: PASS\r\nPORT 2 SN SAT0002", form.txtLog().Text);   // the repeated capture keeps its lines apart
            });
        }

        [Fact]
        public void ResultsAreLoggedToTheChosenFile()
        {
            WithHub(Devices.Hub("--capture", "fail"), Program.Setup("AutoLogging=1", "LoggingFile=" + Log, "Serialize=1"), (ui, form, devices) =>
            {
                foreach (string sn in new[] { "SN42", "SN43" })
                {
                    form.txtSN.Text = sn;   // Enter in the SN box starts the test
                    // '\r' is the character that Enter produces in a KeyPress event.
                    Ui.Call(form, "txtSN_KeyPress", form.txtSN, new System.Windows.Forms.KeyPressEventArgs('\r'));
                }
                string log = File.ReadAllText(Log);
                // Each run appends a line that starts with its serial number and result, and the
                // second run's line is followed by its port detail line.
                Assert.Contains("SN42;FAIL;", log);
                Assert.Matches("SN43;FAIL;.*\r?\n.*PORT 1 SN SAT0001 FIBERS 12: FAIL", log);
            });
        }

        // The named printer is the CUPS PDF queue "PDF" that .ci/run and the README set up; cups-pdf
        // writes each job to PDF/ in the home folder (as /etc/passwd has it) of the user who prints.
        static string Printed(Action print)
        {
            // The home folder is the sixth colon-separated field of the user's line in
            // /etc/passwd.
            string home = File.ReadLines("/etc/passwd").Select(l => l.Split(':')).First(f => f[0] == Environment.UserName)[5];
            string pdfs = Path.Combine(home, "PDF");
            string[] Files() => Directory.Exists(pdfs) ? Directory.GetFiles(pdfs, "*.pdf") : new string[0];
            var before = Files();
            print();
            // Waits up to 300 × 100 ms, that is 30 seconds, for a new PDF to appear.
            for (int i = 0; i < 300 && Files().Length == before.Length; i++)
                Thread.Sleep(100);
            // Exactly one new file must have appeared during the print.
            string pdf = Assert.Single(Files().Except(before));
            Thread.Sleep(500);   // written in full
            // With "-" as its output, pdftotext writes the text to standard output. The output is
            // read in full before waiting for exit, so a full pipe cannot block the process.
            var text = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", pdf + " -")
            { UseShellExecute = false, RedirectStandardOutput = true });
            string result = text.StandardOutput.ReadToEnd();
            text.WaitForExit();
            // The PDF is removed so that later calls start from the same file count.
            File.Delete(pdf);
            return result;
        }

        [Fact]
        public void PassAndFailArePrintedToTheNamedPrinter()
        {
            // PASS printing is enabled for the passing run, and FAIL printing for the failing one.
            WithHub(Devices.Hub(), Program.Setup("Global.AutoPrinting=1", "DefaultPrinter=PDF", "Global.AutoPrinting_PASS=1"), (ui, form, devices) =>
                Assert.Matches("Date/Time: .*PASS", Printed(() => form.cmdTest1_Click(form, EventArgs.Empty))));
            WithHub(Devices.Hub("--capture", "fail"), Program.Setup("Global.AutoPrinting=1", "DefaultPrinter=PDF", "Global.AutoPrinting_FAIL=1"), (ui, form, devices) =>
            {
                Assert.Contains("PORT 1 SN SAT0001 FIBERS 12: FAIL", Printed(() => form.cmdTest1_Click(form, EventArgs.Empty)));
                Assert.Empty(ui.Messages);
            });
        }

        // Slip mended: the port is stored as a name and was read as a number.
        [Fact]
        public void PassAndFailArePrintedToTheSerialPrinter()
        {
            // The stand-in records what reaches it a moment after the program has written it.
            string Received(HubDevice printer, string end)
            {
                // Polls up to 50 × 100 ms, that is 5 seconds, for the expected ending.
                for (int i = 0; i < 50 && !printer.Recorded.Contains(end); i++) Thread.Sleep(100);
                return printer.Recorded;
            }
            // The second device's port is the printer port. PASS and FAIL printing are both on,
            // and the baud rate is given as a number.
            string Setup(Devices d) => Program.Setup("Global.AutoPrinting=1", "SerialPrinter=1", "SerialPrinter_Port=" + d[1].PortName,
                "SerialPrinter_Baudrate=9600", "Global.AutoPrinting_PASS=1", "Global.AutoPrinting_FAIL=1");
            WithHubs(new[] { Devices.Hub("--capture", "fail"), Devices.Hub("--hw", "PRINTER") }, Setup, (ui, form, devices) =>
            {
                form.cmdTest1_Click(form, EventArgs.Empty);
                Assert.Empty(ui.Messages);
                // A failure printout has the Date/Time line, then one or more line breaks, then
                // the failing port's line.
                Assert.Matches("Date/Time: [^\r]+(\r\n)+PORT 1 SN SAT0001 FIBERS 12: FAIL\r\n", Received(devices[1], "FAIL\r\n"));
            });
            WithHubs(new[] { Devices.Hub(), Devices.Hub("--hw", "PRINTER") }, Setup, (ui, form, devices) =>
            {
                form.cmdTest1_Click(form, EventArgs.Empty);
                Assert.Empty(ui.Messages);
                // A pass prints PASS on the same line as Date/Time.
                Assert.Matches("Date/Time: [^\r]+PASS\r\n", Received(devices[1], "PASS\r\n"));
            });
        }
    }

    /// <summary>
    /// Fetches frmMain's result label and log box by control name through Ui.Control.
    /// </summary>
    static class FormParts
    {
        public static System.Windows.Forms.Label txtResult(this frmMain f) => Ui.Control<System.Windows.Forms.Label>(f, "txtResult");
        public static System.Windows.Forms.TextBox txtLog(this frmMain f) => Ui.Control<System.Windows.Forms.TextBox>(f, "txtLog");
    }
}
