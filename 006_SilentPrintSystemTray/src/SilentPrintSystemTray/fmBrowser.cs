using System;
using System.Windows.Forms;
using SilentPrintTracer;

namespace SilentPrintSystemTray
{
    /// <summary>
    /// Shows the SilentPrint web client inside the system tray program
    /// </summary>
    public partial class fmBrowser : Form
    {
        private GlobalMouseHandler mouseHandler = new GlobalMouseHandler();

        public fmBrowser()
        {
            InitializeComponent();
        }

        private void fmBrowser_Load(object sender, EventArgs e)
        {
            try
            {
                Program.bBrowserLoaded = true;
                Program.ResetLastUsed();
                //Any click made whilst the browser is open counts as activity (see BrowserInactivity in ProcessIcon.cs)
                Application.AddMessageFilter(mouseHandler);

                Tracer.Trace("Loading " + Program.Configuration.WebClientPath);
                this.Text = Program.ProductInformation.strProductName + " Configuration - " + Program.Configuration.WebClientPath;
                wbClient.Navigate(Program.Configuration.WebClientPath);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                Program.pi.ShowError("fmBrowser_Load", ex.Message, false);
            }
        }

        private void fmBrowser_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.RemoveMessageFilter(mouseHandler);
            Program.bBrowserLoaded = false;
            Tracer.Trace("Browser closed");
        }

        /// <summary>Call to display the open browser from the system tray</summary>
        public void bringFormToFront()
        {
            try
            {
                //The browser already open is the one brought forward
                Form frm = Application.OpenForms["fmBrowser"];
                if (frm == null)
                {
                    frm = this;
                }
                if (frm.WindowState == FormWindowState.Minimized)
                {
                    frm.WindowState = FormWindowState.Normal;
                }
                frm.BringToFront();
                frm.Activate();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                Program.pi.ShowError("bringFormToFront", ex.Message, false);
            }
        }
    }
}
