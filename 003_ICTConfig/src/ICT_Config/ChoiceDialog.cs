/*
 * Shows a list of options and reports the pick through the static AppState. Clicking an option
 * stores its index in SelectedChoice with UserConfirmed true and closes the form, while Cancel or
 * Escape store -1 with false. Each SetMessage call adds one option and resizes the form around the
 * list.
 */
using System.Security.Cryptography;
using System.Windows.Forms;

using System;
using System.ComponentModel;
using System.Drawing;

public sealed class ChoiceDialog : System.Windows.Forms.Form
{
public ChoiceDialog()
{
InitializeComponent();
// Starts with no options, no selection and no hover row, so only SetMessage calls fill the list.
choiceLink.ClearOptions();
}
#region "Local VARIABLES"
private System.ComponentModel.IContainer components;
#endregion

#region "CALL BACKS"
private void CancelButton_Click(object sender, System.EventArgs e)
{
AppState.UserConfirmed = false;
// -1 matches the list's own no-selection value.
AppState.SelectedChoice = -1;
this.Close();
}

private void ChoiceLink_Click(object sender, System.EventArgs e)
{
// A -1 leaves the dialog open and AppState unchanged.
if (choiceLink.SelectedIndex != -1)
{
// The list sets SelectedIndex on mouse press, before it raises Click, so this is the row under the
// pointer.
AppState.SelectedChoice = choiceLink.SelectedIndex;
AppState.UserConfirmed = true;
this.Close();
}
}

/// <summary>
/// KeyPreview is set true in InitializeComponent, so Escape reaches here even when a child control
/// has focus.
/// </summary>
private void ChoiceDialog_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
{
if (e.KeyCode == Keys.Escape)
{
AppState.UserConfirmed = false;
AppState.SelectedChoice = -1;
this.Close();
}
}
#endregion
protected override void Dispose(bool disposing)
{
if (disposing && components != null)
components.Dispose();
base.Dispose(disposing);
}
public void SetMessage(string message)
{
choiceLink.AddOption(message);
// Height stacks the link, a 10 px gap, the button and 55 px; with link height 131 and button
// height 26 that is 222.
this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, choiceLink.Size.Height + 10 + cancelButton.Height + 55);
// Same 10 px gap: 42 + 131 + 10 = 183, the designer position of the button.
cancelButton.Top = choiceLink.Top + choiceLink.Height + 10;
}

private void InitializeComponent()
{
this.cancelButton = new System.Windows.Forms.Button();
this.promptLabel = new System.Windows.Forms.Label();
this.choiceLink = new FlatListLib.FlatListCtl();
this.SuspendLayout();
this.cancelButton.Image = BoardImages.GetPromptButtonImage();
this.cancelButton.Location = new System.Drawing.Point(192, 183);
this.cancelButton.Name = "cancelButton";
this.cancelButton.Size = new System.Drawing.Size(80, 26);
this.cancelButton.TabIndex = 4;
this.cancelButton.UseVisualStyleBackColor = true;
this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
this.promptLabel.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25f, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
this.promptLabel.Location = new System.Drawing.Point(12, 6);
this.promptLabel.Name = "promptLabel";
this.promptLabel.Size = new System.Drawing.Size(265, 32);
this.promptLabel.TabIndex = 5;
this.promptLabel.Text = string.Empty;
this.choiceLink.AutoSize = true;
this.choiceLink.Location = new System.Drawing.Point(12, 42);
this.choiceLink.Name = "choiceLink";
this.choiceLink.OptionsBackgroundColor = System.Drawing.SystemColors.ButtonFace;
this.choiceLink.OptionsBackgroundColorOver = System.Drawing.Color.Blue;
this.choiceLink.OptionsBackgroundColorSelected = System.Drawing.Color.BlueViolet;
this.choiceLink.OptionsCursor = System.Windows.Forms.Cursors.Hand;
this.choiceLink.OptionsFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25f);
this.choiceLink.OptionsTextColor = System.Drawing.SystemColors.ControlText;
this.choiceLink.OptionsTextOver = System.Drawing.Color.White;
this.choiceLink.OptionsTextSelected = System.Drawing.Color.White;
this.choiceLink.SelectedText = string.Empty;
this.choiceLink.Size = new System.Drawing.Size(260, 131);
this.choiceLink.TabIndex = 0;
this.choiceLink.Click += new System.EventHandler(this.ChoiceLink_Click);
this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
this.ClientSize = new System.Drawing.Size(284, 219);
this.ControlBox = false;
this.Controls.Add(this.promptLabel);
this.Controls.Add(this.cancelButton);
this.Controls.Add(this.choiceLink);
this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
this.KeyPreview = true;
this.MaximizeBox = false;
this.MinimizeBox = false;
this.Name = "ChoiceDialog";
this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
this.Text = string.Empty;
this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ChoiceDialog_KeyUp);
this.ResumeLayout(false);
this.PerformLayout();
}

private System.Windows.Forms.Button cancelButton;
private System.Windows.Forms.Label promptLabel;
private FlatListLib.FlatListCtl choiceLink;
}
