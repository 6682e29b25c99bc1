/*
 * Builds the main window's data grid for whichever edition AppState selects and sizes the window
 * to fit it. The constructor runs the designer setup first. It then appends two leading columns,
 * optional device columns and an edition-specific set through AddColumn, and shows the matching
 * settings group aligned to the grid's bottom edge. Once the column set is final it fills default
 * rows, turns off sorting, sets the firmware button and device label from AppState, and for the
 * primary instance starts the pipe server thread. UpdateFormWidth runs last, so the width counts
 * only columns that are still visible.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Threading;
using System.Linq;

public sealed partial class MainForm : Form
{
    private readonly Color highlightColor = Color.Orange;
    /// <summary>
    /// Holds one slot per channel, so its length always equals AppState.ChannelCount, the same
    /// length as flaggedRows.
    /// </summary>
    private AppState.ChannelRow[] records = new AppState.ChannelRow[AppState.ChannelCount];
    /// <summary>
    /// Runs parallel to records: index i of both arrays refers to the same channel.
    /// </summary>
    private bool[] flaggedRows = new bool[AppState.ChannelCount];
    private bool nameWarningPending = true;
    private bool canSearch = true;
    /// <summary>
    /// Starts at -1, below any valid column index, so no column counts as current until one is
    /// assigned.
    /// </summary>
    private int currentColumn = -1;
    /// <summary>
    /// Starts at -1 for the same reason as currentColumn: no row index is valid at that value.
    /// </summary>
    private int lastRow = -1;
    /// <summary>
    /// Two lookups, one keyed by a column's text name and one by its ColumnKey, both giving an
    /// integer per key.
    /// </summary>
    private Dictionary<string, int> columnIndexByName = new Dictionary<string, int>();
    private Dictionary<AppState.ColumnKey, int> columnIndexes = new Dictionary<AppState.ColumnKey, int>();
    private string documentName = string.Empty;
    private string cellTextBeforeEdit = string.Empty;
    private string receiveBuffer = string.Empty;
    /// <summary>
    /// A Windows Forms timer raises its Tick on the UI thread, so tick handlers can touch controls
    /// directly.
    /// </summary>
    private System.Windows.Forms.Timer pollTimer = new System.Windows.Forms.Timer();
    /// <summary>
    /// All three events start unsignaled. A ManualResetEvent stays signaled after Set until Reset
    /// is called, so every waiter released by one Set sees the same state.
    /// </summary>
    private ManualResetEvent stopEvent = new ManualResetEvent(false);
    private ManualResetEvent stopRequested = new ManualResetEvent(false);
    private ManualResetEvent finishedSignal = new ManualResetEvent(false);
    private bool allowEdits = true;
    private string hintText = string.Empty;
    private string pendingFilePath = string.Empty;
    private string footerText = string.Empty;
    private string noteText = string.Empty;
    private string labelText = string.Empty;
    private string prefixText = string.Empty;
    private string suffixText = string.Empty;
    private string warningText = string.Empty;
    private string messageText = string.Empty;
    private string summaryText = string.Empty;

    public MainForm()
    {
        // Used as the background of every status column the edition branches add, so all status
        // cells share one tint.
        Color statusColor = Color.FromArgb(253, 243, 223);

        for (int i = 0; i < AppState.ChannelCount; i++) { flaggedRows[i] = false; }
        // Designer-created controls are null until InitializeComponent runs, so every control
        // access and AddColumn call below depends on this coming first.
        InitializeComponent();
        // The initial 0 is overwritten by TryParse on success and ignored on failure.
        float parsedVersion = 0;
        // Any parse failure or any value other than exactly 3.21 clears IsTargetVersion.
        // The version text is read with a dot as its decimal separator, whatever the culture.
        if (float.TryParse(StringTable.Get(218827193), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedVersion))
        {
            // Text such as "3.21" or "3.210" parses to the same float as the 3.21f literal and
            // matches, while "3.2" does not.
            if (parsedVersion == 3.21f) { AppState.IsTargetVersion = true; }
            else { AppState.IsTargetVersion = false; }
        }
        else { AppState.IsTargetVersion = false; }
        // Columns are appended in call order, so this column is always first and the Selected
        // column always second. The final true flag is passed only here, for Selected, for the two
        // device columns and for the Detailed edition's first three columns.
        AddColumn(AppState.ColumnKind.Text, typeof(string), 40, true, StringTable.Get(218826401), StringTable.Get(218827188), AppState.ColumnKey.Number, Color.FromArgb(224, 224, 224), true, true);
        AddColumn(AppState.ColumnKind.CheckBox, typeof(string), 40, false, StringTable.Get(218827143), StringTable.Get(218827152), AppState.ColumnKey.Selected, Color.White, true, true);
        // When on, the two device columns sit between Selected and the edition columns, shifting
        // every later column one index further per added column.
        if (AppState.ShowDeviceColumns)
        {
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218827235), StringTable.Get(218827248), AppState.ColumnKey.SerialNumber, Color.White, true, true);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 45, true, StringTable.Get(218827205), StringTable.Get(218827222), AppState.ColumnKey.Model, Color.White, true, true);
        }
        // Baseline state that the edition branches below override. The Options branch leaves
        // allowEdits false, and Options and Actions keep the empty hint and document name.
        runMenuItem.Enabled = false;
        allowEdits = false;
        progressPanel.Visible = false;
        hintText = string.Empty;
        documentName = string.Empty;
        // Options is the only edition whose value columns are typed int rather than double or
        // string.
        if (AppState.Edition == AppState.EditionKind.Options)
        {
            AddColumn(AppState.ColumnKind.Text, typeof(int), 50, true, StringTable.Get(218827321), StringTable.Get(218827270), AppState.ColumnKey.RawValue, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(int), 45, false, StringTable.Get(218827285), StringTable.Get(218827360), AppState.ColumnKey.Offset, Color.White, true, false);
            // Only this column depends on a second flag, so the Options set has five or six
            // columns after the device columns.
            if (AppState.ShowGainColumn) { AddColumn(AppState.ColumnKind.Text, typeof(int), 45, false, StringTable.Get(218825398), StringTable.Get(218827378), AppState.ColumnKey.Gain, Color.White, true, false); }
            // The same name string is passed for Status1 in every edition that has this column, so
            // it can be looked up by name whatever the edition.
            AddColumn(AppState.ColumnKind.Text, typeof(string), 40, true, StringTable.Get(218827328), StringTable.Get(218827356), AppState.ColumnKey.Status1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 64, false, StringTable.Get(218825927), StringTable.Get(218827439), AppState.ColumnKey.Comment, Color.White, true, false);
            // Image columns are added with typeof(void) as their value type. The Actions, Advanced
            // and Detailed editions add no such column.
            AddColumn(AppState.ColumnKind.Image, typeof(void), 28, true, StringTable.Get(218827443), StringTable.Get(218827401), AppState.ColumnKey.Icon, Color.White, true, false);
            optionsGroup.Visible = true;
            // Puts the group in the connection group's column with its bottom edge on the grid's
            // bottom edge. With a grid at Y 50 and height 400 and a group height of 120, Y is 330
            // and the group ends at 450. Every edition branch uses this formula with its own
            // group.
            optionsGroup.Location = new Point(connectionGroup.Location.X, dataGrid.Location.Y + dataGrid.Height - optionsGroup.Size.Height);
            hintLabel2.Visible = false;
            optionsButton.Enabled = true;
            runMenuItem.Enabled = true;
            // Of all the branches, only Options disables cancelMenuItem and stopButton and enables
            // optionsButton.
            cancelMenuItem.Enabled = false;
            stopButton.Enabled = false;
        }
        else if (AppState.Edition == AppState.EditionKind.Filter)
        {
            AddColumn(AppState.ColumnKind.Text, typeof(double), 80, true, StringTable.Get(218827410), StringTable.Get(218827515), AppState.ColumnKey.Reference, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 90, false, StringTable.Get(218827467), StringTable.Get(218827485), AppState.ColumnKey.Result1, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 40, true, StringTable.Get(218827328), StringTable.Get(218827356), AppState.ColumnKey.Status1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 64, false, StringTable.Get(218825927), StringTable.Get(218827439), AppState.ColumnKey.Comment, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Image, typeof(void), 28, true, StringTable.Get(218827443), StringTable.Get(218827401), AppState.ColumnKey.Icon, Color.White, true, false);
            filterGroup.Visible = true;
            filterGroup.Location = new Point(connectionGroup.Location.X, dataGrid.Location.Y + dataGrid.Height - filterGroup.Size.Height);
            runMenuItem.Enabled = true;
            // Filter, Limits and Output set both hintText and documentName. Basic, Advanced and
            // Detailed set only documentName.
            hintText = StringTable.Get(218827556);
            documentName = StringTable.Get(218827619);
        }
        else if (AppState.Edition == AppState.EditionKind.Limits)
        {
            // Looks up the first column by the same string passed as its second text argument in
            // the first AddColumn call, then narrows it from 40 to 30 and gives it a different
            // header. Basic, Actions, Advanced and Detailed repeat this step.
            dataGrid.Columns[StringTable.Get(218827188)].Width = 30;
            dataGrid.Columns[StringTable.Get(218827188)].HeaderText = StringTable.Get(218827590);
            // Limits, Actions, Advanced and Detailed all begin with the same two set-point
            // columns, reusing the same header and name strings.
            AddColumn(AppState.ColumnKind.Text, typeof(double), 47, true, StringTable.Get(218838467), StringTable.Get(218827612), AppState.ColumnKey.SetPointLow, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 47, true, StringTable.Get(218838491), StringTable.Get(218827682), AppState.ColumnKey.SetPointHigh, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218827696), StringTable.Get(218827648), AppState.ColumnKey.Low1, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218827670), StringTable.Get(218827750), AppState.ColumnKey.High1, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 40, true, StringTable.Get(218827764), StringTable.Get(218827356), AppState.ColumnKey.Status1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 40, true, StringTable.Get(218827712), StringTable.Get(218827740), AppState.ColumnKey.Status2, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 64, false, StringTable.Get(218825927), StringTable.Get(218827439), AppState.ColumnKey.Comment, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Image, typeof(void), 28, true, StringTable.Get(218827443), StringTable.Get(218827401), AppState.ColumnKey.Icon, Color.White, true, false);
            limitsGroup.Visible = true;
            limitsGroup.Location = new Point(connectionGroup.Location.X, dataGrid.Location.Y + dataGrid.Height - limitsGroup.Size.Height);
            runMenuItem.Enabled = true;
            hintText = StringTable.Get(218827820);
            documentName = StringTable.Get(218827796);
        }
        else if (AppState.Edition == AppState.EditionKind.Basic)
        {
            dataGrid.Columns[StringTable.Get(218827188)].Width = 30;
            dataGrid.Columns[StringTable.Get(218827188)].HeaderText = StringTable.Get(218827590);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 60, true, StringTable.Get(218827894), StringTable.Get(218827854), AppState.ColumnKey.CoeffA, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 60, true, StringTable.Get(218827845), StringTable.Get(218827869), AppState.ColumnKey.CoeffB, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 60, true, StringTable.Get(218827944), StringTable.Get(218827936), AppState.ColumnKey.CoeffC, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 80, false, StringTable.Get(218827967), StringTable.Get(218827919), AppState.ColumnKey.Value1, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 80, false, StringTable.Get(218827933), StringTable.Get(218828013), AppState.ColumnKey.Value2, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 80, false, StringTable.Get(218828019), StringTable.Get(218827971), AppState.ColumnKey.Value3, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218827985), StringTable.Get(218827356), AppState.ColumnKey.Status1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218828077), StringTable.Get(218827740), AppState.ColumnKey.Status2, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218828089), StringTable.Get(218828085), AppState.ColumnKey.Status3, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 64, false, StringTable.Get(218825927), StringTable.Get(218827439), AppState.ColumnKey.Comment, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Image, typeof(void), 28, true, StringTable.Get(218827443), StringTable.Get(218827401), AppState.ColumnKey.Icon, Color.White, true, false);
            basicGroup.Visible = true;
            basicGroup.Location = new Point(connectionGroup.Location.X, dataGrid.Location.Y + dataGrid.Height - basicGroup.Size.Height);
            // Basic disables export and locks the confirm box in its checked state, with both
            // combos disabled. Detailed keeps the locked checkbox but enables the combos.
            exportMenuItem.Enabled = false;
            runMenuItem.Enabled = true;
            confirmCheckBox.Checked = true;
            confirmCheckBox.Enabled = false;
            countCombo.Enabled = false;
            sourceCombo.Enabled = false;
            documentName = StringTable.Get(218828037);
        }
        else if (AppState.Edition == AppState.EditionKind.Output)
        {
            // Output has one input column and one output column, each 70 wide, followed by the
            // usual status, comment and image columns.
            AddColumn(AppState.ColumnKind.Text, typeof(double), 70, true, StringTable.Get(218828132), StringTable.Get(218828149), AppState.ColumnKey.Input, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 70, false, StringTable.Get(218828121), StringTable.Get(218828198), AppState.ColumnKey.Output, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 45, true, StringTable.Get(218828173), StringTable.Get(218827356), AppState.ColumnKey.Status1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 64, false, StringTable.Get(218825927), StringTable.Get(218827439), AppState.ColumnKey.Comment, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Image, typeof(void), 28, true, StringTable.Get(218827443), StringTable.Get(218827401), AppState.ColumnKey.Icon, Color.White, true, false);
            outputGroup.Visible = true;
            outputGroup.Location = new Point(connectionGroup.Location.X, dataGrid.Location.Y + dataGrid.Height - outputGroup.Size.Height);
            runMenuItem.Enabled = true;
            hintText = StringTable.Get(218828190);
            documentName = StringTable.Get(218828246);
        }
        else if (AppState.Edition == AppState.EditionKind.Actions)
        {
            dataGrid.Columns[StringTable.Get(218827188)].Width = 30;
            dataGrid.Columns[StringTable.Get(218827188)].HeaderText = StringTable.Get(218827590);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 47, true, StringTable.Get(218838467), StringTable.Get(218827612), AppState.ColumnKey.SetPointLow, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 47, true, StringTable.Get(218838491), StringTable.Get(218827682), AppState.ColumnKey.SetPointHigh, Color.White, true, false);
            // The same name string is used for Reference here as in Filter, although each edition
            // supplies its own header string.
            AddColumn(AppState.ColumnKind.Text, typeof(double), 80, true, StringTable.Get(218830729), StringTable.Get(218827515), AppState.ColumnKey.Reference, Color.White, true, false);
            // The Low, High and Result columns come in three groups, and each group has its own
            // background tint: one for group 1, one for group 2 and one for group 3.
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828296), StringTable.Get(218827648), AppState.ColumnKey.Low1, Color.FromArgb(255, 234, 234), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828306), StringTable.Get(218827750), AppState.ColumnKey.High1, Color.FromArgb(255, 234, 234), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 90, false, StringTable.Get(218828388), StringTable.Get(218827485), AppState.ColumnKey.Result1, Color.FromArgb(255, 234, 234), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828364), StringTable.Get(218828372), AppState.ColumnKey.Low2, Color.FromArgb(234, 255, 237), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828475), StringTable.Get(218828419), AppState.ColumnKey.High2, Color.FromArgb(234, 255, 237), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 90, false, StringTable.Get(218828438), StringTable.Get(218828540), AppState.ColumnKey.Result2, Color.FromArgb(234, 255, 237), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828484), StringTable.Get(218828591), AppState.ColumnKey.Low3, Color.FromArgb(217, 238, 255), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828594), StringTable.Get(218828549), AppState.ColumnKey.High3, Color.FromArgb(217, 238, 255), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 90, false, StringTable.Get(218828648), StringTable.Get(218828657), AppState.ColumnKey.Result3, Color.FromArgb(217, 238, 255), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 64, false, StringTable.Get(218825927), StringTable.Get(218827439), AppState.ColumnKey.Comment, Color.White, true, false);
            actionsGroup.Visible = true;
            actionsGroup.Location = new Point(connectionGroup.Location.X, dataGrid.Location.Y + dataGrid.Height - actionsGroup.Size.Height);
            runMenuItem.Enabled = true;
            // Actions turns edits on whatever AppState.Mode is, unlike Advanced and Detailed,
            // which check for ReadOnly first.
            allowEdits = true;
        }
        else if (AppState.Edition == AppState.EditionKind.Advanced)
        {
            dataGrid.Columns[StringTable.Get(218827188)].Width = 30;
            dataGrid.Columns[StringTable.Get(218827188)].HeaderText = StringTable.Get(218827590);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 47, true, StringTable.Get(218838467), StringTable.Get(218827612), AppState.ColumnKey.SetPointLow, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 47, true, StringTable.Get(218838491), StringTable.Get(218827682), AppState.ColumnKey.SetPointHigh, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 80, true, StringTable.Get(218828633), StringTable.Get(218827515), AppState.ColumnKey.Reference, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828296), StringTable.Get(218827648), AppState.ColumnKey.Low1, Color.FromArgb(255, 234, 234), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828306), StringTable.Get(218827750), AppState.ColumnKey.High1, Color.FromArgb(255, 234, 234), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 90, false, StringTable.Get(218828715), StringTable.Get(218827485), AppState.ColumnKey.Result1, Color.FromArgb(255, 234, 234), true, false);
            // Advanced adds the three Actions groups and, after each group's Result column, three
            // status columns for that group's low, high and result values.
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218828723), StringTable.Get(218828673), AppState.ColumnKey.LowStatus1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218828694), StringTable.Get(218828772), AppState.ColumnKey.HighStatus1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218828789), StringTable.Get(218828761), AppState.ColumnKey.ResultStatus1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828364), StringTable.Get(218828372), AppState.ColumnKey.Low2, Color.FromArgb(234, 255, 237), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828475), StringTable.Get(218828419), AppState.ColumnKey.High2, Color.FromArgb(234, 255, 237), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 90, false, StringTable.Get(218853420), StringTable.Get(218828540), AppState.ColumnKey.Result2, Color.FromArgb(234, 255, 237), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853386), StringTable.Get(218853406), AppState.ColumnKey.LowStatus2, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853487), StringTable.Get(218853491), AppState.ColumnKey.HighStatus2, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853440), StringTable.Get(218853546), AppState.ColumnKey.ResultStatus2, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828484), StringTable.Get(218828591), AppState.ColumnKey.Low3, Color.FromArgb(217, 238, 255), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828594), StringTable.Get(218828549), AppState.ColumnKey.High3, Color.FromArgb(217, 238, 255), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 90, false, StringTable.Get(218853561), StringTable.Get(218828657), AppState.ColumnKey.Result3, Color.FromArgb(217, 238, 255), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853510), StringTable.Get(218853525), AppState.ColumnKey.LowStatus3, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853626), StringTable.Get(218853577), AppState.ColumnKey.HighStatus3, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853598), StringTable.Get(218853667), AppState.ColumnKey.ResultStatus3, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 64, false, StringTable.Get(218825927), StringTable.Get(218827439), AppState.ColumnKey.Comment, Color.White, true, false);
            advancedGroup.Visible = true;
            advancedGroup.Location = new Point(connectionGroup.Location.X, dataGrid.Location.Y + dataGrid.Height - advancedGroup.Size.Height);
            runMenuItem.Enabled = true;
            // In ReadOnly mode allowEdits stays at the false set before the branches.
            if (AppState.Mode != AppState.RunMode.ReadOnly) { allowEdits = true; }
            confirmCheckBox.Checked = true;
            documentName = StringTable.Get(218853686);
        }
        else if (AppState.Edition == AppState.EditionKind.Detailed)
        {
            dataGrid.Columns[StringTable.Get(218827188)].Width = 30;
            dataGrid.Columns[StringTable.Get(218827188)].HeaderText = StringTable.Get(218827590);
            // Detailed repeats the Advanced column set and adds three coefficient columns after
            // Reference. Its set-point and Reference columns get the true final flag that Advanced
            // passes as false.
            AddColumn(AppState.ColumnKind.Text, typeof(double), 47, true, StringTable.Get(218838467), StringTable.Get(218827612), AppState.ColumnKey.SetPointLow, Color.White, true, true);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 47, true, StringTable.Get(218838491), StringTable.Get(218827682), AppState.ColumnKey.SetPointHigh, Color.White, true, true);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 80, true, StringTable.Get(218853649), StringTable.Get(218827515), AppState.ColumnKey.Reference, Color.White, true, true);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 60, true, StringTable.Get(218827894), StringTable.Get(218827854), AppState.ColumnKey.CoeffA, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 60, true, StringTable.Get(218827845), StringTable.Get(218827869), AppState.ColumnKey.CoeffB, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 60, true, StringTable.Get(218827944), StringTable.Get(218827936), AppState.ColumnKey.CoeffC, Color.White, true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828296), StringTable.Get(218827648), AppState.ColumnKey.Low1, Color.FromArgb(255, 234, 234), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828306), StringTable.Get(218827750), AppState.ColumnKey.High1, Color.FromArgb(255, 234, 234), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 90, false, StringTable.Get(218828715), StringTable.Get(218827485), AppState.ColumnKey.Result1, Color.FromArgb(255, 234, 234), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218828723), StringTable.Get(218828673), AppState.ColumnKey.LowStatus1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218828694), StringTable.Get(218828772), AppState.ColumnKey.HighStatus1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218828789), StringTable.Get(218828761), AppState.ColumnKey.ResultStatus1, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828364), StringTable.Get(218828372), AppState.ColumnKey.Low2, Color.FromArgb(234, 255, 237), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828475), StringTable.Get(218828419), AppState.ColumnKey.High2, Color.FromArgb(234, 255, 237), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 90, false, StringTable.Get(218853420), StringTable.Get(218828540), AppState.ColumnKey.Result2, Color.FromArgb(234, 255, 237), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853386), StringTable.Get(218853406), AppState.ColumnKey.LowStatus2, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853487), StringTable.Get(218853491), AppState.ColumnKey.HighStatus2, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853440), StringTable.Get(218853546), AppState.ColumnKey.ResultStatus2, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828484), StringTable.Get(218828591), AppState.ColumnKey.Low3, Color.FromArgb(217, 238, 255), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 49, false, StringTable.Get(218828594), StringTable.Get(218828549), AppState.ColumnKey.High3, Color.FromArgb(217, 238, 255), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(double), 90, false, StringTable.Get(218853561), StringTable.Get(218828657), AppState.ColumnKey.Result3, Color.FromArgb(217, 238, 255), true, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853510), StringTable.Get(218853525), AppState.ColumnKey.LowStatus3, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853626), StringTable.Get(218853577), AppState.ColumnKey.HighStatus3, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 50, true, StringTable.Get(218853598), StringTable.Get(218853667), AppState.ColumnKey.ResultStatus3, statusColor, false, false);
            AddColumn(AppState.ColumnKind.Text, typeof(string), 64, false, StringTable.Get(218825927), StringTable.Get(218827439), AppState.ColumnKey.Comment, Color.White, true, false);
            // The three coefficient columns are hidden right after being added, found by the name
            // strings passed for CoeffA, CoeffB and CoeffC. Because they stay in the grid, they
            // can still be reached by name, but UpdateFormWidth skips them.
            dataGrid.Columns[StringTable.Get(218827854)].Visible = false;
            dataGrid.Columns[StringTable.Get(218827869)].Visible = false;
            dataGrid.Columns[StringTable.Get(218827936)].Visible = false;
            advancedGroup.Visible = true;
            advancedGroup.Location = new Point(connectionGroup.Location.X, dataGrid.Location.Y + dataGrid.Height - advancedGroup.Size.Height);
            detailPanel.Visible = true;
            // Places the detail panel 10 pixels below the connection group. A group at Y 12 with
            // height 150 puts the panel at Y 172.
            detailPanel.Location = new Point(connectionGroup.Location.X, connectionGroup.Location.Y + connectionGroup.Height + 10);
            exportMenuItem.Enabled = false;
            runMenuItem.Enabled = true;
            if (AppState.Mode != AppState.RunMode.ReadOnly) { allowEdits = true; }
            confirmCheckBox.Checked = true;
            confirmCheckBox.Enabled = false;
            countCombo.Enabled = true;
            sourceCombo.Enabled = true;
            documentName = StringTable.Get(218828037);
        }
        // Runs after the edition's last AddColumn call, so the rows it fills see the final column
        // set.
        FillDefaultRows();
        // Covers every column added above, so clicking any header never re-sorts the rows.
        foreach (DataGridViewColumn item in dataGrid.Columns) { item.SortMode = DataGridViewColumnSortMode.NotSortable; }
        UpdateRowIcons();
        // A negative firmware version disables the button and shows a fixed string instead of a
        // number. Zero or more shows the number and enables the button.
        if (AppState.FirmwareVersion >= 0)
        {
            currentValueButton.Text = AppState.FirmwareVersion.ToString();
            currentValueButton.Enabled = true;
        }
        else
        {
            currentValueButton.Text = StringTable.Get(218837641);
            currentValueButton.Enabled = false;
        }
        // A non-primary instance gets a flat grey background and the style applied to its
        // controls, hides the about and license menu items, and starts no pipe server further
        // down.
        if (!AppState.IsPrimaryInstance) { this.BackColor = Color.FromArgb(240, 240, 240); AppState.ApplyClassicStyle(this.Controls); aboutMenuItem.Visible = false; helpAboutItem.Visible = false; helpLicenseItem.Visible = false; }
        string response = string.Empty;
        // Success enables reload and builds the label from a prefix string plus AppState.DeviceId.
        // Failure disables both and shows a fixed string.
        if (AppState.TryQueryDevice(ref AppState.Device, StringTable.Get(218834212), ref response, 80))
        {
            reloadMenuItem.Enabled = true;
            deviceIdLabel.Text = StringTable.Get(218853729) + AppState.DeviceId.ToString();
            deviceIdLabel.Enabled = true;
        }
        else
        {
            reloadMenuItem.Enabled = false; deviceIdLabel.Text = StringTable.Get(218853750);
            deviceIdLabel.Enabled = false;
        }
        // Runs after the edition branches, so it hides countCombo even in the Detailed edition,
        // which enabled it earlier. The Factory case applies only when the device name contains
        // the given text.
        if (AppState.Mode == AppState.RunMode.ReadOnly || (AppState.Mode == AppState.RunMode.Factory && AppState.DeviceName.Contains(StringTable.Get(218853700))))
        {
            countCombo.Visible = false;
        }
        if (AppState.IsPrimaryInstance)
        {
            // The thread starts from the constructor, before the form is shown, and runs
            // RunPipeServer alongside the UI thread. Any control access it makes must be
            // marshalled back to that thread.
            pipeListenerThread = new Thread(new ThreadStart(RunPipeServer));
            pipeListenerThread.Start();
        }
        // Called last because hidden columns, such as Detailed's coefficient columns, are already
        // excluded by this point.
        UpdateFormWidth();
    }
    private void UpdateFormWidth()
    {
        // Sets the window width to the sum of visible column widths, plus fixed margins of 30 and
        // 40 pixels, plus the wider of the logo and the connection group. For Options without
        // device or gain columns, at the widths passed to AddColumn, that is 40+40+50+45+40+64+28
        // = 307. With a 120-wide logo and a 200-wide group, the width is 307+30+200+40 = 577.
        int totalWidth = 0;
        // A hidden column adds 0, so hiding a column narrows the window the next time this method
        // runs.
        for (int i = 0; i < dataGrid.Columns.Count; i++) { totalWidth = totalWidth + (dataGrid.Columns[i].Visible == true ? dataGrid.Columns[i].Width : 0); }
        this.Width = totalWidth + (20 + 10) + Math.Max(logoPictureBox.Width, connectionGroup.Width) + 40;
    }
}
