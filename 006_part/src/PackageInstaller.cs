using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Helper methods for installing a packaged file into its target folders
/// </summary>
internal sealed class PackageInstaller
{
    /// <summary>
    /// The product name
    /// </summary>
    private string productName;

    /// <summary>
    /// The branch name
    /// </summary>
    private string branchName;

    /// <summary>
    /// The base path given when the paths were initialized
    /// </summary>
    private string basePath;

    /// <summary>
    /// The root folder all other folders are placed under
    /// </summary>
    private string rootFolder;

    /// <summary>
    /// The folder the installed file is copied to
    /// </summary>
    private string targetFolder;

    /// <summary>
    /// The version folder
    /// </summary>
    private string versionFolder;

    /// <summary>
    /// The file version of the installed file
    /// </summary>
    private string fileVersion;

    /// <summary>
    /// The installed file name without the path
    /// </summary>
    private string installedFileName;

    /// <summary>
    /// The data folder path
    /// </summary>
    private string dataFolder;

    /// <summary>
    /// The cache folder path
    /// </summary>
    private string cacheFolder;

    /// <summary>
    /// A reference to the owning control or form that will 
    /// own any dialogs shown
    /// </summary>
    private IWin32Window ownerWindow;

    /// <summary>
    /// flag indicating if the operating system matched one of the newer versions
    /// </summary>
    private bool isNewOs;

    /// <summary>
    /// Constructor for the package installer class
    /// </summary>
    /// <param name="owner">a reference to the owning control or form</param>
    public PackageInstaller(IWin32Window owner) {
        // The OS test below must stay identical to the one in Main, because both choose between
        // the same two folder layouts and must agree.
        ownerWindow = owner;

        var os = Environment.OSVersion;
        // isNewOs is fixed once per instance, and every path built by this class branches on it.
        if ((os.Platform.ToString().Contains(StringTable.ahu(218837103))) ||
            (os.VersionString.Contains(StringTable.ahu(218837093))) ||
            (os.VersionString.Contains(StringTable.ahu(218837109)))) {
            isNewOs = true;
        } else {
            isNewOs = false;
        }
    }

    /// <summary>
    /// Returns true if a config file exists for the given file path
    /// </summary>
    /// <param name="fileName">the full name and path of the file being checked</param>
    /// <param name="product">the name of the product folder</param>
    /// <returns>true if a config file was found false otherwise</returns>
    public bool HasConfigFile(string fileName, string product) {
        // On the newer layout the config file sits beside the given file. On the older one it sits
        // in a subfolder named after the lower-cased product, so product must not be null there.
        if (isNewOs) {
            return File.Exists(Path.Combine(Path.GetFullPath(Path.GetDirectoryName(fileName)), StringTable.ahu(218837063)));
        }
        else {
            return File.Exists(Path.Combine(Path.GetFullPath(Path.Combine(
                Path.GetFullPath(Path.GetDirectoryName(fileName)), StringTable.ahu(218837162), StringTable.ahu(218837155), product.ToLower(
                ))), StringTable.ahu(218837063)));
        }
    }

    /// <summary>
    /// Initializes variables under provided paths
    /// </summary>
    /// <param name="path">the base path</param>
    /// <param name="product">the product name</param>
    /// <param name="branch">the branch name</param>
    public void InitializePaths(string path, string product, string branch) {
        // The older layout always uses lower-cased names. The newer layout keeps the casing it is
        // given.
        productName = isNewOs ? product : product.ToLower();
        branchName = isNewOs ? branch : branch.ToLower();
        basePath = path;
        // This must run before CreateDirectories, InstallFile or WriteInfoFile. Until then the
        // folder fields are null and Path.Combine throws.
        rootFolder = isNewOs ? Path.Combine(basePath, StringTable.ahu(218837135)) : Path.Combine(basePath, StringTable.ahu(218837177));
        targetFolder = Path.GetFullPath(Path.Combine(rootFolder, isNewOs ? productName : StringTable.ahu(218837147)));
        versionFolder = Path.Combine(rootFolder, isNewOs ? StringTable.ahu(218837137) : StringTable.ahu(218837155), branchName);
    }

