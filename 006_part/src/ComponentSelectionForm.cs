using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// Form that lets the user choose a mode and the items to include
/// </summary>
public sealed class ComponentSelectionForm : Form
{
    private int selectedIndex;

    private System.Collections.Generic.List<string> itemNames;

    private System.Collections.Generic.List<int> itemIndexes;

    private System.Collections.Generic.List<bool> itemStates;

    public string SelectedMode = StringTable.ahu(218832767);

    public List<bool> SelectedItems = new List<bool>();

    public bool AutoLaunch = true;

    /// <summary>
    /// The lists are kept by reference. selected needs at least as many entries as tables, or
    /// PopulateItems throws.
    /// </summary>
    public ComponentSelectionForm(int sel, List<string> tables, List<int> idx, List<bool> selected) {
        InitializeComponent();
        selectedIndex = sel;
        itemNames = tables;
        itemIndexes = idx;
        itemStates = selected;
        // When AppState.IsNewOs is false, the form is recolored and shortened to end 35 pixels below
        // the OK button.
        if (!AppState.IsNewOs) {
            this.BackColor = Color.FromArgb(240, 240, 240);
            AppState.ApplyClassicStyle(this.Controls);
            this.Height = okButton.Top + okButton.Height + 35;
        }
    }

    private void OnFormLoad(object sender, EventArgs e) {
        PopulateItems();
    }

    private void OnFormKeyUp(object sender, KeyEventArgs e) {
        if (e.KeyCode == Keys.Escape) {
            // This fires for keys pressed on any child control because KeyPreview is set.
            this.DialogResult = DialogResult.Cancel;
        }
    }

    private void PopulateItems() {
        // clear the list of controls and repopulate with the given items.
        itemsPanel.Controls.Clear();
        int i;
        // Boxes are stacked 5 pixels apart. If each box is 17 high, they sit at 17, 39, 61 and so
        // on.
        int yPos = 17;
        for (i = 0; i < itemNames.Count; i++) {
            CheckBox cb = new CheckBox();
            cb.Location = new Point(15, yPos);
            cb.AutoSize = true;
            cb.TextAlign = ContentAlignment.MiddleLeft;
            // OnOkClick finds each box by this same prefix plus index, so the two names must
            // match.
            cb.Name = StringTable.ahu(218832759) + i.ToString();
            cb.Text = itemNames[i];
            cb.Checked = itemStates[i];
            cb.Visible = true;
            this.itemsPanel.Controls.Add(cb);

            yPos += cb.Height + 5;
        }
    }

