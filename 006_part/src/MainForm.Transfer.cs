/*
 * Runs a device transfer for the checked grid rows: RunTransfer checks preconditions, locks the
 * form and sizes the progress bar, then calls TransferSelectedRows and restores the UI whatever
 * the outcome. TransferSelectedRows first validates every checked row's color cells, then sends
 * two rounds of per-row commands. For each of three channels it then measures, through RunStep or
 * through ExecuteActions after waiting on stopEvent, and reads two replies per row. Last, it
 * writes those stored replies and the grid's start, end and delta values back per row. All device
 * traffic goes through AppState.SendCommand with AppState.Device and one shared reply string. Each
 * early exit returns false, so RunTransfer shows the fail icon.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ColumnKey = AppState.ColumnKey;
using ProcessMode = AppState.ProcessMode;
using RunStatus = AppState.RunStatus;

public sealed partial class MainForm : Form
{
    private void RunTransfer()
    {
        // Indexed by 0-based row and sized to AppState.ChannelCount, so it can hold one flag for
        // every channel row the later loops walk.
        bool[] selectedRows = new bool[AppState.ChannelCount];
        // Commits a cell still being edited so that CollectCheckedRows and the later cell reads
        // see the typed value and not the value from before the edit.
        if (this.dataGrid.IsCurrentCellInEditMode)
        {
            this.dataGrid.EndEdit();
        }
        // The run goes ahead only while stabilityChecked is true.
        if (!this.stabilityChecked)
        {
            MessageBox.Show(this, StringTable.DecodeConstString(218848130), StringTable.DecodeConstString(218848192), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // With no checked row there is nothing to send, so the method stops here, before any
        // column is hidden or any control is disabled.
        if (!this.HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.DecodeConstString(218855905), StringTable.DecodeConstString(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // A run is refused while the backup count is below its minimum. Like the two checks above,
        // this leaves the form untouched.
        if (AppState.nrBackups < AppState.nrBackupsMin)
        {
            MessageBox.Show(this, StringTable.DecodeConstString(218856041) + Environment.NewLine + StringTable.DecodeConstString(218856112), StringTable.DecodeConstString(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // Hides the backup, restore and readings file name columns for the run. Nothing in this
        // method makes them visible again.
        this.dataGrid.Columns[this.columnIndexes[ColumnKey.Data_BackupAuto]].Visible = false;
        this.dataGrid.Columns[this.columnIndexes[ColumnKey.Data_RestoreAuto]].Visible = false;
        this.dataGrid.Columns[this.columnIndexes[ColumnKey.Data_BackupAutoFileName]].Visible = false;
        this.dataGrid.Columns[this.columnIndexes[ColumnKey.Data_BackupManualFileName]].Visible = false;
        this.dataGrid.Columns[this.columnIndexes[ColumnKey.Data_RestoreAutoFileName]].Visible = false;
        this.dataGrid.Columns[this.columnIndexes[ColumnKey.Data_RestoreManualFileName]].Visible = false;
        this.dataGrid.Columns[this.columnIndexes[ColumnKey.Data_CalibrationManualReadingsFileName]].Visible = false;
        this.dataGrid.Columns[this.columnIndexes[ColumnKey.Data_CalibrationAutoReadingsFileName]].Visible = false;
        this.dataGrid.Columns[this.columnIndexes[ColumnKey.Data_BackupAutoFileName]].Visible = false;
        this.primaryActionIcon.Image = ResourceBitmaps.RunningIcon();
        this.compareIcon.Image = ResourceBitmaps.PendingIcon();
        this.dataGrid.ClearSelection();
        // The transfer runs synchronously on the UI thread, so controls stay disabled and the wait
        // cursor stays up until TransferSelectedRows returns.
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        // The returned count is compared with AppState.ChannelCount and scales the progress bar. selectedRows
        // is filled in place.
        int selectedCount = this.CollectCheckedRows(ref selectedRows);
        this.progressBar.Value = 0;
        // The bar gets 12 steps per checked row plus 5. It then gets one more step when every row
        // is checked, or one more per checked row otherwise. With ChannelCount 8 and 3 rows
        // checked: 5 + 36 + 3 = 44. With all 8 checked: 5 + 96 + 1 = 102.
        this.progressBar.Maximum = 5 + (12 * selectedCount);
        this.progressBar.Visible = true;
        this.progressBar.Step = 1;
        if (selectedCount == AppState.ChannelCount)
        {
            this.progressBar.Maximum++;
        }
        else
        {
            this.progressBar.Maximum += selectedCount;
        }
        // A false result covers both device errors and a user cancelling, and each of them only
        // swaps in the fail icon. The UI restore below runs in every case.
        if (!this.TransferSelectedRows(selectedRows))
        {
            this.primaryActionIcon.Image = ResourceBitmaps.FailIcon();
        }
        // In the listening mode, TransferSelectedRows stops listening after each channel's
        // measurement. Listening is therefore started again here once the run is over.
        if (AppState.skipColorimeter)
        {
            this.StartListening();
        }
        this.SetControlsEnabled(true);
        // Clears any busy overlay left up by an early return inside TransferSelectedRows.
        this.ShowBusyOverlay(false, string.Empty, false);
        this.Cursor = Cursors.Default;
        this.Enabled = true;
        this.progressBar.Visible = false;
    }

    /// <summary>
    /// Returns true only after every phase finished for every checked row. Rows already marked
    /// DataWritten keep that mark if a later row fails.
    /// </summary>
    private bool TransferSelectedRows(bool[] selectedRows)
    {
        string[] parts;
        // One reply buffer is shared by every SendCommand call. Each call overwrites it, so a
        // reply must be used before the next call.
        string response = string.Empty;
        RunStatus status;
        int index = 0;
        // Validation pass: every checked row is checked before any command reaches the device, so
        // a rejection here sends nothing.
        while (index < AppState.ChannelCount)
        {
            float hue;
            if (selectedRows[index])
            {
                // Any of the six start/end color cells being zero stops the whole run.
                // Convert.ToDecimal turns a null cell into 0, so an empty cell stops it too.
                if ((Convert.ToDecimal(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtStart_Red]].Value) == 0M) || (Convert.ToDecimal(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtEnd_Red]].Value) == 0M) || (Convert.ToDecimal(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtStart_Green]].Value) == 0M) || (Convert.ToDecimal(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtEnd_Green]].Value) == 0M) || (Convert.ToDecimal(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtStart_Blue]].Value) == 0M) || (Convert.ToDecimal(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtEnd_Blue]].Value) == 0M))
                {
                    MessageBox.Show(this, StringTable.DecodeConstString(218846297) + Environment.NewLine + StringTable.DecodeConstString(218848297), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                // The red start and end cells go to HueCalculator.rgb2Hue. GetHue on the returned
                // Color gives degrees from 0 to 360.
                Color color = HueCalculator.rgb2Hue(Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtStart_Red]].Value), Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtEnd_Red]].Value));
                hue = color.GetHue();
                // Red is accepted up to 70 degrees. Above that, the user can go on with Yes or
                // abort the run with No.
                if (hue > 70f)
                {
                    if (MessageBox.Show(this, StringTable.DecodeConstString(218848360) + (index + 1).ToString() + StringTable.DecodeConstString(218848426) + Environment.NewLine + StringTable.DecodeConstString(218856713), StringTable.DecodeConstString(218848432), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                    {
                        return false;
                    }
                }
                color = HueCalculator.rgb2Hue(Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtStart_Green]].Value), Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtEnd_Green]].Value));
                hue = color.GetHue();
                // Green must lie from 75 to 180 degrees inclusive. Outside that range, the same
                // Yes/No choice applies.
                if ((hue < 75f) || (hue > 180f))
                {
                    if (MessageBox.Show(this, StringTable.DecodeConstString(218848415) + (index + 1).ToString() + StringTable.DecodeConstString(218848479) + Environment.NewLine + StringTable.DecodeConstString(218856713), StringTable.DecodeConstString(218848432), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                    {
                        return false;
                    }
                }
                color = HueCalculator.rgb2Hue(Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtStart_Blue]].Value), Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[ColumnKey.Data_ColorAtEnd_Blue]].Value));
                hue = color.GetHue();
                // Blue must lie from 170 to 290 degrees inclusive. A value such as 300 asks the
                // user, and only No ends the run.
                if ((hue < 170f) || (hue > 290f))
                {
                    if (MessageBox.Show(this, StringTable.DecodeConstString(218848571) + (index + 1).ToString() + StringTable.DecodeConstString(218848634) + Environment.NewLine + StringTable.DecodeConstString(218856713), StringTable.DecodeConstString(218848432), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                    {
                        return false;
                    }
                }
            }
            index++;
        }
        // The overlay is shown only after validation has passed, because the device phases start
        // here.
        this.ShowBusyOverlay(true, StringTable.DecodeConstString(218849368), false);
        index = 0;
        // First command round: one command per checked row with a 3000 ms timeout. The bar steps
        // once per row.
        while (index < AppState.ChannelCount)
        {
            if (selectedRows[index])
            {
                this.statusLabel.Text = StringTable.DecodeConstString(218848577) + (index + 1).ToString();
                // Row numbers are 1-based on the device side and are written with a format string.
                // The reply is not checked, only whether the send succeeded.
                if (!AppState.SendCommand(ref AppState.Device, StringTable.DecodeConstString(218835691) + (index + 1).ToString(StringTable.DecodeConstString(218837633)), ref response, 3000))
                {
                    MessageBox.Show(this, StringTable.DecodeConstString(218848699), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                this.progressBar.PerformStep();
            }
            index++;
        }
        this.statusLabel.Text = StringTable.DecodeConstString(218848668);
        index = 0;
        // Second command round with a 1500 ms timeout. Unlike the first round, the bar steps only
        // once after the whole loop.
        while (index < AppState.ChannelCount)
        {
            if (selectedRows[index] && !AppState.SendCommand(ref AppState.Device, StringTable.DecodeConstString(218852882) + (index + 1).ToString(StringTable.DecodeConstString(218837633)) + StringTable.DecodeConstString(218846668), ref response, 1500))
            {
                MessageBox.Show(this, StringTable.DecodeConstString(218846674) + (index + 1).ToString(StringTable.DecodeConstString(218837633)), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            index++;
        }
        this.progressBar.PerformStep();
        // Set only after both command rounds have succeeded for every checked row.
        AppState.deviceFW = ProcessMode.MUNKI;
        this.ResetRowFlags();
        // The channel order here fixes the slot layout of replies and which argument is taken
        // from helperArguments.
        string[] channelNames = new string[] { StringTable.DecodeConstString(218854070), StringTable.DecodeConstString(218854028), StringTable.DecodeConstString(218854040) };
        // Holds the second reply of each checked row for each channel, at slot ChannelCount ×
        // channel + (row − 1). With three channels the 60 slots cover at most 20 rows per group.
        // For example, ChannelCount 8, channel 2 and row 3 land in slot 18.
        string[] replies = new string[60];
        int channel = 0;
        // One pass per channel name: measure, then read two replies for each checked row. The
        // range warning is checked before moving on to the next channel.
        while (channel < channelNames.Length)
        {
            // When the box is checked, the helper program is started and the OK/Cancel prompt
            // below is skipped.
            if (this.openOutputCheckBox.Checked)
            {
                string[] helperArguments = new string[] { StringTable.DecodeConstString(218847260), StringTable.DecodeConstString(218847342), StringTable.DecodeConstString(218847352) };
                // The argument array needs one entry per channel, in the same order as channelNames.
                // Process.Start does not wait for the program, so the 400 ms pause is the only
                // delay before measuring.
                Process.Start(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), StringTable.DecodeConstString(218847306))), StringTable.DecodeConstString(218847314) + helperArguments[channel]);
                Thread.Sleep(400);
            }
            this.statusLabel.Text = StringTable.DecodeConstString(218847469) + channelNames[channel] + StringTable.DecodeConstString(218830810);
            if (!AppState.skipColorimeter)
            {
                if (!this.openOutputCheckBox.Checked && (MessageBox.Show(this, StringTable.DecodeConstString(218847419) + channelNames[channel] + StringTable.DecodeConstString(218848766), StringTable.DecodeConstString(218847382) + channelNames[channel], MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel))
                {
                    return false;
                }
                this.statusLabel.Text = StringTable.DecodeConstString(218855620);
                this.ShowBusyOverlay(true, StringTable.DecodeConstString(218855620), false);
                // RunStep gets the progress bar by ref and returns the status that decides whether
                // the run goes on.
                status = this.RunStep(ref this.progressBar);
            }
            else
            {
                // Listening mode: the form shows an overlay and waits, instead of measuring
                // through RunStep.
                this.ackPending = true;
                this.ShowBusyOverlay(true, StringTable.DecodeConstString(218847419) + channelNames[channel] + StringTable.DecodeConstString(218848707), true);
                this.statusLabel.Text = StringTable.DecodeConstString(218849696);
                this.StartListening();
                // Both cancelRequested and stopEvent are cleared before the wait, so a cancel or a
                // signal left over from an earlier channel cannot end this wait at once.
                this.cancelRequested = false;
                this.stopEvent.Reset();
                // Polls stopEvent every 5 ms and pumps UI messages in between, so the overlay and
                // any cancel input stay live while the UI thread waits.
                while (!this.stopEvent.WaitOne(5) && !this.cancelRequested)
                {
                    Application.DoEvents();
                }
                // A cancel ends the run without a message box. RunTransfer still restores the form
                // and shows the fail icon.
                if (this.cancelRequested)
                {
                    return false;
                }
                this.ShowBusyOverlay(false, string.Empty, false);
                status = this.ExecuteActions(ref this.progressBar);
            }
            // Any status other than Ok from RunStep or ExecuteActions ends the run, after the row
            // states are refreshed.
            if (status != RunStatus.Ok)
            {
                this.RefreshRowStates();
                this.ShowActionWarning(status);
                return false;
            }
            // Runs only after a status of Ok, so the grid is updated from a completed measurement.
            this.UpdateRowValues(true);
            if (AppState.skipColorimeter)
            {
                // Stopped per channel. The next channel's pass, or RunTransfer at the end, starts
                // listening again.
                this.StopListening();
            }
            // Row numbers here and in the write phase are 1-based, while selectedRows and records
            // stay 0-based.
            index = 1;
            while (index <= AppState.ChannelCount)
            {
                if (selectedRows[index - 1])
                {
                    // First reply per row: it must parse as an integer and must be neither 0 nor
                    // 999999, and each case has its own message. Anything else ends the run.
                    if (!AppState.SendCommand(ref AppState.Device, StringTable.DecodeConstString(218834976) + index.ToString(StringTable.DecodeConstString(218837633)), ref response, 1500))
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218848820) + index.ToString(StringTable.DecodeConstString(218837633)), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    int frameStart = 0;
                    if (!int.TryParse(response, out frameStart))
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218848888) + index.ToString(StringTable.DecodeConstString(218837633)) + StringTable.DecodeConstString(218837917) + Environment.NewLine + StringTable.DecodeConstString(218848855), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    if (frameStart == 0)
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218848896) + index.ToString(StringTable.DecodeConstString(218837633)) + StringTable.DecodeConstString(218837917) + Environment.NewLine + StringTable.DecodeConstString(218848855), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    if (frameStart == 999999)
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218849009) + index.ToString(StringTable.DecodeConstString(218837633)) + StringTable.DecodeConstString(218837917) + Environment.NewLine + StringTable.DecodeConstString(218848855), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    // This parses the reply already checked as frameStart a second time. It runs once
                    // per channel, so the field ends up with the value read for the last channel.
                    int.TryParse(response, out this.records[index - 1].deviceFrameStart);
                    // The second reply is stored right away, because the next SendCommand would
                    // overwrite the shared response.
                    if (!AppState.SendCommand(ref AppState.Device, StringTable.DecodeConstString(218849057) + index.ToString(StringTable.DecodeConstString(218837633)), ref response, 1500))
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218849073) + index.ToString(StringTable.DecodeConstString(218837633)), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    int slot = (AppState.ChannelCount * channel) + (index - 1);
                    replies[slot] = response;
                }
                index++;
            }
            // Asked after every channel. A No here drops whatever was read and ends the run before
            // anything is written.
            if (this.ShowRangeWarning(AppState.ExtendedMode, true) == DialogResult.No)
            {
                return false;
            }
            channel++;
        }
        // Write phase: it reads only slots filled in the loop above, because any row that failed
        // there already ended the run.
        this.ShowBusyOverlay(true, StringTable.DecodeConstString(218850266), false);
        index = 1;
        while (index <= AppState.ChannelCount)
        {
            // For each checked row, the order is: three stored reply parts for each channel, then
            // start, end and delta values for each channel, then one closing command.
            if (selectedRows[index - 1])
            {
                // These three arrays are in the same red, green, blue order as channelNames, so
                // index valueChannel picks the matching cells.
                int[] startColumns = new int[] { this.columnIndexes[ColumnKey.Data_ColorAtStart_Red], this.columnIndexes[ColumnKey.Data_ColorAtStart_Green], this.columnIndexes[ColumnKey.Data_ColorAtStart_Blue] };
                int[] endColumns = new int[] { this.columnIndexes[ColumnKey.Data_ColorAtEnd_Red], this.columnIndexes[ColumnKey.Data_ColorAtEnd_Green], this.columnIndexes[ColumnKey.Data_ColorAtEnd_Blue] };
                int[] deltaColumns = new int[] { this.columnIndexes[ColumnKey.Data_FrameDelta_Red], this.columnIndexes[ColumnKey.Data_FrameDelta_Green], this.columnIndexes[ColumnKey.Data_FrameDelta_Blue] };
                int replyChannel = 0;
                while (replyChannel < channelNames.Length)
                {
                    // Splits the stored second reply on spaces. Parts 0 to 2 each go out in their
                    // own command, so the reply must have had at least three space-separated
                    // fields.
                    parts = replies[(AppState.ChannelCount * replyChannel) + (index - 1)].Split(new char[] { ' ' });
                    this.statusLabel.Text = StringTable.DecodeConstString(218847667) + channelNames[replyChannel] + StringTable.DecodeConstString(218830810);
                    if (!AppState.SendCommand(ref AppState.Device, StringTable.DecodeConstString(218849125) + channelNames[replyChannel] + StringTable.DecodeConstString(218847724) + index.ToString(StringTable.DecodeConstString(218837633)) + parts[0], ref response, 5000))
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218849139) + channelNames[replyChannel] + StringTable.DecodeConstString(218849108), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    // A 120 ms pause after each accepted command keeps a fixed gap before the next
                    // command.
                    Thread.Sleep(120);
                    if (!AppState.SendCommand(ref AppState.Device, StringTable.DecodeConstString(218849125) + channelNames[replyChannel] + StringTable.DecodeConstString(218847716) + index.ToString(StringTable.DecodeConstString(218837633)) + parts[1], ref response, 5000))
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218849187) + channelNames[replyChannel] + StringTable.DecodeConstString(218849108), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    Thread.Sleep(120);
                    if (!AppState.SendCommand(ref AppState.Device, StringTable.DecodeConstString(218849125) + channelNames[replyChannel] + StringTable.DecodeConstString(218838390) + index.ToString(StringTable.DecodeConstString(218837633)) + parts[2], ref response, 5000))
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218849156) + channelNames[replyChannel] + StringTable.DecodeConstString(218849108), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    Thread.Sleep(120);
                    // One step per channel here and two per channel in the value loop give nine
                    // steps per row, plus one after the closing command.
                    this.progressBar.PerformStep();
                    replyChannel++;
                }
                int valueChannel = 0;
                while (valueChannel < channelNames.Length)
                {
                    this.statusLabel.Text = StringTable.DecodeConstString(218847740) + index.ToString() + StringTable.DecodeConstString(218830810);
                    double result = 0d;
                    // NormalizeDecimal runs before parsing. If the parse fails, TryParse leaves
                    // result at 0, so 0 is what gets sent.
                    double.TryParse(AppState.NormalizeDecimal(this.dataGrid.Rows[index - 1].Cells[startColumns[valueChannel]].Value.ToString()), out result);
                    // Replacing commas with periods makes the device always get a period as the
                    // decimal separator, whatever the current culture prints.
                    if (!AppState.SendCommand(ref AppState.Device, StringTable.DecodeConstString(218847707) + channelNames[valueChannel] + StringTable.DecodeConstString(218838467) + index.ToString(StringTable.DecodeConstString(218837633)) + result.ToString(StringTable.DecodeConstString(218847703)).Replace(',', '.'), ref response, 10000))
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218847776) + channelNames[valueChannel] + StringTable.DecodeConstString(218847772) + index.ToString(StringTable.DecodeConstString(218837633)), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    Thread.Sleep(120);
                    result = 0d;
                    double.TryParse(AppState.NormalizeDecimal(this.dataGrid.Rows[index - 1].Cells[endColumns[valueChannel]].Value.ToString()), out result);
                    if (!AppState.SendCommand(ref AppState.Device, StringTable.DecodeConstString(218847707) + channelNames[valueChannel] + StringTable.DecodeConstString(218838491) + index.ToString(StringTable.DecodeConstString(218837633)) + result.ToString(StringTable.DecodeConstString(218847703)).Replace(',', '.'), ref response, 10000))
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218847843) + channelNames[valueChannel] + StringTable.DecodeConstString(218847772) + index.ToString(StringTable.DecodeConstString(218837633)), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    Thread.Sleep(120);
                    this.progressBar.PerformStep();
                    result = 0d;
                    double.TryParse(AppState.NormalizeDecimal(this.dataGrid.Rows[index - 1].Cells[deltaColumns[valueChannel]].Value.ToString()), out result);
                    // The delta value uses its own format string, unlike the start and end values
                    // that share one.
                    string command = StringTable.DecodeConstString(218847707) + channelNames[valueChannel] + StringTable.DecodeConstString(218838577) + index.ToString(StringTable.DecodeConstString(218837633)) + result.ToString(StringTable.DecodeConstString(218840946)).Replace(',', '.');
                    if (!AppState.SendCommand(ref AppState.Device, command, ref response, 10000))
                    {
                        MessageBox.Show(this, StringTable.DecodeConstString(218847839) + channelNames[valueChannel] + StringTable.DecodeConstString(218847772) + index.ToString(StringTable.DecodeConstString(218837633)), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    Thread.Sleep(120);
                    this.progressBar.PerformStep();
                    valueChannel++;
                }
                this.statusLabel.Text = StringTable.DecodeConstString(218849273) + index.ToString() + StringTable.DecodeConstString(218830810);
                // Closing command per row with a 5000 ms timeout. It is followed by a longer 300
                // ms pause before the row is marked written.
                if (!AppState.SendCommand(ref AppState.Device, StringTable.DecodeConstString(218849238) + index.ToString(StringTable.DecodeConstString(218837633)), ref response, 5000))
                {
                    MessageBox.Show(this, StringTable.DecodeConstString(218841120) + index.ToString(StringTable.DecodeConstString(218837633)), StringTable.DecodeConstString(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                Thread.Sleep(300);
                this.progressBar.PerformStep();
                // Marked only after every command for this row succeeded. tableData is indexed
                // 0-based like selectedRows.
                AppState.tableData[index - 1].sessionPhase = RowStatus.DataWritten;
            }
            index++;
        }
        // The helper program is started again after all writes, this time with a different fixed
        // argument.
        if (this.openOutputCheckBox.Checked)
        {
            Process.Start(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), StringTable.DecodeConstString(218847306))), StringTable.DecodeConstString(218848025));
            Thread.Sleep(400);
        }
        // The log is written once, after every checked row has been written.
        AppState.writeLog(ref AppState.Device, AppState.sessionInfo);
        this.isCompleted = true;
        // Clearing this flag and setting isCompleted happen only on this full-success path, never
        // on any early return.
        this.hasUnwrittenChanges = false;
        this.primaryActionIcon.Image = ResourceBitmaps.PassIcon();
        MessageBox.Show(this, StringTable.DecodeConstString(218848066), StringTable.DecodeConstString(218848179), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return true;
    }
}