    /// <summary>
    /// Creates any missing directories along the provided path
    /// </summary>
    /// <param name="sourcePath">the path that must exist</param>
    private void EnsureDirectory(string sourcePath) {
        // Builds the path one level at a time. Only Path.DirectorySeparatorChar splits it, so a
        // part holding '/' is created as one step. An empty part from a trailing separator leaves
        // currentPath unchanged.
        string[] pathParts = sourcePath.Split(Path.DirectorySeparatorChar);
        // On the older layout the walk starts from a fixed root instead of the first path part, so
        // pathParts[0] is never created there.
        string currentPath = isNewOs ? pathParts[0] : StringTable.ahu(218837219);
        if (!Directory.Exists(currentPath)) {
            Directory.CreateDirectory(currentPath);
        }
        for (int i = 1; i < pathParts.Length; i++) {
            currentPath = Path.Combine(currentPath, pathParts[i]);
            if (!Directory.Exists(currentPath)) {
                Directory.CreateDirectory(currentPath);
            }
        }
    }

    /// <summary>
    /// Creates any necessary paths for the file to be copied
    /// including the root, target, version, data and cache folders
    /// </summary>
    public void CreateDirectories() {
        // The root is created first so every later folder has a parent.
        EnsureDirectory(rootFolder);
        EnsureDirectory(targetFolder);
        EnsureDirectory(versionFolder);
        if (!isNewOs)
            EnsureDirectory(Path.Combine(rootFolder, StringTable.ahu(218837147)));
        if (!isNewOs)
            EnsureDirectory(Path.Combine(rootFolder, StringTable.ahu(218837243), StringTable.ahu(218837233), branchName));
        // These two calls also set dataFolder and cacheFolder. GetDataFolder and GetCacheFolder
        // return null until they have run.
        CreateDataFolder();
        CreateCacheFolder();
    }

    /// <summary>
    /// Creates any necessary paths for the data folder
    /// </summary>
    public void CreateDataFolder() {
        var folder = isNewOs ? Path.Combine(rootFolder, StringTable.ahu(218837204)) : Path.Combine(rootFolder, StringTable.ahu(218837243), StringTable.ahu(218837184));
        EnsureDirectory(folder);
        dataFolder = folder;
    }

    /// <summary>
    /// Creates any necessary paths for the cache folder
    /// </summary>
    public void CreateCacheFolder() {
        var folder = isNewOs ? Path.Combine(rootFolder, StringTable.ahu(218837262)) : Path.Combine(rootFolder, StringTable.ahu(218837243), StringTable.ahu(218837304));
        EnsureDirectory(folder);
        cacheFolder = folder;
    }

    /// <summary>
    /// Returns the product name
    /// </summary>
    /// <returns>the product name</returns>
    public string GetProductName() {
        return productName;
    }

    /// <summary>
    /// Returns the branch name
    /// </summary>
    /// <returns>the branch name</returns>
    public string GetBranchName() {
        return branchName;
    }

    /// <summary>
    /// Gets the folder the installed file is copied to
    /// </summary>
    /// <returns>the target folder</returns>
    public string GetTargetFolder() {
        return targetFolder;
    }

    /// <summary>
    /// Gets the version folder
    /// </summary>
    /// <returns>the version folder</returns>
    public string GetVersionFolder() {
        return versionFolder;
    }

    /// <summary>
    /// Gets the data folder path
    /// </summary>
    /// <returns>the data folder path</returns>
    public string GetDataFolder() {
        return dataFolder;
    }

    /// <summary>
    /// Gets the cache folder path
    /// </summary>
    /// <returns>the cache folder path</returns>
    public string GetCacheFolder() {
        return cacheFolder;
    }

