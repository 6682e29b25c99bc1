/*
 * Runs a guided stability check and manages how the form listens for the measuring device.
 * RunMeasurement loops over three sensors and four rounds per sensor, and keeps a per-channel
 * minimum and maximum of each reading. It then highlights and reports any checked row whose values
 * are zero, spread too far or fall at or below the signal limit. ConnectDevice sends the chosen
 * mode to the device and turns on listening through either a serial callback or pollTimer.
 * OnSerialDataReceived gathers text in receiveBuffer until a terminated reply arrives, then sets
 * stopEvent. The fields ackPending, cancelRequested and stopEvent link that handler and the busy
 * overlay's stop button to the wait loop inside RunMeasurement.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using System.Resources;

public sealed partial class MainForm : Form
{
    private void RunMeasurement(object sender, EventArgs e)
    {
        bool allInRange = true;
        string[] sensors;
        float[] minA, maxA, minB, maxB, minAmplitude, maxAmplitude, minSignal, maxSignal;
        AppState.RunStatus status;
        int row;
        // Cleared first, so every early return leaves the check marked as not done. It is set to
        // true only at the end of a completed run.
        stabilityChecked = false;
        // Commits a pending cell edit, so the checkbox values in Cells[1] that are read later
        // match what the user last entered.
        if (dataGrid.IsCurrentCellInEditMode)
        {
            dataGrid.EndEdit();
        }
        if (!HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // Basic mode only allows the first source entry. These early returns happen before any
        // control is disabled, so nothing needs restoring.
        if (AppState.Mode == AppState.RunMode.Basic && sourceCombo.SelectedIndex > 0)
        {
            MessageBox.Show(this, StringTable.Get(218841153) + Environment.NewLine + StringTable.Get(218841230), StringTable.Get(218841311), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        if (!confirmCheckBox.Checked)
        {
            MessageBox.Show(this, StringTable.Get(218841381) + Environment.NewLine + StringTable.Get(218841230), StringTable.Get(218841311), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        stabilityIcon.Image = ResourceBitmaps.RunningIcon();
        primaryActionIcon.Image = ResourceBitmaps.PendingIcon();
        compareIcon.Image = ResourceBitmaps.PendingIcon();
        dataGrid.ClearSelection();
        SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        ResetRowFlags();

        int length = GetCheckedRowNumbers().Length;
        progressBar.Value = 0;
        // Sized from the number of checked rows. For example, 2 checked rows give 3*(2+2) + 5*2 +
        // 2 = 24 steps. This method performs two steps per sensor itself.
        progressBar.Maximum = (3 * (2 + length)) + (5 * length) + 2;
        progressBar.Visible = true;
        progressBar.Step = 1;

        // Every return inside this block, including the user's cancels, passes through the finally
        // block, which re-enables controls and restores the cursor, overlay and progress bar.
        try
        {
            DialogResult result = MessageBox.Show(this, StringTable.Get(218841495) + Environment.NewLine + StringTable.Get(218871587) + Environment.NewLine + StringTable.Get(218841615) + Environment.NewLine + StringTable.Get(218841769), StringTable.Get(218841781), MessageBoxButtons.OKCancel, MessageBoxIcon.None);

            if (result == DialogResult.Cancel)
            {
                stabilityIcon.Image = ResourceBitmaps.FailIcon();
                return;
            }

            dataGrid.ClearSelection();

            // The three sensor names are measured in this order, and each one gets its own
            // confirmation dialog.
            sensors = new string[] { StringTable.Get(218854070), StringTable.Get(218854028), StringTable.Get(218854040) };
            for (int sensor = 0; sensor < 3; sensor++)
            {
                bool askRange = true;
                string sensorList = string.Empty;
                foreach (string name in sensors)
                {
                    // Builds one line per sensor, and the sensor being measured now gets a
                    // different suffix from the other two.
                    sensorList += name == sensors[sensor] ? Environment.NewLine + StringTable.Get(218841892) + name + StringTable.Get(218841865) : Environment.NewLine + StringTable.Get(218841892) + name + StringTable.Get(218841917);
                }
                result = MessageBox.Show(this, StringTable.Get(218847451) + sensors[sensor] + StringTable.Get(218841860) + Environment.NewLine + StringTable.Get(218841876) + sensorList, sensors[sensor] + StringTable.Get(218841924) + Environment.NewLine + StringTable.Get(218841936), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                if (result == DialogResult.Cancel)
                {
                    stabilityIcon.Image = ResourceBitmaps.FailIcon();
                    return;
                }
                // Blocks the UI thread for two seconds after the user confirms, before the first
                // round starts.
                Thread.Sleep(2000);
                progressBar.PerformStep();

                // New arrays for each sensor, so each sensor is judged only on its own four
                // rounds. The start values below are replaced in round 0 for every checked row,
                // and only checked rows are evaluated later.
                minA = new float[AppState.ChannelCount];
                maxA = new float[AppState.ChannelCount];
                minB = new float[AppState.ChannelCount];
                maxB = new float[AppState.ChannelCount];
                minAmplitude = new float[AppState.ChannelCount];
                maxAmplitude = new float[AppState.ChannelCount];
                minSignal = new float[AppState.ChannelCount];
                maxSignal = new float[AppState.ChannelCount];
                for (row = 0; row < AppState.ChannelCount; row++)
                {
                    minA[row] = 1f;
                    maxA[row] = 0f;
                    minB[row] = 1f;
                    maxB[row] = 0f;
                    minSignal[row] = 1E+10f;
                    maxSignal[row] = 1f;
                }
                // Four rounds. Each one produces a fresh set of records that widens the per-row
                // minimum and maximum.
                for (int round = 0; round < 4; round++)
                {
                    statusLabel.Text = sensors[sensor] + StringTable.Get(218871649) + (round + 1).ToString() + StringTable.Get(218849633) + 4.ToString() + StringTable.Get(218838398);
                    AppState.CurrentProcessMode = AppState.ProcessMode.Normal;
                    ResetRowFlags();
                    // Without auto-listen, RunStep drives the measurement directly. With
                    // auto-listen, the code waits for the device to report and then runs
                    // ExecuteActions.
                    if (!AppState.AutoListen)
                    {
                        string prompt = StringTable.Get(218871667) + sensors[sensor] + StringTable.Get(218838376) + (round + 1).ToString() + StringTable.Get(218837219) + 4.ToString() + StringTable.Get(218849660);
                        ShowBusyOverlay(true, prompt, false);
                        statusLabel.Text = prompt;
                        status = RunStep(ref progressBar);
                    }
                    else
                    {
                        // Marks the next terminator as the answer to this round. The data handler
                        // then only sets stopEvent and does not start a calculation through
                        // measureButton.
                        ackPending = true;
                        ShowBusyOverlay(true, StringTable.Get(218849611) + (round + 1).ToString() + StringTable.Get(218837219) + 4.ToString() + StringTable.Get(218849660), true);
                        statusLabel.Text = StringTable.Get(218849696);

                        // Listening must be active for the device's reply to reach
                        // OnSerialDataReceived, which ends the wait below.
                        StartListening();

                        cancelRequested = false;
                        // Reset after StartListening so that a Set left over from an earlier reply
                        // or cancel does not end this wait at once.
                        stopEvent.Reset();
                        // Polls every 5 ms and pumps messages, so the overlay's stop button and
                        // any Invoke calls from the serial handler can run on this thread. The
                        // loop ends when stopEvent is set by a reply or by OnCancelClicked, and
                        // cancelRequested tells the two apart.
                        while (!stopEvent.WaitOne(5) && !cancelRequested)
                        {
                            Application.DoEvents();
                        }
                        if (cancelRequested)
                        {
                            stabilityIcon.Image = ResourceBitmaps.FailIcon();
                            return;
                        }
                        ShowBusyOverlay(false, string.Empty, false);

                        status = ExecuteActions(ref progressBar);
                    }

                    // Any status other than Ok stops the whole check. The rows are refreshed so
                    // the grid shows the failing state.
                    if (status != AppState.RunStatus.Ok)
                    {
                        RefreshRowStates();
                        ShowActionWarning(status);
                        stabilityIcon.Image = ResourceBitmaps.FailIcon();
                        return;
                    }

                    UpdateRowValues(true);

                    // Only rows ticked in Cells[1] take part. The cast assumes that cell holds a
                    // bool.
                    for (row = 0; row < AppState.ChannelCount; row++)
                    {
                        if ((bool)dataGrid.Rows[row].Cells[1].Value)
                        {
                            // Round 0 seeds both minimum and maximum from the first reading, and
                            // continue skips the comparisons that would otherwise run against the
                            // start values.
                            if (round == 0)
                            {
                                minA[row] = records[row].ReadingA;
                                maxA[row] = records[row].ReadingA;
                                minB[row] = records[row].ReadingB;
                                maxB[row] = records[row].ReadingB;
                                minAmplitude[row] = records[row].Amplitude;
                                maxAmplitude[row] = records[row].Amplitude;
                                minSignal[row] = records[row].Signal;
                                maxSignal[row] = records[row].Signal;
                                continue;
                            }
                            if (records[row].ReadingA < minA[row])
                            {
                                minA[row] = records[row].ReadingA;
                            }
                            if (records[row].ReadingA > maxA[row])
                            {
                                maxA[row] = records[row].ReadingA;
                            }
                            if (records[row].ReadingB < minB[row])
                            {
                                minB[row] = records[row].ReadingB;
                            }
                            if (records[row].ReadingB > maxB[row])
                            {
                                maxB[row] = records[row].ReadingB;
                            }
                            if (records[row].Amplitude < minAmplitude[row])
                            {
                                minAmplitude[row] = records[row].Amplitude;
                            }
                            if (records[row].Amplitude > maxAmplitude[row])
                            {
                                maxAmplitude[row] = records[row].Amplitude;
                            }
                            if (records[row].Signal < minSignal[row])
                            {
                                minSignal[row] = records[row].Signal;
                            }
                            if (records[row].Signal > maxSignal[row])
                            {
                                maxSignal[row] = records[row].Signal;
                            }
                        }
                    }
                    // The range warning is asked after each round until the user answers Yes. No
                    // aborts the run. Yes marks the result as not all in range and stops asking
                    // for the rest of this sensor's rounds, because askRange is reset to true for
                    // each sensor. Any other answer moves on and asks again next round.
                    if (askRange)
                    {
                        DialogResult rangeResult = ShowRangeWarning(AppState.ExtendedMode, true);
                        if (rangeResult == DialogResult.No)
                        {
                            stabilityIcon.Image = ResourceBitmaps.FailIcon();
                            return;
                        }
                        if (rangeResult == DialogResult.Yes)
                        {
                            allInRange = false;
                            askRange = false;
                        }
                    }
                }

                // Runs the checks on each checked row in this order: zero A reading, zero B
                // reading, A spread, B spread, relative amplitude spread, then low signal. Each
                // failed check highlights its cell, and Cancel aborts the run. These checks never
                // change allInRange, so they do not affect the final pass or fail.
                for (row = 0; row < AppState.ChannelCount; row++)
                {
                    if ((bool)dataGrid.Rows[row].Cells[1].Value)
                    {
                        if (minA[row] == 0f || maxA[row] == 0f)
                        {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReadingA]].Style.BackColor = highlightColor;
                            // The wording depends on the Signal from the last round. When that
                            // Signal is at or below MinimumSignal, an extra line is added.
                            string text = records[row].Signal > AppState.MinimumSignal
                                ? StringTable.Get(218871618) + Environment.NewLine + StringTable.Get(218871691)
                                : StringTable.Get(218871745) + Environment.NewLine + StringTable.Get(218871691) + Environment.NewLine + StringTable.Get(218871822);
                            if (MessageBox.Show(this, text, StringTable.Get(218871802), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                            {
                                stabilityIcon.Image = ResourceBitmaps.FailIcon();
                                return;
                            }
                        }

                        if (minB[row] == 0f || maxB[row] == 0f)
                        {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReadingB]].Style.BackColor = highlightColor;
                            string text = records[row].Signal > AppState.MinimumSignal
                                ? StringTable.Get(218871872) + Environment.NewLine + StringTable.Get(218871691)
                                : StringTable.Get(218871945) + Environment.NewLine + StringTable.Get(218871691) + Environment.NewLine + StringTable.Get(218871822);
                            if (MessageBox.Show(this, text, StringTable.Get(218871802), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                            {
                                stabilityIcon.Image = ResourceBitmaps.FailIcon();
                                return;
                            }
                        }

                        // An absolute spread limit. For example, a maximum of 0.52 and a minimum
                        // of 0.48 give 0.04, which exceeds 0.03 and is flagged.
                        if ((maxA[row] - minA[row]) > 0.03f)
                        {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReadingA]].Style.BackColor = highlightColor;
                            if (MessageBox.Show(this, StringTable.Get(218872054) + Environment.NewLine + StringTable.Get(218872120), StringTable.Get(218872161), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                            {
                                stabilityIcon.Image = ResourceBitmaps.FailIcon();
                                return;
                            }
                        }
                        if ((maxB[row] - minB[row]) > 0.03f)
                        {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReadingB]].Style.BackColor = highlightColor;
                            if (MessageBox.Show(this, StringTable.Get(218872141) + Environment.NewLine + StringTable.Get(218872120), StringTable.Get(218872247), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                            {
                                stabilityIcon.Image = ResourceBitmaps.FailIcon();
                                return;
                            }
                        }
                        // A spread relative to the maximum. For example, a maximum of 10 and a
                        // minimum of 7.5 give 2.5 / 10 = 0.25, which exceeds 0.2 and is flagged.
                        if (((maxAmplitude[row] - minAmplitude[row]) / maxAmplitude[row]) > 0.2f)
                        {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Amplitude]].Style.BackColor = highlightColor;
                            if (MessageBox.Show(this, StringTable.Get(218872211) + Environment.NewLine + StringTable.Get(218872120), StringTable.Get(218872283), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                            {
                                stabilityIcon.Image = ResourceBitmaps.FailIcon();
                                return;
                            }
                        }
                        // Uses the lowest signal across the four rounds, so a single weak round is
                        // enough to flag the row.
                        if (minSignal[row] <= AppState.MinimumSignal)
                        {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Signal]].Style.BackColor = highlightColor;
                            if (MessageBox.Show(this, StringTable.Get(218872383) + (row + 1).ToString() + StringTable.Get(218872349) + Environment.NewLine + StringTable.Get(218872120), StringTable.Get(218872283), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                            {
                                stabilityIcon.Image = ResourceBitmaps.FailIcon();
                                return;
                            }
                        }
                    }
                }
                progressBar.PerformStep();
            }
            if (MessageBox.Show(this, StringTable.Get(218842099), StringTable.Get(218842159), MessageBoxButtons.OK, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
            {
                stabilityIcon.Image = ResourceBitmaps.FailIcon();
            }
            else
            {
                // allInRange is false only when the user answered Yes to a range warning. In both
                // branches, stabilityChecked becomes true, so it means the check ran to the end,
                // not that it passed.
                if (!allInRange)
                {
                    stabilityIcon.Image = ResourceBitmaps.FailIcon();
                    MessageBox.Show(this, StringTable.Get(218872432) + Environment.NewLine + StringTable.Get(218872459), StringTable.Get(218872468), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    stabilityIcon.Image = ResourceBitmaps.PassIcon();
                    MessageBox.Show(this, StringTable.Get(218872548), StringTable.Get(218848179), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                stabilityChecked = true;
            }
        }
        finally
        {
            // In auto-listen mode, listening is started again whatever way the run ended. This
            // matters because receiving a reply can switch listening off.
            if (AppState.AutoListen)
            {
                StartListening();
            }
            SetControlsEnabled(true);
            ShowBusyOverlay(false, string.Empty, false);
            this.Cursor = Cursors.Default;
            // Restores the form's Enabled state as well as the individual controls handled by
            // SetControlsEnabled.
            this.Enabled = true;
            progressBar.Visible = false;
        }
    }
    private void OpenReport(object sender, EventArgs e)
    {
        string path = string.Empty;
        // An empty documentName means there is no report to open. The same test hides the print
        // and load menu items.
        if (documentName.Length == 0)
        {
            return;
        }
        // In standalone mode the report is looked up under the application's startup folder.
        // Otherwise the folder path is assembled from string-table entries. In both cases
        // documentName is the final part of the path.
        path = AppState.IsStandalone ? Path.Combine(Application.StartupPath, StringTable.Get(218872535), documentName) : Path.Combine(StringTable.Get(218837219), StringTable.Get(218835670), StringTable.Get(218870413), StringTable.Get(218837243), StringTable.Get(218836187), StringTable.Get(218837233), StringTable.Get(218838144).ToLower(), StringTable.Get(218872535), documentName);
        if (File.Exists(path))
        {
            AppState.OpenDocument(this, path);
        }
        else
        {
            MessageBox.Show(this, StringTable.Get(218872615) + documentName + StringTable.Get(218872585), StringTable.Get(218872678), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }
    private void ShowAbout(object sender, EventArgs e)
    {
        MessageBox.Show(this, StringTable.Get(218872695) + Environment.NewLine + StringTable.Get(218872734) + Environment.NewLine + Environment.NewLine + StringTable.Get(218872931), StringTable.Get(218872984), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }
    /// <summary>
    /// The print and load items use the same empty-documentName test as OpenReport. The calibration
    /// and diagnostics items are shown only when allowEdits is true.
    /// </summary>
    private void UpdateMenuVisibility(object sender, EventArgs e)
    {
        footerPrintItem.Visible = documentName.Length > 0;
        footerLoadItem.Visible = documentName.Length > 0;
        calibrationMenuItem.Visible = allowEdits;
        diagnosticsMenuItem.Visible = allowEdits;
    }
    private void OnSerialModeChanged(object sender, EventArgs e)
    {
        // Does nothing when the checkbox already matches the current mode. This also covers the
        // change event firing again after a successful switch.
        if (continuousCheckBox.Checked == AppState.AutoListen)
        {
            return;
        }
        // Disables the form and key handling while ConnectDevice talks to the device.
        // ConnectDevice's failure paths restore the same three settings before returning.
        this.Enabled = false;
        this.Cursor = Cursors.WaitCursor;
        this.KeyPreview = false;
        ConnectDevice();
        this.Enabled = true;
        this.Cursor = Cursors.Default;
        this.KeyPreview = true;
    }
    /// <summary>
    /// Before switching modes, clears the partial reply text and the stop signal. It also stops the
    /// current listener, the serial callback or pollTimer, so that no handler takes the reply to
    /// the command sent below.
    /// </summary>
    private void ConnectDevice()
    {
        receiveBuffer = string.Empty;
        stopEvent.Reset();
        DataSource.ServerReply reply;
        if (AppState.IsStandalone)
        {
            AppState.Device.SetListening(false);
        }
        else
        {
            pollTimer.Enabled = false;
        }
        string channel;
        // The channel text depends on both confirmCheckBox and the source index. Index 0 maps to a
        // fixed entry, and other indices are appended or formatted as numbers.
        if (confirmCheckBox.Checked)
        {
            channel = sourceCombo.SelectedIndex == 0 ? StringTable.Get(218873064) : StringTable.Get(218831491) + sourceCombo.SelectedIndex.ToString(string.Empty);
        }
        else
        {
            channel = sourceCombo.SelectedIndex == 0 ? StringTable.Get(218873057) : sourceCombo.SelectedIndex.ToString(StringTable.Get(218837633));
        }

        // In continuous mode the channel is sent with the command. Otherwise a single fixed
        // command is written.
        if (continuousCheckBox.Checked)
        {
            AppState.Device.Write(StringTable.Get(218873086) + channel);
        }
        else
        {
            AppState.Device.Write(StringTable.Get(218873031));
        }
        // Sends a terminated command and waits for the reply. An Elapsed value that reaches 400,
        // the limit passed here, is treated as no answer in time.
        reply = AppState.Device.SendCommand(400, 0, StringTable.Get(218838722) + AppState.Terminator, false);

        if (reply.Elapsed >= 400)
        {
            MessageBox.Show(this, StringTable.Get(218873122) + Environment.NewLine + StringTable.Get(218873098), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            this.KeyPreview = true;
            this.Enabled = true;
            this.Cursor = Cursors.Default;
            return;
        }
        // A failed or empty reply is reported as a separate error. In either failure case,
        // AutoListen keeps its old value and no listener is started.
        if (reply.Failed || reply.Text.Length == 0)
        {
            MessageBox.Show(this, StringTable.Get(218834033) + Environment.NewLine + StringTable.Get(218873098), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            this.KeyPreview = true;
            this.Enabled = true;
            this.Cursor = Cursors.Default;
            return;
        }
        // AutoListen changes only after the device has answered, so the stored mode follows what
        // the device accepted.
        AppState.AutoListen = continuousCheckBox.Checked;
        if (AppState.AutoListen)
        {
            if (AppState.IsStandalone)
            {
                AppState.Device.DataReceived = new DataSource.LineCallback(OnSerialDataReceived);
                AppState.Device.SetListening(true);
            }
            else
            {
                pollTimer.Enabled = true;
            }
        }
    }
    /// <summary>
    /// SerialPort raises this event on a worker thread, so work on the form is marshalled through
    /// Invoke.
    /// </summary>
    private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        string text = string.Empty;
        SerialPort port = (SerialPort)sender;
        if (port.BytesToRead == 0)
        {
            return;
        }
        text = port.ReadExisting();
        if (text.Length == 0)
        {
            return;
        }
        // Text builds up across events until a full terminated reply is present. LastIndexOf means
        // several replies arriving in one chunk are handled once.
        receiveBuffer += text;
        int end;
        if ((end = receiveBuffer.LastIndexOf(StringTable.Get(218838722) + AppState.Terminator)) == -1)
        {
            return;
        }
        if (InvokeRequired)
        {
            Invoke(new Action(RunRefresh));
        }
        else
        {
            StopListening();
        }
        // Keeps only the text after the marker. The 2 in the offset must equal the length of the
        // text placed before Terminator in the marker searched above. For example, with the marker
        // at index 10 and a one-character Terminator, text from index 13 onward is kept.
        receiveBuffer = receiveBuffer.Substring(end + 2 + AppState.Terminator.Length);
        // Wakes the wait loop in RunMeasurement when it is waiting.
        stopEvent.Set();
        // Outside a measurement wait, a complete reply starts a calculation as if measureButton
        // were clicked.
        if (!ackPending)
        {
            if (measureButton.InvokeRequired)
            {
                Invoke(new InvokeHandler(OnMeasureClick), sender, new EventArgs());
            }
            else
            {
                measureButton.PerformClick();
            }
        }
        // Cleared after every complete reply, so only one reply counts as the answer to a
        // measurement round.
        ackPending = false;
    }
    /// <summary>
    /// In standalone mode the callback is attached only when the device is not already listening,
    /// so repeated calls do not register it again. Otherwise listening means the poll timer is
    /// running.
    /// </summary>
    public void StartListening()
    {
        if (AppState.IsStandalone)
        {
            if (!AppState.Device.IsListening())
            {
                AppState.Device.DataReceived = new DataSource.LineCallback(OnSerialDataReceived);
                AppState.Device.SetListening(true);
                return;
            }
        }
        else
        {
            pollTimer.Enabled = true;
        }
    }
    /// <summary>
    /// Detaches the callback as well as stopping listening, so no further serial events reach the
    /// form.
    /// </summary>
    public void StopListening()
    {
        if (AppState.IsStandalone)
        {
            AppState.Device.SetListening(false);
            AppState.Device.DataReceived = null;
            return;
        }
        pollTimer.Enabled = false;
    }

    /// <summary>
    /// With showMessage set, centers the overlay on the form and shows the message. Otherwise it
    /// hides the overlay if it is showing.
    /// </summary>
    private void ShowBusyOverlay(bool showMessage, string message, bool showStop)
    {
        if (showMessage)
        {
            // The font shrinks as the text gets longer. Up to 20 characters use size 16, 21 to 44
            // use 14, and 45 or more use 12. For example, a 30-character prompt gets 14.
            float size = 16;
            if (message.Length > 20 && message.Length < 45)
            {
                size = 14;
            }
            else if (message.Length >= 45)
            {
                size = 12;
            }
            busyLabel.Font = new Font(busyLabel.Font.FontFamily, size);
            busyPanel.Left = Width / 2 - busyPanel.Width / 2;
            busyPanel.Top = Height / 2 - busyPanel.Height / 2;
            busyPanel.BringToFront();
            busyPanel.Visible = true;
            busyStopButton.Visible = showStop;
            if (showStop)
            {
                busyStopButton.BringToFront();
                // Refresh paints the button at once, because the caller may carry on working
                // without returning to the message loop.
                busyStopButton.Refresh();
            }
            busyLabel.Text = message;
            busyLabel.Refresh();
            return;
        }
        if (busyPanel.Visible)
        {
            busyPanel.Visible = false;
            // Clears any background image when hiding, so the next time the overlay is shown it
            // starts without one.
            busyPanel.BackgroundImage = null;
        }
    }
    /// <summary>
    /// Setting the flag lets the wait loop in RunMeasurement tell a user stop apart from a device
    /// reply, since both set stopEvent.
    /// </summary>
    private void OnCancelClicked(object sender, EventArgs e)
    {
        cancelRequested = true;
        stopEvent.Set();
    }
    /// <summary>
    /// isAutoRefresh stays true only while a mouse button is held down on the panel.
    /// </summary>
    private void OnPanelMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        isAutoRefresh = true;
    }
    private void OnPanelMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        isAutoRefresh = false;
    }
}
