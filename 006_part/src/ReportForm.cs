/*
 * Runs a measurement dialog for one row of the owner form, which is cast to MainForm. The user
 * picks a row, a count and an option, may calibrate, and then measures; the AppConfig values that
 * result are written back to that row or to every row. The dataTypes passed to the constructor
 * decide which measurement kinds are requested, which values are sent back and which summary lines
 * appear. The option texts become radio buttons. Both action handlers share lastCalibration, so a
 * measurement asks for calibration again only after five minutes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
public sealed class ReportForm : Form
{
    /// <summary>
    /// The 1-based row number shown in rowLabel. The previous and next handlers keep it between 1
    /// and AppState.ChannelCount, and it is reset to 1 on load.
    /// </summary>
    private int currentRow;
    /// <summary>
    /// Compared against fixed StringTable entries. Each match adds a measurement kind, values in
    /// GetValues and lines in BuildSummary, always in the same fixed order.
    /// </summary>
    private string[] dataTypes;
    /// <summary>
    /// Stays empty unless options are given, in which case GetSelectedOption returns an empty
    /// string.
    /// </summary>
    private RadioButton[] optionButtons;
    /// <summary>
    /// MinValue makes the elapsed time far above five minutes, so the first measurement always
    /// offers calibration.
    /// </summary>
    private DateTime lastCalibration;
    private IContainer components;
    private Button nextButton;
    private Button previousButton;
    private Label rowLabel;
    private GroupBox measurementGroup;
    private NumericUpDown countUpDown;
    private Label rowCaptionLabel;
    private GroupBox infoGroup;
    private Label countLabel;
    private Label noticeLabel;
    private PictureBox logoPictureBox;
    private Label footerLabel;
    private Label subtitleLabel;
    private Label titleLabel;
    private Label optionsLabel;
    private Button measureButton;
    private Button closeButton;
    private ProgressBar progressBar;
    private PictureBox illustrationPictureBox;
    private Label statusLabel;
    private RoundedPanel statusPanel;
    private RoundedPanel countPanel;
    private RoundedPanel rowPanel;
    private Button applyAllButton;
    private Button calibrateButton;
    public ReportForm(string[] dataTypes, string[] options)
    {
        this.optionButtons = new RadioButton[0];
        this.lastCalibration = DateTime.MinValue;
        this.InitializeComponent();
        // When AppState.IsNewOs is false, the form, the status panel and label, and two buttons
        // get the same flat grey, and the measure button's text is centred instead of
        // right-aligned.
        if (!AppState.IsNewOs)
        {
            this.BackColor = Color.FromArgb(240, 240, 240);
            AppState.ApplyClassicStyle(this.Controls);
            this.statusPanel.SetFillColor(Color.FromArgb(240, 240, 240));
            this.statusLabel.BackColor = Color.FromArgb(240, 240, 240);
            this.calibrateButton.BackColor = Color.FromArgb(240, 240, 240);
            this.applyAllButton.BackColor = Color.FromArgb(240, 240, 240);
            this.measureButton.TextAlign = ContentAlignment.MiddleCenter;
        }
        this.dataTypes = dataTypes;
        if (options.Length != 0)
        {
            this.optionButtons = new RadioButton[options.Length];
            // Buttons stack below optionsLabel, starting 2 pixels under it. Each following button
            // moves down by its height minus 2, so they overlap slightly. For example, a label at
            // top 67 with height 15 puts the first button at 84.
            int top = this.optionsLabel.Top + this.optionsLabel.Height + 2;
            for (int i = 0; i < options.Length; i++)
            {
                this.optionButtons[i] = new RadioButton();
                RadioButton radioButton = this.optionButtons[i];
                radioButton.Name = StringTable.ahu(218887907) + i.ToString();
                radioButton.AutoSize = true;
                radioButton.Location = new Point(this.optionsLabel.Left + 5, top);
                top += radioButton.Height - 2;
                radioButton.BackColor = this.countPanel.GetFillColor();
                radioButton.ForeColor = SystemColors.ControlText;
                radioButton.Text = options[i];
                // The first option starts checked, so a selection exists whenever there are
                // options.
                radioButton.Checked = (i == 0);
                radioButton.Visible = true;
                // Added to the container of optionsLabel, which is rowPanel, so the Location is in
                // that panel's coordinates.
                this.optionsLabel.Parent.Controls.Add(radioButton);
            }
        }
        // The options caption is hidden when there is nothing to choose.
        this.optionsLabel.Visible = (options.Length != 0);
    }
    private void ReportForm_Load(object sender, EventArgs e)
    {
        this.titleLabel.Text = StringTable.ahu(218887923) + AppConfig.Title;
        this.subtitleLabel.Text = StringTable.ahu(218887885) + AppConfig.Subtitle;
        this.footerLabel.Text = StringTable.ahu(218887893) + AppConfig.Footer;
        string[] prefixes = new string[]
        {
            StringTable.ahu(218830339),
            StringTable.ahu(218830360),
            StringTable.ahu(218830353)
        };
        // The first two characters of AppConfig.Subtitle choose a logo resource. If they match
        // none of the three prefixes, the logo box stays empty.
        int index = Array.IndexOf<string>(prefixes, AppConfig.Subtitle.Substring(0, 2));
        if (index != -1)
        {
            this.logoPictureBox.Image = (ResourceBitmaps.ResourceManager().GetObject(StringTable.ahu(218887992) + prefixes[index]) as Image);
        }
        // Every load starts at row 1 with backward navigation disabled.
        this.currentRow = 1;
        this.previousButton.Enabled = false;
        this.rowLabel.Text = this.currentRow.ToString();
        this.nextButton.Enabled = true;
        this.measureButton.Focus();
    }
    private void previousButton_Click(object sender, EventArgs e)
    {
        if (this.currentRow > 1)
        {
            this.currentRow--;
            this.rowLabel.Text = this.currentRow.ToString();
            // Both buttons are recomputed after each step, so reaching either end of
            // 1..ChannelCount disables that direction.
            this.nextButton.Enabled = (this.currentRow < AppState.ChannelCount);
            this.previousButton.Enabled = (this.currentRow > 1);
        }
    }
    private void nextButton_Click(object sender, EventArgs e)
    {
        if (this.currentRow < AppState.ChannelCount)
        {
            this.currentRow++;
            this.rowLabel.Text = this.currentRow.ToString();
            this.nextButton.Enabled = (this.currentRow < AppState.ChannelCount);
            this.previousButton.Enabled = (this.currentRow > 1);
        }
    }
    private void measureButton_Click(object sender, EventArgs e)
    {
        // Disabling the form and KeyPreview keeps Escape and clicks from acting while the dialogs
        // and long calls run. Both are restored at the end of the method.
        this.KeyPreview = false;
        this.Enabled = false;
        this.Cursor = Cursors.WaitCursor;
        bool cancelled = false;
        // Calibration is offered only when five or more minutes have passed since the last
        // success. For example, a success at 10:00 and a click at 10:04 goes straight to
        // measuring. Cancelling the dialog or a failed calibration stops the measurement.
        if ((DateTime.Now - this.lastCalibration).TotalMinutes >= 5.0)
        {
            using (ConfirmDialog dialog = new ConfirmDialog())
            {
                cancelled = (dialog.ShowDialog(this) == DialogResult.Cancel);
            }
            if (!cancelled)
            {
                this.progressBar.Visible = true;
                this.statusLabel.Text = StringTable.ahu(218887947);
                if (AppConfig.Calibrate(this, 0, true))
                {
                    this.statusLabel.Text = StringTable.ahu(218887957);
                    this.progressBar.Visible = false;
                    this.lastCalibration = DateTime.Now;
                }
                else
                {
                    cancelled = true;
                }
            }
        }
        if (!cancelled)
        {
            // Kinds are added in the fixed order Charge0, Mass, Ionized, Alpha, whatever the order
            // of dataTypes.
            List<AppConfig.DataKind> kinds = new List<AppConfig.DataKind>();
            if (this.dataTypes.Contains(StringTable.ahu(218844748)))
            {
                kinds.Add(AppConfig.DataKind.Charge0);
            }
            if (this.dataTypes.Contains(StringTable.ahu(218828132)))
            {
                kinds.Add(AppConfig.DataKind.Mass);
            }
            if (this.dataTypes.Contains(StringTable.ahu(218844758)))
            {
                kinds.Add(AppConfig.DataKind.Ionized);
            }
            if (this.dataTypes.Contains(StringTable.ahu(218844741)))
            {
                kinds.Add(AppConfig.DataKind.Alpha);
            }
            this.statusLabel.Text = StringTable.ahu(218888053);
            Thread.Sleep(100);
            // Cancelling this message box counts as cancelling the whole run, so the status is
            // cleared below.
            if (MessageBox.Show(this, StringTable.ahu(218888026) + Environment.NewLine + StringTable.ahu(218888100), StringTable.ahu(218838205), MessageBoxButtons.OKCancel, MessageBoxIcon.None) != DialogResult.Cancel)
            {
                this.progressBar.Visible = true;
                // The count comes from countUpDown, which is limited to 1 to 50. On success the
                // summary is shown, and the values and selected option go to the current row of
                // the owner.
                if (AppConfig.Measure(this, (int)this.countUpDown.Value, true, kinds.ToArray()))
                {
                    this.statusLabel.Text = StringTable.ahu(218888164);
                    Thread.Sleep(100);
                    this.statusLabel.Text = this.BuildSummary();
                    (base.Owner as MainForm).SetRowValues(this.currentRow, this.GetValues(), this.GetSelectedOption());
                    // Apply-to-all becomes available only after a successful measurement.
                    this.applyAllButton.Enabled = true;
                }
                else
                {
                    this.statusLabel.Text = StringTable.ahu(218888133);
                }
            }
            else
            {
                cancelled = true;
            }
        }
        // A cancelled run clears the status, while a failed measurement keeps its failure text.
        if (cancelled)
        {
            this.statusLabel.Text = string.Empty;
        }
        this.progressBar.Visible = false;
        this.Cursor = Cursors.Default;
        this.Enabled = true;
        this.KeyPreview = true;
    }
    /// <summary>
    /// Reads AppConfig after a measurement: two values for the first type, one for the second,
    /// three for the third and one for the fourth. With all four types the array holds 7 values in
    /// that order.
    /// </summary>
    private float[] GetValues()
    {
        List<float> values = new List<float>();
        if (this.dataTypes.Contains(StringTable.ahu(218844748)))
        {
            values.Add(AppConfig.WidthRatio);
            values.Add(AppConfig.HeightRatio);
        }
        if (this.dataTypes.Contains(StringTable.ahu(218828132)))
        {
            values.Add(AppConfig.Tolerance);
        }
        if (this.dataTypes.Contains(StringTable.ahu(218844758)))
        {
            values.Add(AppConfig.MarginLeft);
            values.Add(AppConfig.MarginTop);
            values.Add(AppConfig.Threshold);
        }
        if (this.dataTypes.Contains(StringTable.ahu(218844741)))
        {
            values.Add(AppConfig.OffsetX);
        }
        return values.ToArray();
    }
    /// <summary>
    /// Follows the same type order as GetValues, formatting each value with a format string from
    /// StringTable. The last type adds a line from AppConfig.SummaryLine and uses the default
    /// format for OffsetX.
    /// </summary>
    private string BuildSummary()
    {
        string summary = string.Empty;
        if (this.dataTypes.Contains(StringTable.ahu(218844748)))
        {
            summary = summary + StringTable.ahu(218888227) + AppConfig.WidthRatio.ToString(StringTable.ahu(218847703)) + Environment.NewLine;
            summary = summary + StringTable.ahu(218888249) + AppConfig.HeightRatio.ToString(StringTable.ahu(218847703)) + Environment.NewLine;
        }
        if (this.dataTypes.Contains(StringTable.ahu(218828132)))
        {
            summary = summary + StringTable.ahu(218888247) + AppConfig.Tolerance.ToString(StringTable.ahu(218888218)) + StringTable.ahu(218888215) + Environment.NewLine;
        }
        if (this.dataTypes.Contains(StringTable.ahu(218844758)))
        {
            summary = summary + StringTable.ahu(218888300) + AppConfig.MarginLeft.ToString(StringTable.ahu(218840946)) + Environment.NewLine;
            summary = summary + StringTable.ahu(218888314) + AppConfig.MarginTop.ToString(StringTable.ahu(218840946)) + Environment.NewLine;
            summary = summary + StringTable.ahu(218888304) + AppConfig.Threshold.ToString(StringTable.ahu(218840946)) + Environment.NewLine;
        }
        if (this.dataTypes.Contains(StringTable.ahu(218844741)))
        {
            summary = summary + AppConfig.SummaryLine(StringTable.ahu(218830028), AppConfig.Subtitle) + StringTable.ahu(218888270) + AppConfig.OffsetX.ToString() + Environment.NewLine;
        }
        return summary;
    }
    /// <summary>
    /// Returns the text of the first checked option, or an empty string when no option buttons
    /// exist.
    /// </summary>
    private string GetSelectedOption()
    {
        for (int i = 0; i < this.optionButtons.Length; i++)
        {
            RadioButton radioButton = this.optionButtons[i];
            if (radioButton.Checked)
            {
                return radioButton.Text;
            }
        }
        return string.Empty;
    }
    private void closeButton_Click(object sender, EventArgs e)
    {
        base.Close();
    }
    /// <summary>
    /// Writes the same values and option to every row from 1 to AppState.ChannelCount, reading
    /// AppConfig again when clicked.
    /// </summary>
    private void applyAllButton_Click(object sender, EventArgs e)
    {
        MainForm mainForm = base.Owner as MainForm;
        float[] values = this.GetValues();
        string option = this.GetSelectedOption();
        for (int i = 1; i <= AppState.ChannelCount; i++)
        {
            mainForm.SetRowValues(i, values, option);
        }
    }
    /// <summary>
    /// Escape closes the form only while it is enabled, which excludes the time a calibration or
    /// measurement is running.
    /// </summary>
    private void ReportForm_KeyUp(object sender, KeyEventArgs e)
    {
        if (!this.Enabled)
        {
            return;
        }
        if (e.KeyCode == Keys.Escape)
        {
            base.Close();
        }
    }
    /// <summary>
    /// Uses the same disable and restore pattern as measureButton_Click, but always shows the
    /// confirmation dialog, whatever lastCalibration holds. A success restarts the five-minute
    /// window.
    /// </summary>
    private void calibrateButton_Click(object sender, EventArgs e)
    {
        this.KeyPreview = false;
        this.Enabled = false;
        this.Cursor = Cursors.WaitCursor;
        bool confirmed;
        using (ConfirmDialog dialog = new ConfirmDialog())
        {
            confirmed = (dialog.ShowDialog(this) != DialogResult.Cancel);
        }
        bool calibrated = false;
        if (confirmed)
        {
            this.progressBar.Visible = true;
            this.statusLabel.Text = StringTable.ahu(218887947);
            calibrated = AppConfig.Calibrate(this, 0, true);
            if (calibrated)
            {
                this.statusLabel.Text = StringTable.ahu(218887957);
                this.progressBar.Visible = false;
                this.lastCalibration = DateTime.Now;
            }
        }
        // The status is cleared both when the user cancels and when calibration fails.
        if (!calibrated)
        {
            this.statusLabel.Text = string.Empty;
        }
        this.progressBar.Visible = false;
        this.Cursor = Cursors.Default;
        this.Enabled = true;
        this.KeyPreview = true;
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Builds the control tree. measurementGroup holds countPanel, rowPanel, statusPanel and
    /// measureButton, and infoGroup holds the labels and pictures. countUpDown is limited to 1..50
    /// and starts at 1. Layout is suspended while properties are set and resumed at the end.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ReportForm));
        this.measurementGroup = new GroupBox();
        this.rowPanel = new RoundedPanel();
        this.previousButton = new Button();
        this.rowLabel = new Label();
        this.optionsLabel = new Label();
        this.nextButton = new Button();
        this.rowCaptionLabel = new Label();
        this.statusPanel = new RoundedPanel();
        this.applyAllButton = new Button();
        this.progressBar = new ProgressBar();
        this.statusLabel = new Label();
        this.countPanel = new RoundedPanel();
        this.calibrateButton = new Button();
        this.countLabel = new Label();
        this.countUpDown = new NumericUpDown();
        this.measureButton = new Button();
        this.infoGroup = new GroupBox();
        this.noticeLabel = new Label();
        this.illustrationPictureBox = new PictureBox();
        this.logoPictureBox = new PictureBox();
        this.footerLabel = new Label();
        this.subtitleLabel = new Label();
        this.titleLabel = new Label();
        this.closeButton = new Button();
        this.measurementGroup.SuspendLayout();
        this.rowPanel.SuspendLayout();
        this.statusPanel.SuspendLayout();
        this.countPanel.SuspendLayout();
        this.countUpDown.BeginInit();
        this.infoGroup.SuspendLayout();
        ((ISupportInitialize)this.illustrationPictureBox).BeginInit();
        ((ISupportInitialize)this.logoPictureBox).BeginInit();
        base.SuspendLayout();
        this.measurementGroup.Controls.Add(this.rowPanel);
        this.measurementGroup.Controls.Add(this.statusPanel);
        this.measurementGroup.Controls.Add(this.countPanel);
        this.measurementGroup.Controls.Add(this.measureButton);
        this.measurementGroup.Location = new Point(12, 236);
        this.measurementGroup.Name = StringTable.ahu(218888263);
        this.measurementGroup.Size = new Size(611, 179);
        this.measurementGroup.TabIndex = 3;
        this.measurementGroup.TabStop = false;
        this.measurementGroup.Text = StringTable.ahu(218888279);
        this.rowPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.rowPanel.BackColor = SystemColors.Control;
        this.rowPanel.BackgroundImage = (Image)componentResourceManager.GetObject(StringTable.ahu(218888354));
        this.rowPanel.SetBorderColor(Color.Gray);
        this.rowPanel.SetCornerRadius(8);
        this.rowPanel.SetBorderWidth(0);
        this.rowPanel.Controls.Add(this.previousButton);
        this.rowPanel.Controls.Add(this.rowLabel);
        this.rowPanel.Controls.Add(this.optionsLabel);
        this.rowPanel.Controls.Add(this.nextButton);
        this.rowPanel.Controls.Add(this.rowCaptionLabel);
        this.rowPanel.Font = new Font(StringTable.ahu(218837038), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.rowPanel.ForeColor = SystemColors.Control;
        this.rowPanel.SetFillColor(Color.FromArgb(216, 216, 216));
        this.rowPanel.Location = new Point(219, 16);
        this.rowPanel.Name = StringTable.ahu(218888345);
        this.rowPanel.Size = new Size(186, 154);
        this.rowPanel.TabIndex = 24;
        this.rowPanel.SetCaption(string.Empty);
        this.previousButton.BackColor = Color.FromArgb(216, 216, 216);
        this.previousButton.FlatAppearance.BorderSize = 0;
        this.previousButton.FlatStyle = FlatStyle.Flat;
        this.previousButton.Image = (Image)componentResourceManager.GetObject(StringTable.ahu(218888420));
        this.previousButton.Location = new Point(12, 14);
        this.previousButton.Name = StringTable.ahu(218888397);
        this.previousButton.Size = new Size(50, 50);
        this.previousButton.TabIndex = 1;
        this.previousButton.UseVisualStyleBackColor = false;
        this.previousButton.Click += new EventHandler(this.previousButton_Click);
        this.rowLabel.BackColor = Color.Transparent;
        this.rowLabel.Font = new Font(StringTable.ahu(218837038), 18f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.rowLabel.ForeColor = SystemColors.ControlText;
        this.rowLabel.Location = new Point(71, 25);
        this.rowLabel.Name = StringTable.ahu(218827188);
        this.rowLabel.Size = new Size(39, 29);
        this.rowLabel.TabIndex = 2;
        this.rowLabel.Text = StringTable.ahu(218831491);
        this.rowLabel.TextAlign = ContentAlignment.TopCenter;
        this.optionsLabel.AutoSize = true;
        this.optionsLabel.BackColor = Color.Transparent;
        this.optionsLabel.Font = new Font(StringTable.ahu(218837038), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.optionsLabel.ForeColor = SystemColors.ControlText;
        this.optionsLabel.Location = new Point(54, 67);
        this.optionsLabel.Name = StringTable.ahu(218888400);
        this.optionsLabel.Size = new Size(68, 15);
        this.optionsLabel.TabIndex = 6;
        this.optionsLabel.Text = StringTable.ahu(218888484);
        this.nextButton.BackColor = Color.FromArgb(216, 216, 216);
        this.nextButton.FlatAppearance.BorderSize = 0;
        this.nextButton.FlatStyle = FlatStyle.Flat;
        this.nextButton.Image = (Image)componentResourceManager.GetObject(StringTable.ahu(218888459));
        this.nextButton.Location = new Point(119, 14);
        this.nextButton.Name = StringTable.ahu(218888464);
        this.nextButton.Size = new Size(50, 50);
        this.nextButton.TabIndex = 2;
        this.nextButton.UseVisualStyleBackColor = false;
        this.nextButton.Click += new EventHandler(this.nextButton_Click);
        this.rowCaptionLabel.AutoSize = true;
        this.rowCaptionLabel.BackColor = Color.Transparent;
        this.rowCaptionLabel.Font = new Font(StringTable.ahu(218837038), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.rowCaptionLabel.ForeColor = SystemColors.ControlText;
        this.rowCaptionLabel.Location = new Point(72, 7);
        this.rowCaptionLabel.Name = StringTable.ahu(218831764);
        this.rowCaptionLabel.Size = new Size(35, 15);
        this.rowCaptionLabel.TabIndex = 3;
        this.rowCaptionLabel.Text = StringTable.ahu(218826401);
        this.statusPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.statusPanel.BackgroundImage = (Image)componentResourceManager.GetObject(StringTable.ahu(218888551));
        this.statusPanel.SetBorderColor(Color.FromArgb(216, 216, 216));
        this.statusPanel.SetCornerRadius(8);
        this.statusPanel.SetBorderWidth(3);
        this.statusPanel.Controls.Add(this.applyAllButton);
        this.statusPanel.Controls.Add(this.progressBar);
        this.statusPanel.Controls.Add(this.statusLabel);
        this.statusPanel.Font = new Font(StringTable.ahu(218837038), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.statusPanel.ForeColor = SystemColors.ControlText;
        this.statusPanel.SetFillColor(SystemColors.Control);
        this.statusPanel.Location = new Point(421, 66);
        this.statusPanel.Name = StringTable.ahu(218888529);
        this.statusPanel.Size = new Size(184, 104);
        this.statusPanel.TabIndex = 22;
        this.statusPanel.SetCaption(StringTable.ahu(218888627));
        this.applyAllButton.Enabled = false;
        this.applyAllButton.Location = new Point(27, 80);
        this.applyAllButton.Name = StringTable.ahu(218888589);
        this.applyAllButton.Size = new Size(119, 20);
        this.applyAllButton.TabIndex = 25;
        this.applyAllButton.Text = StringTable.ahu(218888596);
        this.applyAllButton.TextAlign = ContentAlignment.TopCenter;
        this.applyAllButton.UseVisualStyleBackColor = true;
        this.applyAllButton.Click += new EventHandler(this.applyAllButton_Click);
        this.progressBar.Location = new Point(27, 67);
        this.progressBar.Name = StringTable.ahu(218867361);
        this.progressBar.Size = new Size(118, 10);
        this.progressBar.Style = ProgressBarStyle.Marquee;
        this.progressBar.TabIndex = 21;
        this.progressBar.Visible = false;
        this.statusLabel.Font = new Font(StringTable.ahu(218838622), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.statusLabel.ForeColor = Color.FromArgb(0, 0, 192);
        this.statusLabel.Location = new Point(7, 23);
        this.statusLabel.Name = StringTable.ahu(218888703);
        this.statusLabel.Size = new Size(171, 54);
        this.statusLabel.TabIndex = 54;
        this.countPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.countPanel.BackColor = SystemColors.Control;
        this.countPanel.BackgroundImage = (Image)componentResourceManager.GetObject(StringTable.ahu(218888652));
        this.countPanel.SetBorderColor(Color.Gray);
        this.countPanel.SetCornerRadius(8);
        this.countPanel.SetBorderWidth(0);
        this.countPanel.Controls.Add(this.calibrateButton);
        this.countPanel.Controls.Add(this.countLabel);
        this.countPanel.Controls.Add(this.countUpDown);
        this.countPanel.Font = new Font(StringTable.ahu(218837038), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.countPanel.ForeColor = SystemColors.Control;
        this.countPanel.SetFillColor(Color.FromArgb(216, 216, 216));
        this.countPanel.Location = new Point(7, 16);
        this.countPanel.Name = StringTable.ahu(218888742);
        this.countPanel.Size = new Size(201, 154);
        this.countPanel.TabIndex = 23;
        this.countPanel.SetCaption(string.Empty);
        this.calibrateButton.ForeColor = SystemColors.ControlText;
        this.calibrateButton.Location = new Point(17, 109);
        this.calibrateButton.Name = StringTable.ahu(218888712);
        this.calibrateButton.Size = new Size(168, 31);
        this.calibrateButton.TabIndex = 21;
        this.calibrateButton.Text = StringTable.ahu(218888733);
        this.calibrateButton.UseVisualStyleBackColor = true;
        this.calibrateButton.Click += new EventHandler(this.calibrateButton_Click);
        this.countLabel.AutoSize = true;
        this.countLabel.BackColor = Color.Transparent;
        this.countLabel.Font = new Font(StringTable.ahu(218837038), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.countLabel.ForeColor = SystemColors.ControlText;
        this.countLabel.Location = new Point(14, 13);
        this.countLabel.Name = StringTable.ahu(218831963);
        this.countLabel.Size = new Size(97, 15);
        this.countLabel.TabIndex = 5;
        this.countLabel.Text = StringTable.ahu(218888803);
        this.countUpDown.Font = new Font(StringTable.ahu(218837038), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.countUpDown.Location = new Point(31, 33);
        this.countUpDown.Maximum = new decimal(new int[]
        {
            50,
            0,
            0,
            0
        });
        this.countUpDown.Minimum = new decimal(new int[]
        {
            1,
            0,
            0,
            0
        });
        this.countUpDown.Name = StringTable.ahu(218888779);
        this.countUpDown.Size = new Size(62, 24);
        this.countUpDown.TabIndex = 0;
        this.countUpDown.Value = new decimal(new int[]
        {
            1,
            0,
            0,
            0
        });
        this.measureButton.Font = new Font(StringTable.ahu(218837038), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.measureButton.Image = (Image)componentResourceManager.GetObject(StringTable.ahu(218888784));
        this.measureButton.Location = new Point(419, 16);
        this.measureButton.Name = StringTable.ahu(218888891);
        this.measureButton.Size = new Size(186, 47);
        this.measureButton.TabIndex = 3;
        this.measureButton.Text = StringTable.ahu(218888840);
        this.measureButton.TextAlign = ContentAlignment.MiddleRight;
        this.measureButton.TextImageRelation = TextImageRelation.TextBeforeImage;
        this.measureButton.UseVisualStyleBackColor = true;
        this.measureButton.Click += new EventHandler(this.measureButton_Click);
        this.infoGroup.Controls.Add(this.noticeLabel);
        this.infoGroup.Controls.Add(this.illustrationPictureBox);
        this.infoGroup.Controls.Add(this.logoPictureBox);
        this.infoGroup.Controls.Add(this.footerLabel);
        this.infoGroup.Controls.Add(this.subtitleLabel);
        this.infoGroup.Controls.Add(this.titleLabel);
        this.infoGroup.Location = new Point(12, 12);
        this.infoGroup.Name = StringTable.ahu(218888858);
        this.infoGroup.Size = new Size(611, 218);
        this.infoGroup.TabIndex = 4;
        this.infoGroup.TabStop = false;
        this.infoGroup.Text = StringTable.ahu(218888938);
        this.noticeLabel.Font = new Font(StringTable.ahu(218837038), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.noticeLabel.ForeColor = Color.FromArgb(192, 0, 0);
        this.noticeLabel.Location = new Point(220, 19);
        this.noticeLabel.Name = StringTable.ahu(218832245);
        this.noticeLabel.Size = new Size(189, 188);
        this.noticeLabel.TabIndex = 58;
        this.noticeLabel.Text = componentResourceManager.GetString(StringTable.ahu(218888946));
        this.illustrationPictureBox.BackgroundImageLayout = ImageLayout.None;
        this.illustrationPictureBox.Image = (Image)componentResourceManager.GetObject(StringTable.ahu(218826843));
        this.illustrationPictureBox.Location = new Point(7, 19);
        this.illustrationPictureBox.Name = StringTable.ahu(218826915);
        this.illustrationPictureBox.Size = new Size(201, 188);
        this.illustrationPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
        this.illustrationPictureBox.TabIndex = 57;
        this.illustrationPictureBox.TabStop = false;
        this.logoPictureBox.BackgroundImageLayout = ImageLayout.None;
        this.logoPictureBox.Location = new Point(421, 19);
        this.logoPictureBox.Name = StringTable.ahu(218888896);
        this.logoPictureBox.Size = new Size(163, 129);
        this.logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
        this.logoPictureBox.TabIndex = 56;
        this.logoPictureBox.TabStop = false;
        this.footerLabel.AutoSize = true;
        this.footerLabel.Font = new Font(StringTable.ahu(218837038), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.footerLabel.ForeColor = Color.FromArgb(0, 0, 192);
        this.footerLabel.Location = new Point(418, 173);
        this.footerLabel.Name = StringTable.ahu(218888913);
        this.footerLabel.Size = new Size(72, 15);
        this.footerLabel.TabIndex = 55;
        this.footerLabel.Text = StringTable.ahu(218889019);
        this.subtitleLabel.AutoSize = true;
        this.subtitleLabel.Font = new Font(StringTable.ahu(218837038), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.subtitleLabel.ForeColor = Color.FromArgb(0, 0, 192);
        this.subtitleLabel.Location = new Point(418, 192);
        this.subtitleLabel.Name = StringTable.ahu(218888975);
        this.subtitleLabel.Size = new Size(100, 15);
        this.subtitleLabel.TabIndex = 54;
        this.subtitleLabel.Text = StringTable.ahu(218888989);
        this.titleLabel.AutoSize = true;
        this.titleLabel.Font = new Font(StringTable.ahu(218837038), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.titleLabel.ForeColor = Color.FromArgb(0, 0, 192);
        this.titleLabel.Location = new Point(418, 154);
        this.titleLabel.Name = StringTable.ahu(218889082);
        this.titleLabel.Size = new Size(45, 15);
        this.titleLabel.TabIndex = 53;
        this.titleLabel.Text = StringTable.ahu(218889035);
        this.closeButton.Image = (Image)componentResourceManager.GetObject(StringTable.ahu(218889050));
        this.closeButton.Location = new Point(536, 423);
        this.closeButton.Name = StringTable.ahu(218831589);
        this.closeButton.Size = new Size(87, 28);
        this.closeButton.TabIndex = 20;
        this.closeButton.UseVisualStyleBackColor = true;
        this.closeButton.Click += new EventHandler(this.closeButton_Click);
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new Size(635, 460);
        base.Controls.Add(this.closeButton);
        base.Controls.Add(this.infoGroup);
        base.Controls.Add(this.measurementGroup);
        base.FormBorderStyle = FormBorderStyle.FixedSingle;
        base.Icon = (Icon)componentResourceManager.GetObject(StringTable.ahu(218864833));
        base.KeyPreview = true;
        base.MaximizeBox = false;
        base.MinimizeBox = false;
        base.Name = StringTable.ahu(218889135);
        base.ShowInTaskbar = false;
        base.StartPosition = FormStartPosition.CenterParent;
        this.Text = StringTable.ahu(218838205);
        base.Load += new EventHandler(this.ReportForm_Load);
        base.KeyUp += new KeyEventHandler(this.ReportForm_KeyUp);
        this.measurementGroup.ResumeLayout(false);
        this.rowPanel.ResumeLayout(false);
        this.rowPanel.PerformLayout();
        this.statusPanel.ResumeLayout(false);
        this.countPanel.ResumeLayout(false);
        this.countPanel.PerformLayout();
        this.countUpDown.EndInit();
        this.infoGroup.ResumeLayout(false);
        this.infoGroup.PerformLayout();
        ((ISupportInitialize)this.illustrationPictureBox).EndInit();
        ((ISupportInitialize)this.logoPictureBox).EndInit();
        base.ResumeLayout(false);
    }
}
