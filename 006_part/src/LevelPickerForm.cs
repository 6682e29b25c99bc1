using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Dialog for a level from 1 to 15. The track bar is inverted: level = 16 - track value, so level 3
/// sits at track value 13. The vertical bar puts level 1 at the top.
/// </summary>
public sealed class LevelPickerForm : Form
{ // Level picker form
    private System.ComponentModel.IContainer components = null;
    private GroupBox groupBox_Crunch;
    private Button button_OK;
    private Button button_Cancel;
    public TrackBar levelTrack;
    public LevelButton valueDisplay;
    private Label label2;

    public LevelPickerForm()
    { // Constructor
        // Required to support the Windows Form Designer
        InitializeComponent();

        // Adjust the form appearance
        if (!AppState.IsNewOs)
        {
            BackColor = Color.FromArgb(240, 240, 240);
            AppState.ApplyClassicStyle(Controls);
        }
    } // Constructor

    public void LoadLevel(object sender, EventArgs e)
    { // LoadLevel()
        // A stored level above 15 would give a track value below 1 and throw.
        if (AppState.FirmwareVersion < 1)
        { // default crunch
            AppState.FirmwareVersion = 1;
        } // default crunch
        levelTrack.Value = 16 - AppState.FirmwareVersion;
        // Level 1 is the track's default value of 15, which raises no ValueChanged.
        UpdateValueDisplay(sender, e);
    } // LoadLevel()

    public void UpdateValueDisplay(object sender, EventArgs e)
    { // UpdateValueDisplay()
        // write new text
        valueDisplay.Text = Convert.ToString(16 - levelTrack.Value);
    } // UpdateValueDisplay()

