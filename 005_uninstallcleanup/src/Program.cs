/*
 * Removes an install directory after uninstall: it deletes the directory's top-level files except
 * this executable, ignoring failures. It then starts a hidden cmd that waits, deletes this
 * executable and removes the whole tree once this process has exited.
 */
using System;
using System.IO;
using System.Linq;

namespace uninstall_cleanup
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            String dir = args[0].Trim();

            if (dir.Length == 0)
            {
                return;
            }

            // Any argument without "Altelix" in it makes the program exit without deleting
            // anything.
            if (!dir.Contains("Altelix"))
            {
                return;
            }

            // The argument is a file path, so for C:\Altelix\app\a.exe the install directory is
            // C:\Altelix\app and its parent is C:\Altelix.
            string installDirectory = Path.GetDirectoryName(dir);
            string parentDirectory = Directory.GetParent(installDirectory).FullName;

            System.Threading.Thread.Sleep(2000);

            DirectoryInfo directory = new DirectoryInfo(installDirectory);
            foreach (FileInfo file in directory.GetFiles())
            {
                // The running executable is locked, so it is left for cmd to delete.
                if (!file.FullName.Contains("uninstall_cleanup.exe"))
                {
                    try
                    {
                        file.Delete();
                    }
                    catch { };
                }
            }

            // cmd would expand % sequences in these paths, so deletion stops here.
            if (installDirectory.Contains("%") || parentDirectory.Contains("%"))
            {
                return;
            }

            {
                System.Diagnostics.ProcessStartInfo Info = new System.Diagnostics.ProcessStartInfo();
                // choice with /T 1 /D Y waits one second, which lets this process exit so its
                // executable is no longer locked.
                Info.Arguments = "/C choice /C Y /N /D Y /T 1 & cd \"" + parentDirectory + "\" & Del \"" + Path.Combine(installDirectory, "uninstall_cleanup.exe") + "\" /q /f & rmdir \"" + installDirectory + "\" /s /q";
                Info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                Info.CreateNoWindow = true;
                Info.FileName = "cmd.exe";
                System.Diagnostics.Process.Start(Info);
            }
        }
    }
}
