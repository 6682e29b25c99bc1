using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Legend_Operator_Mode.Properties;

namespace Legend_Operator_Mode
{
    /// <summary>
    /// Hardware settings form
    /// </summary>
    public class frmHardware : Form
    {
        /// <summary>
        /// frmHardware constructor
        /// </summary>
        public frmHardware()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Form load
        /// </summary>
        private void frmHardware_Load(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;

            Global.Comm.UpdatePortsList();                               //  Updates ports

            HardwareChanged = false;
            Hubs_Satellites SatellitesClass = new Hubs_Satellites();
            IniNumFib = SatellitesClass.Hubs_GetTotalNumFibers();
            if (IniNumFib == 0)
            {
                cmdDel.Enabled = false;
            }

            //  Stores data for cancel operation
            BackupHubs.Clear();
            if (Global.Hubs.Count > 0)
            {   //  New Satellites list
                //  Each hub's satellite list is copied too: Delete and Add All change those lists in place
                BackupHubs = Global.Hubs.ConvertAll(h => { h.Satellites = new List<Hubs_Satellites.t_Satellite>(h.Satellites); return h; });
            }

            //  Fills the treeview
            Hubs_FillTree();

            //  Adjustment for MacOS
            if (!Global.isWindows)
            {
                this.BackColor = Color.FromArgb(240, 240, 240);
                Global.ColorizeControls(this.Controls);
            }
        }

