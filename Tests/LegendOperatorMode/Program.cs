using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Legend_Operator_Mode;

namespace Tests.LegendOperatorMode
{
    // The program's data folder off Windows (frmMain_Load), filled for a test and put back as it was afterwards.
    sealed class DataFolder : IDisposable
    {
        // Its two names, read from the line of frmMain_Load that combines them off Windows.
        public static readonly string[] Names = System.Text.RegularExpressions.Regex.Match(
            File.ReadAllText(Path.Combine(Repo.Root, "004_LegendOperatorMode", "src", "frmMain.cs")),
            @"Path\.Combine\(Global\.AppData, ""(\w+)"", ""(\w+)""\.ToLower\(\)\);").Groups.Cast<System.Text.RegularExpressions.Group>()
            .Skip(1).Select(g => g.Value.ToLower()).ToArray();
        public static readonly string Company = Path.Combine("/etc", Names[0]);
        public static readonly string Folder = Path.Combine(Company, Names[1]);
        const string Lock = "/tmp/lorlerix-tests.lock";   // one test at a time on this machine uses the folder
        readonly bool taken = Take();
        readonly bool existed = Directory.Exists(Company);
        readonly Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();

        static bool Take()
        {
            for (int i = 0; i < 3000; i++)
                try
                {
                    using (var f = new StreamWriter(new FileStream(Lock, FileMode.CreateNew)))
                        f.Write(System.Diagnostics.Process.GetCurrentProcess().Id);
                    return true;
                }
                catch (IOException)
                {
                    string holder = File.Exists(Lock) ? File.ReadAllText(Lock) : "";
                    if (holder != "" && !Directory.Exists("/proc/" + holder))
                        File.Delete(Lock);   // left by a run that was killed
                    System.Threading.Thread.Sleep(100);
                }
            return false;
        }

        public DataFolder(string setup = null, string project = null)
        {
            foreach (string name in new[] { "setup.ini", "project.dat" })
            {
                string file = Path.Combine(Folder, name);
                saved[file] = File.Exists(file) ? File.ReadAllBytes(file) : null;
                if (File.Exists(file))
                    File.Delete(file);
            }
            if (setup != null || project != null)
                Directory.CreateDirectory(Folder);
            if (setup != null)
                File.WriteAllText(Path.Combine(Folder, "setup.ini"), setup);
            if (project != null)
                File.WriteAllText(Path.Combine(Folder, "project.dat"), project);
        }

        public string Read(string name) => File.ReadAllText(Path.Combine(Folder, name));

        public void Dispose()
        {
            if (!existed && Directory.Exists(Company))
                Directory.Delete(Company, true);
            else
                foreach (var kv in saved)
                    if (kv.Value != null)
                        File.WriteAllBytes(kv.Key, kv.Value);
                    else if (File.Exists(kv.Key))
                        File.Delete(kv.Key);
            if (taken)
                File.Delete(Lock);
        }
    }

    // Starts the program's main window as Program.Main does, without its message loop.
    static class Program
    {
        // A project.dat of one hub on the given port with two satellites (3 + 5 fibres).
        public static string Project(string port, string hub = "HUB100") =>
            $"[SATELLITE]\nhub={hub}\nhubport={port}\nport=1\nnumfibers=3\nsn=SAT1\n[END]\n" +
            $"[SATELLITE]\nhub={hub}\nhubport={port}\nport=2\nnumfibers=5\nsn=SAT2\n[END]\n\n";

        public static string Setup(params string[] lines) => string.Join("\n", lines) + "\n";

        public static string Password(string plain) => Global.StrCrypt(plain, 10031980, true);

        public static frmMain Start()
        {
            Global.isWindows = false;
            Global.Hubs.Clear();
            var form = new frmMain();
            form.Show();
            Ui.Pump(50);
            return form;
        }

        // Closes the window without the exit question.
        public static void Stop(Form form)
        {
            if (form is frmMain)
                typeof(frmMain).GetField("fExit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(form, true);
            form.Dispose();
            Global.Hubs.Clear();
        }
    }
}
