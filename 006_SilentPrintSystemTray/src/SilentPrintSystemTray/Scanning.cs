using System;
using System.Windows.Forms;

namespace SilentPrintSystemTray
{
    /// <summary>
    /// Splash shown whilst the ports are scanned for the SilentPrint service (see TrayPortFinder in WebLookup.cs).
    /// Closing it cancels the scan; it closes itself once the scan has finished.
    /// </summary>
    public partial class Scanning : Form
    {
        private TrayPortFinder tpf;

        public Scanning(ref TrayPortFinder portFinder)
        {
            InitializeComponent();
            tpf = portFinder;
        }

        private void tmrScan_Tick(object sender, EventArgs e)
        {
            //The finder updates the address it is checking on each probe
            string strAddress = tpf.strAddressToCheck;
            if (String.IsNullOrEmpty(strAddress) && Program.pi != null)
            {
                strAddress = Program.pi.strAddressToCheck;
            }
            lblAddress.Text = strAddress;

            //bSearchPorts is set to false when the scan ends
            if (Program.pi != null && !Program.pi.bSearchPorts)
            {
                tmrScan.Enabled = false;
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
