using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class OptionsDialog : Form
{
	private IContainer components;
	private GroupBox levelGroupBox;
	public LevelButton levelButton;
	private Label highLabel;
	private Label lowLabel;
	public TrackBar levelTrackBar;
	private Button okButton;
	private Button cancelButton;
	private Label hintLabel;
	public OptionsDialog()
	{
		InitializeComponent();
		if (!AppState.IsModernStyle)
		{
			BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
			AppState.ApplyClassicStyle(base.Controls);
			base.Height = okButton.Top + okButton.Height + 35;
		}
	}
	public void LoadLevel(object sender, EventArgs e)
	{
		// An unknown level (-1) would give track value 17 and throw: level 1 stands in, as in LevelPickerForm.
		if (AppState.FirmwareVersion < 1)
		{
			AppState.FirmwareVersion = 1;
		}
		levelTrackBar.Value = 16 - AppState.FirmwareVersion;
		if (!AppState.IsModernStyle)
		{
			AppState.ApplyClassicStyle(base.Controls);
			base.Height = cancelButton.Top + cancelButton.Height + 35;
		}
	}
	public void OnTrackValueChanged(object sender, EventArgs e)
	{
		levelButton.Text = Convert.ToString(16 - levelTrackBar.Value);
	}
	public void OnOkClick(object sender, EventArgs e)
	{
		string response = string.Empty;
		Cursor = Cursors.WaitCursor;
		Enabled = false;
		base.KeyPreview = false;
		try
		{
			if (!AppState.SendCommand(ref AppState.Device, $"STRING.{218825056}" + (16 - levelTrackBar.Value).ToString($"STRING.{218837633}"), ref response, 2500))
			{
				MessageBox.Show(this, $"STRING.{218825072}", $"STRING.{218837858}", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				Enabled = true;
				Cursor = Cursors.Default;
				base.KeyPreview = true;
			}
			else
			{
				AppState.FirmwareVersion = 16 - levelTrackBar.Value;
				Enabled = true;
				Cursor = Cursors.Default;
				DialogResult = DialogResult.OK;
			}
		}
		catch
		{
			MessageBox.Show(this, $"STRING.{218825072}", $"STRING.{218837858}", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
		Enabled = true;
		Cursor = Cursors.Default;
		base.KeyPreview = true;
	}
	private void OptionsDialog_KeyUp(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Escape)
		{
			DialogResult = DialogResult.Cancel;
		}
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent()
	{
		levelGroupBox = new System.Windows.Forms.GroupBox();
		levelButton = new LevelButton();
		highLabel = new System.Windows.Forms.Label();
		lowLabel = new System.Windows.Forms.Label();
		levelTrackBar = new System.Windows.Forms.TrackBar();
		okButton = new System.Windows.Forms.Button();
		cancelButton = new System.Windows.Forms.Button();
		hintLabel = new System.Windows.Forms.Label();
		levelGroupBox.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)levelTrackBar).BeginInit();
		SuspendLayout();
		levelGroupBox.Controls.Add(levelButton);
		levelGroupBox.Controls.Add(highLabel);
		levelGroupBox.Controls.Add(lowLabel);
		levelGroupBox.Controls.Add(levelTrackBar);
		levelGroupBox.Location = new System.Drawing.Point(13, 13);
		levelGroupBox.Name = $"STRING.{218831430}";
		levelGroupBox.Size = new System.Drawing.Size(152, 237);
		levelGroupBox.TabIndex = 0;
		levelGroupBox.TabStop = false;
		levelGroupBox.Text = $"STRING.{218825128}";
		levelButton.SetAutoScaleMode(System.Windows.Forms.AutoScaleMode.None);
		levelButton.SetFillColor(System.Drawing.Color.White);
		levelButton.SetBorderColor(System.Drawing.Color.LightGray);
		levelButton.SetHoverBorderColor(System.Drawing.Color.LightGray);
		levelButton.SetRoundedCorners(true);
		levelButton.SetBorderWidth(1);
		levelButton.SetHoverBorderWidth(1);
		levelButton.Location = new System.Drawing.Point(84, 205);
		levelButton.Name = $"STRING.{218825138}";
		levelButton.SetCornerRadius(3);
		levelButton.Size = new System.Drawing.Size(51, 23);
		levelButton.TabIndex = 26;
		levelButton.Text = $"STRING.{218831491}";
		levelButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		highLabel.AutoSize = true;
		highLabel.Location = new System.Drawing.Point(28, 25);
		highLabel.Name = $"STRING.{218831963}";
		highLabel.Size = new System.Drawing.Size(56, 13);
		highLabel.TabIndex = 2;
		highLabel.Text = $"STRING.{218825088}";
		lowLabel.AutoSize = true;
		lowLabel.Location = new System.Drawing.Point(37, 183);
		lowLabel.Name = $"STRING.{218831764}";
		lowLabel.Size = new System.Drawing.Size(47, 13);
		lowLabel.TabIndex = 1;
		lowLabel.Text = $"STRING.{218825111}";
		levelTrackBar.LargeChange = 1;
		levelTrackBar.Location = new System.Drawing.Point(90, 19);
		levelTrackBar.Maximum = 15;
		levelTrackBar.Minimum = 1;
		levelTrackBar.Name = $"STRING.{218825191}";
		levelTrackBar.Orientation = System.Windows.Forms.Orientation.Vertical;
		levelTrackBar.Size = new System.Drawing.Size(45, 183);
		levelTrackBar.TabIndex = 0;
		levelTrackBar.TickStyle = System.Windows.Forms.TickStyle.Both;
		levelTrackBar.Value = 15;
		levelTrackBar.ValueChanged += new System.EventHandler(OnTrackValueChanged);
		okButton.Image = ResourceBitmaps.OkIcon();
		okButton.Location = new System.Drawing.Point(185, 192);
		okButton.Name = $"STRING.{218831593}";
		okButton.Size = new System.Drawing.Size(87, 26);
		okButton.TabIndex = 1;
		okButton.UseVisualStyleBackColor = true;
		okButton.Click += new System.EventHandler(OnOkClick);
		cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		cancelButton.Image = ResourceBitmaps.CancelIcon();
		cancelButton.Location = new System.Drawing.Point(185, 224);
		cancelButton.Name = $"STRING.{218831589}";
		cancelButton.Size = new System.Drawing.Size(87, 26);
		cancelButton.TabIndex = 2;
		cancelButton.UseVisualStyleBackColor = true;
		hintLabel.ForeColor = System.Drawing.Color.Navy;
		hintLabel.Location = new System.Drawing.Point(182, 13);
		hintLabel.Name = $"STRING.{218831604}";
		hintLabel.Size = new System.Drawing.Size(90, 176);
		hintLabel.TabIndex = 3;
		hintLabel.Text = $"STRING.{218825205}";
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.ClientSize = new System.Drawing.Size(284, 262);
		base.Controls.Add(hintLabel);
		base.Controls.Add(cancelButton);
		base.Controls.Add(okButton);
		base.Controls.Add(levelGroupBox);
		base.KeyPreview = true;
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = $"STRING.{218825376}";
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		base.Text = $"STRING.{218825398}";
		base.Load += new System.EventHandler(LoadLevel);
		base.KeyUp += new System.Windows.Forms.KeyEventHandler(OptionsDialog_KeyUp);
		levelGroupBox.ResumeLayout(performLayout: false);
		levelGroupBox.PerformLayout();
		((System.ComponentModel.ISupportInitialize)levelTrackBar).EndInit();
		base.ResumeLayout(false);
	}
}
