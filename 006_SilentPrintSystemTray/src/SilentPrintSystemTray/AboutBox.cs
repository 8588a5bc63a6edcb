using System;
using System.Windows.Forms;

namespace SilentPrintSystemTray
{
    /// <summary>
    /// Shows the product information the SilentPrint service returned at start up (http_func_about)
    /// </summary>
    partial class AboutBox : Form
    {
        /// <summary>
        /// Reads Program.ProductInformation and Program.Configuration, so both must be filled
        /// before this box is created. Every designer placeholder text on the labels is replaced
        /// here.
        /// </summary>
        public AboutBox()
        {
            InitializeComponent();
            this.Text = String.Format("About {0}", Program.ProductInformation.strProductName);
            this.labelProductName.Text = Program.ProductInformation.strProductName;
            this.labelVersion.Text = String.Format("Version {0}", Program.ProductInformation.strVersion);
            this.labelCopyright.Text = Program.ProductInformation.strCopyright;
            this.labelFramework.Text = Program.ProductInformation.strFramework;
            this.labelService.Text = String.Format("Service: {0}", Program.Configuration.SPServiceIP);
            // Shows the address currently held in the configuration, so it reflects any address
            // saved from Service Settings.
            this.labelSupport.Text = String.Format("Support: {0}", Program.ProductInformation.strSupportEmail);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
