namespace SilentPrintSystemTray {
    partial class fmSupport {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmSupport));
            this.btnSubmit = new System.Windows.Forms.Button();
            this.txtSubject = new System.Windows.Forms.TextBox();
            this.lblSubject = new System.Windows.Forms.Label();
            this.txtIssueInfo = new System.Windows.Forms.TextBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblStatusBar = new System.Windows.Forms.Label();
            this.lblUsername = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.btnCreateNewAccount = new System.Windows.Forms.Button();
            this.lblDetails = new System.Windows.Forms.Label();
            this.btnViewTickets = new System.Windows.Forms.Button();
            this.lblIssueArea = new System.Windows.Forms.Label();
            this.cmbIssueWith = new System.Windows.Forms.ComboBox();
            this.tpIssueDate = new System.Windows.Forms.DateTimePicker();
            this.lblIssueDate = new System.Windows.Forms.Label();
            this.btnDateRange = new System.Windows.Forms.Button();
            this.lblDateTo = new System.Windows.Forms.Label();
            this.tpIssueDateTo = new System.Windows.Forms.DateTimePicker();
            this.btnHelp = new System.Windows.Forms.Button();
            this.lblUserAccountInstructions = new System.Windows.Forms.Label();
            this.lblNoUserAccountInstructions = new System.Windows.Forms.Label();
            this.pnlDivider = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // btnSubmit
            // 
            this.btnSubmit.Enabled = false;
            this.btnSubmit.Location = new System.Drawing.Point(334, 414);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(129, 23);
            this.btnSubmit.TabIndex = 7;
            this.btnSubmit.Text = "Submit";
            this.btnSubmit.UseVisualStyleBackColor = true;
            this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
            this.btnSubmit.MouseEnter += new System.EventHandler(this.btnSubmit_MouseEnter);
            this.btnSubmit.MouseLeave += new System.EventHandler(this.btnSubmit_MouseLeave);
            // 
            // txtSubject
            // 
            this.txtSubject.Location = new System.Drawing.Point(96, 25);
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.Size = new System.Drawing.Size(415, 20);
            this.txtSubject.TabIndex = 1;
            this.txtSubject.MouseEnter += new System.EventHandler(this.txtSubject_MouseEnter);
            this.txtSubject.MouseLeave += new System.EventHandler(this.txtSubject_MouseLeave);
            // 
            // lblSubject
            // 
            this.lblSubject.AutoSize = true;
            this.lblSubject.BackColor = System.Drawing.Color.Transparent;
            this.lblSubject.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSubject.Location = new System.Drawing.Point(22, 28);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Size = new System.Drawing.Size(54, 13);
            this.lblSubject.TabIndex = 2;
            this.lblSubject.Text = "Subject:";
            // 
            // txtIssueInfo
            // 
            this.txtIssueInfo.Location = new System.Drawing.Point(22, 161);
            this.txtIssueInfo.Multiline = true;
            this.txtIssueInfo.Name = "txtIssueInfo";
            this.txtIssueInfo.Size = new System.Drawing.Size(489, 139);
            this.txtIssueInfo.TabIndex = 4;
            this.txtIssueInfo.MouseEnter += new System.EventHandler(this.txtIssueInfo_MouseEnter);
            this.txtIssueInfo.MouseLeave += new System.EventHandler(this.txtIssueInfo_MouseLeave);
            // 
            // statusStrip
            // 
            this.statusStrip.Location = new System.Drawing.Point(0, 452);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(541, 22);
            this.statusStrip.TabIndex = 6;
            this.statusStrip.Text = "Status";
            // 
            // lblStatusBar
            // 
            this.lblStatusBar.AutoSize = true;
            this.lblStatusBar.BackColor = System.Drawing.Color.Transparent;
            this.lblStatusBar.ForeColor = System.Drawing.Color.Gray;
            this.lblStatusBar.Location = new System.Drawing.Point(6, 458);
            this.lblStatusBar.Name = "lblStatusBar";
            this.lblStatusBar.Size = new System.Drawing.Size(0, 13);
            this.lblStatusBar.TabIndex = 7;
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.BackColor = System.Drawing.Color.Transparent;
            this.lblUsername.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUsername.Location = new System.Drawing.Point(22, 336);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(67, 13);
            this.lblUsername.TabIndex = 8;
            this.lblUsername.Text = "Username:";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(87, 333);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(152, 20);
            this.txtUsername.TabIndex = 5;
            this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
            this.txtUsername.MouseEnter += new System.EventHandler(this.txtUsername_MouseEnter);
            this.txtUsername.MouseLeave += new System.EventHandler(this.txtUsername_MouseLeave);
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(87, 359);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(152, 20);
            this.txtPassword.TabIndex = 6;
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            this.txtPassword.MouseEnter += new System.EventHandler(this.txtPassword_MouseEnter);
            this.txtPassword.MouseLeave += new System.EventHandler(this.txtPassword_MouseLeave);
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.BackColor = System.Drawing.Color.Transparent;
            this.lblPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPassword.Location = new System.Drawing.Point(21, 362);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(65, 13);
            this.lblPassword.TabIndex = 10;
            this.lblPassword.Text = "Password:";
            // 
            // btnCreateNewAccount
            // 
            this.btnCreateNewAccount.Location = new System.Drawing.Point(282, 333);
            this.btnCreateNewAccount.Name = "btnCreateNewAccount";
            this.btnCreateNewAccount.Size = new System.Drawing.Size(228, 23);
            this.btnCreateNewAccount.TabIndex = 8;
            this.btnCreateNewAccount.Text = "Create Account";
            this.btnCreateNewAccount.UseVisualStyleBackColor = true;
            this.btnCreateNewAccount.Click += new System.EventHandler(this.btnCreateNewAccount_Click);
            this.btnCreateNewAccount.MouseEnter += new System.EventHandler(this.btnCreateNewAccount_MouseEnter);
            this.btnCreateNewAccount.MouseLeave += new System.EventHandler(this.btnCreateNewAccount_MouseLeave);
            // 
            // lblDetails
            // 
            this.lblDetails.AutoSize = true;
            this.lblDetails.BackColor = System.Drawing.Color.Transparent;
            this.lblDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDetails.Location = new System.Drawing.Point(22, 143);
            this.lblDetails.Name = "lblDetails";
            this.lblDetails.Size = new System.Drawing.Size(50, 13);
            this.lblDetails.TabIndex = 13;
            this.lblDetails.Text = "Details:";
            // 
            // btnViewTickets
            // 
            this.btnViewTickets.Enabled = false;
            this.btnViewTickets.Location = new System.Drawing.Point(205, 414);
            this.btnViewTickets.Name = "btnViewTickets";
            this.btnViewTickets.Size = new System.Drawing.Size(129, 23);
            this.btnViewTickets.TabIndex = 9;
            this.btnViewTickets.Text = "View Tickets";
            this.btnViewTickets.UseVisualStyleBackColor = true;
            this.btnViewTickets.Click += new System.EventHandler(this.btnViewTickets_Click);
            // 
            // lblIssueArea
            // 
            this.lblIssueArea.AutoSize = true;
            this.lblIssueArea.BackColor = System.Drawing.Color.Transparent;
            this.lblIssueArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIssueArea.Location = new System.Drawing.Point(22, 58);
            this.lblIssueArea.Name = "lblIssueArea";
            this.lblIssueArea.Size = new System.Drawing.Size(71, 13);
            this.lblIssueArea.TabIndex = 15;
            this.lblIssueArea.Text = "Issue With:";
            // 
            // cmbIssueWith
            // 
            this.cmbIssueWith.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbIssueWith.FormattingEnabled = true;
            this.cmbIssueWith.Location = new System.Drawing.Point(96, 55);
            this.cmbIssueWith.Name = "cmbIssueWith";
            this.cmbIssueWith.Size = new System.Drawing.Size(415, 21);
            this.cmbIssueWith.TabIndex = 2;
            this.cmbIssueWith.MouseEnter += new System.EventHandler(this.cmbIssueWith_MouseEnter);
            this.cmbIssueWith.MouseLeave += new System.EventHandler(this.cmbIssueWith_MouseLeave);
            // 
            // tpIssueDate
            // 
            this.tpIssueDate.Location = new System.Drawing.Point(96, 86);
            this.tpIssueDate.Name = "tpIssueDate";
            this.tpIssueDate.Size = new System.Drawing.Size(200, 20);
            this.tpIssueDate.TabIndex = 3;
            this.tpIssueDate.ValueChanged += new System.EventHandler(this.tpIssueDate_ValueChanged);
            // 
            // lblIssueDate
            // 
            this.lblIssueDate.AutoSize = true;
            this.lblIssueDate.BackColor = System.Drawing.Color.Transparent;
            this.lblIssueDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIssueDate.Location = new System.Drawing.Point(22, 89);
            this.lblIssueDate.Name = "lblIssueDate";
            this.lblIssueDate.Size = new System.Drawing.Size(72, 13);
            this.lblIssueDate.TabIndex = 18;
            this.lblIssueDate.Text = "Issue Date:";
            // 
            // btnDateRange
            // 
            this.btnDateRange.Location = new System.Drawing.Point(302, 85);
            this.btnDateRange.Name = "btnDateRange";
            this.btnDateRange.Size = new System.Drawing.Size(108, 23);
            this.btnDateRange.TabIndex = 19;
            this.btnDateRange.Text = "Add Date Range";
            this.btnDateRange.UseVisualStyleBackColor = true;
            this.btnDateRange.Click += new System.EventHandler(this.btnDateRange_Click);
            this.btnDateRange.MouseEnter += new System.EventHandler(this.btnDateRange_MouseEnter);
            this.btnDateRange.MouseLeave += new System.EventHandler(this.btnDateRange_MouseLeave);
            // 
            // lblDateTo
            // 
            this.lblDateTo.AutoSize = true;
            this.lblDateTo.BackColor = System.Drawing.Color.Transparent;
            this.lblDateTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDateTo.Location = new System.Drawing.Point(22, 115);
            this.lblDateTo.Name = "lblDateTo";
            this.lblDateTo.Size = new System.Drawing.Size(53, 13);
            this.lblDateTo.TabIndex = 21;
            this.lblDateTo.Text = "Date to:";
            this.lblDateTo.Visible = false;
            // 
            // tpIssueDateTo
            // 
            this.tpIssueDateTo.Location = new System.Drawing.Point(96, 112);
            this.tpIssueDateTo.MinDate = new System.DateTime(2014, 10, 21, 0, 0, 0, 0);
            this.tpIssueDateTo.Name = "tpIssueDateTo";
            this.tpIssueDateTo.Size = new System.Drawing.Size(200, 20);
            this.tpIssueDateTo.TabIndex = 20;
            this.tpIssueDateTo.Visible = false;
            // 
            // btnHelp
            // 
            this.btnHelp.Location = new System.Drawing.Point(76, 414);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(129, 23);
            this.btnHelp.TabIndex = 22;
            this.btnHelp.Text = "Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // lblUserAccountInstructions
            // 
            this.lblUserAccountInstructions.AutoSize = true;
            this.lblUserAccountInstructions.BackColor = System.Drawing.Color.Transparent;
            this.lblUserAccountInstructions.Location = new System.Drawing.Point(22, 312);
            this.lblUserAccountInstructions.Name = "lblUserAccountInstructions";
            this.lblUserAccountInstructions.Size = new System.Drawing.Size(197, 13);
            this.lblUserAccountInstructions.TabIndex = 23;
            this.lblUserAccountInstructions.Text = "If you already have a Brimelor account:";
            // 
            // lblNoUserAccountInstructions
            // 
            this.lblNoUserAccountInstructions.AutoSize = true;
            this.lblNoUserAccountInstructions.BackColor = System.Drawing.Color.Transparent;
            this.lblNoUserAccountInstructions.Location = new System.Drawing.Point(279, 312);
            this.lblNoUserAccountInstructions.Name = "lblNoUserAccountInstructions";
            this.lblNoUserAccountInstructions.Size = new System.Drawing.Size(235, 13);
            this.lblNoUserAccountInstructions.TabIndex = 24;
            this.lblNoUserAccountInstructions.Text = "If you don’t have an account please create one:";
            // 
            // pnlDivider
            // 
            this.pnlDivider.BackColor = System.Drawing.Color.Gray;
            this.pnlDivider.Location = new System.Drawing.Point(25, 395);
            this.pnlDivider.Name = "pnlDivider";
            this.pnlDivider.Size = new System.Drawing.Size(486, 1);
            this.pnlDivider.TabIndex = 25;
            // 
            // fmSupport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::SilentPrintSystemTray.Properties.Resources.bg;
            this.ClientSize = new System.Drawing.Size(541, 474);
            this.Controls.Add(this.pnlDivider);
            this.Controls.Add(this.lblNoUserAccountInstructions);
            this.Controls.Add(this.lblUserAccountInstructions);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.lblDateTo);
            this.Controls.Add(this.tpIssueDateTo);
            this.Controls.Add(this.btnDateRange);
            this.Controls.Add(this.lblIssueDate);
            this.Controls.Add(this.tpIssueDate);
            this.Controls.Add(this.cmbIssueWith);
            this.Controls.Add(this.lblIssueArea);
            this.Controls.Add(this.btnViewTickets);
            this.Controls.Add(this.lblDetails);
            this.Controls.Add(this.btnCreateNewAccount);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtUsername);
            this.Controls.Add(this.lblUsername);
            this.Controls.Add(this.lblStatusBar);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.txtIssueInfo);
            this.Controls.Add(this.lblSubject);
            this.Controls.Add(this.txtSubject);
            this.Controls.Add(this.btnSubmit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "fmSupport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Support Ticket";
            this.Load += new System.EventHandler(this.fmSupport_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnSubmit;
        private System.Windows.Forms.TextBox txtSubject;
        private System.Windows.Forms.Label lblSubject;
        private System.Windows.Forms.TextBox txtIssueInfo;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.Label lblStatusBar;
        private System.Windows.Forms.Label lblUsername;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Button btnCreateNewAccount;
        private System.Windows.Forms.Label lblDetails;
        private System.Windows.Forms.Button btnViewTickets;
        private System.Windows.Forms.Label lblIssueArea;
        private System.Windows.Forms.ComboBox cmbIssueWith;
        private System.Windows.Forms.DateTimePicker tpIssueDate;
        private System.Windows.Forms.Label lblIssueDate;
        private System.Windows.Forms.Button btnDateRange;
        private System.Windows.Forms.Label lblDateTo;
        private System.Windows.Forms.DateTimePicker tpIssueDateTo;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Label lblUserAccountInstructions;
        private System.Windows.Forms.Label lblNoUserAccountInstructions;
        private System.Windows.Forms.Panel pnlDivider;
    }
}
