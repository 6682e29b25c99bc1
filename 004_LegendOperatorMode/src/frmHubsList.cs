/*
 * Modal picker for choosing another hub. Form_Load clears Global.FormResponse, runs
 * Commands.DetectHubs on the shared Global.Comm and lists every hub whose serial number differs
 * from CurrentSN. If none remain, it shows a message and closes. A double-click stores the chosen
 * serial number in Global.FormResponse, so an empty value after closing means nothing was picked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Legend_Operator_Mode
{
	public class frmHubsList : Form
	{
		private IContainer components;

		public ListView lstHubs;

		public VScrollBar VScroll1;

		private readonly functions Functions = new functions();
		private string CurrentSN = "";

		public frmHubsList(string CurrentSN)
		{
			InitializeComponent();
			this.CurrentSN = CurrentSN;
		}

		public void Form_Load()
		{
			var Comms = new Commands();
			Global.FormResponse = "";
			Comms.DetectHubs(ref Global.Comm);

			lstHubs.Clear();
			for (int i = 0; i < Global.Hubs.Count; i++)
			{
				if (Global.Hubs[i].SN != CurrentSN) {
					// Items read "SN (COM n)". The selection handlers keep the text before the
					// first space, which is the serial number.
					lstHubs.Items.Add(Global.Hubs[i].SN + " (COM " + Global.Hubs[i].port + ")");
				}
			}
			Cursor = Cursors.Default;

			if (lstHubs.Items.Count == 0)
			{
				MessageBox.Show("No replacements found!", "No replacements",
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				Close();
				return;
			}

			if (!Global.isWindows)
			{
				BackColor = Color.FromArgb(0xF0, 0xF0, 0xF0);
				Global.ColorizeControls(Controls);
			}
		}

		public void Form_Activate()
		{
			if (lstHubs.Height > ClientSize.Height)
			{
				VScroll1.Minimum = 0;
				// The scroll range equals the list's overflow height, and VScroll1_Change moves
				// the list up by the scroll value.
				VScroll1.Maximum = lstHubs.Height - ClientSize.Height;
				VScroll1.LargeChange = VScroll1.Maximum / 10;
				VScroll1.Enabled = true;
			}
			else
				VScroll1.Enabled = false;
		}

		public void Form_KeyUp(int KeyCode, int Shift)
		{
			if (KeyPreview & Enabled)
			{
				if (KeyCode == (int) Keys.Escape)
				{
					Close();
				}
			}
		}

		public void lstHubs_Click() {
			Global.FormResponse = Convert.ToString(lstHubs.SelectedItems).Split(' ')[0].Trim();
			Close();
		}

		public void VScroll1_Change() {
			lstHubs.Top = -VScroll1.Value;
		}

		/// <summary>
		/// Also wired to the form's own DoubleClick; it acts only when an item is selected.
		/// </summary>
		private void lstHubs_DoubleClick(object sender, System.EventArgs e)
		{
			if (lstHubs.SelectedItems != null && lstHubs.SelectedItems.Count > 0) {
				Global.FormResponse = lstHubs.SelectedItems[0].Text.Split(' ')[0].Trim();
				Close();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public void InitializeComponent()
		{
			lstHubs = new ListView();
			VScroll1 = new VScrollBar();
			SuspendLayout();
			lstHubs.Location = new Point(12, 9);
			lstHubs.MultiSelect = false;
			lstHubs.Name = "lstHubs";
			lstHubs.Size = new Size(160, 193);
			lstHubs.TabIndex = 0;
			lstHubs.UseCompatibleStateImageBehavior = false;
			lstHubs.View = View.List;
			lstHubs.DoubleClick += new EventHandler(lstHubs_DoubleClick);
			VScroll1.Location = new Point(175, 9);
			VScroll1.Name = "VScroll1";
			VScroll1.Size = new Size(17, 193);
			VScroll1.TabIndex = 1;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(201, 211);
			ControlBox = false;
			Controls.Add(VScroll1);
			Controls.Add(lstHubs);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "frmHubsList";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Select a hub...";
			DoubleClick += new EventHandler(lstHubs_DoubleClick);
			ResumeLayout(false);
		}
	}
}
