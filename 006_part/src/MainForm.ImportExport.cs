/*
 * Handles the main window's report, device-value, import, export and settings menu actions on the
 * shared grid `dataGrid`, using static `AppState` for the edition, channel count, results and the
 * `AppState.ImportLines` buffer. Most handlers pause listening before a modal dialog and restart
 * it afterwards, both under `AppState.AutoListen`. `ApplyConfiguration` sends an entered value to
 * the device, reruns the edition's calculation, refreshes the row icons through `UpdateRowIcons`
 * and resets the test columns. Both imports read non-blank lines into `AppState.ImportLines`, pick
 * a separator and sample line, map file fields to grid columns and write them into the grid. On
 * success they clear the buffer and set `hasUnwrittenChanges`, while `ExportToFile` writes the
 * chosen visible columns row by row to a text file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;

public sealed partial class MainForm : Form
{
    /// <summary>
    /// Builds the report for the current edition and shows it in a modal `ReportForm`, with the
    /// form disabled and a wait cursor while it runs. The edition decides how many column titles
    /// and group titles the report gets.
    /// </summary>
    void ShowReportForm(object sender, EventArgs e)
    {
        // There is no early return, so the cursor, the Enabled state, the restart of listening and
        // AppConfig.CloseSession always run at the end.
        Enabled = false;
        Cursor = Cursors.WaitCursor;

        // Listening is paused only under `AutoListen` and resumed at the end under the same test,
        // so the modal dialogs below do not run while listening.
        if (AppState.AutoListen)
        {
            StopListening();
        }

        // Because && binds tighter than ||, the confirmation box appears only for MultiIncidence
        // and MultiEmission, and every other edition enters the block directly. Answering No,
        // which is also the default button, skips to the cleanup.
        if (AppState.Edition != AppState.EditionKind.MultiIncidence && AppState.Edition != AppState.EditionKind.MultiEmission ||
            MessageBox.Show(this, StringTable.ahu(218844499) + Environment.NewLine + StringTable.ahu(218856713), StringTable.ahu(218844623),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.No)
        {
            // A zero result from AppConfig.ItemCount and an empty Items list show the same message.
            if (AppConfig.ItemCount() == 0)
            {
                MessageBox.Show(this, StringTable.ahu(218844633) + Environment.NewLine + StringTable.ahu(218844731), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (AppConfig.Items.Count == 0)
            {
                MessageBox.Show(this, StringTable.ahu(218844633) + Environment.NewLine + StringTable.ahu(218844731), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (AppConfig.PrepareReport(this))
            {
                // Both arrays start empty, so an edition with no branch below, such as
                // LampEmission, passes empty title arrays to `ReportForm`. For example,
                // MultiCombined ends with two column titles and three group titles, while
                // SingleEmission gets one column title and no group titles.
                string[] columnTitles = new string[] { }, groupTitles = new string[] { };

                if (AppState.Edition == AppState.EditionKind.SingleEmission)
                {
                    columnTitles = new string[] { StringTable.ahu(218844748) };
                }
                else if (AppState.Edition == AppState.EditionKind.SingleIncidence)
                {
                    columnTitles = new string[] { StringTable.ahu(218844741) };
                }
                else if (AppState.Edition == AppState.EditionKind.Normalization)
                {
                    columnTitles = new string[] { StringTable.ahu(218828132) };
                }
                else if (AppState.Edition == AppState.EditionKind.MultiCombined)
                {
                    // The three Multi editions build identical title arrays. A change to one
                    // branch has to be copied to the other two to keep them alike.
                    columnTitles = new string[] { StringTable.ahu(218844748), StringTable.ahu(218844741) };
                    groupTitles = new string[] { StringTable.ahu(218843983), StringTable.ahu(218843973), StringTable.ahu(218843985) };
                }
                else if (AppState.Edition == AppState.EditionKind.MultiEmission)
                {
                    columnTitles = new string[] { StringTable.ahu(218844748), StringTable.ahu(218844741) };
                    groupTitles = new string[] { StringTable.ahu(218843983), StringTable.ahu(218843973), StringTable.ahu(218843985) };
                }
                else if (AppState.Edition == AppState.EditionKind.MultiIncidence)
                {
                    columnTitles = new string[] { StringTable.ahu(218844748), StringTable.ahu(218844741) };
                    groupTitles = new string[] { StringTable.ahu(218843983), StringTable.ahu(218843973), StringTable.ahu(218843985) };
                }
                else if (AppState.Edition == AppState.EditionKind.ColorTable)
                {
                    columnTitles = new string[] { StringTable.ahu(218844758) };
                }

                // The using block disposes the report form once its modal dialog closes, before
                // listening restarts.
                using (ReportForm report = new ReportForm(columnTitles, groupTitles))
                {
                    report.ShowDialog(this);
                }
            }
        }

        if (AppState.AutoListen)
        {
            StartListening();
        }
        // `AppConfig.CloseSession` runs on every path, including when the user answered No, there
        // were no items, or `PrepareReport` returned false.
        AppConfig.CloseSession();

        Cursor = Cursors.Default;
        Enabled = true;
    }

    /// <summary>
    /// Asks for a value, sends it to the device and, on success, stores it as
    /// `AppState.FirmwareVersion` and reruns the current edition's calculation. If that calculation
    /// succeeds, it refreshes icons, clears the process mode and row flags, and resets the test
    /// columns of ticked rows. The cleanup at the end, which restarts listening, re-enables
    /// controls, hides the busy overlay and the progress bar, runs whether the dialog was
    /// confirmed, cancelled or the command failed.
    /// </summary>
    void ApplyConfiguration(object sender, EventArgs e)
    {
        string response = string.Empty;

        if (AppState.AutoListen)
        {
            StopListening();
        }

        // The dialog is not in a using block; it is disposed explicitly after the whole OK branch,
        // once `input.Value` has been read for the last time.
        ValueInputDialog input = new ValueInputDialog();

        if (input.ShowDialog(this) == DialogResult.OK)
        {
            // The form is disabled and the wait cursor set only after the user confirms. The reset
            // at the end runs in every case.
            Enabled = false;
            Cursor = Cursors.WaitCursor;

            // The entered value is sent with a prefix through AppState.SendCommand, with 2000 passed
            // through. If this fails, AppState.FirmwareVersion and the button text stay unchanged.
            if (!AppState.SendCommand(ref AppState.Device, StringTable.ahu(218844844) + input.Value, ref response, 2000))
            {
                MessageBox.Show(this, StringTable.ahu(218844849) + Environment.NewLine + StringTable.ahu(218844901), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                // The form state is saved with false only after the command has succeeded and
                // before the new value is stored, so a failed send saves nothing.
                AppState.SaveFormState(this, false);

                AppState.FirmwareVersion = input.Value;
                currentValueButton.Text = AppState.FirmwareVersion.ToString();

                // The flag starts true, so editions without a branch below, such as the Multi
                // editions, skip calculation and still go on to the icon refresh and the column
                // reset.
                bool calculated = true;

                if (AppState.Edition == AppState.EditionKind.LampEmission)
                {
                    // For LampEmission a successful calculation also copies each channel's `ol`
                    // result into the EmissionValue column and calls `HighlightOutOfRange` for
                    // that row. The grid and `AppState.Results` must both have at least
                    // `AppState.ChannelCount` entries.
                    calculated = AppState.CalculateLampEmission(this);
                    if (calculated)
                    {
                        for (int rowIndex = 0; rowIndex < AppState.ChannelCount; rowIndex++)
                        {
                            dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.EmissionValue]].Value = AppState.Results[rowIndex].ol;
                            HighlightOutOfRange(rowIndex);
                        }
                    }
                }
                else if (AppState.Edition == AppState.EditionKind.SingleIncidence)
                {
                    calculated = AppState.CalculateSingleIncidence(this);
                }
                else if (AppState.Edition == AppState.EditionKind.SingleEmission)
                {
                    calculated = AppState.CalculateSingleEmission(this);
                }
                else if (AppState.Edition == AppState.EditionKind.ColorTable)
                {
                    calculated = AppState.CalculateColorTable(this);
                }
                else if (AppState.Edition == AppState.EditionKind.Normalization)
                {
                    calculated = AppState.CalculateNormalization(this);
                }

                // The steps run in order: icons from the new results, then process mode None and
                // `ResetRowFlags`, then the column reset. A failed calculation skips all of them
                // and leaves the grid as it was.
                if (calculated)
                {
                    UpdateRowIcons();

                    AppState.CurrentProcessMode = AppState.ProcessMode.None;
                    ResetRowFlags();

                    // Only rows whose column 1 is ticked are reset. Cells[1] must hold a bool in
                    // every row below `ChannelCount`, because a null value would make the cast
                    // throw. Present NormalTest and TTest columns get 0, and present Blink columns
                    // get the same string-table text.
                    for (int rowIndex = 0; rowIndex < AppState.ChannelCount; rowIndex++)
                    {
                        if ((bool)dataGrid.Rows[rowIndex].Cells[1].Value)
                        {
                            if (HasColumn(AppState.ColumnKey.NormalTest1))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.NormalTest1]].Value = 0;
                            }
                            if (HasColumn(AppState.ColumnKey.NormalTest2))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.NormalTest2]].Value = 0;
                            }
                            if (HasColumn(AppState.ColumnKey.NormalTest3))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.NormalTest3]].Value = 0;
                            }
                            if (HasColumn(AppState.ColumnKey.NormalTest4))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.NormalTest4]].Value = 0;
                            }
                            if (HasColumn(AppState.ColumnKey.TTest1))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.TTest1]].Value = 0;
                            }
                            if (HasColumn(AppState.ColumnKey.TTest2))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.TTest2]].Value = 0;
                            }
                            if (HasColumn(AppState.ColumnKey.TTest3))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.TTest3]].Value = 0;
                            }
                            if (HasColumn(AppState.ColumnKey.TTest4))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.TTest4]].Value = 0;
                            }
                            if (HasColumn(AppState.ColumnKey.Blink1))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.Blink1]].Value = StringTable.ahu(218837641);
                            }
                            if (HasColumn(AppState.ColumnKey.Blink2))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.Blink2]].Value = StringTable.ahu(218837641);
                            }
                            if (HasColumn(AppState.ColumnKey.Blink3))
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.Blink3]].Value = StringTable.ahu(218837641);
                            }
                            // PixelCount has no HasColumn check, so that column must exist
                            // whenever AppState.SignPackage is set.
                            if (AppState.SignPackage)
                            {
                                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.PixelCount]].Value = StringTable.ahu(218837641);
                            }
                        }
                    }
                }
            }
        }
        // Disposed here on every path through the method, after the OK branch has finished with
        // `input.Value`.
        input.Dispose();

        if (AppState.AutoListen)
        {
            StartListening();
        }

        // Controls are re-enabled and the busy overlay hidden even when nothing was sent, so this
        // method always leaves the window usable.
        SetControlsEnabled(true);
        ShowBusyOverlay(false, string.Empty, false);

        Cursor = Cursors.Default;
        Enabled = true;
        progressBar.Visible = false;
    }

    /// <summary>
    /// Sets each row's pass or fail icon from the current mode's rule; other modes leave the icons
    /// as they are. The icon is written only when the StatusIcon column exists, and AppState.Results
    /// must hold at least AppState.ChannelCount entries.
    /// </summary>
    void UpdateRowIcons()
    {
        if (AppState.Edition == AppState.EditionKind.LampEmission)
        {
            for (int rowIndex = 0; rowIndex < AppState.ChannelCount; rowIndex++)
            {
                // LampEmission passes only when `ol` is exactly 100, so 99 or 100.5 gives the fail
                // icon. The icon is chosen even when the StatusIcon column is missing and is then
                // discarded.
                Image icon = AppState.Results[rowIndex].ol == 100 ? passIcon.Image : failIcon.Image;
                if (HasColumn(AppState.ColumnKey.StatusIcon))
                {
                    dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.StatusIcon]].Value = icon;
                }
            }
        }
        else if (AppState.Edition == AppState.EditionKind.SingleIncidence)
        {
            for (int rowIndex = 0; rowIndex < AppState.ChannelCount; rowIndex++)
            {
                // Pass when GainRatio is 0 or 1.
                Image icon = AppState.Results[rowIndex].GainRatio == 1 || AppState.Results[rowIndex].GainRatio == 0 ? passIcon.Image : failIcon.Image;
                if (HasColumn(AppState.ColumnKey.StatusIcon))
                {
                    dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.StatusIcon]].Value = icon;
                }
            }
        }
        else if (AppState.Edition == AppState.EditionKind.SingleEmission)
        {
            for (int rowIndex = 0; rowIndex < AppState.ChannelCount; rowIndex++)
            {
                // Pass only when both OffsetA and OffsetB are 0.
                Image icon = AppState.Results[rowIndex].OffsetA == 0 && AppState.Results[rowIndex].OffsetB == 0 ? passIcon.Image : failIcon.Image;
                if (HasColumn(AppState.ColumnKey.StatusIcon))
                {
                    dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.StatusIcon]].Value = icon;
                }
            }
        }
        else if (AppState.Edition == AppState.EditionKind.ColorTable)
        {
            for (int rowIndex = 0; rowIndex < AppState.ChannelCount; rowIndex++)
            {
                // ColorTable passes only when `oq`, `os` and `ot` are each exactly 1. For example,
                // `oq`=1, `os`=1, `ot`=0 gives the fail icon.
                Image icon = AppState.Results[rowIndex].oq == 1 && AppState.Results[rowIndex].os == 1 && AppState.Results[rowIndex].ot == 1 ? passIcon.Image : failIcon.Image;
                if (HasColumn(AppState.ColumnKey.StatusIcon))
                {
                    dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.StatusIcon]].Value = icon;
                }
            }
        }
        else if (AppState.Edition == AppState.EditionKind.Normalization)
        {
            for (int rowIndex = 0; rowIndex < AppState.ChannelCount; rowIndex++)
            {
                // Pass only when RangeOffset is 0.
                Image icon = AppState.Results[rowIndex].RangeOffset == 0 ? passIcon.Image : failIcon.Image;
                if (HasColumn(AppState.ColumnKey.StatusIcon))
                {
                    dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.StatusIcon]].Value = icon;
                }
            }
        }
    }

    /// <summary>
    /// Commits any cell edit in progress so the import does not race an open editor, then imports.
    /// A non-empty `pendingFilePath` is imported through `ImportFileWithHeaders` with no file
    /// dialog and then cleared. Otherwise the chosen file goes to `ImportDelimitedFile`.
    /// `ResetRowFlags` runs on every path, including when the dialog is cancelled.
    /// </summary>
    void HandleOpenClick(object sender, EventArgs e)
    {
        OpenFileDialog dialog = new OpenFileDialog();

        if (dataGrid.IsCurrentCellInEditMode)
        {
            dataGrid.EndEdit();
        }

        // `pendingFilePath` must not be null here, because its Length is read.
        if (pendingFilePath.Length > 0)
        {
            ImportFileWithHeaders(pendingFilePath);
            pendingFilePath = string.Empty;
        }
        else
        {
            dialog.Filter = StringTable.ahu(218844967);
            dialog.Title = StringTable.ahu(218844954);
            if (dialog.ShowDialog(this) != DialogResult.Cancel)
            {
                ImportDelimitedFile(dialog.FileName);
            }
        }

        ResetRowFlags();
    }
    /// <summary>
    /// Imports up to three values per line into the ValueB, ValueC and ValueA column groups, with
    /// three consecutive data lines filling the 1, 2 and 3 columns of one grid row. It detects the
    /// separator, maps file columns from a header, from position or from the numeric fields of the
    /// sample line, and finds the first line whose mapped fields are all numeric. It then fills
    /// either only the ticked rows or every row in order, writing to ticked rows only.
    /// </summary>
    void ImportDelimitedFile(string path)
    {
        // The separator stays '\0' when no kept line contains any of the four separators.
        // Split('\0') then returns each line as a single field.
        char separator = '\0';
        int fewestFields;
        string[] parts;
        int[] sourceColumns;
        int slot, firstDataLine, rowIndex, fieldCount, lineInGroup;
        string text, sampleLine = string.Empty, headerLine = string.Empty, line = string.Empty;
        bool fillSelectedOnly, isNumber, stopScan, isDataRow;
        double number;
        int[] targetColumns;

        if (!File.Exists(path))
        {
            MessageBox.Show(this, StringTable.ahu(218856593) + path + StringTable.ahu(218856678), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        // The field count starts at 30000 so the first data line always lowers it. The scan keeps
        // the line with the fewest fields as sampleLine, and that line's separator as separator.
        // Because the test is <=, a later line with the same count replaces an earlier one.
        fewestFields = 30000;

        line = string.Empty;

        try
        {
            // The options dialog comes before any file reading, so Cancel returns with
            // `AppState.ImportLines` and the grid untouched.
            using (ImportOptionsDialog options = new ImportOptionsDialog())
            {
                if (options.ShowDialog(this) == DialogResult.Cancel)
                {
                    return;
                }
                fillSelectedOnly = options.SelectedRowsOnly;
            }

            using (StreamReader sr = new StreamReader(path))
            {
                // `AppState.ImportLines` is shared with other code and is refilled from scratch on
                // each import.
                AppState.ImportLines.Clear();

                while (!sr.EndOfStream)
                {
                    // The line is trimmed before the '#' test, so indented comment lines are also
                    // dropped. Blank and comment lines are never stored, so buffer indexes do not
                    // match file line numbers.
                    text = sr.ReadLine().Trim();

                    if (text.Trim().Length > 0 && text[0] != '#')
                    {
                        // `CollapseBlanks` is used only for the header and separator tests, while
                        // the trimmed original `text` is what gets split and stored. The
                        // separators are tried in the order ';', tab, ',', space, so "1;2,5;3"
                        // counts as 3 fields on ';' and its comma is never considered.
                        line = TextSplitter.CollapseBlanks(text);

                        // Only the first kept line can be taken as a header, and only when
                        // TextSplitter.IsHeader returns true for all four separators. The header line
                        // is still added to AppState.ImportLines below.
                        if (AppState.ImportLines.Count == 0 && TextSplitter.IsHeader(line, ';') && TextSplitter.IsHeader(line, '\t') && TextSplitter.IsHeader(line, ',') && TextSplitter.IsHeader(line, ' '))
                        {
                            headerLine = text.Replace(StringTable.ahu(218837953), string.Empty).Replace(StringTable.ahu(218835678), string.Empty);
                        }
                        else if (line.Contains(';'))
                        {
                            fieldCount = text.Split(';').Length;
                            if (fieldCount <= fewestFields)
                            {
                                fewestFields = fieldCount;
                                sampleLine = text;
                                separator = ';';
                            }
                        }
                        else if (line.Contains('\t'))
                        {
                            fieldCount = text.Split('\t').Length;
                            if (fieldCount <= fewestFields)
                            {
                                fewestFields = fieldCount;
                                sampleLine = text;
                                separator = '\t';
                            }
                        }
                        else if (line.Contains(','))
                        {
                            fieldCount = text.Split(',').Length;
                            if (fieldCount <= fewestFields)
                            {
                                fewestFields = fieldCount;
                                sampleLine = text;
                                separator = ',';
                            }
                        }
                        else if (line.Contains(' '))
                        {
                            fieldCount = text.Split(' ').Length;
                            if (fieldCount <= fewestFields)
                            {
                                fewestFields = fieldCount;
                                sampleLine = text;
                                separator = ' ';
                            }
                        }
                        else if (1 < fewestFields && double.TryParse(text, out number))
                        {
                            fewestFields = 1;
                            sampleLine = text;
                        }

                        AppState.ImportLines.Add(text);
                    }
                }
            }
        }
        catch
        {
            // Any read error shows the message and returns, leaving the lines read so far in
            // `AppState.ImportLines`.
            MessageBox.Show(this, StringTable.ahu(218845036) + Environment.NewLine + StringTable.ahu(218838925), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        // sourceColumns holds one source column per field, with -1 meaning no column. Slot 0 feeds the
        // ValueB columns, slot 1 the ValueC columns and slot 2 the ValueA columns, matching the
        // order of targetColumns below.
        sourceColumns = new int[3];
        for (int i = 0; i < sourceColumns.Length; i++)
        {
            sourceColumns[i] = -1;
        }

        // A header is used only when it splits into at least 3 fields on the detected separator.
        // Slot 2 accepts any of four header names, and when several appear the rightmost one wins.
        // Without a header, a narrowest line of exactly 3 fields maps positions 0, 1, 2 directly.
        // Otherwise the slots stay -1 for the sample-line scan below.
        if (headerLine.Length > 0)
        {
            parts = headerLine.Split(separator);

            if (parts.Length >= 3)
            {
                for (int column = 0; column < parts.Length; column++)
                {
                    if (parts[column] == StringTable.ahu(218838467))
                    {
                        sourceColumns[0] = column;
                    }
                    else if (parts[column] == StringTable.ahu(218838491))
                    {
                        sourceColumns[1] = column;
                    }
                    else if (parts[column] == StringTable.ahu(218830729))
                    {
                        sourceColumns[2] = column;
                    }
                    else if (parts[column] == StringTable.ahu(218830757))
                    {
                        sourceColumns[2] = column;
                    }
                    else if (parts[column] == StringTable.ahu(218830745))
                    {
                        sourceColumns[2] = column;
                    }
                    else if (parts[column] == StringTable.ahu(218845099))
                    {
                        sourceColumns[2] = column;
                    }
                }
            }
        }
        else if (fewestFields == 3)
        {
            sourceColumns[0] = 0;
            sourceColumns[1] = 1;
            sourceColumns[2] = 2;
        }

        try
        {
            // An empty `sampleLine` means no kept line produced a field count, so the user is told
            // and nothing is imported. A sample line without the separator, such as a single
            // number, skips the scan and leaves the slots as they are.
            if (sampleLine.Length > 0)
            {
                if (sampleLine.Contains(separator))
                {
                    parts = sampleLine.Split(separator);

                    for (int column = 0; column < parts.Length; column++)
                    {
                        parts[column] = parts[column].Trim();

                        if (parts[column].Length > 0)
                        {
                            // A numeric column that no field has yet feeds the first free field.
                            isNumber = double.TryParse(AppState.NormalizeDecimal(parts[column]), out number) && Array.IndexOf(sourceColumns, column) == -1;
                            // Example with no slots mapped and sample "a;1;2;3": "a" is not
                            // numeric and leaves slot 0 free. "1", "2" and "3" fill slots 0, 1 and
                            // 2 in turn, and after "3" no slot is free, so `stopScan` stays true
                            // and the loop breaks with [1,2,3]. Fields that are already mapped are
                            // not numeric for this test, so a column is never used twice.
                            stopScan = true;

                            for (slot = 0; slot < sourceColumns.Length; slot++)
                            {
                                if (sourceColumns[slot] == -1)
                                {
                                    if (isNumber)
                                    {
                                        sourceColumns[slot] = column;
                                        // A field still free after this one keeps the scan going.
                                        isNumber = false;
                                        continue;
                                    }
                                    stopScan = false;
                                }
                            }

                            if (stopScan)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show(this, StringTable.ahu(218838533), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
        }
        catch
        {
        }

        if (AppState.ImportLines.Count == 0)
        {
            MessageBox.Show(this, StringTable.ahu(218845089), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        // Looks for the first line that contains the separator and whose mapped fields are all
        // present and numeric after `NormalizeDecimal`. A header "x;y;z" fails this test because
        // its mapped fields are not numbers. Mapped columns beyond the end of a line are not
        // examined.
        firstDataLine = -1;
        for (int lineIndex = 0; lineIndex < AppState.ImportLines.Count; lineIndex++)
        {
            if (AppState.ImportLines[lineIndex].Contains(separator))
            {
                isDataRow = true;
                parts = AppState.ImportLines[lineIndex].Split(separator);
                for (int column = 0; column < parts.Length; column++)
                {
                    parts[column] = parts[column].Trim();
                    // Only columns listed in sourceColumns are checked. Other fields on the line may be
                    // empty or non-numeric without disqualifying it.
                    slot = Array.IndexOf(sourceColumns, column);

                    if (parts[column].Length > 0 && slot != -1)
                    {
                        if (!double.TryParse(AppState.NormalizeDecimal(parts[column]), out number))
                        {
                            isDataRow = false;
                            break;
                        }
                    }
                    else if (slot != -1)
                    {
                        isDataRow = false;
                        break;
                    }
                }

                if (isDataRow)
                {
                    firstDataLine = lineIndex;
                    break;
                }
            }
        }

        if (firstDataLine < 0)
        {
            firstDataLine = 0;
        }

        rowIndex = 0;
        lineInGroup = 0;

        if (fillSelectedOnly)
        {
            // Starts at the first ticked row. If no row is ticked, `rowIndex` equals
            // `ChannelCount` and the loop below writes nothing.
            for (rowIndex = 0; rowIndex < AppState.ChannelCount; rowIndex++)
            {
                if ((bool)dataGrid.Rows[rowIndex].Cells[1].Value)
                {
                    break;
                }
            }

            for (int lineIndex = firstDataLine; lineIndex < AppState.ImportLines.Count && rowIndex < AppState.ChannelCount; lineIndex++)
            {
                parts = AppState.ImportLines[lineIndex].Split(separator);

                if (lineInGroup == 0)
                {
                    // `targetColumns` is rebuilt for every line, in the same B, C, A order as the
                    // slots of `sourceColumns`.
                    targetColumns = new int[] { GetColumnIndex(AppState.ColumnKey.ValueB1), GetColumnIndex(AppState.ColumnKey.ValueC1), GetColumnIndex(AppState.ColumnKey.ValueA1) };
                }
                else if (lineInGroup == 1)
                {
                    targetColumns = new int[] { GetColumnIndex(AppState.ColumnKey.ValueB2), GetColumnIndex(AppState.ColumnKey.ValueC2), GetColumnIndex(AppState.ColumnKey.ValueA2) };
                }
                else
                {
                    targetColumns = new int[] { GetColumnIndex(AppState.ColumnKey.ValueB3), GetColumnIndex(AppState.ColumnKey.ValueC3), GetColumnIndex(AppState.ColumnKey.ValueA3) };
                }

                for (int field = 0; field < sourceColumns.Length; field++)
                {
                    // A target column of -1, a field with no source column, or a line too short
                    // for it leaves the grid cell untouched.
                    if (targetColumns[field] != -1 && sourceColumns[field] != -1 && sourceColumns[field] < parts.Length)
                    {
                        // The split field is stored as text, untrimmed and unparsed. Any
                        // conversion is left to the grid column.
                        dataGrid.Rows[rowIndex].Cells[targetColumns[field]].Value = parts[sourceColumns[field]];
                    }
                }

                lineInGroup++;
                if (lineInGroup % 3 == 0)
                {
                    lineInGroup = 0;
                    rowIndex++;

                    // This moves to the next ticked row. If none is left, rowIndex reaches
                    // AppState.ChannelCount and the outer loop ends.
                    for (; rowIndex < AppState.ChannelCount; rowIndex++)
                    {
                        if ((bool)dataGrid.Rows[rowIndex].Cells[1].Value)
                        {
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            for (int lineIndex = firstDataLine; lineIndex < AppState.ImportLines.Count && rowIndex < AppState.ChannelCount; lineIndex++)
            {
                parts = AppState.ImportLines[lineIndex].Split(separator);

                if (lineInGroup == 0)
                {
                    targetColumns = new int[] { GetColumnIndex(AppState.ColumnKey.ValueB1), GetColumnIndex(AppState.ColumnKey.ValueC1), GetColumnIndex(AppState.ColumnKey.ValueA1) };
                }
                else if (lineInGroup == 1)
                {
                    targetColumns = new int[] { GetColumnIndex(AppState.ColumnKey.ValueB2), GetColumnIndex(AppState.ColumnKey.ValueC2), GetColumnIndex(AppState.ColumnKey.ValueA2) };
                }
                else
                {
                    targetColumns = new int[] { GetColumnIndex(AppState.ColumnKey.ValueB3), GetColumnIndex(AppState.ColumnKey.ValueC3), GetColumnIndex(AppState.ColumnKey.ValueA3) };
                }

                for (int field = 0; field < sourceColumns.Length; field++)
                {
                    if (targetColumns[field] != -1 && sourceColumns[field] != -1 && sourceColumns[field] < parts.Length && (bool)dataGrid.Rows[rowIndex].Cells[1].Value)
                    {
                        dataGrid.Rows[rowIndex].Cells[targetColumns[field]].Value = parts[sourceColumns[field]];
                    }
                }

                lineInGroup++;
                if (lineInGroup % 3 == 0)
                {
                    lineInGroup = 0;
                    rowIndex++;
                }
            }
        }

        // hasUnwrittenChanges is set only when the import reaches this point. Every early return leaves it as
        // it was.
        AppState.ImportLines.Clear();
        hasUnwrittenChanges = true;
    }

    /// <summary>
    /// Shows one information box built from string-table lines joined with newlines, with a blank
    /// line before the last one.
    /// </summary>
    void ShowAboutDialog(object sender, EventArgs e)
    {
        MessageBox.Show(this, StringTable.ahu(218843001) + Environment.NewLine + StringTable.ahu(218845083) + Environment.NewLine + StringTable.ahu(218843132) + Environment.NewLine + StringTable.ahu(218843167) + Environment.NewLine + StringTable.ahu(218843234) + Environment.NewLine + StringTable.ahu(218843216) + Environment.NewLine + StringTable.ahu(218843288) + Environment.NewLine + StringTable.ahu(218843341) + Environment.NewLine + StringTable.ahu(218843443) + Environment.NewLine + StringTable.ahu(218843515) + Environment.NewLine + Environment.NewLine + StringTable.ahu(218843509), StringTable.ahu(218843541), MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Works like `HandleOpenClick`, except that a file chosen in the dialog also goes to
    /// `ImportFileWithHeaders`. `ResetRowFlags` likewise runs on every path.
    /// </summary>
    void HandleImportClick(object sender, EventArgs e)
    {
        OpenFileDialog dialog = new OpenFileDialog();

        if (dataGrid.IsCurrentCellInEditMode)
        {
            dataGrid.EndEdit();
        }

        if (pendingFilePath.Length > 0)
        {
            ImportFileWithHeaders(pendingFilePath);
            pendingFilePath = string.Empty;
        }
        else
        {
            dialog.Filter = StringTable.ahu(218844967);
            dialog.Title = StringTable.ahu(218844954);
            if (dialog.ShowDialog(this) != DialogResult.Cancel)
            {
                ImportFileWithHeaders(dialog.FileName);
            }
        }

        ResetRowFlags();
    }
    /// <summary>
    /// Imports through the interactive `ColumnPickerForm`. The method reads the file, builds
    /// parallel lists of target labels and grid column indexes for the current edition, and has
    /// `TextSplitter` prefill a source field for each target and the first data line. On
    /// confirmation it shows `ImportSummaryDialog`. The writing into the grid is left to those
    /// forms, and this method only clears the buffer and sets `hasUnwrittenChanges` afterwards.
    /// </summary>
    void ImportFileWithHeaders(string path)
    {
        string text;
        // `fieldCount` is passed by ref to `FindSeparator` for each line that is not a header, and
        // its final value is handed to the picker.
        int fieldCount = 30000;
        string sampleLine = string.Empty, headerLine = string.Empty;
        char separator = '\0';
        List<string> options;
        List<int> columns;
        int[] sourceColumns;

        if (!File.Exists(path))
        {
            MessageBox.Show(this, StringTable.ahu(218856593) + path + StringTable.ahu(218856678), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        try
        {
            using (StreamReader sr = new StreamReader(path))
            {
                AppState.ImportLines.Clear();

                while (!sr.EndOfStream)
                {
                    text = sr.ReadLine();

                    if (text.Trim().Length > 0)
                    {
                        // Unlike the delimited import, lines here are not trimmed and '#' lines
                        // are kept. A header needs TextSplitter.IsHeader to return true for any one
                        // separator, not all four.
                        if (AppState.ImportLines.Count == 0 && (TextSplitter.IsHeader(text, ';') || TextSplitter.IsHeader(text, '\t') || TextSplitter.IsHeader(text, ',') || TextSplitter.IsHeader(text, ' ')))
                        {
                            headerLine = text.Replace(StringTable.ahu(218837953), string.Empty).Replace(StringTable.ahu(218835678), string.Empty);
                        }
                        else if (TextSplitter.FindSeparator(text, out separator, ref fieldCount))
                        {
                            sampleLine = text;
                        }

                        AppState.ImportLines.Add(text);
                    }
                }
            }
        }
        catch
        {
            MessageBox.Show(this, StringTable.ahu(218845036) + Environment.NewLine + StringTable.ahu(218838925), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        // `options[i]` is the label shown for target i and `columns[i]` is its grid column index.
        // Identifier is always first with a fixed label, and the other labels are the grid's
        // current header texts. ColorTable gives 4 entries, the Multi editions 10, and an edition
        // not listed gives only Identifier.
        options = new List<string>();
        columns = new List<int>();

        options.Add(StringTable.ahu(218825927));
        columns.Add(columnIndexes[AppState.ColumnKey.Identifier]);

        if (AppState.Edition == AppState.EditionKind.LampEmission)
        {
            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.EmissionValue]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.EmissionValue]);
        }
        else if (AppState.Edition == AppState.EditionKind.SingleEmission)
        {
            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueB1]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueB1]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueC1]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueC1]);
        }
        else if (AppState.Edition == AppState.EditionKind.Normalization)
        {
            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.LevelValue]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.LevelValue]);
        }
        else if (AppState.Edition == AppState.EditionKind.SingleIncidence)
        {
            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueA1]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueA1]);
        }
        else if (AppState.Edition == AppState.EditionKind.ColorTable)
        {
            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ColorValue1]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ColorValue1]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ColorValue2]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ColorValue2]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ColorValue3]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ColorValue3]);
        }
        else if (AppState.Edition == AppState.EditionKind.MultiCombined || AppState.Edition == AppState.EditionKind.MultiEmission || AppState.Edition == AppState.EditionKind.MultiIncidence)
        {
            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueB1]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueB1]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueC1]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueC1]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueA1]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueA1]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueB2]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueB2]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueC2]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueC2]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueA2]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueA2]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueB3]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueB3]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueC3]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueC3]);

            options.Add(dataGrid.Columns[columnIndexes[AppState.ColumnKey.ValueA3]].HeaderText);
            columns.Add(columnIndexes[AppState.ColumnKey.ValueA3]);
        }

        // sourceColumns holds one source position per entry in columns, all starting at -1. The three
        // TextSplitter calls below take it by ref in this order, and the last one's result is
        // handed to the picker as dataStart.
        sourceColumns = new int[columns.Count()];
        for (int i = 0; i < sourceColumns.Length; i++)
        {
            sourceColumns[i] = -1;
        }

        // An empty file is reported only after the target lists are built. The buffer is already
        // empty, so nothing needs clearing.
        if (AppState.ImportLines.Count == 0)
        {
            MessageBox.Show(this, StringTable.ahu(218845089), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        // `columnIndexes` is passed by ref along with `columns`, so `MapHeaderFields` may read
        // both the target list and the grid column index map.
        TextSplitter.MapHeaderFields(ref columns, separator, ref sourceColumns, ref columnIndexes);

        TextSplitter.MapRemainingFields(this, ref dataGrid, ref columns, sampleLine, separator, ref sourceColumns);

        int dataStart = TextSplitter.FindFirstDataLine(ref dataGrid, ref columns, separator, ref sourceColumns);

        // The picker gets the file path, separator, header line, target lists, prefilled source
        // positions and the first data line. The using block disposes it before the summary dialog
        // opens.
        using (ColumnPickerForm picker = new ColumnPickerForm(path, fieldCount, separator, headerLine, options, columns, sourceColumns, dataStart))
        {
            // Cancelling the picker clears the stored lines and returns before the summary dialog,
            // so hasUnwrittenChanges is not set.
            if (picker.ShowDialog(this) == DialogResult.Cancel)
            {
                AppState.ImportLines.Clear();
                return;
            }
        }

        // The summary dialog's result is not checked, so closing it in any way still marks the
        // grid as changed.
        using (ImportSummaryDialog summary = new ImportSummaryDialog(this))
        {
            summary.ShowDialog(this);
        }

        AppState.ImportLines.Clear();
        hasUnwrittenChanges = true;
    }

    /// <summary>
    /// The true or false result of `ExportToFile` is discarded here.
    /// </summary>
    void OnExportToFileClick(object sender, EventArgs e)
    {
        ExportToFile();
    }
    /// <summary>
    /// Lets the user choose columns and options, then writes the first `ChannelCount` rows to a
    /// text file. It returns false when the selection form is cancelled or writing throws.
    /// Cancelling the save dialog still reaches the end and returns true.
    /// </summary>
    bool ExportToFile()
    {
        List<int> columns = new List<int>();
        SaveFileDialog sfd;
        List<string> info = new List<string>();
        string separator;
        List<bool> ticked = new List<bool>();
        List<bool> selected;
        bool writeHeader;
        // Columns whose cells are checkboxes, images, combo boxes or buttons, and all hidden
        // columns, are never offered or written.
        Type[] skippedCellTypes = new Type[] { typeof(DataGridViewCheckBoxCell), typeof(DataGridViewImageCell), typeof(DataGridViewComboBoxCell), typeof(DataGridViewButtonCell) };

        if (dataGrid.IsCurrentCellInEditMode)
        {
            dataGrid.EndEdit();
        }

        Cursor = Cursors.WaitCursor;
        Enabled = false;

        // `info`, `columns` and `ticked` grow together, one entry per offered column. A column
        // starts unticked when its lowercased header contains any of three string-table
        // substrings.
        for (int index = 0; index < dataGrid.Columns.Count; index++)
        {
            if (!skippedCellTypes.Contains(dataGrid.Columns[index].CellType) && dataGrid.Columns[index].Visible)
            {
                info.Add(dataGrid.Columns[index].HeaderText);
                columns.Add(index);

                string header = dataGrid.Columns[index].HeaderText.ToLower();
                ticked.Add(!(header.Contains(StringTable.ahu(218845126)) || header.Contains(StringTable.ahu(218845148)) || header.Contains(StringTable.ahu(218869805))));
            }
        }

        separator = StringTable.ahu(218832767);
        writeHeader = true;
        selected = new List<bool>();

        // `SelectedItems` is later indexed with the same positions as `columns`, so it must have
        // at least `columns.Count` entries.
        using (ComponentSelectionForm selection = new ComponentSelectionForm(info.Count(), info, columns, ticked))
        {
            if (selection.ShowDialog(this) == DialogResult.Cancel)
            {
                Cursor = Cursors.Default;
                Enabled = true;
                return false;
            }

            // The form's Separator becomes the separator and WriteHeader decides whether a
            // header row is written. The defaults set above apply only if these are never read.
            separator = selection.Separator;
            writeHeader = selection.WriteHeader;
            selected = selection.SelectedItems;
        }

        sfd = new SaveFileDialog();
        sfd.Filter = StringTable.ahu(218869817);
        sfd.Title = StringTable.ahu(218869784);

        if (sfd.ShowDialog(this) != DialogResult.Cancel)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(sfd.FileName))
                {
                    // `info` is reused, first for the header cells and then cleared for each data
                    // row.
                    info = new List<string>();

                    if (writeHeader)
                    {
                        for (int index = 0; index < columns.Count; index++)
                        {
                            if (selected[index])
                            {
                                // The header cells are wrapped on both sides in the same
                                // string-table text used to wrap string cell values.
                                info.Add(StringTable.ahu(218837953) + dataGrid.Columns[columns[index]].HeaderText + StringTable.ahu(218837953));
                            }
                        }
                        sw.WriteLine(string.Join(separator, info));
                    }

                    // Only rows below `AppState.ChannelCount` are exported, not every grid row.
                    // Every value has ',' replaced with '.', so a number shown as 3,5 under a
                    // comma-decimal culture is written as 3.5, and no written value contains a
                    // comma. A null cell makes `ToString` throw, which lands in the catch below.
                    for (int row = 0; row < AppState.ChannelCount; row++)
                    {
                        info.Clear();

                        for (int j = 0; j < columns.Count(); j++)
                        {
                            if (selected[j])
                            {
                                if (dataGrid.Columns[columns[j]].ValueType == typeof(string))
                                {
                                    info.Add(StringTable.ahu(218837953) + dataGrid.Rows[row].Cells[columns[j]].Value.ToString().Replace(',', '.') + StringTable.ahu(218837953));
                                }
                                else
                                {
                                    info.Add(dataGrid.Rows[row].Cells[columns[j]].Value.ToString().Replace(',', '.'));
                                }
                            }
                        }

                        sw.WriteLine(string.Join(separator, info));
                    }
                }
            }
            catch
            {
                // A write failure shows the message, restores the cursor and form and returns
                // false. Rows already written stay in the file.
                MessageBox.Show(this, StringTable.ahu(218869885) + Environment.NewLine + StringTable.ahu(218869937), StringTable.ahu(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Cursor = Cursors.Default;
                Enabled = true;
                return false;
            }
        }

        Cursor = Cursors.Default;
        Enabled = true;

        return true;
    }

    /// <summary>
    /// Shows an info dialog whose detail text depends on `AppState.ExtendedMode`, with listening
    /// paused while it is open. Only OK clears `dataLoaded`, and Cancel leaves it as it was.
    /// </summary>
    void ShowModeDialog(object sender, EventArgs e)
    {
        if (AppState.AutoListen)
        {
            StopListening();
        }

        using (InfoDialog dialog = new InfoDialog(StringTable.ahu(218870048) + Environment.NewLine + StringTable.ahu(218870182)))
        {
            if (AppState.ExtendedMode)
            {
                dialog.SetDetail(StringTable.ahu(218827028));
            }
            else
            {
                dialog.SetDetail(StringTable.ahu(218827082));
            }

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                dataLoaded = false;
            }
        }

        // The mode label is refreshed from AppState.ExtendedMode whatever the dialog result.
        modeStatusLabel.Text = AppState.ExtendedMode ? StringTable.ahu(218854743) : StringTable.ahu(218854721);

        if (AppState.AutoListen)
        {
            StartListening();
        }
    }

    /// <summary>
    /// Shows the options dialog modally and ignores its result. The dialog is disposed explicitly
    /// right after it closes and before the count label and column are refreshed.
    /// </summary>
    void ShowCountDialog(object sender, EventArgs e)
    {
        if (AppState.AutoListen)
        {
            StopListening();
        }

        OptionsDialog dialog = new OptionsDialog();

        dialog.ShowDialog(this);
        dialog.Dispose();

        // The label and the MeasurementCount column are updated from AppState.MeasurementCount whether or not
        // the dialog was confirmed. Every grid row is updated, using dataGrid.RowCount rather than
        // AppState.ChannelCount.
        countStatusLabel.Text = StringTable.ahu(218854846) + AppState.MeasurementCount.ToString();

        if (HasColumn(AppState.ColumnKey.MeasurementCount))
        {
            for (int rowIndex = 0; rowIndex < dataGrid.RowCount; rowIndex++)
            {
                dataGrid.Rows[rowIndex].Cells[columnIndexes[AppState.ColumnKey.MeasurementCount]].Value = AppState.MeasurementCount;
            }
        }

        if (AppState.AutoListen)
        {
            StartListening();
        }
    }
}
