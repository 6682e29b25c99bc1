/*
 * Runs four verification passes over the checked rows of the channel grid, and also handles a help
 * link, a menu button and grid check-box events. Each pass goes in the same order: commit any cell
 * edit and require a selected row, then check the entered values and highlight bad cells. It then
 * either asks the operator to confirm or, in remote mode, waits for stopEvent or a cancel, runs
 * the step, and compares the grid entries with records. The outcome sets that pass's icon and
 * shows a message box. Every pass restores the controls, cursor, overlay and progress bar in a
 * finally block, so any return inside its try leaves the form usable.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class MainForm : Form
{
	/// <summary>
	/// Checks that ValueA, ValueB and ValueC are non-zero for every checked row, runs the step, and
	/// then flags each value whose record differs from the grid entry by more than 10 percent
	/// relative. It fills the DeviationA, DeviationB and DeviationC cells with the rounded
	/// percentage.
	/// </summary>
	private void ValidateAndCompareTriple(object sender, EventArgs e)
	{
		int index = 0;
		double reference = 0.0;
		bool hasDeviation = false;
		AppState.RunStatus status;
		// One flag per channel, filled by CollectCheckedRows; index i refers to grid row i and to
		// records[i] throughout the method.
		bool[] checkedRows = new bool[AppState.ChannelCount];
		// Ends an open edit first, so a value still being typed is committed to the cell before it
		// is read below.
		if (this.dataGrid.IsCurrentCellInEditMode)
		{
			this.dataGrid.EndEdit();
		}
		// This return happens before the try block, so no icon, cursor or control state has been
		// changed yet.
		if (!this.HasSelectedRows())
		{
			MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return;
		}
		try
		{
			this.verifyTripleIcon.Image = ResourceBitmaps.RunningIcon();
			this.dataGrid.ClearSelection();
			this.SetControlsEnabled(false);
			this.Cursor = Cursors.WaitCursor;
			// The bar maximum is 1 + 2 × checked rows, so 3 checked rows give 7. The bar is then
			// passed by ref to RunStep or ExecuteActions, and the comparison loop below adds one
			// step per checked row.
			int count = this.CollectCheckedRows(ref checkedRows);
			this.progressBar.Value = 0;
			this.progressBar.Step = 1;
			this.progressBar.Maximum = 1 + 2 * count;
			this.progressBar.Visible = true;
			this.ResetRowFlags();
			while (index < AppState.ChannelCount)
			{
				if (checkedRows[index])
				{
					if (Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.ValueA]].Value) == 0.0 || Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.ValueB]].Value) == 0.0 || Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.ValueC]].Value) == 0.0)
					{
						this.verifyTripleIcon.Image = ResourceBitmaps.FailIcon();
						MessageBox.Show(this, StringTable.Get(218844076) + Environment.NewLine + StringTable.Get(218844056), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
				}
				index++;
			}
			// The process mode is reset to Default before either run path starts.
			AppState.CurrentProcessMode = AppState.ProcessMode.Default;
			if (!AppState.RemoteMode)
			{
				// In local mode the operator must confirm; Cancel marks the pass as failed and
				// returns before anything is run.
				if (MessageBox.Show(this, StringTable.Get(218849435), StringTable.Get(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
				{
					this.verifyTripleIcon.Image = ResourceBitmaps.FailIcon();
					return;
				}
				this.statusLabel.Text = StringTable.Get(218855620);
				this.ShowBusyOverlay(true, StringTable.Get(218855620), false);
				status = this.RunStep(ref this.progressBar);
			}
			else
			{
				// In remote mode, ackPending is raised and a cancellable overlay is shown before
				// listening starts.
				this.ackPending = true;
				this.ShowBusyOverlay(true, StringTable.Get(218850715), true);
				this.statusLabel.Text = StringTable.Get(218849696);
				this.StartListening();
				// Both flags are cleared just before the wait, so a cancel or a stop signal left
				// over from an earlier run cannot end this wait at once.
				this.cancelRequested = false;
				this.stopEvent.Reset();
				// Polls every 5 ms and pumps the message loop, so the form keeps repainting and
				// its handlers can set cancelRequested or signal stopEvent while the wait
				// continues.
				while (!this.stopEvent.WaitOne(5) && !this.cancelRequested)
				{
					Application.DoEvents();
				}
				if (this.cancelRequested)
				{
					this.verifyTripleIcon.Image = ResourceBitmaps.FailIcon();
					return;
				}
				this.ShowBusyOverlay(false, string.Empty, false);
				status = this.ExecuteActions(ref this.progressBar);
			}
			// A status other than Ok skips the comparison entirely; rows are refreshed and the
			// status is reported instead.
			if (status != AppState.RunStatus.Ok)
			{
				this.RefreshRowStates();
				this.ShowActionWarning(status);
				this.verifyTripleIcon.Image = ResourceBitmaps.FailIcon();
			}
			else
			{
				this.ShowBusyOverlay(false, string.Empty, false);
				// Row values are refreshed first, and the deviation columns are shown and the form
				// resized before they are filled.
				this.UpdateRowValues(true);
				this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.DeviationA]].Visible = true;
				this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.DeviationB]].Visible = true;
				this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.DeviationC]].Visible = true;
				this.UpdateFormWidth();
				hasDeviation = false;
				index = 0;
				while (index < AppState.ChannelCount)
				{
					if (checkedRows[index])
					{
						// The reference is the number entered in the grid; if it does not parse,
						// it falls back to 0.0.
						if (!double.TryParse(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.ValueA]].Value.ToString(), out reference))
						{
							reference = 0.0;
						}
						DataGridViewCell deviationCellA = this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.DeviationA]];
						// For example, a reference of 200 and a record of 215 give |100 × 15 /
						// 200| = 7.5, stored as text with the format and suffix from StringTable.
						double percent = Math.Round(Math.Abs(100.0 * (this.records[index].ValueA - reference) / reference), 2);
						deviationCellA.Value = percent.ToString(StringTable.Get(218855775)) + StringTable.Get(218835214);
						// Uses the same ratio as the percentage, so 0.1 matches 10 percent. With
						// the strict comparison, 215 against 200 (0.075) passes and 230 (0.15) is
						// flagged.
						if (Math.Abs((this.records[index].ValueA - reference) / reference) > 0.1)
						{
							hasDeviation = true;
							this.ShadeRow(index, AppState.ColumnKey.ValueAResult);
							this.ColorRowText(index, AppState.ColumnKey.DeviationA);
						}
						else
						{
							this.ResetRowText(index, AppState.ColumnKey.DeviationA);
						}
						if (!double.TryParse(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.ValueB]].Value.ToString(), out reference))
						{
							reference = 0.0;
						}
						DataGridViewCell deviationCellB = this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.DeviationB]];
						percent = Math.Round(Math.Abs(100.0 * (this.records[index].ValueB - reference) / reference), 2);
						deviationCellB.Value = percent.ToString(StringTable.Get(218855775)) + StringTable.Get(218835214);
						if (Math.Abs((this.records[index].ValueB - reference) / reference) > 0.1)
						{
							hasDeviation = true;
							this.ShadeRow(index, AppState.ColumnKey.ValueBResult);
							this.ColorRowText(index, AppState.ColumnKey.DeviationB);
						}
						else
						{
							this.ResetRowText(index, AppState.ColumnKey.DeviationB);
						}
						if (!double.TryParse(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.ValueC]].Value.ToString(), out reference))
						{
							reference = 0.0;
						}
						DataGridViewCell deviationCellC = this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.DeviationC]];
						percent = Math.Round(Math.Abs(100.0 * (this.records[index].ValueC - reference) / reference), 2);
						deviationCellC.Value = percent.ToString(StringTable.Get(218855775)) + StringTable.Get(218835214);
						if (Math.Abs((this.records[index].ValueC - reference) / reference) > 0.1)
						{
							hasDeviation = true;
							this.ShadeRow(index, AppState.ColumnKey.ValueCResult);
							this.ColorRowText(index, AppState.ColumnKey.DeviationC);
						}
						else
						{
							this.ResetRowText(index, AppState.ColumnKey.DeviationC);
						}
						// One step per checked row, after all three of its values are compared.
						this.progressBar.PerformStep();
					}
					index++;
				}
				// A single flagged value anywhere gives the warning icon; otherwise the pass icon.
				if (hasDeviation)
				{
					this.verifyTripleIcon.Image = ResourceBitmaps.WarningIcon();
					MessageBox.Show(this, StringTable.Get(218850756), StringTable.Get(218850834), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				else
				{
					this.verifyTripleIcon.Image = ResourceBitmaps.PassIcon();
					MessageBox.Show(this, StringTable.Get(218866022), StringTable.Get(218848179), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
		}
		finally
		{
			// Runs on every exit from the try block, including the validation failures and cancels
			// above.
			this.SetControlsEnabled(true);
			this.ShowBusyOverlay(false, string.Empty, false);
			this.Cursor = Cursors.Default;
			this.Enabled = true;
			this.progressBar.Visible = false;
		}
	}

	/// <summary>
	/// Checks that each checked row's RangeValue lies in the bounds for the current run mode, runs
	/// the step, and flags rows whose record differs from the entry by more than 5.0 in absolute
	/// terms.
	/// </summary>
	private void ValidateRangeColumn(object sender, EventArgs e)
	{
		int index = 0;
		AppState.RunStatus status;
		bool[] checkedRows = new bool[AppState.ChannelCount];
		if (this.dataGrid.IsCurrentCellInEditMode)
		{
			this.dataGrid.EndEdit();
		}
		if (!this.HasSelectedRows())
		{
			MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return;
		}
		// Requires dataLoaded, which ToggleRowSelection clears whenever a row is checked.
		if (!this.dataLoaded)
		{
			MessageBox.Show(this, StringTable.Get(218853058), StringTable.Get(218857233), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return;
		}
		try
		{
			this.verifyRangeIcon.Image = ResourceBitmaps.RunningIcon();
			this.dataGrid.ClearSelection();
			this.SetControlsEnabled(false);
			this.Cursor = Cursors.WaitCursor;
			int count = this.CollectCheckedRows(ref checkedRows);
			this.progressBar.Value = 0;
			this.progressBar.Step = 1;
			this.progressBar.Maximum = 1 + 2 * count;
			this.progressBar.Visible = true;
			this.ResetRowFlags();
			// Every checked row is scanned before reporting, so each out-of-range cell is
			// highlighted, not just the first.
			bool outOfRange = false;
			while (index < AppState.ChannelCount)
			{
				if (checkedRows[index])
				{
					// HighRange mode accepts 680 to 950 inclusive; any other mode accepts 430 to
					// 690 inclusive. For example, 450 is accepted only outside HighRange mode.
					if (AppState.Mode == AppState.RunMode.HighRange)
					{
						if (Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.RangeValue]].Value) < 680.0 || Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.RangeValue]].Value) > 950.0)
						{
							outOfRange = true;
							this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.RangeValue]].Style.BackColor = this.highlightColor;
						}
					}
					else if (Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.RangeValue]].Value) < 430.0 || Convert.ToDouble(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.RangeValue]].Value) > 690.0)
					{
						outOfRange = true;
						this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.RangeValue]].Style.BackColor = this.highlightColor;
					}
				}
				index++;
			}
			// Any out-of-range cell ends the pass here with the fail icon; no run is started.
			if (outOfRange)
			{
				this.verifyRangeIcon.Image = ResourceBitmaps.FailIcon();
				if (AppState.Mode == AppState.RunMode.HighRange)
				{
					MessageBox.Show(this, StringTable.Get(218853252) + Environment.NewLine + StringTable.Get(218853336), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				else
				{
					MessageBox.Show(this, StringTable.Get(218845208) + Environment.NewLine + StringTable.Get(218853336), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			else
			{
				AppState.CurrentProcessMode = AppState.ProcessMode.Default;
				if (!AppState.RemoteMode)
				{
					if (MessageBox.Show(this, StringTable.Get(218849435), StringTable.Get(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
					{
						this.verifyRangeIcon.Image = ResourceBitmaps.FailIcon();
						return;
					}
					this.statusLabel.Text = StringTable.Get(218855620);
					this.ShowBusyOverlay(true, StringTable.Get(218855620), false);
					status = this.RunStep(ref this.progressBar);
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
						this.verifyRangeIcon.Image = ResourceBitmaps.FailIcon();
						return;
					}
					this.ShowBusyOverlay(false, string.Empty, false);
					status = this.ExecuteActions(ref this.progressBar);
				}
				if (status != AppState.RunStatus.Ok)
				{
					this.RefreshRowStates();
					this.ShowActionWarning(status);
					this.verifyRangeIcon.Image = ResourceBitmaps.FailIcon();
				}
				else
				{
					this.ShowBusyOverlay(false, string.Empty, false);
					this.UpdateRowValues(true);
					this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.DeviationA]].Visible = true;
					this.UpdateFormWidth();
					// Declared per pass so that one row's deviation flags the whole pass.
					bool hasDeviation = false;
					index = 0;
					while (index < AppState.ChannelCount)
					{
						if (checkedRows[index])
						{
							double reference;
							if (!double.TryParse(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.RangeValue]].Value.ToString(), out reference))
							{
								reference = 0.0;
							}
							// The difference is absolute rather than relative: an entry of 700
							// passes with a record of 704 and is flagged at 706.
							if (Math.Abs(this.records[index].RangeValue - reference) > 5.0)
							{
								hasDeviation = true;
								this.ShadeRow(index, AppState.ColumnKey.RangeResult);
								// Only the text color of the DeviationA column is set for this
								// pass; no value is written into its cells.
								this.ColorRowText(index, AppState.ColumnKey.DeviationA);
							}
							else
							{
								this.ResetRowText(index, AppState.ColumnKey.DeviationA);
							}
							this.progressBar.PerformStep();
						}
						index++;
					}
					if (hasDeviation)
					{
						this.verifyRangeIcon.Image = ResourceBitmaps.WarningIcon();
						MessageBox.Show(this, StringTable.Get(218850756), StringTable.Get(218850834), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else
					{
						this.verifyRangeIcon.Image = ResourceBitmaps.PassIcon();
						MessageBox.Show(this, StringTable.Get(218866022), StringTable.Get(218848179), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
			}
		}
		finally
		{
			this.SetControlsEnabled(true);
			this.ShowBusyOverlay(false, string.Empty, false);
			this.Cursor = Cursors.Default;
			this.Enabled = true;
			this.progressBar.Visible = false;
		}
	}

	/// <summary>
	/// Checks the firmware version, requires a non-zero Factor in every checked row, runs the step,
	/// and flags rows whose record factor differs from the entry by more than 10 percent relative.
	/// </summary>
	private void ValidateFactorColumn(object sender, EventArgs e)
	{
		int index = 0;
		AppState.RunStatus status;
		bool[] checkedRows = new bool[AppState.ChannelCount];
		if (this.dataGrid.IsCurrentCellInEditMode)
		{
			this.dataGrid.EndEdit();
		}
		if (!this.HasSelectedRows())
		{
			MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return;
		}
		// A FirmwareVersion of -1, or SkipVersionCheck, bypasses the minimum-version check; only a
		// known version below the minimum blocks the pass.
		if (!AppState.SkipVersionCheck && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
		{
			MessageBox.Show(this, StringTable.Get(218856041) + Environment.NewLine + StringTable.Get(218856112), StringTable.Get(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return;
		}
		try
		{
			this.dataGrid.ClearSelection();
			this.SetControlsEnabled(false);
			this.Cursor = Cursors.WaitCursor;
			this.verifyFactorIcon.Image = ResourceBitmaps.RunningIcon();
			int count = this.CollectCheckedRows(ref checkedRows);
			this.progressBar.Value = 0;
			this.progressBar.Step = 1;
			this.progressBar.Maximum = 1 + 2 * count;
			this.progressBar.Visible = true;
			this.ResetRowFlags();
			bool hasZero = false;
			while (index < AppState.ChannelCount)
			{
				if (checkedRows[index])
				{
					double value = 0.0;
					// The text is passed through AppState.NormalizeDecimal before parsing, unlike
					// the other columns. A failed parse leaves value at 0, so unparseable text is
					// highlighted like a zero.
					double.TryParse(AppState.NormalizeDecimal(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.Factor]].Value.ToString()), out value);
					if (value == 0.0)
					{
						hasZero = true;
						this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.Factor]].Style.BackColor = this.highlightColor;
					}
				}
				index++;
			}
			// Any zero factor fails the pass without starting a run.
			if (hasZero)
			{
				this.verifyFactorIcon.Image = ResourceBitmaps.FailIcon();
				MessageBox.Show(this, StringTable.Get(218852785) + Environment.NewLine + StringTable.Get(218852855), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				AppState.CurrentProcessMode = AppState.ProcessMode.Default;
				if (!AppState.RemoteMode)
				{
					if (MessageBox.Show(this, StringTable.Get(218849435), StringTable.Get(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
					{
						this.verifyFactorIcon.Image = ResourceBitmaps.FailIcon();
						return;
					}
					this.statusLabel.Text = StringTable.Get(218855620);
					this.ShowBusyOverlay(true, StringTable.Get(218855620), false);
					status = this.RunStep(ref this.progressBar);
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
						this.verifyFactorIcon.Image = ResourceBitmaps.FailIcon();
						return;
					}
					this.ShowBusyOverlay(false, string.Empty, false);
					status = this.ExecuteActions(ref this.progressBar);
				}
				if (status != AppState.RunStatus.Ok)
				{
					this.RefreshRowStates();
					this.ShowActionWarning(status);
					this.verifyFactorIcon.Image = ResourceBitmaps.FailIcon();
				}
				else
				{
					this.ShowBusyOverlay(false, string.Empty, false);
					this.UpdateRowValues(true);
					this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.DeviationA]].Visible = true;
					this.UpdateFormWidth();
					bool hasDeviation = false;
					index = 0;
					while (index < AppState.ChannelCount)
					{
						if (checkedRows[index])
						{
							double reference;
							// Parsed the same way as in the zero check above, so the reference
							// matches what was validated.
							if (!double.TryParse(AppState.NormalizeDecimal(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.Factor]].Value.ToString()), out reference))
							{
								reference = 0.0;
							}
							// For example, an entry of 1.50 and a record of 1.70 give a ratio of
							// 0.133, which is flagged; a record of 1.60 (0.067) passes.
							if (Math.Abs((this.records[index].Factor - reference) / reference) > 0.1)
							{
								hasDeviation = true;
								this.ShadeRow(index, AppState.ColumnKey.FactorResult);
								this.ColorRowText(index, AppState.ColumnKey.DeviationA);
							}
							else
							{
								this.ResetRowText(index, AppState.ColumnKey.DeviationA);
							}
							this.progressBar.PerformStep();
						}
						index++;
					}
					if (hasDeviation)
					{
						this.verifyFactorIcon.Image = ResourceBitmaps.WarningIcon();
						MessageBox.Show(this, StringTable.Get(218850756), StringTable.Get(218850834), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else
					{
						this.verifyFactorIcon.Image = ResourceBitmaps.PassIcon();
						MessageBox.Show(this, StringTable.Get(218866022), StringTable.Get(218848179), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
			}
		}
		finally
		{
			this.SetControlsEnabled(true);
			this.ShowBusyOverlay(false, string.Empty, false);
			this.Cursor = Cursors.Default;
			this.Enabled = true;
			this.progressBar.Visible = false;
		}
	}

	/// <summary>
	/// Requires non-zero ZeroA and ZeroB entries in checked rows, runs the step, and flags each
	/// value whose record differs from the entry by more than 0.01 in absolute terms.
	/// </summary>
	private void ValidateZeroAndCompare(object sender, EventArgs e)
	{
		int index = 0;
		AppState.RunStatus status;
		bool[] checkedRows = new bool[AppState.ChannelCount];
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
			MessageBox.Show(this, StringTable.Get(218853058), StringTable.Get(218857233), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return;
		}
		try
		{
			this.verifyZeroIcon.Image = ResourceBitmaps.RunningIcon();
			// This first call only fills checkedRows for the zero check; its count is discarded.
			this.CollectCheckedRows(ref checkedRows);
			bool hasZero = false;
			while (index < AppState.ChannelCount)
			{
				if (checkedRows[index])
				{
					// Both columns are tested in each row, so a row with two zero entries gets
					// both cells shaded.
					if (Convert.ToDecimal(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.ZeroA]].Value) == decimal.Zero)
					{
						hasZero = true;
						this.ShadeRow(index, AppState.ColumnKey.ZeroA);
					}
					if (Convert.ToDecimal(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.ZeroB]].Value) == decimal.Zero)
					{
						hasZero = true;
						this.ShadeRow(index, AppState.ColumnKey.ZeroB);
					}
				}
				index++;
			}
			if (hasZero)
			{
				this.verifyZeroIcon.Image = ResourceBitmaps.FailIcon();
				MessageBox.Show(this, StringTable.Get(218853230) + Environment.NewLine + StringTable.Get(218852855), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				// Unlike the other passes, controls are disabled and the progress bar is prepared
				// only after the zero check succeeds.
				this.dataGrid.ClearSelection();
				this.SetControlsEnabled(false);
				this.Cursor = Cursors.WaitCursor;
				// Called again here to get the count for the progress bar maximum.
				int count = this.CollectCheckedRows(ref checkedRows);
				this.progressBar.Value = 0;
				this.progressBar.Step = 1;
				this.progressBar.Maximum = 1 + 2 * count;
				this.progressBar.Visible = true;
				this.ResetRowFlags();
				AppState.CurrentProcessMode = AppState.ProcessMode.Default;
				if (!AppState.RemoteMode)
				{
					if (MessageBox.Show(this, StringTable.Get(218849435), StringTable.Get(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
					{
						this.verifyZeroIcon.Image = ResourceBitmaps.FailIcon();
						return;
					}
					this.statusLabel.Text = StringTable.Get(218855620);
					this.ShowBusyOverlay(true, StringTable.Get(218855620), false);
					status = this.RunStep(ref this.progressBar);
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
						this.verifyZeroIcon.Image = ResourceBitmaps.FailIcon();
						return;
					}
					this.ShowBusyOverlay(false, string.Empty, false);
					status = this.ExecuteActions(ref this.progressBar);
				}
				if (status != AppState.RunStatus.Ok)
				{
					this.RefreshRowStates();
					this.ShowActionWarning(status);
					this.verifyZeroIcon.Image = ResourceBitmaps.FailIcon();
				}
				else
				{
					this.ShowBusyOverlay(false, string.Empty, false);
					this.UpdateRowValues(true);
					this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.DeviationA]].Visible = true;
					this.dataGrid.Columns[this.columnIndexes[AppState.ColumnKey.DeviationB]].Visible = true;
					this.UpdateFormWidth();
					bool hasDeviation = false;
					index = 0;
					while (index < AppState.ChannelCount)
					{
						if (checkedRows[index])
						{
							double reference;
							if (!double.TryParse(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.ZeroA]].Value.ToString(), out reference))
							{
								reference = 0.0;
							}
							// An entry of 0.50 with a record of 0.52 differs by 0.02 and is
							// flagged; 0.505 would pass.
							if (Math.Abs(this.records[index].ZeroA - reference) > 0.01)
							{
								hasDeviation = true;
								this.ShadeRow(index, AppState.ColumnKey.ZeroAResult);
								this.ColorRowText(index, AppState.ColumnKey.DeviationA);
							}
							else
							{
								this.ResetRowText(index, AppState.ColumnKey.DeviationA);
							}
							if (!double.TryParse(this.dataGrid.Rows[index].Cells[this.columnIndexes[AppState.ColumnKey.ZeroB]].Value.ToString(), out reference))
							{
								reference = 0.0;
							}
							if (Math.Abs(this.records[index].ZeroB - reference) > 0.01)
							{
								hasDeviation = true;
								this.ShadeRow(index, AppState.ColumnKey.ZeroBResult);
								this.ColorRowText(index, AppState.ColumnKey.DeviationB);
							}
							else
							{
								this.ResetRowText(index, AppState.ColumnKey.DeviationB);
							}
							this.progressBar.PerformStep();
						}
						index++;
					}
					if (hasDeviation)
					{
						this.verifyZeroIcon.Image = ResourceBitmaps.WarningIcon();
						MessageBox.Show(this, StringTable.Get(218850756), StringTable.Get(218850834), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else
					{
						this.verifyZeroIcon.Image = ResourceBitmaps.PassIcon();
						MessageBox.Show(this, StringTable.Get(218866022), StringTable.Get(218848179), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
			}
		}
		finally
		{
			this.SetControlsEnabled(true);
			this.ShowBusyOverlay(false, string.Empty, false);
			this.Cursor = Cursors.Default;
			this.Enabled = true;
			this.progressBar.Visible = false;
		}
	}

	/// <summary>
	/// Matches forms by their Name property and returns on the first match; with no open forms it
	/// returns false.
	/// </summary>
	private bool IsFormOpen(string formName)
	{
		foreach (Form form in Application.OpenForms)
		{
			if (form.Name == formName)
			{
				return true;
			}
		}
		return false;
	}

	private void ShowHelp(object sender, LinkLabelLinkClickedEventArgs e)
	{
		// Closes and disposes the previous tip dialog first, so only one stays open. This relies
		// on tipDialog being the form found by name.
		if (this.IsFormOpen(StringTable.Get(218853107)))
		{
			this.tipDialog.Close();
			this.tipDialog.Dispose();
		}
		// A new dialog is created on each click and shown with this form as its owner, kept above
		// other windows by TopMost.
		this.tipDialog = new TipDialog(StringTable.Get(218866012));
		this.tipDialog.TopMost = true;
		this.tipDialog.Show(this);
	}

	private void OpenMenuAtButton(object sender, EventArgs e)
	{
		// The button's location is in its parent's coordinates, and adding its height places the
		// menu just below it. The point is converted through advancedGroup, which only fits when
		// moreButton sits directly inside advancedGroup.
		Point point = this.moreButton.Location;
		point.Y += this.moreButton.Height;
		this.contextMenu.Show(this.advancedGroup.PointToScreen(point));
	}

	private void CommitCurrentCell(object sender, DataGridViewCellEventArgs e)
	{
		// Commits the check-box edit at once, so the Selected cell's Value holds the new state
		// without waiting for the cell to lose focus.
		if (e.ColumnIndex == this.columnIndexes[AppState.ColumnKey.Selected])
		{
			this.dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
		}
	}

	private void ToggleRowSelection(object sender, DataGridViewCellEventArgs e)
	{
		if (e.ColumnIndex == this.columnIndexes[AppState.ColumnKey.Selected])
		{
			// Reads the committed check state, then restyles every cell of the row to match it.
			bool selected = (bool)this.dataGrid.Rows[e.RowIndex].Cells[this.columnIndexes[AppState.ColumnKey.Selected]].Value;
			for (int i = 0; i < this.dataGrid.ColumnCount; i++)
			{
				this.ApplyCellStyle(e.RowIndex, i);
			}
			if (selected)
			{
				// Checking a row clears dataLoaded, so ValidateRangeColumn and
				// ValidateZeroAndCompare refuse to run until it is set again; unchecking leaves it
				// unchanged.
				this.dataLoaded = false;
			}
		}
	}

	protected override void Dispose(bool disposing)
	{
		// Managed components are released only on an explicit dispose, not from a finalizer; the
		// base call always runs.
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}
}
