/*
 * Edits print, result-logging and image-saving options, plus one text setting, all held in the
 * static Settings, and saves them with Settings.WriteConfig. OnFormLoad copies Settings into the
 * controls. The radio-button handlers then enable or disable the dependent controls as the user
 * switches options. OnOkClick validates the choices before it writes them back. The public text
 * fields and Changed flags expose the current state to the caller, and SaveChoices refreshes the
 * texts from the buttons. Cancel and Escape close without touching Settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace LorleRix
{
	public sealed class PrinterOptionsForm : Form
	{
		/// <summary>
		/// These are set by the radio handlers and by SaveChoices, each to one of two fixed strings
		/// for the on and off states.
		/// </summary>
		public string PrinterText;
		public string FileText;
		public string ExportText;

		/// <summary>
		/// Mirrors the image-saving on button as last seen by OnExportRadioChanged.
		/// </summary>
		public bool ExportEnabled;

		/// <summary>
		/// ExportChanged, FileChanged and PrinterChanged become true once the matching handler has
		/// run. This form never resets them.
		/// </summary>
		public bool ExportChanged;

		public bool FileChanged;

		public bool PrinterChanged;

		private System.ComponentModel.IContainer components;

		private GroupBox printGroupBox;

		private CheckBox printLeftCheckBox;

		private CheckBox printRightCheckBox;

		/// <summary>
		/// Rebuilt on each load from the port entry plus the installed printers. The designer's
		/// sample items are cleared first.
		/// </summary>
		private ComboBox printerNameComboBox;

		private Label printerLabel;

		private RadioButton printOffRadioButton;

		private RadioButton printOnRadioButton;

		private Label autoPrintLabel;

		private ComboBox languageComboBox;

		private ComboBox portComboBox;

		private Label languageLabel;

		private Label portLabel;

		private GroupBox fileNameGroupBox;

		/// <summary>
		/// Its text is loaded from Settings.cnsEngineeringPassword and saved back there without
		/// trimming.
		/// </summary>
		private TextBox mainFileNameTextBox;

		private Label mainFileNameLabel;

		private GroupBox saveImageGroupBox;

		private CheckBox includeFirstImageCheckBox;

		private RadioButton saveImageOffRadioButton;

		private CheckBox postMeasurementCheckBox;

		private RadioButton saveImageOnRadioButton;

		private GroupBox saveResultGroupBox;

		private RadioButton saveResultOffRadioButton;

		private RadioButton saveResultOnRadioButton;

		private Label saveResultLabel;

		private Button browseButton;

		/// <summary>
		/// ReadOnly. OnFormLoad and the browse flow with its FileOk handler set the text, and
		/// OnFileRadioChanged clears it.
		/// </summary>
		private TextBox resultPathTextBox;

		private Label resultFileLabel;

		private Button okButton;

		private Button cancelButton;

		private SaveFileDialog saveFileDialog;

		public PrinterOptionsForm()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Each block copies one group of Settings into controls. Several Checked assignments fire
		/// change handlers, so the order of the blocks decides which enabled states and texts
		/// remain at the end.
		/// </summary>
		private void OnFormLoad(object sender, EventArgs e)
		{
			// Clearing removes the designer's sample entries before the live printer list is
			// added.
			this.printerNameComboBox.Items.Clear();
			// The port entry must stay at index 0. Line 111 selects it by index, while the OK
			// handler and the selection handler find it by this exact text.
			this.printerNameComboBox.Items.Add("導向埠");

			foreach (string current in PrinterSettings.InstalledPrinters)
			{
				this.printerNameComboBox.Items.Add(current);

				// If no installed printer matches and the port entry is not chosen below, nothing
				// is selected. OK then refuses while printing is on.
				if (Settings.cnsPrinterName == current)
				{
					this.printerNameComboBox.SelectedIndex = this.printerNameComboBox.Items.Count - 1;
				}
			}

			// This runs after the printer loop, so port output overrides any installed printer
			// that matched cnsPrinterName.
			if (Settings.cnsSerialPrinter)
			{
				this.printerNameComboBox.SelectedIndex = 0;
			}

			Settings.deviceSession.RefreshPortList();
			this.portComboBox.Items.Clear();

			for (int i = 0; i < Settings.deviceSession.Ports.Count; i++)
			{
				// Entries with an empty PortName are skipped, so combo indices do not line up with Ports.
				// The choice is stored and matched by text, not by index.
				if (Settings.deviceSession.Ports[i].PortName != string.Empty)
				{
					this.portComboBox.Items.Add(Settings.deviceSession.Ports[i].PortName);

					if (Settings.deviceSession.Ports[i].PortName == Settings.cnsSerialPrinterPort)
					{
						// A saved port that is no longer listed leaves this box unselected, which
						// OK rejects when the port entry is chosen.
						this.portComboBox.SelectedIndex = this.portComboBox.Items.Count - 1;
					}
				}
			}

			this.languageComboBox.Items.Add("英文");
			this.languageComboBox.Items.Add("標準");
			this.languageComboBox.Items.Add("簡体");
			this.languageComboBox.Items.Add("繁體");
			this.languageComboBox.Items.Add("日本");
			this.languageComboBox.Items.Add("韓國");

			for (int j = 0; j < this.languageComboBox.Items.Count; j++)
			{
				// cnsSerialPrinterBaudRate holds ParseDigits's result for an item text, not the text
				// itself. The OK handler stores it the same way, so both sides must keep going
				// through ParseDigits.
				if (Settings.cnsSerialPrinterBaudRate == Settings.ParseDigits(Convert.ToString(this.languageComboBox.Items[j])))
				{
					// break keeps the first item whose ParseDigits value matches, should two texts
					// give the same number.
					this.languageComboBox.SelectedIndex = j;
					break;
				}
			}

			// Setting printOnRadioButton fires OnPrinterRadioChanged, which enables the port and
			// language boxes. The cnsSerialPrinter test below must come after it to narrow that
			// back down.
			if (Settings.cnsAutoPrinting)
			{
				this.printOnRadioButton.Checked = true;
				this.printOffRadioButton.Checked = false;

				if (Settings.cnsSerialPrinter)
				{
					this.portComboBox.Enabled = true;
					this.languageComboBox.Enabled = true;
				}
				else
				{
					this.portComboBox.Enabled = false;
					this.languageComboBox.Enabled = false;
				}
			}
			else
			{
				this.printOnRadioButton.Checked = false;
				this.printOffRadioButton.Checked = true;
				this.portComboBox.Enabled = false;
				this.languageComboBox.Enabled = false;
			}

			// printRightCheckBox holds cnsPrintPass and printLeftCheckBox holds cnsPrintFail.
			// OnOkClick writes them back in the same pairs.
			if (Settings.cnsPrintPass)
				this.printRightCheckBox.Checked = true;
			else
				this.printRightCheckBox.Checked = false;

			if (Settings.cnsPrintFail)
				this.printLeftCheckBox.Checked = true;
			else
				this.printLeftCheckBox.Checked = false;

			// Enabled is set directly here rather than left to OnFileRadioChanged, which fires
			// only if the on button actually changes state.
			if (Settings.cnsAutoLogging)
			{
				this.saveResultOnRadioButton.Checked = true;
				this.saveResultOffRadioButton.Checked = false;
				this.resultPathTextBox.Enabled = true;
				this.browseButton.Enabled = true;
			}
			else
			{
				this.saveResultOnRadioButton.Checked = false;
				this.saveResultOffRadioButton.Checked = true;
				this.resultPathTextBox.Enabled = false;
				this.browseButton.Enabled = false;
			}

			// This is set after the save-result radio buttons because OnFileRadioChanged clears
			// this box when saving is turned off.
			this.resultPathTextBox.Text = Settings.cnsLoggingFile;

			// The on button maps to cnsSerialize, includeFirstImageCheckBox to
			// cnsClearSerialOnFail and postMeasurementCheckBox to cnsClearSerialOnPass. The
			// checkboxes' Enabled state comes only from OnExportRadioChanged. When image saving
			// stays off, no change event fires and they keep the designer's disabled state.
			if (Settings.cnsSerialize)
			{
				this.saveImageOnRadioButton.Checked = true;
				this.saveImageOffRadioButton.Checked = false;
			}
			else
			{
				this.saveImageOnRadioButton.Checked = false;
				this.saveImageOffRadioButton.Checked = true;
			}

			if (Settings.cnsClearSerialOnFail)
				this.includeFirstImageCheckBox.Checked = true;
			else
				this.includeFirstImageCheckBox.Checked = false;

			if (Settings.cnsClearSerialOnPass)
				this.postMeasurementCheckBox.Checked = true;
			else
				this.postMeasurementCheckBox.Checked = false;

			this.mainFileNameTextBox.Text = Settings.cnsEngineeringPassword;

			// When Settings.isWindows is false, the form gets a fixed light grey and
			// Settings.ApplyColors receives its top-level controls.
			if (!Settings.isWindows)
			{
				base.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
				Settings.ApplyColors(Controls);
			}
		}

		/// <summary>
		/// With KeyPreview on, Escape arrives here from any focused child. Closing this way writes
		/// nothing to Settings.
		/// </summary>
		private void OnFormKeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				Close();
		}

		/// <summary>
		/// This is wired only to the "on" button's CheckedChanged, which fires on both check and
		/// uncheck. Each branch covers one direction. The flag is also set when OnFormLoad changes
		/// the buttons.
		/// </summary>
		public void OnExportRadioChanged(object sender, EventArgs e)
		{
			if (this.saveImageOnRadioButton.Checked)
			{
				this.ExportEnabled = true;
				this.postMeasurementCheckBox.Enabled = true;
				this.includeFirstImageCheckBox.Enabled = true;
				// SaveChoices uses the same two strings. Changing one here without changing it
				// there makes the two methods disagree.
				this.ExportText = "圖片开啟時";
			}

			if (this.saveImageOffRadioButton.Checked)
			{
				this.ExportEnabled = false;
				this.postMeasurementCheckBox.Enabled = false;
				this.includeFirstImageCheckBox.Enabled = false;
				this.ExportText = "測量開始時";
			}

			this.ExportChanged = true;
		}

		/// <summary>
		/// Turning saving off empties the path box. Settings.cnsLoggingFile keeps the old path
		/// because OnOkClick writes it only while saving is on.
		/// </summary>
		public void OnFileRadioChanged(object sender, EventArgs e)
		{
			// If both tests hold, the second block runs last and leaves the controls disabled.
			if (this.saveResultOnRadioButton.Checked || !this.saveResultOffRadioButton.Checked)
			{
				this.browseButton.Enabled = true;
				this.resultPathTextBox.Enabled = true;
				this.FileText = "正在保存";
			}

			if (this.saveResultOffRadioButton.Checked || !this.saveResultOnRadioButton.Checked)
			{
				this.browseButton.Enabled = false;
				this.resultPathTextBox.Text = string.Empty;
				this.resultPathTextBox.Enabled = false;
				this.FileText = "保存完成時";
			}

			this.FileChanged = true;
		}

		/// <summary>
		/// Turning printing on enables the port and language boxes whatever printer is selected.
		/// Only OnFormLoad and OnPrinterNameSelectedIndexChanged narrow them again.
		/// </summary>
		public void OnPrinterRadioChanged(object sender, EventArgs e)
		{
			if (this.printOnRadioButton.Checked || !this.printOffRadioButton.Checked)
			{
				this.printerNameComboBox.Enabled = true;
				this.printRightCheckBox.Enabled = true;
				this.printLeftCheckBox.Enabled = true;
				this.portComboBox.Enabled = true;
				this.languageComboBox.Enabled = true;
			}

			if (this.printOffRadioButton.Checked || !this.printOnRadioButton.Checked)
			{
				this.printerNameComboBox.Enabled = false;
				this.printRightCheckBox.Enabled = false;
				this.printLeftCheckBox.Enabled = false;
				this.portComboBox.Enabled = false;
				this.languageComboBox.Enabled = false;
			}

			this.PrinterChanged = true;
		}

		/// <summary>
		/// This derives the texts from the radio buttons as they are now, whether or not any change
		/// handler has run.
		/// </summary>
		public void SaveChoices()
		{
			if (this.saveImageOnRadioButton.Checked)
			{
				this.ExportText = "圖片开啟時";
			}

			if (!this.saveImageOnRadioButton.Checked)
			{
				this.ExportText = "測量開始時";
			}

			if (this.saveResultOnRadioButton.Checked)
			{
				this.FileText = "正在保存";
			}

			if (!this.saveResultOnRadioButton.Checked)
			{
				this.FileText = "保存完成時";
			}

			// PrinterText is set only here; OnPrinterRadioChanged leaves it alone.
			if (this.printOnRadioButton.Checked)
			{
				this.PrinterText = "正在列印";
			}

			if (!this.printOnRadioButton.Checked)
			{
				this.PrinterText = "列印完成時";
			}
		}

		/// <summary>
		/// Runs when the user accepts a name, before ShowDialog returns. The box therefore already
		/// shows the new path when OnBrowseClick asks about overwriting, which is why OnBrowseClick
		/// keeps the earlier path to put back.
		/// </summary>
		private void OnSaveFileDialogFileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.resultPathTextBox.Text = saveFileDialog.FileName;
			this.saveFileDialog.Filter.Insert(1, "圖片類別(*.bmp;*.jp1;*.jpeg;*.gif;*.tif;*.tiff;*.png)|*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff;*.png|全部檔案(*.*)|*.*");
			this.saveFileDialog.AddExtension = true;
		}

		private void OnPrinterNameKeyPress(object sender, KeyPressEventArgs e)
		{
			// Marks every typed character as handled so the combo box does not act on it.
			e.Handled = true;
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			// Cancel fills the text fields but writes nothing to Settings.
			this.SaveChoices();
			// Setting DialogResult on a modal form closes it.
			base.DialogResult = DialogResult.Cancel;
		}

		private void OnOkClick(object sender, EventArgs e)
		{
			// The checks run in this order and stop at the first failure. Settings is written only
			// after all of them pass.
			if (this.printOnRadioButton.Checked && this.printerNameComboBox.SelectedIndex == -1)
			{
				// A printer entry must be selected whenever printing is on, and the port entry
				// counts as one.
				MessageBox.Show("沒有選簡!", "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			// At least one of the two result checkboxes must be ticked.
			if (this.printOnRadioButton.Checked && !this.printLeftCheckBox.Checked && !this.printRightCheckBox.Checked)
			{
				MessageBox.Show("請設定自動列印頁數！", "argment", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			// SelectedItem is not null here only because the index check above already returned
			// when nothing is selected.
			if (this.printOnRadioButton.Checked && this.printerNameComboBox.SelectedItem.ToString() == "導向埠")
			{
				if (this.portComboBox.SelectedIndex == -1)
				{
					MessageBox.Show("沒有選簡", "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				if (this.languageComboBox.SelectedIndex == -1)
				{
					MessageBox.Show("沒有選語言設置", "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
			}

			// A path made only of spaces counts as empty.
			if (this.saveResultOnRadioButton.Checked && this.resultPathTextBox.Text.Trim().Length == 0)
			{
				MessageBox.Show("參數設置不完整", "argment", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			if (this.printOnRadioButton.Checked)
			{
				Settings.cnsAutoPrinting = true;

				if (this.printerNameComboBox.SelectedItem.ToString() == "導向埠")
				{
					Settings.cnsSerialPrinter = true;
					Settings.cnsSerialPrinterPort = this.portComboBox.Items[this.portComboBox.SelectedIndex].ToString();
					Settings.cnsSerialPrinterBaudRate = Settings.ParseDigits(Convert.ToString(this.languageComboBox.Items[this.languageComboBox.SelectedIndex]));
				}
				else
				{
					// Choosing a real printer leaves cnsSerialPrinterPort and cnsSerialPrinterBaudRate
					// untouched. Choosing the port entry leaves cnsPrinterName untouched.
					Settings.cnsPrinterName = Convert.ToString(this.printerNameComboBox.Items[this.printerNameComboBox.SelectedIndex]).Trim();
					Settings.cnsSerialPrinter = false;
				}

				if (this.printLeftCheckBox.Checked)
				{
					Settings.cnsPrintFail = true;
				}
				else
				{
					Settings.cnsPrintFail = false;
				}

				if (this.printRightCheckBox.Checked)
				{
					Settings.cnsPrintPass = true;
				}
				else
				{
					Settings.cnsPrintPass = false;
				}
			}
			else
			{
				// With printing off, only cnsAutoPrinting changes. cnsPrinterName, cnsSerialPrinter,
				// cnsSerialPrinterPort, cnsSerialPrinterBaudRate, cnsPrintPass and cnsPrintFail keep
				// their earlier values for the next time printing is turned on.
				Settings.cnsAutoPrinting = false;
			}

			if (this.saveResultOnRadioButton.Checked)
			{
				Settings.cnsAutoLogging = true;
				// Trimmed here, while OnFormLoad shows the stored value as it is.
				Settings.cnsLoggingFile = this.resultPathTextBox.Text.Trim();
			}
			else
			{
				// cnsLoggingFile keeps its last value when saving is off.
				Settings.cnsAutoLogging = false;
			}

			if (this.saveImageOnRadioButton.Checked)
			{
				Settings.cnsSerialize = true;

				if (this.includeFirstImageCheckBox.Checked)
				{
					Settings.cnsClearSerialOnFail = true;
				}
				else
				{
					Settings.cnsClearSerialOnFail = false;
				}

				if (this.postMeasurementCheckBox.Checked)
				{
					Settings.cnsClearSerialOnPass = true;
				}
				else
				{
					Settings.cnsClearSerialOnPass = false;
				}
			}
			else
			{
				// cnsClearSerialOnFail and cnsClearSerialOnPass keep their earlier values when image saving is off.
				Settings.cnsSerialize = false;
			}

			// Saved even when empty, and untrimmed.
			Settings.cnsEngineeringPassword = this.mainFileNameTextBox.Text;
			// WriteConfig runs only after every field above has been assigned.
			Settings.WriteConfig();
			// If WriteConfig throws, this line is skipped and the dialog stays open.
			base.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Title and Filter are reset on every click, so each browse starts with the same dialog
		/// settings.
		/// </summary>
		private void OnBrowseClick(object sender, EventArgs e)
		{
			// Any exception from the dialogs or the file check is caught here. The box keeps
			// whatever text the earlier steps gave it.
			try
			{
				this.saveFileDialog.Title = "保存位置";
				this.saveFileDialog.Filter = "圖片類型(*.*)|*.*";
				string path = this.resultPathTextBox.Text;
				// Cancelling the dialog leaves the path box as it was.
				if (this.saveFileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				// The overwrite prompt appears only for an existing file. Answering No puts back the
				// path that the box held before the dialog, whose FileOk handler has already changed it.
				if (File.Exists(this.saveFileDialog.FileName) && MessageBox.Show("要檢" + Environment.NewLine + "覆蓋", "確定", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					this.resultPathTextBox.Text = path;
					return;
				}

				this.resultPathTextBox.Text = this.saveFileDialog.FileName;
				// Moves the caret to the end of the path.
				this.resultPathTextBox.SelectionStart = this.resultPathTextBox.Text.Length;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Fires on every selection change, including those OnFormLoad makes, so the port and
		/// language boxes follow the chosen entry. OnFormLoad then sets them again from
		/// cnsAutoPrinting and cnsSerialPrinter.
		/// </summary>
		private void OnPrinterNameSelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.printerNameComboBox.SelectedItem.ToString() == "導向埠")
			{
				this.portComboBox.Enabled = true;
				this.languageComboBox.Enabled = true;
			}
			else
			{
				this.portComboBox.Enabled = false;
				this.languageComboBox.Enabled = false;
			}
		}

		/// <summary>
		/// The designer container is disposed only on a disposing call. The base form then releases
		/// its child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer defaults start each off button checked and each dependent control disabled. The
		/// change handlers are attached only to the on buttons, whose CheckedChanged fires in both
		/// directions of a switch. OnFormLoad replaces the three sample printer entries.
		/// </summary>
		private void InitializeComponent()
		{
			this.printGroupBox = new GroupBox();
			this.languageComboBox = new ComboBox();
			this.portComboBox = new ComboBox();
			this.languageLabel = new Label();
			this.portLabel = new Label();
			this.printLeftCheckBox = new CheckBox();
			this.printRightCheckBox = new CheckBox();
			this.printerNameComboBox = new ComboBox();
			this.printerLabel = new Label();
			this.printOffRadioButton = new RadioButton();
			this.printOnRadioButton = new RadioButton();
			this.autoPrintLabel = new Label();
			this.fileNameGroupBox = new GroupBox();
			this.mainFileNameTextBox = new TextBox();
			this.mainFileNameLabel = new Label();
			this.saveImageGroupBox = new GroupBox();
			this.includeFirstImageCheckBox = new CheckBox();
			this.saveImageOffRadioButton = new RadioButton();
			this.postMeasurementCheckBox = new CheckBox();
			this.saveImageOnRadioButton = new RadioButton();
			this.saveResultGroupBox = new GroupBox();
			this.browseButton = new Button();
			this.resultPathTextBox = new TextBox();
			this.resultFileLabel = new Label();
			this.saveResultOffRadioButton = new RadioButton();
			this.saveResultOnRadioButton = new RadioButton();
			this.saveResultLabel = new Label();
			this.saveFileDialog = new SaveFileDialog();
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.printGroupBox.SuspendLayout();
			this.fileNameGroupBox.SuspendLayout();
			this.saveImageGroupBox.SuspendLayout();
			this.saveResultGroupBox.SuspendLayout();
			base.SuspendLayout();
			this.printGroupBox.Controls.Add(this.languageComboBox);
			this.printGroupBox.Controls.Add(this.portComboBox);
			this.printGroupBox.Controls.Add(this.languageLabel);
			this.printGroupBox.Controls.Add(this.portLabel);
			this.printGroupBox.Controls.Add(this.printLeftCheckBox);
			this.printGroupBox.Controls.Add(this.printRightCheckBox);
			this.printGroupBox.Controls.Add(this.printerNameComboBox);
			this.printGroupBox.Controls.Add(this.printerLabel);
			this.printGroupBox.Controls.Add(this.printOffRadioButton);
			this.printGroupBox.Controls.Add(this.printOnRadioButton);
			this.printGroupBox.Controls.Add(this.autoPrintLabel);
			this.printGroupBox.Location = new System.Drawing.Point(13, 13);
			this.printGroupBox.Name = "groupBox1";
			this.printGroupBox.Size = new System.Drawing.Size(236, 210);
			this.printGroupBox.TabIndex = 0;
			this.printGroupBox.TabStop = false;
			this.printGroupBox.Text = "打印設置";
			this.languageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.languageComboBox.Enabled = false;
			this.languageComboBox.FormattingEnabled = true;
			this.languageComboBox.Location = new System.Drawing.Point(115, 174);
			this.languageComboBox.Name = "LanguageComboBox";
			this.languageComboBox.Size = new System.Drawing.Size(102, 21);
			this.languageComboBox.TabIndex = 6;
			this.portComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.portComboBox.Enabled = false;
			this.portComboBox.FormattingEnabled = true;
			this.portComboBox.Location = new System.Drawing.Point(141, 149);
			this.portComboBox.Name = "portComboBox";
			this.portComboBox.Size = new System.Drawing.Size(76, 21);
			this.portComboBox.TabIndex = 5;
			this.languageLabel.AutoSize = true;
			this.languageLabel.Location = new System.Drawing.Point(23, 177);
			this.languageLabel.Name = "label7";
			this.languageLabel.Size = new System.Drawing.Size(86, 13);
			this.languageLabel.TabIndex = 0;
			this.languageLabel.Text = "       語言:";
			this.portLabel.AutoSize = true;
			this.portLabel.Location = new System.Drawing.Point(24, 152);
			this.portLabel.Name = "label6";
			this.portLabel.Size = new System.Drawing.Size(62, 13);
			this.portLabel.TabIndex = 0;
			this.portLabel.Text = "       導向:";
			this.printLeftCheckBox.AutoSize = true;
			this.printLeftCheckBox.Enabled = false;
			this.printLeftCheckBox.Location = new System.Drawing.Point(27, 115);
			this.printLeftCheckBox.Name = "PrintLCheckBox";
			this.printLeftCheckBox.Size = new System.Drawing.Size(66, 17);
			this.printLeftCheckBox.TabIndex = 4;
			this.printLeftCheckBox.Text = "左側結果";
			this.printLeftCheckBox.UseVisualStyleBackColor = true;
			this.printRightCheckBox.AutoSize = true;
			this.printRightCheckBox.Enabled = false;
			this.printRightCheckBox.Location = new System.Drawing.Point(27, 92);
			this.printRightCheckBox.Name = "PrintRCheckBox";
			this.printRightCheckBox.Size = new System.Drawing.Size(73, 17);
			this.printRightCheckBox.TabIndex = 3;
			this.printRightCheckBox.Text = "右側結果";
			this.printRightCheckBox.UseVisualStyleBackColor = true;
			this.printerNameComboBox.BackColor = System.Drawing.SystemColors.Window;
			this.printerNameComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.printerNameComboBox.Enabled = false;
			this.printerNameComboBox.FormattingEnabled = true;
			this.printerNameComboBox.ImeMode = ImeMode.Off;
			this.printerNameComboBox.Items.AddRange(new object[] {"導向埠", "Microsoft Office Document Image Writer", "Microsoft XPS Document Writer"});
			this.printerNameComboBox.Location = new System.Drawing.Point(27, 63);
			this.printerNameComboBox.Name = "PrinterNameComboBox";
			this.printerNameComboBox.Size = new System.Drawing.Size(190, 21);
			this.printerNameComboBox.TabIndex = 2;
			this.printerNameComboBox.SelectedIndexChanged += new EventHandler(OnPrinterNameSelectedIndexChanged);
			this.printerNameComboBox.KeyPress += new KeyPressEventHandler(OnPrinterNameKeyPress);
			this.printerLabel.AutoSize = true;
			this.printerLabel.Location = new System.Drawing.Point(24, 46);
			this.printerLabel.Name = "label5";
			this.printerLabel.Size = new System.Drawing.Size(40, 13);
			this.printerLabel.TabIndex = 3;
			this.printerLabel.Text = "打印機:";
			this.printOffRadioButton.AutoSize = true;
			this.printOffRadioButton.Checked = true;
			this.printOffRadioButton.Location = new System.Drawing.Point(180, 17);
			this.printOffRadioButton.Name = "offRadioButton";
			this.printOffRadioButton.Size = new System.Drawing.Size(45, 17);
			this.printOffRadioButton.TabIndex = 1;
			this.printOffRadioButton.TabStop = true;
			this.printOffRadioButton.Text = "關閉";
			this.printOffRadioButton.UseVisualStyleBackColor = true;
			this.printOnRadioButton.AutoSize = true;
			this.printOnRadioButton.CausesValidation = false;
			this.printOnRadioButton.Location = new System.Drawing.Point(133, 17);
			this.printOnRadioButton.Name = "onRadioButton";
			this.printOnRadioButton.Size = new System.Drawing.Size(41, 17);
			this.printOnRadioButton.TabIndex = 0;
			this.printOnRadioButton.Text = "開啟";
			this.printOnRadioButton.UseVisualStyleBackColor = true;
			this.printOnRadioButton.CheckedChanged += new EventHandler(OnPrinterRadioChanged);
			this.autoPrintLabel.AutoSize = true;
			this.autoPrintLabel.Location = new System.Drawing.Point(6, 19);
			this.autoPrintLabel.Name = "label1";
			this.autoPrintLabel.Size = new System.Drawing.Size(117, 13);
			this.autoPrintLabel.TabIndex = 0;
			this.autoPrintLabel.Text = "自動列印:";
			this.fileNameGroupBox.Controls.Add(this.mainFileNameTextBox);
			this.fileNameGroupBox.Controls.Add(this.mainFileNameLabel);
			this.fileNameGroupBox.Location = new System.Drawing.Point(16, 230);
			this.fileNameGroupBox.Name = "groupBox3";
			this.fileNameGroupBox.Size = new System.Drawing.Size(233, 78);
			this.fileNameGroupBox.TabIndex = 1;
			this.fileNameGroupBox.TabStop = false;
			this.fileNameGroupBox.Text = "主檔名:";
			this.mainFileNameTextBox.Location = new System.Drawing.Point(15, 39);
			this.mainFileNameTextBox.Name = "MainFileNametextBox";
			this.mainFileNameTextBox.Size = new System.Drawing.Size(199, 20);
			this.mainFileNameTextBox.TabIndex = 7;
			this.mainFileNameLabel.AutoSize = true;
			this.mainFileNameLabel.Location = new System.Drawing.Point(12, 21);
			this.mainFileNameLabel.Name = "label2";
			this.mainFileNameLabel.Size = new System.Drawing.Size(195, 13);
			this.mainFileNameLabel.TabIndex = 0;
			this.mainFileNameLabel.Text = "自動保存文件名(Mainfile Name):";
			this.saveImageGroupBox.Controls.Add(this.includeFirstImageCheckBox);
			this.saveImageGroupBox.Controls.Add(this.saveImageOffRadioButton);
			this.saveImageGroupBox.Controls.Add(this.postMeasurementCheckBox);
			this.saveImageGroupBox.Controls.Add(this.saveImageOnRadioButton);
			this.saveImageGroupBox.Location = new System.Drawing.Point(255, 13);
			this.saveImageGroupBox.Name = "SaveBMPFileWhenDrawingGroupBox";
			this.saveImageGroupBox.Size = new System.Drawing.Size(229, 100);
			this.saveImageGroupBox.TabIndex = 2;
			this.saveImageGroupBox.TabStop = false;
			this.saveImageGroupBox.Text = "顯示圖片前是否保存圖片";
			this.includeFirstImageCheckBox.AutoSize = true;
			this.includeFirstImageCheckBox.Enabled = false;
			this.includeFirstImageCheckBox.Location = new System.Drawing.Point(34, 65);
			this.includeFirstImageCheckBox.Name = "IncludeFirstTimeVideoCheckBox";
			this.includeFirstImageCheckBox.Size = new System.Drawing.Size(93, 17);
			this.includeFirstImageCheckBox.TabIndex = 11;
			this.includeFirstImageCheckBox.Text = "包括初始影像";
			this.includeFirstImageCheckBox.UseVisualStyleBackColor = true;
			this.saveImageOffRadioButton.AutoSize = true;
			this.saveImageOffRadioButton.Checked = true;
			this.saveImageOffRadioButton.Location = new System.Drawing.Point(62, 19);
			this.saveImageOffRadioButton.Name = "offRadioButton2";
			this.saveImageOffRadioButton.Size = new System.Drawing.Size(45, 17);
			this.saveImageOffRadioButton.TabIndex = 9;
			this.saveImageOffRadioButton.TabStop = true;
			this.saveImageOffRadioButton.Text = "關閉";
			this.saveImageOffRadioButton.UseVisualStyleBackColor = true;
			this.postMeasurementCheckBox.AutoSize = true;
			this.postMeasurementCheckBox.Enabled = false;
			this.postMeasurementCheckBox.Location = new System.Drawing.Point(34, 42);
			this.postMeasurementCheckBox.Name = "PostMeasurementCheckBox";
			this.postMeasurementCheckBox.Size = new System.Drawing.Size(100, 17);
			this.postMeasurementCheckBox.TabIndex = 10;
			this.postMeasurementCheckBox.Text = "包括測量結果";
			this.postMeasurementCheckBox.UseVisualStyleBackColor = true;
			this.saveImageOnRadioButton.AutoSize = true;
			this.saveImageOnRadioButton.Location = new System.Drawing.Point(15, 19);
			this.saveImageOnRadioButton.Name = "onRadioButton2";
			this.saveImageOnRadioButton.Size = new System.Drawing.Size(41, 17);
			this.saveImageOnRadioButton.TabIndex = 8;
			this.saveImageOnRadioButton.Text = "開啟";
			this.saveImageOnRadioButton.UseVisualStyleBackColor = true;
			this.saveImageOnRadioButton.CheckedChanged += new EventHandler(OnExportRadioChanged);
			this.saveResultGroupBox.Controls.Add(this.browseButton);
			this.saveResultGroupBox.Controls.Add(this.resultPathTextBox);
			this.saveResultGroupBox.Controls.Add(this.resultFileLabel);
			this.saveResultGroupBox.Controls.Add(this.saveResultOffRadioButton);
			this.saveResultGroupBox.Controls.Add(this.saveResultOnRadioButton);
			this.saveResultGroupBox.Controls.Add(this.saveResultLabel);
			this.saveResultGroupBox.Location = new System.Drawing.Point(256, 120);
			this.saveResultGroupBox.Name = "SaveMeasurementClickGroupBox";
			this.saveResultGroupBox.Size = new System.Drawing.Size(228, 100);
			this.saveResultGroupBox.TabIndex = 3;
			this.saveResultGroupBox.TabStop = false;
			this.saveResultGroupBox.Text = "保存量測結果到檔案";
			this.browseButton.Enabled = false;
			this.browseButton.Location = new System.Drawing.Point(182, 68);
			this.browseButton.Name = "btnSaveFileNameBrowse";
			this.browseButton.Size = new System.Drawing.Size(39, 23);
			this.browseButton.TabIndex = 15;
			this.browseButton.Text = "瀏覽";
			this.browseButton.UseVisualStyleBackColor = true;
			this.browseButton.Click += new EventHandler(OnBrowseClick);
			this.resultPathTextBox.Enabled = false;
			this.resultPathTextBox.Location = new System.Drawing.Point(12, 70);
			this.resultPathTextBox.Name = "SaveMeasuredPHResultPathTextBox";
			this.resultPathTextBox.ReadOnly = true;
			this.resultPathTextBox.Size = new System.Drawing.Size(163, 20);
			this.resultPathTextBox.TabIndex = 14;
			this.resultFileLabel.AutoSize = true;
			this.resultFileLabel.Location = new System.Drawing.Point(9, 48);
			this.resultFileLabel.Name = "label3";
			this.resultFileLabel.Size = new System.Drawing.Size(26, 13);
			this.resultFileLabel.TabIndex = 16;
			this.resultFileLabel.Text = "檔名";
			this.saveResultOffRadioButton.AutoSize = true;
			this.saveResultOffRadioButton.Checked = true;
			this.saveResultOffRadioButton.Location = new System.Drawing.Point(181, 20);
			this.saveResultOffRadioButton.Name = "OffRadioButton3";
			this.saveResultOffRadioButton.Size = new System.Drawing.Size(45, 17);
			this.saveResultOffRadioButton.TabIndex = 13;
			this.saveResultOffRadioButton.TabStop = true;
			this.saveResultOffRadioButton.Text = "關閉";
			this.saveResultOffRadioButton.UseVisualStyleBackColor = true;
			this.saveResultOnRadioButton.AutoSize = true;
			this.saveResultOnRadioButton.Location = new System.Drawing.Point(134, 20);
			this.saveResultOnRadioButton.Name = "OnRadioButton3";
			this.saveResultOnRadioButton.Size = new System.Drawing.Size(41, 17);
			this.saveResultOnRadioButton.TabIndex = 12;
			this.saveResultOnRadioButton.Text = "開啟";
			this.saveResultOnRadioButton.UseVisualStyleBackColor = true;
			this.saveResultOnRadioButton.CheckedChanged += new EventHandler(OnFileRadioChanged);
			this.saveResultLabel.AutoSize = true;
			this.saveResultLabel.Location = new System.Drawing.Point(9, 22);
			this.saveResultLabel.Name = "label4";
			this.saveResultLabel.Size = new System.Drawing.Size(121, 13);
			this.saveResultLabel.TabIndex = 0;
			this.saveResultLabel.Text = "保存量測結果文件:";
			this.saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(OnSaveFileDialogFileOk);
			this.cancelButton.Image = ImageResources.GetCancelImage();
			this.cancelButton.Location = new System.Drawing.Point(403, 280);
			this.cancelButton.Name = "button2";
			this.cancelButton.Size = new System.Drawing.Size(80, 28);
			this.cancelButton.TabIndex = 17;
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new EventHandler(OnCancelClick);
			this.okButton.Image = ImageResources.GetOkImage();
			this.okButton.Location = new System.Drawing.Point(317, 280);
			this.okButton.Name = "button1";
			this.okButton.Size = new System.Drawing.Size(80, 28);
			this.okButton.TabIndex = 16;
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new EventHandler(OnOkClick);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(496, 320);
			base.ControlBox = false;
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.okButton);
			base.Controls.Add(this.saveResultGroupBox);
			base.Controls.Add(this.saveImageGroupBox);
			base.Controls.Add(this.fileNameGroupBox);
			base.Controls.Add(this.printGroupBox);
			base.KeyPreview = true;
			base.Name = "NetoptionsForm";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			base.Text = "列印、通訊/保存";
			base.Load += new EventHandler(OnFormLoad);
			this.KeyUp += new KeyEventHandler(OnFormKeyUp);
			this.printGroupBox.ResumeLayout(false);
			this.printGroupBox.PerformLayout();
			this.fileNameGroupBox.ResumeLayout(false);
			this.fileNameGroupBox.PerformLayout();
			this.saveImageGroupBox.ResumeLayout(false);
			this.saveImageGroupBox.PerformLayout();
			this.saveResultGroupBox.ResumeLayout(false);
			this.saveResultGroupBox.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
