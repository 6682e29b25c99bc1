using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Dialog that maps each data field to a file column. In every field's selector, item 0 is "Blank"
/// and item k stands for file column k-1.
/// </summary>
public sealed class ColumnPickerForm : Form
{ // Column picker form
    // Controls
    private System.ComponentModel.IContainer components = null;
    private GroupBox groupBox_FileInfo;
    private RadioButton radioButton_SemiColon;
    private RadioButton radioButton_Space;
    private RadioButton radioButton_Tab;
    private GroupBox groupBox_SelectColumns;
    private GroupBox groupBox_KeyColumns;
    private ComboBox comboBox_KeyColumnData;
    private Label label_KeyColumnsData;
    private Button button_Cancel;
    private Button button_OK;
    private RadioButton radioButton_Comma;
    private DataGridView dataGridView;
    private GroupBox groupBox_PreviewResults;
    private ComboBox comboBox_PreviewRowsToRead;
    private Label label_PreviewRowsToRead;
    private Panel panel1;

    // Variables
    private int FileColumns;
    private int FileTotalRows;
    private char FileColumnDelimiter;
    private string FileSampleData;
    private string file;
    private List<string> fieldNames = new List<string>();
    private List<int> gridColumns = new List<int>();
    private int[] prevKeyData;
    private int previewOffset;
    private bool didLoad = false;
    private List<ComboBox> combobox = new List<ComboBox>();

    /// <summary>
    /// fieldNames holds the field names and gridColumns one grid column per field. keys holds the previous column
    /// for each field (negative means Blank) and needs at least as many entries as fieldNames. offset is
    /// the previous start row index, or -1.
    /// </summary>
    public ColumnPickerForm(string fileName, int columns, char delimiter, string sample, List<string> fieldNames, List<int> gridColumns, int[] keys, int offset)
    { // Constructor
        // Required to support the Form Designer
        InitializeComponent();

        // Initialize 
        file = fileName;
        FileColumns = columns;
        // The row count comes from the loaded lines in AppState.ImportLines, not from the columns argument.
        FileTotalRows = AppState.ImportLines.Count;
        FileColumnDelimiter = delimiter;
        FileSampleData = sample;
        this.fieldNames = fieldNames;
        this.gridColumns = gridColumns;
        prevKeyData = keys;
        previewOffset = offset;

        // Adjust the form appearance
        if (!AppState.IsNewOs)
        {
            BackColor = Color.FromArgb(240, 240, 240);
            AppState.ApplyClassicStyle(Controls);
            Height = button_OK.Top + button_OK.Height + 35;
        }
    } // Constructor

    private void ColumnPickerForm_Load(object sender, EventArgs e)
    { // ColumnPickerForm_Load()
        // Keeps only the last 52 characters, so a 60-character path shows from index 8. The
        // closing " ]" pairs with the "[" in the designer title.
        if (file.Length > 52)
        { // show the end of a long file name
            Text = Text + " - " + file.Substring(file.Length - 52) + " ]";
        } // show the end of a long file name
        else
        { // show the whole file name
            Text = Text + " - " + file + " ]";
        } // show the whole file name

        // A zero delimiter disables the delimiter choice. On OK this also makes every non-empty
        // line acceptable, whether or not it holds a delimiter.
        if (FileColumnDelimiter == (char)0)
        { // no delimiter
            groupBox_FileInfo.Enabled = false;
        } // no delimiter
        else if (FileColumnDelimiter == ' ')
        { // space radio button
            radioButton_Space.Checked = true;
        } // space radio button
        else if (FileColumnDelimiter == '\t')
        { // tab radio button
            radioButton_Tab.Checked = true;
        } // tab radio button
        else if (FileColumnDelimiter == ',')
        { // comma radio button
            radioButton_Comma.Checked = true;
        } // comma radio button
        else
        { // semi-colon radio button
            // Any delimiter other than space, tab or comma is shown as semi-colon.
            radioButton_SemiColon.Checked = true;
        } // semi-colon radio button

        // Set up columns of data grid
        DataGridViewColumn blank = new DataGridViewTextBoxColumn();
        // Column 0 is reserved for the "Label A" field, or for raw lines when nothing parses.
        // Mapped fields fill columns 1 onward.
        blank.ValueType = typeof(string);
        blank.Width = 54;
        blank.ReadOnly = true;
        blank.DefaultCellStyle.BackColor = Color.FromArgb(224, 224, 224);
        blank.DefaultCellStyle.SelectionBackColor = Color.FromArgb(224, 224, 224);
        blank.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
        blank.HeaderText = "Blank";
        blank.Name = "column_Blank";
        dataGridView.Columns.Add(blank);
        int c;
        for (c = 0; c < fieldNames.Count; c++)
        { // define column
            DataGridViewColumn col = new DataGridViewTextBoxColumn();
            col.ValueType = typeof(string);
            col.Width = 54;
            col.ReadOnly = true;
            col.HeaderText = "Column " + (c + 1).ToString();
            col.Name = "column_" + (c + 1).ToString();
            dataGridView.Columns.Add(col);
        } // define column

        // Set up rows of data grid
        for (c = 0; c < 5; c++)
        { // define rows
            dataGridView.Rows.Add();
        } // define rows

        // Resize the form to fit the DataGridView
        Height = button_Cancel.Top + button_Cancel.Height + (Height - ClientRectangle.Height) + 10;
    } // ColumnPickerForm_Load()

