using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Common frame of the small dialogs: a fixed dialog centred on its owner with its buttons at the
/// bottom right; Enter and Esc press the accept and cancel buttons.
/// </summary>
public class DialogFrame : Form
{
    protected readonly FlowLayoutPanel buttons = new FlowLayoutPanel();

    protected DialogFrame(int width, string title)
    {
        Text = title;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        ClientSize = new Size(width, 150);
        buttons.FlowDirection = FlowDirection.RightToLeft;
        buttons.Dock = DockStyle.Bottom;
        buttons.Height = 40;
        buttons.Padding = new Padding(6);
        Controls.Add(buttons);
    }

    protected Button AddButton(string text, DialogResult result)
    {
        Button button = new Button();
        button.Text = text;
        button.DialogResult = result;
        buttons.Controls.Add(button);
        if (result == DialogResult.OK || result == DialogResult.Yes) { AcceptButton = button; }
        if (result == DialogResult.Cancel || (result == DialogResult.No && CancelButton == null)) { CancelButton = button; }
        return button;
    }

    protected Label AddLabel(string text, int x, int y, int width)
    {
        Label label = new Label();
        label.Text = text;
        label.Location = new Point(x, y);
        label.Size = new Size(width, 20);
        Controls.Add(label);
        return label;
    }

    protected void AddOkCancel()
    {
        AddButton("Cancel", DialogResult.Cancel);
        AddButton("OK", DialogResult.OK);
    }
}

/// <summary>A question with the buttons and icon of a message box and an optional "don't ask again" box.</summary>
public class PromptDialog : DialogFrame
{
    public bool DontAskAgain;
    private readonly CheckBox dontAskBox = new CheckBox();

    public PromptDialog(int width, string title, string text, string extra, MessageBoxButtons buttonSet, MessageBoxIcon icon, bool showDontAsk)
        : base(width, title)
    {
        Label message = AddLabel(text + (extra.Length > 0 ? Environment.NewLine + extra : string.Empty), 12, 12, width - 24);
        message.Height = 60;
        dontAskBox.Text = "Don't ask again";
        dontAskBox.Location = new Point(12, 78);
        dontAskBox.AutoSize = true;
        dontAskBox.Visible = showDontAsk;
        Controls.Add(dontAskBox);
        switch (buttonSet)
        {
            case MessageBoxButtons.YesNoCancel: AddButton("Cancel", DialogResult.Cancel); AddButton("No", DialogResult.No); AddButton("Yes", DialogResult.Yes); break;
            case MessageBoxButtons.YesNo: AddButton("No", DialogResult.No); AddButton("Yes", DialogResult.Yes); break;
            case MessageBoxButtons.OKCancel: AddOkCancel(); break;
            default: AddButton("OK", DialogResult.OK); break;
        }
    }

    public DialogResult ShowPrompt(IWin32Window owner)
    {
        DialogResult result = ShowDialog(owner);
        DontAskAgain = dontAskBox.Checked;
        return result;
    }
}

/// <summary>Asks for a whole number (Value).</summary>
public class ValueInputDialog : DialogFrame
{
    public int Value;
    private readonly NumericUpDown valueBox = new NumericUpDown();

    public ValueInputDialog() : base(220, "Value")
    {
        valueBox.Location = new Point(12, 20);
        valueBox.Width = 190;
        valueBox.Maximum = int.MaxValue;
        valueBox.Value = Math.Max(0, AppState.FirmwareVersion);
        Controls.Add(valueBox);
        AddOkCancel();
        FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) { Value = (int)valueBox.Value; } };
    }
}

/// <summary>Options of an import: SelectedRowsOnly fills only the ticked rows.</summary>
public class ImportOptionsDialog : DialogFrame
{
    public bool SelectedRowsOnly;
    private readonly CheckBox selectedOnlyBox = new CheckBox();

    public ImportOptionsDialog() : base(260, "Import")
    {
        selectedOnlyBox.Text = "Ticked rows only";
        selectedOnlyBox.Location = new Point(12, 20);
        selectedOnlyBox.AutoSize = true;
        Controls.Add(selectedOnlyBox);
        AddOkCancel();
        FormClosing += (s, e) => { SelectedRowsOnly = selectedOnlyBox.Checked; };
    }
}

/// <summary>What the column picker took from the file: lines and mapped columns.</summary>
public class ImportSummaryDialog : DialogFrame
{
    public ImportSummaryDialog(MainForm owner) : base(260, "Import")
    {
        AddLabel("Lines: " + AppState.ImportRows.Count, 12, 20, 230);
        AddLabel("Columns: " + AppState.ImportFields.Count, 12, 44, 230);
        AddButton("OK", DialogResult.OK);
    }
}

/// <summary>A message with a second line set by SetDetail; OK or Cancel.</summary>
public class InfoDialog : DialogFrame
{
    private readonly Label detail;

    public InfoDialog(string text) : base(320, string.Empty)
    {
        AddLabel(text, 12, 12, 296).Height = 40;
        detail = AddLabel(string.Empty, 12, 56, 296);
        AddOkCancel();
    }

    public void SetDetail(string text)
    {
        detail.Text = text;
    }
}

/// <summary>The counts of a gain run (minimum, average, maximum) for the selected source, to confirm.</summary>
public class SettingsDialog : DialogFrame
{
    public SettingsDialog(int minimum, int average, int maximum, int sourceIndex, bool confirm) : base(260, "Gain")
    {
        AddLabel("Minimum: " + minimum, 12, 12, 230);
        AddLabel("Average: " + average, 12, 36, 230);
        AddLabel("Maximum: " + maximum, 12, 60, 230);
        AddLabel("Source: " + sourceIndex + (confirm ? " *" : string.Empty), 12, 84, 230);
        AddOkCancel();
    }
}

/// <summary>Asks before a calibration; Cancel leaves it out.</summary>
public class ConfirmDialog : DialogFrame
{
    public ConfirmDialog() : base(260, "Calibration")
    {
        AddOkCancel();
    }
}
