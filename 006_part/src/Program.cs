using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

static class SingleInstanceLauncher
{
    /// <summary>
    /// Created already owned. If another process created it first, this thread does not own it
    /// until WaitOne succeeds. Holding it in a static field keeps it alive for the whole process.
    /// </summary>
    private static Mutex singleInstanceMutex = new Mutex(true, StringTable.ahu(218836115));

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args) {
        int i;

        // check the os version to set the runtime config path
        var os = Environment.OSVersion;
        // Must match the test in PackageInstaller so both pick the same folder layout.
        if ((os.Platform.ToString().Contains(StringTable.ahu(218837103))) ||
            (os.VersionString.Contains(StringTable.ahu(218837093))) ||
            (os.VersionString.Contains(StringTable.ahu(218837109)))) {
            AppState.IsNewOs = true;
        } else {
            AppState.IsNewOs = false;
        }

        // check the command line arguments
        if (args.Count() > 0) {
            for (i = 0; i < args.Count(); i++) {
                string param = args[i].ToLower();
                var val = string.Empty;
                if (i < (args.Count() - 1)) {
                    // The next argument is taken as a value only if it is not empty and does not start with '-'.
                    if (args[i + 1].Length > 0 && args[i + 1][0] != '-') {
                        val = args[i + 1];
                    }
                }
                if (param == StringTable.ahu(218836199)) {
                    if (val.Length > 0) {
                        AppState.PortName = val;
                        i++;
                    }
                } else if (param == StringTable.ahu(218836211)) {
                    AppState.ma = false;
                }
            }
        }

        // first check for a config file next to the executable. if it exists,
        // take the settings folder from it. if not, use a settings folder
        // that is created as needed.
        var installer = new PackageInstaller(null);
        // HasConfigFile uses the folder of the executable, not the executable itself.
        if (installer.HasConfigFile(System.Windows.Forms.Application.ExecutablePath, StringTable.ahu(218838144))) {
            installer.ReadManifest(System.Windows.Forms.Application.ExecutablePath, StringTable.ahu(218838144));
            // The settings path comes from the manifest's version key. If that key is absent,
            // GetVersionFolder returns null.
            AppState.SettingsFolder = installer.GetVersionFolder();
            AppState.HasConfigFile = true;
        } else {
            AppState.HasConfigFile = false;

            // get the path where the app can store runtime settings
            bool fallback = false;
            try {
                if (AppState.IsNewOs) {
                    // Shared, machine-wide data is tried first. Any failure while creating these
                    // folders falls through to the per-user folder below.
                    AppState.SettingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218837135))))) {
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218837135))));
                    }
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218837135), StringTable.ahu(218838144))))) {
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218837135), StringTable.ahu(218838144))));
                    }
                } else {
                    AppState.SettingsFolder = Path.Combine(StringTable.ahu(218837219), StringTable.ahu(218837155));
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218836187))))) {
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218836187))));
                    }
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218836187), StringTable.ahu(218838144).ToLower())))) {
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218836187), StringTable.ahu(218838144).ToLower())));
                    }
                }
            } catch {
                // The fallback uses the per-user ApplicationData folder with the same two-level
                // layout as the newer-OS branch.
                fallback = true;
                AppState.SettingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (!Directory.Exists(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218837135))))) {
                    Directory.CreateDirectory(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218837135))));
                }
                if (!Directory.Exists(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218837135), StringTable.ahu(218838144))))) {
                    Directory.CreateDirectory(Path.GetFullPath(Path.Combine(AppState.SettingsFolder, StringTable.ahu(218837135), StringTable.ahu(218838144))));
                }
            }

            // point the settings path at the settings folder, in the layout made above
            AppState.SettingsFolder = AppState.IsNewOs || fallback ? Path.Combine(AppState.SettingsFolder, StringTable.ahu(218837135), StringTable.ahu(218838144)) : Path.Combine(AppState.SettingsFolder, StringTable.ahu(218836187), StringTable.ahu(218838144).ToLower());
        }

        // Both calls must come before any window is created. SetCompatibleTextRenderingDefault
        // throws once a window exists.
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        // prevent more than one instance of this application running
        if (!singleInstanceMutex.WaitOne(TimeSpan.Zero, true)) {
            MessageBox.Show(StringTable.ahu(218836183) + Environment.NewLine + StringTable.ahu(218836237),
                StringTable.ahu(218836406), MessageBoxButtons.OK, MessageBoxIcon.Information);
            // No message loop is running yet, so returning from Main is what actually ends the
            // process.
            Application.Exit();
            return;
        }

        Application.Run(new MainForm());
    }
}
