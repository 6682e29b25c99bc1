/*
 * Runs three correction procedures on the ticked channels of the grid: a gain ratio (reference
 * over measured level), two offsets clamped to ±0.3, and a range correction rounded and clamped to
 * ±99. Each handler checks the selection and firmware, disables the controls, and validates the
 * reference cells. It then stops listening, zeroes the old correction, runs a measurement step,
 * computes the new values, writes them to the device, calls Commit, and restores the controls. The
 * handlers share the grid, columnIndexes, records, AppState.Results and the
 * stopEvent/cancelRequested/ackPending wait. Further handlers clear ratios or offsets, tick rows,
 * and tidy up on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

public sealed partial class MainForm : Form
{
    /// <summary>
    /// Gain correction for ticked channels in two passes. The first pass sends each channel the
    /// command built from prefix, channel number and suffix, and sets its GainRatio to 1.0. The
    /// second pass, after the measurement step, divides the entered reference by
    /// records[i].MeasuredLevel and sends prefix, channel number and the formatted ratio. Commit
    /// runs whenever no send fails, even if some channels had a zero measured level and were
    /// skipped. Those channels are then listed in a message and the run does not count as
    /// completed.
    /// </summary>
    private void CalculateClick(object sender, EventArgs e)
    {
        int i;
        string command;
        string reply = string.Empty;
        // Collects 1-based numbers of channels whose measured level is zero, joined by a
        // separator, for the message shown after Commit.
        string skippedRows = string.Empty;
        // One entry per channel, filled by CollectCheckedRows. Grid rows beyond ChannelCount are never
        // considered.
        bool[] selected = new bool[AppState.ChannelCount];
        // Stays Ok unless RunStep or ExecuteActions runs. On the abort paths it is never checked.
        AppState.RunStatus result = AppState.RunStatus.Ok;
        bool aborted = false;
        // EndEdit commits a cell that is still being edited, so the reference values read below
        // include what the user just typed.
        if (this.dataGrid.IsCurrentCellInEditMode)
        {
            this.dataGrid.EndEdit();
        }
        // Both early returns happen before any control is disabled or the cursor changes, so
        // nothing needs restoring.
        if (!this.HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.ahu(218855905), StringTable.ahu(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // Refuse to run when mi is false and FirmwareVersion is known (not -1) but below MinimumFirmwareVersion.
        if (!AppState.mi && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
        {
            MessageBox.Show(this, StringTable.ahu(218856041) + Environment.NewLine + StringTable.ahu(218856112), StringTable.ahu(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // The running icon marks this step as active, and the related verify icon is reset to
        // pending.
        this.gainRatioIcon.Image = ResourceBitmaps.RunningIcon();
        this.verifyFactorIcon.Image = ResourceBitmaps.PendingIcon();
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
        this.dataGrid.ClearSelection();
        // Controls stay disabled and the wait cursor stays on until the shared tail of the method
        // restores them on every later path.
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        int count = this.CollectCheckedRows(ref selected);
        this.progressBar.Value = 0;
        this.progressBar.Step = 1;
        // Example: two ticked channels give a maximum of 12. This method performs up to three
        // fixed steps plus one per ticked channel in the ratio loop. RunStep and ExecuteActions
        // receive the bar by ref and can advance it as well.
        this.progressBar.Maximum = 6 + 3 * count;
        this.progressBar.Visible = true;
        this.ResetRowFlags();
        bool hasZero = false;
        // Only ticked channels are validated. A zero or unparseable reference shades that cell.
        // Every such row is shaded before the single message appears.
        for (i = 0; i < AppState.ChannelCount; i++)
        {
            if (selected[i])
            {
                double value = 0.0;
                // TryParse leaves value at 0.0 when the text does not parse, so unparseable
                // entries and empty cells are shaded and rejected the same way as a zero
                // reference.
                double.TryParse(AppState.NormalizeDecimal(System.Convert.ToString(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceLevel]].Value)), out value);
                if (value == 0.0)
                {
                    hasZero = true;
                    this.ShadeRow(i, AppState.ColumnKey.ReferenceLevel);
                }
            }
        }
        // With any zero reference, no command is sent at all and control drops straight to the
        // shared tail.
        if (hasZero)
        {
            this.gainRatioIcon.Image = ResourceBitmaps.FailIcon();
            MessageBox.Show(this, StringTable.ahu(218852785) + Environment.NewLine + StringTable.ahu(218852855), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        else
        {
            if (AppState.AutoListen)
            {
                // Listening is stopped while commands go through AppState.Device. It is started again
                // only for the wait below and at the end.
                this.StopListening();
            }
            this.statusLabel.Text = StringTable.ahu(218852927);
            this.ShowBusyOverlay(true, StringTable.ahu(218849368), false);
            // First pass: resets the gain of each ticked channel on the device before measuring.
            for (i = 0; i < AppState.ChannelCount; i++)
            {
                if (selected[i])
                {
                    // mi only chooses which format string renders the channel number. The prefix
                    // and suffix are the same in both branches.
                    if (AppState.mi)
                    {
                        command = StringTable.ahu(218852882) + (i + 1).ToString(StringTable.ahu(218840271)) + StringTable.ahu(218852966);
                    }
                    else
                    {
                        command = StringTable.ahu(218852882) + (i + 1).ToString(StringTable.ahu(218837633)) + StringTable.ahu(218852966);
                    }
                    // The first failing send stops the loop. Channels before it already show a
                    // ratio of 1.0 in Results and in the grid, and later channels are untouched.
                    // Aborting also skips the measurement and Commit.
                    if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 300))
                    {
                        this.gainRatioIcon.Image = ResourceBitmaps.FailIcon();
                        MessageBox.Show(this, StringTable.ahu(218852980), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        aborted = true;
                        break;
                    }
                    // Gain is set back to 1.0 in Results once the device accepted the command, so the
                    // next measurement runs uncorrected. The row shows pass until a new ratio is
                    // computed.
                    AppState.Results[i].GainRatio = 1.0;
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Gain]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.passIcon.Image;
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ResultA]].Value = StringTable.ahu(218837641);
                }
            }
            if (!aborted)
            {
                // One step marks the end of the reset pass.
                this.progressBar.PerformStep();
                // CurrentProcessMode is set to Normal before the measurement runs, whichever
                // branch runs it.
                AppState.CurrentProcessMode = AppState.ProcessMode.Normal;
                // Without AutoListen the user confirms by dialog. With AutoListen the code waits for stopEvent
                // instead.
                if (!AppState.AutoListen)
                {
                    // Cancel marks the run aborted with the fail icon. OK leads to a two-second
                    // pause and then RunStep.
                    if (MessageBox.Show(this, StringTable.ahu(218849435), StringTable.ahu(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        this.gainRatioIcon.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        this.statusLabel.Text = StringTable.ahu(218855620);
                        this.ShowBusyOverlay(true, StringTable.ahu(218855620), false);
                        // Thread.Sleep blocks the UI thread for two seconds. The overlay and
                        // status text are set just before, so they are what remains on screen
                        // during the pause.
                        Thread.Sleep(2000);
                        result = this.RunStep(ref this.progressBar);
                    }
                }
                else
                {
                    // ackPending is raised before listening resumes, and the overlay is shown with
                    // its third argument true for the wait.
                    this.ackPending = true;
                    this.ShowBusyOverlay(true, StringTable.ahu(218850715), true);
                    this.statusLabel.Text = StringTable.ahu(218849696);
                    this.StartListening();
                    this.cancelRequested = false;
                    this.stopEvent.Reset();
                    // Polls stopEvent every 5 ms and calls DoEvents between polls, so the UI keeps
                    // handling messages and something can set cancelRequested. The loop ends when
                    // either stopEvent is signalled or cancelRequested is true.
                    while (!this.stopEvent.WaitOne(5) && !this.cancelRequested)
                    {
                        Application.DoEvents();
                    }
                    // If both conditions hold, cancelRequested is checked first, so the run counts
                    // as aborted.
                    if (this.cancelRequested)
                    {
                        this.gainRatioIcon.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        this.ShowBusyOverlay(false, string.Empty, false);
                        result = this.ExecuteActions(ref this.progressBar);
                    }
                }
            }
            if (!aborted)
            {
                // A non-Ok measurement result refreshes the row states and shows the warning for
                // that status. No ratio is computed, and Commit does not run.
                if (result != AppState.RunStatus.Ok)
                {
                    this.RefreshRowStates();
                    this.ShowActionWarning(result);
                    this.gainRatioIcon.Image = ResourceBitmaps.FailIcon();
                }
                else
                {
                    this.progressBar.PerformStep();
                    // A No from ShowRangeWarning stops the run before any ratio is sent. The reset
                    // ratios of 1.0 from the first pass stay on the device.
                    if (this.ShowRangeWarning(AppState.ExtendedMode, true) == DialogResult.No)
                    {
                        this.gainRatioIcon.Image = ResourceBitmaps.FailIcon();
                    }
                    else
                    {
                        this.progressBar.PerformStep();
                        // Listening was restarted for the wait, so it is stopped again before the
                        // second pass sends commands.
                        if (AppState.AutoListen)
                        {
                            this.StopListening();
                        }
                        this.statusLabel.Text = StringTable.ahu(218853048);
                        this.ShowBusyOverlay(true, StringTable.ahu(218850266), false);
                        for (i = 0; i < AppState.ChannelCount; i++)
                        {
                            if (selected[i])
                            {
                                // A measured level of zero would make the division below
                                // meaningless. Such a channel gets no command, and its number goes
                                // into skippedRows instead.
                                if (this.records[i].MeasuredLevel != 0.0)
                                {
                                    if (AppState.mi)
                                    {
                                        command = StringTable.ahu(218852882) + (i + 1).ToString(StringTable.ahu(218840271));
                                    }
                                    else
                                    {
                                        command = StringTable.ahu(218852882) + (i + 1).ToString(StringTable.ahu(218837633));
                                    }
                                    // Ratio of the entered reference to the measured value in
                                    // records[i].MeasuredLevel. For example, a reference of 10.0 over a
                                    // measured 8.0 gives 1.25. The same cell text passed the
                                    // TryParse check above, and MeasuredLevel is non-zero on this branch.
                                    double ratio = double.Parse(AppState.NormalizeDecimal(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceLevel]].Value.ToString())) / this.records[i].MeasuredLevel;
                                    // The ratio is formatted with a format string from
                                    // StringTable, then any comma is turned into a period. This
                                    // keeps the decimal separator a period in cultures that write
                                    // a comma.
                                    command += ratio.ToString(StringTable.ahu(218840946)).Replace(',', '.');
                                    // A failure here aborts the run. Channels handled earlier
                                    // already hold their new ratio in Results, and Commit is
                                    // skipped.
                                    if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 300))
                                    {
                                        this.gainRatioIcon.Image = ResourceBitmaps.FailIcon();
                                        MessageBox.Show(this, StringTable.ahu(218853005), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        aborted = true;
                                        break;
                                    }
                                    AppState.Results[i].GainRatio = ratio;
                                    // The comparison is exact, so only a ratio of exactly 1.0
                                    // shows the pass icon. Example: 10.0 over 10.0 gives pass, and
                                    // 10.0 over 8.0 gives fail.
                                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = (AppState.Results[i].GainRatio != 1.0) ? this.failIcon.Image : this.passIcon.Image;
                                }
                                else
                                {
                                    // The separator goes only between entries. Example: channels 2
                                    // and 5 give "2", then the separator, then "5".
                                    if (skippedRows.Length > 0)
                                    {
                                        skippedRows += StringTable.ahu(218838369);
                                    }
                                    skippedRows += (i + 1).ToString();
                                }
                                // Advances once per ticked channel, whether its ratio was sent or
                                // it was skipped.
                                this.progressBar.PerformStep();
                            }
                        }
                        if (!aborted)
                        {
                            // Commit runs after the loop even when channels were skipped, so the
                            // ratios that were sent are committed.
                            AppState.Commit(ref AppState.Device, AppState.CommitMode);
                            this.progressBar.PerformStep();
                            if (skippedRows.Length > 0)
                            {
                                this.gainRatioIcon.Image = ResourceBitmaps.FailIcon();
                                // The message text depends on whether the joined list contains a
                                // comma, so it relies on the separator appended above.
                                if (!skippedRows.Contains(','))
                                {
                                    MessageBox.Show(this, StringTable.ahu(218850424) + skippedRows + StringTable.ahu(218850505), StringTable.ahu(218850458), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                                else
                                {
                                    MessageBox.Show(this, StringTable.ahu(218850542) + skippedRows + StringTable.ahu(218850505), StringTable.ahu(218850575), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                // isCompleted and hasUnwrittenChanges change only when every
                                // ticked channel got a ratio.
                                this.isCompleted = true;
                                this.hasUnwrittenChanges = false;
                                this.gainRatioIcon.Image = ResourceBitmaps.PassIcon();
                                this.ShowBusyOverlay(false, string.Empty, false);
                                MessageBox.Show(this, StringTable.ahu(218850996), StringTable.ahu(218851052), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                    }
                }
            }
        }
        // Every path past the early returns ends here. Listening is restarted if AutoListen is set, and
        // controls, cursor and progress bar are restored.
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
    /// Reads column 1 through the dataGrid[column, row] indexer. The cell must hold a boxed bool,
    /// because unboxing a null value throws.
    /// </summary>
    public bool IsRowChecked(int row)
    {
        return (bool)this.dataGrid[1, row].Value;
    }

    /// <summary>
    /// Close order: stop listening, pass the form to SaveFormState, stop the pipe server if IsPrimaryInstance is set, then
    /// close and dispose the profile form if it is open.
    /// </summary>
    private void HandleFormClosing(object sender, FormClosingEventArgs e)
    {
        // Listening is stopped before the form state is saved and the pipe server stops.
        if (AppState.AutoListen)
        {
            this.StopListening();
        }
        AppState.SaveFormState(this);
        if (AppState.IsPrimaryInstance)
        {
            this.StopPipeServer();
        }
        if (this.IsFormOpen(StringTable.ahu(218853107)))
        {
            this.tipDialog.Close();
            this.tipDialog.Dispose();
        }
    }

    /// <summary>
    /// Offset correction for ticked channels, using the two reference columns A and B. Both offsets
    /// are zeroed and written through WriteOffsets, and a measurement runs. Then reference minus
    /// MeasuredA and MeasuredB, each clamped to ±0.3, is stored in Results and written again.
    /// Commit follows only when that second write succeeds. Unlike CalculateClick, this handler
    /// also requires dataLoaded.
    /// </summary>
    private void ApplyOffsetClick(object sender, EventArgs e)
    {
        int i;
        bool[] selected = new bool[AppState.ChannelCount];
        AppState.RunStatus result = AppState.RunStatus.Ok;
        bool aborted = false;
        if (this.dataGrid.IsCurrentCellInEditMode)
        {
            this.dataGrid.EndEdit();
        }
        if (!this.HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.ahu(218855905), StringTable.ahu(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // The dataLoaded check happens before any column or icon changes, so returning here leaves
        // the form as it was.
        if (!this.dataLoaded)
        {
            MessageBox.Show(this, StringTable.ahu(218853058), StringTable.ahu(218857233), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
        // Result columns are hidden before the mi/FirmwareVersion check, so they stay hidden if that check
        // returns early.
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultB]].Visible = false;
        if (!AppState.mi && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
        {
            MessageBox.Show(this, StringTable.ahu(218856041) + Environment.NewLine + StringTable.ahu(218856112), StringTable.ahu(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        this.offsetIcon.Image = ResourceBitmaps.RunningIcon();
        this.verifyZeroIcon.Image = ResourceBitmaps.PendingIcon();
        this.dataGrid.ClearSelection();
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        int count = this.CollectCheckedRows(ref selected);
        this.progressBar.Value = 0;
        this.progressBar.Step = 1;
        // Example: three ticked channels give a maximum of 17. This method performs three steps
        // itself. WriteOffsets (called twice) and RunStep or ExecuteActions receive the bar by ref
        // and can advance it.
        this.progressBar.Maximum = 5 + 4 * count;
        this.progressBar.Visible = true;
        this.ResetRowFlags();
        bool hasZero = false;
        for (i = 0; i < AppState.ChannelCount; i++)
        {
            if (selected[i])
            {
                // Convert.ToDecimal turns a null cell into 0, so an empty reference counts as
                // zero. A and B are checked separately, so both cells of one row can be shaded.
                if (System.Convert.ToDecimal(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceA]].Value) == 0m)
                {
                    hasZero = true;
                    this.ShadeRow(i, AppState.ColumnKey.ReferenceA);
                }
                if (System.Convert.ToDecimal(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceB]].Value) == 0m)
                {
                    hasZero = true;
                    this.ShadeRow(i, AppState.ColumnKey.ReferenceB);
                }
            }
        }
        // Any zero reference blocks the whole run before listening stops or any value is changed.
        if (hasZero)
        {
            this.offsetIcon.Image = ResourceBitmaps.FailIcon();
            MessageBox.Show(this, StringTable.ahu(218853230) + Environment.NewLine + StringTable.ahu(218852855), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        else
        {
            if (AppState.AutoListen)
            {
                this.StopListening();
            }
            this.statusLabel.Text = StringTable.ahu(218853191);
            this.ShowBusyOverlay(true, StringTable.ahu(218849368), false);
            // Each ticked row gets its offsets, result cells and status reset together, before the
            // first write.
            for (i = 0; i < AppState.ChannelCount; i++)
            {
                if (selected[i])
                {
                    // Offsets are zeroed in Results and in the grid before WriteOffsets runs, so the readings
                    // taken next carry no offset correction.
                    AppState.Results[i].OffsetA = 0f;
                    AppState.Results[i].OffsetB = 0f;
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.OffsetA]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.OffsetB]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ResultA]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ResultB]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.passIcon.Image;
                }
            }
            this.progressBar.PerformStep();
            // A false result from WriteOffsets ends the run with the error icon. The values already zeroed
            // stay zero.
            if (!AppState.WriteOffsets(this, ref this.progressBar, selected))
            {
                this.offsetIcon.Image = ResourceBitmaps.FailIcon();
            }
            else
            {
                // From here the flow matches CalculateClick's measurement step: either a
                // confirmation dialog, a pause and RunStep, or the stopEvent wait and
                // ExecuteActions.
                AppState.CurrentProcessMode = AppState.ProcessMode.Normal;
                if (!AppState.AutoListen)
                {
                    if (MessageBox.Show(this, StringTable.ahu(218849435), StringTable.ahu(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        this.offsetIcon.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        this.statusLabel.Text = StringTable.ahu(218855620);
                        this.ShowBusyOverlay(true, StringTable.ahu(218855620), false);
                        Thread.Sleep(2000);
                        result = this.RunStep(ref this.progressBar);
                    }
                }
                else
                {
                    this.ackPending = true;
                    this.ShowBusyOverlay(true, StringTable.ahu(218850715), true);
                    this.statusLabel.Text = StringTable.ahu(218849696);
                    this.StartListening();
                    this.cancelRequested = false;
                    this.stopEvent.Reset();
                    // Same polling wait as in CalculateClick. stopEvent and cancelRequested were
                    // reset just above, so values left over from an earlier run do not end this
                    // wait.
                    while (!this.stopEvent.WaitOne(5) && !this.cancelRequested)
                    {
                        Application.DoEvents();
                    }
                    if (this.cancelRequested)
                    {
                        this.offsetIcon.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        this.ShowBusyOverlay(false, string.Empty, false);
                        result = this.ExecuteActions(ref this.progressBar);
                    }
                }
                if (!aborted)
                {
                    // A non-Ok result or a No from ShowRangeWarning ends the run with the fail
                    // icon. The zeroed offsets written earlier remain.
                    if (result != AppState.RunStatus.Ok)
                    {
                        this.RefreshRowStates();
                        this.ShowActionWarning(result);
                        this.offsetIcon.Image = ResourceBitmaps.FailIcon();
                    }
                    else if (this.ShowRangeWarning(AppState.ExtendedMode, true) == DialogResult.No)
                    {
                        this.offsetIcon.Image = ResourceBitmaps.FailIcon();
                    }
                    else
                    {
                        this.statusLabel.Text = StringTable.ahu(218853282);
                        this.ShowBusyOverlay(true, StringTable.ahu(218850266), false);
                        // Only the ticked rows get new offsets. Other rows keep their Results
                        // values.
                        for (i = 0; i < AppState.ChannelCount; i++)
                        {
                            if (selected[i])
                            {
                                // Offset is reference minus measured, capped to ±0.3. For example,
                                // reference 5.0 with MeasuredA 4.6 gives 0.4, stored as 0.3. With MeasuredA 5.5
                                // it gives -0.5, stored as -0.3.
                                float delta = System.Convert.ToSingle(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceA]].Value) - this.records[i].MeasuredA;
                                if (delta > 0.3f)
                                {
                                    delta = 0.3f;
                                }
                                if (delta < -0.3f)
                                {
                                    delta = -0.3f;
                                }
                                AppState.Results[i].OffsetA = delta;
                                // Axis B uses the same clamp as A, with reference B and
                                // records[i].MeasuredB.
                                delta = System.Convert.ToSingle(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceB]].Value) - this.records[i].MeasuredB;
                                if (delta > 0.3f)
                                {
                                    delta = 0.3f;
                                }
                                if (delta < -0.3f)
                                {
                                    delta = -0.3f;
                                }
                                AppState.Results[i].OffsetB = delta;
                                // A row shows pass only when both clamped offsets are exactly
                                // zero. Example: A of 0.0 and B of -0.3 show fail.
                                this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = ((AppState.Results[i].OffsetA != 0f || AppState.Results[i].OffsetB != 0f) ? this.failIcon.Image : this.passIcon.Image);
                            }
                        }
                        this.progressBar.PerformStep();
                        // Listening was started for the wait, so it is stopped before the second
                        // write to the device.
                        if (AppState.AutoListen)
                        {
                            this.StopListening();
                        }
                        // This second WriteOffsets call carries the computed offsets. Commit follows only if it
                        // succeeds.
                        if (!AppState.WriteOffsets(this, ref this.progressBar, selected))
                        {
                            this.offsetIcon.Image = ResourceBitmaps.FailIcon();
                        }
                        else
                        {
                            // Commit, the completion flags and the pass icon follow only after the
                            // computed offsets were written.
                            AppState.Commit(ref AppState.Device, AppState.CommitMode);
                            this.progressBar.PerformStep();
                            this.isCompleted = true;
                            this.hasUnwrittenChanges = false;
                            this.offsetIcon.Image = ResourceBitmaps.PassIcon();
                            this.ShowBusyOverlay(false, string.Empty, false);
                            MessageBox.Show(this, StringTable.ahu(218850996), StringTable.ahu(218851052), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
            }
        }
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
    /// Overwrites every entry of selected for the first ChannelCount rows, so selected needs at least ChannelCount
    /// entries. Returns the number of ticked rows.
    /// </summary>
    private int CollectCheckedRows(ref bool[] selected)
    {
        int count = 0;
        for (int i = 0; i < AppState.ChannelCount; i++)
        {
            // The same column-1 cast as in IsRowChecked, so each of the first ChannelCount rows
            // must hold a bool there.
            if ((bool)this.dataGrid.Rows[i].Cells[1].Value)
            {
                selected[i] = true;
                count++;
            }
            else
            {
                selected[i] = false;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the 1-based numbers of the ticked channels among the first ChannelCount rows,
    /// matching the i + 1 used in commands. Example: rows 0 and 2 ticked give {1, 3}, and no ticked
    /// row gives an empty array.
    /// </summary>
    private int[] GetCheckedRowNumbers()
    {
        List<int> list = new List<int>();
        for (int i = 0; i < AppState.ChannelCount; i++)
        {
            if ((bool)this.dataGrid.Rows[i].Cells[1].Value)
            {
                list.Add(i + 1);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Range correction for ticked channels. Each reference must lie in the window set by
    /// AppState.Mode. The corrections are zeroed and written through WriteRangeOffsets, and a
    /// measurement runs. Then the rounded difference to records[row].MeasuredRange, clamped to ±99,
    /// is stored and written again, and Commit follows a successful second write. Only ResultA is
    /// hidden here. The ResultB column is left as it is.
    /// </summary>
    private void ApplyRangeCorrectionClick(object sender, EventArgs e)
    {
        int row;
        int correction;
        bool[] selected = new bool[AppState.ChannelCount];
        AppState.RunStatus result = AppState.RunStatus.Ok;
        bool aborted = false;
        if (this.dataGrid.IsCurrentCellInEditMode)
        {
            this.dataGrid.EndEdit();
        }
        if (!this.HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.ahu(218855905), StringTable.ahu(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        if (!this.dataLoaded)
        {
            MessageBox.Show(this, StringTable.ahu(218853058), StringTable.ahu(218857233), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
        if (!AppState.mi && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
        {
            MessageBox.Show(this, StringTable.ahu(218856041) + Environment.NewLine + StringTable.ahu(218856112), StringTable.ahu(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        this.rangeIcon.Image = ResourceBitmaps.RunningIcon();
        this.verifyRangeIcon.Image = ResourceBitmaps.PendingIcon();
        this.dataGrid.ClearSelection();
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        int count = this.CollectCheckedRows(ref selected);
        this.progressBar.Value = 0;
        this.progressBar.Step = 1;
        // Example: two ticked channels give a maximum of 14. This method performs three steps
        // itself. WriteRangeOffsets, RunStep and ExecuteActions receive the bar by ref.
        this.progressBar.Maximum = 6 + 4 * count;
        this.progressBar.Visible = true;
        this.ResetRowFlags();
        bool outOfRange = false;
        for (row = 0; row < AppState.ChannelCount; row++)
        {
            if (selected[row])
            {
                // Both bounds are inclusive. In Extended mode 680 and 950 pass and 679.9 is
                // flagged. Otherwise the window is 430 to 690, so a reference of 700 passes only
                // in Extended mode. A null cell converts to 0 and is always flagged.
                if (AppState.Mode == AppState.RunMode.Extended)
                {
                    if (System.Convert.ToDouble(this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceRange]].Value) < 680.0 || System.Convert.ToDouble(this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceRange]].Value) > 950.0)
                    {
                        outOfRange = true;
                        this.ShadeRow(row, AppState.ColumnKey.ReferenceRange);
                    }
                }
                else if (System.Convert.ToDouble(this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceRange]].Value) < 430.0 || System.Convert.ToDouble(this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceRange]].Value) > 690.0)
                {
                    outOfRange = true;
                    this.ShadeRow(row, AppState.ColumnKey.ReferenceRange);
                }
            }
        }
        if (outOfRange)
        {
            this.rangeIcon.Image = ResourceBitmaps.FailIcon();
            // The first line of the message depends on the mode. The second line is shared.
            if (AppState.Mode == AppState.RunMode.Extended)
            {
                MessageBox.Show(this, StringTable.ahu(218853252) + Environment.NewLine + StringTable.ahu(218853336), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                MessageBox.Show(this, StringTable.ahu(218845208) + Environment.NewLine + StringTable.ahu(218853336), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        else
        {
            if (AppState.AutoListen)
            {
                this.StopListening();
            }
            this.statusLabel.Text = StringTable.ahu(218853191);
            this.ShowBusyOverlay(true, StringTable.ahu(218849368), false);
            for (row = 0; row < AppState.ChannelCount; row++)
            {
                if (selected[row])
                {
                    // The range correction is zeroed before WriteRangeOffsets runs, so the next readings are
                    // uncorrected.
                    AppState.Results[row].RangeOffset = 0;
                    this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.RangeOffset]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.ResultA]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.passIcon.Image;
                }
            }
            this.progressBar.PerformStep();
            // If the first write fails, the run ends with the fail icon, no measurement runs, and
            // the corrections zeroed above stay zero.
            if (!AppState.WriteRangeOffsets(this, ref this.progressBar, selected))
            {
                this.rangeIcon.Image = ResourceBitmaps.FailIcon();
            }
            else
            {
                AppState.CurrentProcessMode = AppState.ProcessMode.Normal;
                // Row flags are reset again after WriteRangeOffsets and before the measurement step.
                this.ResetRowFlags();
                if (!AppState.AutoListen)
                {
                    if (MessageBox.Show(this, StringTable.ahu(218849435), StringTable.ahu(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        this.rangeIcon.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        this.statusLabel.Text = StringTable.ahu(218855620);
                        this.ShowBusyOverlay(true, StringTable.ahu(218855620), false);
                        Thread.Sleep(2000);
                        result = this.RunStep(ref this.progressBar);
                    }
                }
                else
                {
                    this.ackPending = true;
                    this.ShowBusyOverlay(true, StringTable.ahu(218850715), true);
                    this.statusLabel.Text = StringTable.ahu(218849696);
                    this.StartListening();
                    this.cancelRequested = false;
                    this.stopEvent.Reset();
                    while (!this.stopEvent.WaitOne(5) && !this.cancelRequested)
                    {
                        Application.DoEvents();
                    }
                    if (this.cancelRequested)
                    {
                        this.rangeIcon.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        this.ShowBusyOverlay(false, string.Empty, false);
                        result = this.ExecuteActions(ref this.progressBar);
                    }
                }
                if (!aborted)
                {
                    // A failed measurement or a No from ShowRangeWarning stops the run before any
                    // correction is computed.
                    if (result != AppState.RunStatus.Ok)
                    {
                        this.RefreshRowStates();
                        this.ShowActionWarning(result);
                        this.rangeIcon.Image = ResourceBitmaps.FailIcon();
                    }
                    else if (this.ShowRangeWarning(AppState.ExtendedMode, true) == DialogResult.No)
                    {
                        this.rangeIcon.Image = ResourceBitmaps.FailIcon();
                    }
                    else
                    {
                        this.progressBar.PerformStep();
                        this.statusLabel.Text = StringTable.ahu(218853282);
                        this.ShowBusyOverlay(true, StringTable.ahu(218850266), false);
                        for (row = 0; row < AppState.ChannelCount; row++)
                        {
                            if (selected[row])
                            {
                                // Rounded difference between the reference range and
                                // records[row].MeasuredRange, capped to ±99. Math.Round rounds halves to
                                // even, so 2.5 becomes 2 and 3.5 becomes 4. For example, 700 -
                                // 612.4 = 87.6 gives 88, and 950 - 800 = 150 is stored as 99.
                                correction = (int)Math.Round(System.Convert.ToDouble(AppState.NormalizeDecimal(this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceRange]].Value.ToString())) - this.records[row].MeasuredRange);
                                if (correction > 99)
                                {
                                    correction = 99;
                                }
                                if (correction < -99)
                                {
                                    correction = -99;
                                }
                                AppState.Results[row].RangeOffset = correction;
                                // Any nonzero correction shows the fail icon. Example: a
                                // difference of 0.4 rounds to 0 and shows pass.
                                this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = ((AppState.Results[row].RangeOffset != 0) ? this.failIcon.Image : this.passIcon.Image);
                            }
                        }
                        this.progressBar.PerformStep();
                        if (AppState.AutoListen)
                        {
                            this.StopListening();
                        }
                        // The second WriteRangeOffsets call carries the computed corrections.
                        // Commit and the completion flags depend on its success.
                        if (!AppState.WriteRangeOffsets(this, ref this.progressBar, selected))
                        {
                            this.rangeIcon.Image = ResourceBitmaps.FailIcon();
                        }
                        else
                        {
                            AppState.Commit(ref AppState.Device, AppState.CommitMode);
                            this.progressBar.PerformStep();
                            this.isCompleted = true;
                            this.hasUnwrittenChanges = false;
                            this.rangeIcon.Image = ResourceBitmaps.PassIcon();
                            this.ShowBusyOverlay(false, string.Empty, false);
                            MessageBox.Show(this, StringTable.ahu(218850996), StringTable.ahu(218851052), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
            }
        }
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

    private void ExitClick(object sender, EventArgs e)
    {
        // Close raises the form's FormClosing event, which reaches HandleFormClosing when that
        // method is subscribed to it.
        base.Close();
    }

    /// <summary>
    /// After a Yes confirmation, sends each ticked channel the same prefix, channel and suffix
    /// command that CalculateClick uses to reset gain, with no measurement step. If every send
    /// succeeds, it hides ResultA, calls Commit and reloads the rows. Returning at any of the four
    /// early checks leaves the controls untouched.
    /// </summary>
    private void ClearResultsClick(object sender, EventArgs e)
    {
        int row;
        string reply = string.Empty;
        bool[] selected = new bool[AppState.ChannelCount];
        if (this.dataGrid.IsCurrentCellInEditMode)
        {
            this.dataGrid.EndEdit();
        }
        if (!this.HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.ahu(218855905), StringTable.ahu(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        if (!AppState.mi && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
        {
            MessageBox.Show(this, $"{StringTable.ahu(218856041)}{Environment.NewLine}{StringTable.ahu(218856112)}", StringTable.ahu(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        if (MessageBox.Show(this, StringTable.ahu(218845276), StringTable.ahu(218856205), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        this.clearResultsIcon.Image = ResourceBitmaps.RunningIcon();
        this.gainRatioIcon.Image = ResourceBitmaps.PendingIcon();
        this.verifyFactorIcon.Image = ResourceBitmaps.PendingIcon();
        int count = this.CollectCheckedRows(ref selected);
        this.progressBar.Value = 0;
        this.progressBar.Step = 1;
        // This method performs one step per successful send and one after Commit, so a full run
        // ends exactly at the maximum. Example: three channels give a maximum of 4.
        this.progressBar.Maximum = 1 + count;
        this.progressBar.Visible = true;
        if (AppState.AutoListen)
        {
            this.StopListening();
        }
        this.statusLabel.Text = StringTable.ahu(218845412);
        bool aborted = false;
        for (row = 0; row < AppState.ChannelCount; row++)
        {
            if (selected[row])
            {
                // Same command as CalculateClick's first pass, written with string interpolation.
                // mi only chooses the format string for the channel number.
                string command = ((!AppState.mi) ? $"{StringTable.ahu(218852882)}{(row + 1).ToString(StringTable.ahu(218837633))}{StringTable.ahu(218852966)}" : $"{StringTable.ahu(218852882)}{(row + 1).ToString(StringTable.ahu(218840271))}{StringTable.ahu(218852966)}");
                // The first failing channel stops the loop. Commit and the grid refresh below are
                // then skipped.
                if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 300))
                {
                    this.clearResultsIcon.Image = ResourceBitmaps.FailIcon();
                    MessageBox.Show(this, StringTable.ahu(218852980), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    aborted = true;
                    break;
                }
                // The row shows the pass icon as soon as its command was accepted, before Commit
                // runs.
                this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.passIcon.Image;
                this.dataGrid.Rows[row].Cells[this.columnIndexes[AppState.ColumnKey.ResultA]].Value = StringTable.ahu(218837641);
                this.progressBar.PerformStep();
            }
        }
        if (!aborted)
        {
            // Runs only when every ticked channel accepted the command. The column is hidden and
            // the form width updated before Commit.
            this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
            this.UpdateFormWidth();
            AppState.Commit(ref AppState.Device, AppState.CommitMode);
            // After Commit, row data is cleared, row flags are reset, and UpdateRowValues(true)
            // refills the grid.
            this.ClearRowData();
            this.ResetRowFlags();
            this.UpdateRowValues(true);
            this.progressBar.PerformStep();
            this.clearResultsIcon.Image = ResourceBitmaps.PassIcon();
            MessageBox.Show(this, StringTable.ahu(218845378), StringTable.ahu(218845451), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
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
    /// Zeroes both offsets of ticked channels after confirmation and passes them through WriteOffsets.
    /// </summary>
    private void ConfirmResetOffsetsClick(object sender, EventArgs e)
    {
        int i;
        bool[] selected = new bool[AppState.ChannelCount];
        if (this.dataGrid.IsCurrentCellInEditMode)
        {
            this.dataGrid.EndEdit();
        }
        if (!this.HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.ahu(218855905), StringTable.ahu(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        if (!AppState.mi && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
        {
            MessageBox.Show(this, StringTable.ahu(218856041) + Environment.NewLine + StringTable.ahu(218856112), StringTable.ahu(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // No dataLoaded check is made here. Declining the confirmation returns before any control
        // or icon changes.
        if (MessageBox.Show(this, StringTable.ahu(218845447), StringTable.ahu(218856205), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        this.resetOffsetsIcon.Image = ResourceBitmaps.RunningIcon();
        this.offsetIcon.Image = ResourceBitmaps.PendingIcon();
        this.verifyZeroIcon.Image = ResourceBitmaps.PendingIcon();
        int count = this.CollectCheckedRows(ref selected);
        this.progressBar.Value = 0;
        this.progressBar.Step = 1;
        // This method performs two steps itself, and WriteOffsets receives the bar by ref.
        // Example: two ticked channels give a maximum of 4.
        this.progressBar.Maximum = 2 + count;
        this.progressBar.Visible = true;
        this.statusLabel.Text = StringTable.ahu(218853191);
        for (i = 0; i < AppState.ChannelCount; i++)
        {
            if (selected[i])
            {
                // Offsets are zeroed in Results and the grid first, then passed through WriteOffsets. If WriteOffsets
                // fails, the grid already shows the reset values.
                AppState.Results[i].OffsetA = 0f;
                AppState.Results[i].OffsetB = 0f;
                this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ResultA]].Value = StringTable.ahu(218837641);
                this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ResultB]].Value = StringTable.ahu(218837641);
                this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.passIcon.Image;
            }
        }
        // Both result columns are hidden and the width adjusted before the write, so the form
        // shows the reset state while WriteOffsets runs.
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultB]].Visible = false;
        this.UpdateFormWidth();
        this.progressBar.PerformStep();
        // Listening is stopped only after the grid update, right before WriteOffsets.
        if (AppState.AutoListen)
        {
            this.StopListening();
        }
        if (!AppState.WriteOffsets(this, ref this.progressBar, selected))
        {
            this.resetOffsetsIcon.Image = ResourceBitmaps.FailIcon();
        }
        else
        {
            // On success, Commit runs, then ResultA is hidden again and the rows are reloaded the
            // same way as in ClearResultsClick.
            AppState.Commit(ref AppState.Device, AppState.CommitMode);
            this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
            this.UpdateFormWidth();
            this.ClearRowData();
            this.ResetRowFlags();
            this.UpdateRowValues(true);
            this.progressBar.PerformStep();
            this.resetOffsetsIcon.Image = ResourceBitmaps.PassIcon();
            MessageBox.Show(this, StringTable.ahu(218845378), StringTable.ahu(218845451), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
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
    /// Covers every grid row, while the handlers above read only the first ChannelCount.
    /// </summary>
    private void CheckAllRows(object sender, EventArgs e)
    {
        for (int i = 0; i < this.dataGrid.Rows.Count; i++)
        {
            // Writes a boxed true into column 1, which the bool casts in IsRowChecked and
            // CollectCheckedRows then read.
            this.dataGrid.Rows[i].Cells[1].Value = true;
        }
    }

    /// <summary>
    /// Clears column 1 in every grid row, including rows beyond ChannelCount. It stores false
    /// rather than null, so the bool casts in IsRowChecked and CollectCheckedRows still succeed
    /// afterward.
    /// </summary>
    private void UncheckAllRows(object sender, EventArgs e)
    {
        for (int i = 0; i < this.dataGrid.Rows.Count; i++)
        {
            this.dataGrid.Rows[i].Cells[1].Value = false;
        }
    }
}