    /// <summary>
    /// Copies the given source file to the target folder.
    /// </summary>
    /// <param name="sourceFile">the full name and path of the file to copy</param>
    /// <returns>true if the file was actually copied</returns>
    public bool InstallFile(string sourceFile) {
        // Set before any version check, so it names the file even when the user declines and
        // nothing is copied.
        installedFileName = Path.GetFileName(sourceFile);
        string destFile = Path.Combine(targetFolder, installedFileName);

        if (isNewOs) {
            // get version number of the source file
            System.Diagnostics.FileVersionInfo sourceFvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(sourceFile);
            // The numeric parts are compared, not the FileVersion text, which may carry a suffix
            // such as "1.2 beta".
            Version sourceVersionNum = new Version(sourceFvi.FileMajorPart, sourceFvi.FileMinorPart, sourceFvi.FileBuildPart, sourceFvi.FilePrivatePart);
            // fileVersion is set only on the newer layout. On the older one WriteInfoFile writes
            // whatever value it already holds.
            fileVersion = sourceFvi.FileVersion;

            // check if a version of the copied file exists in the same path
            if (File.Exists(destFile)) {
                System.Diagnostics.FileVersionInfo destFvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(destFile);

                // A destination file without version info is overwritten without a prompt. Equal
                // versions also skip both prompts and are overwritten.
                if (destFvi.FileVersion != null) {
                    // get version number of the destination file
                    Version destVersionNum = new Version(destFvi.FileMajorPart, destFvi.FileMinorPart, destFvi.FileBuildPart, destFvi.FilePrivatePart);

                    // compare version number of destination to version of the source
                    if (destVersionNum.CompareTo(sourceVersionNum) == 1) {
                        // destination is newer than source,
                        // ask before replacing it
                        if (MessageBox.Show(ownerWindow, StringTable.ahu(218837276) + destFvi.FileVersion + StringTable.ahu(218837343) + Environment.NewLine +
                            StringTable.ahu(218837332) + sourceFvi.FileVersion + StringTable.ahu(218837487), StringTable.ahu(218837476),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
                            // The default button is No here, so pressing Enter keeps the newer
                            // copy. When the source is newer the default is Yes.
                            return false;
                        }
                    } else if ((destVersionNum.CompareTo(sourceVersionNum) < 0) &&
                        (MessageBox.Show(ownerWindow, StringTable.ahu(218837453) + Environment.NewLine + StringTable.ahu(218837507) + destFvi.FileVersion +
                        StringTable.ahu(218837604) + sourceFvi.FileVersion + StringTable.ahu(218837571), StringTable.ahu(218837595),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)) {
                        // source is newer than the destination, but user selected
                        // to not update the file. return cancel
                        return false;
                    }
                }
            }
        }

        // finally, copy the file over
        File.Copy(sourceFile, destFile, true);
        // Overwrites any existing file, including the case where the user agreed to replace a
        // newer copy.
        return true;
    }

    /// <summary>
    /// Opens the installed file with its associated application
    /// </summary>
    /// <returns>true if the file was launched</returns>
    public bool LaunchInstalledFile() {
        // installedFileName must already be set by InstallFile or ReadManifest, or .Length throws
        // on null.
        if ((targetFolder.Length > 0) && (installedFileName.Length > 0)
                && File.Exists(Path.Combine(targetFolder, installedFileName))) {

            // launch the application
            System.Diagnostics.Process.Start(Path.Combine(targetFolder, installedFileName));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Writes an info file with the date, the file version, the installed
    /// file name and the version folder.
    /// </summary>
    /// <returns>true if the info file was successfully written</returns>
    public bool WriteInfoFile() {

        try {
            // Writes under the same file name that HasConfigFile and ReadManifest look for. On the
            // older layout it goes in the lower-cased branch folder.
            using (StreamWriter sw = new StreamWriter(
                isNewOs ? Path.Combine(targetFolder, StringTable.ahu(218837063)) : Path.Combine(rootFolder, StringTable.ahu(218837155), branchName.ToLower(), StringTable.ahu(218837063)))) {
                // The section markers written here are the same strings ReadManifest switches on.
                // Changing one side breaks parsing on the other.
                sw.WriteLine(StringTable.ahu(218837589));
                DateTime now = DateTime.Now;
                sw.WriteLine(StringTable.ahu(218837670) + now.Year.ToString(StringTable.ahu(218837682)) + StringTable.ahu(218837641) + now.Month.ToString(StringTable.ahu(218837633)) + StringTable.ahu(218837641) + now.Day.ToString(StringTable.ahu(218837633)));
                sw.WriteLine(StringTable.ahu(218837662) + fileVersion);
                sw.WriteLine(StringTable.ahu(218837737));
                sw.WriteLine(StringTable.ahu(218837733));
                sw.WriteLine(StringTable.ahu(218837751) + installedFileName);
                // versionFolder is stored with rootFolder replaced by a relative token.
                // ReadManifest later resolves it against the folder holding this file.
                sw.WriteLine(StringTable.ahu(218837697) + versionFolder.Replace(rootFolder, StringTable.ahu(218837162)));
                sw.WriteLine(StringTable.ahu(218837737));
            }
            return true;
        } catch {
            // Any failure, I/O or otherwise, is reported with a warning and turned into false
            // rather than rethrown.
            MessageBox.Show(ownerWindow, StringTable.ahu(218837712), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
    }

    /// <summary>
    /// Reads the file version, the version folder and the installed file name
    /// from the config file.
    /// </summary>
    /// <param name="fileName">the file whose folder holds the config file</param>
    /// <param name="product">the product name</param>
    /// <returns>true if the config file was successfully parsed</returns>
    public bool ReadManifest(string fileName, string product) {
        string line, assignment, val;
        int state = 0;

        string folder = Path.GetDirectoryName(fileName);

        // init config file param
        string configFile = string.Empty;

        // rootFolder is recomputed from the file's own folder, replacing any value InitializePaths
        // set.
        rootFolder = Path.GetFullPath(Path.Combine(folder, StringTable.ahu(218837162)));

        if (isNewOs) {
            configFile = Path.Combine(folder, StringTable.ahu(218837063));
        } else {
            configFile = Path.GetFullPath(Path.Combine(rootFolder, StringTable.ahu(218837155), product.ToLower(), StringTable.ahu(218837063)));
        }

        if (configFile.Length > 0) {
            try {
                if (!File.Exists(Path.GetFullPath(configFile))) {
                    return false;
                }

                using (StreamReader sr = new StreamReader(Path.GetFullPath(configFile))) {
                    // The last line is read but never examined, because the loop stops once
                    // EndOfStream is true. The file must end with a line carrying no setting, as
                    // the closing marker from WriteInfoFile does. An empty file yields true with
                    // nothing read.
                    line = sr.ReadLine();
                    while (!sr.EndOfStream) {
                        line = line.Trim();
                        // State 0 is outside any section, 1 is the first section and 2 is the
                        // second. Section markers are matched against the upper-cased line, but
                        // keys are matched exactly as written.
                        if (state == 0) {
                            assignment = line.ToUpper();
                            if (assignment == StringTable.ahu(218837589)) {
                                state = 1;
                            } else if (assignment == StringTable.ahu(218837733)) {
                                state = 2;
                            }
                        } else if (line.ToUpper() == StringTable.ahu(218837737)) {
                            state = 0;
                        } else if (state == 1) {
                            assignment = GetSettingPart(line, 0);
                            val = GetSettingPart(line, 1);
                            if (assignment == StringTable.ahu(218837886)) {
                                fileVersion = val;
                            }
                        } else if (state == 2) {
                            assignment = GetSettingPart(line, 0);
                            val = GetSettingPart(line, 1);
                            if (assignment == StringTable.ahu(218837137)) {
                                // targetFolder and versionFolder are only set when the version key
                                // is present. Otherwise they keep earlier values.
                                targetFolder = folder;
                                versionFolder = Path.GetFullPath(Path.Combine(folder, val));
                            } else if (assignment == StringTable.ahu(218837832)) {
                                installedFileName = val;
                            }
                        }
                        line = sr.ReadLine();
                    }
                }
                return true;
            } catch {
                MessageBox.Show(ownerWindow, StringTable.ahu(218837829), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        } else {
            return false;
        }
    }

    /// <summary>
    /// Returns one side of a configuration setting
    /// For example, the setting 'Name = Value' would be returned as 'Value' for index 1.
    /// </summary>
    /// <param name="equation">the setting to split on the '=' sign</param>
    /// <param name="index">the index in the array of split-by-equal-sign strings to return</param>
    /// <returns>the specified item of the string split-by-equal-sign array</returns>
    private static string GetSettingPart(string equation, int index) {
        // Splits on every '='. For example, "A = b=c" gives "A" for index 0 and "b" for index 1,
        // and "c" is dropped.
        equation = equation.Trim();
        if (equation.Length == 0) {
            return string.Empty;
        }
        string[] eqParts = equation.Split('=');
        // A line without '=' returns the whole line for index 0 and empty for index 1.
        if (index > eqParts.Length - 1) {
            return string.Empty;
        } else {
            return eqParts[index].Trim();
        }
    }

    /// <summary>
    /// Writes a text file under the root folder that contains the path
    /// of the installed file.
    /// </summary>
    /// <param name="configPath">the base path</param>
    /// <param name="configFile">the name of the text file to write</param>
    public void WriteLauncherScript(string configPath, string configFile) {

        // Replace is case-sensitive and replaces every occurrence of rootFolder. targetFolder and
        // installedFileName must already be set.
        string pathPlusFile = Path.Combine(targetFolder, installedFileName).Replace(rootFolder, StringTable.ahu(218837917));

        if (isNewOs) {
            // append extension if not specified
            if (!configFile.Contains(StringTable.ahu(218837909))) {
                configFile += StringTable.ahu(218837909);
            }

            // create the text file and write the path
            using (StreamWriter sw = new StreamWriter(Path.Combine(rootFolder, configFile))) {
                sw.WriteLine(StringTable.ahu(218837984));
                sw.WriteLine(StringTable.ahu(218838000) + pathPlusFile + StringTable.ahu(218837953));
            }
        } else {
            // append extension if not specified
            if (!configFile.Contains(StringTable.ahu(218837977))) {
                configFile += StringTable.ahu(218837977);
            }

            // create the text file and write the path
            using (StreamWriter sw = new StreamWriter(Path.Combine(rootFolder, configFile))) {
                sw.WriteLine(StringTable.ahu(218837975));
                sw.WriteLine(pathPlusFile);
            }
        }
    }

    /// <summary>
    /// Copies the files and directories with a specified path name to a new path name.
    /// </summary>
    /// <param name="source">the source path</param>
    /// <param name="dest">the destination path</param>
    /// <param name="callback">an optional function to call after every file is copied (used for progress dialog)</param>
    public void CopyDirectory(string source, string dest, Func<int, bool> callback) {
        string destPath;
        // Copies into a new child of dest named after the last segment of source. For example,
        // source C:\a\b with dest D:\x fills D:\x\b. If source ends with a separator, GetFileName
        // is empty and files land directly in dest.
        string dirName = System.IO.Path.GetFileName(source);
        destPath = System.IO.Path.Combine(dest, dirName);

        if (!System.IO.Directory.Exists(destPath)) {
            System.IO.Directory.CreateDirectory(destPath);
        }
        // From here on dest is the new child folder, so the recursion below mirrors the tree.
        dest = destPath;

        // Get the files in the directory and copy them to the new location.
        foreach (string file in Directory.GetFiles(source, StringTable.ahu(218838053))) {
            // CountFiles applies the same two exclusions, so its total equals the number of
            // callback calls made here.
            if ((file != StringTable.ahu(218837917)) && (file != StringTable.ahu(218837162))) {
                string destFile = System.IO.Path.Combine(dest, System.IO.Path.GetFileName(file));
                System.IO.File.Copy(file, destFile, true);
                if (callback != null) {
                    // Called with 1 per copied file. The returned bool is not used.
                    callback(1);
                }
            }
        }

        // recurse into subdirectories
        foreach (string dir in Directory.GetDirectories(source, StringTable.ahu(218838067))) {
            if ((dir != StringTable.ahu(218837917)) && (dir != StringTable.ahu(218837162))) {
                CopyDirectory(dir, dest, callback);
            }
        }
    }

    /// <summary>
    /// Counts the files under a specified path, including its sub directories
    /// </summary>
    /// <param name="source">the source path</param>
    /// <returns>the number of files under the specified path name</returns>
    public int CountFiles(string source) {
        int count = 0;

        // count the files in the directory
        foreach (string file in Directory.GetFiles(source, StringTable.ahu(218838053))) {
            // These filters must stay in step with CopyDirectory for progress totals to match.
            if ((file != StringTable.ahu(218837917)) && (file != StringTable.ahu(218837162))) {
                count++;
            }
        }

        // count the sub directories
        foreach (string dir in Directory.GetDirectories(source, StringTable.ahu(218838067))) {
            if ((dir != StringTable.ahu(218837917)) && (dir != StringTable.ahu(218837162))) {
                count += CountFiles(dir);
            }
        }

        return count;
    }
}