    /// <summary>
    /// Runs after Load, so the selectors and dropdowns are filled before the first preview is
    /// drawn.
    /// </summary>
    private void ColumnPickerForm_Shown(object sender, EventArgs e)
    { // ColumnPickerForm_Shown()
        // Build the column selectors
        BuildColumnSelectors();

        // Fill the start row dropdown with all row numbers
        comboBox_KeyColumnData.Items.Clear();
        int c;
        // Item i is line i of AppState.ImportLines, shown one-based. With no lines, setting SelectedIndex
        // to 0 throws.
        for (c = 1; c <= FileTotalRows; c++)
        { // fill in start rows
            comboBox_KeyColumnData.Items.Add(c.ToString());
        } // fill in start rows
        comboBox_KeyColumnData.SelectedIndex = 0;

        // Fill the row step dropdown with all row numbers
        comboBox_PreviewRowsToRead.Items.Clear();
        // Item i means every (i+1)th line is read.
        for (c = 1; c <= FileTotalRows; c++)
        { // fill in row steps
            comboBox_PreviewRowsToRead.Items.Add(c.ToString());
        } // fill in row steps
        comboBox_PreviewRowsToRead.SelectedIndex = 0;

        // Default the start row to the previous one
        if (previewOffset != -1)
        { // previous start row
            // previewOffset must be below the line count.
            comboBox_KeyColumnData.SelectedIndex = previewOffset;
        } // previous start row
        else
        { // first row
            comboBox_KeyColumnData.SelectedIndex = 0;
        } // first row
        // Set only after both dropdowns are filled. Until then, the SelectedIndexChanged events
        // raised above return early in fillPreviewDataGrid.
        didLoad = true;

        // Finish preview grid by filling in all data cells
        fillPreviewDataGrid(comboBox_KeyColumnData.SelectedIndex);
    } // ColumnPickerForm_Shown()

    /// <summary>
    /// Builds one label and one selector per data field. The selector items come from the sample
    /// line split by the current delimiter, or from 15 default names when there is no sample.
    /// </summary>
    private void BuildColumnSelectors()
    { // BuildColumnSelectors()
        // Reset the column selectors
        combobox.Clear();
        panel1.Controls.Clear();

        // Determine the column headers
        string[] TKHeaders;
        if (FileSampleData.Length > 0)
        { // reference 'data to preview' for sample data
            TKHeaders = TextSplitter.SplitString(FileSampleData, FileColumnDelimiter);
        } // reference 'data to preview' for sample data
        else
        { // default headers
            TKHeaders = new string[]{ // default
            "{Blank}",
            "{X}",
            "{Y}",
            "{Z}",
            "{High}",
            "{Low}",
            "{Lag}",
            "{Lead}",
            "{Form}",
            "{Out}",
            "{Read}",
            "{Write}",
            "{AirEx}",
            "{ATAQ}",
            "{Groups}"
        }; // default
        } // default headers

        // Reset headers length
        FileColumns = TKHeaders.Length;

        // Create a label and combobox for each data field
        int i, j;
        Label tempLabel;
        for (i = 0; i < fieldNames.Count; i++)
        { // add column selectors
            // Create new label
            tempLabel = new Label();
            tempLabel.Name = "labels_" + i.ToString();
            // Rows are 30 px apart starting at 25. The panel scrolls when the fields overflow it.
            tempLabel.Location = new Point(0, (i * 30) + 25);
            tempLabel.AutoSize = false;
            tempLabel.Size = new Size(110, 15);
            tempLabel.TextAlign = ContentAlignment.MiddleRight;
            tempLabel.Text = fieldNames[i] + ":";
            tempLabel.Visible = true;

            // Create new combobox
            ComboBox comboBox = new ComboBox();
            comboBox.Name = "comboBoxes_" + i.ToString();
            comboBox.Location = new Point(tempLabel.Left + tempLabel.Width + 5, tempLabel.Top - 3);
            comboBox.Size = new Size(105, 21);
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Items.Add("Blank");
            for (j = 1; j <= FileColumns; j++)
            { // fill combobox
                // An empty header falls back to its one-based column number.
                if (TKHeaders[j - 1].Length > 0)
                { // use sample data
                    comboBox.Items.Add(TKHeaders[j - 1].Trim());
                } // use sample data
                else
                { // use preset data
                    comboBox.Items.Add("Column " + j.ToString());
                } // use preset data
            } // fill combobox
            if (!AppState.IsNewOs)
            {
                comboBox.BackColor = Color.White;
            }
            comboBox.Visible = true;
            // Restores the previous mapping: -1 becomes Blank and column n becomes item n+1. A
            // stored column at or past the header count throws here.
            comboBox.SelectedIndex = (prevKeyData[i] >= 0) ? (prevKeyData[i] + 1) : 0;
            // Attached after the initial selection, so building the selectors does not redraw the
            // preview.
            comboBox.SelectedIndexChanged += new EventHandler(comboBox_Column_SelectedIndexChanged);

            // Keep track of the combobox
            combobox.Add(comboBox);

            // Add label and combobox to the panel
            panel1.Controls.AddRange(new Control[]{ tempLabel, comboBox });
        } // add column selectors
    } // BuildColumnSelectors()

