/*
 * Runs the per-channel gain calibration from the grid. The run handler validates the selection and
 * loaded data, gets settings from a dialog, resets each selected channel's gain to 100 and sends
 * it, then measures every selected channel over AppState.PassCount passes and averages the counts.
 * From those averages it computes new gains clamped to 50–200, sends and stores them, and runs one
 * verification measurement. Each pass runs either after a fixed pause (RunStep) or after an
 * external signal while listening (ExecuteActions). CheckWithinLimits and ShowRangeWarning apply
 * the same count and percent windows to the grid's checked rows, and GetStepDescription builds a
 * scaling hint for the warning text.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

public sealed partial class MainForm : Form
{
    /// <summary>
    /// Click handler for the run button. The failed flag stops each later stage once any stage
    /// aborts, and it also skips the verification measurement. The early returns before controls
    /// are disabled leave the form as it was. Every path after that point reaches the shared
    /// cleanup at the end.
    /// </summary>
    private void HandleRunClick(object sender, EventArgs e)
    {
        int row;
        int channel;
        int[,] passCounts;
        string lowChannels;
        bool[] selected;
        bool failed;
        int[] maxCounts;
        int pass;
        int count;
        int target;
        // status starts as Ok so the checks after each pass and after verification always read an
        // assigned value.
        AppState.RunStatus status = AppState.RunStatus.Ok;
        int[] minCounts;
        int average;
        int minimum = 0;
        int maximum = 0;
        average = 0;
        int selectedCount = 0;
        // Rows 0–49 of passCounts hold each pass's count per channel and row 50 receives the
        // averaged count. The channel dimension and the two 160-slot arrays are indexed by
        // channel. PassCount must stay within 50 so the pass rows stay apart from the average row,
        // and ChannelCount must stay within 160.
        passCounts = new int[51, 160];
        maxCounts = new int[160];
        minCounts = new int[160];
        lowChannels = string.Empty;
        int calRatio;
        string message;
        bool ratioMismatch = false;
        calRatio = 0;
        target = AppState.TargetValue;
        selected = new bool[AppState.ChannelCount];
        failed = false;
        // Commits a pending cell edit so the checkbox and measured values read below include what
        // the user just typed.
        if (this.dataGrid.IsCurrentCellInEditMode)
        {
            this.dataGrid.EndEdit();
        }
        if (!this.HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        if (!this.dataLoaded)
        {
            MessageBox.Show(this, StringTable.Get(218857203), StringTable.Get(218857233), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // The firmware check applies only to a single device and is skipped when FirmwareVersion
        // is -1.
        if (!AppState.MultiDevice && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
        {
            MessageBox.Show(this, StringTable.Get(218856041) + Environment.NewLine + StringTable.Get(218856112), StringTable.Get(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // The Result column stays hidden until a verification measurement succeeds; the returns
        // below leave it hidden and the selection cleared.
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.Result]].Visible = false;
        this.dataGrid.ClearSelection();
        // selected[row] marks the rows chosen for this run; checkedCount is used only to size the
        // progress bar.
        int checkedCount = this.CollectCheckedRows(ref selected);
        if (AppState.MultiDevice)
        {
            // In multi-device mode calRatio is seeded from the device of channel 0 and then
            // compared with each selected channel's device in turn. Any change along the list sets
            // ratioMismatch. Example: ratios 4, 4, 8 on the selected channels set it at the third.
            calRatio = AppState.Devices[AppState.GetDeviceIndex(0)].CalRatio;
        }
        for (row = 0; row < AppState.ChannelCount; row++)
        {
            if (selected[row])
            {
                if (AppState.MultiDevice)
                {
                    int currentRatio = AppState.Devices[AppState.GetDeviceIndex(row)].CalRatio;
                    if (currentRatio != calRatio)
                    {
                        ratioMismatch = true;
                    }
                    calRatio = currentRatio;
                }
                // The Measured cell must hold a boxed int at this point; these values only seed
                // the settings dialog with minimum, average and maximum.
                count = (int)this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.Measured]].Value;
                // The first selected row seeds both extremes, so later comparisons start from a
                // real measured value rather than 0.
                if (selectedCount == 0)
                {
                    minimum = count;
                    maximum = count;
                }
                else
                {
                    if (count < minimum)
                    {
                        minimum = count;
                    }
                    if (count > maximum)
                    {
                        maximum = count;
                    }
                }
                average += count;
                selectedCount++;
            }
        }
        // Integer division truncates: measured values 100, 101 and 101 give 302 / 3 = 100.
        average /= selectedCount;
        // Asks whether to continue only when calibration ratios differ across devices. No ends the
        // run before any gain or device state is touched.
        if (ratioMismatch && AppState.MultiDevice && MessageBox.Show(this, StringTable.Get(218857343) + Environment.NewLine + StringTable.Get(218857357) + Environment.NewLine + StringTable.Get(218856713), StringTable.Get(218857415), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        {
            return;
        }
        // The dialog is disposed in the finally block whether it was accepted or cancelled;
        // cancelling returns before any device I/O.
        SettingsDialog dialog = new SettingsDialog(minimum, average, maximum, this.sourceCombo.SelectedIndex, this.confirmCheckBox.Checked);
        try
        {
            if (dialog.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
        }
        finally
        {
            dialog.Dispose();
        }
        // No path returns after this point, so the cleanup at the end always re-enables the
        // controls and restores the cursor.
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        // Target is read again after the dialog closes, so the value AppState holds now is the one
        // checked and used.
        target = AppState.TargetValue;
        // The lowest accepted target depends on the source selection and ExtendedMode and matches
        // the count-window minimums in CheckWithinLimits. A target below it aborts before the
        // progress bar appears or any gain changes.
        int minTarget = 50;
        if (this.sourceCombo.SelectedIndex == 0)
        {
            minTarget = (AppState.ExtendedMode ? 615 : AppState.MinCount);
        }
        else
        {
            minTarget = (AppState.ExtendedMode ? 63000 : 20000);
        }
        if (target < minTarget)
        {
            MessageBox.Show(this, StringTable.Get(218857431) + minTarget.ToString() + StringTable.Get(218840323), StringTable.Get(218849402), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            failed = true;
        }
        else
        {
            this.progressBar.Value = 0;
            this.progressBar.Step = 1;
            // The bar is also passed by reference to SendGains, RunStep and ExecuteActions. With 4
            // checked rows and 3 passes the maximum is 6 + 12 + 15 = 33.
            this.progressBar.Maximum = 6 + 3 * checkedCount + (1 + checkedCount) * AppState.PassCount;
            this.progressBar.Visible = true;
            // Listening is stopped while the reset gains are sent; in listen mode it is restarted
            // for each pass.
            if (AppState.AutoListen)
            {
                this.StopListening();
            }
            this.statusLabel.Text = StringTable.Get(218849368);
            this.statusLabel.Text = StringTable.Get(218856208);
            // Each selected row is reset to gain 100 in both the grid and AppState.Channels, so
            // the passes measure at the baseline the gain formula scales from. The measured and
            // result cells get a StringTable text and the status icon the pass image until new
            // values arrive.
            for (row = 0; row < AppState.ChannelCount; row++)
            {
                if (selected[row])
                {
                    this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.Measured]].Value = StringTable.Get(218837641);
                    this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.Gain]].Value = 100;
                    AppState.Channels[row].Gain = 100;
                    this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.StatusIcon]].Value = this.passIcon.Image;
                    this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.Result]].Value = StringTable.Get(218837641);
                }
            }
            // If sending fails, failed skips every later stage and only the conversion reset and
            // cleanup run.
            if (!AppState.SendGains(this, ref this.progressBar, selected))
            {
                failed = true;
            }
            else
            {
                // Clearing dataLoaded makes a later click stop at the dataLoaded check until it is
                // set again.
                this.dataLoaded = false;
                AppState.CurrentProcessMode = AppState.ProcessMode.None;
                this.ResetRowFlags();
                // In extended mode conversion is turned off for the measurement passes. Target is
                // passed through ConvertValue with the chosen source and confirm setting, and that
                // converted value feeds the gain formula and the verification check. Conversion is
                // turned back on after the run whatever the outcome.
                if (AppState.ExtendedMode)
                {
                    this.statusLabel.Text = StringTable.Get(218849466);
                    AppState.SetConversion(this, false);
                    target = AppState.ConvertValue(AppState.TargetValue, this.sourceCombo.SelectedIndex, this.confirmCheckBox.Checked);
                }
                this.progressBar.PerformStep();
                this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.Result]].Visible = false;
                // Cancel here aborts before any pass runs, leaving the device with the gains of
                // 100 already sent.
                if (MessageBox.Show(this, StringTable.Get(218849435), StringTable.Get(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                {
                    failed = true;
                }
                else
                {
                    // Per-channel extremes start at 0 and 99999 so the first pass replaces both.
                    for (channel = 0; channel < AppState.ChannelCount; channel++)
                    {
                        maxCounts[channel] = 0;
                        minCounts[channel] = 99999;
                    }
                    // Each pass runs one of two ways. It either sleeps two seconds on the UI
                    // thread and calls RunStep, or, in listen mode, sets ackPending, starts
                    // listening and pumps messages until stopEvent is signalled or cancelRequested
                    // is set, then calls ExecuteActions.
                    for (pass = 0; pass < AppState.PassCount; pass++)
                    {
                        if (!AppState.AutoListen)
                        {
                            string passText = StringTable.Get(218849555) + (pass + 1).ToString() + StringTable.Get(218849633) + AppState.PassCount.ToString() + StringTable.Get(218849660);
                            this.statusLabel.Text = passText;
                            this.ShowBusyOverlay(true, passText, false);
                            Thread.Sleep(2000);
                            status = this.RunStep(ref this.progressBar);
                        }
                        else
                        {
                            this.ackPending = true;
                            this.ShowBusyOverlay(true, StringTable.Get(218849611) + (pass + 1).ToString() + StringTable.Get(218837219) + AppState.PassCount.ToString() + StringTable.Get(218849660), true);
                            this.statusLabel.Text = StringTable.Get(218849696);
                            this.StartListening();
                            this.cancelRequested = false;
                            // stopEvent is reset before the wait so a signal left from an earlier
                            // pass cannot end it at once. WaitOne(5) with DoEvents polls every 5
                            // ms while keeping the form responsive.
                            this.stopEvent.Reset();
                            while (!this.stopEvent.WaitOne(5) && !this.cancelRequested)
                            {
                                Application.DoEvents();
                            }
                            // Cancelling during the wait ends the pass loop with failed set; the
                            // status check is not reached.
                            if (this.cancelRequested)
                            {
                                failed = true;
                                break;
                            }
                            // The overlay is hidden before ExecuteActions runs the measurement.
                            this.ShowBusyOverlay(false, string.Empty, false);
                            status = this.ExecuteActions(ref this.progressBar);
                        }
                        // Any non-Ok status from RunStep or ExecuteActions refreshes the row
                        // states, shows the warning for that status and abandons the run.
                        if (status != AppState.RunStatus.Ok)
                        {
                            this.RefreshRowStates();
                            this.ShowActionWarning(status);
                            failed = true;
                            break;
                        }
                        // Reads each selected channel's count from records after the step, stores
                        // it for this pass and widens the channel's min/max.
                        for (channel = 0; channel < AppState.ChannelCount; channel++)
                        {
                            if (selected[channel])
                            {
                                passCounts[pass, channel] = this.records[channel].Count;
                                if (this.records[channel].Count > maxCounts[channel])
                                {
                                    maxCounts[channel] = this.records[channel].Count;
                                }
                                if (this.records[channel].Count < minCounts[channel])
                                {
                                    minCounts[channel] = this.records[channel].Count;
                                }
                            }
                        }
                        // Only the first pass is checked against the count and percent windows. In
                        // extended mode, conversion is turned on and ExecuteActions runs before
                        // the warning, then conversion is turned off again before the next pass.
                        // Answering No to the warning aborts the run.
                        if (pass == 0 && !this.CheckWithinLimits(false))
                        {
                            if (AppState.ExtendedMode)
                            {
                                this.statusLabel.Text = StringTable.Get(218849466);
                                AppState.SetConversion(this, true);
                                this.ExecuteActions(ref this.progressBar);
                            }
                            if (this.ShowRangeWarning(AppState.ExtendedMode, true) == DialogResult.No)
                            {
                                failed = true;
                                break;
                            }
                            this.statusLabel.Text = StringTable.Get(218849466);
                            AppState.SetConversion(this, false);
                        }
                    }
                    if (!failed)
                    {
                        this.progressBar.PerformStep();
                        for (channel = 0; channel < AppState.ChannelCount; channel++)
                        {
                            // Stability check: a channel is flagged when the spread of its counts
                            // across passes exceeds 20% of its maximum. Example: min 7000 and max
                            // 10000 give 3000 / 10000 = 0.3, shown as 30. A channel whose counts
                            // were all zero gives 0/0 = NaN, which fails the comparison and is not
                            // flagged.
                            if (selected[channel] && (float)(maxCounts[channel] - minCounts[channel]) / (float)maxCounts[channel] > 0.2f)
                            {
                                this.dataGrid.Rows[channel].Cells[this.columnIndexes[AppState.ColumnKey.Measured]].Style.BackColor = this.highlightColor;
                                message = string.Empty;
                                string range = StringTable.Get(218849690) + minCounts[channel].ToString() + StringTable.Get(218838369) + maxCounts[channel].ToString() + StringTable.Get(218849682) + Math.Round((double)(100f * (maxCounts[channel] - minCounts[channel]) / maxCounts[channel]), 2).ToString() + StringTable.Get(218835214);
                                // The two message variants differ in one line, chosen by the
                                // confirm checkbox.
                                if (this.confirmCheckBox.Checked)
                                {
                                    message = StringTable.Get(218849774) + range + Environment.NewLine + StringTable.Get(218849851) + Environment.NewLine + StringTable.Get(218849799) + Environment.NewLine + StringTable.Get(218849874) + Environment.NewLine + StringTable.Get(218850024) + Environment.NewLine + StringTable.Get(218849999);
                                }
                                else
                                {
                                    message = StringTable.Get(218849774) + range + Environment.NewLine + StringTable.Get(218849851) + Environment.NewLine + StringTable.Get(218850127) + Environment.NewLine + StringTable.Get(218849874) + Environment.NewLine + StringTable.Get(218850024) + Environment.NewLine + StringTable.Get(218849999);
                                }
                                // No is the default button here, and choosing it aborts the run at
                                // the first unstable channel.
                                if (MessageBox.Show(this, message + Environment.NewLine + Environment.NewLine + StringTable.Get(218850210), StringTable.Get(218850203), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No)
                                {
                                    failed = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!failed)
                    {
                        // Averages each channel over the passes into row 50. The slot is reset on
                        // the first pass, summed for selected channels only, and divided on the
                        // last pass with integer division, so 100, 101 and 101 average to 100.
                        // Unselected channels stay 0.
                        for (pass = 0; pass < AppState.PassCount; pass++)
                        {
                            for (channel = 0; channel < AppState.ChannelCount; channel++)
                            {
                                if (pass == 0)
                                {
                                    passCounts[50, channel] = 0;
                                }
                                if (selected[channel])
                                {
                                    passCounts[50, channel] += passCounts[pass, channel];
                                }
                                if (pass == AppState.PassCount - 1)
                                {
                                    passCounts[50, channel] /= AppState.PassCount;
                                }
                            }
                        }
                        this.progressBar.PerformStep();
                        this.statusLabel.Text = StringTable.Get(218850303);
                        this.ShowBusyOverlay(true, StringTable.Get(218850266), false);
                        for (row = 0; row < AppState.ChannelCount; row++)
                        {
                            if (selected[row])
                            {
                                // Channels averaging below 12 get no new gain. Their 1-based
                                // numbers are collected in lowChannels and reported instead of
                                // running verification.
                                if (passCounts[50, row] >= 12)
                                {
                                    // Gain is target relative to the averaged count, times 100.
                                    // The square root of the ratio is used when GetVersion gives
                                    // at most 124, confirm is checked, ExtendedMode is on and
                                    // ModelName starts with 'F'; the cube root is used for 'I'
                                    // under the same conditions. Example: target 50000 and average
                                    // 40000 give 125 linearly, round(sqrt(1.25)·100) = 112, or
                                    // round(1.25^(1/3)·100) = 108.
                                    if (Convert.ToInt32(AppState.Device.GetVersion(AppState.ModelName)) <= 124 && this.confirmCheckBox.Checked && AppState.ExtendedMode && AppState.ModelName[0] == 'F')
                                    {
                                        AppState.Channels[row].Gain = (int)Math.Round(Math.Sqrt((double)target / (double)passCounts[50, row]) * 100.0);
                                    }
                                    else if (Convert.ToInt32(AppState.Device.GetVersion(AppState.ModelName)) <= 124 && this.confirmCheckBox.Checked && AppState.ExtendedMode && AppState.ModelName[0] == 'I')
                                    {
                                        AppState.Channels[row].Gain = (int)Math.Round(Math.Pow((double)target / (double)passCounts[50, row], 1.0 / 3.0) * 100.0);
                                    }
                                    else
                                    {
                                        AppState.Channels[row].Gain = (int)Math.Round((double)target * 100.0 / (double)passCounts[50, row]);
                                    }
                                    // The highlight test uses the unclamped value and includes
                                    // both bounds. A computed 250 is highlighted and then stored
                                    // as 200, and exactly 50 or 200 is highlighted too.
                                    if (AppState.Channels[row].Gain <= 50 || AppState.Channels[row].Gain >= 200)
                                    {
                                        this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.Gain]].Style.BackColor = this.highlightColor;
                                    }
                                    else
                                    {
                                        this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.Gain]].Style.BackColor = Color.White;
                                    }
                                    // Clamps the stored gain to the range 50–200 before it is
                                    // shown and sent.
                                    if (AppState.Channels[row].Gain > 200)
                                    {
                                        AppState.Channels[row].Gain = 200;
                                    }
                                    else if (AppState.Channels[row].Gain < 50)
                                    {
                                        AppState.Channels[row].Gain = 50;
                                    }
                                    this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.Gain]].Value = AppState.Channels[row].Gain;
                                    // The pass image is shown only when the gain is exactly 100,
                                    // and the fail image for any other value.
                                    if (AppState.Channels[row].Gain == 100)
                                    {
                                        this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.StatusIcon]].Value = this.passIcon.Image;
                                    }
                                    else
                                    {
                                        this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.StatusIcon]].Value = this.failIcon.Image;
                                    }
                                }
                                else
                                {
                                    // The separator comes from StringTable and is added only
                                    // between entries. The comma test further on picks one of two
                                    // messages from this list, so that choice depends on the
                                    // separator text.
                                    if (lowChannels.Length > 0)
                                    {
                                        lowChannels += StringTable.Get(218838369);
                                    }
                                    lowChannels += (row + 1).ToString();
                                }
                            }
                        }
                        // Listening is stopped while the new gains are sent; in listen mode the
                        // cleanup restarts it.
                        this.progressBar.PerformStep();
                        if (AppState.AutoListen)
                        {
                            this.StopListening();
                        }
                        this.statusLabel.Text = StringTable.Get(218850355);
                        // New gains go to the device for the selected channels only. On success,
                        // isDirty is set and the settings are stored to AppState.SettingsFile,
                        // with 50 ms pauses on the UI thread before and after.
                        if (!AppState.SendGains(this, ref this.progressBar, selected))
                        {
                            failed = true;
                        }
                        else
                        {
                            Thread.Sleep(50);
                            this.isDirty = true;
                            AppState.StoreSettings(ref AppState.Device, AppState.SettingsFile);
                            Thread.Sleep(50);
                            this.ShowBusyOverlay(true, StringTable.Get(218850329), false);
                        }
                    }
                }
            }
        }
        // Runs after every outcome, aborts included, so extended-mode conversion is always
        // switched back on before the cleanup.
        if (AppState.ExtendedMode)
        {
            this.statusLabel.Text = StringTable.Get(218849466);
            AppState.SetConversion(this, true);
        }
        this.progressBar.PerformStep();
        if (!failed)
        {
            // If any channel was too low to calibrate, only that report is shown; isCompleted is
            // not set and no verification runs.
            if (lowChannels.Length > 0)
            {
                this.ShowBusyOverlay(false, string.Empty, false);
                if (!lowChannels.Contains<char>(','))
                {
                    MessageBox.Show(this, StringTable.Get(218850424) + lowChannels + StringTable.Get(218850394), StringTable.Get(218850458), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show(this, StringTable.Get(218850542) + lowChannels + StringTable.Get(218850505), StringTable.Get(218850575), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else
            {
                // Both flags are set before the verification prompt, so they keep these values
                // even if the user cancels it.
                this.isCompleted = true;
                this.hasUnwrittenChanges = false;
                bool stopped = false;
                // Verification measures once more in the same two ways as the passes; cancelling
                // skips the result check.
                if (!AppState.AutoListen)
                {
                    if (MessageBox.Show(this, StringTable.Get(218850577), StringTable.Get(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        stopped = true;
                    }
                    else
                    {
                        this.statusLabel.Text = StringTable.Get(218855620);
                        this.ShowBusyOverlay(true, StringTable.Get(218855620), false);
                        status = this.RunStep(ref this.progressBar);
                    }
                }
                else
                {
                    this.ackPending = true;
                    this.ShowBusyOverlay(true, StringTable.Get(218850715), true);
                    this.statusLabel.Text = StringTable.Get(218849696);
                    this.StartListening();
                    this.cancelRequested = false;
                    this.stopEvent.Reset();
                    while (!this.stopEvent.WaitOne(5) && !this.cancelRequested)
                    {
                        Application.DoEvents();
                    }
                    if (this.cancelRequested)
                    {
                        stopped = true;
                    }
                    else
                    {
                        this.ShowBusyOverlay(false, string.Empty, false);
                        status = this.ExecuteActions(ref this.progressBar);
                    }
                }
                if (!stopped)
                {
                    if (status != AppState.RunStatus.Ok)
                    {
                        this.RefreshRowStates();
                        this.ShowActionWarning(status);
                    }
                    else
                    {
                        // Grid values are refreshed before the Result column is shown and the
                        // tolerance check reads records.
                        this.UpdateRowValues(true);
                        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.Result]].Visible = true;
                        this.UpdateFormWidth();
                        bool outOfTolerance = false;
                        bool gainAtLimit = false;
                        // Each selected channel's count, converted through ConvertValue in
                        // extended mode, must lie within 10% of target. Example: target 50000 and
                        // measured 56000 give 6000 / 50000 = 0.12, so the row is shaded and its
                        // gain text coloured.
                        for (row = 0; row < AppState.ChannelCount; row++)
                        {
                            if (selected[row])
                            {
                                double expected = Convert.ToDouble(target);
                                if (Math.Abs(Convert.ToDouble((AppState.ExtendedMode ? AppState.ConvertValue(this.records[row].Count, this.sourceCombo.SelectedIndex, this.confirmCheckBox.Checked) : this.records[row].Count) - expected) / expected) > 0.1)
                                {
                                    outOfTolerance = true;
                                    this.ShadeRow(row, AppState.ColumnKey.Measured);
                                    this.ColorRowText(row, AppState.ColumnKey.Gain);
                                }
                                // A gain sitting at or beyond either clamp bound is noted
                                // separately from the tolerance failure.
                                if (AppState.Channels[row].Gain <= 50 || AppState.Channels[row].Gain >= 200)
                                {
                                    gainAtLimit = true;
                                }
                            }
                        }
                        this.ShowBusyOverlay(false, string.Empty, false);
                        // Only one message is shown: out of tolerance takes precedence over a gain
                        // at its limit, and the success message appears only when neither applies.
                        if (outOfTolerance)
                        {
                            MessageBox.Show(this, StringTable.Get(218850756), StringTable.Get(218850834), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else if (gainAtLimit)
                        {
                            MessageBox.Show(this, StringTable.Get(218850916), StringTable.Get(218850985), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            MessageBox.Show(this, StringTable.Get(218850996), StringTable.Get(218851052), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
            }
        }
        // Shared cleanup for every path after controls were disabled. Listening restarts in listen
        // mode, the controls, cursor and form are re-enabled, and the overlay and progress bar are
        // hidden.
        if (AppState.AutoListen)
        {
            this.StartListening();
        }
        this.SetControlsEnabled(true);
        this.ShowBusyOverlay(false, string.Empty, false);
        this.Cursor = Cursors.Default;
        this.Enabled = true;
        this.progressBar.Visible = false;
    }

    /// <summary>
    /// Returns false at the first checked row whose percent or count lies outside the window, and
    /// true if none does; column 1 of the grid holds the row's bool checkbox. Source index 0 uses
    /// AppState.MinCount (615 when extended) up to 98000, with AppState's percent limits. Any other
    /// source uses 20000–95000 (63000–94000 when extended) with 20–95%.
    /// </summary>
    private bool CheckWithinLimits(bool extended)
    {
        int row;
        float minPercent = 20f;
        float maxPercent = 95f;
        int minCount = 20000;
        int maxCount = 95000;
        if (this.sourceCombo.SelectedIndex > 0)
        {
            if (extended)
            {
                minCount = 63000;
                maxCount = 94000;
            }
            else
            {
                minCount = 20000;
                maxCount = 95000;
            }
            minPercent = 20f;
            maxPercent = 95f;
        }
        else
        {
            if (extended)
            {
                minCount = 615;
                maxCount = 98000;
            }
            else
            {
                minCount = AppState.MinCount;
                maxCount = 98000;
            }
            minPercent = AppState.MinPercent;
            maxPercent = AppState.MaxPercent;
        }
        for (row = 0; row < AppState.ChannelCount; row++)
        {
            // flaggedRows is cleared for each row visited; rows after an early return keep their
            // previous flags.
            this.flaggedRows[row] = false;
            if ((bool)this.dataGrid.Rows[row].Cells[1].Value)
            {
                // A percent of exactly 0, or UsePercent being off, skips the percent test, but the
                // count test still applies.
                if (AppState.UsePercent && this.records[row].Percent != 0f)
                {
                    if (this.records[row].Percent < minPercent || this.records[row].Percent > maxPercent)
                    {
                        return false;
                    }
                }
                if (this.records[row].Count < minCount || this.records[row].Count > maxCount)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Uses the same windows as CheckWithinLimits but collects every offending checked row instead
    /// of stopping at the first. Returns OK when all rows are in range. Otherwise it refreshes the
    /// grid and shows a warning; it returns the user's Yes or No when askToContinue is set, or
    /// Cancel after an OK-only box. tooHigh, tooLow and highest record which side was exceeded and
    /// the largest value, and they choose the hint appended.
    /// </summary>
    private DialogResult ShowRangeWarning(bool extended, bool askToContinue)
    {
        int row;
        int listed;
        bool tooHigh;
        bool tooLow;
        float highest;
        string details;
        int minCount;
        int maxCount;
        float minPercent = 20f;
        float maxPercent = 95f;
        bool withinRange = true;
        minCount = 20000;
        maxCount = 95000;
        details = string.Empty;
        listed = 0;
        tooHigh = false;
        tooLow = false;
        highest = 0f;
        // distanceMode holds for RunMode.거리, or for RunMode.기타 when DeviceName contains a
        // StringTable text. In it, count violations are ignored and only percent violations mark a
        // row.
        bool distanceMode = AppState.Mode == AppState.RunMode.거리 || (AppState.Mode == AppState.RunMode.기타 && AppState.DeviceName.Contains(StringTable.Get(218853700)));
        if (this.sourceCombo.SelectedIndex > 0)
        {
            if (extended)
            {
                minCount = 63000;
                maxCount = 94000;
            }
            else
            {
                minCount = 20000;
                maxCount = 95000;
            }
            minPercent = 20f;
            maxPercent = 95f;
        }
        else
        {
            if (extended)
            {
                minCount = 615;
                maxCount = 98000;
            }
            else
            {
                minCount = AppState.MinCount;
                maxCount = 98000;
            }
            minPercent = AppState.MinPercent;
            maxPercent = AppState.MaxPercent;
        }
        for (row = 0; row < AppState.ChannelCount; row++)
        {
            // Every row's flag is cleared here and the loop never returns early, so afterwards
            // flaggedRows marks exactly the rows reported.
            this.flaggedRows[row] = false;
            if ((bool)this.dataGrid.Rows[row].Cells[1].Value)
            {
                if (AppState.UsePercent && this.records[row].Percent != 0f)
                {
                    if (this.records[row].Percent < minPercent || this.records[row].Percent > maxPercent)
                    {
                        // A row outside its percent window is recorded and then skips the count
                        // test through continue, so it is counted once.
                        withinRange = false;
                        tooHigh |= (this.records[row].Percent > maxPercent);
                        tooLow |= (this.records[row].Percent < minPercent);
                        highest = Math.Max(highest, this.records[row].Percent);
                        // Only the first five offending rows are written into details, but listed
                        // counts all of them. Example: seven offending rows list five, and one
                        // extra line is appended after the loop.
                        if (listed < 5)
                        {
                            details = string.Concat(new object[]
                            {
                                details,
                                StringTable.Get(218851062),
                                (row + 1).ToString(),
                                StringTable.Get(218851011),
                                this.records[row].Percent,
                                StringTable.Get(218835214),
                                Environment.NewLine
                            });
                            listed++;
                        }
                        else
                        {
                            listed++;
                        }
                        this.flaggedRows[row] = true;
                        continue;
                    }
                }
                if (this.records[row].Count < minCount || this.records[row].Count > maxCount)
                {
                    if (!distanceMode)
                    {
                        withinRange = false;
                        tooHigh |= (this.records[row].Count > maxCount);
                        tooLow |= (this.records[row].Count < minCount);
                        // highest mixes percent and count values depending on which test flagged
                        // each row; it is the value handed to GetStepDescription.
                        highest = Math.Max(highest, (float)this.records[row].Count);
                        if (listed < 5)
                        {
                            details = string.Concat(new object[]
                            {
                                details,
                                StringTable.Get(218851062),
                                (row + 1).ToString(),
                                StringTable.Get(218851039),
                                this.records[row].Count,
                                Environment.NewLine
                            });
                            listed++;
                        }
                        else
                        {
                            listed++;
                        }
                        this.flaggedRows[row] = true;
                    }
                }
            }
        }
        if (listed > 5)
        {
            details = details + StringTable.Get(218830810) + Environment.NewLine;
        }
        // For every checked row, refreshes the measured, percent and status cells from records and
        // shades the flagged ones, touching only the columns the grid has. The status cell is
        // written and shaded under the Percent column check.
        if (!withinRange)
        {
            for (int i = 0; i < AppState.ChannelCount; i++)
            {
                if ((bool)this.dataGrid.Rows[i].Cells[1].Value)
                {
                    if (this.HasColumn(AppState.ColumnKey.Measured))
                    {
                        this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Measured]].Value = this.records[i].Count;
                    }
                    if (this.HasColumn(AppState.ColumnKey.Percent))
                    {
                        this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Percent]].Value = this.GetPercentText(i);
                        this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.GetStatusText(i);
                    }
                    if (this.flaggedRows[i])
                    {
                        if (this.HasColumn(AppState.ColumnKey.Measured))
                        {
                            this.ShadeRow(i, AppState.ColumnKey.Measured);
                        }
                        if (this.HasColumn(AppState.ColumnKey.Percent))
                        {
                            this.ShadeRow(i, AppState.ColumnKey.Percent);
                            this.ShadeRow(i, AppState.ColumnKey.Status);
                        }
                    }
                }
            }
            string message = string.Empty;
            // limits lists both the percent window and the count window that applied.
            string limits = StringTable.Get(218851116) + minPercent.ToString() + StringTable.Get(218851192) + maxPercent.ToString() + StringTable.Get(218851190) + minCount.ToString() + StringTable.Get(218838369) + maxCount.ToString() + StringTable.Get(218851167);
            // Hints differ by source. For non-zero sources the choice depends on which side was
            // exceeded, the source index (5 or 6 combined with distanceMode) and StepLevel. Source
            // 0 has its own set.
            if (this.sourceCombo.SelectedIndex > 0)
            {
                message = StringTable.Get(218851159) + limits + Environment.NewLine + StringTable.Get(218851275) + Environment.NewLine + details + Environment.NewLine + StringTable.Get(218851271) + Environment.NewLine;
                if (tooHigh && !tooLow)
                {
                    if (this.sourceCombo.SelectedIndex == 6 && distanceMode)
                    {
                        message = message + StringTable.Get(218851436) + Environment.NewLine + StringTable.Get(218851496) + Environment.NewLine + StringTable.Get(218851482);
                    }
                    else if (this.sourceCombo.SelectedIndex == 5 && !distanceMode)
                    {
                        message = message + StringTable.Get(218851436) + Environment.NewLine + StringTable.Get(218851496) + Environment.NewLine + StringTable.Get(218851482);
                    }
                    else if (AppState.StepLevel > 1)
                    {
                        message = message + StringTable.Get(218851337) + this.GetStepDescription(highest, extended, AppState.StepLevel) + Environment.NewLine + StringTable.Get(218851617);
                    }
                    else
                    {
                        message += StringTable.Get(218851613);
                    }
                }
                else if (!tooHigh && tooLow)
                {
                    if (this.sourceCombo.SelectedIndex > 1)
                    {
                        message = message + StringTable.Get(218852153) + Environment.NewLine + StringTable.Get(218851763) + this.GetStepDescription(highest, extended, AppState.StepLevel);
                    }
                    else if (AppState.StepLevel < 15)
                    {
                        message = message + StringTable.Get(218851763) + this.GetStepDescription(highest, extended, AppState.StepLevel);
                    }
                    else
                    {
                        message += StringTable.Get(218852116);
                    }
                }
                else if (tooHigh && tooLow)
                {
                    message = message + StringTable.Get(218851662) + Environment.NewLine + StringTable.Get(218852183) + Environment.NewLine + StringTable.Get(218852331);
                }
            }
            else
            {
                message = StringTable.Get(218852463) + limits + Environment.NewLine + StringTable.Get(218851275) + Environment.NewLine + details + Environment.NewLine + StringTable.Get(218851271) + Environment.NewLine;
                if (tooHigh && !tooLow)
                {
                    if (AppState.StepLevel > 1)
                    {
                        message = message + StringTable.Get(218851337) + this.GetStepDescription(highest, extended, AppState.StepLevel);
                    }
                    else
                    {
                        message = message + StringTable.Get(218851436) + Environment.NewLine + StringTable.Get(218851496) + Environment.NewLine + StringTable.Get(218851482);
                    }
                }
                else if (!tooHigh && tooLow)
                {
                    if (distanceMode)
                    {
                        message = message + StringTable.Get(218851662) + Environment.NewLine + StringTable.Get(218851732) + Environment.NewLine + StringTable.Get(218851877) + Environment.NewLine + StringTable.Get(218851964) + Environment.NewLine + StringTable.Get(218851987);
                    }
                    else if (AppState.StepLevel < 15)
                    {
                        message = message + StringTable.Get(218851662) + Environment.NewLine + StringTable.Get(218851732) + Environment.NewLine + StringTable.Get(218851877) + Environment.NewLine + StringTable.Get(218851763) + this.GetStepDescription(highest, extended, AppState.StepLevel);
                    }
                    else
                    {
                        message = message + StringTable.Get(218851662) + Environment.NewLine + StringTable.Get(218851732) + Environment.NewLine + StringTable.Get(218851877) + Environment.NewLine + StringTable.Get(218851964) + Environment.NewLine + StringTable.Get(218851987);
                    }
                }
                else if (tooHigh && tooLow)
                {
                    message = message + StringTable.Get(218851662) + Environment.NewLine + StringTable.Get(218851732) + Environment.NewLine + StringTable.Get(218851877) + Environment.NewLine + StringTable.Get(218852488) + Environment.NewLine + StringTable.Get(218852569);
                }
            }
            // With askToContinue, a question is appended and the Yes/No answer is returned with No
            // as default. Otherwise the box is informational and Cancel is returned, which differs
            // from the OK meaning all rows in range.
            if (askToContinue)
            {
                message = message + Environment.NewLine + Environment.NewLine + StringTable.Get(218856713);
                return MessageBox.Show(this, message, StringTable.Get(218852705), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            }
            MessageBox.Show(this, message, StringTable.Get(218852705), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            return DialogResult.Cancel;
        }
        return DialogResult.OK;
    }

    /// <summary>
    /// Finds the first factor from 1 to 15 at which highest divided by step, times the factor,
    /// exceeds 25 in percent mode or 25000 in count mode. If that value already exceeds the upper
    /// limit, the previous factor is used. Examples: percent mode with highest 10 and step 4 gives
    /// 2.5 per factor and stops at 11; count mode with highest 8000 and step 2 gives 4000 per
    /// factor and stops at 7.
    /// </summary>
    private string GetStepDescription(float highest, bool extended, int step)
    {
        float scaled = 0f;
        int factor = 1;
        if (AppState.UsePercent)
        {
            // With a percent highest of 2 or less the search is skipped and factor stays 1.
            if (highest > 2f)
            {
                factor = 1;
                while (factor <= 15)
                {
                    scaled = highest / Convert.ToSingle(step) * (float)factor;
                    if (scaled > 95f)
                    {
                        factor--;
                        break;
                    }
                    if (scaled > 25f)
                    {
                        break;
                    }
                    factor++;
                }
            }
        }
        else
        {
            int limit;
            // The upper limit follows the count-window maximums for the source selection and the
            // extended flag.
            if (this.sourceCombo.SelectedIndex > 0)
            {
                if (extended)
                {
                    limit = 94000;
                }
                else
                {
                    limit = 95000;
                }
            }
            else if (extended)
            {
                limit = 98000;
            }
            else
            {
                limit = 98000;
            }
            if (extended)
            {
                AppState.ConvertValue(Convert.ToInt32(highest), this.sourceCombo.SelectedIndex, this.confirmCheckBox.Checked);
            }
            factor = 1;
            while (factor <= 15)
            {
                scaled = highest / Convert.ToSingle(step) * (float)factor;
                if (scaled > (float)limit)
                {
                    factor--;
                    break;
                }
                if (scaled > 25000f)
                {
                    break;
                }
                factor++;
            }
        }
        // factor is 0 when even factor 1 exceeded the limit, and 16 when no factor up to 15 passed
        // the lower threshold. Both cases give an empty string. Example: count mode with highest
        // 1000 and step 1 reaches only 15000 at 15, so the result is empty.
        if (factor >= 1 && factor <= 15)
        {
            return StringTable.Get(218852673) + factor.ToString() + StringTable.Get(218838398);
        }
        return string.Empty;
    }
}
