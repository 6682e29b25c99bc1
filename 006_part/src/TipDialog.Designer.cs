using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class TipDialog : Form
{
	private List<string> tipTexts = new List<string>();
	private List<string> tipImageKeys = new List<string>();
	private int currentIndex;
	private IContainer components;
	private Button nextButton;
	private CheckBox showTipsCheckBox;
	private PictureBox tipPictureBox;
	private Button closeButton;
	private Label tipLabel;
	private Label titleLabel;
	public TipDialog(string mode)
	{
		InitializeComponent();
		if (!AppState.IsModernStyle)
		{
			AppState.ApplyClassicStyle(base.Controls);
		}
		if (mode == $"STRING.{218871411}")
		{
			titleLabel.Text = $"STRING.{218882203}";
			base.Text = $"STRING.{218882203}";
			if (AppState.Mode == AppState.RunMode.Advanced)
			{
				tipTexts.Add($"STRING.{218882281}");
				tipImageKeys.Add($"STRING.{218836981}");
				if (AppState.Edition != AppState.EditionKind.Basic)
				{
					tipTexts.Add($"STRING.{218882404}");
					tipImageKeys.Add($"STRING.{218829182}");
				}
				tipTexts.Add($"STRING.{218882499}");
				tipImageKeys.Add($"STRING.{218836894}");
				tipTexts.Add($"STRING.{218882645}");
				tipImageKeys.Add($"STRING.{218836839}");
				tipTexts.Add($"STRING.{218882859}");
				tipImageKeys.Add($"STRING.{218828815}");
				tipTexts.Add($"STRING.{218883064}");
				tipImageKeys.Add($"STRING.{218836919}");
				tipTexts.Add($"STRING.{218883120}");
				tipImageKeys.Add($"STRING.{218836820}");
				if (AppState.Edition == AppState.EditionKind.Basic)
				{
					tipTexts.Add($"STRING.{218883222}");
					tipImageKeys.Add($"STRING.{218828901}");
				}
				else
				{
					tipTexts.Add($"STRING.{218883425}");
					tipImageKeys.Add($"STRING.{218828821}");
				}
				tipTexts.Add($"STRING.{218883581}");
				tipImageKeys.Add($"STRING.{218829140}");
				tipTexts.Add($"STRING.{218883711}");
				tipImageKeys.Add($"STRING.{218829079}");
				tipTexts.Add($"STRING.{218883798}");
				tipImageKeys.Add($"STRING.{218836957}");
				tipTexts.Add($"STRING.{218883977}");
				tipImageKeys.Add($"STRING.{218836700}");
				tipTexts.Add($"STRING.{218884194}");
				tipImageKeys.Add($"STRING.{218836748}");
				tipTexts.Add($"STRING.{218884347}");
				tipImageKeys.Add($"STRING.{218828884}");
			}
			else
			{
				tipTexts.Add($"STRING.{218882281}");
				tipImageKeys.Add($"STRING.{218836961}");
				if (AppState.Edition != AppState.EditionKind.Basic)
				{
					tipTexts.Add($"STRING.{218882404}");
					tipImageKeys.Add($"STRING.{218829182}");
				}
				tipTexts.Add($"STRING.{218882499}");
				tipImageKeys.Add($"STRING.{218836894}");
				tipTexts.Add($"STRING.{218882645}");
				tipImageKeys.Add($"STRING.{218836753}");
				if (AppState.Mode == AppState.RunMode.Standard && AppState.DeviceName.Contains($"STRING.{218853700}"))
				{
					tipTexts.Add($"STRING.{218884488}");
					tipImageKeys.Add($"STRING.{218828815}");
				}
				else
				{
					tipTexts.Add($"STRING.{218884689}");
					tipImageKeys.Add($"STRING.{218828837}");
				}
				tipTexts.Add($"STRING.{218883064}");
				tipImageKeys.Add($"STRING.{218836919}");
				tipTexts.Add($"STRING.{218884925}");
				tipImageKeys.Add($"STRING.{218836809}");
				tipTexts.Add($"STRING.{218883425}");
				tipImageKeys.Add($"STRING.{218828821}");
				tipTexts.Add($"STRING.{218883581}");
				tipImageKeys.Add($"STRING.{218829135}");
				tipTexts.Add($"STRING.{218884996}");
				tipImageKeys.Add($"STRING.{218829079}");
				tipTexts.Add($"STRING.{218883798}");
				tipImageKeys.Add($"STRING.{218836957}");
				tipTexts.Add($"STRING.{218883977}");
				tipImageKeys.Add($"STRING.{218836700}");
				tipTexts.Add($"STRING.{218884194}");
				tipImageKeys.Add($"STRING.{218836799}");
				tipTexts.Add($"STRING.{218884347}");
				tipImageKeys.Add($"STRING.{218828873}");
			}
		}
		else if (mode == $"STRING.{218866012}")
		{
			titleLabel.Text = $"STRING.{218885240}";
			base.Text = $"STRING.{218885189}";
			showTipsCheckBox.Visible = false;
			tipTexts.Add($"STRING.{218885296}");
			tipImageKeys.Add($"STRING.{218829103}");
			tipTexts.Add($"STRING.{218885608}");
			tipImageKeys.Add($"STRING.{218829109}");
			tipTexts.Add($"STRING.{218885868}");
			tipImageKeys.Add($"STRING.{218828959}");
			tipTexts.Add($"STRING.{218886013}");
			tipImageKeys.Add($"STRING.{218829051}");
			tipTexts.Add($"STRING.{218877998}");
			tipImageKeys.Add($"STRING.{218828983}");
			tipTexts.Add($"STRING.{218878128}");
			tipImageKeys.Add($"STRING.{218828993}");
		}
		Graphics graphics = CreateGraphics();
		int maxHeight = 0;
		foreach (string text in tipTexts)
		{
			SizeF size = graphics.MeasureString(text, tipLabel.Font, tipLabel.Width);
			maxHeight = Math.Max(maxHeight, Convert.ToInt32(Math.Ceiling(size.Height)));
		}
		graphics.Dispose();
		maxHeight += 4;
		if (maxHeight > tipLabel.Height)
		{
			base.Height += maxHeight - tipLabel.Height;
			tipLabel.Height = maxHeight;
		}
	}
	private void TipDialog_Load(object sender, EventArgs e)
	{
		currentIndex = 0;
		ShowTip(currentIndex);
		MainForm owner = base.Owner as MainForm;
		base.Left = owner.Left + owner.Width / 2 - base.Width / 2;
		base.Top = owner.Top + owner.Height / 2 - base.Height / 2;
		showTipsCheckBox.Checked = !AppState.HideTipsAtStartup;
	}
	private void TipDialog_KeyUp(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Escape)
		{
			DialogResult = DialogResult.Cancel;
		}
	}
	private void OnShowTipsChanged(object sender, EventArgs e)
	{
		AppState.HideTipsAtStartup = !showTipsCheckBox.Checked;
	}
	private void OnNextClick(object sender, EventArgs e)
	{
		currentIndex = (currentIndex + 1) % tipTexts.Count;
		ShowTip(currentIndex);
	}
	private void ShowTip(int index)
	{
		tipPictureBox.Image?.Dispose();
		tipPictureBox.Image = ResourceBitmaps.ResourceManager().GetObject(tipImageKeys[index]) as Image;
		tipLabel.Text = tipTexts[index];
	}
	private void OnCloseClick(object sender, EventArgs e)
	{
		if (!Modal)
		{
			Close();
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
		ComponentResourceManager resources = new ComponentResourceManager(typeof(TipDialog));
		showTipsCheckBox = new System.Windows.Forms.CheckBox();
		tipLabel = new System.Windows.Forms.Label();
		titleLabel = new System.Windows.Forms.Label();
		closeButton = new System.Windows.Forms.Button();
		tipPictureBox = new System.Windows.Forms.PictureBox();
		nextButton = new System.Windows.Forms.Button();
		((System.ComponentModel.ISupportInitialize)tipPictureBox).BeginInit();
		SuspendLayout();
		showTipsCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
		showTipsCheckBox.AutoSize = true;
		showTipsCheckBox.Location = new System.Drawing.Point(12, 467);
		showTipsCheckBox.Name = $"STRING.{218878315}";
		showTipsCheckBox.Size = new System.Drawing.Size(134, 17);
		showTipsCheckBox.TabIndex = 7;
		showTipsCheckBox.Text = $"STRING.{218878334}";
		showTipsCheckBox.UseVisualStyleBackColor = true;
		showTipsCheckBox.CheckedChanged += new System.EventHandler(OnShowTipsChanged);
		tipLabel.Font = new System.Drawing.Font($"STRING.{218837038}", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		tipLabel.Location = new System.Drawing.Point(12, 354);
		tipLabel.Name = $"STRING.{218878299}";
		tipLabel.Size = new System.Drawing.Size(400, 77);
		tipLabel.TabIndex = 10;
		tipLabel.Text = $"STRING.{218837641}";
		titleLabel.AutoSize = true;
		titleLabel.Font = new System.Drawing.Font($"STRING.{218837038}", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		titleLabel.ForeColor = System.Drawing.Color.FromArgb(98, 131, 157);
		titleLabel.Location = new System.Drawing.Point(12, 11);
		titleLabel.Name = $"STRING.{218878293}";
		titleLabel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
		titleLabel.Size = new System.Drawing.Size(94, 32);
		titleLabel.TabIndex = 18;
		titleLabel.Text = $"STRING.{218882203}";
		closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
		closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		closeButton.Image = (System.Drawing.Image)resources.GetObject($"STRING.{218889050}");
		closeButton.Location = new System.Drawing.Point(307, 441);
		closeButton.Name = $"STRING.{218831589}";
		closeButton.Size = new System.Drawing.Size(108, 43);
		closeButton.TabIndex = 9;
		closeButton.Text = $"STRING.{218878372}";
		closeButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		closeButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
		closeButton.UseVisualStyleBackColor = true;
		closeButton.Click += new System.EventHandler(OnCloseClick);
		tipPictureBox.Location = new System.Drawing.Point(12, 46);
		tipPictureBox.Name = $"STRING.{218878384}";
		tipPictureBox.Size = new System.Drawing.Size(400, 300);
		tipPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
		tipPictureBox.TabIndex = 8;
		tipPictureBox.TabStop = false;
		nextButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
		nextButton.Image = (System.Drawing.Image)resources.GetObject($"STRING.{218878349}");
		nextButton.Location = new System.Drawing.Point(192, 441);
		nextButton.Name = $"STRING.{218878353}";
		nextButton.Size = new System.Drawing.Size(108, 43);
		nextButton.TabIndex = 6;
		nextButton.Text = $"STRING.{218878435}";
		nextButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		nextButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
		nextButton.UseVisualStyleBackColor = true;
		nextButton.Click += new System.EventHandler(OnNextClick);
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		BackColor = System.Drawing.Color.White;
		base.ClientSize = new System.Drawing.Size(427, 496);
		base.Controls.Add(titleLabel);
		base.Controls.Add(tipLabel);
		base.Controls.Add(closeButton);
		base.Controls.Add(tipPictureBox);
		base.Controls.Add(showTipsCheckBox);
		base.Controls.Add(nextButton);
		base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		base.KeyPreview = true;
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = $"STRING.{218878462}";
		base.ShowInTaskbar = false;
		base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		base.Text = $"STRING.{218882203}";
		base.TopMost = true;
		base.Load += new System.EventHandler(TipDialog_Load);
		base.KeyUp += new System.Windows.Forms.KeyEventHandler(TipDialog_KeyUp);
		((System.ComponentModel.ISupportInitialize)tipPictureBox).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}
}
