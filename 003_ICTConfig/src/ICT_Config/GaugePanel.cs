/// <summary>
/// The panel MainForm places its gauges on; MainForm uses no member of its own.
/// </summary>
public class GaugePanel : System.Windows.Forms.Panel
{
}
