namespace Legend_Operator_Mode
{
    partial class frmSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbPrinting = new System.Windows.Forms.GroupBox();
            this.lstSerialPrinterBaudrate = new System.Windows.Forms.ComboBox();
            this.lstSerialPrinterPort = new System.Windows.Forms.ComboBox();
            this.lblPrinterBaudrate = new System.Windows.Forms.Label();
            this.lblPrinterPort = new System.Windows.Forms.Label();
            this.chkPrintFails = new System.Windows.Forms.CheckBox();
            this.chkPrintPass = new System.Windows.Forms.CheckBox();
            this.lstPrinters = new System.Windows.Forms.ComboBox();
            this.lblPrinter = new System.Windows.Forms.Label();
            this.rbtnOFFPrintResults = new System.Windows.Forms.RadioButton();
            this.rbtnONPrintResults = new System.Windows.Forms.RadioButton();
            this.lblPrintResults = new System.Windows.Forms.Label();
            this.gbEngineeringModePasword = new System.Windows.Forms.GroupBox();
            this.txtEMPass = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.gbSerialize = new System.Windows.Forms.GroupBox();
            this.chkSerialClearFail = new System.Windows.Forms.CheckBox();
            this.rbtnOFFSerialize = new System.Windows.Forms.RadioButton();
            this.chkSerialClearPass = new System.Windows.Forms.CheckBox();
            this.rbtnONSerialize = new System.Windows.Forms.RadioButton();
            this.gbLogging = new System.Windows.Forms.GroupBox();
            this.cmdSelectLoggingFile = new System.Windows.Forms.Button();
            this.txtLoggingFile = new System.Windows.Forms.TextBox();
            this.lblFile = new System.Windows.Forms.Label();
            this.rbtnOFFSaveResults = new System.Windows.Forms.RadioButton();
            this.rbtnONSaveResults = new System.Windows.Forms.RadioButton();
            this.lblSaveResults = new System.Windows.Forms.Label();
            this.saveResults = new System.Windows.Forms.SaveFileDialog();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.gbPrinting.SuspendLayout();
            this.gbEngineeringModePasword.SuspendLayout();
            this.gbSerialize.SuspendLayout();
            this.gbLogging.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbPrinting
            // 
            this.gbPrinting.Controls.Add(this.lstSerialPrinterBaudrate);
            this.gbPrinting.Controls.Add(this.lstSerialPrinterPort);
            this.gbPrinting.Controls.Add(this.lblPrinterBaudrate);
            this.gbPrinting.Controls.Add(this.lblPrinterPort);
            this.gbPrinting.Controls.Add(this.chkPrintFails);
            this.gbPrinting.Controls.Add(this.chkPrintPass);
            this.gbPrinting.Controls.Add(this.lstPrinters);
            this.gbPrinting.Controls.Add(this.lblPrinter);
            this.gbPrinting.Controls.Add(this.rbtnOFFPrintResults);
            this.gbPrinting.Controls.Add(this.rbtnONPrintResults);
            this.gbPrinting.Controls.Add(this.lblPrintResults);
            this.gbPrinting.Location = new System.Drawing.Point(13, 13);
            this.gbPrinting.Name = "gbPrinting";
            this.gbPrinting.Size = new System.Drawing.Size(236, 210);
            this.gbPrinting.TabIndex = 0;
            this.gbPrinting.TabStop = false;
            this.gbPrinting.Text = "Printing";
            // 
            // lstSerialPrinterBaudrate
            // 
            this.lstSerialPrinterBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstSerialPrinterBaudrate.Enabled = false;
            this.lstSerialPrinterBaudrate.FormattingEnabled = true;
            this.lstSerialPrinterBaudrate.Location = new System.Drawing.Point(115, 174);
            this.lstSerialPrinterBaudrate.Name = "lstSerialPrinterBaudrate";
            this.lstSerialPrinterBaudrate.Size = new System.Drawing.Size(102, 21);
            this.lstSerialPrinterBaudrate.TabIndex = 6;
            // 
            // lstSerialPrinterPort
            // 
            this.lstSerialPrinterPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstSerialPrinterPort.Enabled = false;
            this.lstSerialPrinterPort.FormattingEnabled = true;
            this.lstSerialPrinterPort.Location = new System.Drawing.Point(141, 149);
            this.lstSerialPrinterPort.Name = "lstSerialPrinterPort";
            this.lstSerialPrinterPort.Size = new System.Drawing.Size(76, 21);
            this.lstSerialPrinterPort.TabIndex = 5;
            // 
            // lblPrinterBaudrate
            // 
            this.lblPrinterBaudrate.AutoSize = true;
            this.lblPrinterBaudrate.Location = new System.Drawing.Point(23, 177);
            this.lblPrinterBaudrate.Name = "lblPrinterBaudrate";
            this.lblPrinterBaudrate.Size = new System.Drawing.Size(86, 13);
            this.lblPrinterBaudrate.TabIndex = 0;
            this.lblPrinterBaudrate.Text = "Printer Baudrate:";
            // 
            // lblPrinterPort
            // 
            this.lblPrinterPort.AutoSize = true;
            this.lblPrinterPort.Location = new System.Drawing.Point(24, 152);
            this.lblPrinterPort.Name = "lblPrinterPort";
            this.lblPrinterPort.Size = new System.Drawing.Size(62, 13);
            this.lblPrinterPort.TabIndex = 0;
            this.lblPrinterPort.Text = "Printer Port:";
            // 
            // chkPrintFails
            // 
            this.chkPrintFails.AutoSize = true;
            this.chkPrintFails.Enabled = false;
            this.chkPrintFails.Location = new System.Drawing.Point(27, 115);
            this.chkPrintFails.Name = "chkPrintFails";
            this.chkPrintFails.Size = new System.Drawing.Size(66, 17);
            this.chkPrintFails.TabIndex = 4;
            this.chkPrintFails.Text = "Print Fail";
            this.chkPrintFails.UseVisualStyleBackColor = true;
            // 
            // chkPrintPass
            // 
            this.chkPrintPass.AutoSize = true;
            this.chkPrintPass.Enabled = false;
            this.chkPrintPass.Location = new System.Drawing.Point(27, 92);
            this.chkPrintPass.Name = "chkPrintPass";
            this.chkPrintPass.Size = new System.Drawing.Size(73, 17);
            this.chkPrintPass.TabIndex = 3;
            this.chkPrintPass.Text = "Print Pass";
            this.chkPrintPass.UseVisualStyleBackColor = true;
            // 
            // lstPrinters
            // 
            this.lstPrinters.BackColor = System.Drawing.SystemColors.Window;
            this.lstPrinters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstPrinters.Enabled = false;
            this.lstPrinters.FormattingEnabled = true;
            this.lstPrinters.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.lstPrinters.Items.AddRange(new object[] {
            "[SERIAL PRINTER]",
            "Mocrosoft XPS Document Writer",
            "Fax"});
            this.lstPrinters.Location = new System.Drawing.Point(27, 63);
            this.lstPrinters.Name = "lstPrinters";
            this.lstPrinters.Size = new System.Drawing.Size(190, 21);
            this.lstPrinters.TabIndex = 2;
            this.lstPrinters.SelectedIndexChanged += new System.EventHandler(this.lstPrinters_SelectedIndexChanged);
            this.lstPrinters.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cbPrinter_KeyPress);
            // 
            // lblPrinter
            // 
            this.lblPrinter.AutoSize = true;
            this.lblPrinter.Location = new System.Drawing.Point(24, 46);
            this.lblPrinter.Name = "lblPrinter";
            this.lblPrinter.Size = new System.Drawing.Size(40, 13);
            this.lblPrinter.TabIndex = 3;
            this.lblPrinter.Text = "Printer:";
            // 
            // rbtnOFFPrintResults
            // 
            this.rbtnOFFPrintResults.AutoSize = true;
            this.rbtnOFFPrintResults.Checked = true;
            this.rbtnOFFPrintResults.Location = new System.Drawing.Point(180, 17);
            this.rbtnOFFPrintResults.Name = "rbtnOFFPrintResults";
            this.rbtnOFFPrintResults.Size = new System.Drawing.Size(45, 17);
            this.rbtnOFFPrintResults.TabIndex = 1;
            this.rbtnOFFPrintResults.TabStop = true;
            this.rbtnOFFPrintResults.Text = "OFF";
            this.rbtnOFFPrintResults.UseVisualStyleBackColor = true;
            // 
            // rbtnONPrintResults
            // 
            this.rbtnONPrintResults.AutoSize = true;
            this.rbtnONPrintResults.CausesValidation = false;
            this.rbtnONPrintResults.Location = new System.Drawing.Point(133, 17);
            this.rbtnONPrintResults.Name = "rbtnONPrintResults";
            this.rbtnONPrintResults.Size = new System.Drawing.Size(41, 17);
            this.rbtnONPrintResults.TabIndex = 0;
            this.rbtnONPrintResults.Text = "ON";
            this.rbtnONPrintResults.UseVisualStyleBackColor = true;
            this.rbtnONPrintResults.CheckedChanged += new System.EventHandler(this.PrintResults_CheckedChanged);
            // 
            // lblPrintResults
            // 
            this.lblPrintResults.AutoSize = true;
            this.lblPrintResults.Location = new System.Drawing.Point(6, 19);
            this.lblPrintResults.Name = "lblPrintResults";
            this.lblPrintResults.Size = new System.Drawing.Size(117, 13);
            this.lblPrintResults.TabIndex = 0;
            this.lblPrintResults.Text = "Print results after a test:";
            // 
            // gbEngineeringModePasword
            // 
            this.gbEngineeringModePasword.Controls.Add(this.txtEMPass);
            this.gbEngineeringModePasword.Controls.Add(this.lblPassword);
            this.gbEngineeringModePasword.Location = new System.Drawing.Point(16, 230);
            this.gbEngineeringModePasword.Name = "gbEngineeringModePasword";
            this.gbEngineeringModePasword.Size = new System.Drawing.Size(233, 78);
            this.gbEngineeringModePasword.TabIndex = 1;
            this.gbEngineeringModePasword.TabStop = false;
            this.gbEngineeringModePasword.Text = "Engineering Mode Password";
            // 
            // txtEMPass
            // 
            this.txtEMPass.Location = new System.Drawing.Point(15, 39);
            this.txtEMPass.Name = "txtEMPass";
            this.txtEMPass.Size = new System.Drawing.Size(199, 20);
            this.txtEMPass.TabIndex = 7;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 21);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(195, 13);
            this.lblPassword.TabIndex = 0;
            this.lblPassword.Text = "(leave it blank to dissable the password)";
            // 
            // gbSerialize
            // 
            this.gbSerialize.Controls.Add(this.chkSerialClearFail);
            this.gbSerialize.Controls.Add(this.rbtnOFFSerialize);
            this.gbSerialize.Controls.Add(this.chkSerialClearPass);
            this.gbSerialize.Controls.Add(this.rbtnONSerialize);
            this.gbSerialize.Location = new System.Drawing.Point(255, 13);
            this.gbSerialize.Name = "gbSerialize";
            this.gbSerialize.Size = new System.Drawing.Size(229, 100);
            this.gbSerialize.TabIndex = 2;
            this.gbSerialize.TabStop = false;
            this.gbSerialize.Text = "Serialize";
            // 
            // chkSerialClearFail
            // 
            this.chkSerialClearFail.AutoSize = true;
            this.chkSerialClearFail.Enabled = false;
            this.chkSerialClearFail.Location = new System.Drawing.Point(34, 65);
            this.chkSerialClearFail.Name = "chkSerialClearFail";
            this.chkSerialClearFail.Size = new System.Drawing.Size(93, 17);
            this.chkSerialClearFail.TabIndex = 11;
            this.chkSerialClearFail.Text = "Clear after Fail";
            this.chkSerialClearFail.UseVisualStyleBackColor = true;
            // 
            // rbtnOFFSerialize
            // 
            this.rbtnOFFSerialize.AutoSize = true;
            this.rbtnOFFSerialize.Checked = true;
            this.rbtnOFFSerialize.Location = new System.Drawing.Point(62, 19);
            this.rbtnOFFSerialize.Name = "rbtnOFFSerialize";
            this.rbtnOFFSerialize.Size = new System.Drawing.Size(45, 17);
            this.rbtnOFFSerialize.TabIndex = 9;
            this.rbtnOFFSerialize.TabStop = true;
            this.rbtnOFFSerialize.Text = "OFF";
            this.rbtnOFFSerialize.UseVisualStyleBackColor = true;
            // 
            // chkSerialClearPass
            // 
            this.chkSerialClearPass.AutoSize = true;
            this.chkSerialClearPass.Enabled = false;
            this.chkSerialClearPass.Location = new System.Drawing.Point(34, 42);
            this.chkSerialClearPass.Name = "chkSerialClearPass";
            this.chkSerialClearPass.Size = new System.Drawing.Size(100, 17);
            this.chkSerialClearPass.TabIndex = 10;
            this.chkSerialClearPass.Text = "Clear after Pass";
            this.chkSerialClearPass.UseVisualStyleBackColor = true;
            // 
            // rbtnONSerialize
            // 
            this.rbtnONSerialize.AutoSize = true;
            this.rbtnONSerialize.Location = new System.Drawing.Point(15, 19);
            this.rbtnONSerialize.Name = "rbtnONSerialize";
            this.rbtnONSerialize.Size = new System.Drawing.Size(41, 17);
            this.rbtnONSerialize.TabIndex = 8;
            this.rbtnONSerialize.Text = "ON";
            this.rbtnONSerialize.UseVisualStyleBackColor = true;
            this.rbtnONSerialize.CheckedChanged += new System.EventHandler(this.rbtnONSerialize_CheckedChanged);
            // 
            // gbLogging
            // 
            this.gbLogging.Controls.Add(this.cmdSelectLoggingFile);
            this.gbLogging.Controls.Add(this.txtLoggingFile);
            this.gbLogging.Controls.Add(this.lblFile);
            this.gbLogging.Controls.Add(this.rbtnOFFSaveResults);
            this.gbLogging.Controls.Add(this.rbtnONSaveResults);
            this.gbLogging.Controls.Add(this.lblSaveResults);
            this.gbLogging.Location = new System.Drawing.Point(256, 120);
            this.gbLogging.Name = "gbLogging";
            this.gbLogging.Size = new System.Drawing.Size(228, 100);
            this.gbLogging.TabIndex = 3;
            this.gbLogging.TabStop = false;
            this.gbLogging.Text = "Logging";
            // 
            // cmdSelectLoggingFile
            // 
            this.cmdSelectLoggingFile.Enabled = false;
            this.cmdSelectLoggingFile.Location = new System.Drawing.Point(182, 68);
            this.cmdSelectLoggingFile.Name = "cmdSelectLoggingFile";
            this.cmdSelectLoggingFile.Size = new System.Drawing.Size(39, 23);
            this.cmdSelectLoggingFile.TabIndex = 15;
            this.cmdSelectLoggingFile.Text = "...";
            this.cmdSelectLoggingFile.UseVisualStyleBackColor = true;
            this.cmdSelectLoggingFile.Click += new System.EventHandler(this.cmdSelectLoggingFile_Click);
            // 
            // txtLoggingFile
            // 
            this.txtLoggingFile.Enabled = false;
            this.txtLoggingFile.Location = new System.Drawing.Point(12, 70);
            this.txtLoggingFile.Name = "txtLoggingFile";
            this.txtLoggingFile.ReadOnly = true;
            this.txtLoggingFile.Size = new System.Drawing.Size(163, 20);
            this.txtLoggingFile.TabIndex = 14;
            // 
            // lblFile
            // 
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new System.Drawing.Point(9, 48);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(26, 13);
            this.lblFile.TabIndex = 16;
            this.lblFile.Text = "File:";
            // 
            // rbtnOFFSaveResults
            // 
            this.rbtnOFFSaveResults.AutoSize = true;
            this.rbtnOFFSaveResults.Checked = true;
            this.rbtnOFFSaveResults.Location = new System.Drawing.Point(181, 20);
            this.rbtnOFFSaveResults.Name = "rbtnOFFSaveResults";
            this.rbtnOFFSaveResults.Size = new System.Drawing.Size(45, 17);
            this.rbtnOFFSaveResults.TabIndex = 13;
            this.rbtnOFFSaveResults.TabStop = true;
            this.rbtnOFFSaveResults.Text = "OFF";
            this.rbtnOFFSaveResults.UseVisualStyleBackColor = true;
            // 
            // rbtnONSaveResults
            // 
            this.rbtnONSaveResults.AutoSize = true;
            this.rbtnONSaveResults.Location = new System.Drawing.Point(134, 20);
            this.rbtnONSaveResults.Name = "rbtnONSaveResults";
            this.rbtnONSaveResults.Size = new System.Drawing.Size(41, 17);
            this.rbtnONSaveResults.TabIndex = 12;
            this.rbtnONSaveResults.Text = "ON";
            this.rbtnONSaveResults.UseVisualStyleBackColor = true;
            this.rbtnONSaveResults.CheckedChanged += new System.EventHandler(this.rbtnONSaveResult_CheckedChanged);
            // 
            // lblSaveResults
            // 
            this.lblSaveResults.AutoSize = true;
            this.lblSaveResults.Location = new System.Drawing.Point(9, 22);
            this.lblSaveResults.Name = "lblSaveResults";
            this.lblSaveResults.Size = new System.Drawing.Size(121, 13);
            this.lblSaveResults.TabIndex = 0;
            this.lblSaveResults.Text = "Save results after a test:";
            // 
            // saveResults
            // 
            this.saveResults.FileOk += new System.ComponentModel.CancelEventHandler(this.saveResults_FileOk);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Image = global::Legend_Operator_Mode.Properties.Resources.ico_cancel;
            this.cmdCancel.Location = new System.Drawing.Point(403, 280);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(80, 28);
            this.cmdCancel.TabIndex = 17;
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.Image = global::Legend_Operator_Mode.Properties.Resources.ico_ok;
            this.cmdOK.Location = new System.Drawing.Point(317, 280);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(80, 28);
            this.cmdOK.TabIndex = 16;
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // frmSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(496, 320);
            this.ControlBox = false;
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.gbLogging);
            this.Controls.Add(this.gbSerialize);
            this.Controls.Add(this.gbEngineeringModePasword);
            this.Controls.Add(this.gbPrinting);
            this.KeyPreview = true;
            this.Name = "frmSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.frmSettings_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmSettings_KeyUp);
            this.gbPrinting.ResumeLayout(false);
            this.gbPrinting.PerformLayout();
            this.gbEngineeringModePasword.ResumeLayout(false);
            this.gbEngineeringModePasword.PerformLayout();
            this.gbSerialize.ResumeLayout(false);
            this.gbSerialize.PerformLayout();
            this.gbLogging.ResumeLayout(false);
            this.gbLogging.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbPrinting;
        private System.Windows.Forms.CheckBox chkPrintFails;
        private System.Windows.Forms.CheckBox chkPrintPass;
        private System.Windows.Forms.ComboBox lstPrinters;
        private System.Windows.Forms.Label lblPrinter;
        private System.Windows.Forms.RadioButton rbtnOFFPrintResults;
        private System.Windows.Forms.RadioButton rbtnONPrintResults;
        private System.Windows.Forms.Label lblPrintResults;
        private System.Windows.Forms.ComboBox lstSerialPrinterBaudrate;
        private System.Windows.Forms.ComboBox lstSerialPrinterPort;
        private System.Windows.Forms.Label lblPrinterBaudrate;
        private System.Windows.Forms.Label lblPrinterPort;
        private System.Windows.Forms.GroupBox gbEngineeringModePasword;
        private System.Windows.Forms.TextBox txtEMPass;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.GroupBox gbSerialize;
        private System.Windows.Forms.CheckBox chkSerialClearFail;
        private System.Windows.Forms.RadioButton rbtnOFFSerialize;
        private System.Windows.Forms.CheckBox chkSerialClearPass;
        private System.Windows.Forms.RadioButton rbtnONSerialize;
        private System.Windows.Forms.GroupBox gbLogging;
        private System.Windows.Forms.RadioButton rbtnOFFSaveResults;
        private System.Windows.Forms.RadioButton rbtnONSaveResults;
        private System.Windows.Forms.Label lblSaveResults;
        private System.Windows.Forms.Button cmdSelectLoggingFile;
        private System.Windows.Forms.TextBox txtLoggingFile;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.SaveFileDialog saveResults;
    }
}