    /// <summary>
    /// Re-splits the sample after a delimiter change and refills every selector. Clearing the items
    /// drops each selection, so every field counts as unmapped until it is picked again.
    /// </summary>
    private void RefreshColumnSelectors()
    { // RefreshColumnSelectors()
        int i, j;
        string[] TKHeaders;

        // Determine the column headers
        if (FileSampleData.Length > 0)
        { // reference 'data to preview' for sample data
            TKHeaders = TextSplitter.SplitString(FileSampleData, FileColumnDelimiter);
        } // reference 'data to preview' for sample data
        else
        { // default headers
            TKHeaders = new string[]{ // default
            "{Blank}",
            "{X}",
            "{Y}",
            "{Z}",
            "{High}",
            "{Low}",
            "{Lag}",
            "{Lead}",
            "{Form}",
            "{Out}",
            "{Read}",
            "{Write}",
            "{AirEx}",
            "{ATAQ}",
            "{Groups}"
        }; // default
        } // default headers

        // Reset headers length
        FileColumns = TKHeaders.Length;

        // Refill the items of every column selector
        for (i = 0; i < combobox.Count; i++)
        { // refill combobox
            ComboBox cb = combobox[i];

            cb.Items.Clear();
            cb.Items.Add("Blank");
            for (j = 1; j <= FileColumns; j++)
            { // fill combobox
                if (TKHeaders[j - 1].Length > 0)
                { // use sample data
                    cb.Items.Add(TKHeaders[j - 1].Trim());
                } // use sample data
                else
                { // use preset data
                    cb.Items.Add("Column " + j.ToString());
                } // use preset data
            } // fill combobox
            combobox[i] = cb;
        } // refill combobox
    } // RefreshColumnSelectors()

    private void comboBox_Column_SelectedIndexChanged(object sender, EventArgs e)
    { // comboBox_Column_SelectedIndexChanged()
        if (comboBox_KeyColumnData.SelectedIndex != -1)
        { // avoid imploding
            fillPreviewDataGrid(comboBox_KeyColumnData.SelectedIndex);
        } // avoid imploding
    } // comboBox_Column_SelectedIndexChanged()

