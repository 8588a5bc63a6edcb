using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using Alerts;
using SilentPrintTracer;
using SilentPrintSystemTray.Properties;

namespace SilentPrintSystemTray
{
	/// <summary>
	/// Create the components of the system tray context menu
	/// </summary>
	class ContextMenus
	{
		AlertsClass alert = new AlertsClass();
		#region Class Variables
		ProcessIcon pi;
		public fmBrowser formBrowser;
		string strComputerName = "";
		bool isAboutLoaded = false;
		#endregion

		/// <summary>
		/// Create the menu
		/// </summary>
		/// <returns></returns>
		public ContextMenuStrip Create(string ComputerName, ProcessIcon pIcon)
		{
			Tracer.Trace("Computer name=" + ComputerName);
			pi = pIcon;
			strComputerName = ComputerName;

			// Add the default menu options.
			ContextMenuStrip menu = new ContextMenuStrip();
			ToolStripMenuItem item;
			ToolStripSeparator sep;

			// Open the management website
			item = new ToolStripMenuItem();
			item.Text = "Manage";
			item.Click += new EventHandler(Website_Click);
			item.Image = Resources.Manage;
			menu.Items.Add(item);
			
			// This item has no click handler attached here.
			item = new ToolStripMenuItem();
			item.Text = "Start / Stop All Tasks";
			item.Image = Resources.StartStop;
			menu.Items.Add(item);

			item = new ToolStripMenuItem();
			item.Text = "Service Settings";
			item.Click += new EventHandler(ShowServiceSettings);
			item.Image = Resources.cogs;
			menu.Items.Add(item);

			item = new ToolStripMenuItem();
			item.Text = "Last Status";
			item.Click += new EventHandler(Status_Click);
			item.Image = Resources.Question;
			menu.Items.Add(item);

			item = new ToolStripMenuItem();
			item.Text = "About";
			item.Click += new EventHandler(About_Click);
			item.Image = Resources.About;
			menu.Items.Add(item);

			// Display a separator.
			sep = new ToolStripSeparator();
			menu.Items.Add(sep);

			item = new ToolStripMenuItem();
			item.Text = "Exit";
			item.Click += new EventHandler(Exit_Click);
			item.Image = Resources.Exit;
			menu.Items.Add(item);

			Tracer.Trace("Successfully created context menu");
			return menu;
		}

		/// <summary>
		/// Handler for the RefreshSystemTray event
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">Event arguments</param>
		private void RefreshSystemTray(Object sender, EventArgs e)
		{
			try
			{
				Tracer.Trace("Refreshing the program icon");

				// While the browser form is open the icon is kept as it is, and the user is told
				// why instead.
				if (Program.bBrowserLoaded == true)
				{
					Tracer.Trace("Browser loaded, aborting refresh");
					if (pi != null)
						pi.ShowBubbleMessage("Refreshing is disabled whilst the SilentPrint3 Configuration window is open.", "Refresh Disabled");
					return;
				}

				// The old icon is disposed before a new one is built, so two tray icons never show
				// at once.
				pi.Dispose();
				if (pi != null)
					pi = null;

				pi = new ProcessIcon();
				pi.Display(Program.bServiceIPSettings);
			}
			catch (Exception ex)
			{
				Tracer.Error(ex);
				if (pi != null)
					pi.ShowError("RefreshSystemTray", ex.Message, true);
				else
				{
					// With no icon left to report through, a message box is shown and the program
					// closes.
					alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
					Program.CloseProgram(strComputerName);
				}
			}
		}


		private void RaiseSupportTicket(Object sender, EventArgs e)
		{
			try
			{
				var fmSup = (fmSupport)System.Windows.Forms.Application.OpenForms["fmSupport"];

				//Check if the form already exists
				if (fmSup == null)
				{
					//If form does not exist create it and display it
					fmSupport eMail = new fmSupport();
					eMail.ShowDialog();
				}
				else
				{

					//If form exists, bring it to the front
					fmSup.bringFormToFront();
				}
			}
			catch (Exception ex)
			{
				Tracer.Error(ex);
				pi.ShowError("RaiseSupportTicket", ex.Message, false);
			}
		}

