/*
 * Runs a text terminal window. Enter echoes the typed line in black into the read-only output box
 * and writes it to AppState.Device, and text received from the device is appended in blue. Input
 * arrives one of two ways, depending on AppState.UsesSerialPort: through a serial DataReceived
 * callback that is marshalled to the UI thread, or through a poll timer that calls ReadPending.
 * Receiving starts only after the first successful write and stops when the form closes. A second
 * timer counts down the send or receive icon and then restores the idle icon, and a 40-entry
 * command history is stepped through with Up and Down.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

public sealed class TerminalForm : Form
{
  /// <summary>
  /// historyCount is the number of filled history slots (at most 40) and historyIndex is the slot
  /// on display. historyState is -1 after load, 0 after typing or sending, 1 after Up and 2 after
  /// Down.
  /// </summary>
  int historyCount, historyIndex, historyState;

  /// <summary>
  /// Milliseconds left before the activity icon reverts. Each 10 ms tick subtracts 10, so a value
  /// of 100 reaches 0 after ten ticks and the eleventh tick restores the idle image.
  /// </summary>
  int indicatorTicks;

  /// <summary>
  /// Print state is kept in fields so that each PrintPage call continues from where the previous
  /// page stopped.
  /// </summary>
  string[] printLines;

  /// <summary>
  /// printCharOffset tracks the position in outputBox.Text of the current line's first character.
  /// It advances by the line length plus one separator per split entry.
  /// </summary>
  int printLineIndex, printCharOffset;

  /// <summary>
  /// The newest command is at index 0, and older ones shift toward the end.
  /// </summary>
  string[] history = new string[40];

  /// <summary>
  /// Used only when the device is not a serial port.
  /// </summary>
  private Timer pollTimer = new Timer();

  private Timer indicatorTimer = new Timer();

  System.ComponentModel.IContainer components;

  private Label infoLabel;

  private Button saveButton;

  private Button printButton;

  private Button clearButton;

  private Label headerLabel;

  private RichTextBox outputBox;

  private TextBox inputBox;

  private PictureBox activityIcon;

  private SaveFileDialog saveFileDialog;

  private PrintDialog printDialog;

  private PrintDocument printDocument;

  private ToolTip toolTip;

  public Button closeButton;

  private PictureBox receiveIcon;

  private PictureBox sendIcon;

  private PictureBox idleIcon;
  /// <summary>
  /// The serial callback is installed but listening stays off, and the poll timer is configured but
  /// stays disabled. Both start on the first successful send.
  /// </summary>
  public TerminalForm()
  {
    InitializeComponent();

    if (!AppState.UsesSerialPort)
    {
      BackColor = Color.FromArgb(240, 240, 240);
      AppState.ApplyClassicStyle(Controls);
    }

    indicatorTimer.Enabled = false;
    indicatorTimer.Interval = 10;
    indicatorTimer.Tick += RefreshUpYellow;

    printDocument.PrintPage += new PrintPageEventHandler(PrintDocumentPage);

    if (AppState.UsesSerialPort)
    {
      AppState.Device.DataReceived = new DataSource.LineCallback(SerialDataReceived);
      AppState.Device.SetListening(false);
    }
    else
    {
      AppState.Device.SetListening(false);
      pollTimer.Enabled = false;
      pollTimer.Interval = 60;
      pollTimer.Tick += RefreshTextBox;
      AppState.ApplyClassicStyle(Controls);
    }
  }

  void FormLoad(object sender, EventArgs e)
  {
    historyIndex = 0;
    historyState = -1;
    // The placeholder text is compared again on the first send and cleared if it is still the
    // whole output.
    outputBox.Text = StringTable.Get(218889137);
  }

  void RefreshUpYellow(object sender, EventArgs e)
  {
    if (indicatorTicks > 0)
    {
      indicatorTicks -= indicatorTimer.Interval;
    }
    else
    {
      indicatorTimer.Enabled = false;
      activityIcon.Image = idleIcon.Image;
    }
  }

  /// <summary>
  /// Serial data arrives on a non-UI thread, so the call re-enters itself through Invoke before
  /// touching controls. Moving the caret to the end makes SelectedText append the text in the
  /// chosen colour.
  /// </summary>
  void AppendReceivedText(string text)
  {
    if (outputBox.InvokeRequired)
    {
      AppendTextHandler handler = new AppendTextHandler(AppendReceivedText);
      Invoke(handler, new object[] { text });
      return;
    }
    outputBox.SelectionStart = outputBox.Text.Length;
    outputBox.SelectionColor = Color.Blue;
    outputBox.SelectedText = text;
    outputBox.ScrollToCaret();
    activityIcon.Image = receiveIcon.Image;
    indicatorTicks = 100;
    indicatorTimer.Enabled = true;
  }

  /// <summary>
  /// Runs on the serial port's event thread and removes every occurrence of a table string before
  /// appending.
  /// </summary>
  void SerialDataReceived(object sender, SerialDataReceivedEventArgs e)
  {
    SerialPort port = (SerialPort)sender;
    if (port.BytesToRead == 0)
    {
      return;
    }
    string text = port.ReadExisting();
    if (text.Length > 0)
    {
      text = text.Replace(StringTable.Get(218833787), string.Empty);
      AppendReceivedText(text);
    }
  }

  void RemoveDisplay(object sender, EventArgs e)
  {
    if (MessageBox.Show(this, StringTable.Get(218889194), StringTable.Get(218889181), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
    {
      outputBox.Text = string.Empty;
    }
    inputBox.Focus();
  }

  public void PrintOutput(object sender, EventArgs e)
  {
    if (outputBox.Text.Length == 0)
    {
      MessageBox.Show(this, StringTable.Get(218889275), StringTable.Get(218889221), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      inputBox.Focus();
      return;
    }

    // The form stays disabled during the print dialog. The outer catch shows the error and restores
    // it if anything throws.
    Enabled = false;
    Cursor = Cursors.WaitCursor;
    try
    {
      // Split treats '\r' and '\n' as separate separators, so a "\r\n" pair yields an empty entry.
      // PrintDocumentPage skips empty entries but still counts them.
      printLines = outputBox.Text.Split(new char[] { '\r', '\n' });
      printLineIndex = 0;
      printCharOffset = 0;
      if (PrinterSettings.InstalledPrinters.Count > 0)
      {
        printDialog.Document = printDocument;
        if (printDialog.ShowDialog(this) == DialogResult.OK)
        {
          try
          {
            printDocument.Print();
          }
          catch (Exception err)
          {
            MessageBox.Show(err.Message, StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }
        }
      }
      else
      {
        MessageBox.Show(this, StringTable.Get(218889322), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }
      Enabled = true;
      Cursor = Cursors.Default;
      inputBox.Focus();
    }
    catch (Exception err)
    {
      MessageBox.Show(err.Message, StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      Enabled = true;
      Cursor = Cursors.Default;
      inputBox.Focus();
    }
  }

  /// <summary>
  /// The RichTextBox selection is moved to each line's start so that SelectionColor gives that
  /// line's colour. Lines advance by 15 units, so with a margin top of 100 and a bottom of 1000, 60
  /// entries fit before HasMorePages asks for another page.
  /// </summary>
  void PrintDocumentPage(object sender, PrintPageEventArgs e)
  {
    int x = e.MarginBounds.Left;
    int y = e.MarginBounds.Top;
    while (printLineIndex < printLines.Count())
    {
      if (printLines[printLineIndex].Length > 0)
      {
        outputBox.SelectionStart = printCharOffset;
        Brush brush = new SolidBrush(outputBox.SelectionColor);
        e.Graphics.DrawString(printLines[printLineIndex], outputBox.Font, brush, x, y);
        printCharOffset = printCharOffset + printLines[printLineIndex].Length;
        brush.Dispose();
      }
      printLineIndex++;
      printCharOffset++;
      y += 15;
      if (y >= e.MarginBounds.Bottom)
      {
        e.HasMorePages = true;
        return;
      }
    }
    e.HasMorePages = false;
  }

  /// <summary>
  /// The output is saved as plain text, so the blue and black colouring is lost. Cancelling the
  /// dialog re-enables the form without saving.
  /// </summary>
  void SaveOutput(object sender, EventArgs e)
  {
    if (outputBox.Text.Length == 0)
    {
      MessageBox.Show(this, StringTable.Get(218889275), StringTable.Get(218889221), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      inputBox.Focus();
      return;
    }

    Enabled = false;
    Cursor = Cursors.WaitCursor;

    saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    saveFileDialog.Title = StringTable.Get(218889290);
    saveFileDialog.Filter = StringTable.Get(218889305);

    if (saveFileDialog.ShowDialog(this) == DialogResult.Cancel)
    {
      Enabled = true;
      Cursor = Cursors.Default;
      return;
    }

    try
    {
      outputBox.SaveFile(saveFileDialog.FileName, RichTextBoxStreamType.PlainText);
      inputBox.Focus();
    }
    catch (Exception err)
    {
      MessageBox.Show(this, StringTable.Get(218889448) + err.Message, StringTable.Get(218837858), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      inputBox.Focus();
    }
    Enabled = true;
    Cursor = Cursors.Default;
  }

  /// <summary>
  /// With state 0, the next Up shows the current slot without advancing, and Down is ignored.
  /// </summary>
  public void ResetHistoryCursor()
  {
    historyState = 0;
  }

  void Exit(object sender, EventArgs e)
  {
    Close();
  }

  void InputKeyPress(object sender, KeyPressEventArgs e)
  {
    if (e.KeyChar == '\r')
    {
      if (inputBox.Text.Length == 0)
      {
        return;
      }
      if (outputBox.Text == StringTable.Get(218889137))
      {
        outputBox.Text = string.Empty;
      }
      outputBox.SelectionStart = outputBox.Text.Length;
      outputBox.SelectionColor = Color.Black;
      // The echo is inserted before command checks and before the write, so local commands and
      // failed sends still appear in the output.
      outputBox.SelectedText = inputBox.Text + StringTable.Get(218833316);
      outputBox.ScrollToCaret();
      activityIcon.Image = sendIcon.Image;
      indicatorTicks = 150;
      indicatorTimer.Enabled = true;
      // Three inputs are handled locally and never written to the device: an exact match closes
      // the form, a substring match shows a message, and another exact match offers to clear the
      // output.
      if (inputBox.Text.ToUpper() == StringTable.Get(218889466))
      {
        Close();
        e.Handled = true;
        return;
      }

      if (inputBox.Text.ToUpper().Contains(StringTable.Get(218889457)))
      {
        MessageBox.Show(this, StringTable.Get(218889411) + Environment.NewLine + StringTable.Get(218889479), StringTable.Get(218889538), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        e.Handled = true;
        return;
      }

      if (inputBox.Text.ToUpper() == StringTable.Get(218889557))
      {
        inputBox.Text = string.Empty;
        if (MessageBox.Show(this, StringTable.Get(218889635), StringTable.Get(218889617), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
          outputBox.Clear();
        }
        inputBox.Focus();
        e.Handled = true;
        return;
      }
      try
      {
        // If the write throws, the input is dropped and receiving is not started, and the line is
        // not recorded in history.
        AppState.Device.Write(inputBox.Text);
      }
      catch
      {
        MessageBox.Show(this, StringTable.Get(218889702) + Environment.NewLine + StringTable.Get(218889766), StringTable.Get(218889753), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        inputBox.Clear();

        e.Handled = true;
        return;
      }
      if (AppState.UsesSerialPort)
      {
        AppState.Device.SetListening(true);
      }
      else
      {
        pollTimer.Enabled = true;
      }
      // A repeat of the newest entry is not stored again. When all 40 slots are full, the shift
      // discards index 39 and historyCount stays at 40.
      if (inputBox.Text != history[0])
      {
        if (historyCount > 0)
        {
          for (int i = history.Length - 1; i > 0; i--)
          {
            history[i] = history[i - 1];
          }
        }
        if (historyCount < history.Length)
        {
          historyCount++;
        }
        history[0] = inputBox.Text;
      }
      historyIndex = 0;
      historyState = 0;
      inputBox.Clear();
      outputBox.SelectionStart = outputBox.Text.Length;

      e.Handled = true;
      return;
    }
    // Char 22 arrives for Ctrl-V. The clipboard text replaces the selection by hand, and the key
    // is then marked handled.
    if (e.KeyChar == 22)
    {  //Ctrl-V
      if (Clipboard.ContainsText())
      {
        inputBox.SelectedText = Clipboard.GetText();
      }
      e.Handled = true;
      return;
    }

    if (e.KeyChar == 24)
    {  //Ctrl-X
      if (inputBox.SelectedText.Length > 0)
      {
        Clipboard.SetText(inputBox.SelectedText);
        inputBox.SelectedText = string.Empty;
      }
      e.Handled = true;
      return;
    }

    // Only these characters reach the text box, along with control characters below '\n' such as
    // backspace and tab. For example, space, '!', '"', '\'', ',' and '`' are all swallowed by the
    // e.Handled line below.
    if ((e.KeyChar >= '#' && e.KeyChar <= '&') ||
        (e.KeyChar >= '(' && e.KeyChar <= '+') ||
        (e.KeyChar >= '-' && e.KeyChar <= '~' && e.KeyChar != '`') ||
        e.KeyChar < '\n')
    {
      historyIndex = 0;
      historyState = 0;
      return;
    }

    e.Handled = true;
  }
  /// <summary>
  /// Example with three entries after a send (index 0, state 0): Up shows slot 0, Up shows slot 1,
  /// Up shows slot 2, another Up stays on slot 2, and Down shows slot 1. Down does nothing until Up
  /// has been pressed.
  /// </summary>
  void InputKeyDown(object sender, KeyEventArgs e)
  {
    if (e.KeyCode == Keys.Up)
    {
      if (historyCount == 0)
      {
        return;
      }
      if (historyState > 0 &&
          historyCount > 1 &&
          (historyIndex < (historyCount - 1)))
      {
        historyIndex++;
      }
      inputBox.Text = history[historyIndex];
      inputBox.SelectionStart = history[historyIndex].Length;
      historyState = 1;
      e.Handled = true;
      return;
    }
    if (e.KeyCode == Keys.Down)
    {
      if (historyCount == 0 ||
          historyState == 0)
      {
        return;
      }
      if (historyCount > 1 &&
          historyIndex > 0)
      {
        historyIndex--;
      }
      inputBox.Text = history[historyIndex];
      inputBox.SelectionStart = history[historyIndex].Length;
      historyState = 2;
      e.Handled = true;
    }
  }

  void StopReceiving(object sender, FormClosingEventArgs e)
  {
    if (AppState.UsesSerialPort)
    {
      AppState.Device.SetListening(false);
      return;
    }
    pollTimer.Enabled = false;
  }

  /// <summary>
  /// outputBox.Tag holds the last key released. This lets C still copy when Ctrl was released first
  /// and its KeyValue was stored. Until a key has been stored, Tag is not an int, and the empty
  /// catch absorbs the failed cast.
  /// </summary>
  void OutputKeyUp(object sender, KeyEventArgs e)
  {
    if (e.Control && (e.KeyValue == 'C' || e.KeyValue == 'c'))
    {
      if (outputBox.SelectedText.Length > 0)
      {
        Clipboard.SetText(outputBox.SelectedText);
      }
      outputBox.Tag = 0;
    }
    else
    {
      if (e.KeyValue == 'C' || e.KeyValue == 'c')
      {
        try
        {
          if (((int)outputBox.Tag) == (int)Keys.ControlKey)
          {
            Clipboard.SetText(outputBox.SelectedText);
          }
        }
        catch
        {
        }
        outputBox.Tag = 0;
      }
      else
      {
        outputBox.Tag = e.KeyValue;
      }
    }

    e.Handled = true;
  }

  /// <summary>
  /// The timer is stopped while reading so that ticks cannot overlap, and it is restarted at the
  /// end. The interval shortens as more text arrives: 300 or more characters gives 20 ms, 100 to
  /// 299 gives 32 ms, 1 to 99 gives 40 ms, and nothing gives 60 ms.
  /// </summary>
  void RefreshTextBox(object sender, EventArgs e)
  {
    pollTimer.Enabled = false;
    string text = AppState.Device.ReadPending();
    int length = text.Length;
    if (length > 0)
    {
      if (length >= 300)
      {
        pollTimer.Interval = 20;
      }
      else if (length >= 100)
      {
        pollTimer.Interval = 32;
      }
      else
      {
        pollTimer.Interval = 40;
      }

      // Char 4 is stripped before display.
      text = text.Replace(Convert.ToString((char)4), string.Empty);
      length = text.Length;

      outputBox.SelectionStart = outputBox.Text.Length;
      outputBox.SelectionColor = Color.Blue;
      outputBox.SelectedText = text;
      outputBox.ScrollToCaret();

      // The input box is cleared whenever polled text arrives.
      inputBox.Clear();

      activityIcon.Image = receiveIcon.Image;
      indicatorTicks = 100;
      indicatorTimer.Enabled = true;
    }
    else
    {
      pollTimer.Interval = 60;
    }
    pollTimer.Enabled = true;
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  /// <summary>
  /// Builds the controls. The idle, send and receive picture boxes are hidden and serve only as
  /// image sources that are copied into activityIcon.
  /// </summary>
  void InitializeComponent()
  {
    components = new System.ComponentModel.Container();
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TerminalForm));
    infoLabel = new Label();
    headerLabel = new Label();
    outputBox = new RichTextBox();
    inputBox = new TextBox();
    saveFileDialog = new SaveFileDialog();
    printDialog = new PrintDialog();
    printDocument = new PrintDocument();
    toolTip = new ToolTip(components);
    closeButton = new Button();
    idleIcon = new PictureBox();
    sendIcon = new PictureBox();
    receiveIcon = new PictureBox();
    activityIcon = new PictureBox();
    clearButton = new Button();
    printButton = new Button();
    saveButton = new Button();
    ((System.ComponentModel.ISupportInitialize)idleIcon).BeginInit();
    ((System.ComponentModel.ISupportInitialize)sendIcon).BeginInit();
    ((System.ComponentModel.ISupportInitialize)receiveIcon).BeginInit();
    ((System.ComponentModel.ISupportInitialize)activityIcon).BeginInit();
    SuspendLayout();
    infoLabel.Location = new Point(288, 3);
    infoLabel.Name = StringTable.Get(218831764);
    infoLabel.Size = new Size(346, 32);
    infoLabel.TabIndex = 0;
    infoLabel.Text = StringTable.Get(218889848);
    infoLabel.TextAlign = ContentAlignment.MiddleLeft;
    headerLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    headerLabel.BackColor = Color.Gray;
    headerLabel.Font = new Font(StringTable.Get(218837038), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
    headerLabel.ForeColor = Color.White;
    headerLabel.Location = new Point(0, 41);
    headerLabel.Name = StringTable.Get(218831963);
    headerLabel.Size = new Size(639, 20);
    headerLabel.TabIndex = 6;
    headerLabel.Text = StringTable.Get(218889983);
    headerLabel.TextAlign = ContentAlignment.MiddleCenter;
    outputBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    outputBox.BackColor = SystemColors.Window;
    outputBox.Font = new Font(StringTable.Get(218838622), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
    outputBox.Location = new Point(0, 61);
    outputBox.Name = StringTable.Get(218889930);
    outputBox.ReadOnly = true;
    outputBox.Size = new Size(639, 317);
    outputBox.TabIndex = 7;
    outputBox.Text = string.Empty;
    outputBox.KeyUp += new KeyEventHandler(OutputKeyUp);
    inputBox.AcceptsReturn = true;
    inputBox.AcceptsTab = true;
    inputBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    inputBox.BackColor = Color.FromArgb(253, 251, 255);
    inputBox.Font = new Font(StringTable.Get(218838622), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
    inputBox.Location = new Point(4, 381);
    inputBox.Name = StringTable.Get(218889944);
    inputBox.Size = new Size(602, 21);
    inputBox.TabIndex = 1;
    inputBox.KeyDown += new KeyEventHandler(InputKeyDown);
    inputBox.KeyPress += new KeyPressEventHandler(InputKeyPress);
    printDialog.UseEXDialog = true;
    closeButton.Image = (Image)resources.GetObject(StringTable.Get(218890025));
    closeButton.Location = new Point(214, 5);
    closeButton.Name = StringTable.Get(218890034);
    closeButton.Size = new Size(68, 30);
    closeButton.TabIndex = 5;
    closeButton.UseVisualStyleBackColor = true;
    closeButton.Click += Exit;
    idleIcon.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
    idleIcon.Image = (Image)resources.GetObject(StringTable.Get(218889997));
    idleIcon.Location = new Point(612, 321);
    idleIcon.Name = StringTable.Get(218890089);
    idleIcon.Size = new Size(24, 23);
    idleIcon.SizeMode = PictureBoxSizeMode.CenterImage;
    idleIcon.TabIndex = 12;
    idleIcon.TabStop = false;
    idleIcon.Tag = string.Empty;
    idleIcon.Visible = false;
    sendIcon.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
    sendIcon.Image = (Image)resources.GetObject(StringTable.Get(218890099));
    sendIcon.Location = new Point(552, 321);
    sendIcon.Name = StringTable.Get(218890079);
    sendIcon.Size = new Size(24, 23);
    sendIcon.SizeMode = PictureBoxSizeMode.CenterImage;
    sendIcon.TabIndex = 11;
    sendIcon.TabStop = false;
    sendIcon.Tag = string.Empty;
    sendIcon.Visible = false;
    receiveIcon.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
    receiveIcon.Image = (Image)resources.GetObject(StringTable.Get(218890145));
    receiveIcon.Location = new Point(582, 321);
    receiveIcon.Name = StringTable.Get(218890112);
    receiveIcon.Size = new Size(24, 23);
    receiveIcon.SizeMode = PictureBoxSizeMode.CenterImage;
    receiveIcon.TabIndex = 10;
    receiveIcon.TabStop = false;
    receiveIcon.Tag = string.Empty;
    receiveIcon.Visible = false;
    activityIcon.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
    activityIcon.Image = (Image)resources.GetObject(StringTable.Get(218890217));
    activityIcon.Location = new Point(612, 381);
    activityIcon.Name = StringTable.Get(218890187);
    activityIcon.Size = new Size(24, 23);
    activityIcon.SizeMode = PictureBoxSizeMode.CenterImage;
    activityIcon.TabIndex = 9;
    activityIcon.TabStop = false;
    activityIcon.Tag = string.Empty;
    clearButton.Image = (Image)resources.GetObject(StringTable.Get(218890195));
    clearButton.Location = new Point(147, 5);
    clearButton.Name = StringTable.Get(218882107);
    clearButton.Size = new Size(68, 30);
    clearButton.TabIndex = 4;
    toolTip.SetToolTip(clearButton, StringTable.Get(218882057));
    clearButton.UseVisualStyleBackColor = true;
    clearButton.Click += RemoveDisplay;
    printButton.Image = (Image)resources.GetObject(StringTable.Get(218882073));
    printButton.Location = new Point(80, 5);
    printButton.Name = StringTable.Get(218882146);
    printButton.Size = new Size(68, 30);
    printButton.TabIndex = 3;
    toolTip.SetToolTip(printButton, StringTable.Get(218882173));
    printButton.UseVisualStyleBackColor = true;
    printButton.Click += PrintOutput;
    saveButton.Image = (Image)resources.GetObject(StringTable.Get(218882121));
    saveButton.Location = new Point(13, 5);
    saveButton.Name = StringTable.Get(218882141);
    saveButton.Size = new Size(68, 30);
    saveButton.TabIndex = 2;
    toolTip.SetToolTip(saveButton, StringTable.Get(218882223));
    saveButton.UseVisualStyleBackColor = true;
    saveButton.Click += SaveOutput;
    AutoScaleDimensions = new SizeF(6f, 13f);
    AutoScaleMode = AutoScaleMode.Font;
    BackColor = SystemColors.ButtonFace;
    ClientSize = new Size(639, 407);
    Controls.Add(idleIcon);
    Controls.Add(sendIcon);
    Controls.Add(receiveIcon);
    Controls.Add(closeButton);
    Controls.Add(activityIcon);
    Controls.Add(inputBox);
    Controls.Add(outputBox);
    Controls.Add(headerLabel);
    Controls.Add(clearButton);
    Controls.Add(printButton);
    Controls.Add(saveButton);
    Controls.Add(infoLabel);
    Icon = (Icon)resources.GetObject(StringTable.Get(218864833));
    MaximizeBox = false;
    MinimizeBox = false;
    Name = StringTable.Get(218882234);
    ShowInTaskbar = false;
    StartPosition = FormStartPosition.CenterScreen;
    Text = StringTable.Get(218882184);
    FormClosing += new FormClosingEventHandler(StopReceiving);
    Load += new EventHandler(FormLoad);
    ((System.ComponentModel.ISupportInitialize)idleIcon).EndInit();
    ((System.ComponentModel.ISupportInitialize)sendIcon).EndInit();
    ((System.ComponentModel.ISupportInitialize)receiveIcon).EndInit();
    ((System.ComponentModel.ISupportInitialize)activityIcon).EndInit();
    ResumeLayout(false);
    PerformLayout();
  }
  /// <summary>
  /// Used by AppendReceivedText to marshal itself onto the UI thread.
  /// </summary>
  delegate void AppendTextHandler(string text);
}
