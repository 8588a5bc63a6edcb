/*
 * Handles the clear-triggers button by resetting the trigger choice, clearing triggers, refreshing
 * the shown status, and tracing and reporting any failure.
 */
namespace SilentPrintWebClient
{
	using System;
	using System.Web;
	using System.Web.Caching;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;

	using SilentPrintConfiguration;
	using SilentPrintLicence;
	using SilentPrintTracer;


	/** Supports Web interface to SilentPrint.
	 */
	public partial class Default : System.Web.UI.Page
	{
		protected void btnClearTriggers_Click(object sender, EventArgs e)
		{
			try
			{
				hidFade.Value					= Boolean.TrueString;
				ddTriggerChoice.Text			= "None";

				// ClearTriggers runs before UpdateTriggerStatus so that the status is refreshed
				// only after the triggers have been cleared.
				ClearTriggers(true, true, true, true);

				UpdateTriggerStatus();
			}
			catch (Exception ex)
			{
				Tracer.Error(ex);
				ResetForError(System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, "when clearing any existing triggers");
			}
		}
	}
}
