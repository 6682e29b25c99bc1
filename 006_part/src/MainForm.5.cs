using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

public sealed partial class MainForm : Form
{
    /// <summary>
    /// Gain run: resets each ticked channel's gain, measures, then stores reference over measured
    /// value per channel.
    /// </summary>
    private void CalculateClick(object sender, EventArgs e)
    {
        int i;
        string command;
        string reply = string.Empty;
        string skippedRows = string.Empty;
        // One entry per channel, filled by CollectCheckedRows. Grid rows beyond mj are never
        // considered.
        bool[] on = new bool[AppState.ChannelCount];
        AppState.RunStatus result = AppState.RunStatus.Ok;
        bool aborted = false;
        // Commit the cell being edited so the value just typed is the one read below.
        if (this.dataGrid.IsCurrentCellInEditMode)
        {
            this.dataGrid.EndEdit();
        }
        if (!this.HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.ahu(218855905), StringTable.ahu(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // Refuse to run when mi is false and mq is known (not -1) but below ms.
        if (!AppState.mi && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
        {
            MessageBox.Show(this, StringTable.ahu(218856041) + Environment.NewLine + StringTable.ahu(218856112), StringTable.ahu(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        this.iconImageFour.Image = ResourceBitmaps.RunningIcon();
        this.iconImageThree.Image = ResourceBitmaps.PendingIcon();
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
        this.dataGrid.ClearSelection();
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        int num = this.CollectCheckedRows(ref on);
        this.progressBar.Value = 0;
        this.progressBar.Step = 1;
        // The progress budget grows by three steps per ticked channel. For example, 4 channels
        // give 6 + 3·4 = 18.
        this.progressBar.Maximum = 6 + 3 * num;
        this.progressBar.Visible = true;
        this.ResetRowFlags();
        bool flag = false;
        for (i = 0; i < AppState.ChannelCount; i++)
        {
            if (on[i])
            {
                double value = 0.0;
                // TryParse leaves value at 0.0 when the text does not parse, so unparseable
                // entries and empty cells are shaded and rejected the same way as a zero
                // reference.
                double.TryParse(AppState.NormalizeDecimal(System.Convert.ToString(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceLevel]].Value)), out value);
                if (value == 0.0)
                {
                    flag = true;
                    this.ShadeRow(i, AppState.ColumnKey.ReferenceLevel);
                }
            }
        }
        // Any shaded reference stops the run before any command is sent.
        if (flag)
        {
            this.iconImageFour.Image = ResourceBitmaps.FailIcon();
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
            this.statusLabel2.Text = StringTable.ahu(218852927);
            this.ShowBusyOverlay(true, StringTable.ahu(218849368), false);
            for (i = 0; i < AppState.ChannelCount; i++)
            {
                if (on[i])
                {
                    if (AppState.mi)
                    {
                        command = StringTable.ahu(218852882) + (i + 1).ToString(StringTable.ahu(218840271)) + StringTable.ahu(218852966);
                    }
                    else
                    {
                        command = StringTable.ahu(218852882) + (i + 1).ToString(StringTable.ahu(218837633)) + StringTable.ahu(218852966);
                    }
                    // Stops at the first channel that fails. Channels before it have already been
                    // reset and the rest are untouched. aborted then skips every later step down
                    // to the cleanup.
                    if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 300))
                    {
                        this.iconImageFour.Image = ResourceBitmaps.FailIcon();
                        MessageBox.Show(this, StringTable.ahu(218852980), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        aborted = true;
                        break;
                    }
                    // Gain is set back to 1.0 in mv once the device accepted the command, so the
                    // next measurement runs uncorrected. The row shows pass until a new ratio is
                    // computed.
                    AppState.mv[i].om = 1.0;
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Gain]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.passIcon.Image;
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ResultA]].Value = StringTable.ahu(218837641);
                }
            }
            if (!aborted)
            {
                this.progressBar.PerformStep();
                AppState.CurrentProcessMode = AppState.ProcessMode.Normal;
                // Without nc the user confirms by dialog. With nc the code waits for stopEvent
                // instead.
                if (!AppState.AutoListen)
                {
                    if (MessageBox.Show(this, StringTable.ahu(218849435), StringTable.ahu(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        this.iconImageFour.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        this.statusLabel2.Text = StringTable.ahu(218855620);
                        this.ShowBusyOverlay(true, StringTable.ahu(218855620), false);
                        // Blocks the UI thread for two seconds before RunStep. The form processes
                        // no messages during the pause.
                        Thread.Sleep(2000);
                        result = this.RunStep(ref this.progressBar);
                    }
                }
                else
                {
                    // ackPending is raised and the overlay is shown with its cancel option before
                    // listening starts.
                    this.ackPending = true;
                    this.ShowBusyOverlay(true, StringTable.ahu(218850715), true);
                    this.statusLabel2.Text = StringTable.ahu(218849696);
                    this.StartListening();
                    this.cancelRequested = false;
                    // Clear the event and the cancel flag first, so a signal or cancel left over
                    // from an earlier run does not end this wait at once.
                    this.stopEvent.Reset();
                    // Polls every 5 ms and pumps messages, so the form keeps responding and the
                    // overlay's cancel can set cancelRequested. The wait ends only when stopEvent
                    // is signalled or cancel is requested.
                    while (!this.stopEvent.WaitOne(5) && !this.cancelRequested)
                    {
                        Application.DoEvents();
                    }
                    if (this.cancelRequested)
                    {
                        this.iconImageFour.Image = ResourceBitmaps.FailIcon();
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
                if (result != AppState.RunStatus.Ok)
                {
                    this.RefreshRowStates();
                    this.ShowActionWarning(result);
                    this.iconImageFour.Image = ResourceBitmaps.FailIcon();
                }
                else
                {
                    this.progressBar.PerformStep();
                    // Only an answer of No stops here; any other result continues to the write.
                    if (this.ShowRangeWarning(AppState.ExtendedMode, true) == DialogResult.No)
                    {
                        this.iconImageFour.Image = ResourceBitmaps.FailIcon();
                    }
                    else
                    {
                        this.progressBar.PerformStep();
                        if (AppState.AutoListen)
                        {
                            this.StopListening();
                        }
                        this.statusLabel2.Text = StringTable.ahu(218853048);
                        this.ShowBusyOverlay(true, StringTable.ahu(218850266), false);
                        // Progress steps once per ticked channel, whether it was written or
                        // skipped.
                        for (i = 0; i < AppState.ChannelCount; i++)
                        {
                            if (on[i])
                            {
                                // A measured value of zero cannot be divided into. That channel is
                                // left unwritten, and its 1-based number is added to skippedRows
                                // instead.
                                if (this.records[i].pg != 0.0)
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
                                    // records[i].pg. For example, a reference of 10.0 over a
                                    // measured 8.0 gives 1.25. The same cell text passed the
                                    // TryParse check above, and pg is non-zero on this branch.
                                    double num2 = double.Parse(AppState.NormalizeDecimal(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceLevel]].Value.ToString())) / this.records[i].pg;
                                    // Adds the ratio with a dot as the decimal separator whatever
                                    // the current culture, so "1,25" is sent as "1.25".
                                    command += num2.ToString(StringTable.ahu(218840946)).Replace(',', '.');
                                    if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 300))
                                    {
                                        this.iconImageFour.Image = ResourceBitmaps.FailIcon();
                                        MessageBox.Show(this, StringTable.ahu(218853005), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        aborted = true;
                                        break;
                                    }
                                    AppState.mv[i].om = num2;
                                    // Exact comparison: any ratio other than 1.0 shows the fail
                                    // icon, marking a channel that needed correction.
                                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = (AppState.mv[i].om != 1.0) ? this.failIcon.Image : this.passIcon.Image;
                                }
                                else
                                {
                                    if (skippedRows.Length > 0)
                                    {
                                        skippedRows += StringTable.ahu(218838369);
                                    }
                                    skippedRows += (i + 1).ToString();
                                }
                                this.progressBar.PerformStep();
                            }
                        }
                        if (!aborted)
                        {
                            // Reached whenever no write failed, even if some channels were
                            // skipped. Only a run with no skipped channels sets isCompleted.
                            AppState.atg(ref AppState.Device, AppState.mt);
                            this.progressBar.PerformStep();
                            if (skippedRows.Length > 0)
                            {
                                this.iconImageFour.Image = ResourceBitmaps.FailIcon();
                                // Row numbers hold only digits, so a comma can appear only after a
                                // separator was added. That is what picks the message for several
                                // channels.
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
                                this.isCompleted = true;
                                this.isBusy2 = false;
                                this.iconImageFour.Image = ResourceBitmaps.PassIcon();
                                this.ShowBusyOverlay(false, string.Empty, false);
                                MessageBox.Show(this, StringTable.ahu(218850996), StringTable.ahu(218851052), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                    }
                }
            }
        }
        // Every path past the early returns ends here. Listening is restarted if nc is set, and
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
    /// Column 1 holds the tick box. Its value must be a bool, since a null cell cannot be unboxed.
    /// </summary>
    public bool IsRowChecked(int row)
    {
        return (bool)this.dataGrid[1, row].Value;
    }

    /// <summary>
    /// Close order: stop listening, pass the form to oa, stop the pipe server if ny is set, then
    /// close and dispose the profile form if it is open.
    /// </summary>
    private void HandleFormClosing(object sender, FormClosingEventArgs e)
    {
        if (AppState.AutoListen)
        {
            this.StopListening();
        }
        AppState.oa(this);
        if (AppState.IsPrimaryInstance)
        {
            this.StopPipeServer();
        }
        if (this.IsFormOpen(StringTable.ahu(218853107)))
        {
            this.currentProfile.Close();
            this.currentProfile.Dispose();
        }
    }

    /// <summary>
    /// Offset run: zeroes both offsets of ticked channels, measures, then stores capped
    /// reference-minus-measured offsets.
    /// </summary>
    private void ApplyOffsetClick(object sender, EventArgs e)
    {
        int i;
        bool[] array = new bool[AppState.ChannelCount];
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
        // Offset and range runs require loaded data; the gain run does not check this.
        if (!this.dataLoaded)
        {
            MessageBox.Show(this, StringTable.ahu(218853058), StringTable.ahu(218857233), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
        // Result columns are hidden before the mi/mq check, so they stay hidden if that check
        // returns early.
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultB]].Visible = false;
        if (!AppState.mi && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
        {
            MessageBox.Show(this, StringTable.ahu(218856041) + Environment.NewLine + StringTable.ahu(218856112), StringTable.ahu(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        this.iconImageTen.Image = ResourceBitmaps.RunningIcon();
        this.iconImageNine.Image = ResourceBitmaps.PendingIcon();
        this.dataGrid.ClearSelection();
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        int num = this.CollectCheckedRows(ref array);
        this.progressBar.Value = 0;
        this.progressBar.Step = 1;
        // Four steps per ticked channel. For example, 3 channels give 5 + 4·3 = 17.
        this.progressBar.Maximum = 5 + 4 * num;
        this.progressBar.Visible = true;
        this.ResetRowFlags();
        bool flag = false;
        for (i = 0; i < AppState.ChannelCount; i++)
        {
            if (array[i])
            {
                // Convert.ToDecimal turns a null cell into 0, so an empty reference is shaded like
                // a literal zero. Both references are checked, so every offending cell is shaded
                // before the message appears.
                if (System.Convert.ToDecimal(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceA]].Value) == 0m)
                {
                    flag = true;
                    this.ShadeRow(i, AppState.ColumnKey.ReferenceA);
                }
                if (System.Convert.ToDecimal(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceB]].Value) == 0m)
                {
                    flag = true;
                    this.ShadeRow(i, AppState.ColumnKey.ReferenceB);
                }
            }
        }
        if (flag)
        {
            this.iconImageTen.Image = ResourceBitmaps.FailIcon();
            MessageBox.Show(this, StringTable.ahu(218853230) + Environment.NewLine + StringTable.ahu(218852855), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        else
        {
            if (AppState.AutoListen)
            {
                this.StopListening();
            }
            this.statusLabel2.Text = StringTable.ahu(218853191);
            this.ShowBusyOverlay(true, StringTable.ahu(218849368), false);
            for (i = 0; i < AppState.ChannelCount; i++)
            {
                if (array[i])
                {
                    // Offsets are zeroed in mv and in the grid before oc runs, so the readings
                    // taken next carry no offset correction.
                    AppState.mv[i].oo = 0f;
                    AppState.mv[i].op = 0f;
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.OffsetA]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.OffsetB]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ResultA]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ResultB]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.passIcon.Image;
                }
            }
            this.progressBar.PerformStep();
            // A false result from oc ends the run with the error icon. The values already zeroed
            // stay zero.
            if (!AppState.oc(this, ref this.progressBar, array))
            {
                this.iconImageTen.Image = ResourceBitmaps.FailIcon();
            }
            else
            {
                AppState.CurrentProcessMode = AppState.ProcessMode.Normal;
                if (!AppState.AutoListen)
                {
                    if (MessageBox.Show(this, StringTable.ahu(218849435), StringTable.ahu(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        this.iconImageTen.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        this.statusLabel2.Text = StringTable.ahu(218855620);
                        this.ShowBusyOverlay(true, StringTable.ahu(218855620), false);
                        Thread.Sleep(2000);
                        result = this.RunStep(ref this.progressBar);
                    }
                }
                else
                {
                    this.ackPending = true;
                    this.ShowBusyOverlay(true, StringTable.ahu(218850715), true);
                    this.statusLabel2.Text = StringTable.ahu(218849696);
                    this.StartListening();
                    this.cancelRequested = false;
                    this.stopEvent.Reset();
                    while (!this.stopEvent.WaitOne(5) && !this.cancelRequested)
                    {
                        Application.DoEvents();
                    }
                    if (this.cancelRequested)
                    {
                        this.iconImageTen.Image = ResourceBitmaps.FailIcon();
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
                    if (result != AppState.RunStatus.Ok)
                    {
                        this.RefreshRowStates();
                        this.ShowActionWarning(result);
                        this.iconImageTen.Image = ResourceBitmaps.FailIcon();
                    }
                    else if (this.ShowRangeWarning(AppState.ExtendedMode, true) == DialogResult.No)
                    {
                        this.iconImageTen.Image = ResourceBitmaps.FailIcon();
                    }
                    else
                    {
                        this.statusLabel2.Text = StringTable.ahu(218853282);
                        this.ShowBusyOverlay(true, StringTable.ahu(218850266), false);
                        for (i = 0; i < AppState.ChannelCount; i++)
                        {
                            if (array[i])
                            {
                                // Offset is reference minus measured, capped to ±0.3. For example,
                                // reference 5.0 with pj 4.6 gives 0.4, stored as 0.3. With pj 5.5
                                // it gives -0.5, stored as -0.3.
                                float delta = System.Convert.ToSingle(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceA]].Value) - this.records[i].pj;
                                if (delta > 0.3f)
                                {
                                    delta = 0.3f;
                                }
                                if (delta < -0.3f)
                                {
                                    delta = -0.3f;
                                }
                                AppState.mv[i].oo = delta;
                                delta = System.Convert.ToSingle(this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceB]].Value) - this.records[i].pk;
                                if (delta > 0.3f)
                                {
                                    delta = 0.3f;
                                }
                                if (delta < -0.3f)
                                {
                                    delta = -0.3f;
                                }
                                AppState.mv[i].op = delta;
                                // Fail icon when either offset ended up non-zero.
                                this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = ((AppState.mv[i].oo != 0f || AppState.mv[i].op != 0f) ? this.failIcon.Image : this.passIcon.Image);
                            }
                        }
                        this.progressBar.PerformStep();
                        if (AppState.AutoListen)
                        {
                            this.StopListening();
                        }
                        // This second oc call carries the computed offsets. atg follows only if it
                        // succeeds.
                        if (!AppState.oc(this, ref this.progressBar, array))
                        {
                            this.iconImageTen.Image = ResourceBitmaps.FailIcon();
                        }
                        else
                        {
                            AppState.atg(ref AppState.Device, AppState.mt);
                            this.progressBar.PerformStep();
                            this.isCompleted = true;
                            this.isBusy2 = false;
                            this.iconImageTen.Image = ResourceBitmaps.PassIcon();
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
    /// Overwrites every entry of selected for the first mj rows, so selected needs at least mj
    /// entries. Returns the number of ticked rows.
    /// </summary>
    private int CollectCheckedRows(ref bool[] selected)
    {
        int num = 0;
        for (int i = 0; i < AppState.ChannelCount; i++)
        {
            if ((bool)this.dataGrid.Rows[i].Cells[1].Value)
            {
                selected[i] = true;
                num++;
            }
            else
            {
                selected[i] = false;
            }
        }
        return num;
    }

    /// <summary>
    /// Returns the 1-based channel numbers of ticked rows in grid order, or an empty array when
    /// none is ticked.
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
    /// Range run: zeroes the range correction, measures, then stores the capped rounded difference
    /// per channel.
    /// </summary>
    private void ApplyRangeCorrectionClick(object sender, EventArgs e)
    {
        int num;
        int num2;
        bool[] array = new bool[AppState.ChannelCount];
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
        this.iconImageSeven.Image = ResourceBitmaps.RunningIcon();
        this.busyPicture.Image = ResourceBitmaps.PendingIcon();
        this.dataGrid.ClearSelection();
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        int num3 = this.CollectCheckedRows(ref array);
        this.progressBar.Value = 0;
        this.progressBar.Step = 1;
        // Four steps per ticked channel. For example, 3 channels give 6 + 4·3 = 18.
        this.progressBar.Maximum = 6 + 4 * num3;
        this.progressBar.Visible = true;
        this.ResetRowFlags();
        bool flag = false;
        for (num = 0; num < AppState.ChannelCount; num++)
        {
            if (array[num])
            {
                if (AppState.Mode == AppState.RunMode.Extended)
                {
                    if (System.Convert.ToDouble(this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceRange]].Value) < 680.0 || System.Convert.ToDouble(this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceRange]].Value) > 950.0)
                    {
                        flag = true;
                        this.ShadeRow(num, AppState.ColumnKey.ReferenceRange);
                    }
                }
                else if (System.Convert.ToDouble(this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceRange]].Value) < 430.0 || System.Convert.ToDouble(this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceRange]].Value) > 690.0)
                {
                    flag = true;
                    this.ShadeRow(num, AppState.ColumnKey.ReferenceRange);
                }
            }
        }
        // The message depends on run mode, matching the range checked above.
        if (flag)
        {
            this.iconImageSeven.Image = ResourceBitmaps.FailIcon();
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
            this.statusLabel2.Text = StringTable.ahu(218853191);
            this.ShowBusyOverlay(true, StringTable.ahu(218849368), false);
            for (num = 0; num < AppState.ChannelCount; num++)
            {
                if (array[num])
                {
                    // The range correction is zeroed before oe runs, so the next readings are
                    // uncorrected.
                    AppState.mv[num].ou = 0;
                    this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.RangeOffset]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.ResultA]].Value = StringTable.ahu(218837641);
                    this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.passIcon.Image;
                }
            }
            this.progressBar.PerformStep();
            if (!AppState.oe(this, ref this.progressBar, array))
            {
                this.iconImageSeven.Image = ResourceBitmaps.FailIcon();
            }
            else
            {
                AppState.CurrentProcessMode = AppState.ProcessMode.Normal;
                // Row flags are reset again after oe and before the measurement step.
                this.ResetRowFlags();
                if (!AppState.AutoListen)
                {
                    if (MessageBox.Show(this, StringTable.ahu(218849435), StringTable.ahu(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        this.iconImageSeven.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        this.statusLabel2.Text = StringTable.ahu(218855620);
                        this.ShowBusyOverlay(true, StringTable.ahu(218855620), false);
                        Thread.Sleep(2000);
                        result = this.RunStep(ref this.progressBar);
                    }
                }
                else
                {
                    this.ackPending = true;
                    this.ShowBusyOverlay(true, StringTable.ahu(218850715), true);
                    this.statusLabel2.Text = StringTable.ahu(218849696);
                    this.StartListening();
                    this.cancelRequested = false;
                    this.stopEvent.Reset();
                    while (!this.stopEvent.WaitOne(5) && !this.cancelRequested)
                    {
                        Application.DoEvents();
                    }
                    if (this.cancelRequested)
                    {
                        this.iconImageSeven.Image = ResourceBitmaps.FailIcon();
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
                    if (result != AppState.RunStatus.Ok)
                    {
                        this.RefreshRowStates();
                        this.ShowActionWarning(result);
                        this.iconImageSeven.Image = ResourceBitmaps.FailIcon();
                    }
                    else if (this.ShowRangeWarning(AppState.ExtendedMode, true) == DialogResult.No)
                    {
                        this.iconImageSeven.Image = ResourceBitmaps.FailIcon();
                    }
                    else
                    {
                        this.progressBar.PerformStep();
                        this.statusLabel2.Text = StringTable.ahu(218853282);
                        this.ShowBusyOverlay(true, StringTable.ahu(218850266), false);
                        for (num = 0; num < AppState.ChannelCount; num++)
                        {
                            if (array[num])
                            {
                                // Rounded difference between the reference range and
                                // records[num].po, capped to ±99. Math.Round rounds halves to
                                // even, so 2.5 becomes 2 and 3.5 becomes 4. For example, 700 -
                                // 612.4 = 87.6 gives 88, and 950 - 800 = 150 is stored as 99.
                                num2 = (int)Math.Round(System.Convert.ToDouble(AppState.NormalizeDecimal(this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.ReferenceRange]].Value.ToString())) - this.records[num].po);
                                if (num2 > 99)
                                {
                                    num2 = 99;
                                }
                                if (num2 < -99)
                                {
                                    num2 = -99;
                                }
                                AppState.mv[num].ou = num2;
                                // Fail icon when a range correction other than zero was stored.
                                this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = ((AppState.mv[num].ou != 0) ? this.failIcon.Image : this.passIcon.Image);
                            }
                        }
                        this.progressBar.PerformStep();
                        if (AppState.AutoListen)
                        {
                            this.StopListening();
                        }
                        if (!AppState.oe(this, ref this.progressBar, array))
                        {
                            this.iconImageSeven.Image = ResourceBitmaps.FailIcon();
                        }
                        else
                        {
                            AppState.atg(ref AppState.Device, AppState.mt);
                            this.progressBar.PerformStep();
                            this.isCompleted = true;
                            this.isBusy2 = false;
                            this.iconImageSeven.Image = ResourceBitmaps.PassIcon();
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
        base.Close();
    }

    /// <summary>
    /// Sends the per-channel reset command to every ticked channel after confirmation, then
    /// refreshes the grid.
    /// </summary>
    private void ClearResultsClick(object sender, EventArgs e)
    {
        int num;
        string reply = string.Empty;
        bool[] array = new bool[AppState.ChannelCount];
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
        // Nothing is changed unless the user answers Yes.
        if (MessageBox.Show(this, StringTable.ahu(218845276), StringTable.ahu(218856205), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        this.iconImageTwo.Image = ResourceBitmaps.RunningIcon();
        this.iconImageFour.Image = ResourceBitmaps.PendingIcon();
        this.iconImageThree.Image = ResourceBitmaps.PendingIcon();
        int num2 = this.CollectCheckedRows(ref array);
        this.progressBar.Value = 0;
        this.progressBar.Step = 1;
        this.progressBar.Maximum = 1 + num2;
        this.progressBar.Visible = true;
        if (AppState.AutoListen)
        {
            this.StopListening();
        }
        this.statusLabel2.Text = StringTable.ahu(218845412);
        bool aborted = false;
        for (num = 0; num < AppState.ChannelCount; num++)
        {
            if (array[num])
            {
                // Same per-channel command text as the reset in CalculateClick. The number format
                // depends on mi.
                string str = ((!AppState.mi) ? $"{StringTable.ahu(218852882)}{(num + 1).ToString(StringTable.ahu(218837633))}{StringTable.ahu(218852966)}" : $"{StringTable.ahu(218852882)}{(num + 1).ToString(StringTable.ahu(218840271))}{StringTable.ahu(218852966)}");
                // The first failing channel stops the loop. atg and the grid refresh below are
                // then skipped.
                if (!AppState.SendCommand(ref AppState.Device, str, ref reply, 300))
                {
                    this.iconImageTwo.Image = ResourceBitmaps.FailIcon();
                    MessageBox.Show(this, StringTable.ahu(218852980), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    aborted = true;
                    break;
                }
                this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.passIcon.Image;
                this.dataGrid.Rows[num].Cells[this.columnIndexes[AppState.ColumnKey.ResultA]].Value = StringTable.ahu(218837641);
                this.progressBar.PerformStep();
            }
        }
        if (!aborted)
        {
            this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
            this.UpdateFormWidth();
            // Reached only after every ticked channel accepted the command.
            AppState.atg(ref AppState.Device, AppState.mt);
            this.ClearRowData();
            this.ResetRowFlags();
            this.UpdateRowValues(true);
            this.progressBar.PerformStep();
            this.iconImageTwo.Image = ResourceBitmaps.PassIcon();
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
    /// Zeroes both offsets of ticked channels after confirmation and passes them through oc.
    /// </summary>
    private void ConfirmResetOffsetsClick(object sender, EventArgs e)
    {
        int i;
        bool[] array = new bool[AppState.ChannelCount];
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
        // Nothing is changed unless the user answers Yes.
        if (MessageBox.Show(this, StringTable.ahu(218845447), StringTable.ahu(218856205), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }
        this.SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;
        this.iconImageEight.Image = ResourceBitmaps.RunningIcon();
        this.iconImageTen.Image = ResourceBitmaps.PendingIcon();
        this.iconImageNine.Image = ResourceBitmaps.PendingIcon();
        int count = this.CollectCheckedRows(ref array);
        this.progressBar.Value = 0;
        this.progressBar.Step = 1;
        this.progressBar.Maximum = 2 + count;
        this.progressBar.Visible = true;
        this.statusLabel2.Text = StringTable.ahu(218853191);
        for (i = 0; i < AppState.ChannelCount; i++)
        {
            if (array[i])
            {
                // Offsets are zeroed in mv and the grid first, then passed through oc. If oc
                // fails, the grid already shows the reset values.
                AppState.mv[i].oo = 0f;
                AppState.mv[i].op = 0f;
                this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ResultA]].Value = StringTable.ahu(218837641);
                this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.ResultB]].Value = StringTable.ahu(218837641);
                this.dataGrid.Rows[i].Cells[this.columnIndexes[AppState.ColumnKey.Status]].Value = this.passIcon.Image;
            }
        }
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
        this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultB]].Visible = false;
        this.UpdateFormWidth();
        this.progressBar.PerformStep();
        // Listening is stopped only after the grid update, right before oc.
        if (AppState.AutoListen)
        {
            this.StopListening();
        }
        if (!AppState.oc(this, ref this.progressBar, array))
        {
            this.iconImageEight.Image = ResourceBitmaps.FailIcon();
        }
        else
        {
            AppState.atg(ref AppState.Device, AppState.mt);
            this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.ResultA]].Visible = false;
            this.UpdateFormWidth();
            this.ClearRowData();
            this.ResetRowFlags();
            this.UpdateRowValues(true);
            this.progressBar.PerformStep();
            this.iconImageEight.Image = ResourceBitmaps.PassIcon();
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
    /// Covers every grid row, while the handlers above read only the first mj.
    /// </summary>
    private void CheckAllRows(object sender, EventArgs e)
    {
        for (int i = 0; i < this.dataGrid.Rows.Count; i++)
        {
            this.dataGrid.Rows[i].Cells[1].Value = true;
        }
    }

    private void UncheckAllRows(object sender, EventArgs e)
    {
        for (int i = 0; i < this.dataGrid.Rows.Count; i++)
        {
            this.dataGrid.Rows[i].Cells[1].Value = false;
        }
    }
}
