/*
 * Handles the grid's context-menu commands and the form's calibration, export and close actions,
 * all working on the checked rows of dataGrid for the column under currentColumn (and lastRow for
 * single-cell reads). The edit handlers get the checked rows from CollectCheckedRows as one flag
 * per channel, write the new cell values, restyle each cell with ApplyCellStyle, and set
 * hasUnwrittenChanges and isDirty, which ConfirmClose reads later. RunFactorCalibration and
 * ExportResults disable the controls, stop listening in remote mode, talk to the device through
 * AppState, and then run one shared restore block. Column positions come from the columnIndexes
 * map and GetColumnIndex, so the code does not depend on a fixed grid layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using ColumnKey = AppState.ColumnKey;
using EditionKind = AppState.EditionKind;
using RunMode = AppState.RunMode;
using ProcessMode = AppState.ProcessMode;
using RunStatus = AppState.RunStatus;

public sealed partial class MainForm : Form
{
    #region "Events"
    /// <summary>
    /// Asks for one number and writes it into the current column of every checked row. A number
    /// outside the column's range shows a warning and asks again. Cancel, or text that does not
    /// parse, ends the method without changing anything.
    /// </summary>
    private void SetColumnValue(object sender, EventArgs e)
    {
        double value;
        // The column is read once, before any modal dialog opens, so the range check and the write
        // both use the same column.
        int column = currentColumn;
        // strValue is passed by ref on every round, so each new prompt starts from whatever the
        // dialog left in it.
        string strValue = StringTable.Get(218837045);

        // The only way out with a value is a break from an accepted branch; every range failure
        // falls through to the next round.
        while (true)
        {
            if (AppState.ShowInputDialog(this, StringTable.Get(218843642), StringTable.Get(218843594) + dataGrid.Columns[column].HeaderText + StringTable.Get(218843606), ref strValue, false) == DialogResult.Cancel)
                return;

            value = 0.0;
            // Parse failure returns at once instead of asking again, unlike a range failure.
            if (!double.TryParse(AppState.NormalizeDecimal(strValue), out value))
            {
                MessageBox.Show(this, StringTable.Get(218843696), StringTable.Get(218843671), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Gain1 and Slope1 share the inclusive range 0.0001 to 1, so 0 is rejected and 1 is
            // accepted.
            if (column == GetColumnIndex(ColumnKey.Gain1) || column == GetColumnIndex(ColumnKey.Slope1))
            {
                if (value < 0.0001 || value > 1)
                    MessageBox.Show(this, StringTable.Get(218843770), StringTable.Get(218845706), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    break;
            }
            else if (column == GetColumnIndex(ColumnKey.Wavelength) && AppState.Mode == RunMode.Infrared)
            {
                // This branch must come before the plain Wavelength branch, because both test the
                // same column. In infrared mode 800 passes here, but it would fail the 450 to 650
                // check below.
                if (value < 700 || value > 950)
                    MessageBox.Show(this, StringTable.Get(218843815), StringTable.Get(218845706), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    break;
            }
            else if (column == GetColumnIndex(ColumnKey.Wavelength))
            {
                // Wavelength outside infrared mode accepts 450 to 650 inclusive.
                if (value < 450 || value > 650)
                    MessageBox.Show(this, StringTable.Get(218843886), StringTable.Get(218845706), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    break;
            }
            else if (column == GetColumnIndex(ColumnKey.Interval))
            {
                // Interval accepts 50 to 200 inclusive.
                if (value < 50 || value > 200)
                    MessageBox.Show(this, StringTable.Get(218843857), StringTable.Get(218845706), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    break;
            }
            else if (column == GetColumnIndex(ColumnKey.Samples))
            {
                // Samples accepts 1 to 20, but the value stays a double, so 2.5 passes and is
                // stored as 2.5.
                if (value < 1 || value > 20)
                    MessageBox.Show(this, StringTable.Get(218843931), StringTable.Get(218845706), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    break;
            }
            else
            {
                // Any other column accepts any number that parsed, with no range check.
                break;
            }
        }

        var isSelectedRows = new bool[AppState.ChannelCount];
        // CollectCheckedRows fills one flag per channel, and only flagged rows are written below.
        CollectCheckedRows(ref isSelectedRows);
        for (int i = 0; i < AppState.ChannelCount; i++)
        {
            if (isSelectedRows[i])
            {
                // The value is stored as a boxed double, not as formatted text as AverageSelected
                // does.
                dataGrid.Rows[i].Cells[column].Value = value;
                ApplyCellStyle(i, column);
            }
        }

        // hasUnwrittenChanges makes ConfirmClose ask before closing, and isDirty makes it offer to save.
        hasUnwrittenChanges = true;
        isDirty = true;
    }

    /// <summary>
    /// Copies the value of the cell at lastRow and currentColumn into the checked rows. An input
    /// column writes to its paired working column (InputOffset goes to Offset1, InputGain to Gain1,
    /// and so on). A working column writes to itself. Any other column returns without writing or
    /// setting the change flags.
    /// </summary>
    private void CopyCellToSelected(object sender, EventArgs e)
    {
        var isSelectedRows = new bool[AppState.ChannelCount];
        CollectCheckedRows(ref isSelectedRows);

        double value = 0;
        // If the text does not parse, TryParse leaves value at 0, and 0 is what gets written to
        // the targets.
        double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[lastRow].Cells[currentColumn].Value.ToString()), out value);
        // Every branch below either sets targetColumn or returns, so the initial 0 is never used
        // as a target.
        int targetColumn = 0;
        if (currentColumn == GetColumnIndex(ColumnKey.InputOffset))
            targetColumn = columnIndexes[ColumnKey.Offset1];
        else if (currentColumn == GetColumnIndex(ColumnKey.InputGain))
            targetColumn = columnIndexes[ColumnKey.Gain1];
        else if (currentColumn == GetColumnIndex(ColumnKey.InputSlope))
            targetColumn = columnIndexes[ColumnKey.Slope1];
        else if (currentColumn == GetColumnIndex(ColumnKey.InputTargetA))
            targetColumn = columnIndexes[ColumnKey.TargetA];
        else if (currentColumn == GetColumnIndex(ColumnKey.InputTargetB))
            targetColumn = columnIndexes[ColumnKey.TargetB];
        else if (currentColumn == GetColumnIndex(ColumnKey.InputTargetC))
            targetColumn = columnIndexes[ColumnKey.TargetC];
        else if (currentColumn == GetColumnIndex(ColumnKey.InputWavelength))
            targetColumn = columnIndexes[ColumnKey.Wavelength];
        else if (currentColumn == GetColumnIndex(ColumnKey.Interval))
            targetColumn = columnIndexes[ColumnKey.Interval];
        else if (currentColumn == GetColumnIndex(ColumnKey.Gain1))
            targetColumn = columnIndexes[ColumnKey.Gain1];
        else if (currentColumn == GetColumnIndex(ColumnKey.Gain2))
            targetColumn = columnIndexes[ColumnKey.Gain2];
        else if (currentColumn == GetColumnIndex(ColumnKey.Gain3))
            targetColumn = columnIndexes[ColumnKey.Gain3];
        else if (currentColumn == GetColumnIndex(ColumnKey.Slope1))
            targetColumn = columnIndexes[ColumnKey.Slope1];
        else if (currentColumn == GetColumnIndex(ColumnKey.Slope2))
            targetColumn = columnIndexes[ColumnKey.Slope2];
        else if (currentColumn == GetColumnIndex(ColumnKey.Slope3))
            targetColumn = columnIndexes[ColumnKey.Slope3];
        else if (currentColumn == GetColumnIndex(ColumnKey.Offset1))
            targetColumn = columnIndexes[ColumnKey.Offset1];
        else if (currentColumn == GetColumnIndex(ColumnKey.Offset2))
            targetColumn = columnIndexes[ColumnKey.Offset2];
        else if (currentColumn == GetColumnIndex(ColumnKey.Offset3))
            targetColumn = columnIndexes[ColumnKey.Offset3];
        else if (currentColumn == GetColumnIndex(ColumnKey.Wavelength))
            targetColumn = columnIndexes[ColumnKey.Wavelength];
        else if (currentColumn == GetColumnIndex(ColumnKey.TargetA))
            targetColumn = columnIndexes[ColumnKey.TargetA];
        else if (currentColumn == GetColumnIndex(ColumnKey.TargetB))
            targetColumn = columnIndexes[ColumnKey.TargetB];
        else if (currentColumn == GetColumnIndex(ColumnKey.TargetC))
            targetColumn = columnIndexes[ColumnKey.TargetC];
        else
            return;

        // Each written cell is restyled right away, so its look matches the new value.
        for (int i = 0; i < AppState.ChannelCount; i++)
        {
            if (isSelectedRows[i])
            {
                dataGrid.Rows[i].Cells[targetColumn].Value = value;
                ApplyCellStyle(i, targetColumn);
            }
        }

        // Sets the same two flags as SetColumnValue, so closing asks first and offers to save.
        hasUnwrittenChanges = true;
        isDirty = true;
    }

    /// <summary>
    /// Averages the current input column over the checked rows and writes the mean into the paired
    /// working column of those same rows. For example, InputGain values 0.5 and 0.7 on two checked
    /// rows give 0.6 in Gain1.
    /// </summary>
    private void AverageSelected(object sender, EventArgs e)
    {
        bool[] isSelectedRows = new bool[AppState.ChannelCount];
        // The returned count of checked rows is the divisor for the sum below.
        int count = CollectCheckedRows(ref isSelectedRows);
        double value = 0;

        for (int i = 0; i < AppState.ChannelCount; i++)
        {
            if (!isSelectedRows[i])
                continue;

            double cellValue = 0;
            // Only the seven input columns contribute. For any other column cellValue stays 0 and
            // the write loop below changes no cell, yet the change flags at the end are still set.
            if (currentColumn == GetColumnIndex(ColumnKey.InputOffset))
            {
                double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.InputOffset]].Value.ToString()), out cellValue);
            }
            else if (currentColumn == GetColumnIndex(ColumnKey.InputGain))
            {
                double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.InputGain]].Value.ToString()), out cellValue);
            }
            else if (currentColumn == GetColumnIndex(ColumnKey.InputSlope))
            {
                double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.InputSlope]].Value.ToString()), out cellValue);
            }
            else if (currentColumn == GetColumnIndex(ColumnKey.InputTargetA))
            {
                double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.InputTargetA]].Value.ToString()), out cellValue);
            }
            else if (currentColumn == GetColumnIndex(ColumnKey.InputTargetB))
            {
                double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.InputTargetB]].Value.ToString()), out cellValue);
            }
            else if (currentColumn == GetColumnIndex(ColumnKey.InputTargetC))
            {
                double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.InputTargetC]].Value.ToString()), out cellValue);
            }
            else if (currentColumn == GetColumnIndex(ColumnKey.InputWavelength))
            {
                double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.InputWavelength]].Value.ToString()), out cellValue);
            }

            value += cellValue;
        }

        // The sum is divided by the number of checked rows; the divisor does not depend on whether
        // each parse succeeded, so a row whose text failed to parse counts as 0.
        value /= count;

        for (int i = 0; i < AppState.ChannelCount; i++)
        {
            if (isSelectedRows[i])
            {
                if (currentColumn == GetColumnIndex(ColumnKey.InputOffset))
                {
                    // Offset and the three targets are written as text using one shared format
                    // string from StringTable.
                    dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.Offset1]].Value = value.ToString(StringTable.Get(218840946));
                    ApplyCellStyle(i, columnIndexes[ColumnKey.Offset1]);
                }
                else if (currentColumn == GetColumnIndex(ColumnKey.InputGain))
                {
                    // Gain and slope are rounded to four places and formatted through decimal, so
                    // 0.123456 becomes 0.1235 before formatting.
                    dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.Gain1]].Value = Convert.ToDecimal(Math.Round(value, 4)).ToString(StringTable.Get(218847703));
                    ApplyCellStyle(i, columnIndexes[ColumnKey.Gain1]);
                }
                else if (currentColumn == GetColumnIndex(ColumnKey.InputSlope))
                {
                    dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.Slope1]].Value = Convert.ToDecimal(Math.Round(value, 4)).ToString(StringTable.Get(218847703));
                    ApplyCellStyle(i, columnIndexes[ColumnKey.Slope1]);
                }
                else if (currentColumn == GetColumnIndex(ColumnKey.InputTargetA))
                {
                    dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.TargetA]].Value = value.ToString(StringTable.Get(218840946));
                    ApplyCellStyle(i, columnIndexes[ColumnKey.TargetA]);
                }
                else if (currentColumn == GetColumnIndex(ColumnKey.InputTargetB))
                {
                    dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.TargetB]].Value = value.ToString(StringTable.Get(218840946));
                    ApplyCellStyle(i, columnIndexes[ColumnKey.TargetB]);
                }
                else if (currentColumn == GetColumnIndex(ColumnKey.InputTargetC))
                {
                    dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.TargetC]].Value = value.ToString(StringTable.Get(218840946));
                    ApplyCellStyle(i, columnIndexes[ColumnKey.TargetC]);
                }
                else if (currentColumn == GetColumnIndex(ColumnKey.InputWavelength))
                {
                    // Wavelength is stored as an int. Math.Round rounds halves to the even number,
                    // so 612.5 gives 612 and 613.5 gives 614.
                    dataGrid.Rows[i].Cells[columnIndexes[ColumnKey.Wavelength]].Value = Convert.ToInt32(Math.Round(value));
                    ApplyCellStyle(i, columnIndexes[ColumnKey.Wavelength]);
                }
            }
        }

        hasUnwrittenChanges = true;
        isDirty = true;
    }

    /// <summary>
    /// Puts the string form of the value in the cell at lastRow and currentColumn on the clipboard.
    /// </summary>
    private void CopyCurrentCell(object sender, EventArgs e)
    {
        Clipboard.SetText(dataGrid.Rows[lastRow].Cells[currentColumn].Value.ToString());
    }

    /// <summary>
    /// Builds one line per channel from the current column, with a newline after every line, the
    /// last one included.
    /// </summary>
    private void CopyColumnValues(object sender, EventArgs e)
    {
        string text = string.Empty;
        // Only the first ChannelCount rows are read, so any extra grid rows are left out.
        for (int i = 0; i < AppState.ChannelCount; i++)
            text = text + dataGrid.Rows[i].Cells[currentColumn].Value.ToString() + Environment.NewLine;

        Clipboard.SetText(text);
    }

    /// <summary>
    /// Copies every channel row as one line of visible columns. Fields are joined by a separator
    /// from StringTable, and columns whose ValueType is string are wrapped in a delimiter string
    /// from StringTable.
    /// </summary>
    private void CopyVisibleRows(object sender, EventArgs e)
    {
        string text = string.Empty;

        // The column found by name through StringTable is always skipped. StateIcon is skipped
        // only when the map holds it, because indexing a missing key would throw.
        List<int> columnIndexesToIgnore = new List<int> { dataGrid.Columns[StringTable.Get(218827152)].Index };
        if (columnIndexes.ContainsKey(ColumnKey.StateIcon))
            columnIndexesToIgnore.Add(columnIndexes[ColumnKey.StateIcon]);

        for (int r = 0; r < AppState.ChannelCount; r++)
        {
            string line = string.Empty;
            for (int c = 0; c < dataGrid.ColumnCount; c++)
            {
                if (columnIndexesToIgnore.Contains(c))
                    continue;
                if (!dataGrid.Columns[c].Visible)
                    continue;

                // The separator goes before the second and later fields only, so a line never
                // starts with one.
                if (line.Length > 0)
                    line = line + StringTable.Get(218832767);

                // Every comma is replaced with a dot, so a value shown as 1,5 is copied as 1.5.
                if (dataGrid.Columns[c].ValueType != typeof(string))
                    line = line + dataGrid.Rows[r].Cells[c].Value.ToString().Replace(',', '.');
                else
                    line = line + StringTable.Get(218837953) + dataGrid.Rows[r].Cells[c].Value.ToString().Replace(',', '.') + StringTable.Get(218837953);
            }

            // Each row ends with a newline, the last row included.
            text = text + line + Environment.NewLine;
        }

        Clipboard.SetText(text);
    }

    /// <summary>
    /// These three handlers work on cell index 1 of every grid row, using Rows.Count rather than
    /// ChannelCount.
    /// </summary>
    private void SelectAllRows(object sender, EventArgs e)
    {
        for (int i = 0; i < dataGrid.Rows.Count; i++)
            dataGrid.Rows[i].Cells[1].Value = true;
    }

    private void DeselectAllRows(object sender, EventArgs e)
    {
        for (int i = 0; i < dataGrid.Rows.Count; i++)
            dataGrid.Rows[i].Cells[1].Value = false;
    }

    private void InvertSelection(object sender, EventArgs e)
    {
        for (int i = 0; i < dataGrid.Rows.Count; i++)
        {
            // The cast requires every cell at index 1 to hold a bool.
            if ((bool)dataGrid.Rows[i].Cells[1].Value)
                dataGrid.Rows[i].Cells[1].Value = false;
            else
                dataGrid.Rows[i].Cells[1].Value = true;
        }
    }
    #endregion

    /// <summary>
    /// Writes device-supplied values into one row; channel is 1-based, so channel 1 is row 0. Which
    /// cells are written depends on AppState.Edition, and an edition not listed here writes
    /// nothing. values must hold at least as many entries as the chosen branch reads: three for
    /// Reference, Full and the range editions, two for Standard, and one for OffsetOnly and
    /// Spectral.
    /// </summary>
    public void SetRowValues(int channel, float[] values, string rangeKey)
    {
        DataGridViewRow row = dataGrid.Rows[channel - 1];

        if (AppState.Edition == EditionKind.Standard)
        {
            row.Cells[columnIndexes[ColumnKey.Gain1]].Value = values[0];
            row.Cells[columnIndexes[ColumnKey.Slope1]].Value = values[1];
        }
        else if (AppState.Edition == EditionKind.Reference)
        {
            // Reference edition stores the targets as text formatted from the floats, while the
            // other branches store the raw floats.
            row.Cells[columnIndexes[ColumnKey.TargetA]].Value = values[0].ToString(StringTable.Get(218840946));
            row.Cells[columnIndexes[ColumnKey.TargetB]].Value = values[1].ToString(StringTable.Get(218840946));
            row.Cells[columnIndexes[ColumnKey.TargetC]].Value = values[2].ToString(StringTable.Get(218840946));
        }
        else if (AppState.Edition == EditionKind.OffsetOnly)
        {
            row.Cells[columnIndexes[ColumnKey.Offset1]].Value = values[0];
        }
        else if (AppState.Edition == EditionKind.Spectral)
        {
            row.Cells[columnIndexes[ColumnKey.Wavelength]].Value = values[0];
        }
        else if (AppState.Edition == EditionKind.Full)
        {
            row.Cells[columnIndexes[ColumnKey.Gain1]].Value = values[0];
            row.Cells[columnIndexes[ColumnKey.Slope1]].Value = values[1];
            row.Cells[columnIndexes[ColumnKey.Offset1]].Value = values[2];
        }
        else if (AppState.Edition == EditionKind.MultiRange || AppState.Edition == EditionKind.Advanced)
        {
            // rangeKey picks column set 1, 2 or 3 by comparing it with three StringTable strings.
            // A key matching none of them leaves the row unchanged.
            if (rangeKey == StringTable.Get(218843983))
            {
                row.Cells[columnIndexes[ColumnKey.Gain1]].Value = values[0];
                row.Cells[columnIndexes[ColumnKey.Slope1]].Value = values[1];
                row.Cells[columnIndexes[ColumnKey.Offset1]].Value = values[2];
            }
            else if (rangeKey == StringTable.Get(218843973))
            {
                row.Cells[columnIndexes[ColumnKey.Gain2]].Value = values[0];
                row.Cells[columnIndexes[ColumnKey.Slope2]].Value = values[1];
                row.Cells[columnIndexes[ColumnKey.Offset2]].Value = values[2];
            }
            else if (rangeKey == StringTable.Get(218843985))
            {
                row.Cells[columnIndexes[ColumnKey.Gain3]].Value = values[0];
                row.Cells[columnIndexes[ColumnKey.Slope3]].Value = values[1];
                row.Cells[columnIndexes[ColumnKey.Offset3]].Value = values[2];
            }
        }
    }

    /// <summary>
    /// Runs the factor calculation on the checked rows. It sets their factors to 1 and applies
    /// them, runs a measurement (locally after an OK prompt, or remotely by waiting for stopEvent),
    /// then sets each factor to target divided by reference, clamped to 0.5 to 2. It applies the
    /// factors again and stores them on the device. The early returns before the controls are
    /// disabled skip the restore block at the end; every later path reaches it.
    /// </summary>
    private void RunFactorCalibration(object sender, EventArgs e)
    {
        var isSelectedRows = new bool[AppState.ChannelCount];

        // A pending edit is committed first, so the target values read below include what the user
        // just typed.
        if (dataGrid.IsCurrentCellInEditMode)
            dataGrid.EndEdit();

        if (!HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }

        // Calibration needs at least MinPointCount points, while ExportResults needs only one.
        if (AppState.PointCount < AppState.MinPointCount)
        {
            MessageBox.Show(this, StringTable.Get(218856041) + Environment.NewLine + StringTable.Get(218856112), StringTable.Get(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }

        if (!dataLoaded)
        {
            MessageBox.Show(this, StringTable.Get(218853058), StringTable.Get(218857233), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }

        factorIcon.Image = ResourceBitmaps.RunningIcon();
        verifyTripleIcon.Image = ResourceBitmaps.PendingIcon();
        dataGrid.ClearSelection();
        SetControlsEnabled(false);
        this.Cursor = Cursors.WaitCursor;

        // The progress range is 5 plus 4 per checked row, so three rows give a maximum of 17.
        int count = CollectCheckedRows(ref isSelectedRows);
        progressBar.Value = 0;
        progressBar.Step = 1;
        progressBar.Maximum = 5 + (4 * count);
        progressBar.Visible = true;
        ResetRowFlags();
        // The result columns are hidden for the whole run.
        dataGrid.Columns[columnIndexes[ColumnKey.ResultA]].Visible = false;
        dataGrid.Columns[columnIndexes[ColumnKey.ResultB]].Visible = false;
        dataGrid.Columns[columnIndexes[ColumnKey.ResultC]].Visible = false;

        // Any zero target among the checked rows shades that cell's row and stops the run before
        // any factor or cell is changed.
        bool hasZeroTarget = false;
        for (int r = 0; r < AppState.ChannelCount; r++)
        {
            if (!isSelectedRows[r])
                continue;

            if (Convert.ToDouble(dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.TargetA]].Value) == 0)
            {
                hasZeroTarget = true;
                ShadeRow(r, ColumnKey.TargetA);
            }
            if (Convert.ToDouble(dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.TargetB]].Value) == 0)
            {
                hasZeroTarget = true;
                ShadeRow(r, ColumnKey.TargetB);
            }
            if (Convert.ToDouble(dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.TargetC]].Value) == 0)
            {
                hasZeroTarget = true;
                ShadeRow(r, ColumnKey.TargetC);
            }
        }

        if (hasZeroTarget)
        {
            factorIcon.Image = ResourceBitmaps.FailIcon();
            MessageBox.Show(this, StringTable.Get(218844076) + Environment.NewLine + StringTable.Get(218844056), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        else
        {
            // Each checked channel's factors are set to 1, and its input and result cells are
            // filled from StringTable, before the first ApplyFactors. The ratios computed later
            // replace these 1s.
            statusLabel.Text = StringTable.Get(218849368);
            for (int r = 0; r < AppState.ChannelCount; r++)
            {
                if (!isSelectedRows[r])
                    continue;

                AppState.Factors[r].FactorA = 1f;
                AppState.Factors[r].FactorB = 1f;
                AppState.Factors[r].FactorC = 1f;
                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.InputTargetA]].Value = StringTable.Get(218837641);
                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.InputTargetB]].Value = StringTable.Get(218837641);
                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.InputTargetC]].Value = StringTable.Get(218837641);
                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.ResultA]].Value = StringTable.Get(218837641);
                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.ResultB]].Value = StringTable.Get(218837641);
                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.ResultC]].Value = StringTable.Get(218837641);
                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.StateIcon]].Value = passIcon.Image;
            }
            progressBar.PerformStep();

            // Listening is stopped around ApplyFactors in remote mode and started again in the
            // restore block at the end.
            if (AppState.RemoteMode)
                StopListening();

            if (!AppState.ApplyFactors(this, ref progressBar, isSelectedRows))
            {
                factorIcon.Image = ResourceBitmaps.FailIcon();
            }
            else
            {
                AppState.CurrentProcessMode = ProcessMode.None;
                RunStatus status = RunStatus.Ok;
                bool aborted = false;

                if (!AppState.RemoteMode)
                {
                    // In local mode the user must confirm with OK. Cancel marks the run aborted,
                    // and OK waits two seconds on the UI thread before RunStep.
                    if (MessageBox.Show(this, StringTable.Get(218849435), StringTable.Get(218849551), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        factorIcon.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        statusLabel.Text = StringTable.Get(218855620);
                        ShowBusyOverlay(true, StringTable.Get(218855620), false);
                        Thread.Sleep(2000);
                        status = RunStep(ref progressBar);
                    }
                }
                else
                {
                    // In remote mode the form waits for stopEvent to be signaled or for
                    // cancelRequested to be set, pumping messages so the overlay and other
                    // handlers keep working.
                    ackPending = true;
                    ShowBusyOverlay(true, StringTable.Get(218850715), true);
                    statusLabel.Text = StringTable.Get(218849696);
                    StartListening();
                    // Both are reset before the wait, so a cancel or signal left over from an
                    // earlier run cannot end this wait at once.
                    cancelRequested = false;
                    stopEvent.Reset();
                    // WaitOne(5) returns true once the event is signaled; otherwise DoEvents runs
                    // every 5 ms.
                    while (!stopEvent.WaitOne(5) && !cancelRequested)
                        Application.DoEvents();

                    if (cancelRequested)
                    {
                        factorIcon.Image = ResourceBitmaps.FailIcon();
                        aborted = true;
                    }
                    else
                    {
                        ShowBusyOverlay(false, string.Empty, false);
                        status = ExecuteActions(ref progressBar);
                    }
                }

                // An aborted run skips all later steps; its fail icon was already set.
                if (!aborted)
                {
                    // A status other than Ok refreshes the row states and shows a warning, and no
                    // new factors are computed.
                    if (status != RunStatus.Ok)
                    {
                        RefreshRowStates();
                        ShowActionWarning(status);
                        factorIcon.Image = ResourceBitmaps.FailIcon();
                    }
                    else if (ShowRangeWarning(AppState.ExtendedMode, true) == DialogResult.No)
                    {
                        // A No answer to ShowRangeWarning also ends the run before any factor is
                        // computed.
                        factorIcon.Image = ResourceBitmaps.FailIcon();
                    }
                    else
                    {
                        statusLabel.Text = StringTable.Get(218844202);
                        ShowBusyOverlay(true, StringTable.Get(218850266), false);

                        for (int r = 0; r < AppState.ChannelCount; r++)
                        {
                            if (!isSelectedRows[r])
                                continue;

                            // Each factor is target over reference, clamped to 0.5 to 2. Target
                            // 120 over reference 100 gives 1.2, 300 over 100 gives 3 clamped to 2,
                            // and 40 over 100 gives 0.4 raised to 0.5.
                            double ratio = Convert.ToSingle(dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.TargetA]].Value) / records[r].ReferenceA;
                            if (ratio > 2)
                                ratio = 2;
                            if (ratio < 0.5)
                                ratio = 0.5;
                            AppState.Factors[r].FactorA = (float)ratio;

                            ratio = Convert.ToDouble(dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.TargetB]].Value) / records[r].ReferenceB;
                            if (ratio > 2)
                                ratio = 2;
                            if (ratio < 0.5)
                                ratio = 0.5;
                            AppState.Factors[r].FactorB = (float)ratio;

                            ratio = Convert.ToSingle(dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.TargetC]].Value) / records[r].ReferenceC;
                            if (ratio > 2)
                                ratio = 2;
                            if (ratio < 0.5)
                                ratio = 0.5;
                            AppState.Factors[r].FactorC = (float)ratio;

                            // The fail icon is set only when all three factors differ from 1; if
                            // any factor is exactly 1 the row gets the pass icon.
                            if (AppState.Factors[r].FactorA != 1f && AppState.Factors[r].FactorB != 1f && AppState.Factors[r].FactorC != 1f)
                                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.StateIcon]].Value = failIcon.Image;
                            else
                                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.StateIcon]].Value = passIcon.Image;
                        }
                        progressBar.PerformStep();

                        if (AppState.RemoteMode)
                            StopListening();

                        // The second ApplyFactors writes the computed factors. Only when it
                        // succeeds are they stored to the device and the run marked completed.
                        if (!AppState.ApplyFactors(this, ref progressBar, isSelectedRows))
                        {
                            factorIcon.Image = ResourceBitmaps.FailIcon();
                        }
                        else
                        {
                            AppState.StoreToDevice(ref AppState.Device, AppState.StoreAddress);
                            isCompleted = true;
                            // Clearing hasUnwrittenChanges here is what lets the form close without the
                            // unsaved-work question after a completed calculation.
                            hasUnwrittenChanges = false;
                            factorIcon.Image = ResourceBitmaps.PassIcon();
                            ShowBusyOverlay(false, string.Empty, false);
                            MessageBox.Show(this, StringTable.Get(218850996), StringTable.Get(218848179), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
            }
        }

        // Restore block shared by every path after validation: it restarts listening in remote
        // mode, re-enables the controls, hides the overlay and progress bar, and resets the
        // cursor.
        if (AppState.RemoteMode)
            StartListening();

        SetControlsEnabled(true);
        ShowBusyOverlay(false, string.Empty, false);
        this.Cursor = Cursors.Default;
        this.Enabled = true;
        progressBar.Visible = false;
    }

    /// <summary>
    /// After the checks and a Yes answer, sends three commands per checked channel to the device,
    /// each waiting up to 3000 ms. The first failed command shows its matching error and stops all
    /// remaining channels. Only full success clears the row data and stores to the device.
    /// </summary>
    private void ExportResults(object sender, EventArgs e)
    {
        string response = string.Empty;
        var isSelectedRows = new bool[AppState.ChannelCount];

        if (dataGrid.IsCurrentCellInEditMode)
            dataGrid.EndEdit();

        if (!HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }

        // Export needs only one point, unlike the MinPointCount rule in RunFactorCalibration.
        if (AppState.PointCount < 1)
        {
            MessageBox.Show(this, StringTable.Get(218856041) + Environment.NewLine + StringTable.Get(218856112), StringTable.Get(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }

        if (MessageBox.Show(this, StringTable.Get(218842887) + AppState.PointCount.ToString(StringTable.Get(218837633)) + StringTable.Get(218845976) + Environment.NewLine + StringTable.Get(218826005), StringTable.Get(218846029), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            SetControlsEnabled(false);
            this.Cursor = Cursors.WaitCursor;
            exportIcon.Image = ResourceBitmaps.RunningIcon();
            factorIcon.Image = ResourceBitmaps.PendingIcon();
            verifyTripleIcon.Image = ResourceBitmaps.PendingIcon();

            int count = CollectCheckedRows(ref isSelectedRows);
            progressBar.Value = 0;
            progressBar.Step = 1;
            // The range is three steps per checked row plus one final step, so four rows give 13.
            progressBar.Maximum = count * 3 + 1;
            progressBar.Visible = true;

            if (AppState.RemoteMode)
                StopListening();

            // The two arrays are read in parallel, so errorIds[k] is the message for a failure of
            // commandIds[k]; they must keep the same length.
            int[] commandIds = { 218840941, 218840991, 218841043 };
            int[] errorIds = { 218844174, 218844271, 218844236 };
            bool failed = false;

            for (int r = 0; r < AppState.ChannelCount && !failed; r++)
            {
                if (!isSelectedRows[r])
                    continue;

                for (int k = 0; k < commandIds.Length; k++)
                {
                    // Each command is a StringTable prefix, the 1-based channel number formatted
                    // by StringTable, and a StringTable suffix.
                    string command = StringTable.Get(commandIds[k]) + (r + 1).ToString(StringTable.Get(218837633)) + StringTable.Get(218852966);
                    if (!AppState.SendCommand(ref AppState.Device, command, ref response, 3000))
                    {
                        exportIcon.Image = ResourceBitmaps.FailIcon();
                        MessageBox.Show(this, StringTable.Get(errorIds[k]), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        failed = true;
                        break;
                    }
                    progressBar.PerformStep();
                }

                // The inner break only leaves the command loop, so this check stops the channel
                // loop as well.
                if (failed)
                    break;

                // A row is marked only after all three of its commands succeed; rows finished
                // before a failure keep their marks.
                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.StateIcon]].Value = passIcon.Image;
                dataGrid.Rows[r].Cells[columnIndexes[ColumnKey.Status]].Value = StringTable.Get(218837641);
            }

            if (!failed)
            {
                dataGrid.Columns[columnIndexes[ColumnKey.ResultA]].Visible = false;
                dataGrid.Columns[columnIndexes[ColumnKey.ResultB]].Visible = false;
                dataGrid.Columns[columnIndexes[ColumnKey.ResultC]].Visible = false;
                UpdateFormWidth();
                // ClearRowData, ResetRowFlags and UpdateRowValues(true) run in this order, after
                // the result columns are hidden and the form width is updated.
                ClearRowData();
                ResetRowFlags();
                UpdateRowValues(true);
                AppState.StoreToDevice(ref AppState.Device, AppState.StoreAddress);
                progressBar.PerformStep();
                exportIcon.Image = ResourceBitmaps.PassIcon();
                MessageBox.Show(this, StringTable.Get(218845378), StringTable.Get(218845451), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        // Runs whether the user answered No, a command failed or the export succeeded.
        if (AppState.RemoteMode)
            StartListening();

        SetControlsEnabled(true);
        ShowBusyOverlay(false, string.Empty, false);
        this.Cursor = Cursors.Default;
        this.Enabled = true;
        progressBar.Visible = false;
    }

    /// <summary>
    /// Runs as the context menu opens and sets which items are usable for the column under
    /// currentColumn. All five items are disabled first, then enabled by column group, so any other
    /// column leaves them all disabled.
    /// </summary>
    private void UpdateMenuState(object sender, CancelEventArgs e)
    {
        copyAllMenuItem.Enabled = false;
        pasteMenuItem.Enabled = false;
        copyValueMenuItem.Enabled = false;
        resetMenuItem.Enabled = false;
        clearMenuItem.Enabled = false;
        // The advanced item depends only on the edition, not on the column.
        advancedMenuItem.Enabled = AppState.Edition == EditionKind.Advanced;

        int[] inputColumns =
        {
            GetColumnIndex(ColumnKey.InputOffset),
            GetColumnIndex(ColumnKey.InputWavelength),
            GetColumnIndex(ColumnKey.InputGain),
            GetColumnIndex(ColumnKey.InputSlope),
            GetColumnIndex(ColumnKey.InputTargetA),
            GetColumnIndex(ColumnKey.InputTargetB),
            GetColumnIndex(ColumnKey.InputTargetC)
        };
        // Input columns allow copy-all but not copy-value.
        if (Array.IndexOf(inputColumns, currentColumn) >= 0)
        {
            pasteMenuItem.Enabled = true;
            copyAllMenuItem.Enabled = true;
            resetMenuItem.Enabled = true;
            clearMenuItem.Enabled = true;
        }

        int[] valueColumns =
        {
            GetColumnIndex(ColumnKey.Interval),
            GetColumnIndex(ColumnKey.Offset1),
            GetColumnIndex(ColumnKey.Offset2),
            GetColumnIndex(ColumnKey.Offset3),
            GetColumnIndex(ColumnKey.Wavelength),
            GetColumnIndex(ColumnKey.Gain1),
            GetColumnIndex(ColumnKey.Gain2),
            GetColumnIndex(ColumnKey.Gain3),
            GetColumnIndex(ColumnKey.Slope1),
            GetColumnIndex(ColumnKey.Slope2),
            GetColumnIndex(ColumnKey.Slope3),
            GetColumnIndex(ColumnKey.TargetA),
            GetColumnIndex(ColumnKey.TargetB),
            GetColumnIndex(ColumnKey.TargetC)
        };
        // Working columns allow copy-value but not copy-all; paste, reset and clear are enabled
        // for both groups.
        if (Array.IndexOf(valueColumns, currentColumn) >= 0)
        {
            pasteMenuItem.Enabled = true;
            copyValueMenuItem.Enabled = true;
            resetMenuItem.Enabled = true;
            clearMenuItem.Enabled = true;
        }
    }

    /// <summary>
    /// Closes the form only after two gates. With unwritten changes, a Yes/No question defaults to
    /// No, and No keeps the form open. When the data is dirty and AskToSave is on, a Yes/No/Cancel
    /// prompt follows: Cancel keeps the form open, Yes saves through ExportToFile and a failed save
    /// keeps it open, and No closes without saving.
    /// </summary>
    private void ConfirmClose(object sender, EventArgs e)
    {
        if (hasUnwrittenChanges && MessageBox.Show(this, StringTable.Get(218844333) + Environment.NewLine + StringTable.Get(218856713), StringTable.Get(218844401), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No)
            return;

        if (isDirty && AppState.AskToSave)
        {
            // The using block disposes the dialog on every path out of it, the early returns
            // included.
            using (PromptDialog dialog = new PromptDialog(350, StringTable.Get(218844376), StringTable.Get(218844454) + Environment.NewLine + StringTable.Get(218844540), string.Empty, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk, true))
            {
                DialogResult result = dialog.ShowPrompt(this);
                // The don't-ask choice is stored whatever button was pressed, Cancel included.
                AppState.AskToSave = !dialog.DontAskAgain;
                if (result == DialogResult.Cancel)
                    return;
                if (result == DialogResult.Yes && !ExportToFile())
                    return;
            }
        }

        Close();
    }
}
