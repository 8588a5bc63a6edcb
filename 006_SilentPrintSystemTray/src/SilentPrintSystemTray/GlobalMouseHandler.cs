/*
 * Message filter that calls Program.ResetLastUsed for each message with id 0x200, returning false
 * so no message is blocked.
 */
using System.Windows.Forms;

namespace SilentPrintSystemTray
{
    public class GlobalMouseHandler : IMessageFilter
    {

        private const int WM_LBUTTONDOWN = 0x200;
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN)
            {
                Program.ResetLastUsed();
            }

            return false;
        }
    }
}
