using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Tests.Part006
{
    // Test helper: runs stubs/instrument.py (006's instrument stand-in) on a free /dev/ttyUSB<n>
    // (n from 60), answering every command with reply and recording what the program sends.
    sealed class InstrumentDevice : IDisposable
    {
        readonly Process process;
        public string PortName { get; }
        public string RecordFile { get; } = Path.GetTempFileName();
        public string Recorded => File.ReadAllText(RecordFile);

        public InstrumentDevice(string reply)
        {
            for (int n = 60; n < 100 && process == null; n++)
            {
                string link = "/dev/ttyUSB" + n;
                if (Directory.GetFileSystemEntries("/dev", "ttyUSB" + n).Length > 0)
                    continue;
                var start = new ProcessStartInfo("python3", $"\"{Path.Combine(Repo.Stubs, "instrument.py")}\" {link} --reply \"{reply}\" --record \"{RecordFile}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                };
                start.EnvironmentVariables.Remove("LD_PRELOAD");
                var p = Process.Start(start);
                // Its first line says which link it made; another run may have taken the number meanwhile.
                var ready = p.StandardError.ReadLineAsync();
                if (ready.Wait(5000) && ready.Result != null && ready.Result.StartsWith("instrument.py: " + link + " "))
                {
                    process = p;
                    PortName = link;
                }
                else if (!p.HasExited)
                    p.Kill();
            }
            if (process == null)
                throw new InvalidOperationException("instrument.py did not start on any /dev/ttyUSB60..99");
        }

        public void Dispose()
        {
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
