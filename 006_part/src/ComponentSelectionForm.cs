/*
 * Shows a dialog with one check box per given name, a group of separator radio buttons and a
 * header check box. The item boxes are built in a scrolling panel when the form loads. On OK, the
 * chosen separator, the header flag and each box's checked state are copied into the public fields
 * Separator, WriteHeader and SelectedItems. The dialog is accepted only when at least one box is
 * checked. Escape or the Cancel button set DialogResult to Cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// Form that lets the user choose a mode and the items to include
/// </summary>
public sealed class ComponentSelectionForm : Form
{
    private int itemCount;

    /// <summary>
    /// The number of names decides how many boxes PopulateItems creates and how many OnOkClick
    /// reads back.
    /// </summary>
    private System.Collections.Generic.List<string> itemNames;

    private System.Collections.Generic.List<int> itemIndexes;

    /// <summary>
    /// Read only to set each box's starting check. OnOkClick puts its results in SelectedItems and
    /// does not write back to this list.
    /// </summary>
    private System.Collections.Generic.List<bool> itemStates;

    public string Separator = StringTable.ahu(218832767);

    /// <summary>
    /// Rebuilt on every OK click with one entry per name, so entry i matches itemNames[i].
    /// </summary>
    public List<bool> SelectedItems = new List<bool>();

    public bool WriteHeader = true;

    /// <summary>
    /// The lists are kept by reference. selected needs at least as many entries as names, or
    /// PopulateItems throws.
    /// </summary>
    public ComponentSelectionForm(int count, List<string> names, List<int> columns, List<bool> selected) {
        InitializeComponent();
        itemCount = count;
        itemNames = names;
        itemIndexes = columns;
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

    /// <summary>
    /// KeyPreview is set in InitializeComponent, so the form sees Escape even while a child control
    /// has focus.
    /// </summary>
    private void OnFormKeyUp(object sender, KeyEventArgs e) {
        if (e.KeyCode == Keys.Escape) {
            this.DialogResult = DialogResult.Cancel;
        }
    }

    private void PopulateItems() {
        // clear the list of controls and repopulate with the given items.
        itemsPanel.Controls.Clear();
        int i;
        // Boxes are stacked 5 pixels apart. For example, if each box is 17 pixels tall, they sit
        // at y = 17, 39 and 61.
        int yPos = 17;
        for (i = 0; i < itemNames.Count; i++) {
            CheckBox cb = new CheckBox();
            cb.Location = new Point(15, yPos);
            cb.AutoSize = true;
            cb.TextAlign = ContentAlignment.MiddleLeft;
            // OnOkClick finds each box by this same prefix plus index, so both places must build
            // the name the same way.
            cb.Name = StringTable.ahu(218832759) + i.ToString();
            cb.Text = itemNames[i];
            cb.Checked = itemStates[i];
            cb.Visible = true;
            this.itemsPanel.Controls.Add(cb);

            yPos += cb.Height + 5;
        }
    }

    private void OnOkClick(object sender, EventArgs e) {
        // If no separator radio is checked, Separator falls back to the same default it starts with.
        if (separatorFirstRadio.Checked) {
            Separator = StringTable.ahu(218832711);
        } else if (separatorSecondRadio.Checked) {
            Separator = StringTable.ahu(218832735);
        } else if (separatorThirdRadio.Checked) {
            Separator = StringTable.ahu(218832727);
        } else {
            Separator = StringTable.ahu(218832767);
        }

        WriteHeader = writeHeaderCheck.Checked;

        // do not close the dialog unless the user selects at least one item
        SelectedItems.Clear();
        bool anyChecked = false;
        for (int i = 0; i < itemNames.Count; i++) {
            // The name lookup only finds a box for indexes PopulateItems created.
            bool isChecked = ((CheckBox)this.itemsPanel.Controls[StringTable.ahu(218832759) + i.ToString()]).Checked;
            SelectedItems.Add(isChecked);
            // Once any box is checked, the OR keeps anyChecked true.
            anyChecked |= isChecked;
        }
        // okButton has no DialogResult of its own, so leaving it unset after the warning keeps the
        // dialog open.
        if (!anyChecked) {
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

    private System.Windows.Forms.GroupBox separatorGroup;

    private System.Windows.Forms.RadioButton separatorDefaultRadio;

    private System.Windows.Forms.RadioButton separatorThirdRadio;

    private System.Windows.Forms.RadioButton separatorSecondRadio;

    private System.Windows.Forms.RadioButton separatorFirstRadio;

    private System.Windows.Forms.GroupBox itemsGroup;

    private System.Windows.Forms.Panel itemsPanel;

    private System.Windows.Forms.GroupBox optionsGroup;

    private System.Windows.Forms.CheckBox writeHeaderCheck;

    private System.Windows.Forms.Button cancelButton;

    private System.Windows.Forms.Button okButton;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
        this.separatorGroup = new System.Windows.Forms.GroupBox();
        this.separatorDefaultRadio = new System.Windows.Forms.RadioButton();
        this.separatorThirdRadio = new System.Windows.Forms.RadioButton();
        this.separatorSecondRadio = new System.Windows.Forms.RadioButton();
        this.separatorFirstRadio = new System.Windows.Forms.RadioButton();
        this.itemsGroup = new System.Windows.Forms.GroupBox();
        this.itemsPanel = new System.Windows.Forms.Panel();
        this.optionsGroup = new System.Windows.Forms.GroupBox();
        this.writeHeaderCheck = new System.Windows.Forms.CheckBox();
        this.cancelButton = new System.Windows.Forms.Button();
        this.okButton = new System.Windows.Forms.Button();
        this.separatorGroup.SuspendLayout();
        this.itemsGroup.SuspendLayout();
        this.optionsGroup.SuspendLayout();
        this.SuspendLayout();
        // 
        // separatorGroup
        // 
        this.separatorGroup.Controls.Add(this.separatorDefaultRadio);
        this.separatorGroup.Controls.Add(this.separatorThirdRadio);
        this.separatorGroup.Controls.Add(this.separatorSecondRadio);
        this.separatorGroup.Controls.Add(this.separatorFirstRadio);
        this.separatorGroup.Location = new System.Drawing.Point(12, 12);
        this.separatorGroup.Name = StringTable.ahu(218832867);
        this.separatorGroup.Size = new System.Drawing.Size(122, 133);
        this.separatorGroup.TabIndex = 1;
        this.separatorGroup.TabStop = false;
        this.separatorGroup.Text = StringTable.ahu(218832886);
        // 
        // separatorDefaultRadio
        // 
        this.separatorDefaultRadio.AutoSize = true;
        this.separatorDefaultRadio.Checked = true;
        this.separatorDefaultRadio.Location = new System.Drawing.Point(17, 98);
        this.separatorDefaultRadio.Name = StringTable.ahu(218832862);
        this.separatorDefaultRadio.Size = new System.Drawing.Size(78, 17);
        this.separatorDefaultRadio.TabIndex = 4;
        this.separatorDefaultRadio.TabStop = true;
        this.separatorDefaultRadio.Text = StringTable.ahu(218824737);
        this.separatorDefaultRadio.UseVisualStyleBackColor = true;
        // 
        // separatorThirdRadio
        // 
        this.separatorThirdRadio.AutoSize = true;
        this.separatorThirdRadio.Location = new System.Drawing.Point(17, 75);
        this.separatorThirdRadio.Name = StringTable.ahu(218824759);
        this.separatorThirdRadio.Size = new System.Drawing.Size(71, 17);
        this.separatorThirdRadio.TabIndex = 3;
        this.separatorThirdRadio.Text = StringTable.ahu(218824728);
        this.separatorThirdRadio.UseVisualStyleBackColor = true;
        // 
        // separatorSecondRadio
        // 
        this.separatorSecondRadio.AutoSize = true;
        this.separatorSecondRadio.Location = new System.Drawing.Point(17, 52);
        this.separatorSecondRadio.Name = StringTable.ahu(218824815);
        this.separatorSecondRadio.Size = new System.Drawing.Size(71, 17);
        this.separatorSecondRadio.TabIndex = 2;
        this.separatorSecondRadio.Text = StringTable.ahu(218824822);
        this.separatorSecondRadio.UseVisualStyleBackColor = true;
        // 
        // separatorFirstRadio
        // 
        this.separatorFirstRadio.AutoSize = true;
        this.separatorFirstRadio.Location = new System.Drawing.Point(17, 30);
        this.separatorFirstRadio.Name = StringTable.ahu(218824775);
        this.separatorFirstRadio.Size = new System.Drawing.Size(92, 17);
        this.separatorFirstRadio.TabIndex = 1;
        this.separatorFirstRadio.Text = StringTable.ahu(218824866);
        this.separatorFirstRadio.UseVisualStyleBackColor = true;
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
        this.optionsGroup.Controls.Add(this.writeHeaderCheck);
        this.optionsGroup.Location = new System.Drawing.Point(12, 151);
        this.optionsGroup.Name = StringTable.ahu(218824948);
        this.optionsGroup.Size = new System.Drawing.Size(122, 132);
        this.optionsGroup.TabIndex = 3;
        this.optionsGroup.TabStop = false;
        this.optionsGroup.Text = StringTable.ahu(218824900);
        // 
        // writeHeaderCheck
        // 
        this.writeHeaderCheck.AutoSize = true;
        this.writeHeaderCheck.Checked = true;
        this.writeHeaderCheck.CheckState = System.Windows.Forms.CheckState.Checked;
        this.writeHeaderCheck.Location = new System.Drawing.Point(8, 19);
        this.writeHeaderCheck.Name = StringTable.ahu(218824918);
        this.writeHeaderCheck.Size = new System.Drawing.Size(104, 17);
        this.writeHeaderCheck.TabIndex = 0;
        this.writeHeaderCheck.Text = StringTable.ahu(218824996);
        this.writeHeaderCheck.UseVisualStyleBackColor = true;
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
        this.Controls.Add(this.separatorGroup);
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
        this.separatorGroup.ResumeLayout(false);
        this.separatorGroup.PerformLayout();
        this.itemsGroup.ResumeLayout(false);
        this.optionsGroup.ResumeLayout(false);
        this.optionsGroup.PerformLayout();
        this.ResumeLayout(false);

    }
}
