/*
 * Handles editing of the main data grid and the two run commands that act on its checked rows. The
 * run handlers commit any pending edit, check that rows are selected and the firmware level, ask
 * for confirmation, then pause listening, disable the controls and drive a progress bar while they
 * work. HookEditingControl attaches FilterKeyPress and FormatEditedText to the grid's editing
 * control, so keystrokes are filtered and decimal separators rewritten as the user types.
 * ValidateCell then normalises or rejects the text when the cell is left. CaptureOriginalValue and
 * MarkChangedCell share cellTextBeforeEdit to detect real changes, and FillRowFromLine copies a
 * separated text line into a row through AppState's field-to-column maps.
 */
using System;
using System.Windows.Forms;
using System.Linq;

public sealed partial class MainForm : Form
{
    /// <summary>
    /// Inverts each row's checkbox in column 1 on its own rather than setting them all to one
    /// value, so a mix of checked and unchecked rows stays mixed, only flipped.
    /// </summary>
    private void ToggleAllRows(object sender, EventArgs e)
    {
        for (int i = 0; i < dataGrid.Rows.Count; i++)
            if ((bool)(dataGrid.Rows[i].Cells[1].Value) == true)
                dataGrid.Rows[i].Cells[1].Value = false;
            else
                dataGrid.Rows[i].Cells[1].Value = true;
    }

