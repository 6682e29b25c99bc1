public sealed partial class MainForm : System.Windows.Forms.Form {
	        /// <summary>
	        /// Runs a three-phase sequence on the checked grid rows. It first checks that rows are
	        /// checked, that enough devices are present, that the source selection is at index 0 or
	        /// below, and that the confirm box is ticked. It then collects one set of A/B/C
	        /// readings per phase. Finally it writes, per selected row, the grid setpoints and the
	        /// matching phase readings to the device. Any failed device command or non-Ok run
	        /// status sets FailIcon and returns early. The finally block restores the UI on every
	        /// exit taken inside the try.
	        /// </summary>
	        void RunCalculation() {
            string command;
            int row;
            double value;
            int index, phase, part;
            string[]  phaseNames;
            int[]  columnsA, columnsB, columnsC, selectedRows;
            bool  hasZero;
            AppState.RunStatus  status;
            string selectCommand, phaseList;
            int selectedCount;
            double[]  firstA, firstB, firstC, secondA, secondB, secondC, thirdA, thirdB, thirdC;
            string reply=string.Empty;
            // Each array holds three grid column indexes for one group, one per phase or part (0,
            // 1, 2). Later loops use columnsX[part] to pick the setpoint cell for that phase.
            columnsA=new[]{ columnIndexes[AppState.ColumnKey.SetpointA1], columnIndexes[AppState.ColumnKey.SetpointA2], columnIndexes[AppState.ColumnKey.SetpointA3] };
            columnsB=new[]{ columnIndexes[AppState.ColumnKey.SetpointB1], columnIndexes[AppState.ColumnKey.SetpointB2], columnIndexes[AppState.ColumnKey.SetpointB3] };
            columnsC=new[]{ columnIndexes[AppState.ColumnKey.SetpointC1], columnIndexes[AppState.ColumnKey.SetpointC2], columnIndexes[AppState.ColumnKey.SetpointC3] };
            AppState.Log(StringTable.Get(218841109));
            // Commits any pending cell edit so the parse loop below reads the value the user just
            // typed, not the previous committed value.
            if (dataGrid.IsCurrentCellInEditMode) dataGrid.EndEdit();
            // These four guard returns come before the try, so the finally block does not run for
            // them. Nothing has been disabled or changed yet at this point, so there is nothing to
            // restore.
            if (!HasSelectedRows()) {
                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return ;
            }
            if (AppState.DeviceCount<AppState.RequiredDeviceCount) {
                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218856041)+System.Environment.NewLine+StringTable.Get(218856112), StringTable.Get(218856186), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return ;
            }
            // Only SelectedIndex 0, or -1 when nothing is selected, passes this check. Any later
            // source entry blocks the run.
            if (sourceCombo.SelectedIndex>0) {
                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218841153)+System.Environment.NewLine+StringTable.Get(218841230), StringTable.Get(218841311), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return ;
            }
            if (confirmCheckBox.Checked==false) {
                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218841381)+System.Environment.NewLine+StringTable.Get(218841230), StringTable.Get(218841311), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return ;
            }
            try {
                primaryActionIcon.Image=ResourceBitmaps.RunningIcon();
                // Hides all nine result columns before the run, so results from an earlier run are
                // not shown next to new input.
                dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultB1]].Visible=false;
                dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultC1]].Visible=false;
                dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultA1]].Visible=false;
                dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultB2]].Visible=false;
                dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultC2]].Visible=false;
                dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultA2]].Visible=false;
                dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultB3]].Visible=false;
                dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultC3]].Visible=false;
                dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultA3]].Visible=false;
                dataGrid.ClearSelection();
                // Controls stay disabled until the finally block re-enables them. This holds even
                // on the early return after the zero check.
                SetControlsEnabled(false);
                this.Cursor= System.Windows.Forms.Cursors.WaitCursor;
                // selectedRows holds 1-based row numbers. That is why the loops below test
                // Contains with row (starting at 1) or with index+1.
                selectedRows=GetCheckedRowNumbers();
                selectedCount=selectedRows.Length;
                // Clears row flags before the zero check below shades cells. Shading from an
                // earlier attempt therefore does not linger alongside the new marks.
                ResetRowFlags();
                hasZero=false;
                // Scans every selected row and all nine setpoint cells (three parts across groups
                // A, B and C). It marks each cell that is zero or cannot be parsed, instead of
                // stopping at the first bad one, so the user sees every problem at once.
                for (row=1; row<=AppState.ChannelCount; ++row) {
                    if (System.Linq.Enumerable.Contains(selectedRows, row)) {
                        for (part=0; part<3; ++part) {
                            // A failed TryParse is forced to 0. An unparsable cell is therefore
                            // treated exactly like a zero and gets shaded. NormalizeDecimal is
                            // applied first so the text can be parsed.
                            if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsA[part]].Value.ToString()), out value)) value=0;
                            if (value==0) {
                                hasZero=true;
                                ShadeCell(row-1, columnsA[part]);
                            }
                            if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsB[part]].Value.ToString()), out value)) value=0;
                            if (value==0) {
                                hasZero=true;
                                ShadeCell(row-1, columnsB[part]);
                            }
                            if (!double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsC[part]].Value.ToString()), out value)) value=0;
                            if (value==0) {
                                hasZero=true;
                                ShadeCell(row-1, columnsC[part]);
                            }
                        }
                    }
                }
                // Aborts before any device command is sent. Nothing reaches the device unless all
                // selected setpoints are non-zero numbers.
                if (hasZero) {
                    System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218841452), StringTable.Get(218841483), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return ;
                }
                progressBar.Value=0;
                // With n selected rows the maximum is 3*(2+n)+5n+2. For n = 2 that is 3*4+10+2 =
                // 24. This method itself steps twice per phase, four times per selected row and
                // once per skipped row in the write loop, and once more at the end. The bar is
                // also passed by reference to RunSteps and ExecuteActions.
                progressBar.Maximum=3*(2+selectedCount)+5*selectedCount+2;
                progressBar.Visible=true;
                progressBar.Step=1;
                // The run proceeds on any result except Cancel. With OKCancel buttons, closing the
                // dialog also returns Cancel, so closing it skips the run and goes straight to the
                // finally block.
                if (System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218841495)+System.Environment.NewLine+StringTable.Get(218841586)+System.Environment.NewLine+StringTable.Get(218841615)+System.Environment.NewLine+StringTable.Get(218841769), StringTable.Get(218841781), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.None)!=System.Windows.Forms.DialogResult.Cancel) {
                    // Prepares each selected channel with two device commands before any
                    // measurement. A failure on either one stops the whole run for all channels.
                    for (index=0; index<AppState.ChannelCount; ++index) {
                        if (!System.Linq.Enumerable.Contains(selectedRows, index+1)) continue;
                        // The channel number is 1-based (index+1) and formatted with a format
                        // string from the string table. The reply timeout is 5000 ms.
                        if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218841759)+(index + 1).ToString(StringTable.Get(218837633)), ref reply, 5000)) {
                            System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218841826), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            primaryActionIcon.Image = ResourceBitmaps.FailIcon();
                            return;
                        }
                        selectCommand=string.Empty;
                        // The second command differs only in how the channel number is formatted:
                        // one format string is used when LongChannelFormat is set, another
                        // otherwise. Prefix and suffix are the same in both cases.
                        if (AppState.LongChannelFormat) selectCommand=StringTable.Get(218852882)+(index + 1).ToString(StringTable.Get(218840271))+StringTable.Get(218852966);
                         else  selectCommand=StringTable.Get(218852882)+(index + 1).ToString(StringTable.Get(218837633))+StringTable.Get(218852966);
                        // This command gets a much shorter reply timeout of 300 ms than the first
                        // one.
                        if (!AppState.SendCommand(ref AppState.Device, selectCommand, ref reply, 300)) {
                            System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218852980), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            primaryActionIcon.Image = ResourceBitmaps.FailIcon();
                            return;
                        }
                        // Resets the channel scale to 1 only after both commands succeed. A
                        // channel whose commands failed keeps its old scale, since the method
                        // returns first.
                        AppState.Channels[index].Scale=1d;
                        dataGrid.Rows[index].Cells[columnIndexes[AppState.ColumnKey.StatusB]].Value=StringTable.Get(218837641);
                        dataGrid.Rows[index].Cells[columnIndexes[AppState.ColumnKey.StatusC]].Value=StringTable.Get(218837641);
                        dataGrid.Rows[index].Cells[columnIndexes[AppState.ColumnKey.StatusA]].Value=StringTable.Get(218837641);
                    }
                    // Each array is sized ChannelCount and indexed by 0-based row. first*, second*
                    // and third* hold the A/B/C readings from phases 0, 1 and 2 respectively.
                    firstA=new double[AppState.ChannelCount];
                    firstB=new double[AppState.ChannelCount];
                    firstC=new double[AppState.ChannelCount];
                    secondA=new double[AppState.ChannelCount];
                    secondB=new double[AppState.ChannelCount];
                    secondC=new double[AppState.ChannelCount];
                    thirdA=new double[AppState.ChannelCount];
                    thirdB=new double[AppState.ChannelCount];
                    thirdC=new double[AppState.ChannelCount];
                    phaseNames=new[]{ StringTable.Get(218854070), StringTable.Get(218854028), StringTable.Get(218854040) };
                    // Runs one measurement per phase. Phase i fills the i-th set of arrays, and
                    // the write loop later pairs that set with setpoint column columnsX[i].
                    for (phase=0; phase<3; ++phase) {
                        // In local mode the user confirms each phase in a dialog. In remote mode
                        // the code waits for an external signal instead.
                        if (!AppState.RemoteMode) {
                            phaseList=string.Empty;
                            foreach (string name in phaseNames) {
                                // Builds the phase list, marking the current phase with a
                                // different suffix from the others. Names are compared by string
                                // value, so two equal names in phaseNames would both be marked as
                                // current.
                                phaseList+=(name==phaseNames[phase] ? System.Environment.NewLine+StringTable.Get(218841892)+name+StringTable.Get(218841865) : System.Environment.NewLine+StringTable.Get(218841892)+name+StringTable.Get(218841917));
                            }
                            if (System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218847451)+phaseNames[phase]+StringTable.Get(218841860)+System.Environment.NewLine+StringTable.Get(218841876)+phaseList, phaseNames[phase]+StringTable.Get(218841924)+System.Environment.NewLine+StringTable.Get(218841936), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk)==System.Windows.Forms.DialogResult.Cancel) {
                                primaryActionIcon.Image = ResourceBitmaps.FailIcon();
                                return;
                            }
                            // Blocks the UI thread for 2000 ms after the user confirms, before the
                            // measurement starts.
                            System.Threading.Thread.Sleep(2000);
                        }
                         else  {
                            // ackPending is set together with a busy overlay. The overlay's third
                            // argument is true here, whereas the local path below passes false.
                            ackPending=true;
                            ShowBusyOverlay(true, StringTable.Get(218847451)+phaseNames[phase]+StringTable.Get(218841988), true);
                            statusLabel.Text=StringTable.Get(218849696);
                        }
                        // First of the two progress steps this method performs per phase. The
                        // other comes after the readings are copied.
                        progressBar.PerformStep();
                        if (!AppState.RemoteMode) {
                            statusLabel.Text=StringTable.Get(218855620);
                            ShowBusyOverlay(true, StringTable.Get(218855620), false);
                            // Runs only the Measure and ReadResults steps for the selected rows.
                            // Their readings are written to the records field through the out
                            // parameter, which the copy loop below reads.
                            status=AppState.RunSteps(this, ref progressBar, selectedRows, 0, false, true, 0, new[]{ AppState.ActionStep.Measure, AppState.ActionStep.ReadResults }, out records);
                        }
                         else  {
                            // Remote path: starts listening, clears any earlier cancel request,
                            // and resets stopEvent so an earlier signal cannot end this wait at
                            // once.
                            ackPending=true;
                            StartListening();
                            cancelRequested=false;
                            stopEvent.Reset();
                            while (!stopEvent.WaitOne(5)&&!cancelRequested) System.Windows.Forms.Application.DoEvents();
                            // A cancel here sets FailIcon and returns. The finally block then
                            // calls StartListening again, because RemoteMode is still true.
                            if (cancelRequested) {
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            ShowBusyOverlay(false, string.Empty, false);
                            // Once the external signal arrives, the actions run through
                            // ExecuteActions instead of RunSteps. The status it returns goes
                            // through the same check below.
                            status=ExecuteActions(ref progressBar);
                        }
                        // Any status other than Ok refreshes the row states, shows a warning for
                        // that status, and stops the run. Phases not yet measured keep zeros in
                        // their arrays.
                        if (status!=AppState.RunStatus.Ok) {
                            RefreshRowStates();
                            ShowActionWarning(status);
                            primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                            return;
                        }
                        // Refreshes the grid from the new readings before they are copied, so the
                        // user sees each phase's values as it finishes.
                        UpdateRowValues(true);
                        // Copies readings for every channel, selected or not. Only the selected
                        // rows' entries are used later in the write loop.
                        for (row=0; row<AppState.ChannelCount; ++row) {
                            if (phase==0) {
                                firstA[row]=records[row].ValueA;
                                firstB[row]=records[row].ValueB;
                                firstC[row]=records[row].ValueC;
                            }
                             else if (phase==1) {
                                secondA[row]=records[row].ValueA;
                                secondB[row]=records[row].ValueB;
                                secondC[row]=records[row].ValueC;
                            }
                             else if (phase==2) {
                                thirdA[row]=records[row].ValueA;
                                thirdB[row]=records[row].ValueB;
                                thirdC[row]=records[row].ValueC;
                            }
                        }
                        progressBar.PerformStep();
                    }
                    // Stops listening once all three phases have been collected, before the final
                    // confirmation and the device writes.
                    if (AppState.RemoteMode) StopListening();
                    // Cancel only sets FailIcon and does not return. Control falls to the end of
                    // the try, and the finally block restores the UI. Nothing from the phase
                    // readings is written to the device.
                    if (System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842099), StringTable.Get(218842159), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation)==System.Windows.Forms.DialogResult.Cancel) {
                        primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                    }
                     else  {
                        // Writes per row in a fixed order: phase 0 setpoints, phase 0 readings,
                        // phase 1 setpoints, phase 1 readings, phase 2 setpoints, phase 2
                        // readings, then one closing command. Unselected rows still take one
                        // progress step, so the bar reaches its total regardless of which rows
                        // were chosen.
                        for (row=1; row<=AppState.ChannelCount; ++row) {
                            if (!System.Linq.Enumerable.Contains(selectedRows, row)) {
                                progressBar.PerformStep();
                                continue;
                            }
                            ShowBusyOverlay(true, StringTable.Get(218842161)+row.ToString()+StringTable.Get(218830810), false);
                            statusLabel.Text=StringTable.Get(218842142);
                            value=0;
                            // The TryParse result is not checked here. The earlier scan already
                            // aborted the run if any selected setpoint cell failed to parse or was
                            // zero.
                            double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsA[0]].Value.ToString()), out value);
                            // Builds prefix + 1-based row number + value. Any comma in the
                            // formatted number is replaced by '.', so the device gets a point
                            // decimal separator whatever the current culture.
                            command=StringTable.Get(218842228)+row.ToString(StringTable.Get(218837633))+value.ToString(StringTable.Get(218847703)).Replace(',', '.');
                            // Phase 0 writes use a 1000 ms reply timeout. Each failure shows the
                            // exact command that failed and ends the run, leaving earlier writes
                            // on the device as they are.
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 1000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            value=0;
                            double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsB[0]].Value.ToString()), out value);
                            command=StringTable.Get(218842252)+row.ToString(StringTable.Get(218837633))+value.ToString(StringTable.Get(218847703)).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 1000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            value=0;
                            double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsC[0]].Value.ToString()), out value);
                            // The C setpoint is formatted with string.Format and a different
                            // format entry than the A and B writes above use. The comma-to-point
                            // replacement is still applied.
                            command=StringTable.Get(218842268)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), value).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 1000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            statusLabel.Text=StringTable.Get(218842356)+row.ToString()+StringTable.Get(218849660);
                            // Sends the phase 0 reading for group A of this row. firstA is
                            // 0-based, hence row-1.
                            command=StringTable.Get(218842431)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), firstA[row-1]).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 1000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            command=StringTable.Get(218842377)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), firstB[row-1]).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 1000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            command=StringTable.Get(218842395)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), firstC[row-1]).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 1000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            // First of the four progress steps per selected row: one after each
                            // phase's six writes and one after the closing command.
                            progressBar.PerformStep();
                            statusLabel.Text=StringTable.Get(218842389)+row.ToString()+StringTable.Get(218849660);
                            value=0;
                            double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsA[1]].Value.ToString()), out value);
                            command=StringTable.Get(218842458)+row.ToString(StringTable.Get(218837633))+value.ToString(StringTable.Get(218847703)).Replace(',', '.');
                            // Phase 1 and phase 2 writes wait up to 30000 ms for a reply, compared
                            // with 1000 ms for phase 0.
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            value=0;
                            double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsB[1]].Value.ToString()), out value);
                            command=StringTable.Get(218842536)+row.ToString(StringTable.Get(218837633))+value.ToString(StringTable.Get(218847703)).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            value=0;
                            double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsC[1]].Value.ToString()), out value);
                            command=StringTable.Get(218842558)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), value).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            statusLabel.Text=StringTable.Get(218842498)+row.ToString()+StringTable.Get(218849660);
                            // Pairs the phase 1 readings (second*) with the phase 1 setpoints just
                            // written from columnsX[1].
                            command=StringTable.Get(218842571)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), secondA[row-1]).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            command=StringTable.Get(218842587)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), secondB[row-1]).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            command=StringTable.Get(218842667)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), secondC[row-1]).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            progressBar.PerformStep();
                            statusLabel.Text=StringTable.Get(218842683)+row.ToString()+StringTable.Get(218849660);
                            value=0;
                            double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsA[2]].Value.ToString()), out value);
                            // Phase 2 setpoints come from columnsX[2] and are paired below with
                            // the third* readings.
                            command=StringTable.Get(218842731)+row.ToString(StringTable.Get(218837633))+value.ToString(StringTable.Get(218847703)).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            value=0;
                            double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsB[2]].Value.ToString()), out value);
                            command=StringTable.Get(218842744)+row.ToString(StringTable.Get(218837633))+value.ToString(StringTable.Get(218847703)).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            value=0;
                            double.TryParse(AppState.NormalizeDecimal(dataGrid.Rows[row-1].Cells[columnsC[2]].Value.ToString()), out value);
                            command=StringTable.Get(218842697)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), value).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            statusLabel.Text=StringTable.Get(218842716)+row.ToString()+StringTable.Get(218849660);
                            // Sends the phase 2 readings for this row in A, B, C order, the same
                            // order used for the earlier phases.
                            command=StringTable.Get(218842756)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), thirdA[row-1]).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            command=StringTable.Get(218842775)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), thirdB[row-1]).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            command=StringTable.Get(218842854)+row.ToString(StringTable.Get(218837633))+string.Format(StringTable.Get(218842338), thirdC[row-1]).Replace(',', '.');
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 30000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            progressBar.PerformStep();
                            statusLabel.Text=StringTable.Get(218842865)+row.ToString()+StringTable.Get(218830810);
                            // Closing per-row command: prefix plus row number with no value, and a
                            // 10000 ms timeout. It is sent only after all eighteen writes for the
                            // row have succeeded.
                            command=StringTable.Get(218849238)+row.ToString(StringTable.Get(218837633));
                            if (!AppState.SendCommand(ref AppState.Device, command, ref reply, 10000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842180)+command+StringTable.Get(218840323), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                primaryActionIcon.Image=ResourceBitmaps.FailIcon();
                                return;
                            }
                            // Last of the four per-selected-row steps. It is reached only if every
                            // command for the row succeeded.
                            progressBar.PerformStep();
                        }
                        if (AppState.RemoteMode) StopListening();
                        // Synchronizes the device using the configured SyncMode once every
                        // selected row has been written.
                        AppState.Synchronize(ref AppState.Device, AppState.SyncMode);
                        // These flags and the success icon are set only on this path. Every device
                        // or status failure above sets FailIcon instead.
                        isCompleted=true;
                        // Clears the unwritten-changes flag only after the writes, the
                        // synchronization and the logging succeed.
                        hasUnwrittenChanges=false;
                        AppState.Log(StringTable.Get(218842921));
                        primaryActionIcon.Image=ResourceBitmaps.PassIcon();
                        ShowBusyOverlay(false, string.Empty, false);
                        // The overlay is hidden before this dialog so it does not cover the
                        // completion message. The finally block hides it again, which has no
                        // further effect.
                        System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218848066), StringTable.Get(218848179), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                }
            }
            finally {
                // Restores listening in remote mode on every exit from the try. This covers the
                // success path, the cancel paths, and failures that already called StopListening.
                if (AppState.RemoteMode) StartListening();
                SetControlsEnabled(true);
                ShowBusyOverlay(false, string.Empty, false);
                this.Cursor= System.Windows.Forms.Cursors.Default;
                // Re-enables the form itself as well as the controls turned off by
                // SetControlsEnabled, and hides the progress bar whatever value it reached.
                this.Enabled=true;
                progressBar.Visible=false;
            }
        }
	        /// <summary>
	        /// Sends one command per checked channel, then resets the grid: it hides the result
	        /// columns, clears row data and flags, refreshes values and synchronizes the device. It
	        /// asks for Yes/No confirmation first and stops at the first command that fails.
	        /// </summary>
	        void ClearMarkedRows(object sender, System.EventArgs e) {
            // Commits a pending cell edit so checkbox changes made just before the click are
            // counted.
            if (dataGrid.IsCurrentCellInEditMode) dataGrid.EndEdit();
            string reply=string.Empty;
            int index;
            // One entry per channel, indexed 0-based. CollectCheckedRows fills it and returns how
            // many entries are true.
            bool[]  checkedRows=new bool[AppState.ChannelCount];
            if (!HasSelectedRows()) {
                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218855905), StringTable.Get(218855896), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return ;
            }
            // Requires at least one device, which is a lower bar than the RequiredDeviceCount
            // check used by RunCalculation.
            if (AppState.DeviceCount<1) {
                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218856041)+System.Environment.NewLine+StringTable.Get(218856112), StringTable.Get(218856186), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return ;
            }
            try {
                // The prompt includes the current device count. Only Yes continues; No leaves the
                // try without sending anything, and the finally block still runs.
                if (System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218842887)+AppState.DeviceCount.ToString(StringTable.Get(218837633))+StringTable.Get(218845976)+System.Environment.NewLine+StringTable.Get(218826005), StringTable.Get(218846029), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question)==System.Windows.Forms.DialogResult.Yes) {
                    SetControlsEnabled(false);
                    this.Cursor= System.Windows.Forms.Cursors.WaitCursor;
                    clearMarkedIcon.Image=ResourceBitmaps.RunningIcon();
                    // Sets the other three action icons to pending, since clearing the rows makes
                    // their earlier results no longer apply.
                    stabilityIcon.Image=ResourceBitmaps.PendingIcon();
                    primaryActionIcon.Image=ResourceBitmaps.PendingIcon();
                    compareIcon.Image=ResourceBitmaps.PendingIcon();
                    int checkedCount=CollectCheckedRows(ref checkedRows);
                    progressBar.Value=0;
                    progressBar.Step=1;
                    // One step per checked row plus one final step. For example, 3 checked rows
                    // give a maximum of 4, reached after the last row and the closing PerformStep.
                    progressBar.Maximum=1+checkedCount;
                    progressBar.Visible=true;
                    // Listening is stopped while commands go to the device. The finally block
                    // restarts it in remote mode whatever the outcome.
                    if (AppState.RemoteMode) StopListening();
                    for (index=0; index<AppState.ChannelCount; ++index) {
                        if (checkedRows[index]) {
                            // The channel number sent is 1-based (index+1), with a 3000 ms reply
                            // timeout.
                            if (!AppState.SendCommand(ref AppState.Device, StringTable.Get(218835691)+(index + 1).ToString(StringTable.Get(218837633)), ref reply, 3000)) {
                                System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218848699), StringTable.Get(218837858), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                clearMarkedIcon.Image=ResourceBitmaps.FailIcon();
                                // Rows already cleared before the failure keep their cleared
                                // marker. The grid reset below is skipped, and the finally block
                                // restores the controls.
                                return;
                            }
                            dataGrid.Rows[index].Cells[columnIndexes[AppState.ColumnKey.Marker]].Value=StringTable.Get(218837641);
                            progressBar.PerformStep();
                        }
                    }
                    dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultA1]].Visible=false;
                    dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultB1]].Visible=false;
                    dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultC1]].Visible=false;
                    dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultA2]].Visible=false;
                    dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultB2]].Visible=false;
                    dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultC2]].Visible=false;
                    dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultA3]].Visible=false;
                    dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultB3]].Visible=false;
                    dataGrid.Columns[columnIndexes[AppState.ColumnKey.ResultC3]].Visible=false;
                    // Called after the nine result columns are hidden, so the form width is
                    // recalculated from the reduced column set.
                    UpdateFormWidth();
                    // The row data is cleared before UpdateRowValues runs, so the refresh shows
                    // the cleared state rather than the old values.
                    ClearRowData();
                    UpdateRowValues(true);
                    ResetRowFlags();
                    // Synchronizes the device only after every checked channel's command has
                    // succeeded. It is followed by the final progress step.
                    AppState.Synchronize(ref AppState.Device, AppState.SyncMode);
                    progressBar.PerformStep();
                    clearMarkedIcon.Image=ResourceBitmaps.PassIcon();
                    System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218845378), StringTable.Get(218845451), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
            finally {
                if (AppState.RemoteMode) StartListening();
                SetControlsEnabled(true);
                ShowBusyOverlay(false, string.Empty, false);
                this.Cursor= System.Windows.Forms.Cursors.Default;
                this.Enabled=true;
                progressBar.Visible=false;
            }
        }
	        void ShowAboutMessage(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            // Shows one dialog built from string-table lines joined by Environment.NewLine, with
            // an extra blank line before the last entry.
            System.Windows.Forms.MessageBox.Show(this, StringTable.Get(218843001)+System.Environment.NewLine+StringTable.Get(218843014)+System.Environment.NewLine+StringTable.Get(218843132)+System.Environment.NewLine+StringTable.Get(218843167)+System.Environment.NewLine+StringTable.Get(218843234)+System.Environment.NewLine+StringTable.Get(218843216)+System.Environment.NewLine+StringTable.Get(218843288)+System.Environment.NewLine+StringTable.Get(218843341)+System.Environment.NewLine+StringTable.Get(218843443)+System.Environment.NewLine+StringTable.Get(218843515)+System.Environment.NewLine+System.Environment.NewLine+StringTable.Get(218843509), StringTable.Get(218843541), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }
	        void SourceComboChanged(object sender, System.EventArgs e) {
            // SelectedIndex is -1 when nothing is selected. That case is ignored, so
            // AppState.SourceIndex keeps its last valid value.
            if (sourceCombo.SelectedIndex>=0) AppState.SourceIndex=sourceCombo.SelectedIndex;
        }
	        void OpenOptions(object sender, System.EventArgs e) {
            LevelPickerForm options=new LevelPickerForm();
            // ShowDialog blocks this handler until the options form closes. Passing this makes the
            // main form its owner, so the dialog stays above it.
            options.ShowDialog(this);
        }
}