    /// <summary>
    /// Draws up to five parsed lines, starting at the start row and stepping by the row step. Lines
    /// without the delimiter use no grid row.
    /// </summary>
    private void fillPreviewDataGrid(int startRow)
    { // fillPreviewDataGrid()
        // Declare
        int i, j, count;

        count = 0;
        if (didLoad == false)
        { // no looping control
            return;
        } // no looping control

        // Determine delimiter
        char delimiter;
        if (radioButton_SemiColon.Checked)
        { // semi-colon delimiter
            delimiter = ';';
        } // semi-colon delimiter
        else if (radioButton_Space.Checked)
        { // space delimiter
            delimiter = ' ';
        } // space delimiter
        else if (radioButton_Comma.Checked)
        { // comma delimiter
            delimiter = ',';
        } // comma delimiter
        else
        { // tab delimiter
            delimiter = '\t';
        } // tab delimiter

        // Start filling data grid with corresponding dropdown data
        int row, column;

        // Show the blank column only if the label field is mapped
        bool colSet = false;
        for (i = 0; i < combobox.Count; i++)
        {
            // The match is against the literal field name "Label A".
            if (combobox[i].SelectedIndex > 0 && fieldNames[i] == "Label A")
            { // label is set
                colSet = true;
                break;
            }
        }

        dataGridView.Columns[0].Visible = colSet;

        // Reset the data grid
        for (i = 0; i < dataGridView.RowCount; i++)
        { // clear current textbox contents
            dataGridView[0, i].Value = String.Empty;
            for (j = 1; j < dataGridView.ColumnCount; j++)
            { // clear the whole data grid
                dataGridView[j, i].Value = String.Empty;
            } // clear the whole data grid
        } // clear current textbox contents

        // Skip rows
        int read = (comboBox_PreviewRowsToRead.SelectedIndex + 1);
        if (read < 1)
        {
            read = 1;
        }

        row = this.comboBox_KeyColumnData.SelectedIndex;
        while (row < FileTotalRows && count < FileTotalRows)
        { // parse data
            // Any exception skips the line, for example a mapped column past the line's field
            // count. count does not advance, so the next line overwrites cells already written.
            try
            { // data processing
                // String has no char overload of Contains in this framework. This is the LINQ
                // Contains over the characters.
                if (AppState.ImportLines[row].Contains(delimiter))
                { // we know this line has contents
                    string[] processedData = TextSplitter.SplitString(AppState.ImportLines[row], delimiter);

                    if (processedData.Length != 0)
                    { // have columns
                        // Starts at 1 so column 0 stays reserved for "Label A". Fields fill
                        // columns in field order, with no gaps for unmapped fields.
                        int dataOffset = 1;
                        for (column = 0; column < combobox.Count; column++)
                        { // populate entire data grid
                            if (combobox[column].SelectedIndex > 0)
                            { // column is mapped
                                if (fieldNames[column] == "Label A")
                                {
                                    dataGridView[0, count].Value = processedData[combobox[column].SelectedIndex - 1].Trim();
                                }
                                else
                                {
                                    // offset because this skips the blank slot
                                    dataGridView[dataOffset++, count].Value = processedData[combobox[column].SelectedIndex - 1].Trim();
                                }
                            } // column is mapped
                        } // populate entire data grid
                        count++;
                    } // have columns
                } // we know this line has contents
            } // data processing
            catch
            {
            }
            row = row + read;
        } // parse data

        // Nothing was parsed, so show the raw lines in the first column
        if (count == 0)
        { // slop data into first column of data grid
            for (row = this.comboBox_KeyColumnData.SelectedIndex, j = 0; j < dataGridView.RowCount && row < AppState.ImportLines.Count; j++)
            { // set data grid text to the variable column_Blank
                dataGridView[0, j].Value = AppState.ImportLines[row];
                for (i = 1; i < dataGridView.ColumnCount; i++)
                {
                    dataGridView[i, j].Value = string.Empty;
                }
                row = row + (comboBox_PreviewRowsToRead.SelectedIndex + 1);
            } // set data grid text to the variable column_Blank
        } // slop data into first column of data grid
    } // fillPreviewDataGrid()

