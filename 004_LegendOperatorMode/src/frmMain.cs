/*
 * Runs the operator window of a hub-and-fiber test fixture. On load it picks and creates a
 * settings folder, restores the configuration and test project through the shared Global class,
 * and detects hubs. It enables testing only when hubs with fibers were found. A test starts from
 * the button, F5 or Enter in the serial-number box. It walks every hub in Global.Hubs over
 * Global.Comm, sends SETPORT0 then CAPTURETEST, and judges the whole run FAIL if any reply holds
 * FAIL or ERROR. The verdict updates the counters and, per the Global flags, is logged and
 * printed; F12 gates the two settings dialogs.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.IO;
using System.Windows.Forms;

namespace Legend_Operator_Mode
{
    public class frmMain : Form
    {
        #region Properties
        /// <summary>
        /// Helper instances are created once with the form and shared by every handler. Functions
        /// does the printer checks, printing and log-file writes seen below, and commands does hub
        /// detection.
        /// </summary>
        private functions Functions = new functions();
        private Commands commands = new Commands();
        private Hubs_Satellites hubs_satellites = new Hubs_Satellites();
        /// <summary>
        /// Set by the F12 handler and read by F10; it is never cleared once set.
        /// </summary>
        private bool f12Pressed;
        /// <summary>
        /// True while cmdTest1_Click runs; FormClosing refuses to close while it is set.
        /// </summary>
        private bool fBusy;
        /// <summary>
        /// Set just before Application.Exit so that the FormClosing raised again by Exit skips the
        /// confirmation prompt.
        /// </summary>
        private bool fExit;
        public string status;
        #endregion Properties

        #region Subroutines
        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, System.EventArgs e)
        {

            Text = Text + " v." + Application.ProductVersion + " - © Altelix Enterprises Ltd.";

            //------------------- Init importat global variables -------------------
            Global.AutoPrinting = false;
            Global.DefaultPrinter = "";
            Global.AutoPrinting_PASS = false;
            Global.AutoPrinting_FAIL = false;
            Global.SerialPrinter = false;
            Global.SerialPrinter_Port = "";
            Global.SerialPrinter_Baudrate = -1;
            //----
            Global.AutoLogging = false;
            Global.LoggingFile = "";
            //----
            Global.Serialize = false;
            Global.Serialize_ClearPass = false;
            Global.Serialize_ClearFail = false;
            Global.EngineeringMode = false;
            Global.EngineeringMode_Pass = "";
            //------------------- End of init importat global variables -------------------
            try
            {
                //defines a place to save data changed by the user every time the program is executed

                if (Global.isWindows)
                {
                    // On Windows the base is the machine-wide application data folder. The company
                    // folder and then the product folder under it are created if absent.
                    Global.AppData = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(Global.AppData, "Altelix"))))
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Global.AppData, "Altelix")));
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(Global.AppData, "Altelix", "LorleRix"))))
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Global.AppData, "Altelix", "LorleRix")));
                }
                else {
                    // Off Windows the base is /etc, with lower-case folder names.
                    Global.AppData = Path.Combine("/", "etc");
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(Global.AppData, "altelix"))))
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Global.AppData, "altelix")));
                    if (!Directory.Exists(Path.GetFullPath(Path.Combine(Global.AppData, "altelix", "LorleRix".ToLower()))))
                        Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Global.AppData, "altelix", "LorleRix".ToLower())));
                }
            }
            catch
            {
                // Any exception while creating the shared folders switches to the per-user
                // application data folder. The same two folders are then created there.
                Global.AppData = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Created under the names that the line after this block combines: lower case off Windows.
                string company = Global.isWindows ? "Altelix" : "altelix", product = Global.isWindows ? "LorleRix" : "LorleRix".ToLower();
                if (!Directory.Exists(Path.GetFullPath(Path.Combine(Global.AppData, company))))
                    Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Global.AppData, company)));
                if (!Directory.Exists(Path.GetFullPath(Path.Combine(Global.AppData, company, product))))
                    Directory.CreateDirectory(Path.GetFullPath(Path.Combine(Global.AppData, company, product)));
            }

            // Whichever base survived, the company and product subfolders are appended, so AppData
            // ends up naming the folder that was just ensured. ConfigRead and Project_Load both
            // work from it.
            Global.AppData = Global.isWindows ? Path.Combine(Global.AppData, "Altelix", "LorleRix") : Path.Combine(Global.AppData, "altelix", "LorleRix".ToLower());
            //restore the modified configuration if it exists
            Global.ConfigRead();
            // Hubs is emptied here, and its count after Project_Load and GetHubPorts decides
            // whether testing is unlocked.
            Global.Hubs.Clear();
            //loading current test configuration
            Global.Project_Load(Global.AppData);
            //detection of Hubs and fibers in the fixture connected to the computer
            commands.GetHubPorts(ref Global.Comm, true);
            // Before any hubs are checked, the SN box may be shown but is always left disabled; it
            // is enabled only in the unlocked branch below.
            if (Global.Serialize)
            {
                txtSN.Visible = true;
                txtSN.Enabled = false;
                frameSerialize.Visible = true;
            }
            else
            {
                txtSN.Visible = false;
                txtSN.Enabled = false;
                frameSerialize.Visible = false;
            }

            bool fUnlocked = true;
            // The non-short-circuit & means Hubs_GetTotalNumFibers is called even when no hub was
            // found. Both counts must be positive to enable Reset, Start Test and the log.
            if ((Global.Hubs.Count > 0) & (hubs_satellites.Hubs_GetTotalNumFibers() > 0))
            {
                fUnlocked = false;
                cmdReset.Enabled = true;
                cmdTest1.Enabled = true;
                txtLog.Enabled = true;


                if (Global.Serialize)
                {
                    txtSN.Visible = true;
                    txtSN.Enabled = true;
                    frameSerialize.Visible = true;
                }
                else
                {
                    txtSN.Visible = false;
                    txtSN.Enabled = false;
                    frameSerialize.Visible = false;
                }
            }

            // Engineering mode switches on by itself only when nothing testable was found and no
            // password is set. For example, one hub with four fibers makes fUnlocked false, so the
            // settings buttons stay hidden even with an empty password until F12 is pressed.
            if (fUnlocked & (Global.EngineeringMode_Pass.Length == 0))
            {
                cmdHwSettings.Visible = true;
                cmdConfig.Visible = true;
                Global.EngineeringMode = true;
            }
            else
            {
                cmdHwSettings.Visible = false;
                cmdConfig.Visible = false;
            }
            //------
            UpdatePanelFlags();
            lblStatus.Text = "Status: Idle";
            // KeyPreview lets the form's KeyUp see the function keys whatever control has focus.
            KeyPreview = true;
            //------ For Mono Only ---------
            if (!Global.isWindows)
            {
                // Off Windows the form and its two group boxes get a fixed light grey, then
                // ColorizeControls is applied to all child controls.
                BackColor = Color.FromArgb(240, 240, 240);
                gbYield.BackColor = Color.FromArgb(240, 240, 240);
                frameSerialize.BackColor = Color.FromArgb(240, 240, 240);

                Global.ColorizeControls(Controls);
            }
            //------ END For Mono Only ---------
        }

        private void frmMain_FormClosing(System.Object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Application.Exit below raises FormClosing again; fExit lets that second pass through
            // without asking twice.
            if (fExit)
                return;
            // Enabled is false while a settings dialog is open, so closing is refused then as well
            // as during a test.
            if (fBusy || !Enabled)
            {
                e.Cancel = true;
                return;
            }
            fExit = false;
            if (MessageBox.Show("Are you sure you want to exit?", "Exit?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
            fExit = true;
            Application.Exit();
        }

        // Context-sensitive Help (Whats This?)
        private void frmMain_HelpRequested(System.Object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            // Hotkeys are suspended while the help dialog is up so function keys can't act on the
            // hidden main form.
            KeyPreview = false;
            frmHelp frm = new frmHelp();
            frm.ShowDialog(this);
            KeyPreview = true;
        }

        // Hotkeys Menu
        private void frmMain_KeyUp(System.Object sender, System.Windows.Forms.KeyEventArgs e)
        {

            if (e.KeyCode == Keys.Escape)
            {
                // Escape goes through Close, so the busy check and the exit confirmation in
                // FormClosing still apply.
                Close();
                return;
            }

            if (e.KeyCode == Keys.F1)
            {
                // Context-sensitive Help (Whats This?) - Form Specific
                using (frmHelp frm = new frmHelp())
                {
                    frm.ShowDialog(this);
                }

            }
            else if (e.KeyCode == Keys.F2)
            {
                if (!Global.AutoPrinting)
                {
                    Global.AutoPrinting = true; //test result auto printing
                }
                else
                {
                    Global.AutoPrinting = false;
                }
                UpdatePanelFlags();
                // Each F2, F3 or F4 toggle is written with ConfigSave right away and shown in the
                // status strip by UpdatePanelFlags.
                Global.ConfigSave(); //save configuration
            }
            else if (e.KeyCode == Keys.F3)
            {
                if (!Global.AutoLogging)
                {
                    Global.AutoLogging = true;
                }
                else
                {
                    Global.AutoLogging = false;
                }
                UpdatePanelFlags();
                Global.ConfigSave(); //save configuration
            }
            else if (e.KeyCode == Keys.F4)
            {
                if (!Global.Serialize)
                {
                    Global.Serialize = true;
                }
                else
                {
                    Global.Serialize = false;
                }
                UpdatePanelFlags();
                Global.ConfigSave(); //save configuration
            }
            else if (e.KeyCode == Keys.F5)
            {
                // F5 calls the handler directly, ignoring cmdTest1.Enabled. The hub-count and
                // other checks inside cmdTest1_Click are what stop it, and KeyPreview is off
                // during a run so F5 can't start a second one.
                cmdTest1_Click(sender, e);
            }
            else if (e.KeyCode == Keys.F7)
            {
                cmdReset_Click(sender, e);

            }
            else if (e.KeyCode == Keys.F9)
            {
                cmdConfig_Click(sender, e);
            }
            else if (e.KeyCode == Keys.F10)
            {
                // f12Pressed becomes true after the first F12 press of any kind, even when the
                // password was wrong.
                if (f12Pressed)
                {
                    // cmdHwSettings_Click checks EngineeringMode again, so an F12 with a wrong
                    // password followed by F10 ends at that method's own message.
                    cmdHwSettings_Click(sender, e);
                }
                else
                {
                    MessageBox.Show("Enter Engineering Mode First", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else if (e.KeyCode == Keys.F12)
            {
                // Pressing F12 while engineering mode is on leaves it without a prompt, so F12
                // toggles the mode.
                if (Global.EngineeringMode)
                {
                    Global.EngineeringMode = false;
                }
                else if (Global.EngineeringMode_Pass.Length > 0)
                {

                    using (frmInputBox frm = new frmInputBox())
                    {
                        frm.ShowDialog();
                        // The mode is on only if the typed password equals the stored one exactly;
                        // any mismatch leaves it off.
                        Global.EngineeringMode = Global.EngineeringMode_Pass == frm.password;
                    }
                }
                else
                {
                    // With no stored password, F12 enters engineering mode directly.
                    Global.EngineeringMode = true;
                }
                // The two settings buttons are shown only while engineering mode is on.
                cmdHwSettings.Visible = Global.EngineeringMode;
                cmdConfig.Visible = Global.EngineeringMode;
                f12Pressed = true;
            }
        }

        public void cmdTest1_Click(System.Object sender, System.EventArgs e)
        {
            // fBusy is raised before the checks, and every early return below lowers it again.
            fBusy = true;
            if (Global.Hubs.Count == 0)
            {
                MessageBox.Show("No hubs have been detected on the fixture.", "No Hubs", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                fBusy = false;
                return;
            }
            // In serialize mode a blank or whitespace-only serial number stops the run before any
            // port is touched.
            if ((Global.Serialize) & (txtSN.Text.Trim().Length == 0))
            {
                MessageBox.Show("Please, enter the Serial Number.", "Wrong Serial Number", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                txtSN.Focus();
                fBusy = false;
                return;
            }

            if (Global.AutoPrinting)
            {
                if (Global.SerialPrinter)
                {
                    // A result of -1 means the printer's port name is not among Global.Comm's
                    // ports.
                    if (Global.Comm.GetPortIDByName(Global.SerialPrinter_Port) == -1)
                    {
                        MessageBox.Show("The Port for the serial printer (COM" + Global.SerialPrinter_Port + ") is not valid", "No valid port!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        fBusy = false;
                        return;
                    }
                    else
                    {
                        // A separate clsComm is opened at the configured baud rate only to prove
                        // the printer port opens, then closed; Global.Comm is left alone.
                        clsComm sp2 = new clsComm();
                        //check the port
                        sp2.UpdatePortsList();
                        if (!sp2.OpenPort(Global.SerialPrinter_Port, Global.SerialPrinter_Baudrate))
                        {
                            MessageBox.Show("The Serial printer selected is not connected or has not been found.", "Printer not found!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            fBusy = false;
                            return;
                        }
                        sp2.ClosePort();
                    }
                }
                else
                {
                    // Without a serial printer, auto-printing needs a named system printer that
                    // CheckPrinterConnected confirms.
                    if (Global.DefaultPrinter.Length == 0)
                    {
                        MessageBox.Show("No Printer selected.", "No printer selected!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        fBusy = false;
                        return;
                    }
                    else if (!Functions.CheckPrinterConnected(Global.DefaultPrinter))
                    {
                        MessageBox.Show("The printer selected is not connected or has not been found.", "Printer not found!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        fBusy = false;
                        return;
                    }
                }
            }

            if (Global.AutoLogging)
            {
                // Auto-logging with no log file chosen stops the run.
                if (Global.LoggingFile == "")
                {
                    MessageBox.Show("The logging file has not been selected!", "Logging file not selected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    fBusy = false;
                    return;
                }
            }

            //disable access to othere functons while running a test
            cmdTest1.Enabled = false;
            cmdReset.Enabled = false;
            cmdConfig.Enabled = false;
            txtSN.Enabled = false;
            cmdHwSettings.Enabled = false;
            txtLog.Cursor = Cursors.WaitCursor;
            Cursor = Cursors.WaitCursor;
            // Hotkeys are off for the whole run and are turned back on in the finally block.
            KeyPreview = false;
            txtResult.Text = "--";
            txtResult.BackColor = Color.Silver;
            txtLog.Text = "";
            // DoEvents repaints the cleared result and log before the serial exchange below blocks
            // the UI thread.
            Application.DoEvents();
            try
            {
                // fError stays set once any hub fails. txtWork gathers only the hub replies for
                // logging and printing, without the SN line or hub banners.
                bool fError = false;
                string txtWork = "";
                if (Global.Serialize)
                {
                    // The serial number heads only the on-screen log.
                    txtLog.Text = "SN: " + txtSN.Text + Environment.NewLine;
                }
                for (int n = 0; n < Global.Hubs.Count; n++)
                {
                    lblStatus.Text = "Status: Opening port " + Global.Hubs[n].port + "...";
                    // If a hub's port won't open, the run stops with the UI restored, and nothing
                    // is counted, logged or printed; the finally block runs after this return too.
                    if (!(Global.Comm.OpenPort(Global.Hubs[n].port, 0)))
                    {
                        MessageBox.Show("Unable to open communications port!", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        cmdTest1.Enabled = true;
                        cmdReset.Enabled = true;
                        cmdConfig.Enabled = true;
                        txtSN.Enabled = true;
                        cmdHwSettings.Enabled = true;
                        txtLog.Cursor = Cursors.Default;
                        Cursor = Cursors.Default;
                        KeyPreview = true;
                        lblStatus.Text = "Status: Idle";
                        fBusy = false;
                        return;
                    }
                    lblStatus.Text = "Status: Setting Hub control...";
                    Global.Comm.SendCommand("SETPORT0");
                    var r = Global.Comm.ReceiveData(300, 0, "OK\r\n\u0004", true);
                    if ((r.Elapsed >= 300) || (r.SyntaxError))
                    {
                        throw new InvalidOperationException("Timeout detected or command not supported!");
                    }
                    //do test
                    lblStatus.Text = "Status: Testing...";
                    Global.Comm.SendCommand("CAPTURETEST");
                    r = Global.Comm.ReceiveData(50000, 0, "\r\n\u0004", false);

                    if (r.Elapsed >= 50000)
                        throw new InvalidOperationException("Timeout detected while trying to capture from the Legend!");

                    if (r.SyntaxError)
                        throw new InvalidOperationException("Error detected while trying to capture from the Legend:\r\n" + r.Response);

                    if (r.Response.IndexOf("DETECT NOT DONE") > 1)
                    {
                        // Satellite detection is run on the same open port and the capture is sent
                        // once more. A second timeout or syntax error aborts the run.
                        commands.Satellites_Detect(ref Global.Comm);
                        lblStatus.Text = "Status: Testing...";
                        Global.Comm.SendCommand("CAPTURETEST");
                        r = Global.Comm.ReceiveData(50000, 0, "\r\n\u0004", false);

                        if ((r.Elapsed >= 50000) || (r.SyntaxError))
                            throw new InvalidOperationException("Timeout detected or command not supported!");

                    }

                    // A hub fails if its reply contains FAIL or ERROR anywhere. For example, if
                    // hub A passes and hub B's reply holds "FAIL", the run is FAIL and only B gets
                    // a banner with its SN before its text.
                    if ((r.Response.IndexOf("FAIL") != -1) | (r.Response.IndexOf("ERROR") != -1))
                    {
                        fError = true;
                        txtLog.Text = txtLog.Text + "--------------- HUB " + Global.Hubs[n].SN + " ---------------" + Environment.NewLine;
                    }

                    txtLog.Text = txtLog.Text + r.Response.Replace("\u0004", "") + Environment.NewLine;
                    txtWork = txtWork + r.Response.Replace("\u0004", "") + Environment.NewLine;
                    // Each hub's port is closed before the next hub's port is opened, so
                    // Global.Comm holds one port at a time.
                    Global.Comm.ClosePort();
                }
                //------
                if (fError)
                {
                    lblStatus.Text = "Status: Test Failed!";
                    txtResult.Text = "FAIL";
                    txtResult.BackColor = Color.Red;
                    // The counter lives only in the label text, parsed and rewritten on each run;
                    // for example "12" becomes "13". Reset puts it back to "0".
                    lblFailCount.Text = Convert.ToString(Convert.ToInt32(lblFailCount.Text) + 1);


                    string skey;
                    if (Global.Serialize)
                    {
                        skey = txtSN.Text + ";";
                    }
                    else
                    {
                        skey = "";
                    }

                    if (Global.AutoLogging)
                        Functions.AddLineToDebugFile(Global.LoggingFile, skey + "FAIL;" + DateTime.Now + Environment.NewLine + txtWork);

                    // Printing on a fail needs both the global auto-print flag and
                    // AutoPrinting_FAIL.
                    if ((Global.AutoPrinting) & (Global.AutoPrinting_FAIL))
                    {
                        // The serial printer gets the date/time line, the captured text and extra
                        // blank lines. The system printer is re-checked before printing and is
                        // skipped silently if it has gone missing.
                        if (Global.SerialPrinter)
                            Functions.PrintDataSerial(@"Date/Time: " + DateTime.Now + "\r\n" + txtWork + "\r\n\r\n", Global.SerialPrinter_Port, Global.SerialPrinter_Baudrate);
                        else if ((Global.DefaultPrinter.Length > 0) && (Functions.CheckPrinterConnected(Global.DefaultPrinter)))
                            Functions.PrintData(@"Date/Time: " + DateTime.Now + "\r\n" + txtWork, Global.DefaultPrinter);
                    }
                    //------
                    //clear SN
                    if (Global.Serialize_ClearFail)
                    {
                        // Clearing the SN only after a fail is a separate setting from clearing it
                        // after a pass.
                        txtSN.Text = "";
                    }
                }
                else
                {
                    //TEST PASSED!
                    lblStatus.Text = "Status: Test PASSED";
                    txtResult.Text = "PASS";
                    txtResult.BackColor = Color.FromArgb(0, 192, 0);
                    lblPassCount.Text = Convert.ToString(Convert.ToInt32(lblPassCount.Text) + 1);


                    string skey;
                    if (Global.Serialize)
                    {
                        skey = txtSN.Text + ";";
                    }
                    else
                    {
                        skey = "";
                    }

                    if (Global.AutoLogging)
                        Functions.AddLineToDebugFile(Global.LoggingFile, skey + "PASS;" + DateTime.Now.ToString());

                    if ((Global.AutoPrinting) & (Global.AutoPrinting_PASS))
                    {
                        // A pass printout holds only the date/time with "PASS" appended directly
                        // after it.
                        if (Global.SerialPrinter)
                            Functions.PrintDataSerial(@"Date/Time: " + DateTime.Now + "PASS\r\n\r\n", Global.SerialPrinter_Port, Global.SerialPrinter_Baudrate);
                        else if ((Global.DefaultPrinter.Length > 0) && (Functions.CheckPrinterConnected(Global.DefaultPrinter)))
                            Functions.PrintData(@"Date/Time: " + DateTime.Now + "PASS", Global.DefaultPrinter);
                    }
                    //------
                    //clear SN
                    if (Global.Serialize_ClearPass)
                    {
                        txtSN.Text = "";
                    }
                }
            }
            catch (Exception ex)
            {
                for (int n = 0; n < Global.Hubs.Count; n++)
                {
                    Global.Comm.ClosePort();
                }
                // After an exception the result stays "--" on silver, and no counter, log or
                // printout is touched.
                MessageBox.Show(ex.Message, "Test Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                // The finally block re-enables the controls after pass, fail, exception or the
                // open-port return alike.
                cmdTest1.Enabled = true;
                cmdReset.Enabled = true;
                cmdConfig.Enabled = true;
                txtSN.Enabled = true;
                cmdHwSettings.Enabled = true;
                txtLog.Cursor = Cursors.Default;
                Cursor = Cursors.Default;
                KeyPreview = true;
                lblStatus.Text = "Status: Idle";
                fBusy = false;
            }

            // In serialize mode focus returns to the SN box, so the next scan plus Enter starts
            // another run through txtSN_KeyPress.
            if (Global.Serialize)
                txtSN.Focus();
            else
                cmdTest1.Focus();
            fBusy = false;
        }

        private void cmdConfig_Click(System.Object sender, System.EventArgs e)
        {
            // The dialog is created before the engineering check and disposed on refusal as well
            // as after use.
            frmSettings frmSett = new frmSettings();
            if (!Global.EngineeringMode)
            {
                MessageBox.Show("Enter Engineering Mode first", "-", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                frmSett.Dispose();
                return;
            }
            // Disabling the form blocks input, and FormClosing refuses to close while the dialog
            // is open.
            Enabled = false;
            Cursor = Cursors.WaitCursor;
            Application.DoEvents();
            // DoEvents and the short pause let the wait cursor and the disabled state paint before
            // the modal dialog opens.
            System.Threading.Thread.Sleep(10);
            frmSett.ShowDialog();
            frmSett.Dispose();
            Enabled = true;
            Cursor = Cursors.Default;
            //-----
            if (Global.Hubs.Count > 0)
            {
                if (hubs_satellites.Hubs_GetTotalNumFibers() > 0)
                {
                    cmdReset.Enabled = true;
                    cmdTest1.Enabled = true;

                    if (Global.Serialize)
                    {
                        txtSN.Visible = true;
                        txtSN.Enabled = true;
                        frameSerialize.Visible = true;
                    }
                    else
                    {
                        txtSN.Visible = false;
                        txtSN.Enabled = false;
                        frameSerialize.Visible = false;
                    }
                }
                // When hubs exist but there are no fibers, only the SN box is disabled; Start Test
                // and Reset keep whatever state they had.
                if (hubs_satellites.Hubs_GetTotalNumFibers() <= 0)
                {
                    if (Global.Serialize)
                    {
                        txtSN.Visible = true;
                        txtSN.Enabled = false;
                        frameSerialize.Visible = true;
                    }
                    else
                    {
                        txtSN.Visible = false;
                        txtSN.Enabled = false;
                        frameSerialize.Visible = false;
                    }
                }
            }
            //-----
            UpdatePanelFlags();
        }

        /// <summary>
        /// Mirrors the three Global flags into the status strip and shows or hides the SN frame,
        /// leaving its Enabled state alone. The time panel is a short-time snapshot taken only when
        /// this is called, not a running clock.
        /// </summary>
        internal void UpdatePanelFlags()
        {
            //--
            if (Global.AutoPrinting)
            {
                txtPrintingStatus.Text = "Printing ON";
            }
            else
            {
                txtPrintingStatus.Text = "Printing OFF";
            }
            //--
            if (Global.AutoLogging == true)
            {
                txtLoggingStatus.Text = "Logging ON";
            }
            else
            {
                txtLoggingStatus.Text = "Logging OFF";
            }
            //--
            if (Global.Serialize)
            {
                txtSerializeStatus.Text = "Serialize ON";
                frameSerialize.Visible = true;
                txtSN.Visible = true;
            }
            else
            {
                txtSerializeStatus.Text = "Serialize OFF";
                frameSerialize.Visible = false;
                txtSN.Visible = false;
            }
            //--
            txtbTime.Text = DateTime.Now.ToString("t");
        }


        /// <summary>
        /// Only reachable in engineering mode. After the hardware dialog, the fiber total alone
        /// decides whether the test, reset, SN and log controls are enabled.
        /// </summary>
        private void cmdHwSettings_Click(System.Object sender, System.EventArgs e)
        {
            frmHardware frmHardware = new frmHardware();
            if (!Global.EngineeringMode)
            {
                MessageBox.Show("Enter Engineering Mode First", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                frmHardware.Dispose();
                return;
            }
            Enabled = false;
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
            frmHardware.ShowDialog();
            frmHardware.Dispose();
            //-----
            if (hubs_satellites.Hubs_GetTotalNumFibers() > 0)
            {
                cmdReset.Enabled = true;
                cmdTest1.Enabled = true;
                txtSN.Enabled = true;
                txtLog.Enabled = true;
            }
            else
            {
                cmdReset.Enabled = false;
                cmdTest1.Enabled = false;
                txtSN.Enabled = false;
                txtLog.Enabled = false;
            }
            //-----
            Enabled = true;
            // Restores the normal cursor once the form is enabled again after the dialog.
            Cursor = Cursors.Default;
        }

        private void txtSN_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Enter in the SN box starts a test only when the box is not blank and Start Test is
            // enabled.
            if ((e.KeyChar == '\r') & (txtSN.Text.Trim().Length > 0) & cmdTest1.Enabled)
            {
                cmdTest1_Click(sender, e);
                return;
            }
        }

        private void cmdReset_Click(object sender, EventArgs e)
        {
            // Clears the log, SN, result and both counters; the counters restart at "0", which the
            // test handler later parses.
            Enabled = false;
            txtLog.Clear();
            txtSN.Text = "";
            txtResult.BackColor = Color.Silver;
            txtResult.Text = "--";
            lblPassCount.Text = "0";
            lblFailCount.Text = "0";
            lblStatus.Text = "Status:";
            Enabled = true;
            cmdTest1.Focus();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        public void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            txtLog = new TextBox();
            txtResult = new Label();
            statusStrip1 = new StatusStrip();
            txtPrintingStatus = new ToolStripStatusLabel();
            txtLoggingStatus = new ToolStripStatusLabel();
            txtSerializeStatus = new ToolStripStatusLabel();
            txtbTime = new ToolStripStatusLabel();
            frameSerialize = new GroupBox();
            txtSN = new TextBox();
            cmdHwSettings = new Button();
            cmdConfig = new Button();
            label5 = new Label();
            cmdReset = new Button();
            cmdTest1 = new Button();
            lblStatus = new Label();
            gbYield = new GroupBox();
            lblFailCount = new Label();
            lblPassCount = new Label();
            lblFail = new Label();
            lblPass = new Label();
            lblResult = new Label();
            lblTestResult = new Label();
            statusStrip1.SuspendLayout();
            frameSerialize.SuspendLayout();
            gbYield.SuspendLayout();
            SuspendLayout();
            // 
            // txtLog
            // 
            txtLog.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            txtLog.BackColor = Color.White;
            txtLog.Enabled = false;
            txtLog.Font = new Font("Courier New", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            txtLog.Location = new Point(12, 28);
            txtLog.Multiline = true;
            txtLog.Name = "txtLog";
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Vertical;
            txtLog.Size = new Size(370, 307);
            txtLog.TabIndex = 3;
            // 
            // txtResult
            // 
            txtResult.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            txtResult.BackColor = Color.Silver;
            txtResult.BorderStyle = BorderStyle.FixedSingle;
            txtResult.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            txtResult.ForeColor = Color.White;
            txtResult.Location = new Point(399, 29);
            txtResult.Name = "txtResult";
            txtResult.Size = new Size(120, 71);
            txtResult.TabIndex = 52;
            txtResult.Text = "--";
            txtResult.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // StatusStrip1
            // 
            statusStrip1.Items.AddRange(new ToolStripItem[] {
            txtPrintingStatus,
            txtLoggingStatus,
            txtSerializeStatus,
            txtbTime});
            statusStrip1.Location = new Point(0, 351);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new Size(666, 24);
            statusStrip1.TabIndex = 51;
            statusStrip1.Text = "statusStrip1";
            // 
            // txtPrintingStatus
            // 
            txtPrintingStatus.BorderSides = ToolStripStatusLabelBorderSides.Right;
            txtPrintingStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;
            txtPrintingStatus.Name = "txtPrintingStatus";
            txtPrintingStatus.Size = new Size(162, 19);
            txtPrintingStatus.Spring = true;
            txtPrintingStatus.Text = "Printing OFF";
            // 
            // txtLoggingStatus
            // 
            txtLoggingStatus.BorderSides = ToolStripStatusLabelBorderSides.Right;
            txtLoggingStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;
            txtLoggingStatus.Name = "txtLoggingStatus";
            txtLoggingStatus.Size = new Size(162, 19);
            txtLoggingStatus.Spring = true;
            txtLoggingStatus.Text = "Logging OFF";
            // 
            // txtSerializeStatus
            // 
            txtSerializeStatus.BorderSides = ToolStripStatusLabelBorderSides.Right;
            txtSerializeStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;
            txtSerializeStatus.Name = "txtSerializeStatus";
            txtSerializeStatus.Size = new Size(162, 19);
            txtSerializeStatus.Spring = true;
            txtSerializeStatus.Text = "Serialize OFF";
            // 
            // txtbTime
            // 
            txtbTime.DisplayStyle = ToolStripItemDisplayStyle.Text;
            txtbTime.Margin = new Padding(3, 3, 0, 2);
            txtbTime.Name = "txtbTime";
            txtbTime.Size = new Size(159, 19);
            txtbTime.Spring = true;
            txtbTime.Text = "00:00:00";
            txtbTime.TextAlign = ContentAlignment.MiddleRight;
            // 
            // frameSerialize
            // 
            frameSerialize.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            frameSerialize.Controls.Add(txtSN);
            frameSerialize.Location = new Point(398, 138);
            frameSerialize.Name = "frameSerialize";
            frameSerialize.Size = new Size(256, 47);
            frameSerialize.TabIndex = 50;
            frameSerialize.TabStop = false;
            frameSerialize.Text = "SN";
            frameSerialize.Visible = false;
            // 
            // txtSN
            // 
            txtSN.Location = new Point(9, 17);
            txtSN.Name = "txtSN";
            txtSN.Size = new Size(241, 20);
            txtSN.TabIndex = 0;
            txtSN.Visible = false;
            txtSN.KeyPress += new KeyPressEventHandler(txtSN_KeyPress);
            // 
            // cmdHwSettings
            // 
            cmdHwSettings.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            cmdHwSettings.BackColor = Color.Yellow;
            cmdHwSettings.FlatAppearance.BorderColor = Color.FromArgb(255, 128, 128);
            cmdHwSettings.Location = new Point(530, 231);
            cmdHwSettings.Name = "cmdHwSettings";
            cmdHwSettings.Size = new Size(124, 25);
            cmdHwSettings.TabIndex = 5;
            cmdHwSettings.Text = "Configure Hardware";
            cmdHwSettings.UseVisualStyleBackColor = false;
            cmdHwSettings.Visible = false;
            cmdHwSettings.Click += new EventHandler(cmdHwSettings_Click);
            // 
            // cmdConfig
            // 
            cmdConfig.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            cmdConfig.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            cmdConfig.BackColor = Color.Yellow;
            cmdConfig.FlatAppearance.BorderColor = Color.Lime;
            cmdConfig.Location = new Point(407, 231);
            cmdConfig.Name = "cmdConfig";
            cmdConfig.Size = new Size(123, 25);
            cmdConfig.TabIndex = 4;
            cmdConfig.Text = "Configure Test";
            cmdConfig.UseVisualStyleBackColor = false;
            cmdConfig.Visible = false;
            cmdConfig.Click += new EventHandler(cmdConfig_Click);
            // 
            // label5
            // 
            label5.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            label5.AutoSize = true;
            label5.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            label5.ForeColor = SystemColors.ControlDarkDark;
            label5.Location = new Point(462, 319);
            label5.Name = "label5";
            label5.Size = new Size(146, 17);
            label5.TabIndex = 47;
            label5.Text = "(press F1 for Help)";
            // 
            // cmdReset
            // 
            cmdReset.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            cmdReset.BackColor = Color.FromArgb(255, 128, 128);
            cmdReset.Enabled = false;
            cmdReset.FlatAppearance.BorderColor = Color.FromArgb(255, 128, 128);
            cmdReset.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            cmdReset.Location = new Point(530, 262);
            cmdReset.Name = "cmdReset";
            cmdReset.Size = new Size(124, 46);
            cmdReset.TabIndex = 2;
            cmdReset.Text = "RESET";
            cmdReset.UseVisualStyleBackColor = false;
            cmdReset.Click += new EventHandler(cmdReset_Click);
            // 
            // cmdTest1
            // 
            cmdTest1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            cmdTest1.BackColor = Color.Lime;
            cmdTest1.Enabled = false;
            cmdTest1.FlatAppearance.BorderColor = Color.Lime;
            cmdTest1.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            cmdTest1.Location = new Point(407, 262);
            cmdTest1.Name = "cmdTest1";
            cmdTest1.Size = new Size(123, 46);
            cmdTest1.TabIndex = 1;
            cmdTest1.Text = "START TEST";
            cmdTest1.UseVisualStyleBackColor = false;
            cmdTest1.Click += new EventHandler(cmdTest1_Click);
            // 
            // lblStatus
            // 
            lblStatus.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            lblStatus.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblStatus.ForeColor = SystemColors.ControlDarkDark;
            lblStatus.Location = new Point(399, 111);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(255, 17);
            lblStatus.TabIndex = 44;
            lblStatus.Text = "Status:";
            lblStatus.TextAlign = ContentAlignment.MiddleRight;
            // 
            // gbYield
            // 
            gbYield.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            gbYield.Controls.Add(lblFailCount);
            gbYield.Controls.Add(lblPassCount);
            gbYield.Controls.Add(lblFail);
            gbYield.Controls.Add(lblPass);
            gbYield.Location = new Point(525, 21);
            gbYield.Name = "gbYield";
            gbYield.Size = new Size(129, 79);
            gbYield.TabIndex = 43;
            gbYield.TabStop = false;
            gbYield.Text = "Yield";
            // 
            // lblFailCount
            // 
            lblFailCount.AutoSize = true;
            lblFailCount.Location = new Point(55, 50);
            lblFailCount.Name = "lblFailCount";
            lblFailCount.Size = new Size(13, 13);
            lblFailCount.TabIndex = 3;
            lblFailCount.Text = "0";
            // 
            // lblPassCount
            // 
            lblPassCount.AutoSize = true;
            lblPassCount.Location = new Point(55, 25);
            lblPassCount.Name = "lblPassCount";
            lblPassCount.Size = new Size(13, 13);
            lblPassCount.TabIndex = 2;
            lblPassCount.Text = "0";
            // 
            // lblFail
            // 
            lblFail.AutoSize = true;
            lblFail.Location = new Point(11, 50);
            lblFail.Name = "lblFail";
            lblFail.Size = new Size(32, 13);
            lblFail.TabIndex = 1;
            lblFail.Text = "FAIL:";
            // 
            // lblPass
            // 
            lblPass.AutoSize = true;
            lblPass.Location = new Point(11, 25);
            lblPass.Name = "lblPass";
            lblPass.Size = new Size(38, 13);
            lblPass.TabIndex = 0;
            lblPass.Text = "PASS:";
            // 
            // lblResult
            // 
            lblResult.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            lblResult.AutoSize = true;
            lblResult.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblResult.Location = new Point(429, 7);
            lblResult.Name = "lblResult";
            lblResult.Size = new Size(52, 16);
            lblResult.TabIndex = 42;
            lblResult.Text = "Result";
            // 
            // lblTestResult
            // 
            lblTestResult.AutoSize = true;
            lblTestResult.Location = new Point(9, 7);
            lblTestResult.Name = "lblTestResult";
            lblTestResult.Size = new Size(69, 13);
            lblTestResult.TabIndex = 41;
            lblTestResult.Text = "Test Results:";
            // 
            // frmMain
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(666, 375);
            Controls.Add(txtLog);
            Controls.Add(txtResult);
            Controls.Add(statusStrip1);
            Controls.Add(frameSerialize);
            Controls.Add(cmdHwSettings);
            Controls.Add(cmdConfig);
            Controls.Add(label5);
            Controls.Add(cmdReset);
            Controls.Add(cmdTest1);
            Controls.Add(lblStatus);
            Controls.Add(gbYield);
            Controls.Add(lblResult);
            Controls.Add(lblTestResult);
            HelpButton = true;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Name = "frmMain";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Altelix Legend Operator Mode";
            FormClosing += new FormClosingEventHandler(frmMain_FormClosing);
            Load += new EventHandler(frmMain_Load);
            KeyUp += new KeyEventHandler(frmMain_KeyUp);
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            frameSerialize.ResumeLayout(false);
            frameSerialize.PerformLayout();
            gbYield.ResumeLayout(false);
            gbYield.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }
        /// <summary>
        /// These fields are filled by InitializeComponent. Most are public, while txtLog, gbYield
        /// and txtResult stay private to the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TextBox txtLog;
        public StatusStrip statusStrip1;
        public ToolStripStatusLabel txtPrintingStatus;
        public ToolStripStatusLabel txtLoggingStatus;
        public ToolStripStatusLabel txtSerializeStatus;
        public ToolStripStatusLabel txtbTime;
        public GroupBox frameSerialize;
        public TextBox txtSN;
        public Button cmdHwSettings;
        public Button cmdConfig;
        public Label label5;
        public Button cmdReset;
        public Button cmdTest1;
        public Label lblStatus;
        public Label lblFailCount;
        public Label lblPassCount;
        public Label lblFail;
        public Label lblPass;
        private GroupBox gbYield;
        public Label lblResult;
        public Label lblTestResult;
        /// <summary>
        /// A Label despite its prefix. It shows "--" on silver while idle or running, PASS on
        /// green, and FAIL on red.
        /// </summary>
        private Label txtResult;
        #endregion Subroutines
        #region Class Structures
        /// <summary>
        /// A public nested value type pairing a string, cadena, with a bool, timeouOK.
        /// </summary>
        public struct portSerie
        {
            public string cadena;
            public bool timeouOK;
        }
        #endregion Class Structures

    }

}
