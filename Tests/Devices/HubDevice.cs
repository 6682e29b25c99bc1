using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Tests
{
    // Test helper: runs the serial device stand-in stubs/hub.py (or instrument.py) on a free /dev/ttyUSB<n> (n from 60)
    // with the given hub.py options, recording every byte the program sends. The test runner must
    // have stubs/ptyshim.so in LD_PRELOAD (Tests/run.sh sets it) for SerialPort to open the port.
    sealed class HubDevice : IDisposable
    {
        readonly Process process;

        // The link the program opens, e.g. "/dev/ttyUSB60".
        public string PortName { get; }

        // The file that collects every byte the program wrote to the port.
        public string RecordFile { get; } = Path.GetTempFileName();

        // What the program has written to the port so far.
        public string Recorded => File.ReadAllText(RecordFile);

        public HubDevice(params string[] args) : this("hub.py", args) { }

        // 006's instrument stand-in, stubs/instrument.py, answering every command with reply.
        public static HubDevice Instrument(string reply) => new HubDevice("instrument.py", new[] { "--reply", reply });

        HubDevice(string script, string[] args)
        {
            for (int n = 60; n < 100 && process == null; n++)
            {
                string link = "/dev/ttyUSB" + n;
                if (Directory.GetFileSystemEntries("/dev", "ttyUSB" + n).Length > 0)
                    continue;
                var start = new ProcessStartInfo("python3", string.Join(" ",
                    new[] { Path.Combine(Repo.Stubs, script), link, "--record", RecordFile }.Concat(args).Select(Quote)))
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                };
                start.EnvironmentVariables.Remove("LD_PRELOAD");
                var p = Process.Start(start);
                // The stand-in names its link once it has made it; another run's link on the same n makes it fail.
                string made = p.StandardError.ReadLine();
                if (made != null && made.StartsWith(script + ": " + link + " -> ") && !p.HasExited)
                {
                    process = p;
                    PortName = link;
                }
            }
            if (process == null)
                throw new InvalidOperationException(script + " did not start on any /dev/ttyUSB60..99");
        }

        static string Quote(string arg) => "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        public void Dispose()
        {
            // SIGTERM lets the stand-in remove its link; a kill is the fallback.
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            if (!process.WaitForExit(3000))
            {
                process.Kill();
                File.Delete(PortName);
            }
            File.Delete(RecordFile);
        }
    }
}
