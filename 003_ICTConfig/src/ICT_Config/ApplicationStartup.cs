/*
 * Starts the tool: records in AppState.IsWindows whether the platform looks like Windows, enables
 * visual styles, then runs MainForm only when this process holds the named mutex, and otherwise
 * shows a notice and ends.
 */
using System;
using System.Windows.Forms;

internal static class ApplicationStartup
{
private static System.Threading.Mutex instanceMutex = new System.Threading.Mutex(true, "ICT_Config_Unique_Mutex_Id"); // unique mutex name

[STAThreadAttribute()]
private static void Main()
{


System.OperatingSystem osInfo = System.Environment.OSVersion; // Grab System Info

if (osInfo.Platform.ToString().IndexOf("Win32") != -1 || osInfo.VersionString.IndexOf("Microsoft ") != -1 || osInfo.VersionString.IndexOf("Macintosh") != -1)
{
AppState.IsWindows = true;

}
else
{
AppState.IsWindows = false;
}

Application.EnableVisualStyles();
Application.SetCompatibleTextRenderingDefault(false);
// With a zero timeout, WaitOne returns at once; a second process finds the mutex held and never
// opens a form.
if (instanceMutex.WaitOne(TimeSpan.Zero, true)) // try aquire mutex lock immediately, return false (not aquired) if not available
{
Application.Run(new MainForm());
}
else
{
MessageBox.Show("Only one instance is allowed." + Environment.NewLine + "_Verifying previous instance of the application", "_ICT Configuration Tool ", MessageBoxButtons.OK, MessageBoxIcon.Information);
Application.Exit();
}
}
}
