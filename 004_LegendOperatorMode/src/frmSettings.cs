/*
 * Shows a modal settings dialog for printing, result logging, serializing and the engineering mode
 * password, backed by the shared Global settings. On Load every control is filled from Global.
 * While the dialog is open, radio-button and list handlers enable or disable dependent controls
 * and record status strings and change flags in public fields. OK checks the choices, writes them
 * back to Global and calls Global.ConfigSave before closing. Cancel recomputes the status strings
 * from the radio buttons and closes without touching Global.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Legend_Operator_Mode
{
    // frmSettings class
    public partial class frmSettings : Form
    {
        /// <summary>
        /// Status texts for the caller. Each ON text is padded with a space so both texts have the
        /// same length: "Printing ON " and "Printing OFF" are 12 characters, the logging pair 11,
        /// the serialize pair 13.
        /// </summary>
        public string printingStatus;
        public string loggingStatus;
        public string serializeStatus;
        /// <summary>
        /// Follows the serialize choice. It is set only by rbtnONSerialize_CheckedChanged.
        /// </summary>
        public bool visible;
        /// <summary>
        /// Each cancel flag is set to true by its handler on any change of the ON button and is
        /// never reset here. Load can already set them, because it checks ON buttons in code and
        /// that raises CheckedChanged.
        /// </summary>
        public bool cancelSerialize;
        public bool cancelSave;
        public bool cancelPrint;

        public frmSettings()
        {
            // Builds the controls and hooks the event handlers. The designer starts every ON radio
            // unchecked and the dependent controls disabled.
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here: setting SelectedIndex or Checked raises the handlers, and later
        /// steps overwrite the Enabled states those handlers set.
        /// </summary>
        private void frmSettings_Load(object sender, EventArgs e)
        {
            // print settings
            lstPrinters.Items.Clear();
            // "SERIAL PRINTER"
            lstPrinters.Items.Add("[SERIAL PRINTER]");
            // Add printers
            foreach (string printerName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                // The just-added printer sits at Count-1. Index 0 always holds the serial entry
                // added above, so installed printers start at index 1.
                lstPrinters.Items.Add(printerName);
                if (Global.DefaultPrinter == printerName)
                    lstPrinters.SelectedIndex = lstPrinters.Items.Count - 1;
            }
            // A serial printer in Global overrides any match with DefaultPrinter.
            if (Global.SerialPrinter) lstPrinters.SelectedIndex = 0;
            // update available ports
            Global.Comm.UpdatePortsList();
            // add com ports to list
            lstSerialPrinterPort.Items.Clear();
            // Entries with an empty name are skipped, so Count-1 after an Add is the port just
            // added, not the loop index.
            for (int portId = 0; portId < Global.Comm.PortsAvailable.Count; portId++)
            {
                // ignore Fax devices
                if (Global.Comm.PortsAvailable[portId].Name != "")
                {
                    // If no port matches Global.SerialPrinter_Port, nothing is selected and OK
                    // will refuse a serial printer until a port is picked.
                    lstSerialPrinterPort.Items.Add(Global.Comm.PortsAvailable[portId].Name);
                    // is the port previously selected
                    if (Global.Comm.PortsAvailable[portId].Name == Global.SerialPrinter_Port)
                        lstSerialPrinterPort.SelectedIndex = lstSerialPrinterPort.Items.Count - 1;
                }
            }
            // update baudrate to list
            lstSerialPrinterBaudrate.Items.Add("9600 baud");
            // These item texts must stay in step with Global.parseInt. OK stores the number parsed
            // from the same text, so the saved baud rate selects the same item on the next load.
            lstSerialPrinterBaudrate.Items.Add("19200 baud");
            lstSerialPrinterBaudrate.Items.Add("38400 baud");
            lstSerialPrinterBaudrate.Items.Add("57600 baud");
            lstSerialPrinterBaudrate.Items.Add("115200 baud");
            lstSerialPrinterBaudrate.Items.Add("460800 baud");
            // Only the first match is selected. With no match, SelectedIndex stays -1.
            for (int i = 0; i < lstSerialPrinterBaudrate.Items.Count; i++)
            {
                if (Global.SerialPrinter_Baudrate == Global.parseInt(Convert.ToString(lstSerialPrinterBaudrate.Items[i])))
                {
                    lstSerialPrinterBaudrate.SelectedIndex = i;
                    break;
                }
            }
            // print results
            if (Global.AutoPrinting)
            {
                // Checking ON raises PrintResults_CheckedChanged, which enables every printing
                // control including port and baud rate. The lines below then narrow port and baud
                // rate to the serial case.
                rbtnONPrintResults.Checked = true;
                rbtnOFFPrintResults.Checked = false;
                if (Global.SerialPrinter)
                {
                    lstSerialPrinterPort.Enabled = true;
                    lstSerialPrinterBaudrate.Enabled = true;
                }
                else
                {
                    lstSerialPrinterPort.Enabled = false;
                    lstSerialPrinterBaudrate.Enabled = false;
                }
            }
            else
            {
                // The ON button starts unchecked, so no handler runs here and the printer list
                // keeps its disabled designer state.
                rbtnONPrintResults.Checked = false;
                rbtnOFFPrintResults.Checked = true;
                lstSerialPrinterPort.Enabled = false;
                lstSerialPrinterBaudrate.Enabled = false;
            }
            if (Global.AutoPrinting_PASS)
                chkPrintPass.Checked = true;
            else
                chkPrintPass.Checked = false;

            if (Global.AutoPrinting_FAIL)
                chkPrintFails.Checked = true;
            else
                chkPrintFails.Checked = false;

            // Logging setting
            if (Global.AutoLogging)
            {
                // Checking ON raises rbtnONSaveResult_CheckedChanged, which can clear
                // txtLoggingFile. The stored path is therefore assigned only after this block.
                rbtnONSaveResults.Checked = true;
                rbtnOFFSaveResults.Checked = false;
                txtLoggingFile.Enabled = true;
                cmdSelectLoggingFile.Enabled = true;
            }
            else
            {
                rbtnONSaveResults.Checked = false;
                rbtnOFFSaveResults.Checked = true;
                txtLoggingFile.Enabled = false;
                cmdSelectLoggingFile.Enabled = false;
            }
            txtLoggingFile.Text = Global.LoggingFile;
            // serialize setting
            if (Global.Serialize)
            {
                // Raises rbtnONSerialize_CheckedChanged, which enables the clear checkboxes and
                // sets visible and serializeStatus.
                rbtnONSerialize.Checked = true;
                rbtnOFFSerialize.Checked = false;
            }
            else
            {
                rbtnONSerialize.Checked = false;
                rbtnOFFSerialize.Checked = true;
                
            }
            if (Global.Serialize_ClearFail)
                chkSerialClearFail.Checked = true;
            else
                chkSerialClearFail.Checked = false;
            if (Global.Serialize_ClearPass)
                chkSerialClearPass.Checked = true;
            else
                chkSerialClearPass.Checked = false;
            // Password
            txtEMPass.Text = Global.EngineeringMode_Pass;
            // Off Windows, the form's background is set and Global.ColorizeControls is given the
            // form's controls.
            if (!Global.isWindows)
            {
                this.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(this.Controls);
            }
        }

        /// <summary>
        /// The designer sets KeyPreview, so Escape reaches this handler even when a child control
        /// has focus. Close without a DialogResult leaves Global unchanged.
        /// </summary>
        private void frmSettings_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) Close();
        }

        /// <summary>
        /// Subscribed only to the ON button. A radio group raises CheckedChanged on both check and
        /// uncheck, so this runs on every switch. The two tests are separate ifs, and the OFF
        /// branch runs last.
        /// </summary>
        public void rbtnONSerialize_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnONSerialize.Checked == true)
            {
                visible = true;
                chkSerialClearPass.Enabled = true;
                chkSerialClearFail.Enabled = true;
                serializeStatus = "Serialize ON ";
            }
            if (rbtnOFFSerialize.Checked == true)
            {
                visible = false;
                chkSerialClearPass.Enabled = false;
                chkSerialClearFail.Enabled = false;
                serializeStatus = "Serialize OFF";
            }
            cancelSerialize = true;
        }
        /// <summary>
        /// If both conditions hold, the OFF branch runs last and its values stand. The OFF branch
        /// also empties the path, so switching back on means picking a file again, which OK
        /// enforces.
        /// </summary>
        public void rbtnONSaveResult_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnONSaveResults.Checked == true || rbtnOFFSaveResults.Checked == false)
            {
                cmdSelectLoggingFile.Enabled = true;
                txtLoggingFile.Enabled = true;
                loggingStatus = "Logging ON ";
            }
            if (rbtnOFFSaveResults.Checked == true || rbtnONSaveResults.Checked == false)
            {
                cmdSelectLoggingFile.Enabled = false;
                txtLoggingFile.Text = "";
                txtLoggingFile.Enabled = false;
                loggingStatus = "Logging OFF";
            }
            cancelSave = true;
        }
        /// <summary>
        /// The ON branch enables port and baud rate whatever printer is selected.
        /// lstPrinters_SelectedIndexChanged sets them again only when the selection changes.
        /// </summary>
        public void PrintResults_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnONPrintResults.Checked == true || rbtnOFFPrintResults.Checked == false)
            {
                lstPrinters.Enabled = true;
                chkPrintPass.Enabled = true;
                chkPrintFails.Enabled = true;
                lstSerialPrinterPort.Enabled = true;
                lstSerialPrinterBaudrate.Enabled = true;
            }
            if (rbtnOFFPrintResults.Checked == true || rbtnONPrintResults.Checked == false)
            {
                lstPrinters.Enabled = false;
                chkPrintPass.Enabled = false;
                chkPrintFails.Enabled = false;
                lstSerialPrinterPort.Enabled = false;
                lstSerialPrinterBaudrate.Enabled = false;
            }
            cancelPrint = true;
        }
        /// <summary>
        /// Rebuilds all three status strings from the ON buttons alone. The OFF buttons are not
        /// consulted.
        /// </summary>
        public void printingStatusStrip()
        {
            if (rbtnONSerialize.Checked == true)
            {
                serializeStatus = "Serialize ON ";
            }
            if (rbtnONSerialize.Checked == false)
            {
                serializeStatus = "Serialize OFF";
            }
            if (rbtnONSaveResults.Checked == true)
            {
                loggingStatus = "Logging ON ";
            }
            if (rbtnONSaveResults.Checked == false)
            {
                loggingStatus = "Logging OFF";
            }
            if (rbtnONPrintResults.Checked == true)
            {
                printingStatus = "Printing ON ";
            }
            if (rbtnONPrintResults.Checked == false)
            {
                printingStatus = "Printing OFF";
            }
        }

        /// <summary>
        /// Runs when the user confirms a file name, before ShowDialog returns. The path goes into
        /// the text box at this point.
        /// </summary>
        private void saveResults_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            txtLoggingFile.Text = saveResults.FileName;
            // AddExtension is set after the first confirmation, so it affects only later openings
            // of the dialog.
            saveResults.Filter.Insert(1, ".txt");
            saveResults.AddExtension = true;
        }
        /// <summary>
        /// Swallows every character key, so typing cannot change the printer selection. Arrow keys
        /// do not raise KeyPress.
        /// </summary>
        private void cbPrinter_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Nothing is written to Global. Setting DialogResult on a modal form closes it.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            printingStatusStrip();
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Every failed check shows a warning and returns, leaving the dialog open with Global
        /// unchanged. Writes to Global start only after all checks pass.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            // Print results
            if (rbtnONPrintResults.Checked == true)
            {
                // Prit results - ON - No printer is selected
                if (lstPrinters.SelectedIndex == -1)
                {
                    MessageBox.Show("The printer has not been selected!", "Printer not selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Error
                    return;
                }
                else if (rbtnONPrintResults.Checked == true && chkPrintFails.Checked == false && chkPrintPass.Checked == false)
                {
                    MessageBox.Show("The printing option is enabled but no printing conditions are selected!", "Printing Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // serial printer check
                if (rbtnONPrintResults.Checked == true && lstPrinters.SelectedItem.ToString() == "[SERIAL PRINTER]")
                {
                    if (lstSerialPrinterPort.SelectedIndex == -1)
                    {
                        MessageBox.Show("The Serial printer Port has not been selected!", "Printer not selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    if (lstSerialPrinterBaudrate.SelectedIndex == -1)
                    {
                        MessageBox.Show("The Serial printer Baudrate has not been selected!", "Printer not selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
            }

            // Logging ON - No file path is selected
            if (rbtnONSaveResults.Checked == true && txtLoggingFile.Text.Trim().Length == 0)
            {
                // A path made only of spaces counts as empty, because of Trim.
                MessageBox.Show("The logging file has not been selected!", "Logging file not selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Error
                return;
            }

            // Printing is enabled
            if (rbtnONPrintResults.Checked == true)
            {
                // The printer fields of the type not chosen are left alone. A serial choice keeps
                // the old DefaultPrinter, and a named printer keeps the old serial port and baud
                // rate.
                Global.AutoPrinting = true;
                if (lstPrinters.SelectedItem.ToString() == "[SERIAL PRINTER]")
                {
                    Global.SerialPrinter = true;
                    Global.SerialPrinter_Port = lstSerialPrinterPort.Items[lstSerialPrinterPort.SelectedIndex].ToString();
                    Global.SerialPrinter_Baudrate = Global.parseInt(Convert.ToString(lstSerialPrinterBaudrate.Items[lstSerialPrinterBaudrate.SelectedIndex]));
                }
                else
                {
                    // Trimmed, so a name with outer spaces is stored without them and may not
                    // match an installed printer on the next load.
                    Global.DefaultPrinter = Convert.ToString(lstPrinters.Items[lstPrinters.SelectedIndex]).Trim();
                    Global.SerialPrinter = false;
                }
                // Print fails printing is enabled
                if (chkPrintFails.Checked == true)
                    Global.AutoPrinting_FAIL = true;
                else
                    Global.AutoPrinting_FAIL = false;
                // Print pass printing is enabled
                if (chkPrintPass.Checked == true)
                    Global.AutoPrinting_PASS = true;
                else
                    Global.AutoPrinting_PASS = false;
            }
            // Store to Global - No printing
            else
            {
                // Auto printing disabled
                Global.AutoPrinting = false;
            }

            // Logging is enabled
            if (rbtnONSaveResults.Checked == true)
            {
                // The path is trimmed before storing. Turning logging off keeps the old
                // LoggingFile in Global.
                Global.AutoLogging = true;
                Global.LoggingFile = txtLoggingFile.Text.Trim();
            }
            else
            {
                Global.AutoLogging = false;
            }
            // Serialize is enabled
            if (rbtnONSerialize.Checked == true)
            {
                // The clear-after flags are stored only while serializing is on. Turning it off
                // keeps their previous values.
                Global.Serialize = true;
                if (chkSerialClearFail.Checked == true)
                    Global.Serialize_ClearFail = true;
                else
                    Global.Serialize_ClearFail = false;
                if (chkSerialClearPass.Checked == true)
                    Global.Serialize_ClearPass = true;
                else
                    Global.Serialize_ClearPass = false;
            }
            else
            {
                // Serialize disabled
                Global.Serialize = false;
            }
            // Engineering Mode Password
            Global.EngineeringMode_Pass = txtEMPass.Text;
            // Save settings
            Global.ConfigSave();
            // Closes the modal dialog with OK, only after Global.ConfigSave has been called.
            DialogResult = DialogResult.OK;
        }

        // More button on the Settings >> Logging
        private void cmdSelectLoggingFile_Click(object sender, EventArgs e)
        {
            // Any exception from the dialog or the existence check is swallowed and the current
            // path stays.
            try
            {
                saveResults.Title = "Select Logging file...";
                // The description and the pattern are both "*.*", so every file is listed.
                saveResults.Filter = "*.*|*.*";
                // Cancel keeps the current path.
                if (saveResults.ShowDialog() != DialogResult.OK)
                    return;
                // An existing file needs a Yes before it is used, since logging adds to it. No
                // returns without this method's own assignment.
                if (File.Exists(saveResults.FileName))
                {
                    if (MessageBox.Show("This file already exists and the test will add more data to it." + Environment.NewLine + "Are you sure you want to continue?", "Continue?", MessageBoxButtons.YesNo, MessageBoxIcon.Question)== DialogResult.No)
                        return;
                }
                txtLoggingFile.Text = saveResults.FileName;
                // Moves the caret to the end of the path.
                txtLoggingFile.SelectionStart = txtLoggingFile.Text.Length;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enables the port and baud-rate lists only for the serial entry at index 0. Any installed
        /// printer disables them.
        /// </summary>
        private void lstPrinters_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstPrinters.SelectedItem.ToString() == "[SERIAL PRINTER]")
            {
                lstSerialPrinterPort.Enabled = true;
                lstSerialPrinterBaudrate.Enabled = true;
            }
            else
            {
                lstSerialPrinterPort.Enabled = false;
                lstSerialPrinterBaudrate.Enabled = false;
            }
        }


        
    }
}
