/*
 * Device picker dialog. The caller adds one entry per detected device and shows the form. After it
 * closes, the caller reads Global.WindowResponse and Global.WindowIntResponse for the outcome.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ICT_Config
{
    public partial class frmSelectLA : Form
    {
        public frmSelectLA()
        {
            InitializeComponent();
            flatListCtl1.ClearOptions();
        }
        public void AddDevToList(string txt)
        {
            flatListCtl1.AddOption(txt);
            // The height tracks the list: with a 131-pixel list and a 26-pixel button it becomes
            // 131+10+26+55 = 222, and the button sits 10 pixels below the list.
            this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, flatListCtl1.Size.Height + 10 + btnClose.Height + 55);
            btnClose.Top = flatListCtl1.Top + flatListCtl1.Height + 10;
        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            Global.WindowResponse = false;
            Global.WindowIntResponse=-1;
            this.Close();
        }

        private void flatListCtl1_Click(object sender, EventArgs e)
        {
            // A click that selects nothing leaves the dialog open.
            if (flatListCtl1.SelectedIndex != -1)
            {
                Global.WindowIntResponse = flatListCtl1.SelectedIndex;
                Global.WindowResponse = true;
                this.Close();
            }
        }

        private void frmSelectLA_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Global.WindowResponse = false;
                Global.WindowIntResponse=-1;
                this.Close();
            }
        }
    }
}
