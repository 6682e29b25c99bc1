using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Tests
{
    // Test helper: runs the serial device stand-in stubs/hub.py on a free /dev/ttyUSB<n> (n from 60)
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

        public HubDevice(params string[] args)
        {
            for (int n = 60; n < 100 && process == null; n++)
            {
                string link = "/dev/ttyUSB" + n;
                if (Directory.GetFileSystemEntries("/dev", "ttyUSB" + n).Length > 0)
                    continue;
                var start = new ProcessStartInfo("python3", string.Join(" ",
                    new[] { Path.Combine(Repo.Stubs, "hub.py"), link, "--record", RecordFile }.Concat(args).Select(Quote)))
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                };
                start.EnvironmentVariables.Remove("LD_PRELOAD");
                var p = Process.Start(start);
                for (int wait = 0; wait < 100 && !p.HasExited && !File.Exists(link); wait++)
                    Thread.Sleep(50);
                if (File.Exists(link) && !p.HasExited)
                {
                    process = p;
                    PortName = link;
                }
            }
            if (process == null)
                throw new InvalidOperationException("hub.py did not start on any /dev/ttyUSB60..99");
        }

        static string Quote(string arg) => "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        public void Dispose()
        {
            // SIGTERM lets hub.py remove its link; a kill is the fallback.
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
