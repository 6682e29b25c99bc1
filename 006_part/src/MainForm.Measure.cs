/*
 * Shows per-channel measurement results in the grid, judges each channel's level against
 * mode-dependent limits, and runs the measure, trim reset, trim read, trim write and settings-file
 * actions. The measure and trim handlers commit any open cell edit, disable the controls with
 * SetControlsEnabled(false), work on the rows whose checkbox is set, and re-enable the controls
 * when done. Measured data lives in records, indexed by row. UpdateRowValues and RefreshRowStates
 * copy it into cells found through columnIndexes. GetRowStatus, GetStatusText and GetPercentText
 * share one gate (a level-check flag plus a process mode past None and Prepared) and one set of
 * thresholds. Trims move between the grid's Trim column and AppState.Channels, and
 * AppState.WriteTrims, ReadTrims and SaveSettings carry them beyond the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

public sealed partial class MainForm : Form {
    /// <summary>
    /// Copies each checked row's record into every value column the grid currently has. Rows whose
    /// checkbox in column 1 is clear are skipped and keep their old cells. When highlight is true,
    /// each cell's style is set before its value: it is shaded when the record under- or
    /// overflowed, and otherwise restored by ApplyCellStyle. Each block tests HasColumn before
    /// indexing columnIndexes, so layouts without a column simply skip it.
    /// </summary>
    void UpdateRowValues(bool highlight) {
        canSearch = true;

        for (int row = 0; row < AppState.ChannelCount; row++) {
            // The checkbox cell must hold a boolean, because unboxing a null Value to bool throws.
            if ((bool)dataGrid.Rows[row].Cells[1].Value) {
                if (HasColumn(AppState.ColumnKey.RawCount)) {
                    if (highlight) {
                        // Underflow and Overflow shade the cell. Otherwise ApplyCellStyle puts
                        // back the column defaults, or grey for an unselected row, which clears
                        // any earlier shading.
                        if (records[row].Underflow || records[row].Overflow) {
                            ShadeRow(row, AppState.ColumnKey.RawCount);
                        } else {
                            ApplyCellStyle(row, columnIndexes[AppState.ColumnKey.RawCount]);
                        }
                    }

                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.RawCount]].Value = records[row].RawCount;

                    // The percent deviation from ReferenceCount is absolute and rounded to two
                    // places. The 100d keeps the division in floating point. Example: RawCount
                    // 52000 and ReferenceCount 50000 give 100 * 2000 / 50000 = 4. A ReferenceCount
                    // of zero or less skips the block, which avoids a division by zero and leaves
                    // the old Deviation text.
                    if (HasColumn(AppState.ColumnKey.Deviation) && AppState.ReferenceCount > 0) {
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Deviation]].Value = Math.Round(Math.Abs(100d * (records[row].RawCount - AppState.ReferenceCount) / AppState.ReferenceCount), 2).ToString(StringTable.Get(218855775)) + StringTable.Get(218835214);
                    }
                }

                if (HasColumn(AppState.ColumnKey.Value)) {
                    if (highlight) {
                        if (records[row].Underflow || records[row].Overflow) {
                            ShadeRow(row, AppState.ColumnKey.Value);
                        } else {
                            ApplyCellStyle(row, columnIndexes[AppState.ColumnKey.Value]);
                        }
                    }

                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Value]].Value = records[row].Value;

                    // Several value blocks write the Deviation column in turn, so when more than
                    // one of their columns is present, the last block that writes it decides what
                    // the cell shows.
                    if (HasColumn(AppState.ColumnKey.Deviation)) {
                        double reference = 0;
                        // The reference is read back from the grid's ReferenceValue cell as text,
                        // so that cell must not be null. Text that does not parse, or a reference
                        // of exactly 0, leaves Deviation unchanged. Example: Value 9.8 and
                        // reference 10 give |100 * -0.2 / 10| = 2.
                        if (double.TryParse(dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReferenceValue]].Value.ToString(), out reference) && reference != 0) {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Deviation]].Value = Math.Round(Math.Abs(100 * (records[row].Value - reference) / reference), 2).ToString(StringTable.Get(218855775)) + StringTable.Get(218835214);
                        }
                    }
                }

                if (HasColumn(AppState.ColumnKey.ValueA)) {
                    if (highlight) {
                        if (records[row].Underflow || records[row].Overflow) {
                            ShadeRow(row, AppState.ColumnKey.ValueA);
                        } else {
                            ApplyCellStyle(row, columnIndexes[AppState.ColumnKey.ValueA]);
                        }
                    }

                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ValueA]].Value = records[row].ValueA;

                    if (HasColumn(AppState.ColumnKey.Deviation)) {
                        // Deviation is first set to the placeholder text and replaced only when
                        // the reference parses and is non-zero. The result here is a signed
                        // difference, not a percentage. For example, ValueA 12.5 against reference
                        // 12 shows 0.5 in the format that follows.
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Deviation]].Value = StringTable.Get(218837641);
                        double reference = 0;

                        if (double.TryParse(dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReferenceA]].Value.ToString(), out reference) && reference != 0) {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Deviation]].Value = (records[row].ValueA - reference).ToString(StringTable.Get(218840693));
                        }
                    }
                }

                if (HasColumn(AppState.ColumnKey.ValueB)) {
                    if (highlight) {
                        if (records[row].Underflow || records[row].Overflow) {
                            ShadeRow(row, AppState.ColumnKey.ValueB);
                        } else {
                            ApplyCellStyle(row, columnIndexes[AppState.ColumnKey.ValueB]);
                        }
                    }

                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ValueB]].Value = records[row].ValueB;

                    if (HasColumn(AppState.ColumnKey.Deviation)) {
                        // ValueB's difference goes to the DeviationB column rather than Deviation,
                        // with the same placeholder-then-difference steps.
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.DeviationB]].Value = StringTable.Get(218837641);
                        double reference = 0;

                        if (double.TryParse(dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReferenceB]].Value.ToString(), out reference) && reference != 0) {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.DeviationB]].Value = (records[row].ValueB - reference).ToString(StringTable.Get(218840693));
                        }
                    }
                }

                if (HasColumn(AppState.ColumnKey.ValueC)) {
                    if (highlight) {
                        if (records[row].Underflow || records[row].Overflow) {
                            ShadeRow(row, AppState.ColumnKey.ValueC);
                        } else {
                            ApplyCellStyle(row, columnIndexes[AppState.ColumnKey.ValueC]);
                        }
                    }

                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ValueC]].Value = records[row].ValueC;

                    if (HasColumn(AppState.ColumnKey.Deviation)) {
                        // ValueC writes to Deviation again, formatted with a different format
                        // string from ValueA and ValueB.
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Deviation]].Value = StringTable.Get(218837641);
                        double reference = 0;

                        if (double.TryParse(dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReferenceC]].Value.ToString(), out reference) && reference != 0) {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Deviation]].Value = (records[row].ValueC - reference).ToString(StringTable.Get(218855850));
                        }
                    }
                }

                if (HasColumn(AppState.ColumnKey.ValueD)) {
                    if (highlight) {
                        if (records[row].Underflow || records[row].Overflow) {
                            ShadeRow(row, AppState.ColumnKey.ValueD);
                        } else {
                            ApplyCellStyle(row, columnIndexes[AppState.ColumnKey.ValueD]);
                        }
                    }

                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ValueD]].Value = records[row].ValueD;

                    if (HasColumn(AppState.ColumnKey.Deviation)) {
                        // ValueD shares the DeviationB column with ValueB, so the later of the two
                        // blocks leaves its text there.
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.DeviationB]].Value = StringTable.Get(218837641);
                        double reference = 0;

                        if (double.TryParse(dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReferenceD]].Value.ToString(), out reference) && reference != 0) {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.DeviationB]].Value = (records[row].ValueD - reference).ToString(StringTable.Get(218855850));
                        }
                    }
                }

                if (HasColumn(AppState.ColumnKey.ValueE)) {
                    if (highlight) {
                        if (records[row].Underflow || records[row].Overflow) {
                            ShadeRow(row, AppState.ColumnKey.ValueE);
                        } else {
                            ApplyCellStyle(row, columnIndexes[AppState.ColumnKey.ValueE]);
                        }
                    }

                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ValueE]].Value = records[row].ValueE;

                    if (HasColumn(AppState.ColumnKey.Deviation)) {
                        // ValueE's difference goes to the DeviationC column.
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.DeviationC]].Value = StringTable.Get(218837641);
                        double reference = 0;

                        if (double.TryParse(dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReferenceE]].Value.ToString(), out reference) && reference != 0) {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.DeviationC]].Value = (records[row].ValueE - reference).ToString(StringTable.Get(218855850));
                        }
                    }
                }

                if (HasColumn(AppState.ColumnKey.ValueF)) {
                    if (highlight) {
                        if (records[row].Underflow || records[row].Overflow) {
                            ShadeRow(row, AppState.ColumnKey.ValueF);
                        } else {
                            ApplyCellStyle(row, columnIndexes[AppState.ColumnKey.ValueF]);
                        }
                    }

                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ValueF]].Value = records[row].ValueF;

                    if (HasColumn(AppState.ColumnKey.Deviation)) {
                        // No placeholder is written first, so when the reference cannot be used,
                        // Deviation keeps whatever an earlier block put there.
                        double reference = 0;

                        if (double.TryParse(dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.ReferenceF]].Value.ToString(), out reference) && reference != 0) {
                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Deviation]].Value = (records[row].ValueF - reference).ToString(StringTable.Get(218855775));
                        }
                    }
                }

                // Level and LevelResult are always styled as a pair. Besides under- and overflow,
                // a Low or High result from GetRowStatus also shades both cells, so a reading can
                // be flagged without any overflow.
                if (HasColumn(AppState.ColumnKey.Level)) {
                    if (highlight) {
                        if (records[row].Underflow || records[row].Overflow) {
                            ShadeRow(row, AppState.ColumnKey.Level);
                            ShadeRow(row, AppState.ColumnKey.LevelResult);
                        } else {
                            AppState.RangeState state = GetRowStatus(row);

                            if (state == AppState.RangeState.Low || state == AppState.RangeState.High) {
                                ShadeRow(row, AppState.ColumnKey.Level);
                                ShadeRow(row, AppState.ColumnKey.LevelResult);
                            } else {
                                ApplyCellStyle(row, columnIndexes[AppState.ColumnKey.Level]);
                                ApplyCellStyle(row, columnIndexes[AppState.ColumnKey.LevelResult]);
                            }
                        }
                    }

                    // The cell texts come from GetPercentText and GetStatusText, which apply the
                    // same gate and limits as GetRowStatus, so the shading and the text agree.
                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Level]].Value = GetPercentText(row);
                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.LevelResult]].Value = GetStatusText(row);
                }
            }
        }
    }

    /// <summary>
    /// Classifies a row's level. The result is NotApplicable unless LevelCheck or
    /// LevelCheckExtended is set and the process mode is past None and Prepared. Underflow and
    /// Overflow win over every threshold. All limits are exclusive: a value equal to a limit is
    /// InRange. Example outside Verify: a LevelPercent of 95 is InRange and 96 is High.
    /// </summary>
    AppState.RangeState GetRowStatus(int row) {
        if (AppState.LevelCheck || AppState.LevelCheckExtended) {
            if (AppState.CurrentProcessMode == AppState.ProcessMode.None || AppState.CurrentProcessMode == AppState.ProcessMode.Prepared) {
                return AppState.RangeState.NotApplicable;
            }

            if (records[row].Underflow) {
                return AppState.RangeState.Low;
            }

            if (records[row].Overflow) {
                return AppState.RangeState.High;
            }

            // A LevelPercent of exactly 0 moves the test to RawCount, whose limits depend on
            // ExtendedMode and on whether the mode is Verify.
            if (records[row].LevelPercent != 0) {
                // Only Verify uses the configurable percent limits. Other active modes use the
                // fixed 20 and 95.
                if (AppState.CurrentProcessMode == AppState.ProcessMode.Verify) {
                    if (records[row].LevelPercent < AppState.MinLevelPercent) {
                        return AppState.RangeState.Low;
                    }

                    if (records[row].LevelPercent > AppState.MaxLevelPercent) {
                        return AppState.RangeState.High;
                    }
                } else {
                    if (records[row].LevelPercent < 20) {
                        return AppState.RangeState.Low;
                    }

                    if (records[row].LevelPercent > 95) {
                        return AppState.RangeState.High;
                    }
                }
            } else if (AppState.ExtendedMode) {
                if (AppState.CurrentProcessMode == AppState.ProcessMode.Verify) {
                    if (records[row].RawCount < 615) {
                        return AppState.RangeState.Low;
                    }

                    if (records[row].RawCount > 98000) {
                        return AppState.RangeState.High;
                    }
                } else {
                    if (records[row].RawCount < 63000) {
                        return AppState.RangeState.Low;
                    }

                    if (records[row].RawCount > 94000) {
                        return AppState.RangeState.High;
                    }
                }
            } else {
                // Without ExtendedMode, Verify takes its lower limit from MinRawCount and keeps
                // 98000 as the upper limit. Other modes use 20000 and 95000.
                if (AppState.CurrentProcessMode == AppState.ProcessMode.Verify) {
                    if (records[row].RawCount < AppState.MinRawCount) {
                        return AppState.RangeState.Low;
                    }

                    if (records[row].RawCount > 98000) {
                        return AppState.RangeState.High;
                    }
                } else {
                    if (records[row].RawCount < 20000) {
                        return AppState.RangeState.Low;
                    }

                    if (records[row].RawCount > 95000) {
                        return AppState.RangeState.High;
                    }
                }
            }

            return AppState.RangeState.InRange;
        }

        return AppState.RangeState.NotApplicable;
    }

    /// <summary>
    /// Gives the display text for a row's level result, following the same branches and limits as
    /// GetRowStatus. Any change to a threshold there must be repeated here. Level check off and an
    /// inactive mode return two different texts.
    /// </summary>
    string GetStatusText(int row) {
        if (AppState.LevelCheck || AppState.LevelCheckExtended) {
            if (AppState.CurrentProcessMode != AppState.ProcessMode.None && AppState.CurrentProcessMode != AppState.ProcessMode.Prepared) {
                // This empty value never reaches the caller. Every path past the overflow checks
                // overwrites it with the in-range text, which the low and high tests may then
                // replace.
                string text = string.Empty;

                if (records[row].Underflow) {
                    return StringTable.Get(218855847);
                }

                if (records[row].Overflow) {
                    return StringTable.Get(218855869);
                }

                text = StringTable.Get(218838722);

                if (records[row].LevelPercent != 0) {
                    if (AppState.CurrentProcessMode == AppState.ProcessMode.Verify) {
                        if (records[row].LevelPercent < AppState.MinLevelPercent) {
                            text = StringTable.Get(218855847);
                        } else if (records[row].LevelPercent > AppState.MaxLevelPercent) {
                            text = StringTable.Get(218855869);
                        }
                    } else {
                        if (records[row].LevelPercent < 20) {
                            text = StringTable.Get(218855847);
                        } else if (records[row].LevelPercent > 95) {
                            text = StringTable.Get(218855869);
                        }
                    }
                } else if (AppState.ExtendedMode) {
                    if (AppState.CurrentProcessMode == AppState.ProcessMode.Verify) {
                        if (records[row].RawCount < 615) {
                            text = StringTable.Get(218855847);
                        } else if (records[row].RawCount > 98000) {
                            text = StringTable.Get(218855869);
                        }
                    } else {
                        if (records[row].RawCount < 63000) {
                            text = StringTable.Get(218855847);
                        } else if (records[row].RawCount > 94000) {
                            text = StringTable.Get(218855869);
                        }
                    }
                } else if (AppState.CurrentProcessMode == AppState.ProcessMode.Verify) {
                    if (records[row].RawCount < AppState.MinRawCount) {
                        text = StringTable.Get(218855847);
                    } else if (records[row].RawCount > 98000) {
                        text = StringTable.Get(218855869);
                    }
                } else {
                    if (records[row].RawCount < 20000) {
                        text = StringTable.Get(218855847);
                    } else if (records[row].RawCount > 95000) {
                        text = StringTable.Get(218855869);
                    }
                }

                return text;
            }

            return StringTable.Get(218837641);
        }

        return StringTable.Get(218855816);
    }

    /// <summary>
    /// Formats LevelPercent for the Level column, with the same gate as GetStatusText. Under
    /// LevelCheckExtended, a value below 1 uses a second format string. The value is capped at 100
    /// before formatting, so 104.3 is shown as 100, and the percent suffix used by Deviation is
    /// appended.
    /// </summary>
    string GetPercentText(int row) {
        if (AppState.LevelCheck || AppState.LevelCheckExtended) {
            if (AppState.CurrentProcessMode != AppState.ProcessMode.None && AppState.CurrentProcessMode != AppState.ProcessMode.Prepared) {
                string format = StringTable.Get(218855814);

                if (AppState.LevelCheckExtended && records[row].LevelPercent < 1) {
                    format = StringTable.Get(218855824);
                }

                return string.Format(format, Math.Min(records[row].LevelPercent, 100f)) + StringTable.Get(218835214);
            }

            return StringTable.Get(218837641);
        }

        return StringTable.Get(218855816);
    }

    /// <summary>
    /// Does a lighter refresh than UpdateRowValues. The RawCount cell is set directly to
    /// highlightColor or white, not through ApplyCellStyle, so an unselected row loses its grey
    /// there. Level cells are only ever shaded here and never restored, so earlier shading stays
    /// until ResetRowFlags or UpdateRowValues(true) clears it.
    /// </summary>
    void RefreshRowStates() {
        canSearch = true;

        for (int row = 0; row < AppState.ChannelCount; row++) {
            if ((bool)dataGrid.Rows[row].Cells[1].Value) {
                if (HasColumn(AppState.ColumnKey.RawCount)) {
                    if (records[row].Underflow || records[row].Overflow) {
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.RawCount]].Style.BackColor = highlightColor;
                    } else {
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.RawCount]].Style.BackColor = Color.White;
                    }

                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.RawCount]].Value = records[row].RawCount;
                }

                if (HasColumn(AppState.ColumnKey.Level)) {
                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Level]].Value = GetPercentText(row);
                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.LevelResult]].Value = GetStatusText(row);

                    AppState.RangeState state = GetRowStatus(row);

                    if (state == AppState.RangeState.High || state == AppState.RangeState.Low) {
                        ShadeRow(row, AppState.ColumnKey.Level);
                        ShadeRow(row, AppState.ColumnKey.LevelResult);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs one measurement over the checked rows. EndEdit commits a pending checkbox click so that
    /// HasSelectedRows sees it. When nothing is selected, a message is shown and control falls
    /// through to the shared cleanup rather than returning, so the controls disabled below are
    /// always re-enabled.
    /// </summary>
    void OnMeasureClick(object sender, EventArgs e) {
        bool[] selected = new bool[AppState.ChannelCount];

        if (dataGrid.IsCurrentCellInEditMode) {
            dataGrid.EndEdit();
        }

        SetControlsEnabled(false);
        canSearch = false;
        Cursor = Cursors.WaitCursor;

        if (!HasSelectedRows()) {
            MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        } else {
            // WaitOne(0) polls the event without blocking. Listening is stopped only while the
            // event is unsignalled.
            if (!stopEvent.WaitOne(0)) {
                StopListening();
            }

            // The mode is reset to None before the run, so GetRowStatus reports NotApplicable
            // until RunStep sets a new mode.
            AppState.CurrentProcessMode = AppState.ProcessMode.None;
            ResetRowFlags();
            dataGrid.ClearSelection();

            // The progress maximum is two plus the number of checked rows. This method itself adds
            // one step after RunStep, and RunStep gets the bar by reference.
            int count = CollectCheckedRows(ref selected);
            progressBar.Value = 0;
            progressBar.Step = 1;
            progressBar.Maximum = 2 + count;
            progressBar.Visible = true;

            // The wait text depends on whether stopEvent is signalled at this point, after
            // listening may have been stopped.
            if (stopEvent.WaitOne(0)) {
                statusLabel.Text = StringTable.Get(218855994);
                ShowBusyOverlay(true, StringTable.Get(218855994), false);
            } else {
                statusLabel.Text = StringTable.Get(218855620);
                ShowBusyOverlay(true, StringTable.Get(218855620), false);
            }

            // UpdateRowValues runs whatever status RunStep returns, so the rows show the records
            // as they stand even after a failed run.
            AppState.RunStatus status = RunStep(ref progressBar);
            UpdateRowValues(true);
            progressBar.PerformStep();

            if (AppState.RunStatus.Ok != status) {
                ShowActionWarning(status);
            } else {
                ShowBusyOverlay(false, string.Empty, false);

                // The idle status text is set only when the range warning was not cancelled.
                if (ShowRangeWarning(AppState.ExtendedMode, false) != DialogResult.Cancel) {
                    statusLabel.Text = StringTable.Get(218855939);
                }
            }
        }

        canSearch = true;
        SetControlsEnabled(true);
        // Reset clears stopEvent for the next run. dataLoaded is set on both the empty-selection
        // and measured paths.
        stopEvent.Reset();
        Cursor = Cursors.Default;
        Enabled = true;
        dataLoaded = true;
        ShowBusyOverlay(false, string.Empty, false);

        if (AppState.AutoListen) {
            StartListening();
        }

        progressBar.Visible = false;
    }

    /// <summary>
    /// Restores a cell's colours from its row's Selected checkbox. Selected rows get the column's
    /// default colours, and unselected rows get grey with light-grey text. The selection colours
    /// are set the same way, so an unselected cell keeps its grey look when selected.
    /// </summary>
    void ApplyCellStyle(int row, int column) {
        bool selected = (bool)dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Selected]].Value;
        dataGrid.Rows[row].Cells[column].Style.BackColor = selected ? dataGrid.Columns[column].DefaultCellStyle.BackColor : Color.Gray;
        dataGrid.Rows[row].Cells[column].Style.ForeColor = selected ? dataGrid.Columns[column].DefaultCellStyle.ForeColor : Color.LightGray;
        dataGrid.Rows[row].Cells[column].Style.SelectionBackColor = selected ? dataGrid.Columns[column].DefaultCellStyle.SelectionBackColor : Color.Gray;
        dataGrid.Rows[row].Cells[column].Style.SelectionForeColor = selected ? dataGrid.Columns[column].DefaultCellStyle.SelectionForeColor : Color.LightGray;
    }

    /// <summary>
    /// Clears flaggedRows and restyles every column that columnIndexes maps, for each channel row.
    /// This wipes all shading and text colouring from earlier runs.
    /// </summary>
    void ResetRowFlags() {
        for (int row = 0; row < AppState.ChannelCount; row++) {
            flaggedRows[row] = false;

            foreach (KeyValuePair<AppState.ColumnKey, int> entry in columnIndexes) {
                ApplyCellStyle(row, entry.Value);
            }
        }
    }

    /// <summary>
    /// Shades a cell by raw column index. Rows at or past ChannelCount, and columns at or past
    /// ColumnCount, are ignored without notice. Invalidate forces a repaint.
    /// </summary>
    void ShadeCell(int row, int column) {
        if (row >= AppState.ChannelCount) {
            return;
        }

        if (column < dataGrid.ColumnCount) {
            dataGrid.Rows[row].Cells[column].Style.BackColor = highlightColor;
            dataGrid.Invalidate();
        }
    }

    /// <summary>
    /// Shades only the one cell of the row that the column key names. The call does nothing for
    /// rows past ChannelCount or keys absent from the current layout.
    /// </summary>
    void ShadeRow(int row, AppState.ColumnKey column) {
        if (row >= AppState.ChannelCount) {
            return;
        }

        if (HasColumn(column)) {
            dataGrid.Rows[row].Cells[columnIndexes[column]].Style.BackColor = highlightColor;
            dataGrid.Invalidate();
        }
    }

    /// <summary>
    /// Sets the named cell's text to dark red. The same bounds checks as ShadeRow apply, and
    /// ResetRowText undoes it.
    /// </summary>
    void ColorRowText(int row, AppState.ColumnKey column) {
        if (row >= AppState.ChannelCount) {
            return;
        }

        if (HasColumn(column)) {
            dataGrid.Rows[row].Cells[columnIndexes[column]].Style.ForeColor = Color.DarkRed;
            dataGrid.Invalidate();
        }
    }

    /// <summary>
    /// Puts back the column's default text colour and leaves the background alone.
    /// </summary>
    void ResetRowText(int row, AppState.ColumnKey column) {
        if (row >= AppState.ChannelCount) {
            return;
        }

        if (HasColumn(column)) {
            dataGrid.Rows[row].Cells[columnIndexes[column]].Style.ForeColor = dataGrid.Columns[columnIndexes[column]].DefaultCellStyle.ForeColor;
            dataGrid.Invalidate();
        }
    }

    /// <summary>
    /// Switches every toolbar and group box at once. Enabling also hides the progress bar and
    /// restores the idle status text.
    /// </summary>
    void SetControlsEnabled(bool enabled) {
        mainToolStrip.Enabled = enabled;
        dataGrid.Enabled = enabled;
        connectionGroup.Enabled = enabled;
        optionsGroup.Enabled = enabled;
        filterGroup.Enabled = enabled;
        limitsGroup.Enabled = enabled;
        outputGroup.Enabled = enabled;
        actionsGroup.Enabled = enabled;
        advancedGroup.Enabled = enabled;

        if (enabled) {
            progressBar.Visible = false;
        }

        if (enabled) {
            statusLabel.Text = StringTable.Get(218855939);
        }
    }

    /// <summary>
    /// Sets every checked channel's trim back to 100 and writes the trims to the device. The checks
    /// for a selection, the firmware version and the user's confirmation all return before any
    /// control is disabled, so nothing needs restoring on those paths.
    /// </summary>
    void OnResetTrimsClick(object sender, EventArgs e) {
        int row;
        bool[] selected = new bool[AppState.ChannelCount];

        if (dataGrid.IsCurrentCellInEditMode) {
            dataGrid.EndEdit();
        }

        if (!HasSelectedRows()) {
            MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }

        // A FirmwareVersion of -1 skips the check, as does SkipVersionCheck. Only a known version
        // below MinimumFirmwareVersion blocks the reset.
        if (!AppState.SkipVersionCheck && AppState.FirmwareVersion != -1 && AppState.FirmwareVersion < AppState.MinimumFirmwareVersion) {
            MessageBox.Show(this, StringTable.Get(218856041) + Environment.NewLine + StringTable.Get(218856112), StringTable.Get(218856186), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }

        if (DialogResult.Yes != MessageBox.Show(this, StringTable.Get(218856135), StringTable.Get(218856205), MessageBoxButtons.YesNo, MessageBoxIcon.Question)) {
            return;
        }

        SetControlsEnabled(false);
        Cursor = Cursors.WaitCursor;
        int count = CollectCheckedRows(ref selected);
        AppState.CurrentProcessMode = AppState.ProcessMode.None;
        ResetRowFlags();
        progressBar.Value = 0;
        progressBar.Step = 1;
        progressBar.Maximum = 1 + count;
        progressBar.Visible = true;
        statusLabel.Text = StringTable.Get(218856208);

        for (row = 0; row < AppState.ChannelCount; row++) {
            if (selected[row]) {
                // The grid cell and AppState.Channels are both set to 100. HighlightOutOfRange
                // runs after that because it reads Channels, not the cell. Since 100 lies inside
                // 50 to 200, a selected row turns white.
                dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Trim]].Value = 100;
                AppState.Channels[row].Trim = 100;
                HighlightOutOfRange(row);
                dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.TrimState]].Value = passIcon.Image;
                dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Deviation]].Value = StringTable.Get(218837641);
            }
        }

        // The Deviation column is hidden once before the write and again after it, each time
        // followed by UpdateFormWidth to fit the form to the visible columns.
        dataGrid.Columns[columnIndexes[AppState.ColumnKey.Deviation]].Visible = false;
        UpdateFormWidth();
        progressBar.PerformStep();

        // With AutoListen on, listening is stopped around WriteTrims and started again after the
        // message box.
        if (AppState.AutoListen) {
            StopListening();
        }

        AppState.WriteTrims(this, ref progressBar, selected);
        AppState.SaveSettings(ref AppState.Settings, AppState.SettingsPath);
        dataGrid.Columns[columnIndexes[AppState.ColumnKey.Deviation]].Visible = false;
        UpdateFormWidth();
        // ClearRowData zeroes the records, and UpdateRowValues(true) then pushes those zeros and
        // default styles into every checked row, so no old measurement stays next to the new
        // trims.
        ClearRowData();
        UpdateRowValues(true);
        progressBar.PerformStep();
        // Clearing dataLoaded, isDirty and hasUnwrittenChanges marks the grid as matching the
        // device, with no measurement loaded.
        dataLoaded = false;
        isDirty = false;
        hasUnwrittenChanges = false;
        MessageBox.Show(this, StringTable.Get(218856313), StringTable.Get(218856274), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

        if (AppState.AutoListen) {
            StartListening();
        }

        ShowBusyOverlay(false, string.Empty, false);
        SetControlsEnabled(true);
        Cursor = Cursors.Default;
        Enabled = true;
        progressBar.Visible = false;
    }

    /// <summary>
    /// Zeroes every measurement field of each record and sets the mode to None, so the level
    /// helpers report NotApplicable afterwards. Only the records change; the grid keeps its cells
    /// until UpdateRowValues runs.
    /// </summary>
    void ClearRowData() {
        AppState.CurrentProcessMode = AppState.ProcessMode.None;

        for (int row = 0; row < AppState.ChannelCount; row++) {
            records[row].Overflow = false;
            records[row].Underflow = false;
            records[row].RawCount = 0;
            records[row].Gain = 0;
            records[row].Samples = 0;
            records[row].RawA = 0;
            records[row].RawB = 0;
            records[row].RawC = 0;
            records[row].ValueF = 0;
            records[row].ValueA = 0;
            records[row].ValueB = 0;
            records[row].ValueC = 0;
            records[row].ValueD = 0;
            records[row].ValueE = 0;
            records[row].LevelPercent = 0;
            records[row].Value = 0;
        }
    }

    /// <summary>
    /// Reads the trims of the checked channels from the device into AppState.Channels. Here the
    /// controls are disabled before EndEdit, unlike the other handlers.
    /// </summary>
    void OnReadTrimsClick(object sender, EventArgs e) {
        bool[] selected = new bool[AppState.ChannelCount];
        SetControlsEnabled(false);
        Cursor = Cursors.WaitCursor;

        if (dataGrid.IsCurrentCellInEditMode) {
            dataGrid.EndEdit();
        }

        int count = CollectCheckedRows(ref selected);
        progressBar.Value = 0;
        progressBar.Step = 1;
        progressBar.Maximum = 1 + count;
        progressBar.Visible = true;
        statusLabel.Text = StringTable.Get(218856355);

        // The grid is updated only when ReadTrims returns true. A trim of exactly 100 gets the
        // pass icon and any other value the fail icon. Either way, the change flags are cleared
        // and the message is shown.
        if (AppState.ReadTrims(this, ref progressBar, selected)) {
            for (int row = 0; row < AppState.ChannelCount; row++) {
                if (selected[row]) {
                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Trim]].Value = AppState.Channels[row].Trim;
                    HighlightOutOfRange(row);

                    if (AppState.Channels[row].Trim == 100) {
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.TrimState]].Value = passIcon.Image;
                    } else {
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.TrimState]].Value = failIcon.Image;
                    }

                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Deviation]].Value = StringTable.Get(218837641);
                }
            }
        }

        progressBar.PerformStep();
        hasUnwrittenChanges = false;
        isDirty = false;
        // SetControlsEnabled(true) also hides the progress bar, which is why this handler has no
        // separate call for it.
        SetControlsEnabled(true);
        Cursor = Cursors.Default;
        MessageBox.Show(this, StringTable.Get(218856330), StringTable.Get(218856416), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    void OnWriteTrimsClick(object sender, EventArgs e) {
        int row;
        int check;
        int rest;
        bool[] selected = new bool[AppState.ChannelCount];

        if (dataGrid.IsCurrentCellInEditMode) {
            dataGrid.EndEdit();
        }

        SetControlsEnabled(false);
        Cursor = Cursors.WaitCursor;
        int count = CollectCheckedRows(ref selected);
        progressBar.Value = 0;
        progressBar.Step = 1;
        progressBar.Maximum = 2 + count;
        progressBar.Visible = true;
        bool valid = true;

        // Every checked trim must lie between 1 and 255 inclusive. The first failure shows a
        // single warning and nothing is written. Text that is no whole number counts as 0.
        for (check = 0; check < AppState.ChannelCount; check++) {
            if (selected[check]) {
                int trim;
                Int32.TryParse(Convert.ToString(dataGrid.Rows[check].Cells[columnIndexes[AppState.ColumnKey.Trim]].Value), out trim);

                if (trim < 1 || trim > 255) {
                    MessageBox.Show(this, StringTable.Get(218856447), StringTable.Get(218856499), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    valid = false;
                    break;
                }
            }
        }

        // Channels from ChannelCount up to MaxChannels are set to 100 in AppState.Channels before
        // the selected trims are copied in.
        if (valid) {
            if (AppState.ChannelCount < AppState.MaxChannels) {
                for (rest = AppState.ChannelCount; rest < AppState.MaxChannels; rest++) {
                    AppState.Channels[rest].Trim = 100;
                }
            }

            progressBar.PerformStep();

            if (AppState.AutoListen) {
                StopListening();
            }

            statusLabel.Text = StringTable.Get(218856454);

            for (row = 0; row < AppState.ChannelCount; row++) {
                if (selected[row]) {
                    // The Trim cells were checked above to hold whole numbers from 1 to 255, so
                    // this conversion works on text that passed that check. The pass icon again
                    // marks exactly 100.
                    AppState.Channels[row].Trim = Convert.ToInt32(dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Trim]].Value);

                    if (AppState.Channels[row].Trim == 100) {
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.TrimState]].Value = passIcon.Image;
                    } else {
                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.TrimState]].Value = failIcon.Image;
                    }
                }
            }

            progressBar.PerformStep();
            // The trims are written, and then the settings are saved, before the success message
            // appears and hasUnwrittenChanges is cleared.
            AppState.WriteTrims(this, ref progressBar, selected);
            AppState.SaveSettings(ref AppState.Settings, AppState.SettingsPath);
            MessageBox.Show(this, StringTable.Get(218856552), StringTable.Get(218856416), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            hasUnwrittenChanges = false;
        }

        // Listening is started again on both the valid and invalid paths when AutoListen is set.
        if (AppState.AutoListen) {
            StartListening();
        }

        SetControlsEnabled(true);
        ShowBusyOverlay(false, string.Empty, false);
        Cursor = Cursors.Default;
        Enabled = true;
        progressBar.Visible = false;
    }

    /// <summary>
    /// Loads a settings file of key/value lines. The first line is read before the loop, and each
    /// pass handles the current line before reading the next. Keys are compared after trimming, and
    /// unknown keys are skipped. The early return after a declined version prompt still disposes
    /// the reader through the using block.
    /// </summary>
    void OnLoadSettingsClick(object sender, EventArgs e) {
        string line;
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Filter = StringTable.Get(218856517);
        dialog.Title = StringTable.Get(218856624);

        if (dialog.ShowDialog(this) == DialogResult.Cancel) {
            return;
        }

        if (!File.Exists(dialog.FileName)) {
            MessageBox.Show(this, StringTable.Get(218856593) + dialog.FileName + StringTable.Get(218856678), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        try {
            using (StreamReader reader = new StreamReader(dialog.FileName)) {
                line = reader.ReadLine();

                while (!reader.EndOfStream) {
                    line = line.Trim();
                    int number;
                    string key = AppState.GetField(line, 0).Trim();
                    string value = AppState.GetField(line, 1).Trim();

                    if (key == StringTable.Get(218856649)) {
                        // A version other than AppState.Version asks the user, and answering No
                        // stops the load. Settings applied from earlier lines stay in effect.
                        if (value != AppState.Version && DialogResult.No == MessageBox.Show(this, StringTable.Get(218856646) + Environment.NewLine + StringTable.Get(218856713), StringTable.Get(218856806), MessageBoxButtons.YesNo, MessageBoxIcon.Question)) {
                            return;
                        }
                    } else if (key == StringTable.Get(218856771)) {
                        if (Int32.TryParse(value, out number)) {
                            // Setting SelectedIndex to a number outside the combo's items throws.
                            // The catch below turns that into the general load-failure message.
                            sourceCombo.SelectedIndex = number;
                        }
                    } else if (key == StringTable.Get(218856799)) {
                        if (Int32.TryParse(value, out number)) {
                            AppState.TargetLevel = number;
                        }
                    } else if (key == StringTable.Get(218856877)) {
                        if (Int32.TryParse(value, out number)) {
                            AppState.ReferenceCount = number;
                        }
                    } else if (key == StringTable.Get(218856883)) {
                        // The value gives how many trim lines follow. At most ChannelCount of them
                        // are read, and each goes into the next row in order. An empty line still
                        // uses up a row number but leaves that row's cell unchanged. Example: a
                        // value of 10 with 8 channels reads 8 lines, and the remaining lines are
                        // then handled as key lines.
                        int rows;

                        if (Int32.TryParse(value, out rows)) {
                            for (number = 0; number < rows && number < AppState.ChannelCount; number++) {
                                if (!reader.EndOfStream) {
                                    line = reader.ReadLine();

                                    if (line.Length > 0) {
                                        // The trim text is stored in the cell as it stands,
                                        // without parsing or range checking. HighlightOutOfRange
                                        // then judges AppState.Channels[number].Trim, which this
                                        // loop does not change.
                                        dataGrid.Rows[number].Cells[columnIndexes[AppState.ColumnKey.Trim]].Value = line;
                                        HighlightOutOfRange(number);
                                    }
                                }
                            }
                        }
                    }

                    if (!reader.EndOfStream) {
                        line = reader.ReadLine();
                    }
                }
            }
        } catch {
            MessageBox.Show(this, StringTable.Get(218856834) + Environment.NewLine + StringTable.Get(218838925), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// Writes the settings in the order the loader reads them: version, source index, target level,
    /// reference count, channel count, and then one Trim cell per line for each channel.
    /// StreamWriter creates or overwrites the chosen file.
    /// </summary>
    void OnSaveSettingsClick(object sender, EventArgs e) {
        SaveFileDialog dialog = new SaveFileDialog();
        dialog.Filter = StringTable.Get(218856922);
        dialog.Title = StringTable.Get(218857008);

        if (dialog.ShowDialog(this) == DialogResult.Cancel) {
            return;
        }

        try {
            using (StreamWriter writer = new StreamWriter(dialog.FileName)) {
                writer.WriteLine(StringTable.Get(218856977) + AppState.Version);
                writer.WriteLine(StringTable.Get(218857071) + sourceCombo.SelectedIndex.ToString());
                writer.WriteLine(StringTable.Get(218857080) + AppState.TargetLevel.ToString());
                writer.WriteLine(StringTable.Get(218857039) + AppState.ReferenceCount.ToString());
                writer.WriteLine(StringTable.Get(218857042) + AppState.ChannelCount.ToString());

                for (int row = 0; row < AppState.ChannelCount; row++) {
                    // A Trim cell whose Value is null throws here. The catch shows the warning,
                    // and the lines already written stay in the file.
                    writer.WriteLine(dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Trim]].Value.ToString());
                }
            }
        } catch {
            MessageBox.Show(this, StringTable.Get(218857122) + Environment.NewLine + StringTable.Get(218838925), StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// Colours the Trim cell from the stored trim in AppState.Channels, not from the cell text.
    /// Only selected rows are touched. The range is exclusive: 50 and 200 are highlighted, while 51
    /// and 199 are white.
    /// </summary>
    void HighlightOutOfRange(int row) {
        if ((bool)dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Selected]].Value) {
            if (AppState.Channels[row].Trim > 50 && AppState.Channels[row].Trim < 200) {
                dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Trim]].Style.BackColor = Color.White;
            } else {
                dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.Trim]].Style.BackColor = highlightColor;
            }
        }
    }

    /// <summary>
    /// Returns true at the first row whose checkbox in column 1 is set, and false when no row is
    /// checked or ChannelCount is 0.
    /// </summary>
    bool HasSelectedRows() {
        for (int row = 0; row < AppState.ChannelCount; row++) {
            if ((bool)dataGrid.Rows[row].Cells[1].Value) {
                return true;
            }
        }

        return false;
    }
}
