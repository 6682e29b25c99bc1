namespace ICT_Config
{
    partial class frmSelectLA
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
            this.btnClose = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.flatListCtl1 = new FlatListLib.FlatListCtl();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Image = global::ICT_Config.Properties.Resources.ico_cancel;
            this.btnClose.Location = new System.Drawing.Point(192, 183);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 26);
            this.btnClose.TabIndex = 4;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(265, 32);
            this.label1.TabIndex = 5;
            this.label1.Text = "Please, select the device you want to connect to from the list of detected devices:";
            // 
            // flatListCtl1
            // 
            this.flatListCtl1.AutoSize = true;
            this.flatListCtl1.Location = new System.Drawing.Point(12, 42);
            this.flatListCtl1.Name = "flatListCtl1";
            this.flatListCtl1.OptionsBackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.flatListCtl1.OptionsBackgroundColorOver = System.Drawing.Color.Blue;
            this.flatListCtl1.OptionsBackgroundColorSelected = System.Drawing.Color.BlueViolet;
            this.flatListCtl1.OptionsCursor = System.Windows.Forms.Cursors.Hand;
            this.flatListCtl1.OptionsFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.flatListCtl1.OptionsTextColor = System.Drawing.SystemColors.ControlText;
            this.flatListCtl1.OptionsTextOver = System.Drawing.Color.White;
            this.flatListCtl1.OptionsTextSelected = System.Drawing.Color.White;
            this.flatListCtl1.SelectedText = "";
            this.flatListCtl1.Size = new System.Drawing.Size(260, 131);
            this.flatListCtl1.TabIndex = 0;
            this.flatListCtl1.Click += new System.EventHandler(this.flatListCtl1_Click);
            // 
            // frmSelectLA
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 219);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.flatListCtl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSelectLA";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select device...";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmSelectLA_KeyUp);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private FlatListLib.FlatListCtl flatListCtl1;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label label1;
    }
}
