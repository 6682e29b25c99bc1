/*
 * Starts the program: records whether it runs on Windows in Global.isWindows and sets up WinForms
 * rendering. It then allows only one running copy, through a named system mutex, before showing
 * frmMain.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace ICT_Config
{
    static class Program
    {
        /// <summary>
        /// Created with initial ownership under a fixed name. If another process already holds it,
        /// this process does not gain ownership, and the WaitOne check in Main fails.
        /// </summary>
        static Mutex singleton = new Mutex(true, "Altelix ICT Config");

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]    
        static void Main(){
            OperatingSystem CurrentOS=Environment.OSVersion;
            // A platform name containing "Win" (such as Win32NT), or a version string containing
            // "Microsoft" or "Windows", counts as Windows.
            if (CurrentOS.Platform.ToString().IndexOf("Win") != -1 ||
                CurrentOS.VersionString.IndexOf("Microsoft") != -1 ||
                CurrentOS.VersionString.IndexOf("Windows") != -1)
            {
                Global.isWindows = true;
            }
            else
            {
                Global.isWindows = false;
            }

            
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            

            // Check if the mutex had owner
            if (!singleton.WaitOne(TimeSpan.Zero, true))
            {
                // Reached when the mutex is held elsewhere, meaning another copy is running.
                MessageBox.Show("The application is already running." + Environment.NewLine + "If the program is not located in the Taskbar or is locked, please, open the Windows Task Manager and close it manually", "Program already running", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Application.Exit();
                return;
            }

            Application.Run(new frmMain());
            
        }
    }
}
