/*
 * Declares the main window and its controls. The constructor runs InitializeComponent first and
 * then sets a title that includes the product version. The form keeps one BoardCommands and
 * exposes a few controls and state fields publicly. Dispose releases the components container,
 * when one exists, before the base class disposes the form.
 */
using System.ComponentModel;
using System.Windows.Forms;

public sealed partial class MainForm : System.Windows.Forms.Form
{
/// <summary>
/// These are plain public fields with no accessors, so any code holding the form can change
/// RetryCount, IsBusy, IsConnected, StatusMessage and ScaleFactor without notification.
/// </summary>
public int RetryCount = 0;
public bool IsBusy = false;
public bool IsConnected = false;
public string StatusMessage;
public float ScaleFactor = 0;



/// <summary>
/// One BoardCommands per form; its methods send commands through the static AppState.Comm, so
/// every form shares one link.
/// </summary>
private BoardCommands boardCommands = new BoardCommands();

/// <summary>
/// KeyCode and SerialText start empty rather than null, so string operations on them do not throw
/// before they are set.
/// </summary>
public string KeyCode = string.Empty;
public string SerialText = string.Empty;

public bool AutoCheckEnabled = true;

/// <summary>
/// Mode and View are not initialised here and start at their type's default value.
/// </summary>
public MainForm.OperatingMode Mode;

public MainForm.DisplayMode View;
#region "System Event Handlers"
public MainForm()
{
// InitializeComponent must run first; the title assigned after it replaces any Text that call
// sets.
InitializeComponent();
// Application.ProductVersion comes from the assembly's version attributes, e.g. 1.2.0 gives "ICT
// CONFIGURATION TOOL 1.2.0 for RA4.9x, RA4.8x, RA4.5x".
this.Text = "ICT CONFIGURATION TOOL " + Application.ProductVersion + " for RA4.9x, RA4.8x, RA4.5x";
}
/// <summary>
/// Holds components that need disposing; it stays null unless assigned, which Dispose tests.
/// </summary>
private System.ComponentModel.IContainer components = null;
private System.Windows.Forms.Label label1;
private System.Windows.Forms.Label label2;
private System.Windows.Forms.Label label3;
private GaugePanel gaugePanel1;
private GaugePanel gaugePanel2;
private System.Windows.Forms.GroupBox groupBox1;
private System.Windows.Forms.GroupBox groupBox2;
private System.Windows.Forms.Button button1;
/// <summary>
/// MainPanel, LogoBox, BannerBox, NextButton, StatusBar, StatusLabel, InfoLabel, PrintDialog,
/// MainTabs and BackButton are public, unlike the other controls, so code outside the form can
/// change them directly.
/// </summary>
public System.Windows.Forms.Panel MainPanel;
public System.Windows.Forms.PictureBox LogoBox;
public System.Windows.Forms.PictureBox BannerBox;
private System.Windows.Forms.GroupBox groupBox3;
private GaugePanel gaugePanel3;
private GaugePanel gaugePanel4;
private GaugePanel gaugePanel5;
public System.Windows.Forms.Button NextButton;
public System.Windows.Forms.StatusStrip StatusBar;
private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
public System.Windows.Forms.ToolStripStatusLabel StatusLabel;
private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
private System.Windows.Forms.Button button2;
private System.Windows.Forms.Label label4;
private System.Windows.Forms.Label label5;
private System.Windows.Forms.Label label6;
private System.Windows.Forms.Label label7;
private System.Windows.Forms.TabPage tabPage1;
private System.Windows.Forms.PictureBox pictureBox1;
private System.Windows.Forms.TabPage tabPage2;
private System.Windows.Forms.Panel panel1;
private System.Windows.Forms.PictureBox pictureBox2;
private System.Windows.Forms.Label label8;
private System.Windows.Forms.TabPage tabPage3;
private System.Windows.Forms.Label label9;
private System.Windows.Forms.PictureBox pictureBox3;
private System.Windows.Forms.TabPage tabPage4;
private System.Windows.Forms.PictureBox pictureBox4;
private System.Windows.Forms.Label label10;
private System.Windows.Forms.TabPage tabPage5;
private System.Windows.Forms.Panel panel2;
private System.Windows.Forms.PictureBox pictureBox5;
private System.Windows.Forms.Label label11;
private System.Windows.Forms.TabPage tabPage6;
private System.Windows.Forms.PictureBox pictureBox6;
private System.Windows.Forms.Panel panel3;
private System.Windows.Forms.PictureBox pictureBox7;
private System.Windows.Forms.Label label12;
private System.Windows.Forms.TabPage tabPage7;
private System.Windows.Forms.Label label13;
private System.Windows.Forms.TabPage tabPage8;
private System.Windows.Forms.PictureBox pictureBox8;
private System.Windows.Forms.Label label14;
private System.Windows.Forms.TabPage tabPage9;
private System.Windows.Forms.Panel panel4;
private System.Windows.Forms.PictureBox pictureBox9;
private System.Windows.Forms.Label label15;
private System.Windows.Forms.TabPage tabPage10;
private System.Windows.Forms.PictureBox pictureBox10;
private System.Windows.Forms.Panel panel5;
private System.Windows.Forms.PictureBox pictureBox11;
private System.Windows.Forms.Label label16;
private System.Windows.Forms.PictureBox pictureBox12;
private System.Windows.Forms.Panel panel6;
private System.Windows.Forms.Panel panel7;
private System.Windows.Forms.Panel panel8;
private System.Windows.Forms.Panel panel9;
private System.Windows.Forms.Panel panel10;
private System.Windows.Forms.Panel panel11;
private System.Windows.Forms.Panel panel12;
private System.Windows.Forms.Panel panel13;
private System.Windows.Forms.Panel panel14;
private System.Windows.Forms.Panel panel15;
private System.Windows.Forms.Label label17;
private System.Windows.Forms.Label label18;
private System.Windows.Forms.Label label19;
private System.Windows.Forms.Label label20;
private System.Windows.Forms.Label label21;
private System.Windows.Forms.Label label22;
private System.Windows.Forms.Label label23;
private System.Windows.Forms.Label label24;
private System.Windows.Forms.Label label25;
private System.Windows.Forms.Label label26;
public System.Windows.Forms.Label InfoLabel;
public System.Windows.Forms.PrintDialog PrintDialog;
private System.Drawing.Printing.PrintDocument printDocument1;
public System.Windows.Forms.TabControl MainTabs;
private System.Windows.Forms.Label label27;
private System.Windows.Forms.Label label28;
private System.Windows.Forms.Label label29;
private System.Windows.Forms.Label label30;
private System.Windows.Forms.Label label31;
private System.Windows.Forms.Label label32;
private System.Windows.Forms.Label label33;
private System.Windows.Forms.Label label34;
private System.Windows.Forms.Label label35;
public System.Windows.Forms.Button BackButton;
#endregion
private System.Windows.Forms.TextBox textBox1;
private System.Windows.Forms.TextBox textBox2;
private System.Windows.Forms.TextBox textBox3;
/// <summary>
/// With disposing true, as when called from Dispose(), the components container is released; when
/// false, as from a finalizer, that step is skipped. base.Dispose runs in both cases, so the Form's
/// own cleanup always happens.
/// </summary>
protected override void Dispose(bool disposing)
{
if (disposing && components != null)
components.Dispose();
base.Dispose(disposing);
}
}
