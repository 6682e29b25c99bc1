using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Management;
using System.Windows.Forms;

public sealed partial class MainForm : Form {
    private void RunPipeServer() {
        string[] args;
        int row;
        string buffer = string.Empty;
        args = new string[] { };
        // Between sessions the stop event is polled with a 10 ms wait.
        while (!stopRequested.WaitOne(10)) {
            // Only one server instance may exist at a time, so a new pipe is created for every
            // session after the previous one has been closed and set to null.
            pipeServer = new NamedPipeServerStream(StringTable.ahu(218853714), PipeDirection.InOut, 1);
            // This blocks until a client connects. StopPipeServer releases it by connecting a
            // throwaway client, so the stop check just below must come right after it.
            pipeServer.WaitForConnection();
            // A connection made while stopping comes from StopPipeServer's throwaway client, not
            // from a real sender. The thread ends here without sending the greeting.
            if (!pipeServer.IsConnected || stopRequested.WaitOne(0)) {
                pipeServer.Close();
                pipeServer.Dispose();
                pipeServer = null;
                return;
            } else
                Console.WriteLine(StringTable.ahu(218853818));
            try {
                PipeMessenger messenger = new PipeMessenger(pipeServer);
                // Each new client first receives a greeting that ends with the product version.
                messenger.Send(StringTable.ahu(218853787) + Application.ProductVersion);
                buffer = string.Empty;
                while (!stopRequested.WaitOne(0))
                {
                    if (!pipeServer.IsConnected)
                        break;
                    // A message can arrive in several reads, so text is collected until the
                    // terminator appears.
                    buffer += messenger.Receive();
                    if (!pipeServer.IsConnected)
                        break;
                    if (buffer.Contains(StringTable.ahu(218833316)))
                    {
                        string command;
                        bool handled = false;
                        args = new string[]{};
                        // The whole message is upper-cased, including the arguments written to the
                        // grid. Only the text before the first terminator is parsed, and the
                        // buffer is cleared once the command is handled.
                        buffer = buffer.ToUpper().Substring(0, buffer.IndexOf(StringTable.ahu(218833316)));
                        // The format is "COMMAND:arg,arg,...". Without a colon the whole text is
                        // the command and args stays empty. A colon with nothing after it yields
                        // one empty argument.
                        int colon = buffer.IndexOf(':');
                        if (colon >= 0)
                        {
                            command = buffer.Substring(0, colon);
                            args = buffer.Substring(colon+1).Split(new char[]{','});
                        }
                        else
                            command = buffer;
                        // This command gets its own reply and then ends the session. The pipe is
                        // closed below, and the outer loop opens a fresh one.
                        if (command == StringTable.ahu(218853869))
                        {
                            messenger.Send(StringTable.ahu(218838722));
                            break;
                        }
                        // Edition queries reply with the edition text only and skip the ack/nack
                        // reply below. If the edition matches none of the listed kinds, no reply
                        // is sent.
                        if (command == StringTable.ahu(218853883))
                        {
                            if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_APSS_ONLY)
                                messenger.Send(StringTable.ahu(218853837));
                            else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_EHOSTDL)
                                messenger.Send(StringTable.ahu(218853841));
                            else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SBL)
                                messenger.Send(StringTable.ahu(218853921));
                            else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_STREAMING_EDL)
                                messenger.Send(StringTable.ahu(218853942));
                            else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SAHARA)
                                messenger.Send(StringTable.ahu(218853914));
                            else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SAHARA_UART)
                                messenger.Send(StringTable.ahu(218853909));
                            else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_QSB2)
                                messenger.Send(StringTable.ahu(218854003));
                            else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SECDL)
                                messenger.Send(StringTable.ahu(218853953));
                            handled = true;
                            buffer = string.Empty;
                            continue;
                        }
                        // The grid belongs to the window's thread: the commands that write to it
                        // run there, and the reply below waits until they have.
                        Invoke((MethodInvoker)delegate
                        {
                            if (command == StringTable.ahu(218853974))
                            {
                                // Row arguments are 0-based grid row indexes and are checked against
                                // RowCount. A missing column still counts as handled, so the sender
                                // gets an ack even though nothing was written.
                                if (args.Count() == 2 && int.TryParse(args[0],out row) && IsRowIndex(row))
                                {
                                    if (columnIndexes.ContainsKey(AppState.ColumnKey.CHECK_STATUS))
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.CHECK_STATUS]].Value = args[1];
                                    handled = true;
                                }
                            }
                            else if (command == StringTable.ahu(218854074))
                            {
                                // With 3 arguments, the fields are row, CRC and length for the main
                                // image. With 4, the fields are row, a selector, CRC and length, and
                                // the selector picks the main, SBL or TZ columns. An unknown selector
                                // writes nothing but is still acked.
                                if ((args.Count() == 3 || args.Count() == 4) && int.TryParse(args[0], out row) && IsRowIndex(row) && columnIndexes.ContainsKey(AppState.ColumnKey.IMAGE_CRC))
                                {
                                    if (args.Count() == 3)
                                    {
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.IMAGE_CRC]].Value = AppState.ToCellValue(args[1]);
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.IMAGE_LENGTH]].Value = AppState.ToCellValue(args[2]);
                                    }
                                    else if (args[1] == StringTable.ahu(218854070))
                                    {
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.IMAGE_CRC]].Value = AppState.ToCellValue(args[2]);
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.IMAGE_LENGTH]].Value = AppState.ToCellValue(args[3]);
                                    }
                                    else if (args[1] == StringTable.ahu(218854028))
                                    {
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.IMAGE_CRC_SBL]].Value = AppState.ToCellValue(args[2]);
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.IMAGE_LENGTH_SBL]].Value = AppState.ToCellValue(args[3]);
                                    }
                                    else if (args[1] == StringTable.ahu(218854040))
                                    {
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.IMAGE_CRC_TZ]].Value = AppState.ToCellValue(args[2]);
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.IMAGE_LENGTH_TZ]].Value = AppState.ToCellValue(args[3]);
                                    }
                                    handled = true;
                                }
                            }
                            else if (command == StringTable.ahu(218854039))
                            {
                                // The fields are row, received CRC, expected CRC and expected length,
                                // in that order.
                                if (args.Count() == 4 && int.TryParse(args[0], out row) && IsRowIndex(row))
                                {
                                    if (columnIndexes.ContainsKey(AppState.ColumnKey.RECEIVED_CRC))
                                    {
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.RECEIVED_CRC]].Value = AppState.ToCellValue(args[1]);
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.EXPECTED_CRC]].Value = AppState.ToCellValue(args[2]);
                                        dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.EXPECTED_LENGTH]].Value = AppState.ToCellValue(args[3]);
                                    }
                                    handled = true;
                                }
                            }
                            else if (command == StringTable.ahu(218854112))
                            {
                                // With 2 arguments the main received length is written. With 3, the
                                // second argument selects the main, SBL or TZ column, as in the CRC
                                // command.
                                if ((args.Count() == 2 || args.Count() == 3) && int.TryParse(args[0],out row) && IsRowIndex(row))
                                {
                                    if (columnIndexes.ContainsKey(AppState.ColumnKey.RECEIVED_LENGTH))
                                    {
                                        if (args.Count() == 2)
                                            dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.RECEIVED_LENGTH]].Value = AppState.ToCellValue(args[1]);
                                        else
                                        {
                                            if (args[1] == StringTable.ahu(218854070))
                                                dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.RECEIVED_LENGTH]].Value = AppState.ToCellValue(args[2]);
                                            else if (args[1] == StringTable.ahu(218854028))
                                                dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.RECEIVED_LENGTH_SBL]].Value = AppState.ToCellValue(args[2]);
                                            else if (args[1] == StringTable.ahu(218854040))
                                                dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.RECEIVED_LENGTH_TZ]].Value = AppState.ToCellValue(args[2]);
                                        }
                                    }
                                    handled = true;
                                }
                            }
                            else if (command == StringTable.ahu(218854135) && args.Count() == 2 && int.TryParse(args[0],out row) && IsRowIndex(row))
                            {
                                if (columnIndexes.ContainsKey(AppState.ColumnKey.RECEIVED_ADDR))
                                    dataGrid.Rows[row].Cells[columnIndexes[AppState.ColumnKey.RECEIVED_ADDR]].Value = AppState.ToCellValue(args[1]);
                                handled = true;
                            }
                        });
                        // Every command that reaches this point gets exactly one reply: ack when
                        // handled, nack otherwise. This includes unknown commands.
                        if (handled)
                            messenger.Send(StringTable.ahu(218854107));
                        else
                            messenger.Send(StringTable.ahu(218854102));
                        buffer = string.Empty;
                    }
                }
                pipeServer.Close();
                pipeServer.Dispose();
                pipeServer = null;
            } catch (IOException ex) {
                Console.WriteLine(StringTable.ahu(218854176) + ex.Message);
                pipeServer.Close();
                pipeServer.Dispose();
                pipeServer = null;
            }
        }
    }

    /// <summary>
    /// The event is set before unblocking the thread. Whichever way the thread wakes, it then sees
    /// the stop request and leaves its loops.
    /// </summary>
    private void StopPipeServer() {
        NamedPipeServerStream pipe;
        stopRequested.Set();
        // Right after a session the thread has set pipeServer to null: it then either sees the
        // stop request and ends, or makes its next pipe, which is released below.
        while ((pipe = pipeServer) == null && !pipeListenerThread.Join(10)) {
        }
        // While a client is connected, Disconnect ends the session. Otherwise the thread is
        // blocked in WaitForConnection, and only a client connection on the same pipe name
        // releases it.
        if (pipe != null && pipe.IsConnected) {
            pipe.Disconnect();
        } else if (pipe != null) {
            using (NamedPipeClientStream client = new NamedPipeClientStream(StringTable.ahu(218853714))) {
                client.Connect();
            }
        }
        // Waits for the thread to finish its cleanup, meanwhile running the grid writes it hands
        // to this thread. If the thread set pipeServer to null, there is nothing left to close.
        while (!pipeListenerThread.Join(10)) {
            Application.DoEvents();
        }
        if (pipeServer != null)
            pipeServer.Close();
    }

    /// <summary>
    /// Returns -1 when no column has this name. Callers must check for it before indexing cells.
    /// </summary>
    private int GetColumnIndex(string name) {
        if (columnIndexByName.ContainsKey(name))
            return columnIndexByName[name];
        return -1;
    }

    /// <summary>
    /// Returns -1 when the column for this key was never added.
    /// </summary>
    private int GetColumnIndex(AppState.ColumnKey key) {
        if (columnIndexes.ContainsKey(key))
            return columnIndexes[key];
        return -1;
    }

    private bool HasColumn(AppState.ColumnKey key) {
        return columnIndexes.ContainsKey(key);
    }

    private bool IsRowIndex(int row) {
        return row >= 0 && row < dataGrid.RowCount;
    }

    /// <summary>
    /// Each column's index is recorded under both its name and its key. Dictionary.Add throws on a
    /// duplicate name or key, so each may be registered only once. The index is read back after
    /// Columns.Add because it is assigned there.
    /// </summary>
    private void AddColumn(AppState.ColumnKind kind,Type valueType,int width,bool readOnly,string headerText,string name,AppState.ColumnKey key, Color backColor, bool visible,bool frozen) {
        if (kind == AppState.ColumnKind.VALUE) {
            DataGridViewColumn textColumn = new DataGridViewTextBoxColumn();
            textColumn.ValueType = valueType;
            textColumn.Width = width;
            textColumn.ReadOnly = readOnly;
            textColumn.HeaderText = headerText;
            textColumn.Name = name;
            textColumn.DefaultCellStyle.BackColor = backColor;
            textColumn.Visible = visible;
            textColumn.Frozen = frozen;
            dataGrid.Columns.Add(textColumn);
            columnIndexByName.Add(name, dataGrid.Columns[name].Index);
            columnIndexes.Add(key, dataGrid.Columns[name].Index);
            return;
        }
        // Image and checkbox columns ignore valueType and backColor and always use a white
        // background.
        if (kind == AppState.ColumnKind.IMAGE) {
            DataGridViewColumn imageColumn = new DataGridViewImageColumn();
            imageColumn.Width = width;
            imageColumn.ReadOnly = readOnly;
            imageColumn.HeaderText = headerText;
            imageColumn.Name = name;
            imageColumn.DefaultCellStyle.BackColor = Color.White;
            imageColumn.Visible = visible;
            imageColumn.Frozen = frozen;
            dataGrid.Columns.Add(imageColumn);
            columnIndexByName.Add(name, dataGrid.Columns[name].Index);
            columnIndexes.Add(key, dataGrid.Columns[name].Index);
            return;
        }
        if (kind == AppState.ColumnKind.CHECKBOX) {
            DataGridViewCheckBoxColumn checkColumn = new DataGridViewCheckBoxColumn();
            checkColumn.Width = width;
            checkColumn.ReadOnly = readOnly;
            checkColumn.HeaderText = headerText;
            checkColumn.Name = name;
            checkColumn.DefaultCellStyle.BackColor = Color.White;
            checkColumn.Visible = visible;
            checkColumn.Frozen = frozen;
            dataGrid.Columns.Add(checkColumn);
            columnIndexByName.Add(name, dataGrid.Columns[name].Index);
            columnIndexes.Add(key, dataGrid.Columns[name].Index);
        }
    }

    /// <summary>
    /// Builds one value per column, in column order. This must run after all columns are added, or
    /// rows.Add will misalign values. It adds AppState.ChannelCount rows.
    /// </summary>
    private void FillDefaultRows() {
        List<object> values = new List<object>();
        for (int row = 0; row < AppState.ChannelCount; row++) {
            values.Clear();
            foreach (System.Windows.Forms.DataGridViewColumn column in dataGrid.Columns) {
                if (column.GetType() == typeof(DataGridViewCheckBoxColumn)) {
                    values.Add(true);
                    continue;
                }
                if (column.GetType() == typeof(DataGridViewImageColumn)) {
                    // The named image column starts with the pass icon. Other image cells get a
                    // 1×1 bitmap, so they hold an image rather than null.
                    if (column.Name == StringTable.ahu(218827401))
                        values.Add(passIcon.Image);
                    else
                        values.Add(new Bitmap(1, 1));
                    continue;
                }
                if (column.GetType() == typeof(DataGridViewTextBoxColumn)) {
                    if (column.ValueType == typeof(string)) {
                        // A header starting with this prefix gets a 1-based row number, for
                        // example "1" for row 0. Text columns with a non-string value type start
                        // at 0.
                        if (column.HeaderText.IndexOf(StringTable.ahu(218827590)) == 0)
                            values.Add((row + 1).ToString());
                        else if (column.HeaderText == StringTable.ahu(218827378))
                            values.Add(AppState.Results[row].ov);
                        else
                            values.Add(StringTable.ahu(218837641));
                    } else
                        values.Add(0);
                }
            }
            dataGrid.Rows.Add(values.ToArray());
        }
    }

    private void OnFormLoad(object sender, EventArgs e) {
        int i, j, k;
        bool bootMode = AppState.Mode == AppState.RunMode.BOOT || (AppState.Mode == AppState.RunMode.STREAMING && AppState.DeviceName.Contains(StringTable.ahu(218853700)));
        Text = StringTable.ahu(218854194)+Application.ProductVersion;
        if (AppState.HasConfigFile)
            Text += StringTable.ahu(218854147);
        if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SBL)
            Text += StringTable.ahu(218854166);
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_APSS_ONLY)
            Text += StringTable.ahu(218854260);
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_QSB2)
            Text += StringTable.ahu(218854315);
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SECDL)
            Text += StringTable.ahu(218854320);
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SAHARA_UART)
            Text += StringTable.ahu(218854296);
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_EHOSTDL)
            Text += StringTable.ahu(218854393);
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_STREAMING_EDL)
            Text += StringTable.ahu(218854362);
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SAHARA)
            Text += StringTable.ahu(218854362);
        Text += StringTable.ahu(218854434);
        if (!AppState.LoadFormState(this)) {
            AppState.NoSavedFormState = true;
            AppState.SaveFormState(this);
        }
        sourceCombo.Items.Clear();
        sourceCombo.Items.Add(StringTable.ahu(218854400));
        if (bootMode) {
            sourceCombo.Items.Add(StringTable.ahu(218854431));
            sourceCombo.Items.Add(StringTable.ahu(218854509));
            sourceCombo.Items.Add(StringTable.ahu(218854515));
            sourceCombo.Items.Add(StringTable.ahu(218854479));
            sourceCombo.Items.Add(StringTable.ahu(218854494));
            sourceCombo.Items.Add(StringTable.ahu(218854571));
            sourceCombo.Enabled = false;
        } else {
            sourceCombo.Items.Add(StringTable.ahu(218854590));
            sourceCombo.Items.Add(StringTable.ahu(218854538));
            sourceCombo.Items.Add(StringTable.ahu(218854533));
            sourceCombo.Items.Add(StringTable.ahu(218854550));
            sourceCombo.Items.Add(StringTable.ahu(218854624));
        }
        if (AppState.Mode == AppState.RunMode.FFU || AppState.Mode == AppState.RunMode.FLASH)
            sourceCombo.Items.Add(StringTable.ahu(218854642));
        if (AppState.mi)
            sourceCombo.Items.Add(StringTable.ahu(218854597));
        // Index 0 is set first because the items were just rebuilt. It is replaced by the saved
        // index AppState.SourceIndex below, which must be within the item count, or the setter throws.
        sourceCombo.SelectedIndex = 0;
        countCombo.Items.Clear();
        countCombo.Items.Add(StringTable.ahu(218854699));
        // Item 0 is followed by 1 to 15, so the selected index equals the count for every item
        // after the first. For example, index 3 is the item for 3.
        for (int n = 1; n <= 15; n++)
            countCombo.Items.Add($"{n}{StringTable.ahu(218854694)}");
        countCombo.SelectedIndex = 0;
        hintLabel.Text = $"{StringTable.ahu(218854710)}{200}{StringTable.ahu(218854686)}{50}";
        sourceLabel.Text = StringTable.ahu(218854763)+AppState.SourceText;
        dataSizeLabel.Text = StringTable.ahu(218854753)+AppState.DataSizeText;
        if (AppState.ShowModeValue)
            modeLabel.Text = $"{StringTable.ahu(218854783)}{AppState.ModeValue}{StringTable.ahu(218854773)}";
        else
            modeLabel.Text = StringTable.ahu(218854783)+AppState.ModeText;
        infoLabel.Text = AppState.InfoText;
        if (AppState.mi)
            AppState.ExtendedMode = AppState.ModeInfos[0].ExtendedMode;
        if (AppState.Mode == AppState.RunMode.EHOST_UART || AppState.Mode == AppState.RunMode.STREAMING || AppState.Mode == AppState.RunMode.BOOT) {
            exportMenuItem.Enabled = false;
            modeStatusLabel.Enabled = false;
        }
        modeStatusLabel.Text = AppState.ExtendedMode ? StringTable.ahu(218854743) : StringTable.ahu(218854721);
        if (AppState.mi)
            confirmCheckBox.Enabled = false;
        else
            confirmCheckBox.Enabled = true;
        countStatusLabel.Text = $"{StringTable.ahu(218854846)}{AppState.MeasurementCount}";
        AppState.my = 0;
        AppState.mx = 3;
        isCompleted = false;
        confirmCheckBox.Checked = AppState.OptionChecked;
        sourceCombo.SelectedIndex = AppState.SourceIndex;
        // This writes AppState.ChannelCount rows, so FillDefaultRows must already have created at least that
        // many.
        if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SBL) {
            for (i = 0; i < AppState.ChannelCount; i++) {
                dataGrid.Rows[i].Cells[columnIndexes[AppState.ColumnKey.PACK_RESULT]].Value = AppState.Results[i].ol;
                HighlightOutOfRange(i);
            }
        }
        // AppState.RowChecks must hold at least one entry per grid row.
        for (j = 0; j < dataGrid.RowCount; j++)
            dataGrid.Rows[j].Cells[columnIndexes[AppState.ColumnKey.CHECK]].Value = AppState.RowChecks[j];
        for (k = 0; k < AppState.ChannelCount; k++)
            flaggedRows[k] = false;
        fiveModeItem.Visible = AppState.Mode == AppState.RunMode.EDL;
        secondaryCutItem.Visible = AppState.Mode == AppState.RunMode.FFU;
        pairModeItem.Visible = AppState.Mode == AppState.RunMode.FLASH;
        quadModeItem.Visible = AppState.Mode == AppState.RunMode.EHOST_UART;
        secondaryFindItem.Visible = AppState.Mode == AppState.RunMode.STREAMING;
        helpDebugItem.Visible = AppState.Mode == AppState.RunMode.BOOT;
        if (AppState.Mode == AppState.RunMode.EDL)
            aboutMenuItem.Visible = false;
        if (bootMode) {
            AppState.lv = 0.001f;
            AppState.lw = 70;
        } else {
            AppState.lv = 0.8f;
            AppState.lw = 99;
        }
        // The cache option is offered only outside boot mode. Listening starts on load only when
        // AppState.AutoListen is set.
        if (AppState.ListeningSupported && !bootMode) {
            continuousCheckBox.Enabled = true;
            if (AppState.AutoListen) {
                StartListening();
                continuousCheckBox.Checked = true;
            }
        } else
            continuousCheckBox.Enabled = false;
        AppState.CurrentProcessMode = AppState.ProcessMode.CANCEL_CHECK;
    }

    private void OnKeyDown(object sender, KeyEventArgs e) {
        // Key-up is acted on only after this form saw the matching key-down. A key released after
        // closing another window therefore does nothing here.
        keyDownSeen = true;
    }

    private void OnKeyUp(object sender, KeyEventArgs e) {
        if (keyDownSeen) {
            // Shortcuts fire only without Alt or Ctrl.
            if (e.Alt || e.Control) {
                return;
            }
            if (e.KeyCode == Keys.F1) {
                helpItem.PerformClick();
            }
           else if (e.KeyCode== Keys.F4) {
                // Listening is paused while the terminal dialog is open and resumed after it
                // closes, but only when it was enabled.
                if (AppState.AutoListen) {
                    StopListening();
                }
                using (TerminalForm terminal = new TerminalForm()) {
                    terminal.ShowDialog(this);
                }
                if (AppState.AutoListen) {
                    StartListening();
                }
            } else if (e.KeyCode == Keys.F5 && Enabled) {
                OnMeasureClick(sender, e);
            }
        }
        keyDownSeen = false;
    }

    private void ShowActionWarning(AppState.RunStatus status) {
        bool bootMode = (AppState.Mode == AppState.RunMode.BOOT) || ((AppState.Mode == AppState.RunMode.STREAMING) && AppState.DeviceName.Contains(StringTable.ahu(218853700)));
        if (status == AppState.RunStatus.ERROR) {
            if (sourceCombo.SelectedIndex == 0) {
                // A count above 1 adds a further line to the message.
                if (AppState.MeasurementCount > 1) {
                    MessageBox.Show(this, StringTable.ahu(218854799)+Environment.NewLine+StringTable.ahu(218854880)+Environment.NewLine+StringTable.ahu(218854903), StringTable.ahu(218854870), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                MessageBox.Show(this, StringTable.ahu(218854799)+Environment.NewLine+StringTable.ahu(218854948), StringTable.ahu(218854870), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Index 0 was handled above, so in boot mode this covers items 1 to 5. Outside boot
            // mode the next check covers items 1 to 4.
            if (sourceCombo.SelectedIndex < 6 & bootMode) {
                if (AppState.MeasurementCount > 1) {
                    MessageBox.Show(this, StringTable.ahu(218854799) + Environment.NewLine + StringTable.ahu(218854880) + Environment.NewLine + StringTable.ahu(218855097) + Environment.NewLine + StringTable.ahu(218854903), StringTable.ahu(218854870), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                MessageBox.Show(this, StringTable.ahu(218854799) + Environment.NewLine + StringTable.ahu(218854880) + Environment.NewLine + StringTable.ahu(218855097), StringTable.ahu(218854870), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (sourceCombo.SelectedIndex < 5 && !bootMode) {
                if (AppState.MeasurementCount > 1) {
                    MessageBox.Show(this, StringTable.ahu(218854799) + Environment.NewLine + StringTable.ahu(218854880) + Environment.NewLine + StringTable.ahu(218855097) + Environment.NewLine + StringTable.ahu(218854903), StringTable.ahu(218854870), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                MessageBox.Show(this, StringTable.ahu(218854799) + Environment.NewLine + StringTable.ahu(218854880) + Environment.NewLine + StringTable.ahu(218855097), StringTable.ahu(218854870), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (AppState.MeasurementCount > 1) {
                MessageBox.Show(this, StringTable.ahu(218854799) + Environment.NewLine + StringTable.ahu(218854880) + Environment.NewLine + StringTable.ahu(218854903), StringTable.ahu(218854870), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            MessageBox.Show(this, StringTable.ahu(218854799) + Environment.NewLine + StringTable.ahu(218854948), StringTable.ahu(218854870), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }
        if (status == AppState.RunStatus.CANCEL_EXCEPTION) {
            string suffix = string.Empty;
            // The extra line is shown only when the confirm box is unchecked.
            if (!confirmCheckBox.Checked)
                suffix = Environment.NewLine + StringTable.ahu(218855061);
            if (sourceCombo.SelectedIndex == 0) {
                // Up to 10 the message uses one closing line, and above 10 a different one.
                if (AppState.MeasurementCount <= 10) {
                    MessageBox.Show(this, StringTable.ahu(218855212)+Environment.NewLine+ StringTable.ahu(218854880) + Environment.NewLine + StringTable.ahu(218855174)+Environment.NewLine+StringTable.ahu(218855264)+suffix, StringTable.ahu(218855238), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                MessageBox.Show(this, StringTable.ahu(218855212) + Environment.NewLine + StringTable.ahu(218854880) + Environment.NewLine + StringTable.ahu(218855174) + Environment.NewLine + StringTable.ahu(218855253) + suffix, StringTable.ahu(218855238), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (sourceCombo.SelectedIndex > 1) {
                if (AppState.MeasurementCount <= 10) {
                    MessageBox.Show(this, StringTable.ahu(218855212) + Environment.NewLine + StringTable.ahu(218854880) + Environment.NewLine + StringTable.ahu(218855174)+Environment.NewLine+StringTable.ahu(218855297)+Environment.NewLine+StringTable.ahu(218855264)+suffix, StringTable.ahu(218855238), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                MessageBox.Show(this, StringTable.ahu(218855212) + Environment.NewLine + StringTable.ahu(218854880) + Environment.NewLine + StringTable.ahu(218855174) + Environment.NewLine + StringTable.ahu(218855297) + Environment.NewLine + suffix, StringTable.ahu(218855238), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (AppState.MeasurementCount <= 10) {
                MessageBox.Show(this, StringTable.ahu(218855212) + Environment.NewLine + StringTable.ahu(218854880) + Environment.NewLine + StringTable.ahu(218855420) + suffix, StringTable.ahu(218855238), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            MessageBox.Show(this, StringTable.ahu(218855212)+Environment.NewLine + StringTable.ahu(218855461), StringTable.ahu(218855238), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }

    private bool TryRunStep(ref ProgressBar progressBar) {
        bool matchesOption = false;
        // The first item is never tested. Only a later selection whose text contains this marker
        // sets the flag.
        if (sourceCombo.SelectedIndex > 0)
            matchesOption = sourceCombo.Items[sourceCombo.SelectedIndex].ToString().Contains(StringTable.ahu(218855624));
        statusLabel.Text = StringTable.ahu(218855620);
        // If the stop event is already set, the step reports success without calling AppState.PrepareRun.
        // The cancel mode then depends on AppState.nd: 0 selects the USB COM variant.
        if (stopEvent.WaitOne(5)) {
            dataLoaded = true;
            AppState.CurrentProcessMode = (AppState.nd == 0) ? AppState.ProcessMode.CANCEL_USBCOM : AppState.ProcessMode.CANCEL_USBSER;
            return true;
        }
        if (AppState.PrepareRun(this, ref progressBar, sourceCombo.SelectedIndex, matchesOption, confirmCheckBox.Checked,countCombo.SelectedIndex)) {
            dataLoaded = true;
            return true;
        }
        return false;
    }

    private AppState.RunStatus RunStep(ref ProgressBar progressBar) {
        if (!TryRunStep(ref progressBar))
            return AppState.RunStatus.CANCEL_NOT_READY;
        return ExecuteActions(ref progressBar);
    }

    private AppState.RunStatus ExecuteActions(ref ProgressBar progressBar) {
        List<AppState.ActionStep> steps = new List<AppState.ActionStep>();
        // The step list depends on the edition. For example, QSB2 runs SET_MAGIC and then
        // PACK_FIRMWARE. When AppState.SignPackage is set, signing is always appended last.
        if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SBL)
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_PACK_FIRMWARE);
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_QSB2)
        {
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_SET_MAGIC);
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_PACK_FIRMWARE);
        }
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SAHARA_UART)
        {
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_OFFSET);
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_PACK_FIRMWARE);
        }
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_APSS_ONLY)
        {
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_MAGIC_TZ);
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_PACK_FIRMWARE);
        }
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_EHOSTDL)
        {
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_SET_MAGIC);
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_MAGIC_SBL);
        }
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_STREAMING_EDL)
        {
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_SET_MAGIC);
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_MAGIC_TZ);
        }
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SECDL)
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_SET_HEADER);
        else if (AppState.Edition == AppState.EditionKind.GFH_PACK_FIRMWARE_ID_SAHARA)
        {
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_SET_HEADER);
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_SET_MAGIC);
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_MAGIC_TZ);
        }
        if (AppState.SignPackage)
            steps.Add(AppState.ActionStep.CMD_GFH_PACK_SIGN);
        statusLabel.Text = StringTable.ahu(218855723);
        int i, j;
        // The returned values are 1-based row numbers. For example, row number 1 maps to
        // flaggedRows[0] and records[0].
        int[] rowNumbers = GetCheckedRowNumbers();
        AppState.RunStatus result = AppState.RunActions(this, ref progressBar, rowNumbers, steps.ToArray(), out records);
        // All flags are cleared first, so rows that were not checked in this run do not keep flags
        // from an earlier one.
        for (i = 0; i < AppState.ChannelCount; i++)
            flaggedRows[i] = false;
        for (j = 0; j < rowNumbers.Length; j++) {
            int index = rowNumbers[j] - 1;
            // A row is flagged when either of the two record fields is set. records must cover
            // every checked row.
            flaggedRows[index] = records[index].pr || records[index].pq;
        }
        if (result == AppState.RunStatus.ERROR) {
            resultLabel.Font = new Font(StringTable.ahu(218855735), resultLabel.Font.Size, FontStyle.Bold, GraphicsUnit.Pixel);
            resultLabel.ForeColor = Color.FromArgb(194, 58, 58);
            resultLabel.Text = StringTable.ahu(218855707);
        } else if (result == AppState.RunStatus.CANCEL_EXCEPTION) {
            resultLabel.Font = new Font(StringTable.ahu(218855735), resultLabel.Font.Size, FontStyle.Bold, GraphicsUnit.Pixel);
            resultLabel.ForeColor = Color.Red;
            resultLabel.Text = StringTable.ahu(218855776);
        } else {
            resultLabel.Font = new Font(StringTable.ahu(218855735), resultLabel.Font.Size, FontStyle.Regular, GraphicsUnit.Pixel);
            resultLabel.ForeColor = Color.FromArgb(74, 112, 138);
            resultLabel.Text = StringTable.ahu(218855758);
        }
        dataLoaded = true;
        return result;
    }

}