    /// <summary>
    /// Stores the delimiter, the field-to-column pairs, the rows to keep, the start row and the
    /// step.
    /// </summary>
    private void button_OK_Click(object sender, EventArgs e)
    { // button_OK_Click()
        // Set column delimiter
        if (radioButton_Comma.Checked)
        { // comma delimiter
            AppState.ImportDelimiter = ',';
        } // comma delimiter
        else if (radioButton_SemiColon.Checked)
        { // semi-colon delimiter
            AppState.ImportDelimiter = ';';
        } // semi-colon delimiter
        else if (radioButton_Space.Checked)
        { // space delimiter
            AppState.ImportDelimiter = ' ';
        } // space delimiter
        else if (radioButton_Tab.Checked)
        { // tab delimiter
            AppState.ImportDelimiter = '\t';
        } // tab delimiter

        // Start checking
        AppState.ImportFields.Clear();
        AppState.ImportColumns.Clear();

        int column;
        Boolean stillOk = false;
        for (column = 0; column < combobox.Count; column++)
        { // column checker
            // A field counts as undefined if it is unmapped or its value is -1. Such a field is
            // left out of both lists.
            if (combobox[column].SelectedIndex > 0 && gridColumns[column] != -1)
            { // set field data lists
                AppState.ImportFields.Add(combobox[column].SelectedIndex - 1);
                AppState.ImportColumns.Add(gridColumns[column]);
            } // set field data lists
            else
            { // undefined column, warn
                stillOk = true;
            } // undefined column, warn
        } // column checker

        // Ask before continuing with undefined columns
        if (stillOk)
        { // warning needed
            if (DialogResult.No == MessageBox.Show(this, "Some columns are undefined." + Environment.NewLine + "Continue anyway?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            { // hit no
                return;
            } // hit no
        } // warning needed

        // Add data
        AppState.ImportStartRow = comboBox_KeyColumnData.SelectedIndex;

        int i, j, rx_preview_key;
        rx_preview_key = AppState.ImportStartRow;
        AppState.ImportRows.Clear();
        // Every line is checked, not only those from the start row by step. A line is kept only if
        // every mapped column exists in it, or, with no delimiter, if it is non-empty.
        for (i = 0; i < AppState.ImportLines.Count; i++)
        { // convert lines to rows
            bool added = false;
            if (AppState.ImportLines[i].Length > 0)
            { // have data
                if (AppState.ImportLines[i].Contains(AppState.ImportDelimiter))
                { // have column delimiter
                    string[] parsed_data = TextSplitter.SplitString(AppState.ImportLines[i], AppState.ImportDelimiter);
                    for (j = 0; j < parsed_data.Length; j++)
                    { // trim data
                        parsed_data[j] = parsed_data[j].Trim();
                    } // trim data
                    bool add = true;
                    for (j = 0; j < AppState.ImportFields.Count; j++)
                    { // verify the selected columns exist
                        if (AppState.ImportFields[j] >= parsed_data.Length)
                        { // nope
                            add = false;
                            break;
                        } // nope
                    } // verify the selected columns exist
                    if (add)
                    { // add that data
                        AppState.ImportRows.Add(NewSourceRow(i));
                        added = true;
                    } // add that data
                } // have column delimiter
                else if (!groupBox_FileInfo.Enabled)
                { // no delimiter used
                    AppState.ImportRows.Add(NewSourceRow(i));
                    added = true;
                } // no delimiter used
            } // have data
            if (!added && i < AppState.ImportStartRow)
            { // shifting finished position
                rx_preview_key--;
            } // shifting finished position
        } // convert lines to rows
        AppState.ImportStartRow = rx_preview_key;
        // Stored as the step, one more than the dropdown index.
        AppState.ImportStep = comboBox_PreviewRowsToRead.SelectedIndex + 1;

        // Setting DialogResult closes the modal dialog. With no rows kept it closes as Cancel.
        if (AppState.ImportRows.Count > 0)
        { // have positive data
            DialogResult = DialogResult.OK;
        } // have positive data
        else
        {
            MessageBox.Show(this, "No data to store!", "Preferences", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            DialogResult = DialogResult.Cancel;
        }
    } // button_OK_Click()

    /// <summary>
    /// Builds a row from a line index. Line holds the untrimmed line.
    /// </summary>
    private AppState.SourceRow NewSourceRow(int line)
    { // new data type
        // Declared without new, so SourceRow is a struct and every one of its fields must be
        // assigned before the return. A new field needs a line here.
        AppState.SourceRow holder;
        holder.ox = string.Empty;
        holder.LineIndex = line;
        holder.oy = holder.oz = 0.0f;
        holder.Line = AppState.ImportLines[line];
        return holder;
    } // new data type

    private void comboBox_KeyColumnData_SelectedIndexChanged(object sender, EventArgs e)
    { // comboBox_KeyColumnData_SelectedIndexChanged()
        if (comboBox_KeyColumnData.SelectedIndex != -1)
        { // avoid imploding
            fillPreviewDataGrid(comboBox_KeyColumnData.SelectedIndex);
        } // avoid imploding
    } // comboBox_KeyColumnData_SelectedIndexChanged()

    private void radioButton_SemiColon_Click(object sender, EventArgs e)
    { // radioButton_SemiColon_Click()
        // Nothing to redraw before Shown has filled the start row dropdown.
        if (comboBox_KeyColumnData.SelectedIndex == -1)
        { // no need to do stuff
            return;
        } // no need to do stuff

        // Must be set before the refresh, which splits the sample with it.
        FileColumnDelimiter = ';';
        RefreshColumnSelectors();
        fillPreviewDataGrid(comboBox_KeyColumnData.SelectedIndex);
    } // radioButton_SemiColon_Click()

    private void radioButton_Space_Click(object sender, EventArgs e)
    { // radioButton_Space_Click()
        if (comboBox_KeyColumnData.SelectedIndex == -1)
        { // no need to do stuff
            return;
        } // no need to do stuff

        FileColumnDelimiter = ' ';
        RefreshColumnSelectors();
        fillPreviewDataGrid(comboBox_KeyColumnData.SelectedIndex);
    } // radioButton_Space_Click()

    private void radioButton_Tab_Click(object sender, EventArgs e)
    { // radioButton_Tab_Click()
        if (comboBox_KeyColumnData.SelectedIndex == -1)
        { // no need to do stuff
            return;
        } // no need to do stuff

        FileColumnDelimiter = '\t';
        RefreshColumnSelectors();
        fillPreviewDataGrid(comboBox_KeyColumnData.SelectedIndex);
    } // radioButton_Tab_Click()

    private void radioButton_Comma_Click(object sender, EventArgs e)
    { // radioButton_Comma_Click()
        if (comboBox_KeyColumnData.SelectedIndex == -1)
        { // no need to do stuff
            return;
        } // no need to do stuff

        FileColumnDelimiter = ',';
        RefreshColumnSelectors();
        fillPreviewDataGrid(comboBox_KeyColumnData.SelectedIndex);
    } // radioButton_Comma_Click()

    private void Form2_KeyUp(object sender, KeyEventArgs e)
    { // Form2_KeyUp()
        // KeyPreview is on, so Escape closes the dialog from any control.
        if (e.KeyCode == Keys.Escape)
        { // escape key
            DialogResult = DialogResult.Cancel;
        } // escape key
    } // Form2_KeyUp()

    private void comboBox_PreviewRowsToRead_SelectedIndexChanged(object sender, EventArgs e)
    { // comboBox_PreviewRowsToRead_SelectedIndexChanged()
        if (comboBox_KeyColumnData.SelectedIndex != -1)
        { // prevent unnecessary loops
            fillPreviewDataGrid(comboBox_KeyColumnData.SelectedIndex);
        } // prevent unnecessary loops
    } // comboBox_PreviewRowsToRead_SelectedIndexChanged()

    protected override void Dispose(bool disposing)
    { // Dispose()
        if (disposing && (components != null))
        { // disposing form
            components.Dispose();
        } // disposing form
        base.Dispose(disposing);
    } // Dispose()

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
        this.groupBox_FileInfo = new System.Windows.Forms.GroupBox();
        this.radioButton_Comma = new System.Windows.Forms.RadioButton();
        this.radioButton_Tab = new System.Windows.Forms.RadioButton();
        this.radioButton_Space = new System.Windows.Forms.RadioButton();
        this.radioButton_SemiColon = new System.Windows.Forms.RadioButton();
        this.groupBox_SelectColumns = new System.Windows.Forms.GroupBox();
        this.panel1 = new System.Windows.Forms.Panel();
        this.groupBox_KeyColumns = new System.Windows.Forms.GroupBox();
        this.label_KeyColumnsData = new System.Windows.Forms.Label();
        this.comboBox_KeyColumnData = new System.Windows.Forms.ComboBox();
        this.comboBox_PreviewRowsToRead = new System.Windows.Forms.ComboBox();
        this.label_PreviewRowsToRead = new System.Windows.Forms.Label();
        this.button_Cancel = new System.Windows.Forms.Button();
        this.button_OK = new System.Windows.Forms.Button();
        this.dataGridView = new System.Windows.Forms.DataGridView();
        this.groupBox_PreviewResults = new System.Windows.Forms.GroupBox();
        this.groupBox_FileInfo.SuspendLayout();
        this.groupBox_SelectColumns.SuspendLayout();
        this.groupBox_KeyColumns.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
        this.groupBox_PreviewResults.SuspendLayout();
        this.SuspendLayout();
        // 
        // groupBox_FileInfo
        // 
        this.groupBox_FileInfo.Controls.Add(this.radioButton_Comma);
        this.groupBox_FileInfo.Controls.Add(this.radioButton_Tab);
        this.groupBox_FileInfo.Controls.Add(this.radioButton_Space);
        this.groupBox_FileInfo.Controls.Add(this.radioButton_SemiColon);
        this.groupBox_FileInfo.Location = new System.Drawing.Point(13, 12);
        this.groupBox_FileInfo.Name = "groupBox_FileInfo";
        this.groupBox_FileInfo.Size = new System.Drawing.Size(128, 271);
        this.groupBox_FileInfo.TabIndex = 0;
        this.groupBox_FileInfo.TabStop = false;
        this.groupBox_FileInfo.Text = "Column Delimiter";
        // 
        // radioButton_Comma
        // 
        this.radioButton_Comma.AutoSize = true;
        this.radioButton_Comma.Location = new System.Drawing.Point(17, 98);
        this.radioButton_Comma.Name = "radioButton_Comma";
        this.radioButton_Comma.Size = new System.Drawing.Size(78, 17);
        this.radioButton_Comma.TabIndex = 4;
        this.radioButton_Comma.Text = "Comma ( , )";
        this.radioButton_Comma.UseVisualStyleBackColor = true;
        this.radioButton_Comma.Click += new System.EventHandler(this.radioButton_Comma_Click);
        // 
        // radioButton_Tab
        // 
        this.radioButton_Tab.AutoSize = true;
        this.radioButton_Tab.Location = new System.Drawing.Point(17, 75);
        this.radioButton_Tab.Name = "radioButton_Tab";
        this.radioButton_Tab.Size = new System.Drawing.Size(71, 17);
        this.radioButton_Tab.TabIndex = 3;
        this.radioButton_Tab.Text = "Tab  ( \t )";
        this.radioButton_Tab.UseVisualStyleBackColor = true;
        this.radioButton_Tab.Click += new System.EventHandler(this.radioButton_Tab_Click);
        // 
        // radioButton_Space
        // 
        this.radioButton_Space.AutoSize = true;
        this.radioButton_Space.Location = new System.Drawing.Point(17, 52);
        this.radioButton_Space.Name = "radioButton_Space";
        this.radioButton_Space.Size = new System.Drawing.Size(71, 17);
        this.radioButton_Space.TabIndex = 2;
        this.radioButton_Space.Text = "Space ( )";
        this.radioButton_Space.UseVisualStyleBackColor = true;
        this.radioButton_Space.Click += new System.EventHandler(this.radioButton_Space_Click);
        // 
        // radioButton_SemiColon
        // 
        this.radioButton_SemiColon.AutoSize = true;
        this.radioButton_SemiColon.Checked = true;
        this.radioButton_SemiColon.Location = new System.Drawing.Point(17, 30);
        this.radioButton_SemiColon.Name = "radioButton_SemiColon";
        this.radioButton_SemiColon.Size = new System.Drawing.Size(92, 17);
        this.radioButton_SemiColon.TabIndex = 1;
        this.radioButton_SemiColon.TabStop = true;
        this.radioButton_SemiColon.Text = "Semi-Colon ( ; )";
        this.radioButton_SemiColon.UseVisualStyleBackColor = true;
        this.radioButton_SemiColon.Click += new System.EventHandler(this.radioButton_SemiColon_Click);
        // 
        // groupBox_SelectColumns
        // 
        this.groupBox_SelectColumns.Controls.Add(this.panel1);
        this.groupBox_SelectColumns.Location = new System.Drawing.Point(147, 12);
        this.groupBox_SelectColumns.Name = "groupBox_SelectColumns";
        this.groupBox_SelectColumns.Size = new System.Drawing.Size(252, 271);
        this.groupBox_SelectColumns.TabIndex = 1;
        this.groupBox_SelectColumns.TabStop = false;
        this.groupBox_SelectColumns.Text = "Select Columns";
        // 
        // panel1
        // 
        this.panel1.AutoScroll = true;
        this.panel1.Location = new System.Drawing.Point(6, 18);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(240, 239);
        this.panel1.TabIndex = 7;
        // 
        // groupBox_KeyColumns
        // 
        this.groupBox_KeyColumns.Controls.Add(this.label_PreviewRowsToRead);
        this.groupBox_KeyColumns.Controls.Add(this.comboBox_PreviewRowsToRead);
        this.groupBox_KeyColumns.Controls.Add(this.comboBox_KeyColumnData);
        this.groupBox_KeyColumns.Controls.Add(this.label_KeyColumnsData);
        this.groupBox_KeyColumns.Location = new System.Drawing.Point(405, 12);
        this.groupBox_KeyColumns.Name = "groupBox_KeyColumns";
        this.groupBox_KeyColumns.Size = new System.Drawing.Size(214, 82);
        this.groupBox_KeyColumns.TabIndex = 2;
        this.groupBox_KeyColumns.TabStop = false;
        this.groupBox_KeyColumns.Text = "New Key Columns";
        // 
        // label_KeyColumnsData
        // 
        this.label_KeyColumnsData.Location = new System.Drawing.Point(16, 18);
        this.label_KeyColumnsData.Name = "label_KeyColumnsData";
        this.label_KeyColumnsData.Size = new System.Drawing.Size(87, 26);
        this.label_KeyColumnsData.TabIndex = 2;
        this.label_KeyColumnsData.Text = "Data";
        this.label_KeyColumnsData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // comboBox_KeyColumnData
        // 
        this.comboBox_KeyColumnData.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBox_KeyColumnData.FormattingEnabled = true;
        this.comboBox_KeyColumnData.Location = new System.Drawing.Point(109, 18);
        this.comboBox_KeyColumnData.Name = "comboBox_KeyColumnData";
        this.comboBox_KeyColumnData.Size = new System.Drawing.Size(90, 21);
        this.comboBox_KeyColumnData.TabIndex = 4;
        this.comboBox_KeyColumnData.SelectedIndexChanged += new System.EventHandler(this.comboBox_KeyColumnData_SelectedIndexChanged);
        // 
        // comboBox_PreviewRowsToRead
        // 
        this.comboBox_PreviewRowsToRead.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBox_PreviewRowsToRead.FormattingEnabled = true;
        this.comboBox_PreviewRowsToRead.Location = new System.Drawing.Point(109, 48);
        this.comboBox_PreviewRowsToRead.Name = "comboBox_PreviewRowsToRead";
        this.comboBox_PreviewRowsToRead.Size = new System.Drawing.Size(90, 21);
        this.comboBox_PreviewRowsToRead.TabIndex = 5;
        this.comboBox_PreviewRowsToRead.SelectedIndexChanged += new System.EventHandler(this.comboBox_PreviewRowsToRead_SelectedIndexChanged);
        // 
        // label_PreviewRowsToRead
        // 
        this.label_PreviewRowsToRead.Location = new System.Drawing.Point(16, 46);
        this.label_PreviewRowsToRead.Name = "label_PreviewRowsToRead";
        this.label_PreviewRowsToRead.Size = new System.Drawing.Size(87, 26);
        this.label_PreviewRowsToRead.TabIndex = 50;
        this.label_PreviewRowsToRead.Text = "Top Position";
        this.label_PreviewRowsToRead.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // button_Cancel
        // 
        this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.button_Cancel.Image = ResourceBitmaps.CancelIcon();
        this.button_Cancel.Location = new System.Drawing.Point(532, 289);
        this.button_Cancel.Name = "button_Cancel";
        this.button_Cancel.Size = new System.Drawing.Size(87, 28);
        this.button_Cancel.TabIndex = 47;
        this.button_Cancel.UseVisualStyleBackColor = true;
        // 
        // button_OK
        // 
        this.button_OK.Image = ResourceBitmaps.OkIcon();
        this.button_OK.Location = new System.Drawing.Point(439, 289);
        this.button_OK.Name = "button_OK";
        this.button_OK.Size = new System.Drawing.Size(87, 28);
        this.button_OK.TabIndex = 46;
        this.button_OK.UseVisualStyleBackColor = true;
        this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
        // 
        // dataGridView
        // 
        this.dataGridView.AllowUserToAddRows = false;
        this.dataGridView.AllowUserToDeleteRows = false;
        this.dataGridView.AllowUserToResizeColumns = false;
        this.dataGridView.AllowUserToResizeRows = false;
        this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Control;
        this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
        this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dataGridView.ColumnHeadersVisible = false;
        dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        this.dataGridView.DefaultCellStyle = dataGridViewCellStyle1;
        this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
        this.dataGridView.Location = new System.Drawing.Point(15, 22);
        this.dataGridView.MultiSelect = false;
        this.dataGridView.Name = "dataGridView";
        this.dataGridView.ReadOnly = true;
        this.dataGridView.RowHeadersVisible = false;
        this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
        this.dataGridView.ScrollBars = System.Windows.Forms.ScrollBars.None;
        this.dataGridView.Size = new System.Drawing.Size(179, 110);
        this.dataGridView.TabIndex = 48;
        // 
        // groupBox_PreviewResults
        // 
        this.groupBox_PreviewResults.Controls.Add(this.dataGridView);
        this.groupBox_PreviewResults.Location = new System.Drawing.Point(405, 97);
        this.groupBox_PreviewResults.Name = "groupBox_PreviewResults";
        this.groupBox_PreviewResults.Size = new System.Drawing.Size(214, 186);
        this.groupBox_PreviewResults.TabIndex = 49;
        this.groupBox_PreviewResults.TabStop = false;
        this.groupBox_PreviewResults.Text = "Preview Results";
        // 
        // ColumnPickerForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.ClientSize = new System.Drawing.Size(631, 325);
        this.ControlBox = false;
        this.Controls.Add(this.groupBox_PreviewResults);
        this.Controls.Add(this.button_Cancel);
        this.Controls.Add(this.button_OK);
        this.Controls.Add(this.groupBox_KeyColumns);
        this.Controls.Add(this.groupBox_SelectColumns);
        this.Controls.Add(this.groupBox_FileInfo);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.KeyPreview = true;
        this.Name = "ColumnPickerForm";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Key Data Selection [";
        this.Load += new System.EventHandler(this.ColumnPickerForm_Load);
        this.Shown += new System.EventHandler(this.ColumnPickerForm_Shown);
        this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form2_KeyUp);
        this.groupBox_FileInfo.ResumeLayout(false);
        this.groupBox_FileInfo.PerformLayout();
        this.groupBox_SelectColumns.ResumeLayout(false);
        this.groupBox_KeyColumns.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
        this.groupBox_PreviewResults.ResumeLayout(false);
        this.ResumeLayout(false);

    }
    #endregion
} // Column picker form
