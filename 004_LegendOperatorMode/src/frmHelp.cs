/*
 * A fixed dialog lists the operator's function keys in a read-only text box, and its one button
 * serves as both accept and cancel to close it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Legend_Operator_Mode
{
    /// <summary>
    /// Help window (F1 or the title bar's help button): the operator's keys.
    /// </summary>
    public class frmHelp : Form
    {
        private TextBox txtHelp;
        private Button cmdClose;

        public frmHelp()
        {
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            txtHelp = new TextBox();
            cmdClose = new Button();
            SuspendLayout();
            txtHelp.Location = new Point(12, 12);
            txtHelp.Multiline = true;
            txtHelp.Name = "txtHelp";
            txtHelp.ReadOnly = true;
            txtHelp.Size = new Size(300, 200);
            txtHelp.TabStop = false;
            txtHelp.Text = "F1\tHelp\r\nF2\tPrinting on/off\r\nF3\tLogging on/off\r\nF4\tSerialising on/off\r\n" +
                "F5, Enter\tStart test\r\nF7\tReset\r\nF9\tConfigure test\r\nF10\tConfigure hardware\r\n" +
                "F12\tEngineering mode\r\nEsc\tExit";
            cmdClose.DialogResult = DialogResult.OK;
            cmdClose.Location = new Point(237, 220);
            cmdClose.Name = "cmdClose";
            cmdClose.Size = new Size(75, 25);
            cmdClose.Text = "Close";
            AcceptButton = cmdClose;
            CancelButton = cmdClose;
            ClientSize = new Size(324, 255);
            Controls.Add(txtHelp);
            Controls.Add(cmdClose);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmHelp";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Help";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
