using System.Collections.Generic;
using System.Management;

/// <summary>
/// Static, mutable settings shared by all forms; a write from one form is seen everywhere.
/// </summary>
internal static partial class AppConfig
{
	public static string SelectedPath;
	public static DataSource Session = new DataSource();
	public static int RetryCount = 0;
	public static string UserName;
	public static string HostName;
	public static string ServerAddress;
	public static int DefaultStep = 1;
	public static int TimeoutMs = 6000;
	public static string Title = string.Empty;
	public static string Subtitle = string.Empty;
	public static string Footer = string.Empty;
	/// <summary>
	/// Starts empty rather than null, so it can be enumerated at once.
	/// </summary>
	public static List<AppState.RecordItem> Items = new List<AppState.RecordItem>();
	public static float OffsetX;
	public static float OffsetY;
	public static float WidthRatio;
	public static float HeightRatio;
	public static float MarginLeft;
	public static float MarginTop;
	public static float Threshold;
	public static float Tolerance;
}
