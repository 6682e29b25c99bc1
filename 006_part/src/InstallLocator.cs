using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;

public sealed class InstallLocator
{
	public InstallLocator()
	{
	}

	private bool IsSupportedPlatform()
	{
		OperatingSystem os = Environment.OSVersion;
		if (os.Platform.ToString().Contains($"STRING.{218837103}") || os.VersionString.Contains($"STRING.{218837093}") || os.VersionString.Contains($"STRING.{218837109}"))
		{
			return true;
		}
		return false;
	}

	public string FindInstallPath(string valueName, string subFolder)
	{
		if (!IsSupportedPlatform())
		{
			return string.Empty;
		}
		string path;
		RegistryKey rootKey;
		RegistryKey entryKey;
		// The base key depends on OS bitness.
		string basePath = Environment.Is64BitOperatingSystem ? $"STRING.{218838044}" : $"STRING.{218838027}";
		if ((rootKey = Registry.LocalMachine.OpenSubKey(basePath, false)) != null)
		{
			RegistryKey indexKey = Registry.LocalMachine.OpenSubKey(basePath + $"STRING.{218838141}", false);
			// Nothing is searched unless the index key lists valueName.
			if (indexKey != null && indexKey.GetValueNames().Contains(valueName))
			{
				string[] subKeyNames = rootKey.GetSubKeyNames();
				string[] candidates = new string[7]
				{
					$"STRING.{218838106}",
					$"STRING.{218838190}",
					$"STRING.{218838205}",
					$"STRING.{218838144}",
					$"STRING.{218838162}",
					$"STRING.{218838253}",
					$"STRING.{218838269}"
				};
				// Candidates are tried in array order; the first whose stored file exists and
				// whose folder contains subFolder wins.
				foreach (string candidate in candidates)
				{
					if (!subKeyNames.Contains(candidate))
					{
						continue;
					}
					entryKey = Registry.LocalMachine.OpenSubKey(basePath + $"STRING.{218838220}" + candidate, false);
					if (entryKey != null)
					{
						if (entryKey.GetValueNames().Contains($"STRING.{218838212}"))
						{
							path = entryKey.GetValue($"STRING.{218838212}").ToString();
							if (File.Exists(path))
							{
								// Goes two levels up from the file, so C:\A\B\tool.exe gives C:\A
								// and then C:\A\subFolder.
								path = Directory.GetParent(Path.GetDirectoryName(path)).FullName;
								path = Path.Combine(path, subFolder);
								if (Directory.Exists(path))
								{
									rootKey.Close();
									indexKey.Close();
									entryKey.Close();
									return path;
								}
							}
						}
						entryKey.Close();
					}
				}
				indexKey.Close();
			}
			else if (indexKey != null)
			{
				indexKey.Close();
			}
			rootKey.Close();
		}
		// An empty string, never null, means an unsupported platform or no match.
		return string.Empty;
	}
}