    /// <summary>
    /// The form is disabled while saving. AppState.FirmwareVersion changes only after the write reports success. On
    /// failure or an exception, the dialog stays open with the old level.
    /// </summary>
    public void SaveLevel(object sender, EventArgs e)
    { // SaveLevel()
        string error = string.Empty;
        this.Cursor = Cursors.WaitCursor;
        this.Enabled = false;
        KeyPreview = false;

        // Save the level and close
        try
        {
            // "d" writes the level as a plain integer.
            if (!AppState.SendCommand(ref AppState.Device, "" + (16 - levelTrack.Value).ToString("d"), ref error, 2500))
            { // send prompt when saving fails
                MessageBox.Show(this, "Cannot write to selected directory:\r\nRestoring to last saved configuration ", "Preferences", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.Enabled = true;
                this.Cursor = Cursors.Default;
                KeyPreview = true;
                return;
            } // send prompt when saving fails
            AppState.FirmwareVersion = 16 - levelTrack.Value;
            DialogResult = DialogResult.OK;
        }
        catch
        {
            MessageBox.Show(this, "Cannot write to selected directory:\r\nRestoring to last saved configuration ", "Preferences", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        // Restores the form after both success and an exception.
        this.Enabled = true;
        this.Cursor = Cursors.Default;
        KeyPreview = true;
    } // SaveLevel()

    private void form2_KeyUp(object sender, KeyEventArgs e)
    { // form2_KeyUp()
        if (e.KeyCode == Keys.Escape)
        { // escape key
            DialogResult = DialogResult.Cancel;
        } // escape key
    } // form2_KeyUp()


    protected override void Dispose(bool disposing)
    { // dispose
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    } // dispose

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.groupBox_Crunch = new System.Windows.Forms.GroupBox();
        this.valueDisplay = new LevelButton();
        this.levelTrack = new System.Windows.Forms.TrackBar();
        this.button_OK = new System.Windows.Forms.Button();
        this.button_Cancel = new System.Windows.Forms.Button();
        this.label2 = new System.Windows.Forms.Label();
        this.groupBox_Crunch.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.levelTrack)).BeginInit();
        this.SuspendLayout();
        // 
        // groupBox_Crunch
        // 
        this.groupBox_Crunch.Controls.Add(this.valueDisplay);
        this.groupBox_Crunch.Controls.Add(this.levelTrack);
        this.groupBox_Crunch.Location = new System.Drawing.Point(13, 13);
        this.groupBox_Crunch.Name = "groupBox_Crunch";
        this.groupBox_Crunch.Size = new System.Drawing.Size(152, 237);
        this.groupBox_Crunch.TabIndex = 0;
        this.groupBox_Crunch.TabStop = false;
        this.groupBox_Crunch.Text = "Crunc[h]";
        // 
        // valueDisplay
        // 
        this.valueDisplay.SetAutoScaleMode(System.Windows.Forms.AutoScaleMode.None);
        this.valueDisplay.SetFillColor(System.Drawing.Color.White);
        this.valueDisplay.SetBorderColor(System.Drawing.Color.LightGray);
        this.valueDisplay.SetHoverBorderColor(System.Drawing.Color.LightGray);
        this.valueDisplay.SetRoundedCorners(true);
        this.valueDisplay.SetBorderWidth(1);
        this.valueDisplay.SetHoverBorderWidth(1);
        this.valueDisplay.Location = new System.Drawing.Point(42, 205);
        this.valueDisplay.Name = "label_CrunchValue";
        this.valueDisplay.SetCornerRadius(3);
        this.valueDisplay.Size = new System.Drawing.Size(51, 23);
        this.valueDisplay.TabIndex = 26;
        this.valueDisplay.Text = "0";
        this.valueDisplay.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // levelTrack
        // 
        this.levelTrack.LargeChange = 1;
        this.levelTrack.Location = new System.Drawing.Point(48, 19);
        this.levelTrack.Maximum = 15;
        this.levelTrack.Minimum = 1;
        this.levelTrack.Name = "scrollBar_Crunch";
        this.levelTrack.Orientation = System.Windows.Forms.Orientation.Vertical;
        this.levelTrack.Size = new System.Drawing.Size(45, 183);
        this.levelTrack.TabIndex = 0;
        this.levelTrack.TickStyle = System.Windows.Forms.TickStyle.Both;
        this.levelTrack.Value = 15;
        this.levelTrack.ValueChanged += new System.EventHandler(this.UpdateValueDisplay);
        // 
        // button_OK
        // 
        this.button_OK.BackColor = System.Drawing.SystemColors.Control;
        this.button_OK.Image = ResourceBitmaps.OkIcon();
        this.button_OK.Location = new System.Drawing.Point(185, 192);
        this.button_OK.Name = "button_OK";
        this.button_OK.Size = new System.Drawing.Size(87, 26);
        this.button_OK.TabIndex = 1;
        this.button_OK.UseVisualStyleBackColor = true;
        this.button_OK.Click += new System.EventHandler(this.SaveLevel);
        // 
        // button_Cancel
        // 
        this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.button_Cancel.Image = ResourceBitmaps.CancelIcon();
        this.button_Cancel.Location = new System.Drawing.Point(185, 224);
        this.button_Cancel.Name = "button_Cancel";
        this.button_Cancel.Size = new System.Drawing.Size(87, 26);
        this.button_Cancel.TabIndex = 2;
        this.button_Cancel.UseVisualStyleBackColor = true;
        // 
        // label2
        // 
        this.label2.ForeColor = System.Drawing.Color.Navy;
        this.label2.Location = new System.Drawing.Point(182, 13);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(90, 84);
        this.label2.TabIndex = 3;
        this.label2.Text = "Crunch data in the file header to stay within the 16 vector core limit. With this" +
    " header, you may crunch up to 32 vector cores into a matrix of 16.";
        // 
        // LevelPickerForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(284, 262);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.button_Cancel);
        this.Controls.Add(this.button_OK);
        this.Controls.Add(this.groupBox_Crunch);
        this.KeyPreview = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "LevelPickerForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Number of vector cores";
        this.Load += new System.EventHandler(this.LoadLevel);
        this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.form2_KeyUp);
        this.groupBox_Crunch.ResumeLayout(false);
        this.groupBox_Crunch.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.levelTrack)).EndInit();
        this.ResumeLayout(false);

    }
    #endregion
} // Level picker form
