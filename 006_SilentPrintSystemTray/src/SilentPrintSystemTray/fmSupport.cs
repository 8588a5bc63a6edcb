/*
 * Collects a support ticket: subject, issue category, an issue date or date range, a description
 * and account credentials. On load the category list is filled from a web response listing tasks,
 * sorted, followed by a fixed set of general categories. Submit and View Tickets stay disabled
 * until both the username and the password hold text. Submit checks the fields in order, fills an
 * XML ticket document, attaches a Base64 copy of a log file for two of the categories, then
 * reports success and closes the form. The mouse enter and leave handlers show a hint in the
 * status label and clear it again.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SilentPrintTracer;

namespace SilentPrintSystemTray {
    public partial class fmSupport : Form {
        /// <summary>
        /// Shared message helper; every validation, error and success message is shown through it
        /// with this form as the owner.
        /// </summary>
        private Alerts.AlertsClass alert = new Alerts.AlertsClass();
        /// <summary>
        /// Show-state value passed to ShowWindowAsync to restore a minimized window to its normal
        /// size and position.
        /// </summary>
        private const int SW_RESTORE = 9;

        /// <summary>
        /// The designer part wires every event handler below, so InitializeComponent must run
        /// before the form is used.
        /// </summary>
        public fmSupport() {
            InitializeComponent();
        }

        #region Methods
        /* Display functions */
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Posts the show request to the window without waiting for it to be processed.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Returns true while the window is minimized; bringFormToFront restores the window only in
        /// that case.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);


        #endregion
        #region Button / control events
        /// <summary>
        /// Each MouseEnter handler puts its hint in the status label, and the matching MouseLeave
        /// sets it back to an empty string so no stale hint is left.
        /// </summary>
        private void btnSubmit_MouseEnter(object sender, EventArgs e) {
            lblStatusBar.Text = "Click to submit the support ticket";
        }

        private void btnSubmit_MouseLeave(object sender, EventArgs e) {
            lblStatusBar.Text = "";
        }

        private void chkIncludeLogs_MouseEnter(object sender, EventArgs e) {
            lblStatusBar.Text = "Select this option to send the program logs with the support ticket / enquiry";
        }

        private void chkIncludeLogs_MouseLeave(object sender, EventArgs e) {
            lblStatusBar.Text = "";
        }

        private void txtSubject_MouseEnter(object sender, EventArgs e) {
            lblStatusBar.Text = "Enter a title which describes the issue you are reporting";
        }

        private void txtSubject_MouseLeave(object sender, EventArgs e) {
            lblStatusBar.Text = "";
        }

        private void txtIssueInfo_MouseEnter(object sender, EventArgs e) {
            lblStatusBar.Text = "Enter a full description of the issue";
        }

        private void txtIssueInfo_MouseLeave(object sender, EventArgs e) {
            lblStatusBar.Text = "";
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so the user sees one message
        /// at a time and the form stays open.
        /// </summary>
        private void btnSubmit_Click(object sender, EventArgs e) {    
            string b_OS_Name = "";
            string s_OS_Service_Pack = "";

            // Only length is checked, so a subject made of spaces passes.
            if (txtSubject.Text.Length < 1) {
                this.alert.InvalidEntry("Please enter a subject for the issue being reported",this);
                return;
            }

            // Both strings are placeholder entries added in fmSupport_Load; the combo box is a
            // DropDownList, so Text always equals the selected item.
            if (this.cmbIssueWith.Text == "Please select" || this.cmbIssueWith.Text == "-----") {
                this.alert.InvalidEntry("Please select which task / function is suffering with this issue",this);
                return;
            }

            if (txtIssueInfo.Text.Length < 1) {
                this.alert.InvalidEntry("Please enter a description of the issue being reported",this);
                return;
            }
            // Get Releveant version info
            string s_Product_Info = Program.ProductInformation.strProductName + " - Version: " + Program.ProductInformation.strVersion;

            // Any exception from the OS lookup, XML filling or log encoding is traced and shown,
            // and the form then stays open with the entered values.
            try {
                // Get OS Information version:
                OperatingSystem OS_Version = Environment.OSVersion;
                b_OS_Name = OS_Version.VersionString;
                s_OS_Service_Pack = OS_Version.ServicePack.ToString();
                Tracer.Trace("Windows operating system=" + b_OS_Name);
                Tracer.Trace("Service pack=" + s_OS_Service_Pack);
                
                XmlDocument xmlDoc = new XmlDocument();
                // The template holds all eight elements empty so each indexer lookup below finds
                // its node; renaming an element here without changing its lookup makes the indexer
                // return null, and the following InnerText assignment throws into the catch.
                xmlDoc.LoadXml("<ticket><subject></subject><item></item><date></date><question></question><username></username><password></password><weblog></weblog><traylog></traylog></ticket>");
                XmlNode xNode = xmlDoc.DocumentElement["subject"];
                xNode.InnerText = this.txtSubject.Text;
                Tracer.Trace("Subject added=" + this.txtSubject.Text);

                xNode = xmlDoc.DocumentElement["item"];
                xNode.InnerText = this.cmbIssueWith.Text;
                Tracer.Trace("Issue with added=" + this.cmbIssueWith.Text);

                xNode = xmlDoc.DocumentElement["date"];
                // Written with the current culture's default DateTime format.
                xNode.InnerText = this.tpIssueDate.Value.ToString();
                Tracer.Trace("Issue date added=" + this.tpIssueDate.Value.ToString());

                xNode = xmlDoc.DocumentElement["question"];
                xNode.InnerText = this.txtIssueInfo.Text;
                Tracer.Trace("Question added=" + this.txtIssueInfo.Text);

                xNode = xmlDoc.DocumentElement["username"];
                xNode.InnerText = this.txtUsername.Text;
                Tracer.Trace("Username added=" + this.txtUsername.Text);

                xNode = xmlDoc.DocumentElement["password"];
                xNode.InnerText = this.txtPassword.Text;
                Tracer.Trace("Password added");

                FileInfo fi;
                // The two log checks compare the same Text, so at most one log is attached; the
                // path is LogFilesPath joined directly to the file name, so LogFilesPath must end
                // with a directory separator.
                if (this.cmbIssueWith.Text == "Website") {
                    fi = new FileInfo(Program.Configuration.LogFilesPath + "interface_log.txt");
                    // A missing log file leaves the element empty and raises no error.
                    if (fi.Exists) {
                        xNode = xmlDoc.DocumentElement["weblog"];
                        xNode.InnerText = ProcessIcon.encodeFileToBase64(fi.FullName);
                        Tracer.Trace("Encoded website log added successfully");
                    }
                }
                if (this.cmbIssueWith.Text == "System Tray") {
                    fi = new FileInfo(Program.Configuration.LogFilesPath + "system_tray_log.txt");
                    if (fi.Exists) {
                        xNode = xmlDoc.DocumentElement["traylog"];
                        xNode.InnerText = ProcessIcon.encodeFileToBase64(fi.FullName);
                        Tracer.Trace("Encoded system tray log added successfully");
                    }
                }

                // The form closes only after this message, so a failure anywhere above keeps the
                // user's input.
                alert.Information("Support ticket has been successfully submitted!\n\nYou will receive any notifications to your registered email address", "Success",this);
                Close();
            }
            catch (Exception ex) {
                Tracer.Error(ex);
                alert.Error(ex.Message,this);
            }
        }
        /// <summary>Call to display SP from system tray</summary>
        public void bringFormToFront() {
            // Restores first if minimized, because bringing a minimized window to the foreground
            // would leave it minimized; failures go to Tracer and Program.pi.ShowError.
            try {
                if (IsIconic(this.Handle)) {
                    ShowWindowAsync(this.Handle, SW_RESTORE);
                }
                // Bring window to front     
                SetForegroundWindow(this.Handle);
            }
            catch (Exception ex) {
                Tracer.Error(ex);
                Program.pi.ShowError("bringFormToFront", ex.Message, false);
            }
        }

        /// <summary>
        /// Both credential fields funnel into one check so the buttons follow whichever field
        /// changed last.
        /// </summary>
        private void txtUsername_TextChanged(object sender, EventArgs e)  {
            this.ValidateUserNameAndPassword();
        }

        private void txtPassword_TextChanged(object sender, EventArgs e) {
            this.ValidateUserNameAndPassword();
        }

        private void ValidateUserNameAndPassword() {
            // For example, username "a" with an empty password disables both buttons; typing one
            // character into the password enables both. Spaces count as text.
            if(this.txtUsername.Text.Length > 0 && this.txtPassword.Text.Length > 0) {
                this.btnSubmit.Enabled = true;
                this.btnViewTickets.Enabled = true;
            } else {
                this.btnSubmit.Enabled = false;
                this.btnViewTickets.Enabled = false;
            }
        }

        /// <summary>
        /// Any failure opening the sign-up page is traced and shown; the form stays open.
        /// </summary>
        private void btnCreateNewAccount_Click(object sender, EventArgs e) {
            try {
                Program.OpenWebPage("https://www.vendor.example/user_access/sign-up.asp");
            } catch (Exception exc) {
                Tracer.Error(exc);
                this.alert.Error(exc.Message, this);
            }
        }
        private void btnCreateNewAccount_MouseEnter(object sender, EventArgs e) {
            this.lblStatusBar.Text = "Create a new user account in order to be able to submit support tickets";
        }

        private void btnCreateNewAccount_MouseLeave(object sender, EventArgs e) {
            this.lblStatusBar.Text = "";
        }

        private void txtUsername_MouseEnter(object sender, EventArgs e) {
            this.lblStatusBar.Text = "Enter your account username here";
        }

        private void txtUsername_MouseLeave(object sender, EventArgs e) {
            this.lblStatusBar.Text = "";
        }

        private void txtPassword_MouseEnter(object sender, EventArgs e) {
            this.lblStatusBar.Text = "Enter your account password here";
        }

        private void txtPassword_MouseLeave(object sender, EventArgs e) {
            this.lblStatusBar.Text = "";
        }

        private void btnViewTickets_Click(object sender, EventArgs e) {
            try {
                Program.OpenWebPage("https://www.vendor.example/user_account/support_tickets.asp");
            } catch (Exception exc) {
                Tracer.Error(exc);
                this.alert.Error(exc.Message, this);
            }
        }

        /// <summary>
        /// Clearing first keeps a repeated Load from duplicating items.
        /// </summary>
        private void fmSupport_Load(object sender, EventArgs e) {
            // Loop through all available Tasks - ignore any with the reserved flag set to true
            try {
                if (this.cmbIssueWith.Items.Count > 0) {
                    this.cmbIssueWith.Items.Clear();
                }
                this.cmbIssueWith.Items.Add("Please select");
                // The response must be XML whose root's children include task elements, each with
                // name and reserved children; a task missing either child throws, and the catch
                // closes the form.
                string task_info = Program.pi.GetWebResponse("http_func_tasks_get");
                XmlDocument tasks_doc = new XmlDocument();
                tasks_doc.LoadXml(task_info);
                // Place them into a list so we can sort them before populating the combobox
                List<string> tasks = new List<string>();
                foreach (XmlNode n in tasks_doc.DocumentElement) {
                    // Non-task nodes and tasks with an empty name are skipped; reserved is
                    // compared case-insensitively, so "True" or "TRUE" also exclude a task.
                    if (n.Name == "task" && n["name"].InnerText.Length > 0 && n["reserved"].InnerText.ToLower() != "true") {
                        tasks.Add(n["name"].InnerText);
                    }
                }
                // Only the fetched tasks are sorted; the fixed entries added afterward keep their
                // listed order at the end.
                tasks.Sort(); // Sort the list
                foreach (string task in tasks) {
                    this.cmbIssueWith.Items.Add(task);
                }
                // Hard coded - not tasks
                this.cmbIssueWith.Items.Add("-----");
                // "Website" and "System Tray" must match the strings btnSubmit_Click compares to
                // decide which log file to attach.
                this.cmbIssueWith.Items.Add("Website");
                this.cmbIssueWith.Items.Add("System Tray");
                this.cmbIssueWith.Items.Add("Installation");
                this.cmbIssueWith.Items.Add("Licensing");
                this.cmbIssueWith.Items.Add("Printing issues");
                this.cmbIssueWith.Items.Add("Client");
                this.cmbIssueWith.Items.Add("Server");
                this.cmbIssueWith.Items.Add("Other");
                // Starts on the placeholder, which submit rejects until the user picks a real
                // category.
                this.cmbIssueWith.SelectedIndex = 0;
                // Keeps the end picker from allowing a date earlier than the start date.
                this.tpIssueDateTo.MinDate = this.tpIssueDate.Value;
            } catch (Exception exc) {
                Tracer.Error(exc);
                this.alert.Error(exc.Message,this);
                // On any load failure the error is shown and the form is hidden and closed rather
                // than left with a partial list.
                Hide();
                Close();
            }
        }

        /// <summary>
        /// The toggle is keyed on the button's own text, so these two strings must stay identical
        /// to the ones set in each branch and in the designer.
        /// </summary>
        private void btnDateRange_Click(object sender, EventArgs e) {
            if (btnDateRange.Text == "Add Date Range") {
                /* User wants date range */
                lblIssueDate.Text = "Date from:";
                lblDateTo.Visible = true;
                tpIssueDateTo.Visible = true;
                btnDateRange.Text = "Clear Date Range";
            } else {
                lblIssueDate.Text = "Issue Date:";
                lblDateTo.Visible = false;
                tpIssueDateTo.Visible = false;
                btnDateRange.Text = "Add Date Range";
            }
        }

        /// <summary>
        /// Keeps the end-date minimum in step with every change to the start date.
        /// </summary>
        private void tpIssueDate_ValueChanged(object sender, EventArgs e) {
            this.tpIssueDateTo.MinDate = this.tpIssueDate.Value;
        }

        private void cmbIssueWith_MouseEnter(object sender, EventArgs e) {
            this.lblStatusBar.Text = "Select which task or program element is involved";
        }

        private void cmbIssueWith_MouseLeave(object sender, EventArgs e) {
            this.lblStatusBar.Text = "";
        }

        private void btnDateRange_MouseEnter(object sender, EventArgs e) {
            this.lblStatusBar.Text = "Choose a time frame when you think the problem occurred";
        }

        private void btnDateRange_MouseLeave(object sender, EventArgs e) {
            this.lblStatusBar.Text = "";
        }

        /// <summary>
        /// Opens the user guide; failures are traced and shown without closing the form.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e) {
            try {
                Program.OpenWebPage("http://www.vendor.example/downloads/guides/SilentPrint_User_Guide.pdf");
            } catch (Exception exc) {
                Tracer.Error(exc);
                alert.Error(exc.Message, this);
            }
        }

        #endregion
    }
}
