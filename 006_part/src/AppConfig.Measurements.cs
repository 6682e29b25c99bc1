/// <summary>
/// The measurements of the report (ReportForm) over AppConfig.Session. Their instrument commands
/// are not named by any caller, so they send nothing and report failure as their callers check for
/// it (see README).
/// </summary>
internal static partial class AppConfig
{
	public enum DataKind
	{
		Charge0,
		Mass,
		Ionized,
		Alpha
	}

	/// <summary>The number of measurement items the instrument offers; 0 when none is known.</summary>
	public static int ItemCount()
	{
		return Items.Count;
	}

	/// <summary>Prepares the report for the main form; false when it cannot be opened.</summary>
	public static bool PrepareReport(MainForm form)
	{
		return false;
	}

	/// <summary>Measures count times the given kinds.</summary>
	public static bool Measure(ReportForm form, int count, bool flag, DataKind[] kinds)
	{
		return false;
	}

	/// <summary>Calibrates the instrument.</summary>
	public static bool Calibrate(ReportForm form, int a, bool flag)
	{
		return false;
	}

	/// <summary>A summary line: the label followed by the subtitle.</summary>
	public static string SummaryLine(string label, string subtitle)
	{
		return label + subtitle;
	}

	/// <summary>Ends a run: the session is closed.</summary>
	public static void CloseSession()
	{
		Session.Close();
	}
}
