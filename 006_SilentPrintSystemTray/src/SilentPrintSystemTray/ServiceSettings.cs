using System;
using System.Windows.Forms;
using Alerts;
using SilentPrintTracer;

namespace SilentPrintSystemTray
{
    /// <summary>
    /// Edits the address of the SilentPrint service and saves it to the configuration file.
    /// The dialogue result is OK only when the address has been saved.
    /// </summary>
    public partial class ServiceSettings : Form
    {
        private AlertsClass alert = new AlertsClass();

        public ServiceSettings()
        {
            InitializeComponent();
        }

        private void ServiceSettings_Load(object sender, EventArgs e)
        {
            // The stored value is shown as it stands. It is only checked when Test or Save is
            // pressed.
            txtServiceIP.Text = Program.SPConfig["SPServiceIP"];
        }

        /// <summary>
        /// The address as the configuration holds it: an http address ending in "/"
        /// </summary>
        private string EnteredAddress()
        {
            string strAddress = txtServiceIP.Text.Trim();
            Uri uriService;
            // Only an absolute http address passes. Blank text, relative paths and https all show
            // the alert and return null, so every caller must stop on null.
            if (!Uri.TryCreate(strAddress, UriKind.Absolute, out uriService) || uriService.Scheme != Uri.UriSchemeHttp)
            {
                alert.InvalidEntry("Please enter the address of the SilentPrint service, for example http://localhost:7183/", this);
                return null;
            }
            if (!strAddress.EndsWith("/"))
            {
                strAddress += "/";
            }
            return strAddress;
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            string strAddress = EnteredAddress();
            if (strAddress == null)
            {
                return;
            }

            Cursor = Cursors.WaitCursor;
            bool bServiceLocated = false;
            // The constructor reports through the ref flag and the instance is not kept. It runs
            // on the UI thread, so the wait cursor covers the call.
            new TrayPortFinder(strAddress, ref bServiceLocated);
            Cursor = Cursors.Default;

            Tracer.Trace("Service located at " + strAddress + " = " + bServiceLocated);
            if (bServiceLocated)
            {
                alert.Information("The SilentPrint service has been located at " + strAddress, "Service Settings", this);
            }
            else
            {
                alert.Error("Unable to locate a running SilentPrint service at " + strAddress, this);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            string strAddress = EnteredAddress();
            if (strAddress == null)
            {
                return;
            }

            try
            {
                // Three copies of the address are updated in turn. If one throws, the later ones
                // are skipped and the dialogue stays open with the error.
                Program.SPConfig["SPServiceIP"] = strAddress;
                //when SPConfig value changed - it needs to be passed to the Licence instance too
                Program.SPLicence.SPConfig = Program.SPConfig;
                Program.Configuration.SPServiceIP = strAddress;
                Tracer.Trace("SPServiceIP saved = " + strAddress);

                // OK is set only after every copy has been updated.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                alert.Error("Unable to save the service address to the configuration file:\n\n" + ex.Message, this);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
