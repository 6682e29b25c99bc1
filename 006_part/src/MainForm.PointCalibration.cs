/*
 * Runs a multi-point calibration on the connected device for the channels checked in the grid, and
 * wires two more buttons to a helper program and to the main calculation or transfer action.
 * OnCalibrationClick checks the grid and firmware, then sends a fixed sequence of commands through
 * AppState.SendCommand. It prepares the selected channels, switches averaging and filter to fixed
 * values, takes readings at three points and writes each channel's grid values back. It then
 * restores averaging and filter and saves the device state. The device settings are mirrored in
 * AppState.AverageCount and AppState.FilterLevel, and the finally block compares against those
 * mirrors to undo whatever a run left changed.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Management;

public sealed partial class MainForm : Form
{
    /// <summary>
    /// Any failed command, Cancel answer or missing precondition ends the handler with return.
    /// Checks made before the try block leave no device setting to undo. Returns inside the try
    /// still reach the finally block.
    /// </summary>
    private void OnCalibrationClick(object sender, EventArgs e)
    {
        // Shared reply buffer. Each SendCommand call overwrites it, so a reply must be copied out,
        // as the readings array does, before the next command.
        string response = string.Empty;
        // Filled by CollectCheckedRows, which also returns how many entries it set.
        var selectedRows = new bool[AppState.ChannelCount];
        // The values as they stand; they are captured again just before the device is changed.
        // The finally block sends back whichever of them the run changed and did not restore.
        var savedAverage = AppState.AverageCount; var savedFilter = AppState.FilterLevel;
        // Commits a cell still being edited, so the zero checks and later TryParse calls see the
        // typed value rather than the old one.
        if (dataGrid.IsCurrentCellInEditMode) { dataGrid.EndEdit(); }
        // Returns before the try block, so nothing is disabled or sent and no cleanup is needed.
        if (!this.HasSelectedRows()) { _ = MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk); return; }
        // A firmware version below the minimum stops the run here with a message, before the
        // device is touched.
        if (AppState.FirmwareVersion < AppState.MinimumFirmwareVersion) { _ = MessageBox.Show(this, StringTable.Get(218856041) + Environment.NewLine + StringTable.Get(218856112), StringTable.Get(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk); return; }
        // The three result columns are hidden before the next check, so they stay hidden even when
        // that check returns.
        dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.Result1]].Visible = false; dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.Result2]].Visible = false; dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.Result3]].Visible = false;
        // When the output option is checked, a process with the looked-up name must already be
        // running, or the run stops before anything is sent.
        if (openOutputCheckBox.Checked && Process.GetProcessesByName(StringTable.Get(218846249)).Length == 0) { _ = MessageBox.Show(this, StringTable.Get(218846269), StringTable.Get(218846332), MessageBoxButtons.OK, MessageBoxIcon.Asterisk); return; }
        dataGrid.ClearSelection();
        try
        {
            this.SetControlsEnabled(false);
            this.Cursor = Cursors.WaitCursor;
            // From here on every exit, including exceptions, passes through the finally block,
            // which re-enables the controls disabled above.
            int selectedCount = this.CollectCheckedRows(ref selectedRows);
            this.progressBar.Value = 0;
            // The maximum counts every PerformStep on the Yes path. Per selected channel there are
            // 2 steps in the preparation loop, 3 in each of the three point passes and 1 after
            // them, which makes 12. The 5 fixed steps are averaging, filter, the step after the
            // preparation commands, and the two restores. Example: 2 of the channels selected
            // gives 5 + 24 = 29, plus 2 below, so 31.
            this.progressBar.Maximum = 5 + (12 * selectedCount);
            this.progressBar.Visible = true;
            this.progressBar.Step = 1;
            // The Yes branch sends one combined command when all channels are selected (one step),
            // and one command per channel otherwise (selectedCount steps).
            if (selectedCount == AppState.ChannelCount)
            {
                this.progressBar.Maximum += 1;
            }
            else
            {
                this.progressBar.Maximum += selectedCount;
            }
            // Set when any selected row holds zero in a Low or High cell. Convert.ToDecimal turns
            // a null cell into zero, so an empty cell counts too. Text that is not a number throws
            // instead, and the exception passes through the finally block.
            var hasZero = false;
            int channel;
            for (channel = 0; channel < AppState.ChannelCount; channel++)
            {
                if (selectedRows[channel])
                {
                    // Each zero cell is shaded individually, so every offending cell is marked
                    // before the single warning appears.
                    if (Convert.ToDecimal(this.dataGrid.Rows[channel].Cells[this.columnIndexes[AppState.ColumnKey.Low1]].Value) == decimal.Zero) { hasZero = true; this.ShadeRow(channel, AppState.ColumnKey.Low1); }
                    if (Convert.ToDecimal(this.dataGrid.Rows[channel].Cells[this.columnIndexes[AppState.ColumnKey.High1]].Value) == decimal.Zero) { hasZero = true; this.ShadeRow(channel, AppState.ColumnKey.High1); }
                    if (Convert.ToDecimal(this.dataGrid.Rows[channel].Cells[this.columnIndexes[AppState.ColumnKey.Low2]].Value) == decimal.Zero) { hasZero = true; this.ShadeRow(channel, AppState.ColumnKey.Low2); }
                    if (Convert.ToDecimal(this.dataGrid.Rows[channel].Cells[this.columnIndexes[AppState.ColumnKey.High2]].Value) == decimal.Zero) { hasZero = true; this.ShadeRow(channel, AppState.ColumnKey.High2); }
                    if (Convert.ToDecimal(this.dataGrid.Rows[channel].Cells[this.columnIndexes[AppState.ColumnKey.Low3]].Value) == decimal.Zero) { hasZero = true; this.ShadeRow(channel, AppState.ColumnKey.Low3); }
                    if (Convert.ToDecimal(this.dataGrid.Rows[channel].Cells[this.columnIndexes[AppState.ColumnKey.High3]].Value) == decimal.Zero) { hasZero = true; this.ShadeRow(channel, AppState.ColumnKey.High3); }
                }
            }
            // A zero anywhere cancels the whole run with one warning; no command has been sent
            // yet.
            if (hasZero) { _ = MessageBox.Show(this, StringTable.Get(218846297), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }
            else
            {
                // The listener is stopped while commands are exchanged. The finally block starts
                // it again when AutoListen is set.
                if (AppState.AutoListen) { StopListening(); }
                this.ShowBusyOverlay(true, StringTable.Get(218849368), false);
                this.statusLabel.Text = StringTable.Get(218849368);
                for (channel = 0; channel < AppState.ChannelCount; channel++)
                {
                    if (selectedRows[channel])
                    {
                        // Channel numbers sent to the device are one-based, so index 0 goes out as
                        // 1. A failure returns immediately, and the finally block still runs.
                        if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218846347) + (channel + 1).ToString(StringTable.Get(218837633)) + StringTable.Get(218846360), ref response, 300)) { _ = MessageBox.Show(this, StringTable.Get(218846357), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                        this.progressBar.PerformStep();
                        if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218846403) + (channel + 1).ToString(StringTable.Get(218837633)) + StringTable.Get(218846360), ref response, 300)) { _ = MessageBox.Show(this, StringTable.Get(218846417), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                        this.progressBar.PerformStep();
                    }
                }
                // Captured only now, after the preparation commands, so the finally block compares
                // against the values in force just before averaging and filter are changed.
                savedAverage = AppState.AverageCount; savedFilter = AppState.FilterLevel;
                this.statusLabel.Text = StringTable.Get(218846476);
                this.ShowBusyOverlay(true, StringTable.Get(218846476), false);
                // A failure here shows a message and falls through the else chain to the finally
                // block. The mirror still holds the old averaging, so nothing is resent.
                if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218846560), ref response, 300)) { _ = MessageBox.Show(this, StringTable.Get(218846583), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }
                else
                {
                    // The mirror is updated only after the device accepted the command. That is
                    // what lets the finally block tell whether a restore is owed.
                    AppState.AverageCount = 5;
                    this.progressBar.PerformStep();
                    if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218846626), ref response, 300)) { _ = MessageBox.Show(this, StringTable.Get(218846640), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }
                    else
                    {
                        // With averaging 5 and filter 1, the reading limit used further down
                        // becomes 5000 * 5 * 1 = 25000.
                        AppState.FilterLevel = 1;
                        this.progressBar.PerformStep();
                        this.statusLabel.Text = StringTable.Get(218846702);
                        this.ShowBusyOverlay(true, StringTable.Get(218846702), false);
                        for (channel = 0; channel < AppState.ChannelCount; channel++)
                        {
                            if (selectedRows[channel])
                            {
                                // One command per selected channel, with a larger limit (1500)
                                // than the preparation commands.
                                if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218852882) + (channel + 1).ToString(StringTable.Get(218837633)) + StringTable.Get(218846668), ref response, 1500)) { _ = MessageBox.Show(this, StringTable.Get(218846674) + (channel + 1).ToString(StringTable.Get(218837633)), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                            }
                        }
                        this.progressBar.PerformStep();
                        // The process mode is cleared and the row flags reset before the user is
                        // asked how to continue.
                        AppState.CurrentProcessMode = AppState.ProcessMode.None;
                        this.ResetRowFlags();
                        // Cancel skips the rest of the run and leaves restoring to the finally
                        // block. No skips only the per-channel commands below and goes on to the
                        // point readings.
                        var answer = MessageBox.Show(this, StringTable.Get(218846724) + Environment.NewLine + StringTable.Get(218846949), StringTable.Get(218847038), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk);
                        if (answer != DialogResult.Cancel)
                        {
                            if (answer == DialogResult.Yes)
                            {
                                // With every channel selected, the command is sent once without a
                                // channel number. Otherwise the same prefix is sent with each
                                // selected channel's number.
                                if (selectedCount == AppState.ChannelCount)
                                {
                                    this.statusLabel.Text = StringTable.Get(218847007);
                                    this.ShowBusyOverlay(true, StringTable.Get(218847072), false);
                                    if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218830836), ref response, 15000)) { _ = MessageBox.Show(this, StringTable.Get(218847049), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                    this.progressBar.PerformStep();
                                }
                                else
                                {
                                    // This loop counts from 1, so it reads selectedRows[channel -
                                    // 1] and sends channel unchanged. It must agree with the
                                    // channel + 1 form used in the earlier loops.
                                    for (channel = 1; channel <= AppState.ChannelCount; channel++)
                                    {
                                        if (selectedRows[channel - 1])
                                        {
                                            this.statusLabel.Text = StringTable.Get(218847139) + channel.ToString() + StringTable.Get(218830810);
                                            this.ShowBusyOverlay(true, StringTable.Get(218847106) + channel.ToString() + StringTable.Get(218830810), false);
                                            if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218830836) + channel.ToString(StringTable.Get(218837633)), ref response, 15000)) { _ = MessageBox.Show(this, StringTable.Get(218847201) + channel.ToString(StringTable.Get(218837633)), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                            this.progressBar.PerformStep();
                                        }
                                    }
                                }
                            }
                            // Without the output option the readings start at once. With it,
                            // Cancel on this prompt skips the readings and the restore, leaving
                            // them to the finally block.
                            if (!openOutputCheckBox.Checked || MessageBox.Show(this, StringTable.Get(218847188), StringTable.Get(218847284), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.Cancel)
                            {
                                // The three point names set the order of the readings. The helper
                                // arguments and the three Low, High and Factor column groups are
                                // indexed by the same position.
                                var pointNames = new[] { StringTable.Get(218854070), StringTable.Get(218854028), StringTable.Get(218854040) };
                                // Holds one reply per channel and point at ChannelCount * point +
                                // channel - 1. Example: with 8 channels, point 2 and channel 3
                                // land at 16 + 2 = 18. Thirty slots cover three points only while
                                // ChannelCount is at most 10.
                                var readings = new string[30];
                                for (int pointIndex = 0; pointIndex < pointNames.Length; pointIndex++)
                                {
                                    if (openOutputCheckBox.Checked)
                                    {
                                        // Starts the helper from the application directory with
                                        // the argument for this point, then blocks the UI thread
                                        // for 400 ms before reading.
                                        string[] helperArguments = { StringTable.Get(218847260), StringTable.Get(218847342), StringTable.Get(218847352) }; Process.Start(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), StringTable.Get(218847306))), StringTable.Get(218847314) + helperArguments[pointIndex]); Thread.Sleep(400);
                                    }
                                    else { if (MessageBox.Show(this, StringTable.Get(218847419) + pointNames[pointIndex] + StringTable.Get(218847374), StringTable.Get(218847382) + pointNames[pointIndex], MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel) { return; } }
                                    // Without AutoListen the reading is requested directly after a
                                    // fixed 2000 ms wait. Its limit scales with the current
                                    // averaging and filter.
                                    if (!AppState.AutoListen)
                                    {
                                        this.ShowBusyOverlay(true, StringTable.Get(218847469) + pointNames[pointIndex] + StringTable.Get(218830810), false);
                                        this.statusLabel.Text = StringTable.Get(218847469) + pointNames[pointIndex] + StringTable.Get(218830810);
                                        Thread.Sleep(2000);
                                        if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218829524), ref response, 5000 * AppState.AverageCount * AppState.FilterLevel)) { _ = MessageBox.Show(this, StringTable.Get(218847474) + pointNames[pointIndex], StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                        this.dataLoaded = true;
                                    }
                                    else
                                    {
                                        // With AutoListen the handler waits for stopEvent, which
                                        // this method never sets, or for cancelRequested.
                                        // Application.DoEvents keeps the form responsive during
                                        // the 5 ms polls. Cancel returns, and the finally block
                                        // restores the settings.
                                        this.ackPending = true;
                                        this.ShowBusyOverlay(true, StringTable.Get(218847451) + pointNames[pointIndex] + StringTable.Get(218847520), true);
                                        this.statusLabel.Text = StringTable.Get(218849696);
                                        this.StartListening();
                                        this.cancelRequested = false;
                                        // The flag and the event are cleared after listening
                                        // starts and before the loop, so a stop or cancel left
                                        // over from an earlier wait does not end this one at once.
                                        stopEvent.Reset();
                                        while (!stopEvent.WaitOne(5) && !this.cancelRequested) { Application.DoEvents(); }
                                        if (this.cancelRequested) { return; }
                                        this.ShowBusyOverlay(false, string.Empty, false);
                                    }
                                    // The listener is stopped again before the per-channel replies
                                    // are requested.
                                    if (AppState.AutoListen) { this.StopListening(); }
                                    // Replies are stored for every channel, not just the selected
                                    // ones. Only selected channels are read back further down.
                                    for (channel = 1; channel <= AppState.ChannelCount; channel++)
                                    {
                                        if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218847515) + channel.ToString(StringTable.Get(218837633)), ref response, 1500)) { _ = MessageBox.Show(this, StringTable.Get(218847509) + channel.ToString(StringTable.Get(218837633)), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                        readings[(AppState.ChannelCount * pointIndex) + channel - 1] = response;
                                    }
                                }
                                // Writes the stored readings and the grid values back for each
                                // selected channel, one point at a time.
                                for (channel = 1; channel <= AppState.ChannelCount; channel++)
                                {
                                    if (selectedRows[channel - 1])
                                    {
                                        // The three column arrays are indexed by point, so Low,
                                        // High and Factor for point 1 sit at position 0 of each.
                                        var lowColumns = new[] { this.columnIndexes[AppState.ColumnKey.Low1], this.columnIndexes[AppState.ColumnKey.Low2], this.columnIndexes[AppState.ColumnKey.Low3] };
                                        var highColumns = new[] { this.columnIndexes[AppState.ColumnKey.High1], this.columnIndexes[AppState.ColumnKey.High2], this.columnIndexes[AppState.ColumnKey.High3] };
                                        var factorColumns = new[] { this.columnIndexes[AppState.ColumnKey.Factor1], this.columnIndexes[AppState.ColumnKey.Factor2], this.columnIndexes[AppState.ColumnKey.Factor3] };
                                        for (int point = 0; point < pointNames.Length; point++)
                                        {
                                            this.ShowBusyOverlay(true, StringTable.Get(218847556) + pointNames[point] + StringTable.Get(218830810), false);
                                            // The stored reply is split on single spaces, and its
                                            // first three fields go into the three commands below.
                                            // A reply with fewer than three fields throws
                                            // IndexOutOfRangeException.
                                            string[] parts = readings[(AppState.ChannelCount * point) + channel - 1].Split(' '); this.statusLabel.Text = StringTable.Get(218847667) + pointNames[point] + StringTable.Get(218830810);
                                            if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218847638) + pointNames[point] + StringTable.Get(218847724) + channel.ToString(StringTable.Get(218837633)) + parts[0], ref response, 5000 * AppState.AverageCount * AppState.FilterLevel)) { _ = MessageBox.Show(this, StringTable.Get(218847474) + pointNames[point], StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                            if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218847638) + pointNames[point] + StringTable.Get(218847716) + channel.ToString(StringTable.Get(218837633)) + parts[1], ref response, 5000 * AppState.AverageCount * AppState.FilterLevel)) { _ = MessageBox.Show(this, StringTable.Get(218847474) + pointNames[point], StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                            if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218847638) + pointNames[point] + StringTable.Get(218838390) + channel.ToString(StringTable.Get(218837633)) + parts[2], ref response, 5000 * AppState.AverageCount * AppState.FilterLevel)) { _ = MessageBox.Show(this, StringTable.Get(218847474) + pointNames[point], StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                            this.progressBar.PerformStep();
                                            this.statusLabel.Text = StringTable.Get(218847740) + channel.ToString() + StringTable.Get(218830810);
                                            var value = 0.0;
                                            // A cell that does not parse in the current culture
                                            // leaves value at 0.0, and that 0.0 is sent. The
                                            // return value of TryParse is not checked.
                                            _ = double.TryParse(this.dataGrid.Rows[channel - 1].Cells[lowColumns[point]].Value.ToString(), out value);
                                            if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218847707) + pointNames[point] + StringTable.Get(218838467) + channel.ToString(StringTable.Get(218837633)) + value.ToString(StringTable.Get(218847703)), ref response, 10000)) { _ = MessageBox.Show(this, StringTable.Get(218847776) + pointNames[point] + StringTable.Get(218847772) + channel.ToString(StringTable.Get(218837633)), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                            value = 0.0;
                                            double.TryParse(this.dataGrid.Rows[channel - 1].Cells[highColumns[point]].Value.ToString(), out value);
                                            if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218847707) + pointNames[point] + StringTable.Get(218838491) + channel.ToString(StringTable.Get(218837633)) + value.ToString(StringTable.Get(218847703)), ref response, 10000)) { _ = MessageBox.Show(this, StringTable.Get(218847843) + pointNames[point] + StringTable.Get(218847772) + channel.ToString(StringTable.Get(218837633)), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                            this.progressBar.PerformStep();
                                            value = 0.0;
                                            double.TryParse(this.dataGrid.Rows[channel - 1].Cells[factorColumns[point]].Value.ToString(), out value);
                                            // The factor is formatted and then every comma is
                                            // replaced by a dot. Under a culture with a decimal
                                            // comma, 1,25 goes out as 1.25. The Low and High
                                            // values above use a different format string and no
                                            // replacement.
                                            var command = StringTable.Get(218847707) + pointNames[point] + StringTable.Get(218838577) + channel.ToString(StringTable.Get(218837633)) + value.ToString(StringTable.Get(218840946)).Replace(',', '.');
                                            if (!AppState.SendCommand(ref AppState.Device, command, ref response, 10000)) { _ = MessageBox.Show(this, StringTable.Get(218847839) + pointNames[point] + StringTable.Get(218847772) + channel.ToString(StringTable.Get(218837633)), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                            this.progressBar.PerformStep();
                                        }
                                        this.statusLabel.Text = StringTable.Get(218847875) + channel.ToString() + StringTable.Get(218830810);
                                        // Four commands per channel, with a limit of 5000. They
                                        // reuse the two prefixes from the preparation loop, first
                                        // without the suffix and then with it, each in the
                                        // opposite order to that loop.
                                        if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218846403) + channel.ToString(StringTable.Get(218837633)), ref response, 5000)) { _ = MessageBox.Show(this, StringTable.Get(218847992) + channel.ToString(StringTable.Get(218837633)), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                        if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218846347) + channel.ToString(StringTable.Get(218837633)), ref response, 5000)) { _ = MessageBox.Show(this, StringTable.Get(218848040) + channel.ToString(StringTable.Get(218837633)), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                        if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218846403) + channel.ToString(StringTable.Get(218837633)) + StringTable.Get(218846360), ref response, 5000)) { _ = MessageBox.Show(this, StringTable.Get(218847992) + channel.ToString(StringTable.Get(218837633)), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                        if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218846347) + channel.ToString(StringTable.Get(218837633)) + StringTable.Get(218846360), ref response, 5000)) { _ = MessageBox.Show(this, StringTable.Get(218848040) + channel.ToString(StringTable.Get(218837633)), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
                                        this.progressBar.PerformStep();
                                    }
                                }
                                // When the output option is on, the helper is started once more
                                // with a final argument after all channels are written.
                                if (openOutputCheckBox.Checked) { Process.Start(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), StringTable.Get(218847306))), StringTable.Get(218848025)); Thread.Sleep(400); }
                                this.ShowBusyOverlay(true, StringTable.Get(218850329), false);
                                // Restores the captured averaging, then the filter. A failure in
                                // either one skips the state save and the completion flags, but
                                // still falls through to the finally block, which sends the
                                // settings not yet restored once more.
                                if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218848125) + savedAverage.ToString(StringTable.Get(218837633)), ref response, 300)) { _ = MessageBox.Show(this, StringTable.Get(218846583), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }
                                else
                                {
                                    // Mirrors the restored averaging, so the finally block sees no
                                    // difference and sends nothing.
                                    AppState.AverageCount = savedAverage;
                                    this.progressBar.PerformStep();
                                    if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218835502) + savedFilter.ToString(StringTable.Get(218837633)), ref response, 300)) { _ = MessageBox.Show(this, StringTable.Get(218846640), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }
                                    else
                                    {
                                        AppState.FilterLevel = savedFilter;
                                        this.progressBar.PerformStep();
                                        // The device state is saved and the completion flags set
                                        // only when both restores succeeded. This is the single
                                        // path that reports success to the user.
                                        AppState.SaveDeviceState(ref AppState.Device, AppState.StateSlot);
                                        this.isCompleted = true;
                                        this.hasUnwrittenChanges = false;
                                        this.ShowBusyOverlay(false, string.Empty, false);
                                        _ = MessageBox.Show(this, StringTable.Get(218848066), StringTable.Get(218848179), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            // Runs on every return inside the try block, including failed commands and cancel. It
            // sends back the averaging and filter that a run ended early left at 5 and 1, and
            // brings back the listener and the controls disabled at the start.
            if (AppState.AverageCount != savedAverage && AppState.SendCommand(ref AppState.Device, StringTable.Get(218848125) + savedAverage.ToString(StringTable.Get(218837633)), ref response, 300)) { AppState.AverageCount = savedAverage; }
            // As with averaging, a failed resend leaves the mirror at the run's value. Nothing
            // further retries it here.
            if (AppState.FilterLevel != savedFilter && AppState.SendCommand(ref AppState.Device, StringTable.Get(218835502) + savedFilter.ToString(StringTable.Get(218837633)), ref response, 300)) { AppState.FilterLevel = savedFilter; }
            // Restarts the listener stopped before the commands and during the readings, whenever
            // AutoListen is set.
            if (AppState.AutoListen) { this.StartListening(); }
            this.SetControlsEnabled(true);
            this.ShowBusyOverlay(false, string.Empty, false);
            this.Cursor = Cursors.Default;
            // Re-enables the form itself as well as the controls, whichever way the run ended.
            this.Enabled = true;
            this.progressBar.Visible = false;
        }
    }
    /// <summary>
    /// Starts the same helper executable from the application directory as the calibration run, but
    /// with no arguments.
    /// </summary>
    private void OnStartHelperClick(object sender, EventArgs e) { Process.Start(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), StringTable.Get(218847306)))); }
    private void OnPrimaryActionClick(object sender, EventArgs e)
    {
        // Commits a pending cell edit first, so either action reads the typed value.
        if (dataGrid.IsCurrentCellInEditMode) { dataGrid.EndEdit(); }
        // In calculation mode only the calculation runs. Every other mode falls through to the
        // transfer.
        if (AppState.Mode == AppState.RunMode.Calculation) { RunCalculation(); return; }
        RunTransfer();
    }
}
