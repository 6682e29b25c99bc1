/*
 * A small dialog asks for a password in a masked text box. OK copies the typed text into the
 * public password field and then closes, while Cancel closes without touching that field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Legend_Operator_Mode
{
    /// <summary>
    /// Asks for the engineering password; what was typed is left in password when OK closes the box.
    /// </summary>
    public class frmInputBox : Form
    {
        /// <summary>
        /// Keeps its starting value unless OK is pressed, so a caller reading it after Cancel or
        /// the close box gets whatever it held before.
        /// </summary>
        public string password = "";

        private TextBox txtPassword;
        private Button cmdOK;
        private Button cmdCancel;

        public frmInputBox()
        {
            InitializeComponent();
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // Copied before Close, so the text is still in the field once the form has gone.
            password = txtPassword.Text;
            Close();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        public void InitializeComponent()
        {
            Label label1 = new Label();
            txtPassword = new TextBox();
            cmdOK = new Button();
            cmdCancel = new Button();
            SuspendLayout();
            label1.Location = new Point(12, 9);
            label1.Size = new Size(230, 16);
            label1.Text = "Engineering password:";
            txtPassword.Location = new Point(12, 28);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new Size(230, 20);
            txtPassword.TabIndex = 0;
            cmdOK.Location = new Point(86, 58);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new Size(75, 25);
            cmdOK.TabIndex = 1;
            cmdOK.Text = "OK";
            cmdOK.Click += new EventHandler(cmdOK_Click);
            cmdCancel.Location = new Point(167, 58);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new Size(75, 25);
            cmdCancel.TabIndex = 2;
            cmdCancel.Text = "Cancel";
            cmdCancel.Click += new EventHandler(cmdCancel_Click);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            ClientSize = new Size(254, 93);
            Controls.Add(label1);
            Controls.Add(txtPassword);
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmInputBox";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Engineering Mode";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
