namespace SilentPrintSystemTray
{
    partial class fmBrowser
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
            this.wbClient = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // wbClient
            // 
            this.wbClient.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbClient.Location = new System.Drawing.Point(0, 0);
            this.wbClient.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbClient.Name = "wbClient";
            this.wbClient.ScriptErrorsSuppressed = true;
            this.wbClient.Size = new System.Drawing.Size(1024, 740);
            this.wbClient.TabIndex = 0;
            // 
            // fmBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1024, 740);
            this.Controls.Add(this.wbClient);
            this.Icon = global::SilentPrintSystemTray.Properties.Resources.SilentPrint3_Icon___Green;
            this.Name = "fmBrowser";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SilentPrint3 Configuration";
            this.Load += new System.EventHandler(this.fmBrowser_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.fmBrowser_FormClosed);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.WebBrowser wbClient;
    }
}
