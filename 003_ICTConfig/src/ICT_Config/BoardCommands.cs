/*
 * Sends commands to the board over the shared AppState.Comm link and reads each reply with a fixed
 * timeout, treating a timeout or syntax error as failure; all but SendDCommand show a message box
 * when that happens. ReadDutSupportedList parses its reply into AppState.Entries, appending at
 * AppState.EntryCount. AppState also holds a comma splitter and a recursive control recolouring
 * helper.
 */
using System;

public sealed class BoardCommands
{
public BoardCommands()
{

}
/// <summary>
/// Every recognised version gives 5 and anything else gives -1, e.g. "VERSION 3.0" gives -1; a null
/// version passes the equality tests and throws at the Length check.
/// </summary>
public int GetBoardType(string version)
{
if (version == "VERSION 2.5.4")
{
return 5;
}
if (version == "VERSION 1.4" || version == "VERSION 2.0")
{
return 5;
}
else if (version.Length >= 8 && version.Substring(0, 5) == "NVRAM" && version.Substring(6, 2) == "V1")
{
// Matches any string of 8 or more characters that starts with "NVRAM" and has "V1" at index 6,
// whatever sits at index 5, e.g. "NVRAM-V1.0".
return 5;
}

else if (version == "NVRAM_V1.3")
{
return 5;
}
return -1;
}

public string GetBoardVersion()
{
AppState.Comm.SendCommand("L," + "0," + "4");
ICT_Config.clsComm.ComResp response = AppState.Comm.ReceiveData(300, 0, AppState.ReplyTerminator, true);
// Each check compares Elapsed against the same number passed first to the read call, so change both
// together. The single | evaluates both operands.
if (response.Elapsed >= 300 | response.SyntaxError)
{
System.Windows.Forms.MessageBox.Show("Board version read failed.", string.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
return string.Empty;
}
else
{
return response.Response;
}
}

public string GetDutSerialNumber()

{
AppState.Comm.SendCommand("L," + "0," + "0");
ICT_Config.clsComm.ComResp response = AppState.Comm.ReceiveData(300, 0, AppState.ReplyTerminator, true);
if (response.Elapsed >= 300 | response.SyntaxError)
{
System.Windows.Forms.MessageBox.Show("DUT Serial number read failed.", string.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
return string.Empty;
}
else
{
return response.Response;
}
}

public bool ReadDeviceInformation()
{

AppState.Comm.SendCommand("I");
// Waits up to 4500 for a terminator of "5," followed by ReplyTerminator, longer than the
// single-value reads allow.
ICT_Config.clsComm.ComResp response = AppState.Comm.ReceiveData(4500, 0, "5," + AppState.ReplyTerminator, true);
if (response.Elapsed >= 4500 | response.SyntaxError)
{
System.Windows.Forms.MessageBox.Show("Device Information read failed.", string.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
return false;
}
else
{
return true;
}
}

public bool SendDCommand(int code)
{
// Code 7 sends "D7,500"; failure is reported only through the return value.
AppState.Comm.SendCommand("D" + Convert.ToString(code) + ",500");
ICT_Config.clsComm.ComResp response = AppState.Comm.ReceiveData(500, 0, "5," + AppState.ReplyTerminator, true);
if (response.Elapsed >= 500 | response.SyntaxError)
{
return false;
}
else
{
return true;
}
}

public bool ReadDutSupportedList()
{
long index;
string[] lines = new string[200];
string[] parts = new string[500];
int quantity;
int number;
char[] lineBreaks = {
	(char)13,
	(char)10
};
AppState.Comm.SendCommand("Y");
// Here the last ReceiveData argument is false, and failure is judged by a reply shorter than 10
// characters or a syntax error, not by Elapsed.
ICT_Config.clsComm.ComResp response = AppState.Comm.ReceiveData(1200, 0, AppState.ReplyTerminator, false);
if (response.Response.Length < 10 | response.SyntaxError)
{
System.Windows.Forms.MessageBox.Show("Read DUT Supported List Failed.", string.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
return false;
}

// Splitting on CR and LF separately leaves an empty element for each CRLF; the test below skips
// those, "OK" lines and a lone character 4.
lines = response.Response.Split(lineBreaks);

for (index = 0; index < lines.Length; index++)
{
if (lines[index].Trim().Length > 0 && lines[index] != "OK" && lines[index] != Convert.ToString('\x4'))
{
// Token 0 is the number and token 1 the quantity, so "12 3" stores Number 12 and Quantity 3; a
// line is stored only if its quantity is positive.
parts = lines[index].Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
if (parts.Length < 2 || !int.TryParse(parts[1], out quantity))
{
continue;
}
if (quantity > 0 && parts.Length >= 2 && int.TryParse(parts[0].Trim(), out number))
{
// At most 21 entries are stored; EntryCount is not reset here, so a repeated call appends after
// earlier entries.
if (AppState.EntryCount < 0 || AppState.EntryCount >= AppState.Entries.Length)
{
break;
}
AppState.Entries[AppState.EntryCount].Number = number;
AppState.Entries[AppState.EntryCount].Quantity = quantity;
AppState.EntryCount += 1;
}
}
}
return true;
}
}
#region "MISCELLANEOUS Processes"
internal static class AppState
{
public static int EntryCount;
public static bool IsVerbose = default(bool);
public static int LastError;
public static string UserName;
public static string ProductName;
public static string ClientVersion;
public static ICT_Config.clsComm Comm = new ICT_Config.clsComm();
public static string ReplyTerminator = "COM1";

// form_information_entry VARIABLES
public static bool UserConfirmed = false;
public static int SelectedChoice = 0;
public static bool IsWindows = false;

/// <summary>
/// Cuts at the first comma from index 1 on: part 0 returns the text before it and any other part
/// the text after it, e.g. "A,B,C" gives "A" or "B,C"; with no comma it returns string.Empty.
/// </summary>
public static string SplitOnDelimiter(string text, int part)
{
for (int position = 1; position < text.Length; position++)
{
if (text.Substring(position, 1) == ",")
{
if (part == 0)
{
return text.Substring(0, position);
}
else
{
return text.Substring(position + 1);
}
}
}
return string.Empty;
}
public struct ConfigEntry
{
public int Number;
public string Title;
public string Detail;
public bool IsEnabled;
public int Quantity;
}

/// <summary>
/// ReadDutSupportedList sets only Number and Quantity in these slots.
/// </summary>
public static AppState.ConfigEntry[] Entries = new AppState.ConfigEntry[21];
/// <summary>
/// Only colours still equal to SystemColors.Control are changed, so colours set elsewhere survive;
/// GetType() equality matches exact classes only, so the owner of a Form subclass such as MainForm
/// is not recoloured.
/// </summary>
public static void ApplyControlColors(System.Windows.Forms.Control.ControlCollection controls)
{
// FORM FIRST
if (controls.Owner.GetType() == typeof(System.Windows.Forms.Form))
((System.Windows.Forms.Form)controls.Owner).BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
foreach (System.Windows.Forms.Control control in controls)
{
if (control.GetType() == typeof(System.Windows.Forms.TextBox) || control.GetType() == typeof(System.Windows.Forms.ComboBox) || control.GetType() == typeof(System.Windows.Forms.NumericUpDown) || control.GetType() == typeof(System.Windows.Forms.ListBox) || control.GetType() == typeof(System.Windows.Forms.ToolStripComboBox))
{
if (control.BackColor == System.Drawing.SystemColors.Control)
{
control.BackColor = System.Drawing.SystemColors.Window;
}
}
else if (control.GetType() == typeof(System.Windows.Forms.Button) || control.GetType() == typeof(System.Windows.Forms.StatusBar) || control.GetType() == typeof(System.Windows.Forms.StatusBarPanel))
{
if (control.BackColor == System.Drawing.SystemColors.Control)
{
control.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
}
}
else if (control.GetType() == typeof(System.Windows.Forms.Panel))
{
if (control.BackColor == System.Drawing.SystemColors.Control)
{
control.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
}

ApplyControlColors(control.Controls);
}
else if (control.GetType() == typeof(System.Windows.Forms.TabControl))
{
}
else if (control.GetType() == typeof(System.Windows.Forms.GroupBox))
{
if (control.BackColor == System.Drawing.SystemColors.Control)
{
control.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
}

ApplyControlColors(control.Controls);
}
// Every control with children, TabControl included, is descended into here; exceptions raised
// while doing so are swallowed.
try
{
if (control.Controls.Count > 0)
{
ApplyControlColors(control.Controls);
}
}
catch
{
}
}
}
}
#endregion
