/*
 * Runs one main window that sends commands to each entry of a shared section list in turn over a
 * device session, shows every reply, and keeps pass and error counts. MainForm_Load resets the
 * static Settings to defaults, creates and picks a data folder, reads the config, loads hub ports
 * and sections, and then decides which controls are usable. RunTransmission checks the printer and
 * log settings, walks Settings.sectionList, connecting, sending and reading for each entry, and
 * then logs and prints one overall pass or error result. MainForm_KeyUp maps function keys to
 * setting toggles that are written back at once, to the run, and to an admin mode that F12 turns
 * on, with a password if one is set. After each run and dialog, button and input-box state is
 * worked out again from Settings and the hub fiber total.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LorleRix;
using Legend_Operator_Mode;

/// <summary>
/// The form keeps only three flags of its own. Configuration, the section list and the device
/// session it talks through are all read from the static Settings, so whatever Settings holds when
/// a handler runs decides that handler's behaviour.
/// </summary>
public sealed class MainForm : Form
    {


        /// <summary>
        /// This is a value type. A copy taken from a list or array is independent, so setting
        /// Selected on the copy leaves the stored entry unchanged.
        /// </summary>
        public struct ListEntry
        {
            public string Caption;

            public bool Selected;
        }


        /// <summary>
        /// Only builds the controls. Folders, settings and button state are set up later in
        /// MainForm_Load, so nothing here depends on configuration.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set to true by every F12 press and never cleared in this class. F10 shows a refusal
        /// message instead of calling ManageButton_Click until it is true.
        /// </summary>
        private bool passwordChecked;

        /// <summary>
        /// True from the start of RunTransmission until it returns. While it is set,
        /// MainForm_FormClosing cancels every close attempt.
        /// </summary>
        private bool isRunning;

        /// <summary>
        /// Once true, MainForm_FormClosing lets every later close through without asking. It is set
        /// only after the user answers Yes, just before Application.Exit.
        /// </summary>
        private bool closeConfirmed;

        public string statusText;

        /// <summary>
        /// Used for the printer connection check, for printing to a named printer or a serial port,
        /// and for appending to the log file.
        /// </summary>
        private functions deviceService = new functions();

        /// <summary>
        /// Used for GetHubPorts at startup and for Satellites_Detect during a retry. Both take
        /// Global.Comm by ref.
        /// </summary>
        private Commands commands = new Commands();

        /// <summary>
        /// Its Hubs_GetTotalNumFibers result, together with the section count, decides whether
        /// Start, Clear and the input box become usable.
        /// </summary>
        private Hubs_Satellites hubsSatellites = new Hubs_Satellites();

        /// <summary>
        /// InitializeComponent never assigns this, so the null check in Dispose is what keeps
        /// disposal from failing.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Read-only and disabled at design time. Each run clears it and appends the replies. It is
        /// enabled at startup together with Start when a run is possible.
        /// </summary>
        private System.Windows.Forms.TextBox ResultTextBox;

        /// <summary>
        /// Shows the overall outcome: silver with the idle caption while idle or running, red after
        /// an error run, and green after a pass.
        /// </summary>
        private System.Windows.Forms.Label ResultLabel;

        public System.Windows.Forms.StatusStrip MainStatusBar;

        /// <summary>
        /// Visible only while Settings.cnsSerialize is set. RefreshStatusLabels, MainForm_Load and
        /// ConfigureButton_Click all set its visibility.
        /// </summary>
        public System.Windows.Forms.GroupBox InputGroup;

        /// <summary>
        /// With serial input on, its text is required before a run, heads the results, prefixes
        /// each log line and may be cleared after the run.
        /// </summary>
        public System.Windows.Forms.TextBox InputBox;

        /// <summary>
        /// Hidden at design time. It is shown only while admin mode is on, and its click opens the
        /// hardware dialog.
        /// </summary>
        public System.Windows.Forms.Button ManageButton;

        /// <summary>
        /// Hidden at design time like ManageButton. Its click opens the printer options dialog, and
        /// F9 calls the same handler.
        /// </summary>
        public System.Windows.Forms.Button ConfigureButton;

        public System.Windows.Forms.Label TitleLabel;

        /// <summary>
        /// Disabled at design time. It is enabled together with Start, but F7 calls its handler
        /// whatever its state.
        /// </summary>
        public System.Windows.Forms.Button ClearButton;

        /// <summary>
        /// Its Click is wired to RunTransmission. Its Enabled state is also the guard that F5 and
        /// Enter in the input box check before starting a run.
        /// </summary>
        public System.Windows.Forms.Button StartButton;

        /// <summary>
        /// Shows the current step during a run, an idle text after load and after each run, and the
        /// designer text after Clear.
        /// </summary>
        public System.Windows.Forms.Label StatusMessageLabel;

        /// <summary>
        /// The label's text is the only storage for the error count. It is parsed back to an int
        /// before each increment.
        /// </summary>
        public System.Windows.Forms.Label errorCountLabel;

        /// <summary>
        /// Holds the pass count in the same way as errorCountLabel, as text that is parsed and
        /// rewritten on each pass.
        /// </summary>
        public System.Windows.Forms.Label successCountLabel;

        public System.Windows.Forms.Label ErrorCaptionLabel;

        public System.Windows.Forms.Label SuccessCaptionLabel;

        public System.Windows.Forms.Label StatisticsLabel;

        public System.Windows.Forms.Label HeaderLabel;

        private System.Windows.Forms.GroupBox ResultGroup;

        /// <summary>
        /// RefreshStatusLabels sets its text from Settings.cnsAutoPrinting.
        /// </summary>
        public System.Windows.Forms.ToolStripStatusLabel ModeStatusLabel;

        /// <summary>
        /// RefreshStatusLabels sets its text from Settings.cnsAutoLogging.
        /// </summary>
        public System.Windows.Forms.ToolStripStatusLabel LogStatusLabel;

        /// <summary>
        /// RefreshStatusLabels sets its text from Settings.cnsSerialize.
        /// </summary>
        public System.Windows.Forms.ToolStripStatusLabel InputStatusLabel;

        /// <summary>
        /// RefreshStatusLabels sets this to the current time, formatted with a table string.
        /// </summary>
        public System.Windows.Forms.ToolStripStatusLabel TimeStatusLabel;

        /// <summary>
        /// Runs once, in a fixed order: reset settings to defaults, create and choose the data
        /// folder, read the config so that it can override the defaults, load hub ports and
        /// sections, then work out control state from the result.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // The product version is spliced into the designer title between two table strings, so
            // the title is extended rather than replaced.
            base.Text = base.Text + StringTable.cu(-154175613) + Application.ProductVersion + StringTable.cu(-154175555);
            // These defaults are set before Settings.ReadConfig() runs. An empty Settings.cnsEngineeringPassword is what lets
            // the admin buttons show without a password further down, and what lets F12 skip the
            // dialog.
            Settings.cnsAutoPrinting = false;
            Settings.cnsPrinterName = string.Empty;
            Settings.cnsPrintPass = false;
            Settings.cnsPrintFail = false;
            Settings.cnsSerialPrinter = false;
            Settings.cnsSerialPrinterPort = string.Empty;
            Settings.cnsSerialPrinterBaudRate = -1;
            Settings.cnsAutoLogging = false;
            Settings.cnsLoggingFile = string.Empty;
            Settings.cnsSerialize = false;
            Settings.cnsClearSerialOnPass = false;
            Settings.cnsClearSerialOnFail = false;
            Settings.cnsEngineeringMode = false;
            Settings.cnsEngineeringPassword = string.Empty;
            // If any folder call below throws, the catch builds the same two-level layout under
            // the per-user application data folder instead. An exception inside the catch is not
            // handled and leaves the Load handler.
            try
            {
                // Settings.isWindows picks both the base folder and the first segment. Windows
                // uses the common application data folder, and the other branch uses two fixed
                // segments.
                if (Settings.isWindows)
                {
                    Settings.cnsDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    // The parent folder is checked and created before the nested folder inside it.
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, StringTable.cu(-154175905)))))
                    {
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, StringTable.cu(-154175905))));
                    }
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, StringTable.cu(-154175905), StringTable.cu(-154175925)))))
                    {
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, StringTable.cu(-154175905), StringTable.cu(-154175925))));
                    }
                }
                else
                {
                    // Outside Windows, the base is built from two fixed segments instead of a
                    // special folder, and a different first segment is used under it.
                    Settings.cnsDataFolder = Path.Combine(StringTable.cu(-154175878), StringTable.cu(-154175886));
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, StringTable.cu(-154175892)))))
                    {
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, StringTable.cu(-154175892))));
                    }
                    // The second segment is lowercased only in this branch. The same ToLower has
                    // to be repeated wherever this path is rebuilt.
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, StringTable.cu(-154175892), StringTable.cu(-154175925).ToLower()))))
                    {
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, StringTable.cu(-154175892), StringTable.cu(-154175925).ToLower())));
                    }
                }
            }
            catch
            {
                // Falls back to the per-user application data folder. The segment names are picked
                // with the same isWindows test as the line that follows the block.
                Settings.cnsDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Created under the segments that the line after this block combines: those of the
                // non-Windows branch when Settings.isWindows is false.
                string folder = Settings.isWindows ? StringTable.cu(-154175905) : StringTable.cu(-154175892), subfolder = Settings.isWindows ? StringTable.cu(-154175925) : StringTable.cu(-154175925).ToLower();
                if (!Directory.Exists(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, folder))))
                {
                    Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, folder)));
                }
                if (!Directory.Exists(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, folder, subfolder))))
                {
                    Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Settings.cnsDataFolder, folder, subfolder)));
                }
            }
            // Settings.cnsDataFolder is narrowed to the innermost folder. The segments, including the ToLower
            // on the second one in the non-Windows case, must stay identical to those used when the
            // folders were created above.
            Settings.cnsDataFolder = Settings.isWindows ? Path.Combine(Settings.cnsDataFolder, StringTable.cu(-154175905), StringTable.cu(-154175925)) : Path.Combine(Settings.cnsDataFolder, StringTable.cu(-154175892), StringTable.cu(-154175925).ToLower());

            // Load Settings File
            Settings.ReadConfig();
            // Load TargetDevice File
            Settings.sectionList.Clear();
            // Global.Comm is passed by ref, so GetHubPorts may replace the instance itself. Any
            // reference to Global.Comm taken before this line may become stale.
            commands.GetHubPorts(ref Legend_Operator_Mode.Global.Comm, true);
            // Reads sections from the innermost folder chosen above. It runs after the list is
            // cleared and after GetHubPorts, so the readiness check below sees both.
            Settings.LoadSections(Settings.cnsDataFolder);
            // This first pass shows or hides the input area from Settings.cnsSerialize but always
            // leaves the box disabled. The readiness block below enables it only when a run is
            // possible.
            if (Settings.cnsSerialize)
            {
                this.InputBox.Visible = true;
                this.InputBox.Enabled = false;
                this.InputGroup.Visible = true;
            }
            else
            {
                this.InputBox.Visible = false;
                this.InputBox.Enabled = false;
                this.InputGroup.Visible = false;
            }
            // Stays true unless the readiness check below succeeds. It then decides whether the
            // admin buttons appear without a password.
            var notReady = true;
            // Start and Clear become usable only when Settings.sectionList has entries and hubsSatellites.Hubs_GetTotalNumFibers()
            // is positive. Otherwise they keep their disabled designer state.
            if (Settings.sectionList.Count > 0 && hubsSatellites.Hubs_GetTotalNumFibers() > 0)
            {
                notReady = false;
                // The results box is enabled together with Start and Clear here.
                // ManageButton_Click later switches the same controls together.
                this.ClearButton.Enabled = true;
                this.StartButton.Enabled = true;
                this.ResultTextBox.Enabled = true;
                if (Settings.cnsSerialize)
                {
                    this.InputBox.Visible = true;
                    this.InputBox.Enabled = true;
                    this.InputGroup.Visible = true;
                }
                else
                {
                    this.InputBox.Visible = false;
                    this.InputBox.Enabled = false;
                    this.InputGroup.Visible = false;
                }
            }
            // The admin buttons appear without any password only when the form is not ready to run
            // and no password is set. Settings.cnsEngineeringMode is then set so the click handlers accept them.
            if (notReady && Settings.cnsEngineeringPassword.Length == 0)
            {
                this.ManageButton.Visible = true;
                this.ConfigureButton.Visible = true;
                Settings.cnsEngineeringMode = true;
            }
            else
            {
                // When ready, or when a password is set, the admin buttons stay hidden until F12
                // turns admin mode on.
                this.ManageButton.Visible = false;
                this.ConfigureButton.Visible = false;
            }
            // Status
            RefreshStatusLabels();
            // This idle text is the same one restored after every run.
            this.StatusMessageLabel.Text = StringTable.cu(-154175976);
            // KeyPreview lets the form's KeyUp see function keys even while a child control has
            // focus.
            KeyPreview = true;

            // On Windows, the designer colours are kept and Settings.ApplyColors is not called.
            if (Settings.isWindows == false)
            {
                // The grey background is applied only when Settings.isWindows is false, and it is set
                // before Settings.ApplyColors(this.Controls) runs on the controls.
                this.BackColor = Color.FromArgb(240, 240, 240);
                this.ResultGroup.BackColor = Color.FromArgb(240, 240, 240);
                this.InputGroup.BackColor = Color.FromArgb(240, 240, 240);
                Settings.ApplyColors(this.Controls);
            }
        }

        /// <summary>
        /// Every close passes through here, including Escape, the title-bar button and the second
        /// raise caused by Application.Exit below. A refused close sets e.Cancel and shows nothing.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (closeConfirmed)
                return;
            // Closing is refused while a run is active, or while the form is disabled behind a
            // settings or admin dialog.
            if (isRunning || Enabled == false)
            {
                e.Cancel = true;
                return;
            }
            closeConfirmed = false;
            // A No keeps the form open, and closeConfirmed stays false, so the next attempt asks
            // again.
            if (MessageBox.Show(StringTable.cu(-154175989), StringTable.cu(-154175968), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
            // The flag is set before Application.Exit. Exit raises FormClosing again, and that
            // second call must return at once instead of asking a second time.
            closeConfirmed = true;
            Application.Exit();
        }

        private void MainForm_HelpRequested(object sender, HelpEventArgs e)
        {
            KeyPreview = false;
            frmHelp helpForm = new frmHelp();
            helpForm.ShowDialog(this);
            KeyPreview = true;
        }

        /// <summary>
        /// Receives keys for the whole form because KeyPreview is on. RunTransmission and the help
        /// path turn it off, so these keys are ignored during a run or while help is open. Each
        /// toggle key changes a shared setting, refreshes the status bar and writes the config
        /// straight away.
        /// </summary>
        private void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Goes through MainForm_FormClosing, so Escape still asks for confirmation and is
                // refused while a run is active.
                Close();
            }
            else if (e.KeyCode == Keys.F1)
            {
                // Help opens modally, and the finally disposes it even if ShowDialog throws.
                frmHelp helpForm = new frmHelp();
                try
                {
                    helpForm.ShowDialog(this);
                }
                finally
                {
                    helpForm.Dispose();
                }
            }
            else if (e.KeyCode == Keys.F2)
            {
                if (Settings.cnsAutoPrinting == false)
                {
                    Settings.cnsAutoPrinting = true;
                }
                else
                {
                    Settings.cnsAutoPrinting = false;
                }
                RefreshStatusLabels();
                // Written straight after the status bar shows the new state, so the change is
                // stored without opening the options dialog.
                Settings.WriteConfig();
            }
            else if (e.KeyCode == Keys.F3)
            {
                // Only the flag changes here. Whether a log file name is set is checked when a run
                // starts.
                if (Settings.cnsAutoLogging == false)
                {
                    Settings.cnsAutoLogging = true;
                }
                else
                {
                    Settings.cnsAutoLogging = false;
                }
                RefreshStatusLabels();
                Settings.WriteConfig();
            }
            else if (e.KeyCode == Keys.F4)
            {
                // Turning serial input on here only changes visibility through
                // RefreshStatusLabels. The input box's Enabled state stays as it was.
                if (Settings.cnsSerialize == false)
                    Settings.cnsSerialize = true;
                else
                    Settings.cnsSerialize = false;
                RefreshStatusLabels();
                Settings.WriteConfig();
            }
            else if (e.KeyCode == Keys.F5)
            {
                // Like Enter in the input box, F5 starts a run only while Start is enabled.
                if (StartButton.Enabled)
                    RunTransmission(sender, e);
            }
            else if (e.KeyCode == Keys.F7)
            {
                // Called without any check, so F7 also clears the screen and counters while the
                // Clear button is disabled.
                ClearButton_Click(sender, e);
            }
            else if (e.KeyCode == Keys.F9)
            {
                // ConfigureButton_Click refuses by itself when admin mode is off, so F9 needs no
                // guard here.
                ConfigureButton_Click(sender, e);
            }
            else if (e.KeyCode == Keys.F10)
            {
                // passwordChecked becomes true after any F12 press, whatever the outcome.
                // ManageButton_Click checks Settings.cnsEngineeringMode again itself.
                if (passwordChecked == true)
                {
                    ManageButton_Click(sender, e);
                }
                else
                {
                    // Shows the same message that ManageButton_Click shows when admin mode is off.
                    MessageBox.Show(StringTable.cu(-154175780), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else if (e.KeyCode == Keys.F12)
            {
                // パスワード認証
                if (Settings.cnsEngineeringMode == true)
                {
                    // Pressing F12 while Settings.cnsEngineeringMode is set turns it off again, and the buttons
                    // are hidden below.
                    Settings.cnsEngineeringMode = false;
                }
                else if (Settings.cnsEngineeringPassword.Length > 0)
                {
                    // The dialog appears only when admin mode is off and a password is configured.
                    frmInputBox passwordDialog = new frmInputBox();
                    try
                    {
                        passwordDialog.ShowDialog();
                        // This is an exact, case-sensitive string comparison. A dialog closed
                        // without entry compares whatever passwordDialog.password holds.
                        if (Settings.cnsEngineeringPassword == passwordDialog.password)
                        {
                            Settings.cnsEngineeringMode = true;
                        }
                        else
                        {
                            Settings.cnsEngineeringMode = false;
                        }
                    }
                    finally
                    {
                        passwordDialog.Dispose();
                    }
                }
                else
                {
                    // With no password configured, F12 grants access without showing the dialog.
                    Settings.cnsEngineeringMode = true; // 未設定の時は認証しない。
                }
                // After every F12 press, both admin buttons follow the final value of admin mode,
                // whichever branch set it.
                this.ManageButton.Visible = Settings.cnsEngineeringMode;
                this.ConfigureButton.Visible = Settings.cnsEngineeringMode;
                this.passwordChecked = true;
            }
        }

        /// <summary>
        /// Performs one run: validate, then for each section connect, send two commands and read
        /// the replies, then record one overall pass or error. It blocks the UI thread throughout,
        /// and every early exit must clear isRunning and leave the controls usable.
        /// </summary>
        public void RunTransmission(object sender, EventArgs e)
        {
            // Set before validation. Each early return before the try clears it again by hand,
            // because only the returns inside the try reach the finally.
            this.isRunning = true;
            // 監視対象なしで終了
            if (Settings.sectionList.Count == 0)
            {
                MessageBox.Show(StringTable.cu(-154175745), StringTable.cu(-154175872), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.isRunning = false;
                return;
            }
            // The blank-input check applies only with serial input on. Otherwise the input box is
            // ignored for the whole run.
            if (Settings.cnsSerialize)
            {
                // Input that is only whitespace counts as empty and stops the run before any
                // target is contacted.
                if (InputBox.Text.Trim().Length == 0)
                {
                    MessageBox.Show(StringTable.cu(-154175810), StringTable.cu(-154176171), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    this.InputBox.Focus();
                    this.isRunning = false;
                    return;
                }
            }

            // All printer checks run before any section is contacted, so a missing printer or port
            // stops the run with nothing sent.
            if (Settings.cnsAutoPrinting)
            {
                if (Settings.cnsSerialPrinter)
                {
                    // A result of -1 for Settings.cnsSerialPrinterPort stops the run before the port is opened.
                    if (Settings.deviceSession.FindPortIndex(Settings.cnsSerialPrinterPort) == -1)
                    {
                        // The message shows the configured port name between two table strings.
                        MessageBox.Show(StringTable.cu(-154176129) + Settings.cnsSerialPrinterPort + StringTable.cu(-154176246), StringTable.cu(-154176193), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.isRunning = false;
                        return;
                    }
                    // A separate session opens the printer port with the configured baud rate only
                    // to prove that it opens, then closes it. Settings.deviceSession stays
                    // reserved for the sections.
                    var session = new DeviceSession();
                    session.RefreshPortList();
                    if (session.TryConnectByName(Settings.cnsSerialPrinterPort, Settings.cnsSerialPrinterBaudRate) == false)
                    {
                        MessageBox.Show(StringTable.cu(-154176220), StringTable.cu(-154176098), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.isRunning = false;
                        return;
                    }
                    session.ClosePort();
                }
                else
                {
                    // An empty printer name is rejected before the connection check is tried.
                    if (Settings.cnsPrinterName.Length == 0)
                    {
                        MessageBox.Show(StringTable.cu(-154176121), StringTable.cu(-154176094), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.isRunning = false;
                        return;
                    }
                    else if (deviceService.CheckPrinterConnected(Settings.cnsPrinterName) == false)
                    {
                        MessageBox.Show(StringTable.cu(-154176435), StringTable.cu(-154176098), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.isRunning = false;
                        return;
                    }
                }
            }
            if (Settings.cnsAutoLogging)
            {
                // Only an empty file name stops the run. The file itself is not opened or checked
                // here.
                if (Settings.cnsLoggingFile == string.Empty)
                {
                    MessageBox.Show(StringTable.cu(-154176512), StringTable.cu(-154176290), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.isRunning = false;
                    return;
                }
            }
            // These controls are disabled before DoEvents, so pumped clicks cannot reach them.
            this.StartButton.Enabled = false;
            this.ClearButton.Enabled = false;
            this.ConfigureButton.Enabled = false;
            this.InputBox.Enabled = false;
            this.ManageButton.Enabled = false;
            this.ResultTextBox.Cursor = Cursors.WaitCursor;
            Cursor = Cursors.WaitCursor;
            // KeyPreview is turned off so function keys cannot start a second run or open dialogs
            // while this one is in progress.
            KeyPreview = false;
            // The result area is reset to the idle caption and silver, so a previous pass or error
            // is not shown during the run.
            this.ResultLabel.Text = StringTable.cu(-154176258);
            this.ResultLabel.BackColor = Color.Silver;
            this.ResultTextBox.Text = string.Empty;
            // DoEvents repaints the cleared result and the wait cursor before the blocking loop.
            // It also pumps queued input, which is why buttons and KeyPreview are disabled first.
            Application.DoEvents();
            try
            {
                // Becomes true when any section's reply contains either error marker, and stays
                // true for the rest of the run.
                bool hasError = false;
                // Collects each section's cleaned reply, one per line. Only the error path writes
                // it to the log or prints it.
                var charData = string.Empty;
                if (Settings.cnsSerialize)
                {
                    // When Settings.cnsSerialize is set, the output starts with the entered text and the
                    // targets' replies follow on later lines.
                    this.ResultTextBox.Text = StringTable.cu(-154176265) + this.InputBox.Text + Environment.NewLine;
                }
                // Sections are visited in list order. A failing exchange throws and skips all
                // remaining sections.
                int index = 0;
                while (index < Settings.sectionList.Count)
                {
                    // The progress text shows the section's port between two table strings.
                    this.StatusMessageLabel.Text = StringTable.cu(-154176286) + Settings.sectionList[index].port + StringTable.cu(-154176370);
                    // Connect
                    if (Settings.deviceSession.TryConnectByName(Settings.sectionList[index].port, 0) == false)
                    {
                        // A connection failure ends the run without counting a pass or an error
                        // and without logging or printing anything.
                        MessageBox.Show(StringTable.cu(-154176328), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        this.StartButton.Enabled = true;
                        this.ClearButton.Enabled = true;
                        this.ConfigureButton.Enabled = true;
                        this.InputBox.Enabled = true;
                        this.ManageButton.Enabled = true;
                        this.ResultTextBox.Cursor = Cursors.Default;
                        Cursor = Cursors.Default;
                        KeyPreview = true;
                        this.StatusMessageLabel.Text = StringTable.cu(-154175976);
                        this.isRunning = false;
                        return;
                    }
                    this.StatusMessageLabel.Text = StringTable.cu(-154178734);
                    // First exchange: a short read with true as the last argument. A timeout or
                    // IsComplete aborts the whole run through the catch below.
                    Settings.deviceSession.SendCommand(StringTable.cu(-154178697));
                    DeviceSession.Response response = Settings.deviceSession.ReadResponse(300, 0, StringTable.cu(-154174669), true);
                    // The single | evaluates both operands. The step fails when response.ElapsedMs
                    // reaches the 300 passed to ReadResponse, or when response.IsComplete is set.
                    if (response.ElapsedMs >= 300 | response.IsComplete)
                    {
                        throw new InvalidOperationException(StringTable.cu(-154178714));
                    }

                    this.StatusMessageLabel.Text = StringTable.cu(-154178761);
                    Settings.deviceSession.SendCommand(StringTable.cu(-154178608));
                    // The second read allows 50000 and passes false as the last argument. The
                    // retry below repeats the command with true instead.
                    response = Settings.deviceSession.ReadResponse(50000, 0, StringTable.cu(-154174648), false);
                    // The response.ElapsedMs limit is tested before response.IsComplete, so a reply that meets
                    // both conditions reports the first message without the reply text.
                    if (response.ElapsedMs >= 50000)
                    {
                        throw new InvalidOperationException(StringTable.cu(-154178622));
                    }
                    else if (response.IsComplete)
                    {
                        // Only this message appends the reply text. The other failure messages
                        // carry a table string alone.
                        throw new InvalidOperationException(StringTable.cu(-154178686) + response.Text);
                    }
                    else
                    {
                        // Only a match that starts at position 2 or later triggers the retry. A
                        // marker found at index 0 or 1 gives a result of 0 or 1, which is not
                        // greater than 1, so the first reply is kept as it is.
                        if (response.Text.IndexOf(StringTable.cu(-154179006)) > 1)
                        {
                            // Satellites_Detect runs before the command is resent, and it takes
                            // Global.Comm by ref, so it may replace that instance too.
                            this.commands.Satellites_Detect(ref Legend_Operator_Mode.Global.Comm);
                            this.StatusMessageLabel.Text = StringTable.cu(-154178761);
                            Settings.deviceSession.SendCommand(StringTable.cu(-154178608));
                            // The retry result replaces response. Unlike the first request, it
                            // passes true as the last argument, so both the error check and the
                            // text output below use the retried reply.
                            response = Settings.deviceSession.ReadResponse(50000, 0, StringTable.cu(-154174648), true);
                            if ((response.ElapsedMs >= 50000 | response.IsComplete))
                            {
                                throw new InvalidOperationException(StringTable.cu(-154178714));
                            }
                        }

                        // Either marker string marks the run as an error. hasError is never reset
                        // inside the loop, so one flagged target makes the whole run count as a
                        // single error.
                        if (response.Text.IndexOf(StringTable.cu(-154178968)) != -1 | response.Text.IndexOf(StringTable.cu(-154178973)) != -1)
                        {
                            hasError = true;
                            // The error line puts the section's SN between two table strings,
                            // above that section's reply.
                            this.ResultTextBox.Text = this.ResultTextBox.Text + StringTable.cu(-154179041) + Settings.sectionList[index].SN + StringTable.cu(-154179014) + Environment.NewLine;
                        }

                        // The same cleaned reply goes to the screen and to charData. Only charData
                        // is passed on to the log, the port or the printer.
                        this.ResultTextBox.Text = this.ResultTextBox.Text + response.Text.Replace(StringTable.cu(-154174142), string.Empty) + Environment.NewLine;
                        charData = charData + response.Text.Replace(StringTable.cu(-154174142), string.Empty) + Environment.NewLine;
                        // Logoff
                        Settings.deviceSession.ClosePort();
                    }
                    // index advances only after the port is closed. A step that throws leaves
                    // index at the failing section.
                    index += 1;
                }
                // The outcome is decided after every target has replied. Output is chosen by
                // Settings.cnsAutoPrinting together with Settings.cnsPrintFail for errors, or Settings.cnsPrintPass for successes.
                if (hasError)
                {
                    // Status, result label and counter are updated only when the loop finishes
                    // without throwing.
                    this.StatusMessageLabel.Text = StringTable.cu(-154179039);
                    // This uses the same string as the first marker searched for above.
                    this.ResultLabel.Text = StringTable.cu(-154178968);
                    this.ResultLabel.BackColor = Color.Red;
                    // The counter is kept only as label text and parsed back on each update, so
                    // "4" becomes "5". Non-numeric text makes Convert throw, and that is caught by
                    // the handler below.
                    this.errorCountLabel.Text = Convert.ToString(Convert.ToInt32(this.errorCountLabel.Text) + 1);

                    // With serial input on, every log entry starts with the entered text and a
                    // separator. Otherwise it starts with nothing.
                    var prefix = string.Empty;
                    if (Settings.cnsSerialize)
                    {
                        prefix = this.InputBox.Text + StringTable.cu(-154178868);
                    }
                    else
                    {
                        prefix = string.Empty;
                    }
                    if (Settings.cnsAutoLogging)
                    {
                        // The error log entry holds the prefix, a label, the timestamp, a newline
                        // and then every collected reply.
                        deviceService.AddLineToDebugFile(Settings.cnsLoggingFile, prefix + StringTable.cu(-154178876) + DateTime.Now + Environment.NewLine + charData);
                    }

                    // Settings.cnsSerialPrinter takes the port route over the printer. The printer is checked
                    // again at send time, and if it fails the check, printing is skipped without a
                    // message.
                    if (Settings.cnsAutoPrinting & Settings.cnsPrintFail)
                    {
                        if (Settings.cnsSerialPrinter)
                        {
                            // Serial output wraps the replies between a header with the timestamp
                            // and a trailer string. The port was already opened once during
                            // validation.
                            deviceService.PrintDataSerial(StringTable.cu(-154178832) + DateTime.Now + StringTable.cu(-154173783) + charData + StringTable.cu(-154178846), Settings.cnsSerialPrinterPort, Settings.cnsSerialPrinterBaudRate);
                        }
                        else if (Settings.cnsPrinterName.Length > 0)
                        {
                            if (deviceService.CheckPrinterConnected(Settings.cnsPrinterName))
                            {
                                // Printer output has the same header and replies as the serial
                                // output, but no trailer string.
                                deviceService.PrintData(StringTable.cu(-154178832) + DateTime.Now + StringTable.cu(-154173783) + charData, Settings.cnsPrinterName);
                            }
                        }
                    }
                    // Settings.cnsClearSerialOnFail clears the input after an error run, and Settings.cnsClearSerialOnPass does the
                    // same after a good one.
                    if (Settings.cnsClearSerialOnFail)
                    {
                        this.InputBox.Text = string.Empty;
                    }
                }
                else
                {
                    // The pass path mirrors the error path, but its log entry and printout carry
                    // only a timestamp line and no replies.
                    this.StatusMessageLabel.Text = StringTable.cu(-154178915);
                    this.ResultLabel.Text = StringTable.cu(-154178937);
                    this.ResultLabel.BackColor = Color.FromArgb(0, 192, 0);
                    // Uses the same text round trip as the error counter: parsed, incremented by
                    // one, written back.
                    this.successCountLabel.Text = Convert.ToString(Convert.ToInt32(this.successCountLabel.Text) + 1);
                    var prefix = string.Empty;
                    if (Settings.cnsSerialize)
                    {
                        prefix = this.InputBox.Text + StringTable.cu(-154178868);
                    }
                    else
                    {
                        prefix = string.Empty;
                    }
                    if (Settings.cnsAutoLogging)
                    {
                        // The pass log entry has no trailing newline and no reply text, unlike the
                        // error entry.
                        deviceService.AddLineToDebugFile(Settings.cnsLoggingFile, prefix + StringTable.cu(-154178894) + DateTime.Now);
                    }

                    if (Settings.cnsAutoPrinting & Settings.cnsPrintPass)
                    {
                        if (Settings.cnsSerialPrinter)
                        {
                            // The serial pass line ends with its own table string, while the
                            // printer line below ends with the same string the result label shows
                            // on a pass.
                            deviceService.PrintDataSerial(StringTable.cu(-154178832) + DateTime.Now + StringTable.cu(-154178898), Settings.cnsSerialPrinterPort, Settings.cnsSerialPrinterBaudRate);
                        }
                        else if (Settings.cnsPrinterName.Length > 0)
                        {
                            if (deviceService.CheckPrinterConnected(Settings.cnsPrinterName))
                            {
                                deviceService.PrintData(StringTable.cu(-154178832) + DateTime.Now + StringTable.cu(-154178937), Settings.cnsPrinterName);
                            }
                        }
                    }
                    if (Settings.cnsClearSerialOnPass)
                    {
                        this.InputBox.Text = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                // Settings.deviceSession.ClosePort() is called Settings.sectionList.Count times, whatever index the failure
                // happened at. On this path no counter is incremented and nothing is logged, sent
                // or printed.
                int index = 0;
                while (index < Settings.sectionList.Count)
                {
                    // Logoff
                    Settings.deviceSession.ClosePort();
                    index += 1;
                }
                // The exception message is shown as it is. The result label stays silver because
                // it was reset before the loop.
                MessageBox.Show(ex.Message, StringTable.cu(-154179235), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                // This restore runs on every exit from the try, including the early return inside
                // the loop.
                this.StartButton.Enabled = true;
                this.ClearButton.Enabled = true;
                this.ConfigureButton.Enabled = true;
                this.InputBox.Enabled = true;
                this.ManageButton.Enabled = true;
                this.ResultTextBox.Cursor = Cursors.Default;
                Cursor = Cursors.Default;
                KeyPreview = true;
                this.StatusMessageLabel.Text = StringTable.cu(-154175976);
                this.isRunning = false;
            }
            // Focus goes back to the input box for the next entry when serial input is on, and to
            // Start otherwise.
            if (Settings.cnsSerialize)
            {
                this.InputBox.Focus();
            }
            else
            {
                this.StartButton.Focus();
            }
            // isRunning is cleared here as well as in the finally block.
            this.isRunning = false;
        }

        /// <summary>
        /// Opens the options dialog only in admin mode. Afterwards it works out button and input
        /// state again from the current Settings and fiber total, then refreshes the status bar.
        /// </summary>
        private void ConfigureButton_Click(object sender, EventArgs e)
        {
            // The dialog is created before the mode check, so the refusal path disposes it as
            // well.
            PrinterOptionsForm printerOptionsForm = new PrinterOptionsForm();
            if (Settings.cnsEngineeringMode == false)
            {
                printerOptionsForm.Dispose();
                MessageBox.Show(StringTable.cu(-154179250), StringTable.cu(-154179231), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Disabling the form makes FormClosing refuse to close while the dialog is open.
            // DoEvents and the short sleep give the wait cursor a chance to show first.
            Enabled = false;
            // The wait cursor stays on while the modal dialog is open and is reset once it closes.
            Cursor = Cursors.WaitCursor;
            Application.DoEvents();
            Thread.Sleep(10);
            printerOptionsForm.ShowDialog();
            printerOptionsForm.Dispose();
            Enabled = true;
            Cursor = Cursors.Default;

            // With no sections, Start, Clear and the input box keep the state they had before the
            // dialog.
            if (Settings.sectionList.Count > 0)
            {
                if (hubsSatellites.Hubs_GetTotalNumFibers() > 0)
                {
                    // Unlike startup, this path does not enable the results box.
                    this.ClearButton.Enabled = true;
                    this.StartButton.Enabled = true;
                    if (Settings.cnsSerialize == true)
                    {
                        this.InputBox.Visible = true;
                        this.InputBox.Enabled = true;
                        this.InputGroup.Visible = true;
                    }
                    else
                    {
                        this.InputBox.Visible = false;
                        this.InputBox.Enabled = false;
                        this.InputGroup.Visible = false;
                    }
                }
                // When hubsSatellites.Hubs_GetTotalNumFibers() is not positive, the input box stays visible if Settings.cnsSerialize
                // is set but cannot be typed in.
                if (hubsSatellites.Hubs_GetTotalNumFibers() <= 0)
                {
                    if (Settings.cnsSerialize == true)
                    {
                        this.InputBox.Visible = true;
                        this.InputBox.Enabled = false;
                        this.InputGroup.Visible = true;
                    }
                    else
                    {
                        this.InputBox.Visible = false;
                        this.InputBox.Enabled = false;
                        this.InputGroup.Visible = false;
                    }
                }
            }
            // Called last, so the input area's visibility finally follows Settings.cnsSerialize
            // whichever branch ran above.
            RefreshStatusLabels();
        }

        /// <summary>
        /// Besides the texts, this also shows or hides the input area from Settings.cnsSerialize, so calling
        /// it overrides visibility set elsewhere.
        /// </summary>
        internal void RefreshStatusLabels()
        {
            // Each of the three flags picks one of two table strings for its label. The first
            // choice of each pair is the one used when the flag is set.
            if (Settings.cnsAutoPrinting == true)
            {
                ModeStatusLabel.Text = StringTable.cu(-154179303);
            }
            else
            {
                ModeStatusLabel.Text = StringTable.cu(-154179317);
            }
            if (Settings.cnsAutoLogging == true)
            {
                LogStatusLabel.Text = StringTable.cu(-154179266);
            }
            else
            {
                LogStatusLabel.Text = StringTable.cu(-154179281);
            }
            if (Settings.cnsSerialize == true)
            {
                InputStatusLabel.Text = StringTable.cu(-154179119);
                this.InputGroup.Visible = true;
                this.InputBox.Visible = true;
            }
            else
            {
                InputStatusLabel.Text = StringTable.cu(-154179132);
                this.InputGroup.Visible = false;
                this.InputBox.Visible = false;
            }
            // The time is stamped only when this method is called. It does not tick on its own.
            TimeStatusLabel.Text = DateTime.Now.ToString(StringTable.cu(-154179096));
        }

        /// <summary>
        /// Opens the hardware dialog only in admin mode. Afterwards Start, Clear, the input box and
        /// the results box are enabled or disabled together from the fiber total.
        /// </summary>
        private void ManageButton_Click(object sender, EventArgs e)
        {
            frmHardware hardwareDialog = new frmHardware();
            if (Settings.cnsEngineeringMode == false)
            {
                hardwareDialog.Dispose();
                MessageBox.Show(StringTable.cu(-154175780), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Unlike ConfigureButton_Click, no wait cursor is set before the dialog, although the
            // cursor is reset to the default afterwards.
            Enabled = false;
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
            hardwareDialog.ShowDialog();
            hardwareDialog.Dispose();
            // Unlike startup, this re-enables Start using hubsSatellites.Hubs_GetTotalNumFibers() alone, without checking
            // Settings.sectionList.Count.
            if (hubsSatellites.Hubs_GetTotalNumFibers() > 0)
            {
                this.ClearButton.Enabled = true;
                this.StartButton.Enabled = true;
                this.InputBox.Enabled = true;
                this.ResultTextBox.Enabled = true;
            }
            else
            {
                // A zero or negative total disables all four controls, even when sections are
                // loaded.
                this.ClearButton.Enabled = false;
                this.StartButton.Enabled = false;
                this.InputBox.Enabled = false;
                this.ResultTextBox.Enabled = false;
            }
            // The form is enabled again only after the four controls have been set.
            Enabled = true;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Fires for each character typed into the input box. Keys.Return has the value 13, the
        /// carriage-return character that Enter produces.
        /// </summary>
        private void InputBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The single & evaluates all three conditions. Enter starts a run only with non-blank
            // input and Start enabled, so it is ignored while a run holds Start disabled.
            if (e.KeyChar == (char)Keys.Return & InputBox.Text.Trim().Length > 0 & StartButton.Enabled)
            {
                RunTransmission(sender, e);
            }
        }

        private void ClearButton_Click(object sender, EventArgs e)
        {
            // The form is disabled only while the resets below run. Settings and the section list
            // are not touched.
            this.Enabled = false;
            this.ResultTextBox.Clear();
            // The input text is cleared even while the input area is hidden.
            this.InputBox.Text = string.Empty;
            this.ResultLabel.BackColor = Color.Silver;
            this.ResultLabel.Text = StringTable.cu(-154176258);
            // Both counters go back to the same text the designer gives them, which the next run
            // parses as a number.
            this.successCountLabel.Text = StringTable.cu(-154174796);
            this.errorCountLabel.Text = StringTable.cu(-154174796);
            // Uses the designer's initial status text, not the idle text that load and each run
            // set.
            this.StatusMessageLabel.Text = StringTable.cu(-154179104);
            this.Enabled = true;
            this.StartButton.Focus();
        }

        /// <summary>
        /// Disposes owned components only when disposing is true, then always calls the base form's
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control and sets its layout and design-time state: Start, Clear and the
        /// results box disabled, the input area and admin buttons hidden, and both counters holding
        /// the same table string. It wires Click, KeyPress, Load, FormClosing and KeyUp, and
        /// suspends layout until all children have been added.
        /// </summary>
        public void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager res = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.ResultTextBox = new System.Windows.Forms.TextBox();
            this.ResultLabel = new System.Windows.Forms.Label();
            this.MainStatusBar = new System.Windows.Forms.StatusStrip();
            this.ModeStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.LogStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.InputStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.TimeStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.InputGroup = new System.Windows.Forms.GroupBox();
            this.InputBox = new System.Windows.Forms.TextBox();
            this.ManageButton = new System.Windows.Forms.Button();
            this.ConfigureButton = new System.Windows.Forms.Button();
            this.TitleLabel = new System.Windows.Forms.Label();
            this.ClearButton = new System.Windows.Forms.Button();
            this.StartButton = new System.Windows.Forms.Button();
            this.StatusMessageLabel = new System.Windows.Forms.Label();
            this.ResultGroup = new System.Windows.Forms.GroupBox();
            this.errorCountLabel = new System.Windows.Forms.Label();
            this.successCountLabel = new System.Windows.Forms.Label();
            this.ErrorCaptionLabel = new System.Windows.Forms.Label();
            this.SuccessCaptionLabel = new System.Windows.Forms.Label();
            this.StatisticsLabel = new System.Windows.Forms.Label();
            this.HeaderLabel = new System.Windows.Forms.Label();
            this.MainStatusBar.SuspendLayout();
            this.InputGroup.SuspendLayout();
            this.ResultGroup.SuspendLayout();
            SuspendLayout();
            // 
            // ResultTextBox
            // 
            this.ResultTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.ResultTextBox.BackColor = System.Drawing.Color.White;
            this.ResultTextBox.Enabled = false;
            this.ResultTextBox.Font = new System.Drawing.Font(StringTable.cu(-154179170), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ResultTextBox.Location = new System.Drawing.Point(12, 28);
            this.ResultTextBox.Multiline = true;
            this.ResultTextBox.Name = StringTable.cu(-154179200);
            this.ResultTextBox.ReadOnly = true;
            this.ResultTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ResultTextBox.Size = new System.Drawing.Size(370, 307);
            this.ResultTextBox.TabIndex = 3;
            // 
            // ResultLabel
            // 
            this.ResultLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ResultLabel.BackColor = System.Drawing.Color.Silver;
            this.ResultLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ResultLabel.Font = new System.Drawing.Font(StringTable.cu(-154179139), 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ResultLabel.ForeColor = System.Drawing.Color.White;
            this.ResultLabel.Location = new System.Drawing.Point(399, 29);
            this.ResultLabel.Name = StringTable.cu(-154179496);
            this.ResultLabel.Size = new System.Drawing.Size(120, 71);
            this.ResultLabel.TabIndex = 52;
            this.ResultLabel.Text = StringTable.cu(-154176258);
            this.ResultLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MainStatusBar
            // 
            this.MainStatusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.ModeStatusLabel, this.LogStatusLabel, this.InputStatusLabel, this.TimeStatusLabel });
            this.MainStatusBar.Location = new System.Drawing.Point(0, 351);
            this.MainStatusBar.Name = StringTable.cu(-154179512);
            this.MainStatusBar.Size = new System.Drawing.Size(666, 24);
            this.MainStatusBar.TabIndex = 51;
            this.MainStatusBar.Text = StringTable.cu(-154179512);
            // 
            // ModeStatusLabel
            // 
            this.ModeStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.ModeStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ModeStatusLabel.Name = StringTable.cu(-154179461);
            this.ModeStatusLabel.Size = new System.Drawing.Size(162, 19);
            this.ModeStatusLabel.Spring = true;
            this.ModeStatusLabel.Text = StringTable.cu(-154179317);
            // 
            // LogStatusLabel
            // 
            this.LogStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.LogStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.LogStatusLabel.Name = StringTable.cu(-154179485);
            this.LogStatusLabel.Size = new System.Drawing.Size(162, 19);
            this.LogStatusLabel.Spring = true;
            this.LogStatusLabel.Text = StringTable.cu(-154179281);
            // 
            // InputStatusLabel
            // 
            this.InputStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.InputStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.InputStatusLabel.Name = StringTable.cu(-154179574);
            this.InputStatusLabel.Size = new System.Drawing.Size(162, 19);
            this.InputStatusLabel.Spring = true;
            this.InputStatusLabel.Text = StringTable.cu(-154179132);
            // 
            // TimeStatusLabel
            // 
            this.TimeStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.TimeStatusLabel.Margin = new System.Windows.Forms.Padding(3, 3, 0, 2);
            this.TimeStatusLabel.Name = StringTable.cu(-154179533);
            this.TimeStatusLabel.Size = new System.Drawing.Size(159, 19);
            this.TimeStatusLabel.Spring = true;
            this.TimeStatusLabel.Text = StringTable.cu(-154179550);
            this.TimeStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // InputGroup
            // 
            this.InputGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.InputGroup.Controls.Add(this.InputBox);
            this.InputGroup.Location = new System.Drawing.Point(398, 138);
            this.InputGroup.Name = StringTable.cu(-154179375);
            this.InputGroup.Size = new System.Drawing.Size(256, 47);
            this.InputGroup.TabIndex = 50;
            this.InputGroup.TabStop = false;
            this.InputGroup.Text = StringTable.cu(-154179386);
            this.InputGroup.Visible = false;
            // 
            // InputBox
            // 
            this.InputBox.Location = new System.Drawing.Point(9, 17);
            this.InputBox.Name = StringTable.cu(-154179329);
            this.InputBox.Size = new System.Drawing.Size(241, 20);
            this.InputBox.TabIndex = 0;
            this.InputBox.Visible = false;
            this.InputBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(InputBox_KeyPress);
            // 
            // ManageButton
            // 
            this.ManageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ManageButton.BackColor = System.Drawing.Color.Yellow;
            this.ManageButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.ManageButton.Location = new System.Drawing.Point(530, 231);
            this.ManageButton.Name = StringTable.cu(-154179349);
            this.ManageButton.Size = new System.Drawing.Size(124, 25);
            this.ManageButton.TabIndex = 5;
            this.ManageButton.Text = StringTable.cu(-154179425);
            this.ManageButton.UseVisualStyleBackColor = false;
            this.ManageButton.Visible = false;
            this.ManageButton.Click += new System.EventHandler(ManageButton_Click);
            // 
            // ConfigureButton
            // 
            this.ConfigureButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ConfigureButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ConfigureButton.BackColor = System.Drawing.Color.Yellow;
            this.ConfigureButton.FlatAppearance.BorderColor = System.Drawing.Color.Lime;
            this.ConfigureButton.Location = new System.Drawing.Point(407, 231);
            this.ConfigureButton.Name = StringTable.cu(-154179400);
            this.ConfigureButton.Size = new System.Drawing.Size(123, 25);
            this.ConfigureButton.TabIndex = 4;
            this.ConfigureButton.Text = StringTable.cu(-154179416);
            this.ConfigureButton.UseVisualStyleBackColor = false;
            this.ConfigureButton.Visible = false;
            this.ConfigureButton.Click += new System.EventHandler(ConfigureButton_Click);
            // 
            // TitleLabel
            // 
            this.TitleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.TitleLabel.AutoSize = true;
            this.TitleLabel.Font = new System.Drawing.Font(StringTable.cu(-154179139), 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TitleLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.TitleLabel.Location = new System.Drawing.Point(462, 319);
            this.TitleLabel.Name = StringTable.cu(-154177699);
            this.TitleLabel.Size = new System.Drawing.Size(146, 17);
            this.TitleLabel.TabIndex = 47;
            this.TitleLabel.Text = StringTable.cu(-154177718);
            // 
            // ClearButton
            // 
            this.ClearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ClearButton.BackColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.ClearButton.Enabled = false;
            this.ClearButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.ClearButton.Font = new System.Drawing.Font(StringTable.cu(-154179139), 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClearButton.Location = new System.Drawing.Point(530, 262);
            this.ClearButton.Name = StringTable.cu(-154177676);
            this.ClearButton.Size = new System.Drawing.Size(124, 46);
            this.ClearButton.TabIndex = 2;
            this.ClearButton.Text = StringTable.cu(-154177693);
            this.ClearButton.UseVisualStyleBackColor = false;
            this.ClearButton.Click += new System.EventHandler(ClearButton_Click);
            // 
            // StartButton
            // 
            this.StartButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.StartButton.BackColor = System.Drawing.Color.Lime;
            this.StartButton.Enabled = false;
            this.StartButton.FlatAppearance.BorderColor = System.Drawing.Color.Lime;
            this.StartButton.Font = new System.Drawing.Font(StringTable.cu(-154179139), 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StartButton.Location = new System.Drawing.Point(407, 262);
            this.StartButton.Name = StringTable.cu(-154177761);
            this.StartButton.Size = new System.Drawing.Size(123, 46);
            this.StartButton.TabIndex = 1;
            this.StartButton.Text = StringTable.cu(-154177778);
            this.StartButton.UseVisualStyleBackColor = false;
            this.StartButton.Click += new System.EventHandler(RunTransmission);
            // 
            // StatusMessageLabel
            // 
            this.StatusMessageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.StatusMessageLabel.Font = new System.Drawing.Font(StringTable.cu(-154179139), 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StatusMessageLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.StatusMessageLabel.Location = new System.Drawing.Point(399, 111);
            this.StatusMessageLabel.Name = StringTable.cu(-154177729);
            this.StatusMessageLabel.Size = new System.Drawing.Size(255, 17);
            this.StatusMessageLabel.TabIndex = 44;
            this.StatusMessageLabel.Text = StringTable.cu(-154179104);
            this.StatusMessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ResultGroup
            // 
            this.ResultGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ResultGroup.Controls.Add(this.errorCountLabel);
            this.ResultGroup.Controls.Add(this.successCountLabel);
            this.ResultGroup.Controls.Add(this.ErrorCaptionLabel);
            this.ResultGroup.Controls.Add(this.SuccessCaptionLabel);
            this.ResultGroup.Location = new System.Drawing.Point(525, 21);
            this.ResultGroup.Name = StringTable.cu(-154177745);
            this.ResultGroup.Size = new System.Drawing.Size(129, 79);
            this.ResultGroup.TabIndex = 43;
            this.ResultGroup.TabStop = false;
            this.ResultGroup.Text = StringTable.cu(-154177571);
            // 
            // errorCountLabel
            // 
            this.errorCountLabel.AutoSize = true;
            this.errorCountLabel.Location = new System.Drawing.Point(55, 50);
            this.errorCountLabel.Name = StringTable.cu(-154177591);
            this.errorCountLabel.Size = new System.Drawing.Size(13, 13);
            this.errorCountLabel.TabIndex = 3;
            this.errorCountLabel.Text = StringTable.cu(-154174796);
            // 
            // successCountLabel
            // 
            this.successCountLabel.AutoSize = true;
            this.successCountLabel.Location = new System.Drawing.Point(55, 25);
            this.successCountLabel.Name = StringTable.cu(-154177540);
            this.successCountLabel.Size = new System.Drawing.Size(13, 13);
            this.successCountLabel.TabIndex = 2;
            this.successCountLabel.Text = StringTable.cu(-154174796);
            // 
            // ErrorCaptionLabel
            // 
            this.ErrorCaptionLabel.AutoSize = true;
            this.ErrorCaptionLabel.Location = new System.Drawing.Point(11, 50);
            this.ErrorCaptionLabel.Name = StringTable.cu(-154177553);
            this.ErrorCaptionLabel.Size = new System.Drawing.Size(32, 13);
            this.ErrorCaptionLabel.TabIndex = 1;
            this.ErrorCaptionLabel.Text = StringTable.cu(-154177635);
            // 
            // SuccessCaptionLabel
            // 
            this.SuccessCaptionLabel.AutoSize = true;
            this.SuccessCaptionLabel.Location = new System.Drawing.Point(11, 25);
            this.SuccessCaptionLabel.Name = StringTable.cu(-154177655);
            this.SuccessCaptionLabel.Size = new System.Drawing.Size(38, 13);
            this.SuccessCaptionLabel.TabIndex = 0;
            this.SuccessCaptionLabel.Text = StringTable.cu(-154177657);
            // 
            // StatisticsLabel
            // 
            this.StatisticsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.StatisticsLabel.AutoSize = true;
            this.StatisticsLabel.Font = new System.Drawing.Font(StringTable.cu(-154179139), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StatisticsLabel.Location = new System.Drawing.Point(429, 7);
            this.StatisticsLabel.Name = StringTable.cu(-154177613);
            this.StatisticsLabel.Size = new System.Drawing.Size(52, 16);
            this.StatisticsLabel.TabIndex = 42;
            this.StatisticsLabel.Text = StringTable.cu(-154177629);
            // 
            // HeaderLabel
            // 
            this.HeaderLabel.AutoSize = true;
            this.HeaderLabel.Location = new System.Drawing.Point(9, 7);
            this.HeaderLabel.Name = StringTable.cu(-154177968);
            this.HeaderLabel.Size = new System.Drawing.Size(69, 13);
            this.HeaderLabel.TabIndex = 41;
            this.HeaderLabel.Text = StringTable.cu(-154177980);
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(666, 375);
            this.Controls.Add(this.ResultTextBox);
            this.Controls.Add(this.ResultLabel);
            this.Controls.Add(this.MainStatusBar);
            this.Controls.Add(this.InputGroup);
            this.Controls.Add(this.ManageButton);
            this.Controls.Add(this.ConfigureButton);
            this.Controls.Add(this.TitleLabel);
            this.Controls.Add(this.ClearButton);
            this.Controls.Add(this.StartButton);
            this.Controls.Add(this.StatusMessageLabel);
            this.Controls.Add(this.ResultGroup);
            this.Controls.Add(this.StatisticsLabel);
            this.Controls.Add(this.HeaderLabel);
            HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(res.GetObject(StringTable.cu(-154177495))));
            this.Name = StringTable.cu(-154177944);
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = StringTable.cu(-154177946);
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(MainForm_FormClosing);
            Load += new System.EventHandler(MainForm_Load);
            KeyUp += new System.Windows.Forms.KeyEventHandler(MainForm_KeyUp);
            this.MainStatusBar.ResumeLayout(false);
            this.MainStatusBar.PerformLayout();
            this.InputGroup.ResumeLayout(false);
            this.InputGroup.PerformLayout();
            this.ResultGroup.ResumeLayout(false);
            this.ResultGroup.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

    }
