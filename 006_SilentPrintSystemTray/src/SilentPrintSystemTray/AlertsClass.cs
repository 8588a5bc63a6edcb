using System.Windows.Forms;

namespace Alerts
{
    /// <summary>
    /// Message boxes shown by the system tray and its forms
    /// </summary>
    public class AlertsClass
    {
        /// <summary>
        /// Shows an error message
        /// </summary>
        public void ClassErrorAlert(string strMessage, string strTitle)
        {
            ClassErrorAlert(strMessage, strTitle, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows a message with the given icon
        /// </summary>
        public void ClassErrorAlert(string strMessage, string strTitle, MessageBoxIcon icon)
        {
            MessageBox.Show(strMessage, strTitle, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Asks a yes / no question
        /// </summary>
        /// <returns>DialogResult.Yes or DialogResult.No</returns>
        public DialogResult ClassQuestionYesNo(string strMessage)
        {
            return MessageBox.Show(strMessage, "SilentPrint", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Shows an information message over the owner form
        /// </summary>
        public void Information(string strMessage, string strTitle, IWin32Window owner)
        {
            MessageBox.Show(owner, strMessage, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shows an error message over the owner form
        /// </summary>
        public void Error(string strMessage, IWin32Window owner)
        {
            MessageBox.Show(owner, strMessage, "SilentPrint Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Tells the user a value entered on the owner form is not valid
        /// </summary>
        public void InvalidEntry(string strMessage, IWin32Window owner)
        {
            MessageBox.Show(owner, strMessage, "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