    /// <summary>
    /// The checks run in a fixed order: commit the edit, require a checked row, check the firmware
    /// level, then confirm. Any failed check returns before a control is disabled or listening is
    /// stopped.
    /// </summary>
    private void RunSelected(object sender, EventArgs e)
    {
        int i;
        bool[] selected;

        // The selected array has one slot per channel and is later indexed by grid row, so row i
        // is taken to be channel i. EndEdit commits a checkbox still being edited, so
        // HasSelectedRows sees its new value.
        selected = new bool[AppState.ChannelCount]; if (dataGrid.IsCurrentCellInEditMode)
            dataGrid.EndEdit();
        if (!HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896),
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        // A FirmwareVersion of -1 does not block the run, and neither does SkipVersionCheck. Only
        // a known version below the minimum stops it.
        if (!AppState.SkipVersionCheck && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
        {
            MessageBox.Show(this, StringTable.Get(218856041) + Environment.NewLine + StringTable.Get(218856112), StringTable.Get(218856186),
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        if (MessageBox.Show(this, StringTable.Get(218845524), StringTable.Get(218856205), 
            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            int count;

            SetControlsEnabled(false);

            Cursor = Cursors.WaitCursor;

            runSelectedIcon.Image = ResourceBitmaps.RunningIcon();
            rangeIcon.Image = ResourceBitmaps.PendingIcon();
            verifyRangeIcon.Image = ResourceBitmaps.PendingIcon();

            // CollectCheckedRows fills selected through the ref parameter and returns how many
            // entries it set.
            count = CollectCheckedRows(ref selected);
            progressBar.Value = 0;
            progressBar.Step = 1;
            // Two of the bar's steps are performed in this method, one after the rows are reset
            // and one after a successful reload. The other count steps are left to the code that
            // is handed the bar. For example, with 3 rows checked the maximum is 5.
            progressBar.Maximum = 2 + count;
            progressBar.Visible = true;
            statusLabel.Text = StringTable.Get(218853191);

            // Each selected row gets its state reset to 0, the pass icon in its status cell and a
            // table string in its result cell before the run starts.
            for (i = 0; i < AppState.ChannelCount; i++)
                if (selected[i])
                {
                    AppState.RowInfos[i].State = 0;
                    dataGrid.Rows[i].Cells[columnIndexes[AppState.ColumnKey.Status]].Value = passIcon.Image;
                    dataGrid.Rows[i].Cells[columnIndexes[AppState.ColumnKey.Result]].Value = StringTable.Get(218837641);
                }
            dataGrid.Columns[columnIndexes[AppState.ColumnKey.Result]].Visible = false;

            UpdateFormWidth(); progressBar.PerformStep();

            // Listening is paused for the whole run and resumed afterwards only if
            // AppState.AutoListen is still set.
            if (AppState.AutoListen)
                StopListening();

            // On failure only the run icon changes: no reload is done, row values stay as they are
            // and no success message is shown.
            if (!AppState.RunRows(this, ref progressBar, selected))
                runSelectedIcon.Image = ResourceBitmaps.FailIcon();
            else
            {
                // After a successful run the device data is reloaded, and the row data and flags
                // are cleared before UpdateRowValues(true) fills the grid again.
                AppState.Reload(ref AppState.Device, AppState.ReloadMode);

                dataGrid.Columns[columnIndexes[AppState.ColumnKey.Result]].Visible = false;
                UpdateFormWidth(); ClearRowData(); ResetRowFlags(); UpdateRowValues(true);

                progressBar.PerformStep();
                runSelectedIcon.Image = ResourceBitmaps.PassIcon();

                MessageBox.Show(this, StringTable.Get(218845378), StringTable.Get(218845451),
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            // This cleanup runs after both success and failure, so the form is always usable again
            // once the user has confirmed.
            if (AppState.AutoListen) 
                StartListening();

            SetControlsEnabled(true);
            ShowBusyOverlay(false, string.Empty, false);

            Cursor = Cursors.Default;
            Enabled = true;

            progressBar.Visible = false;
        }
    }

    private void OnBlankEvent(object sender, EventArgs e)
    {
    }

    // Hooks key filtering and decimal separator formatting to the
    // grid's editing control.
    private void HookEditingControl(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
        // The handler is removed before it is added, so reusing the same editing control across
        // edits does not attach it twice.
        dataGrid.EditingControl.KeyPress -= FilterKeyPress;
        dataGrid.EditingControl.KeyPress += FilterKeyPress;

        dataGrid.EditingControl.TextChanged -= FormatEditedText;
        dataGrid.EditingControl.TextChanged += FormatEditedText;
    }

    /// <summary>
    /// Runs on every text change, but only for the twelve value columns. Any separator that does
    /// not match the configured one is rewritten. With UseDotDecimal set, "1,5" becomes "1.5";
    /// otherwise "1.5" becomes "1,5".
    /// </summary>
    private void FormatEditedText(object sender, EventArgs e)
    {
        System.Windows.Forms.TextBox tb;

        int column = dataGrid.CurrentCell.ColumnIndex;

        if (!new int[] { GetColumnIndex(AppState.ColumnKey.Value1), GetColumnIndex(AppState.ColumnKey.Value2), GetColumnIndex(AppState.ColumnKey.Value3),
            GetColumnIndex(AppState.ColumnKey.Value4), GetColumnIndex(AppState.ColumnKey.Value5), GetColumnIndex(AppState.ColumnKey.Value6), GetColumnIndex(AppState.ColumnKey.Value7),
            GetColumnIndex(AppState.ColumnKey.Value8), GetColumnIndex(AppState.ColumnKey.Value9), GetColumnIndex(AppState.ColumnKey.Value10), GetColumnIndex(AppState.ColumnKey.Value11),
            GetColumnIndex(AppState.ColumnKey.Value12)}.Contains(column))
            return;

        // The sender is cast only after the column check, so editing controls in other columns are
        // never cast.
        tb = (TextBox)sender;

        if (AppState.UseDotDecimal)
        {
            if (!tb.Text.Contains(','))
                return;
            // Setting Text raises TextChanged again. The second pass finds no wrong separator and
            // returns, which ends the loop.
            tb.Text = tb.Text.Replace(',', '.');
        }
        else
        {
            if (!tb.Text.Contains('.'))
                return;
            tb.Text = tb.Text.Replace('.', ',');
        }

        return;
    }

    /// <summary>
    /// Each present column block is applied in turn, and a block returns only when it rejects or
    /// replaces the key. A key that gets through is therefore accepted only if every present block
    /// allows it. The Description column skips all filtering.
    /// </summary>
    private void FilterKeyPress(object sender, KeyPressEventArgs e)
    {
        TextBox tb;
        tb = dataGrid.EditingControl as TextBox;
        if (tb == null)
            return;

        if (HasColumn(AppState.ColumnKey.Description) && columnIndexes[AppState.ColumnKey.Description] ==
            dataGrid.CurrentCell.ColumnIndex)
            return;

        // When text is selected, a printable key, Delete (127) or Backspace (8) first clears the
        // selection. Delete and Backspace are then consumed, because the deletion has already been
        // done.
        if (tb.SelectionLength > 0)
        {
            if (e.KeyChar == (char)127 || e.KeyChar == (char)8 ||
                e.KeyChar >= (char)32 && e.KeyChar <= (char)127)
                    tb.SelectedText = string.Empty;

            if (e.KeyChar == (char)127 || e.KeyChar == (char)8)
            {
                    e.Handled = true;
                    return;
            }
        }

        // Channel cells take digits only, while codes up to 27, such as Backspace, still pass. The
        // length checked is the text before this key, so at three characters a fourth printable
        // key is rejected.
        if (HasColumn(AppState.ColumnKey.Channel) && columnIndexes[AppState.ColumnKey.Channel] ==
            dataGrid.CurrentCell.ColumnIndex)
        {
            if (e.KeyChar < '0' || e.KeyChar > '9')
                if (e.KeyChar > (char)27)
                {
                    e.Handled = true;
                    return;
                }
            if (dataGrid.CurrentCell.EditedFormattedValue.ToString().Length >= 3
                && e.KeyChar >= (char)32 && e.KeyChar <= (char)126)
            {
                e.Handled = true;
                return;
            }
        }

        // Unlike the Channel check, this block and the Gain and Count blocks test only that the
        // column exists, not that the current cell is in it. Their rules therefore apply to any
        // cell that got past the earlier checks.
        if (HasColumn(AppState.ColumnKey.Value1))
        {
            if (AppState.UseDotDecimal)
            {
                // In dot mode a typed comma is swallowed and a table string is inserted at the
                // caret instead. The key then returns without passing through the later blocks.
                if (e.KeyChar == ',')
                {
                    e.Handled = true;
                    tb.SelectedText = StringTable.Get(218837917);
                    return;
                }
                // Digits, 'e' or 'E' for an exponent, control codes up to 27 and the dot are
                // allowed, and anything else is dropped.
                if (!((e.KeyChar >= '0' && e.KeyChar <= '9') 
                    || e.KeyChar == 'e' || e.KeyChar == 'E'
                     || e.KeyChar <= (char)27 || e.KeyChar == '.'))
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                if (e.KeyChar == '.')
                {
                    e.Handled = true;
                    tb.SelectedText = StringTable.Get(218832767);
                    return;
                }
                if (!(e.KeyChar >= '0' && e.KeyChar <= '9') &&
                    !(e.KeyChar == 'e' || e.KeyChar == 'E') &&
                     e.KeyChar > (char)27 && e.KeyChar != ',')
                {
                    e.Handled = true;
                    return;
                }
            }

            // At eight characters, further printable keys are refused, while control keys still
            // work.
            if (dataGrid.CurrentCell.EditedFormattedValue.ToString().Length >= 8
                && e.KeyChar >= (char)32 && e.KeyChar <= (char)126)
            {
                e.Handled = true;
                return;
            }
        }

        if (HasColumn(AppState.ColumnKey.Gain))
        {
            if (AppState.UseDotDecimal)
            {
                if (e.KeyChar == ',')
                {
                    e.Handled = true;
                    tb.SelectedText = StringTable.Get(218837917);
                    return;
                }
                // Gain takes no exponent letter, only digits, the separator and control codes,
                // with a six-character limit further down.
                if (!(e.KeyChar >= '0' && e.KeyChar <= '9') &&
                     !(e.KeyChar <= (char)27 || e.KeyChar == '.'))
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                if (e.KeyChar == '.')
                {
                    e.Handled = true;
                    tb.SelectedText = StringTable.Get(218832767);
                    return;
                }
                if (!(e.KeyChar >= '0' && e.KeyChar <= '9') &&
                     e.KeyChar > (char)27 && e.KeyChar != ',')
                {
                    e.Handled = true;
                    return;
                }
            }

            if (dataGrid.CurrentCell.EditedFormattedValue.ToString().Length >= 6
                && e.KeyChar >= (char)32 && e.KeyChar <= (char)126)
            {
                e.Handled = true;
                return;
            }
        }

        // Count works like Channel: digits and control codes only, with at most three characters.
        if (HasColumn(AppState.ColumnKey.Count))
        {
            if (e.KeyChar < '0' || e.KeyChar > '9')
                if (e.KeyChar > (char)27)
                {
                    e.Handled = true;
                    return;
                }
            if (dataGrid.CurrentCell.EditedFormattedValue.ToString().Length >= 3
                && e.KeyChar >= (char)32 && e.KeyChar <= (char)126)
            {
                e.Handled = true;
                return;
            }
        }

        return;
    }

    private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
        return;
    }
    private void OnGridMouse(object sender, MouseEventArgs e)
    {
        return;
    }
    /// <summary>
    /// Records the column and row of the cell just entered, for use elsewhere in the form.
    /// </summary>
    private void TrackCurrentCell(object sender, DataGridViewCellEventArgs e)
    {
        currentColumn = e.ColumnIndex;
        lastRow = e.RowIndex;
    }

    /// <summary>
    /// For Value1 to Value3 the text is normalised in place before it is committed. For other
    /// columns except Description it must parse as a double. Setting e.Cancel keeps the user in the
    /// cell.
    /// </summary>
    private void ValidateCell(object sender, DataGridViewCellValidatingEventArgs e)
    {
        string separator;
        System.Windows.Forms.TextBox tb;

        if (e.ColumnIndex == GetColumnIndex(AppState.ColumnKey.Value1) ||
            e.ColumnIndex == GetColumnIndex(AppState.ColumnKey.Value2) ||
            e.ColumnIndex == GetColumnIndex(AppState.ColumnKey.Value3))
        {
            // Only the first character of the separator string is used in the character
            // comparisons below.
            separator = AppState.UseDotDecimal ? StringTable.Get(218837917) : StringTable.Get(218832767);
            tb = dataGrid.EditingControl as TextBox;
            if (tb == null)
                return;

            tb.Text = tb.Text.Trim();

            int length;
            length = tb.Text.Length;

            // Empty text is accepted as it is, without any rewriting.
            if (length == 0)
                return;
            // A trailing separator has a table string appended, and length is raised to keep it in
            // step with the text.
            if (tb.Text[length - 1] == separator[0])
            {
                tb.Text += StringTable.Get(218837045);
                length++;
            }
            // Doubled separators are collapsed until none remain, so "1..5" becomes "1.5". Length
            // is recomputed further down, so the decrements in these loops do not affect later
            // steps.
            while (tb.Text.Contains(separator + separator))
            {
                tb.Text = tb.Text.Replace(separator + separator, separator);
                length--;
            }

            while (tb.Text.Contains(StringTable.Get(218845693)))
            {
                tb.Text = tb.Text.Replace(StringTable.Get(218845693), StringTable.Get(218840641));
                length--;
            }
            while (tb.Text.Contains(StringTable.Get(218845642)))
            {
                tb.Text = tb.Text.Replace(StringTable.Get(218845642), StringTable.Get(218837641));
                length--;
            }

            // Splitting on the separator gives one more part than there are separators. For
            // example, "1.2.3" gives 3 parts and so 2 separators, and the value is rejected.
            if (tb.Text.Split(new char[] { separator[0] }).Count() - 1 > 1)
            {
                e.Cancel = true;
                return;
            }

            length = tb.Text.Length;

            int j;
            // Only a lowercase 'e' is searched for. The text was already trimmed, so the index
            // matches the untrimmed text.
            j = tb.Text.Trim().IndexOf('e');

            if (j != -1)
            {
                length = tb.Text.Length;
                // The text up to and including the 'e' is kept, and the two table strings are
                // removed from everything after it.
                tb.Text = tb.Text.Substring(0, j) + tb.Text[j] +
                    tb.Text.Substring(j + 1).Replace(StringTable.Get(218837917), string.Empty).
                    Replace(StringTable.Get(218845635), string.Empty);

                // Here length still holds the length before the rewrite; if nothing, or only a sign,
                // followed the 'e', a table string is appended.
                if (length > j + 1)
                {
                    if ((tb.Text[j + 1] == '+' || tb.Text[j + 1] == '-') &&
                        tb.Text.Length == j + 2)
                        tb.Text += StringTable.Get(218837045);
                }
                else
                    tb.Text += StringTable.Get(218837045);

                // Further fixed table-string substitutions are applied to the whole text, and
                // length is then reset to the new text length.
                tb.Text = tb.Text.Replace(StringTable.Get(218845659), StringTable.Get(218845648));
                tb.Text = tb.Text.Replace(StringTable.Get(218845742), StringTable.Get(218845735));
                tb.Text = tb.Text.Replace(separator + StringTable.Get(218845635), separator + StringTable.Get(218845757));
                length = tb.Text.Length;
            }

            // length was reset to the current length above, so this checks the real last character.
            if (tb.Text[length - 1] == separator[0])
                tb.Text += StringTable.Get(218837045);
        }
        else
            if (e.ColumnIndex != GetColumnIndex(AppState.ColumnKey.Description))
        {
            tb = dataGrid.EditingControl as TextBox;
            if (tb == null)
                return;

            tb.Text = tb.Text.Trim();

            // TryParse uses the current culture's number format. Failure shows a warning and
            // cancels, so the cell keeps focus until the text parses.
            double dbl = 0;
            if (!double.TryParse(tb.Text, out dbl))
            {
                MessageBox.Show(this, StringTable.Get(218845706), StringTable.Get(218845713), MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }
        }
    }

    private void CaptureOriginalValue(object sender, DataGridViewCellCancelEventArgs
        e)
    {
        // Runs before editing starts and stores the cell's text form, which MarkChangedCell
        // compares against after the edit.
        cellTextBeforeEdit = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
    }

    private void MarkChangedCell(object sender, DataGridViewCellEventArgs e)
    {
        // Only a real change in the text form sets the flags and restyles the cell. Nothing here
        // clears them, so changing a value back to its original text still leaves the row marked.
        if (cellTextBeforeEdit != dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString())
        {
            hasUnwrittenChanges = true;
            isDirty = true;
            ApplyCellStyle(e.RowIndex, e.ColumnIndex);
        }
    }

    private void CheckNameWarning(object sender, EventArgs e)
    {
        // Any change to the source selection marks the loaded data as stale.
        dataLoaded = false;
        // The warning is shown at most once, because nameWarningPending is cleared after it.
        if (sourceCombo.Text.Contains(StringTable.Get(218855624)) && nameWarningPending)
        {
            MessageBox.Show(this, StringTable.Get(218845799), StringTable.Get(218845906), MessageBoxButtons.OK,
                MessageBoxIcon.Asterisk);
            nameWarningPending = false;
        }
    }
    private void OnOptionToggled(object sender, EventArgs e)
    {
        // The count combo is enabled only while the checkbox is checked, and the checkbox state is
        // copied into AppState.
        dataLoaded = false;
        AppState.OptionChecked = confirmCheckBox.Checked;
        countCombo.Enabled = confirmCheckBox.Checked;
    }

    /// <summary>
    /// Works like RunSelected, but sends one command per checked channel instead of a bulk run. Its
    /// firmware check has no skip flag and no exemption for -1. The current firmware level is shown
    /// in the confirmation text.
    /// </summary>
    private void RunUpdateQuery(object sender, EventArgs e)
    {
        int i;
        bool[] selected;
        int level;
        string reply = string.Empty;

        selected = new bool[AppState.ChannelCount];

        if (dataGrid.IsCurrentCellInEditMode)
            dataGrid.EndEdit();

        level = AppState.FirmwareVersion;

        if (!HasSelectedRows())
        {
            MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896),
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        if (AppState.FirmwareVersion < AppState.MinimumFirmwareVersion)
        {
            MessageBox.Show(this, StringTable.Get(218856041) + Environment.NewLine + StringTable.Get(218856112), StringTable.Get(218856186),
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        if (MessageBox.Show(this, StringTable.Get(218845991) + level.ToString(StringTable.Get(218837633)) +
            StringTable.Get(218845976) + System.Environment.NewLine +
            StringTable.Get(218826005), StringTable.Get(218846029),
            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            SetControlsEnabled(false);
            Cursor = Cursors.WaitCursor;

            int count;
            count = CollectCheckedRows(ref selected);
            progressBar.Value = 0;
            progressBar.Step = 1;
            // One step per channel sent plus one extra step for the reload. With 4 channels
            // checked the maximum is 5.
            progressBar.Maximum = count + 1;
            progressBar.Visible = true;

            if (AppState.AutoListen)
                StopListening();

            bool sent = true;
            for (i = 0; i < AppState.ChannelCount; i++)
                if (selected[i])
                {
                    // The command is a table string followed by the 1-based channel number, so
                    // grid row 0 is sent as channel 1. The value 8000 is passed through as
                    // SendCommand's last argument.
                    if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218846112) +
                        (i + 1).ToString(StringTable.Get(218837633)),
                        ref reply, 8000))
                    {
                        MessageBox.Show(this, StringTable.Get(218846129) +
                            (i + 1).ToString(StringTable.Get(218837633)),
                            StringTable.Get(218837858), MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        sent = false;
                        // The first failure stops the loop, so later channels are not sent and the
                        // reload and success message are skipped. Listening and the controls are
                        // still restored below.
                        break;
                    }
                    progressBar.PerformStep();
                }

            if (sent)
            {
                AppState.Reload(ref AppState.Device, AppState.ReloadMode);
                progressBar.PerformStep();

                MessageBox.Show(this, StringTable.Get(218846199), StringTable.Get(218845451),
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            if (AppState.AutoListen)
                StartListening();

            SetControlsEnabled(true);
            ShowBusyOverlay(false, string.Empty, false);

            Cursor = Cursors.Default;
            Enabled = true;

            progressBar.Visible = false;
        }
    }

    /// <summary>
    /// Splits the line and walks the parallel maps: for entry i, SourceFields[i] picks the field
    /// and TargetColumns[i] picks the grid column in the given row.
    /// </summary>
    public void FillRowFromLine(string line, int row)
    {
        int i;
        string[] fields;
        string text;
        fields = TextSplitter.SplitString(line, AppState.Separator);

        for (i = 0; i < AppState.SourceFields.Count; i++)
        {
            // Check if table item is numerical.
            string cleaned;
            bool isNumber;
            double number = 0;

            cleaned = AppState.CleanNumber(fields[AppState.SourceFields[i]]).Trim();
            isNumber = double.TryParse(cleaned, out number);

            // A non-string column receives the cleaned text only when it parses as a number. If it
            // does not, that cell is left unchanged.
            if (dataGrid.Columns[AppState.TargetColumns[i]].ValueType != typeof(string) &
                isNumber == true)
            {
                dataGrid.Rows[row].Cells[AppState.TargetColumns[i]].Value = cleaned;
            }

            else
                if (dataGrid.Columns[AppState.TargetColumns[i]].ValueType == typeof(string))
                {
                    // String columns use the raw trimmed field rather than the cleaned one. One
                    // leading quote is stripped, and the closing quote only if it is the same
                    // kind: "\"abc\"" gives abc, "\"abc" gives abc, and 'x' gives x.
                    text = fields[AppState.SourceFields[i]].Trim();

                    if (text.Length > 0 && text[0] == '"')
                    {
                        text = text.Substring(1);
                        if (text.Length > 0 && text[text.Length - 1] == '"')
                            text = text.Substring(0, text.Length - 1);
                    }
                    else
                        if (text.Length > 0 && text[0] == '\'')
                        {
                            text = text.Substring(1);
                            if (text.Length > 0 && text[text.Length - 1] == '\'')
                                text = text.Substring(0, text.Length - 1);
                        }
                    dataGrid.Rows[row].Cells[AppState.TargetColumns[i]].Value = text;
                }
        }


        return;
    }
}
