namespace SilentPrintSystemTray
{
    partial class Scanning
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
            this.components = new System.ComponentModel.Container();
            this.lblScanning = new System.Windows.Forms.Label();
            this.lblAddress = new System.Windows.Forms.Label();
            this.pbScanning = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tmrScan = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblScanning
            // 
            this.lblScanning.Location = new System.Drawing.Point(12, 12);
            this.lblScanning.Name = "lblScanning";
            this.lblScanning.Size = new System.Drawing.Size(360, 17);
            this.lblScanning.TabIndex = 0;
            this.lblScanning.Text = "Searching for the SilentPrint service at:";
            // 
            // lblAddress
            // 
            this.lblAddress.Location = new System.Drawing.Point(12, 35);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(360, 17);
            this.lblAddress.TabIndex = 1;
            // 
            // pbScanning
            // 
            this.pbScanning.Location = new System.Drawing.Point(15, 60);
            this.pbScanning.Name = "pbScanning";
            this.pbScanning.Size = new System.Drawing.Size(357, 18);
            this.pbScanning.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbScanning.TabIndex = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(297, 88);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tmrScan
            // 
            this.tmrScan.Enabled = true;
            this.tmrScan.Interval = 250;
            this.tmrScan.Tick += new System.EventHandler(this.tmrScan_Tick);
            // 
            // Scanning
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 123);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pbScanning);
            this.Controls.Add(this.lblAddress);
            this.Controls.Add(this.lblScanning);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::SilentPrintSystemTray.Properties.Resources.SilentPrint3_Icon___Orange;
            this.Name = "Scanning";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SilentPrint";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblScanning;
        private System.Windows.Forms.Label lblAddress;
        private System.Windows.Forms.ProgressBar pbScanning;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Timer tmrScan;
    }
}
