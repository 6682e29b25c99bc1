/*
 * Finds the install folder of the selected robot software, opens its option and data folders in
 * the shell, and compares calibration values for the checked grid rows. ResolveFolder builds a
 * candidate path from AppState.Mode, AppState.Is64BitOs and AppState.IsAdmin, and falls back to
 * InstallLocator when that path is absent. FindExistingPath adds an existence check and an
 * optional file-pattern search, and each folder button passes its result to OpenFolder.
 * CompareCalibrationClick validates the grid, then for each of three .pkl data sets runs backup,
 * calculation and comparison, either locally or after a remote signal, and writes the differences
 * back into the grid.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Management;
using System.Linq;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using ColumnKey = AppState.ColumnKey;
using RunMode = AppState.RunMode;
using RunStatus = AppState.RunStatus;
using ActionStep = AppState.ActionStep;

public sealed partial class MainForm : Form
{
	#region Private
	/// <summary>
	/// Builds the install folder of the product for the current mode, combined with subPath. Admin
	/// runs start from the parent of the startup folder. Non-admin 64-bit runs go two levels up
	/// from the executable folder. If the candidate does not exist, InstallLocator is asked to
	/// find it by the product's executable. An unmatched mode returns string.Empty.
	/// </summary>
	private string ResolveFolder(string subPath)
	{
		// Stays string.Empty when AppState.Mode matches none of the branches below;
		// FindExistingPath reports that case as an invalid software class.
		string folder = string.Empty;

		// Every mode branch has the same shape: pick a candidate from OS bitness and the admin
		// flag, then, if that folder is absent, ask InstallLocator using the product's executable
		// name and its Program Files-relative folder.
		if (AppState.Mode == RunMode.RcPlus70)
		{
			// On a 64-bit OS, admin runs use Program Files (x86) and non-admin runs use Program
			// Files.
			if (AppState.Is64BitOs)    // 64-bit os
			{
				// Admin example: a startup folder of D:\Tools\UserCal gives D:\Tools\Program Files
				// (x86)\<product>\subPath. Non-admin example: an executable in C:\A\B gives
				// C:\A\B\..\..\Program Files\<product>\subPath, which GetFullPath collapses to
				// C:\Program Files\<product>\subPath.
				if (AppState.IsAdmin)    // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files (x86)", "EPSON RC+ 7.0", subPath);
				else
					folder = Path.GetFullPath(Path.Combine(new string[] { Path.GetDirectoryName(Application.ExecutablePath), "..", "..", "Program Files", "EPSON RC+ 7.0", subPath }));
			}
			else
			{
				// On a 32-bit OS the non-admin candidate starts at the drive letter and is not
				// passed through GetFullPath, so its .. segments stay in the string that is
				// checked and returned.
				if (AppState.IsAdmin)    // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files", "EPSON RC+ 7.0", subPath);
				else
					folder = Path.Combine(new string[] { "C:", "..", "..", "..", "..", "Program Files", "EPSON RC+ 7.0", subPath });
			}

			// The locator is created even when the candidate exists, but it is only consulted when
			// Directory.Exists fails.
			InstallLocator locator = new InstallLocator();
			// Whatever the locator returns replaces the candidate unchecked; FindExistingPath
			// tests existence again.
			if (!Directory.Exists(folder))
			{
				// The relative folder handed to the locator has no (x86) segment, whatever the OS
				// bitness.
				folder = locator.FindInstallPath("RCPLUS.exe", Path.Combine("Program Files", @"EPSON RC+ 7.0", subPath));
			}
		}
		else if (AppState.Mode == RunMode.MelfaWorks3dCad)
		{
			if (AppState.Is64BitOs)    // 64-bit os
			{
				if (AppState.IsAdmin)   // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files (x86)", @"MELFA-Works\3DCAD", subPath);
				else
					folder = Path.GetFullPath(Path.Combine(new string[] { Path.GetDirectoryName(Application.ExecutablePath), "..", "..", "Program Files", @"MELFA-Works", @"3DCAD", subPath }));
			}
			else
			{
				if (AppState.IsAdmin)   // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files", @"MELFA-Works\3DCAD", subPath);
				else
					folder = Path.Combine(new string[] { "C:", "..", "..", "..", "..", "Program Files", @"MELFA-Works", @"3DCAD", subPath });
			}

			InstallLocator locator = new InstallLocator();
			if (!Directory.Exists(folder))
			{
				folder = locator.FindInstallPath("MELFAWorks3DCAD.exe", Path.Combine("Program Files", @"MELFA-Works\3DCAD", subPath));
			}
		}
		else if (AppState.Mode == RunMode.RcPlus50)
		{
			if (AppState.Is64BitOs)   // 64-bit os
			{
				if (AppState.IsAdmin)   // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files (x86)", "EPSON RC+ 5.0", subPath);
				else
					folder = Path.GetFullPath(Path.Combine(new string[] { Path.GetDirectoryName(Application.ExecutablePath), "..", "..", "Program Files", "EPSON RC+ 5.0", subPath }));
			}
			else
			{
				if (AppState.IsAdmin)   // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files", "EPSON RC+ 5.0", subPath);
				else
					folder = Path.Combine(new string[] { "C:", "..", "..", "..", "..", "Program Files", "EPSON RC+ 5.0", subPath });
			}

			InstallLocator locator = new InstallLocator();
			if (!Directory.Exists(folder))
			{
				folder = locator.FindInstallPath("RCPLUSX.exe", Path.Combine("Program Files", @"EPSON RC+ 5.0", subPath));
			}
		}
		else if (AppState.Mode == RunMode.MelfaR3Cad)
		{
			if (AppState.Is64BitOs)    // 64-bit os
			{
				if (AppState.IsAdmin)   // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files (x86)", @"MELFA-Works\3D One-Body CAD R3S ver.1.0", subPath);
				else
					folder = Path.GetFullPath(Path.Combine(new string[] { Path.GetDirectoryName(Application.ExecutablePath), "..", "..", "Program Files", @"MELFA-Works\3D One-Body CAD R3S ver.1.0", subPath }));
			}
			else
			{
				if (AppState.IsAdmin)   // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files", @"MELFA-Works\3D One-Body CAD R3S ver.1.0", subPath);
				else
					folder = Path.Combine(new string[] { "C:", "..", "..", "..", "..", "Program Files", @"MELFA-Works\3D One-Body CAD R3S ver.1.0", subPath });
			}

			InstallLocator locator = new InstallLocator();
			if (!Directory.Exists(folder))
			{
				folder = locator.FindInstallPath("MELFA3D.exe", Path.Combine("Program Files", @"MELFA-Works\3D One-Body CAD R3S ver.1.0", subPath));
			}
		}
		else if (AppState.Mode == RunMode.Rc2008)
		{
			if (AppState.Is64BitOs)    // 64-bit os
			{
				if (AppState.IsAdmin)    // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files (x86)", @"EPSON RC", subPath);
				else
					folder = Path.GetFullPath(Path.Combine(new string[] { Path.GetDirectoryName(Application.ExecutablePath), "..", "..", "Program Files", @"EPSON RC", subPath }));
			}
			else
			{
				if (AppState.IsAdmin)    // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files", @"EPSON RC", subPath);
				else
					folder = Path.Combine(new string[] { "C:", "..", "..", "..", "..", "Program Files", @"EPSON RC", subPath });
			}

			InstallLocator locator = new InstallLocator();
			if (!Directory.Exists(folder))
			{
				folder = locator.FindInstallPath("EPROBO.exe", Path.Combine("Program Files", @"EPSON RC", subPath));
			}
		}
		else if (AppState.Mode == RunMode.RcPlus1)
		{
			if (AppState.Is64BitOs)    // 64-bit os
			{
				if (AppState.IsAdmin)   // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files (x86)", @"EPSON RC+", subPath);
				else
					folder = Path.GetFullPath(Path.Combine(new string[] { Path.GetDirectoryName(Application.ExecutablePath), "..", "..", "Program Files", @"EPSON RC+", subPath }));
			}
			else
			{
				if (AppState.IsAdmin)   // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files", @"EPSON RC+", subPath);
				else
					folder = Path.Combine(new string[] { "C:", "..", "..", "..", "..", "Program Files", @"EPSON RC+", subPath });
			}

			InstallLocator locator = new InstallLocator();
			if (!Directory.Exists(folder))
			{
				folder = locator.FindInstallPath("eprc.exe", Path.Combine("Program Files", @"EPSON RC+", subPath));
			}
		}
		else if (AppState.Mode == RunMode.MelfaWorksR2)
		{
			if (AppState.Is64BitOs)    // 64-bit os
			{
				if (AppState.IsAdmin)   // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files (x86)", @"MELFA-Works\R2Software", subPath);
				else
					folder = Path.GetFullPath(Path.Combine(new string[] { Path.GetDirectoryName(Application.ExecutablePath), "..", "..", "Program Files", @"MELFA-Works\R2Software", subPath }));
			}
			else
			{
				if (AppState.IsAdmin)   // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files", @"MELFA-Works\R2Software", subPath);
				else
					folder = Path.Combine(new string[] { "C:", "..", "..", "..", "..", "Program Files", @"MELFA-Works\R2Software", subPath });
			}

			InstallLocator locator = new InstallLocator();
			if (!Directory.Exists(folder))
			{
				folder = locator.FindInstallPath("MELFAWorksR2Software.exe", Path.Combine("Program Files", @"MELFA-Works\R2Software", subPath));
			}
		}
		else if (AppState.Mode == RunMode.R3Simulator)
		{
			if (AppState.Is64BitOs)    // 64-bit os
			{
				if (AppState.IsAdmin)    // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files (x86)", @"Mitsubishi Electric\R3Simulator", subPath);
				else
					folder = Path.GetFullPath(Path.Combine(new string[] { Path.GetDirectoryName(Application.ExecutablePath), "..", "..", "Program Files", @"Mitsubishi Electric\R3Simulator", subPath }));
			}
			else
			{
				if (AppState.IsAdmin)    // admin
					folder = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Program Files", @"Mitsubishi Electric\R3Simulator", subPath);
				else
					folder = Path.Combine(new string[] { "C:", "..", "..", "..", "..", "Program Files", @"Mitsubishi Electric\R3Simulator", subPath });
			}

			InstallLocator locator = new InstallLocator();
			if (!Directory.Exists(folder))
			{
				folder = locator.FindInstallPath("R3Simulator.exe", Path.Combine("Program Files", @"Mitsubishi Electric\R3Simulator", subPath));
			}
		}

		// Returns the candidate or the locator's answer as is; callers check existence themselves.
		return folder;
	}

	/// <summary>
	/// Returns a usable path for subPath under the current product, or string.Empty when the mode
	/// is unknown, the folder is missing, no file matches, or anything throws. With an empty
	/// pattern it returns the folder itself, which is how every folder button here calls it.
	/// </summary>
	private string FindExistingPath(string subPath, string pattern)
	{
		try
		{
			string folder = ResolveFolder(subPath);
			// An empty result only comes from an unmatched mode in ResolveFolder, so the user is
			// told and nothing is opened.
			if (folder.Length == 0)
			{
				_ = MessageBox.Show(this, "Invalid SoftwareClass !!", "UserCal", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return string.Empty;
			}
			if (Directory.Exists(Path.GetFullPath(folder)))
			{
				// For these two modes the pattern is ignored and the folder is returned even when
				// a pattern was given.
				if (AppState.Mode == RunMode.MelfaR3Cad)
				{
					return folder;
				}
				else if (AppState.Mode == RunMode.R3Simulator)
				{
					return folder;
				}
				else
				{
					// pattern is a |-separated list of wildcards, such as *.pkl|*.dat.
					if (pattern.Length > 0)
					{
						// Files are enumerated per wildcard in order, and the first match, in
						// GetFiles order, is returned as a full path; if none matches, control
						// falls through to the empty result.
						foreach (string s in pattern.Split('|').SelectMany(wildcard => Directory.GetFiles(Path.GetFullPath(folder), wildcard)))
						{
							return Path.GetFullPath(s);
						}
					}
					else
					{
						// The folder is returned as built, without GetFullPath, unlike the file
						// result above.
						return folder;
					}
				}
			}
		}
		catch
		{
		}

		// Reached on a missing folder, on no pattern match, or after any exception swallowed by
		// the catch above.
		return string.Empty;
	}

	/// <summary>
	/// Hands an existing directory path to Process.Start; a missing path gets a message, and any
	/// exception from starting is swallowed.
	/// </summary>
	private void OpenFolder(string path)
	{
		try
		{
			// The check is repeated here because OpenFolder can be given any path, not only a
			// result of FindExistingPath.
			if (Directory.Exists(path))
				_ = Process.Start(path);
			else
				_ = MessageBox.Show(this, "Can not open the folder." + Environment.NewLine + "This folder does not exist." + Environment.NewLine + @"Please confirm the target software is installed.", "UserCal", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Admin runs pass a subPath that itself begins with a Program Files (x86) product folder,
	/// appended under whatever folder ResolveFolder builds for the current mode; non-admin runs
	/// pass only the Options subfolder. The empty pattern makes FindExistingPath return the folder.
	/// </summary>
	private void OpenCcrefFolderClick(object sender, EventArgs e)
	{
		string dir = FindExistingPath(AppState.IsAdmin ? Path.Combine("Program Files (x86)", "EPSON RC+ 5.0", @"Options\CCREF") : @"Options\CCREF", string.Empty);
		// A missing folder already yields an empty string here, so OpenFolder's own not-found
		// message is not reached from this handler.
		if (dir.Length > 0)
		{
			OpenFolder(dir);
		}
	}

	/// <summary>
	/// Same lookup as OpenCcrefFolderClick, for the CCREFTOOL option folder.
	/// </summary>
	private void OpenCcrefToolFolderClick(object sender, EventArgs e)
	{
		string dir = FindExistingPath(AppState.IsAdmin ? Path.Combine("Program Files (x86)", "EPSON RC+ 5.0", @"Options\CCREFTOOL") : @"Options\CCREFTOOL", string.Empty);
		if (dir.Length > 0)
		{
			OpenFolder(dir);
		}
	}

	/// <summary>
	/// Same lookup as OpenCcrefFolderClick, for the SCARACALIB option folder.
	/// </summary>
	private void OpenScaraCalibFolderClick(object sender, EventArgs e)
	{
		string dir = FindExistingPath(AppState.IsAdmin ? Path.Combine("Program Files (x86)", "EPSON RC+ 5.0", @"Options\SCARACALIB") : @"Options\SCARACALIB", string.Empty);
		if (dir.Length > 0)
		{
			OpenFolder(dir);
		}
	}

	/// <summary>
	/// Same lookup as OpenCcrefFolderClick, for the REFTOOL option folder.
	/// </summary>
	private void OpenRefToolFolderClick(object sender, EventArgs e)
	{
		string dir = FindExistingPath(AppState.IsAdmin ? Path.Combine("Program Files (x86)", "EPSON RC+ 5.0", @"Options\REFTOOL") : @"Options\REFTOOL", string.Empty);
		if (dir.Length > 0)
		{
			OpenFolder(dir);
		}
	}

	/// <summary>
	/// Non-admin runs pass an empty subPath, so the product folder itself is opened; admin runs
	/// append a two-level subfolder to it.
	/// </summary>
	private void OpenRootFolderClick(object sender, EventArgs e)
	{
		string dir = FindExistingPath(AppState.IsAdmin ? Path.Combine(@"Mitsubishi Electric", @"R3Software") : string.Empty, string.Empty);
		if (dir.Length > 0)
		{
			OpenFolder(dir);
		}
	}

	/// <summary>
	/// Both variants end in MELFA-Works\Arm_Para_card; the admin one is prefixed with a Program
	/// Files (x86) product path.
	/// </summary>
	private void OpenArmParaCardFolderClick(object sender, EventArgs e)
	{
		string dir = FindExistingPath(AppState.IsAdmin ? Path.Combine("Program Files (x86)", "EPSON RC+ 5.0", "MELFA-Works", "Arm_Para_card") : Path.Combine(@"MELFA-Works", @"Arm_Para_card"), string.Empty);
		if (dir.Length > 0)
		{
			OpenFolder(dir);
		}
	}

	/// <summary>
	/// Uses the YrcManager\PREF subfolder, with a Program Files (x86) product prefix in admin runs.
	/// </summary>
	private void OpenPrefFolderClick(object sender, EventArgs e)
	{
		string dir = FindExistingPath(AppState.IsAdmin ? Path.Combine("Program Files (x86)", "YAMAHA Motor Robot AS Language", @"YrcManager\PREF") : @"YrcManager\PREF", string.Empty);
		if (dir.Length > 0)
		{
			OpenFolder(dir);
		}
	}

	/// <summary>
	/// Compares newly calculated scale, change point and correction values with the values in the
	/// grid for each checked channel, over three data sets in the order JOINT.pkl, XYZ.pkl,
	/// XYZPWR.pkl. ratioOutOfRange and offsetOutOfRange accumulate over all three passes and pick
	/// the final icon and message. aborted suppresses that summary.
	/// </summary>
	private void CompareCalibrationClick(object sender, EventArgs e)
	{
		int[] rows;
		double value;
		int i;
		int j;
		int k;
		int l;
		int m;
		bool ratioOutOfRange = false, offsetOutOfRange = false;
		bool aborted = false;

		// Index 0, 1 and 2 select the joint, XYZ and XYZ power data sets, matching the file order
		// of the pass loop below.
		int[] changePointCols = new int[3] { columnIndexes[ColumnKey.JointChangePoint], columnIndexes[ColumnKey.XyzChangePoint], columnIndexes[ColumnKey.XyzPowerChangePoint] };
		int[] correctionCols = new int[3] { columnIndexes[ColumnKey.JointCorrection], columnIndexes[ColumnKey.XyzCorrection], columnIndexes[ColumnKey.XyzPowerCorrection] };
		int[] scaleCols = new int[3] { columnIndexes[ColumnKey.JointScale], columnIndexes[ColumnKey.XyzScale], columnIndexes[ColumnKey.XyzPowerScale] };

		// Commits a pending cell edit so that the values read below include what the user just
		// typed.
		if (dataGrid.IsCurrentCellInEditMode)
			dataGrid.EndEdit();

		// These three checks return before any control is disabled, so they need no cleanup.
		if (!HasSelectedRows())
		{
			_ = MessageBox.Show(this, "文字入力した項目 (JOINT.pkl, XYZ.pkl, XYZPWR.pkl) が置いてあります。\r\n文字入力した項目は計算対象外です。\r\n文字入力した項目は修正か削除してください。", "UserCal", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return;
		}

		// Only the first source entry is accepted; any higher index stops here.
		if (sourceCombo.SelectedIndex > 0)
		{
			_ = MessageBox.Show(this, "総合データ - ABS の場合は、係数を算出できません。" + Environment.NewLine + "総合選択 にしてください。", "ユーザキャリブレーション", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return;
		}
		if (!confirmCheckBox.Checked)
		{
			_ = MessageBox.Show(this, @"最新Calの使用にチェックを入れてください。" + Environment.NewLine + @"従来Calは使用不可です。", "ユーザキャリブレーション", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return;
		}

		// From here on the controls are disabled; every later path, including the zero stop, a
		// cancel and a failure, falls through to the re-enable block at the end.
		compareIcon.Image = ResourceBitmaps.RunningIcon();
		dataGrid.ClearSelection();
		SetControlsEnabled(false);
		this.Cursor = Cursors.WaitCursor;

		// rows holds 1-based channel numbers, so the grid row index is channel minus 1 throughout;
		// n is used only to size the progress bar.
		rows = GetCheckedRowNumbers();
		int n = rows.Length;

		ResetRowFlags();

		bool hasZero = false;
		// Nine cells are checked for each checked channel: three data sets times change point,
		// correction and scale. Text that does not parse after NormalizeDecimal counts as 0. Every
		// zero cell is highlighted before the single message is shown, so the user sees all of
		// them at once.
		for (k = 1; k <= AppState.ChannelCount; k++)
		{
			if (rows.Contains(k))
			{
				for (m = 0; m < 3; m++)
				{
					if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[k - 1].Cells[changePointCols[m]].Value.ToString()), out value))
						value = 0;
					if (value == 0.0)
					{
						hasZero = true;
						dataGrid.Rows[k - 1].Cells[changePointCols[m]].Style.BackColor = highlightColor;
					}
					if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[k - 1].Cells[correctionCols[m]].Value.ToString()), out value))
						value = 0;
					if (value == 0.0)
					{
						hasZero = true;
						dataGrid.Rows[k - 1].Cells[correctionCols[m]].Style.BackColor = highlightColor;
					}
					if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[k - 1].Cells[scaleCols[m]].Value.ToString()), out value))
						value = 0;
					// Scale values are later used as divisors, so a zero here would make the
					// percentage difference infinite or NaN.
					if (value == 0.0)
					{
						hasZero = true;
						dataGrid.Rows[k - 1].Cells[scaleCols[m]].Style.BackColor = highlightColor;
					}
				}
			}
		}

		if (hasZero)
		{
			_ = MessageBox.Show(this, "ハイライト表示された位置の値が0のため計算を中止します。\r\n0ではない数値を入力してください。", "計算結果の格納", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
		else
		{
			progressBar.Value = 0;
			// Example: 4 checked channels give a maximum of 3 × 5 + 3 = 18. Each pass adds one
			// step at its end, and the calls below that take progressBar by ref also receive the
			// bar.
			progressBar.Maximum = 3 * (1 + n) + 3;
			progressBar.Visible = true;
			progressBar.Step = 1;

			// Cancel skips all three passes but still reaches the cleanup at the end.
			if (MessageBox.Show(this, "現在表示されている総合データ全てのバックアップファイルを現在フォルダに保存します。" + Environment.NewLine + "ハードディスクの状態によって時間がかかることがあります。" + Environment.NewLine + "しばらくお待ち下さい。" + Environment.NewLine + @"Backupフォルダが削除される可能性があります。", "表示されている総合データすべてをバックアップ", MessageBoxButtons.OKCancel, MessageBoxIcon.None) != DialogResult.Cancel)
			{
				// l indexes both this file list and the data-set branches after each run, so the
				// order must stay joint, XYZ, XYZ power.
				string[] files = { "JOINT.pkl", "XYZ.pkl", "XYZPWR.pkl" };
				for (l = 0; l < 3; l++)
				{
					if (!AppState.RemoteMode)
					{
						string fileList = string.Empty;
						foreach (string file in files)
						{
							// Builds one line per file: the current file with its target folder,
							// the others marked as already handled.
							fileList += file == files[l] ? Environment.NewLine + "・" + file + " > C:\\UserCal_temp\\" : Environment.NewLine + "・" + file + "（バックアップ済み）";
						}

						// In local mode a notice is shown for the current file, then the UI thread
						// sleeps 2 seconds before the steps run.
						if (MessageBox.Show(this, "ファイル " + files[l] + " のバックアップファイルを作成中です。" + Environment.NewLine + "保存されるファイル : " + fileList, files[l] + "の保存中" + Environment.NewLine + "UserCal", MessageBoxButtons.OK, MessageBoxIcon.Asterisk) == DialogResult.Cancel)
							break;
						else
							Thread.Sleep(2000);
					}
					else
					{
						// In remote mode the notice is replaced by a busy overlay and status text,
						// and ackPending is set before the wait.
						ackPending = true;
						ShowBusyOverlay(false, "ファイル " + files[l] + " の保存中です。しばらくお待ち下さい。", true);

						statusLabel.Text = "キャリブレーション用PCソフトで保存中です。";
					}

					RunStatus status;
					if (!AppState.RemoteMode)
					{
						statusLabel.Text = "USERCALフォルダを確認しています。";
						ShowBusyOverlay(true, "USERCALフォルダを確認しています。", false);
						// Local run: one call backs up, calculates and compares the checked rows
						// and fills records, which is indexed by zero-based grid row below.
						status = AppState.RunSteps(this, ref progressBar, rows, 0, false, true, 0, new ActionStep[] { ActionStep.Backup, ActionStep.Calculate, ActionStep.Compare }, out records);
					}
					else
					{
						// Remote run: listening starts, and cancelRequested and stopEvent are
						// reset first so that a leftover signal or cancel cannot end this wait.
						// The UI thread then polls every 5 ms, pumping messages, until stopEvent
						// is set or cancelRequested turns true.
						ackPending = true;
						StartListening();
						cancelRequested = false;
						stopEvent.Reset();
						while (!stopEvent.WaitOne(5) && !cancelRequested)
						{
							Application.DoEvents();
						}
						// A cancel marks the run aborted and leaves the pass loop, so no summary
						// is shown.
						if (cancelRequested)
						{
							aborted = true;
							break;
						}
						ShowBusyOverlay(false, string.Empty, false);

						// The actions only run here after the remote signal has arrived.
						status = ExecuteActions(ref progressBar);
					}

					// Any non-success status ends all remaining passes, and grid results from
					// earlier passes stay on screen.
					if (status != RunStatus.Success)
					{
						RefreshRowStates();
						ShowActionWarning(status);
						aborted = true;
						break;
					}

					ShowBusyOverlay(false, string.Empty, false);

					// Each pass reveals its three difference columns and compares records with the
					// grid values of the same data set.
					if (l == 0)
					{
						dataGrid.Columns[columnIndexes[ColumnKey.JointScaleDiff]].Visible = true;
						dataGrid.Columns[columnIndexes[ColumnKey.JointChangePointDiff]].Visible = true;
						dataGrid.Columns[columnIndexes[ColumnKey.JointCorrectionDiff]].Visible = true;

						for (i = 0; i < AppState.ChannelCount; i++)
						{
							if (rows.Contains(i + 1))
							{
								if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.JointScale]].Value.ToString()), out value))
									value = 0;
								// The scale difference is a percentage of the grid value, rounded
								// to two decimals: grid 2.0 and new 2.3 give 15 ％. Above a ratio
								// of 0.1 (10 %) the scale check is shaded and the text colored;
								// otherwise the text color is reset.
								dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.JointScaleDiff]].Value = Math.Round(Math.Abs(100 * (records[i].Scale - value) / value), 2).ToString("0.###") + " ％";
								if (Math.Abs((records[i].Scale - value) / value) > 0.1)
								{
									ratioOutOfRange = true;
									ShadeRow(i, ColumnKey.ScaleCheck);
									ColorRowText(i, ColumnKey.JointScaleDiff);
								}
								else
									ResetRowText(i, ColumnKey.JointScaleDiff);

								if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.JointChangePoint]].Value.ToString()), out value))
									value = 0;
								// The change point difference is new minus grid, shown signed with
								// one decimal against a limit of 0.01. So new 10.02 against 10.00
								// displays +0.0 ［mm］ and is still flagged.
								dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.JointChangePointDiff]].Value = (records[i].ChangePoint - value).ToString("+0.0 '［mm］';-0.0 '［mm］';+0.0 '［mm］'");
								if (Math.Abs(records[i].ChangePoint - value) > 0.01)
								{
									offsetOutOfRange = true;
									ShadeRow(i, ColumnKey.ChangePointCheck);
									ColorRowText(i, ColumnKey.JointChangePointDiff);
								}
								else
									ResetRowText(i, ColumnKey.JointChangePointDiff);

								if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.JointCorrection]].Value.ToString()), out value))
									value = 0;
								// The correction difference uses the same signed format and 0.01
								// limit as the change point.
								dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.JointCorrectionDiff]].Value = (records[i].Correction - value).ToString("+0.0 '［mm］';-0.0 '［mm］';+0.0 '［mm］'");
								if (Math.Abs(records[i].Correction - value) > 0.01)
								{
									offsetOutOfRange = true;
									ShadeRow(i, ColumnKey.CorrectionCheck);
									ColorRowText(i, ColumnKey.JointCorrectionDiff);
								}
								else
									ResetRowText(i, ColumnKey.JointCorrectionDiff);
							}
						}
					}
					else if (l == 1)
					{
						// Same three comparisons and limits as the joint pass, on the XYZ columns.
						dataGrid.Columns[columnIndexes[ColumnKey.XyzScaleDiff]].Visible = true;
						dataGrid.Columns[columnIndexes[ColumnKey.XyzChangePointDiff]].Visible = true;
						dataGrid.Columns[columnIndexes[ColumnKey.XyzCorrectionDiff]].Visible = true;

						for (j = 0; j < AppState.ChannelCount; j++)
						{
							if (rows.Contains(j + 1))
							{
								if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[j].Cells[columnIndexes[ColumnKey.XyzScale]].Value.ToString()), out value))
									value = 0;
								dataGrid.Rows[j].Cells[columnIndexes[ColumnKey.XyzScaleDiff]].Value = Math.Round(Math.Abs(100 * (records[j].Scale - value) / value), 2).ToString("0.###") + " ％";
								if (Math.Abs((records[j].Scale - value) / value) > 0.1)
								{
									ratioOutOfRange = true;
									ShadeRow(j, ColumnKey.ScaleCheck);
									ColorRowText(j, ColumnKey.XyzScaleDiff);
								}
								else
									ResetRowText(j, ColumnKey.XyzScaleDiff);

								if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[j].Cells[columnIndexes[ColumnKey.XyzChangePoint]].Value.ToString()), out value))
									value = 0;
								dataGrid.Rows[j].Cells[columnIndexes[ColumnKey.XyzChangePointDiff]].Value = (records[j].ChangePoint - value).ToString("+0.0 '［mm］';-0.0 '［mm］';+0.0 '［mm］'");
								if (Math.Abs(records[j].ChangePoint - value) > 0.01)
								{
									offsetOutOfRange = true;
									ShadeRow(j, ColumnKey.ChangePointCheck);
									ColorRowText(j, ColumnKey.XyzChangePointDiff);
								}
								else
									ResetRowText(j, ColumnKey.XyzChangePointDiff);

								if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[j].Cells[columnIndexes[ColumnKey.XyzCorrection]].Value.ToString()), out value))
									value = 0;
								dataGrid.Rows[j].Cells[columnIndexes[ColumnKey.XyzCorrectionDiff]].Value = (records[j].Correction - value).ToString("+0.0 '［mm］';-0.0 '［mm］';+0.0 '［mm］'");
								if (Math.Abs(records[j].Correction - value) > 0.01)
								{
									offsetOutOfRange = true;
									ShadeRow(j, ColumnKey.CorrectionCheck);
									ColorRowText(j, ColumnKey.XyzCorrectionDiff);
								}
								else
									ResetRowText(j, ColumnKey.XyzCorrectionDiff);
							}
						}
					}
					else if (l == 2)
					{
						// Same comparisons on the XYZ power columns; m is reused as the row index
						// here after its earlier use as the data-set index.
						dataGrid.Columns[columnIndexes[ColumnKey.XyzPowerScaleDiff]].Visible = true;
						dataGrid.Columns[columnIndexes[ColumnKey.XyzPowerChangePointDiff]].Visible = true;
						dataGrid.Columns[columnIndexes[ColumnKey.XyzPowerCorrectionDiff]].Visible = true;

						for (m = 0; m < AppState.ChannelCount; m++)
						{
							if (rows.Contains(m + 1))
							{
								if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[m].Cells[columnIndexes[ColumnKey.XyzPowerScale]].Value.ToString()), out value))
									value = 0;
								dataGrid.Rows[m].Cells[columnIndexes[ColumnKey.XyzPowerScaleDiff]].Value = Math.Round(Math.Abs(100 * (records[m].Scale - value) / value), 2).ToString("0.###") + " ％";
								if (Math.Abs((records[m].Scale - value) / value) > 0.1)
								{
									ratioOutOfRange = true;
									ShadeRow(m, ColumnKey.ScaleCheck);
									ColorRowText(m, ColumnKey.XyzPowerScaleDiff);
								}
								else
									ResetRowText(m, ColumnKey.XyzPowerScaleDiff);

								if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[m].Cells[columnIndexes[ColumnKey.XyzPowerChangePoint]].Value.ToString()), out value))
									value = 0;
								dataGrid.Rows[m].Cells[columnIndexes[ColumnKey.XyzPowerChangePointDiff]].Value = (records[m].ChangePoint - value).ToString("+0.0 '［mm］';-0.0 '［mm］';+0.0 '［mm］'");
								if (Math.Abs(records[m].ChangePoint - value) > 0.01)
								{
									offsetOutOfRange = true;
									ShadeRow(m, ColumnKey.ChangePointCheck);
									ColorRowText(m, ColumnKey.XyzPowerChangePointDiff);
								}
								else
									ResetRowText(m, ColumnKey.XyzPowerChangePointDiff);

								if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[m].Cells[columnIndexes[ColumnKey.XyzPowerCorrection]].Value.ToString()), out value))
									value = 0;
								dataGrid.Rows[m].Cells[columnIndexes[ColumnKey.XyzPowerCorrectionDiff]].Value = (records[m].Correction - value).ToString("+0.0 '［mm］';-0.0 '［mm］';+0.0 '［mm］'");
								if (Math.Abs(records[m].Correction - value) > 0.01)
								{
									offsetOutOfRange = true;
									ShadeRow(m, ColumnKey.CorrectionCheck);
									ColorRowText(m, ColumnKey.XyzPowerCorrectionDiff);
								}
								else
									ResetRowText(m, ColumnKey.XyzPowerCorrectionDiff);
							}
						}
					}

					// One progress step is taken per finished pass, then the grid row values are
					// refreshed.
					progressBar.PerformStep();
					UpdateRowValues(true);
				}

				if (!aborted)
				{
					// Both flags give the combined warning, a single flag gives its own warning,
					// and no flag gives the pass icon with a note that the new values barely
					// differ.
					if (ratioOutOfRange && offsetOutOfRange)
					{
						compareIcon.Image = ResourceBitmaps.WarningIcon();
						_ = MessageBox.Show(this, "変化点の割合、変化点、補正値が基準外です。\r\n先ページ下の白黒の画面を確認する必要があります。\r\nよろしければ『キャリブレーション用PCソフトへ』を押し、\r\nキャリブレーション用PCソフトで作成してください。", "計算結果", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else if (ratioOutOfRange)
					{
						compareIcon.Image = ResourceBitmaps.WarningIcon();
						_ = MessageBox.Show(this, "変化点の割合が基準外です。\r\n先ページ下の白黒の画面を確認する必要があります。\r\nよろしければ『キャリブレーション用PCソフトへ』を押し、\r\nキャリブレーション用PCソフトで作成してください。", "計算結果", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else if (offsetOutOfRange)
					{
						compareIcon.Image = ResourceBitmaps.WarningIcon();
						_ = MessageBox.Show(this, "変化点変化及び補正値が基準外です。\r\n先ページ下の白黒の画面を確認する必要があります。\r\nよろしければ『キャリブレーション用PCソフトへ』を押し、\r\nキャリブレーション用PCソフトで作成してください。", "計算結果", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else
					{
						compareIcon.Image = ResourceBitmaps.PassIcon();
						_ = MessageBox.Show(this, "指標されている値は新しい値と殆ど変わっていません。\r\nキャリブレーション用PCソフトの使用は推奨されません。\r\n先ページ下の白黒の画面は値の比較を行っています。", "計算結果", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
			}
		}

		// Runs on every path that passed the initial validation, restoring controls, overlay and
		// cursor and hiding the progress bar.
		SetControlsEnabled(true);

		ShowBusyOverlay(false, string.Empty, false);

		this.Cursor = Cursors.Default;

		this.Enabled = true;
		progressBar.Visible = false;
	}
	#endregion
}