    private void OnOkClick(object sender, EventArgs e) {
        // If no mode radio is checked, SelectedMode falls back to the same default it starts with.
        if (modeFirstRadio.Checked) {
            SelectedMode = StringTable.ahu(218832711);
        } else if (modeSecondRadio.Checked) {
            SelectedMode = StringTable.ahu(218832735);
        } else if (modeThirdRadio.Checked) {
            SelectedMode = StringTable.ahu(218832727);
        } else {
            SelectedMode = StringTable.ahu(218832767);
        }

        AutoLaunch = autoLaunchCheck.Checked;

        // do not close the dialog unless the user selects at least one item
        SelectedItems.Clear();
        bool helpVal = false;
        for (int i = 0; i < itemNames.Count; i++) {
            bool hel = ((CheckBox)this.itemsPanel.Controls[StringTable.ahu(218832759) + i.ToString()]).Checked;
            SelectedItems.Add(hel);
            helpVal |= hel;
        }
        // DialogResult is left unset, so the form stays open. The OK button has no DialogResult of
        // its own.
        if (!helpVal) {
            MessageBox.Show(this, StringTable.ahu(218832815), StringTable.ahu(218832773), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        } else {
            this.DialogResult = DialogResult.OK;
        }
    }

    protected override void Dispose(bool disposing) {
        // Clean up any resources being used.
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.GroupBox modeGroup;

    private System.Windows.Forms.RadioButton modeDefaultRadio;

    private System.Windows.Forms.RadioButton modeThirdRadio;

    private System.Windows.Forms.RadioButton modeSecondRadio;

    private System.Windows.Forms.RadioButton modeFirstRadio;

    private System.Windows.Forms.GroupBox itemsGroup;

    private System.Windows.Forms.Panel itemsPanel;

    private System.Windows.Forms.GroupBox optionsGroup;

    private System.Windows.Forms.CheckBox autoLaunchCheck;

    private System.Windows.Forms.Button cancelButton;

    private System.Windows.Forms.Button okButton;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
        this.modeGroup = new System.Windows.Forms.GroupBox();
        this.modeDefaultRadio = new System.Windows.Forms.RadioButton();
        this.modeThirdRadio = new System.Windows.Forms.RadioButton();
        this.modeSecondRadio = new System.Windows.Forms.RadioButton();
        this.modeFirstRadio = new System.Windows.Forms.RadioButton();
        this.itemsGroup = new System.Windows.Forms.GroupBox();
        this.itemsPanel = new System.Windows.Forms.Panel();
        this.optionsGroup = new System.Windows.Forms.GroupBox();
        this.autoLaunchCheck = new System.Windows.Forms.CheckBox();
        this.cancelButton = new System.Windows.Forms.Button();
        this.okButton = new System.Windows.Forms.Button();
        this.modeGroup.SuspendLayout();
        this.itemsGroup.SuspendLayout();
        this.optionsGroup.SuspendLayout();
        this.SuspendLayout();
        // 
        // modeGroup
        // 
        this.modeGroup.Controls.Add(this.modeDefaultRadio);
        this.modeGroup.Controls.Add(this.modeThirdRadio);
        this.modeGroup.Controls.Add(this.modeSecondRadio);
        this.modeGroup.Controls.Add(this.modeFirstRadio);
        this.modeGroup.Location = new System.Drawing.Point(12, 12);
        this.modeGroup.Name = StringTable.ahu(218832867);
        this.modeGroup.Size = new System.Drawing.Size(122, 133);
        this.modeGroup.TabIndex = 1;
        this.modeGroup.TabStop = false;
        this.modeGroup.Text = StringTable.ahu(218832886);
        // 
        // modeDefaultRadio
        // 
        this.modeDefaultRadio.AutoSize = true;
        this.modeDefaultRadio.Checked = true;
        this.modeDefaultRadio.Location = new System.Drawing.Point(17, 98);
        this.modeDefaultRadio.Name = StringTable.ahu(218832862);
        this.modeDefaultRadio.Size = new System.Drawing.Size(78, 17);
        this.modeDefaultRadio.TabIndex = 4;
        this.modeDefaultRadio.TabStop = true;
        this.modeDefaultRadio.Text = StringTable.ahu(218824737);
        this.modeDefaultRadio.UseVisualStyleBackColor = true;
        // 
        // modeThirdRadio
        // 
        this.modeThirdRadio.AutoSize = true;
        this.modeThirdRadio.Location = new System.Drawing.Point(17, 75);
        this.modeThirdRadio.Name = StringTable.ahu(218824759);
        this.modeThirdRadio.Size = new System.Drawing.Size(71, 17);
        this.modeThirdRadio.TabIndex = 3;
        this.modeThirdRadio.Text = StringTable.ahu(218824728);
        this.modeThirdRadio.UseVisualStyleBackColor = true;
        // 
        // modeSecondRadio
        // 
        this.modeSecondRadio.AutoSize = true;
        this.modeSecondRadio.Location = new System.Drawing.Point(17, 52);
        this.modeSecondRadio.Name = StringTable.ahu(218824815);
        this.modeSecondRadio.Size = new System.Drawing.Size(71, 17);
        this.modeSecondRadio.TabIndex = 2;
        this.modeSecondRadio.Text = StringTable.ahu(218824822);
        this.modeSecondRadio.UseVisualStyleBackColor = true;
        // 
        // modeFirstRadio
        // 
        this.modeFirstRadio.AutoSize = true;
        this.modeFirstRadio.Location = new System.Drawing.Point(17, 30);
        this.modeFirstRadio.Name = StringTable.ahu(218824775);
        this.modeFirstRadio.Size = new System.Drawing.Size(92, 17);
        this.modeFirstRadio.TabIndex = 1;
        this.modeFirstRadio.Text = StringTable.ahu(218824866);
        this.modeFirstRadio.UseVisualStyleBackColor = true;
        // 
        // itemsGroup
        // 
        this.itemsGroup.Controls.Add(this.itemsPanel);
        this.itemsGroup.Location = new System.Drawing.Point(140, 12);
        this.itemsGroup.Name = StringTable.ahu(218824884);
        this.itemsGroup.Size = new System.Drawing.Size(252, 271);
        this.itemsGroup.TabIndex = 2;
        this.itemsGroup.TabStop = false;
        this.itemsGroup.Text = StringTable.ahu(218824859);
        // 
        // itemsPanel
        // 
        this.itemsPanel.AutoScroll = true;
        this.itemsPanel.Location = new System.Drawing.Point(6, 18);
        this.itemsPanel.Name = StringTable.ahu(218824853);
        this.itemsPanel.Size = new System.Drawing.Size(240, 239);
        this.itemsPanel.TabIndex = 7;
        // 
        // optionsGroup
        // 
        this.optionsGroup.Controls.Add(this.autoLaunchCheck);
        this.optionsGroup.Location = new System.Drawing.Point(12, 151);
        this.optionsGroup.Name = StringTable.ahu(218824948);
        this.optionsGroup.Size = new System.Drawing.Size(122, 132);
        this.optionsGroup.TabIndex = 3;
        this.optionsGroup.TabStop = false;
        this.optionsGroup.Text = StringTable.ahu(218824900);
        // 
        // autoLaunchCheck
        // 
        this.autoLaunchCheck.AutoSize = true;
        this.autoLaunchCheck.Checked = true;
        this.autoLaunchCheck.CheckState = System.Windows.Forms.CheckState.Checked;
        this.autoLaunchCheck.Location = new System.Drawing.Point(8, 19);
        this.autoLaunchCheck.Name = StringTable.ahu(218824918);
        this.autoLaunchCheck.Size = new System.Drawing.Size(104, 17);
        this.autoLaunchCheck.TabIndex = 0;
        this.autoLaunchCheck.Text = StringTable.ahu(218824996);
        this.autoLaunchCheck.UseVisualStyleBackColor = true;
        // 
        // cancelButton
        // 
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Image = ResourceBitmaps.CancelIcon();
        this.cancelButton.Location = new System.Drawing.Point(305, 289);
        this.cancelButton.Name = StringTable.ahu(218831589);
        this.cancelButton.Size = new System.Drawing.Size(87, 28);
        this.cancelButton.TabIndex = 49;
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        this.okButton.Image = ResourceBitmaps.OkIcon();
        this.okButton.Location = new System.Drawing.Point(212, 289);
        this.okButton.Name = StringTable.ahu(218832134);
        this.okButton.Size = new System.Drawing.Size(87, 28);
        this.okButton.TabIndex = 48;
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.OnOkClick);
        // 
        // ComponentSelectionForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(401, 324);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.optionsGroup);
        this.Controls.Add(this.itemsGroup);
        this.Controls.Add(this.modeGroup);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.KeyPreview = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.ahu(218824972);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = StringTable.ahu(218824988);
        this.Load += new System.EventHandler(this.OnFormLoad);
        this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnFormKeyUp);
        this.modeGroup.ResumeLayout(false);
        this.modeGroup.PerformLayout();
        this.itemsGroup.ResumeLayout(false);
        this.optionsGroup.ResumeLayout(false);
        this.optionsGroup.PerformLayout();
        this.ResumeLayout(false);

    }
}