		/// <summary>
		/// Opens the Service settings form
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">Event arguments</param>
		private void ShowServiceSettings(Object sender, EventArgs e)
		{
			// Looks up an open form by its name so only one settings window exists; otherwise the
			// current one is brought forward.
			var serSetting = (ServiceSettings)Application.OpenForms["ServiceSettings"];

			//Check if the form already exists
			if (serSetting == null)

				//If form does not exist create it and display it
				new ServiceSettings().ShowDialog();
			else
				//If form exists, bring it to the front
				serSetting.BringToFront();
		}

		private void Website_Click(Object sender, EventArgs e)
		{
			try
			{
				// Shortens the tray timer to at most 2000 ms so the next tick comes quickly once
				// the management page opens; shorter intervals are left as they are.
				if (Program.pi.tmr != null && Program.pi.tmr.Interval > 2000)
					Program.pi.tmr.Interval = 2000;

				if (Program.Configuration.VirtualHosting)
				{
					// Under virtual hosting the web client path is handed to the shell instead of
					// the built-in browser form.
					Program.OpenWebPage(Program.Configuration.WebClientPath);
				}
				else if (Program.bBrowserLoaded == false)
				{
					//Load the form, must use the ready made instance created to ensure we have all the necessary object references.
					formBrowser = new fmBrowser();

					// ShowDialog blocks until the browser form closes, so the form is disposed
					// only after the user has finished with it.
					formBrowser.ShowDialog();

					formBrowser.Dispose();
				}
				else
				{
					// Reached when Program.bBrowserLoaded is true; this relies on formBrowser
					// having been set by an earlier call.
					formBrowser.bringFormToFront();

					Tracer.Trace("Website successfully brought to the front");
				}
			}
			catch (Exception ex)
			{
				Tracer.Error(ex);
				pi.ShowError("Website_Click", ex.Message, false);
			}
		}

		private void Status_Click(Object sender, EventArgs e)
		{
			// An empty last message shows no balloon at all.
			if (Program.strLastMessageShown.Length > 0)
			{
				Program.ni.BalloonTipTitle = "Last Status";
				Program.ni.BalloonTipText = Program.strLastMessageShown;
				// The balloon stays visible for 5000 ms.
				Program.ni.ShowBalloonTip(5000);
			}
		}

		/// <summary>
		/// Show the About form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void About_Click(Object sender, EventArgs e)
		{
			// Stops a second About box opening while one is already showing; the flag is cleared
			// after ShowDialog returns or if the form was already disposed.
			if (isAboutLoaded == false)
			{
				try
				{
					isAboutLoaded = true;
					AboutBox formAboutBox = new AboutBox();
					formAboutBox.ShowDialog();
					isAboutLoaded = false;
					Tracer.Trace("About form loaded successfully");
				}
				catch (ObjectDisposedException ex)
				{
					Tracer.Error(ex);
					isAboutLoaded = false;
				}
			}
		}

		void ShutDownWebsite()
		{
			// Declared outside the try so the finally block can dispose the writer even if the
			// write or the trace line fails.
			StreamWriter stSW = null;
			try
			{
				// Writing an empty file named "closeSite" into the results folder is the whole
				// signal to the hosted site; only its existence matters, so an existing file is
				// overwritten with nothing.
				using (stSW = new StreamWriter(Program.Configuration.ResultsFilePath + "\\closeSite"))
				{
					stSW.Write("");
				}
				Tracer.Trace("Close website flag created in " + Program.Configuration.ResultsFilePath);
			}
			catch (Exception ex)
			{
				Tracer.Error(ex);
			}
			finally
			{
				if (stSW != null)
					stSW.Dispose();

			}
		}

		void Exit_Click(Object sender, EventArgs e)
		{
			// Under virtual hosting the close flag is written before the timers stop and the
			// program closes, so the hosted site is signalled first.
			if (Program.Configuration.VirtualHosting)
				ShutDownWebsite();

			Program.TurnOffTimers();
			Program.CloseProgram(strComputerName);
		}
	}
}
