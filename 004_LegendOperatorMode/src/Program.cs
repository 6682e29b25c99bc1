/*
 * Lets only one copy of the program run per session. It records whether the OS looks like Windows,
 * then tries to open a named mutex. If the mutex exists, another copy is running and a warning is
 * shown instead of the main form. Otherwise the mutex is created, owned, and frmMain runs until it
 * is closed.
 */
using System;
using System.Windows.Forms;

namespace Legend_Operator_Mode
{
    static class Program
    {
        // Held for the whole run: a local one may be collected and its mutex closed while the program still runs
        static System.Threading.Mutex mutex1;

        /// <summary>
        /// Punto de entrada principal para la aplicación.
        /// </summary>
        [STAThread]
        static void Main()
        {
            OperatingSystem os = System.Environment.OSVersion;
            if ((os.Platform.ToString().IndexOf("Win") != -1) || (os.VersionString.IndexOf("Microsoft") != -1) || (os.VersionString.IndexOf("Windows") != -1))
            {
                Global.isWindows = true;
            }
            else
            {
                Global.isWindows = false;
            }
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // puede haber más de una instancia
            try
            {
                // OpenExisting throws when no such mutex exists, so the catch, not the if, is the
                // path that starts the program.
                System.Threading.Mutex handle = System.Threading.Mutex.OpenExisting("AltelixLorleRix");
                if (handle != null)
                {
                    System.Windows.Forms.MessageBox.Show("The program is still running...", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    Application.Exit();
                    return;
                }
            }
            catch
            {
                // si no existe lo registramos
                mutex1 = new System.Threading.Mutex(true, "AltelixLorleRix");
            }
            Application.Run(new frmMain());
        }
    }
}