        /// <summary>
        /// Form key up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmHardware_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                //  Escape cancels as the Cancel button does
                cmdClose_Click(sender, e);
                Close();
            }
        }

        /// <summary>
        /// Gets the Hub index within Global.Hubs[] given the index of the treeview item.
        /// <br/>Also, it gets the index of the satellite if the item is a satellite
        /// </summary>
        /// <param name="treeIndex"></param>
        internal int GetHubIndexFromtreeIndex(int treeIndex, ref int SatelliteIndex)
        {
            SatelliteIndex = -1;
            if (Global.Hubs.Count == 0)
                return -1;

            int j, SatIndex;
            int HubIndex = 0;

            SatIndex = 0;
            for (j = 0; j < Global.Hubs.Count; j++)
            {
                if (Global.Hubs[j].Satellites.Count > 0)
                {   //  This Hub has Satellites
                    SatelliteIndex = 0;
                    if (SatIndex == treeIndex)
                        return (HubIndex);
                    SatIndex++;
                    for (int i = 0; i < Global.Hubs[j].Satellites.Count; i++)
                    {   //  This Hub has more than one satellite
                        if (SatIndex == treeIndex)
                        {   //  We've arrived to the selected item
                            SatelliteIndex = i;
                            return (HubIndex);
                        }
                        SatIndex++;
                    }
                }
                else
                {   //  No satellites
                    if (SatIndex == treeIndex)
                        return (HubIndex);
                    SatIndex++;
                }
                HubIndex++;
            }
            return (-1);
        }

        /// <summary>
        /// Cancel button
        /// </summary>
        private void cmdClose_Click(object sender, EventArgs e)
        {
            //  Recover initial status
            Global.Hubs = new List<Hubs_Satellites.t_Hub>(BackupHubs);
            BackupHubs.Clear();

            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Add a Hub to the satellites list
        /// </summary>
        private void cmdAddHub_Click(object sender, EventArgs e)
        {
            frmHubsList f = new frmHubsList("");
            Hubs_Satellites SatTmp = new Hubs_Satellites();

            this.Cursor = Cursors.WaitCursor;
            KeyPreview = false;

            //  Detect all Hubs (and their SN) connected
            commands.DetectHubsTmp(ref Global.Comm);

            f.KeyPreview = false;
            f.lstHubs.Clear();
            Hubs_Satellites.t_Hub HubTmp;
            int i;

            for (i = 0; i < Global.HubsTmp.Count; i++)
            {
                f.lstHubs.Items.Add(Global.HubsTmp[i].SN + " (" + Global.HubsTmp[i].port + ")");
            }

            this.Cursor = Cursors.Default;

            if (f.lstHubs.Items.Count == 0)
            {
                MessageBox.Show("No more Hubs found!", "No replacements", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                this.Cursor = Cursors.Default;
                f.Close();
                //  Return back to mother
                return;
            }

            f.KeyPreview = true;
            f.ShowDialog();

            if (Global.FormResponse == "") return;
            this.Cursor = Cursors.WaitCursor;

            for (i = 0; i < Global.HubsTmp.Count; i++)
            {
                if (Global.HubsTmp[i].SN == Global.FormResponse)
                    break;
            }
            //  Save index for communication with the correct port
            if (Global.HubsTmp[i].port != "")
            {
                if (!Global.Comm.OpenPort(Global.HubsTmp[i].port, 0))
                {
                    MessageBox.Show("Unable to open port for Hub " + Global.HubsTmp[i].SN, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.Cursor = Cursors.Default;
                    this.KeyPreview = true;
                    return;
                }

                //  Let's stablish port 0 to do enumeration of Satellites connected (mode direcc port)
                if (!commands.Satellites_SetPort(ref Global.Comm, 0))
                {   //  Unable to stablish port 0 as selected port
                    MessageBox.Show("Unable to set port 0 on Hub " + Global.HubsTmp[i].SN, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.Cursor = Cursors.Default;
                    this.KeyPreview = true;
                    Global.Comm.ClosePort();                                //  Close port
                    return;
                }

                if (commands.Satellites_Detect(ref Global.Comm))
                {   //  List all satellites connected
                    if (commands.Satellites_Enumerate(ref Global.Comm))
                    {   //  List all satellites connected and fills Global.SatellitesTmp variable
                        if (Global.SatellitesTmp_Count > 0)
                        {   //  Found some satellites
                            HubTmp.port = Global.HubsTmp[i].port;
                            HubTmp.SN = Global.HubsTmp[i].SN;
                            HubTmp.Satellites = new List<Hubs_Satellites.t_Satellite>();
                            Global.Hubs.Add(HubTmp);

                            for (int j = 0; j < Global.SatellitesTmp_Count; j++)
                            {   //  Add satellites to general structure
                                SatTmp.Satellite_Add(Global.Hubs.Count - 1, Global.SatellitesTmp[j].port, Convert.ToByte(Global.SatellitesTmp[j].nFibers), Global.SatellitesTmp[j].SerialNumber);
                                this.HardwareChanged = true;
                            }
                        }
                        else
                        {
                            MessageBox.Show("No Satellites found on Hub " + Global.HubsTmp[i].SN + "!", "No replacements", MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                        }
                    }
                    else
                    {   //  Unable to list satellites on the hub
                        MessageBox.Show("Unable to list the satellites belonging to Hub " + Global.HubsTmp[i].SN, "",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    MessageBox.Show("Unable to list the satellites belonging to Hub " + Global.HubsTmp[i].SN, "", MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
                Global.Comm.ClosePort();
            }

            Hubs_FillTree();

            this.Cursor = Cursors.Default;
            this.KeyPreview = true;
        }

        /// <summary>
        /// OK button
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            //  Gets ports for Hubs (it has been left as "" while enumerating)
            commands.GetHubPorts(ref Global.Comm, false);

            this.Hide();

            this.Cursor = Cursors.Default;
            if (!Global.Project_Save(Global.AppData))
            {
                MessageBox.Show("An error occurred while trying to save the project file." + Environment.NewLine +
                    "Ensure you have enough permisions to write the config files to location <" + Global.AppData +
                    ">.", "Unable to create version files", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            //  Backup no more necessary
            BackupHubs.Clear();
        }

        /// <summary>
        /// Mouse click, different stuffs
        /// </summary>
        private void treeSatellites_Click(object sender, EventArgs e)
        {
            if (treeSatellites.SelectedNode != null)
            {
                cmdDel.Enabled = true;
            }
            else
            {
                cmdDel.Enabled = false;
            }
        }

        /// <summary>
        /// Popup menu, add all Hubs
        /// </summary>
        private void mnuAddall_Click(object sender, EventArgs e)
        {
            cmdAddAll_Click(sender, e);
        }

        /// <summary>
        /// Popup menu, delete option
        /// </summary>
        private void mnuDelete_Click(object sender, EventArgs e)
        {
            cmdDel_Click(sender, e);
        }

        /// <summary>
        /// Popup menu, replace Hub
        /// </summary>
        private void mnuReplace_Click(object sender, EventArgs e)
        {
            int i;
            int HubIndex = -1;
            string hubsn;
            Hubs_Satellites SatTmp = new Hubs_Satellites();

            this.Cursor = Cursors.WaitCursor;

            commands.DetectHubs(ref Global.Comm);

            //  Gets HubIndex for the satellite to replace
            //  Replace is offered on hub nodes only, whose Index is the hub's position in Global.Hubs
            HubIndex = treeSatellites.SelectedNode.Index;
            hubsn = Global.Hubs[HubIndex].SN;

            frmHubsList f = new frmHubsList(hubsn);
            //  The list's own Form_Load detects the hubs and lists the others; nothing else starts it
            f.Load += (s, a) => f.Form_Load();
            this.Cursor = Cursors.Default;
            f.ShowDialog();

            if (Global.FormResponse == "") return;

            //  Find Hub by SN on Global.Hubs[]
            i = SatTmp.Hubs_FindBySN(Global.FormResponse);
            HubIndex = SatTmp.Hubs_FindBySN(hubsn);
            if (Global.Hubs[i].Satellites.Count > 0)
            {   //  Hub already being used
                MessageBox.Show("This Hub is already being used.", "Hub in use",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            //  The chosen hub takes the replaced hub's place with its satellites
            Hubs_Satellites.t_Hub NewHub = Global.Hubs[i];
            NewHub.Satellites = Global.Hubs[HubIndex].Satellites;
            Global.Hubs[HubIndex] = NewHub;
            SatTmp.Hub_Remove(i);

            //  Refills the tree
            treeSatellites.Nodes.Clear();
            Hubs_FillTree();
        }

        /// <summary>
        /// Keyup
        /// </summary>
        private void treeSatellites_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (treeSatellites.Nodes.Count > 0)
                {
                    cmdDel_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Tree View mouse up
        /// </summary>
        private void treeSatellites_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {   //  Right button, show popup
                mnuPopupMain.Enabled = false;
                if (treeSatellites.SelectedNode != null)
                {
                    if (treeSatellites.SelectedNode.Parent == null)
                    {   //  Selected node is a HUB
                        mnuPopupMain.Enabled = true;
                        mnuAddall.Enabled = true;
                        mnuReplace.Enabled = true;
                    }
                    else
                    {   //  Selected node is a satellite, just show shat has to be shown
                        mnuAddall.Enabled = false;
                        mnuReplace.Enabled = false;
                    }

                    if (treeSatellites.SelectedNode.Parent == null && treeSatellites.SelectedNode.GetNodeCount(true) == 0)
                    {   //  If selected item is the last HUB then disable delete item
                        mnuDelete.Enabled = false;
                    }
                    //  Enable delete item
                    else
                    {
                        mnuDelete.Enabled = true;
                    }
                }
                //  Show popup menu
                mnuPopupMain.Show(this, new System.Drawing.Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Click on the Add All button, detects all Hubs on the system
        /// </summary>
        private void cmdAddAll_Click(object sender, EventArgs e)
        {
            int i, j;
            Hubs_Satellites SatTmp = new Hubs_Satellites();

            this.Cursor = Cursors.WaitCursor;
            this.KeyPreview = true;

            Global.Comm.UpdatePortsList();                              //  Updates ports
            //  Detects HUBS
            commands.DetectHubs(ref Global.Comm);

            if (Global.Hubs.Count > 0)
            {
                for (i = 0; i < Global.Hubs.Count; i++)
                {
                    if (Global.Hubs[i].port != "")
                    {
                        if (!Global.Comm.OpenPort(Global.Hubs[i].port, 0))
                        {
                            MessageBox.Show("Unable to open port for Hub " + Global.Hubs[i].SN, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            this.Cursor = Cursors.Default;
                            this.KeyPreview = true;
                            return;
                        }

                        //  Let's stablish port 0 to do enumeration of Satellites connected (mode direcc port)
                        if (!commands.Satellites_SetPort(ref Global.Comm, 0))
                        {   //  Unable to stablish port 0 as selected port
                            MessageBox.Show("Unable to set port 0 on Hub " + Global.Hubs[i].SN, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            this.Cursor = Cursors.Default;
                            this.KeyPreview = true;
                            Global.Comm.ClosePort();                                //  Close port
                            return;
                        }

                        if (commands.Satellites_Detect(ref Global.Comm))
                        {   //  List all satellites connected
                            if (commands.Satellites_Enumerate(ref Global.Comm))
                            {   //  List all satellites connected and fills Global.SatellitesTmp variable
                                if (Global.SatellitesTmp_Count > 0)
                                {   //  Found some satellites
                                    for (j = 0; j < Global.SatellitesTmp_Count; j++)
                                    {   //  Add satellites to general structure
                                        //  Checks if this satellite has been already added
                                        if (SatTmp.Satellites_FindByPort(i, Global.SatellitesTmp[j].port) == -1)
                                        {
                                            SatTmp.Satellite_Add(i, Global.SatellitesTmp[j].port, Convert.ToByte(Global.SatellitesTmp[j].nFibers), Global.SatellitesTmp[j].SerialNumber);
                                            this.HardwareChanged = true;
                                        }
                                    }
                                }
                            }
                            else
                            {   //  Unable to list satellites on the hub
                                MessageBox.Show("Unable to list the satellites belonging to Hub " + Global.Hubs[i].SN, "", MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Unable to list the satellites belonging to Hub " + Global.Hubs[i].SN, "", MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                        }
                        Global.Comm.ClosePort();
                    }
                }

                //  Check for Hubs without satellites connected
                for (i = Global.Hubs.Count - 1; i >= 0; i--)
                {
                    if (Global.Hubs[i].Satellites.Count == 0)
                    {   //  Empty Hub, delete it
                        SatTmp.Hub_Remove(i);
                    }
                }
            }

            Hubs_FillTree();

            this.Cursor = Cursors.Default;
            this.KeyPreview = true;
        }

        /// <summary>
        /// Delete button
        /// </summary>
        private void cmdDel_Click(object sender, EventArgs e)
        {
            int i, j;

            if (treeSatellites.SelectedNode != null)
            {
                if (
                    treeSatellites.SelectedNode.Parent == null && treeSatellites.SelectedNode.GetNodeCount(true) == 0)
                {   //  Selected item is the last HUB, do not delete it but remove the first subHub or exit if no more
                    return;
                }
                else
                {
                    i = treeSatellites.SelectedNode.Index;
                    //  A hub node's Index is its position among the hubs, which is its index in Global.Hubs
                    j = i;
                    if (treeSatellites.SelectedNode.Parent == null)
                    {   //  Selected node is a HUB
                        Hubs_Satellites SatellitesClass = new Hubs_Satellites();
                        if (MessageBox.Show("Are you sure you want to delete this Hub?" + Environment.NewLine +
                            "If you select <Yes> all the Satellites contained and their Limits will be removed.", "Remove item", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
                        Global.Hubs[j].Satellites.Clear();
                        HardwareChanged = true;
                        SatellitesClass.Hub_Remove(j);
                    }
                    else
                    {
                        MessageBox.Show("You can't remove a Satellite individually." + Environment.NewLine +
                            "You can only remove a Hub with all the Satellites associated", "Remove item", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }

                Hubs_FillTree();
                //  Set focus on last node
                if (treeSatellites.Nodes.Count > 0)
                {
                    if (i >= treeSatellites.Nodes.Count)
                    {
                        treeSatellites.Nodes[treeSatellites.Nodes.Count - 1].Checked = true;
                    }
                    else if (treeSatellites.Nodes[i].Parent != null)
                    {
                        treeSatellites.Nodes[i].Checked = true;
                    }
                    else if ((i - 1) >= 1)
                    {
                        treeSatellites.Nodes[i - 1].Checked = true;
                    }
                    treeSatellites.Focus();
                    cmdDel.Enabled = true;
                }
                else
                {   //  No more nodes
                    cmdDel.Enabled = false;
                }
            }
            else
            {
                MessageBox.Show("Please, select the Satellite you want to Remove from the project.", "No selection",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Fills the Hubs/Satellites/Channels treview
        /// </summary>
        public void Hubs_FillTree()
        {
            TreeNode h;

            //  Clears treeview for a new filling
            treeSatellites.Nodes.Clear();

            for (int i = 0; i < Global.Hubs.Count; i++)
            {   //  There're Hubs to list
                int j;
                TreeNode[] s = new TreeNode[0];

                if (Global.Hubs[i].Satellites.Count > 0)
                {   //  In case there're Satellite on the Hub
                    for (j = 0; j < Global.Hubs[i].Satellites.Count; j++)
                    {
                        TreeNode s1 = new TreeNode("Satellite SN" + Global.Hubs[i].Satellites[j].SerialNumber + ", " + Convert.ToString(Global.Hubs[i].Satellites[j].nFibers) + " fibers (hub port " + Global.Hubs[i].Satellites[j].port + ")");

                        s1.ImageIndex = 1;
                        s1.SelectedImageIndex = 1;
                        Array.Resize<TreeNode>(ref s, s.Length + 1);      //  Resize array
                        s[s.Length - 1] = s1;
                    }
                }

                if (Global.Hubs[i].port == "")
                {
                    h = new TreeNode(Global.Hubs[i].SN, s);
                    treeSatellites.Nodes.Add(h);
                }
                else
                {
                    h = new TreeNode(Global.Hubs[i].SN + " (" + Global.Hubs[i].port + ")", s);
                    treeSatellites.Nodes.Add(h);
                }
            }

            //  Expands to see subitems
            for (int i = 0; i < treeSatellites.Nodes.Count; i++)
            {
                if (treeSatellites.Nodes[i].GetNodeCount(true) > 0)
                    treeSatellites.Nodes[i].Expand();
            }
            if (treeSatellites.Nodes.Count > 0)
            {
                treeSatellites.SelectedNode = treeSatellites.Nodes[0];
                cmdDel.Enabled = true;
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmHardware));
            this.label1 = new System.Windows.Forms.Label();
            this.treeSatellites = new System.Windows.Forms.TreeView();
            this.mnuPopupMain = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuAddall = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSpc0 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuReplace = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSpc1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.cmdAddAll = new System.Windows.Forms.Button();
            this.cmdAddHub = new System.Windows.Forms.Button();
            this.cmdDel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.mnuPopupMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Satellites on Project:";
            // 
            // treeSatellites
            // 
            this.treeSatellites.ContextMenuStrip = this.mnuPopupMain;
            this.treeSatellites.ImageIndex = 0;
            this.treeSatellites.ImageList = this.imageList1;
            this.treeSatellites.Location = new System.Drawing.Point(12, 29);
            this.treeSatellites.Name = "treeSatellites";
            this.treeSatellites.SelectedImageIndex = 0;
            this.treeSatellites.ShowPlusMinus = false;
            this.treeSatellites.Size = new System.Drawing.Size(282, 170);
            this.treeSatellites.StateImageList = this.imageList1;
            this.treeSatellites.TabIndex = 1;
            this.treeSatellites.Click += new System.EventHandler(this.treeSatellites_Click);
            this.treeSatellites.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeSatellites_KeyUp);
            this.treeSatellites.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeSatellites_MouseUp);
            // 
            // mnuPopupMain
            // 
            this.mnuPopupMain.Enabled = false;
            this.mnuPopupMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAddall,
            this.mnuSpc0,
            this.mnuReplace,
            this.mnuSpc1,
            this.mnuDelete});
            this.mnuPopupMain.Name = "mnuPopupMain";
            this.mnuPopupMain.Size = new System.Drawing.Size(210, 82);
            this.mnuPopupMain.Text = "Options";
            // 
            // mnuAddall
            // 
            this.mnuAddall.Enabled = false;
            this.mnuAddall.Name = "mnuAddall";
            this.mnuAddall.Size = new System.Drawing.Size(209, 22);
            this.mnuAddall.Text = "Add all Satellites available";
            this.mnuAddall.Click += new System.EventHandler(this.mnuAddall_Click);
            // 
            // mnuSpc0
            // 
            this.mnuSpc0.Name = "mnuSpc0";
            this.mnuSpc0.Size = new System.Drawing.Size(206, 6);
            // 
            // mnuReplace
            // 
            this.mnuReplace.Enabled = false;
            this.mnuReplace.Name = "mnuReplace";
            this.mnuReplace.Size = new System.Drawing.Size(209, 22);
            this.mnuReplace.Text = "Replace Hub";
            this.mnuReplace.Click += new System.EventHandler(this.mnuReplace_Click);
            // 
            // mnuSpc1
            // 
            this.mnuSpc1.Name = "mnuSpc1";
            this.mnuSpc1.Size = new System.Drawing.Size(206, 6);
            // 
            // mnuDelete
            // 
            this.mnuDelete.Enabled = false;
            this.mnuDelete.Name = "mnuDelete";
            this.mnuDelete.Size = new System.Drawing.Size(209, 22);
            this.mnuDelete.Text = "Delete";
            this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "h.ico");
            this.imageList1.Images.SetKeyName(1, "netlogo.ico");
            // 
            // cmdAddAll
            // 
            this.cmdAddAll.Location = new System.Drawing.Point(12, 205);
            this.cmdAddAll.Name = "cmdAddAll";
            this.cmdAddAll.Size = new System.Drawing.Size(181, 22);
            this.cmdAddAll.TabIndex = 2;
            this.cmdAddAll.Text = "Add All Hubs / Satellites avaliable";
            this.cmdAddAll.UseVisualStyleBackColor = true;
            this.cmdAddAll.Click += new System.EventHandler(this.cmdAddAll_Click);
            // 
            // cmdAddHub
            // 
            this.cmdAddHub.Location = new System.Drawing.Point(192, 205);
            this.cmdAddHub.Name = "cmdAddHub";
            this.cmdAddHub.Size = new System.Drawing.Size(62, 22);
            this.cmdAddHub.TabIndex = 3;
            this.cmdAddHub.Text = "Add Hub";
            this.cmdAddHub.UseVisualStyleBackColor = true;
            this.cmdAddHub.Click += new System.EventHandler(this.cmdAddHub_Click);
            // 
            // cmdDel
            // 
            this.cmdDel.Location = new System.Drawing.Point(253, 205);
            this.cmdDel.Name = "cmdDel";
            this.cmdDel.Size = new System.Drawing.Size(41, 22);
            this.cmdDel.TabIndex = 4;
            this.cmdDel.Text = "Del";
            this.cmdDel.UseVisualStyleBackColor = true;
            this.cmdDel.Click += new System.EventHandler(this.cmdDel_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.Image = global::Legend_Operator_Mode.Properties.Resources.ico_ok;
            this.cmdOK.Location = new System.Drawing.Point(134, 233);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(80, 28);
            this.cmdOK.TabIndex = 5;
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Image = global::Legend_Operator_Mode.Properties.Resources.ico_cancel;
            this.cmdClose.Location = new System.Drawing.Point(214, 233);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(80, 28);
            this.cmdClose.TabIndex = 6;
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // frmHardware
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(306, 271);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdDel);
            this.Controls.Add(this.cmdAddHub);
            this.Controls.Add(this.cmdAddAll);
            this.Controls.Add(this.treeSatellites);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmHardware";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Hardware Settings";
            this.Load += new System.EventHandler(this.frmHardware_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmHardware_KeyUp);
            this.mnuPopupMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private int IniNumFib;

        //  Class for communications
        private Commands commands = new Commands();

        //  Backup data for cancel operation
        private List<Hubs_Satellites.t_Hub> BackupHubs = new List<Hubs_Satellites.t_Hub>();

        public bool HardwareChanged;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TreeView treeSatellites;
        private System.Windows.Forms.Button cmdAddAll;
        private System.Windows.Forms.Button cmdAddHub;
        private System.Windows.Forms.Button cmdDel;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdClose;
        private ContextMenuStrip mnuPopupMain;
        private ToolStripMenuItem mnuAddall;
        private ToolStripSeparator mnuSpc0;
        private ToolStripMenuItem mnuReplace;
        private ToolStripSeparator mnuSpc1;
        private ToolStripMenuItem mnuDelete;
        private ImageList imageList1;
    }
}
