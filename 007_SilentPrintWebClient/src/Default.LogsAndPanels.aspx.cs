/*
 * Runs the log viewer and the folder-browse exchange with the tray application for the task page,
 * along with helpers that build log HTML and fill the printer drop-downs. Task and printer details
 * arrive from the service as XML through GetWebResponse. GetOutputList reads output names from
 * that XML, and FormatLogResponse turns a log document into a whole HTML page, with
 * FormatLogHTMLTableCode building one table row per entry. A browse is a file exchange: each
 * browse click writes a request line into Dialogue_<computer>.txt and enables resultsTimer. Each
 * tick then reads the first line of Results_<ID>.txt, fills the matching field and empties the
 * file. Each browse click first calls IsSystemTrayRunning, which looks for the open_<computer>
 * flag file; DeleteTrayOpenFlag removes that file once it is more than 30 seconds stale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Diagnostics;
using System.IO;
using SilentPrintConfiguration;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Xml;
using static SilentPrintWebClient.Exceptions;
using System.Web.Script.Serialization;
using SilentPrintTracer;

namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Returns the output names configured for one task, in document order. The expected shape
        /// is root &gt; task &gt; outputs &gt; output &gt; name. Every task element under the root
        /// is scanned, but within a task only the first outputs element is read because of the
        /// break below. An empty list means the task has no named outputs; failures are rethrown
        /// rather than returned as an empty list.
        /// </summary>
        private List<string> GetOutputList(string strTask)
        {
            Tracer.Trace("Task=" + strTask);

            List<string> outputs = new List<string>();

            try
            {
                // ddLogTasks_SelectedIndexChanged binds the result to lstLogOutputs.
                string strResponse = GetWebResponse("http_func_config_get/" + strTask, btnViewLogs, false, true);
                
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strResponse);

                XmlNode root = doc.DocumentElement;

                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.Name == "task")
                    {
                        foreach (XmlNode subNode in node.ChildNodes)
                        {
                            if (subNode.Name == "outputs")
                            {
                                foreach (XmlNode outputNode in subNode.ChildNodes)
                                {
                                    if (outputNode.Name == "output")
                                    {
                                        foreach (XmlNode detailNode in outputNode.ChildNodes)
                                        {
                                            if (detailNode.Name == "name")
                                            {
                                                // Only the text of name children is kept; other
                                                // detail elements of an output are ignored.
                                                outputs.Add(detailNode.InnerText);
                                            }
                                        }
                                    }
                                }
                                // Stops at the first outputs element of this task; later outputs
                                // siblings are skipped, though later task elements are still
                                // visited by the outer loop.
                                break;
                            }
                        }
                    }
                }

                // The names are joined only for the trace line. For example, outputs "A" and "B"
                // trace as "Return=A,B," with a trailing comma.
                string strOutputs = "";

                foreach (string strTemp in outputs)
                {
                    strOutputs += strTemp + ",";
                }

                Tracer.Trace("Return=" + strOutputs);
            }
            catch (WebResponseException webResponseEx)
            {
                outputs.Clear();
                Tracer.Error(webResponseEx);
                // Rethrows with context appended to the message. The new exception carries the
                // caught exception's InnerException, so callers see the same inner cause with a
                // longer message.
                throw new WebResponseException(webResponseEx.Message + " - when retrieving the output list", webResponseEx.InnerException);
            }
            catch (Exception generalEx)
            {
                outputs.Clear();
                Tracer.Error(generalEx);
                // Non-web failures, such as malformed XML from LoadXml, take this path with the
                // same message suffix.
                throw new Exception(generalEx.Message + " - when retrieving the output list", generalEx.InnerException);
            }

            return outputs;
        }
        
        /// <summary>
        /// Fills the input and output list boxes for the chosen log task and shows the log form. An
        /// empty Text means the placeholder entry is selected, so nothing is fetched in that case.
        /// Each list is rebound only when its fetch returns at least one ID, so an empty result
        /// leaves that list box as it was. The form panel becomes visible if either list has items.
        /// </summary>
        protected void ddLogTasks_SelectedIndexChanged(object sender, EventArgs e)
        {
            hidFade.Value = "True";
            ClearLogSearch(false);

            try
            {
                //if the user hasn't chosen '(select log file)'...
                if (ddLogTasks.Text.Length > 0)
                {
                    // A failure here skips the output fetch and also skips enabling
                    // taskStatusTimer; the catch below resets the page instead.
                    List<string> inputIDs = GetInputList(ddLogTasks.Text);

                    if (inputIDs.Count > 0)
                    {
                        //bind the input IDs to the list
                        lstLogInputs.DataSource = inputIDs;
                        lstLogInputs.DataBind();
                        // Rebinding keeps any selected index, so clearing stops a selection made
                        // under the previous task from carrying over to a different item.
                        lstLogInputs.ClearSelection(); //user might have moved from task to task

                        responseDiv.Visible = false;
                        logFormPanel.Visible = true;
                    }

                    List<string> outputIDs = GetOutputList(ddLogTasks.Text);

                    if (outputIDs.Count > 0)
                    {
                        //bind the output IDs to the list
                        lstLogOutputs.DataSource = outputIDs;
                        lstLogOutputs.DataBind();
                        lstLogOutputs.ClearSelection(); //user might have moved from task to task

                        responseDiv.Visible = false;
                        logFormPanel.Visible = true;
                    }
                }

                // Runs whether or not a real task was chosen, as long as no exception was thrown
                // above.
                taskStatusTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("ddLogTasks_SelectedIndexChanged", ex, "when selecting a log task name");
            }
        }

        /// <summary>
        /// Removes .htm files from the site's Logs folder whose creation time is more than two days
        /// before now. Errors are only traced, so a file that cannot be deleted stops the loop for
        /// the remaining files without reaching the caller.
        /// </summary>
        private void DeleteOldLogs()
        {
            string strLogFolder = Server.MapPath("~/Logs");

            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(strLogFolder);
                FileInfo[] files = dirInfo.GetFiles();

                foreach (FileInfo file in files)
                {
                    //clear the read-only flag if necessary
                    if (file.IsReadOnly)
                    {
                        // The read-only flag is cleared on every file in the folder, including
                        // files that are not .htm and files that are kept, before the age test.
                        file.IsReadOnly = false;
                    }

                    // The comparison is exact and case-sensitive, so a file ending ".HTM" is kept.
                    if(file.Extension == ".htm")
                    {
                        // For example, when run at noon today, a file created before noon two days
                        // ago is deleted, and one created after that instant is kept.
                        if (file.CreationTime < DateTime.Now.AddDays(-2))
                        {
                            file.Delete();
                            Tracer.Trace("Successfully deleted an old log file at " + file.FullName);
                        }
                    }
                }
            }
            catch(Exception generalEx)
            {
                Tracer.Error(generalEx);
            }
        }

        private string FormatLogResponse(string strLogUnformatted, string query)
        {
            StringBuilder strBuilder = new StringBuilder();

            try
            {
                //proceed if SP has returned the results
                Tracer.Trace("Unformatted log=" + strLogUnformatted + ", Query=" + query);

                //build the table...
                string strResultsPage = "";

                //if the tray is being used, return to the results page which was previously open
                if (Session["tray"] != null && Session["tray"].ToString() == "true")
                {
                    // The return link carries button=btnViewLogs so Default.aspx can reopen the
                    // log view; tray=true is added only when the session marks a tray launch.
                    strResultsPage = "../Default.aspx?button=btnViewLogs&tray=true";
                }
                else //return to the client page
                {
                    strResultsPage = "../Default.aspx?button=btnViewLogs";
                }

                // @taskName@ is a placeholder; it is replaced with the query only after the whole
                // page has been built.
                strBuilder.AppendLine("<html><head><link href='../Style/style.css' rel='stylesheet' type='text/css' /></head><body style='background-color:#EBEBEB'><a href='" + strResultsPage + "'><img style='float:right; padding-right:10px;' src='../Images/btnReturnToLogs.png' alt='Return to logs'/></a><img src='../Images/leafSmall.png' alt='logo' style='float:left;'/><h2><span style='color:Red;'><br />SilentPrint Log</span> - @taskName@</h2><table style='width:100%; min-width:1200px; margin-top:20px;'>");

                //setup columns
                strBuilder.AppendLine("<tr><td></td><td style='width:180px;'></td><td style='width:10%;'></td><td></td></tr>");

                // Malformed XML throws here and is rethrown by the catch below without a message
                // suffix.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strLogUnformatted);

                // Starts from the document's own child nodes, so entries are found two levels
                // down: a top-level element, then its log children, then their entries.
                XmlNodeList nodeList = doc.ChildNodes;

                //loop through the nodes adding info to the table...
                foreach (XmlNode node in nodeList)
                {
                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        if (subNode.Name == "log")
                        {
                            foreach (XmlNode grandNode in subNode.ChildNodes)
                            {
                                // An ordinary entry directly inside a log element becomes one
                                // table row.
                                if (grandNode.Name != "log")
                                {
                                    string strHTMLTemp = "";
                                    FormatLogHTMLTableCode(grandNode, ref strHTMLTemp);
                                    strBuilder.AppendLine(strHTMLTemp);
                                }
                                else
                                {
                                    //always add a log at this point
                                    foreach (XmlNode nested in grandNode.ChildNodes)
                                    {
                                        // A log element nested inside a log is flattened one
                                        // level: each of its children becomes a row. Deeper
                                        // nesting is not unwrapped.
                                        string strHTMLTemp = "";
                                        FormatLogHTMLTableCode(nested, ref strHTMLTemp);
                                        strBuilder.AppendLine(strHTMLTemp);
                                    }
                                }
                            }
                        }
                    }
                }

                strBuilder.AppendLine("</table><a href='" + strResultsPage + "'><img style='float:right; padding-right:10px;' src='../Images/btnReturnToLogs.png' alt='Return to logs'/></a><br /><br /><br /><br /><br /><br /></body></html>");
                // Replaces every @taskName@ occurrence in the whole built page, including any that
                // came from log text.
                strBuilder.Replace("@taskName@", query);

                Tracer.Trace("Returned=" + strBuilder.ToString());
            }
            catch (Exception generalEx)
            {
                Tracer.Error(generalEx);
                throw new Exception(generalEx.Message, generalEx.InnerException);
            }

            return strBuilder.ToString();
        }

        private void FormatLogHTMLTableCode(XmlNode node, ref string strTemp)
        {
            try
            {
                Tracer.Trace("XmlNode=" + node.Name);
                //put the attributes and values (if any) into a list
                List<string> detailsList = new List<string>();

                // Attributes are taken in document order, so column order follows the order they
                // appear in the XML, not a fixed layout.
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    detailsList.Add(attribute.Name.ToString() + "," + attribute.Value);
                }

                //add the log message to the bottom of the list...
                detailsList.Add("Log," + node.InnerText);

                //add a row...
                strTemp = "<tr>";

                //go through the limited attributes for a log (ID, date, level)...

                string[] strName;
                // strColour carries over between cells. The Log cell and the ID and date cells
                // reuse whatever colour was last set.
                string strColour = "";

                foreach (string strNameValue in detailsList)
                {
                    //grab the attribute name...
                    strName = strNameValue.Split(new char[] { ',' }, 2);

                    // Split with a count of 2 keeps commas inside the value. For example "Log,a,b"
                    // gives name "Log" and value "a,b".
                    switch (strName[0])
                    {
                        case "ID":
                            //don't display this column
                            strName[0] = "";
                            // The ID cell is still written, but empty, so the column count stays
                            // the same with or without an ID attribute.
                            strName[1] = "";

                            //colour configuration...
                            strColour = "@colour@";

                            break;
                        case "date":
                            //clear the attribute name
                            strName[0] = "";

                            //colour configuration...
                            strColour = "@colour@";

                            break;
                        case "level":
                            strName[0] = "";
                            // Only INFORMATION and TRIVIAL pick a colour here; any other level
                            // keeps the previous strColour value.
                            if (strName[1] == "INFORMATION")
                            {
                                //black
                                strColour = "black";
                            }
                            else if (strName[1] == "TRIVIAL")
                            {
                                //gray
                                strColour = "gray";
                            }

                            //replace the @colour@ placeholders...
                            strTemp = strTemp.Replace("@colour@", strColour);

                            // Worked case: ID, date and level="TRIVIAL" give two @colour@ cells,
                            // which this Replace turns gray. The level cell is then written gray,
                            // and the following Log cell also inherits gray.
                            break;
                        case "Log":
                            //clear the attribute name
                            strName[0] = "";

                            // No colour is set here, so the message cell uses the colour left by
                            // the level case.
                            break;
                        default:
                            //if the attribute doesn't match the OR statements, make it black...
                            strColour = "black";

                            // Any attribute other than ID, date, level or Log sets the colour to
                            // black, and that colour also carries into the following cells.
                            break;
                    }

                    //add the attribute...
                    strTemp += "<td style='color:" + strColour + ";'>" + HttpUtility.HtmlEncode(strName[1]) + "</td>";
                }

                Tracer.Trace("Returned=" + strTemp);

                //finish up
                strTemp += "</tr>";
            }
            catch (Exception generalEx)
            {
                Tracer.Error(generalEx);
                throw new Exception(generalEx.Message, generalEx.InnerException);
            }
        }
        
        /// <summary>
        /// Asks the tray application to open an input-folder dialogue. The request
        /// "input,&lt;results ID&gt;" is written to the per-computer dialogue file, and
        /// resultsTimer is enabled to wait for the answer in the results file. The new-task
        /// controls stay disabled until resultsTimer_Tick reads a reply and re-enables them. When
        /// the tray is not found, only an alert is shown and nothing is written.
        /// </summary>
        protected void btnBrowseInputFolder_Click(object sender, EventArgs e)
        {
            try
            {
                hidFade.Value = "True";

                //check if the tray is running...
                if (IsSystemTrayRunning())
                {
                    //disable controls...
                    DisableNewTaskControls();

                    //start the timer...
                    resultsTimer.Enabled = true;
                    

                    // StreamWriter with a path overwrites the file, so only the latest request is
                    // left for the tray. The results ID tells the tray which Results_ file to
                    // answer in.
                    using (StreamWriter wr = new StreamWriter(Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt")))
                    {
                        wr.Write("input," + hidResultsFileID.Value);
                        Tracer.Trace("Written to dialogue.txt file at " + Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt") + ": input," + hidResultsFileID.Value);
                    }

                    //start the timer...
                    resultsTimer.Enabled = true;

                    //time to lockdown any provide more options until the browse facility has returned (see timer control)...
                    if (ddPrinterList.Text == "Select Printer")
                    {
                        // With no printer chosen, the option panels stay hidden while the dialogue
                        // is open, matching what the timer tick enforces.
                        printerOptionsPanel.Visible = false;
                        postProcessPanel.Visible = false;
                        outputFolderPanel.Visible = false;
                        failedFolderPanel.Visible = false;
                    }
                }
                else
                {
                    //notify...
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The browse facility is not available when the system tray is not running.\\n\\nPlease launch the system tray and try again.');", true);
                    return;
                }
            }
            catch (Exception generalEx)
            {
                Tracer.Error(generalEx);
                ResetForError("btnBrowseInputFolder_Click", generalEx, "when browsing for an input folder");
            }
        }
        
        /// <summary>
        /// Deletes the open_&lt;computer&gt; flag file when its last write is more than 30 seconds
        /// old, so a file refreshed within the last 30 seconds is kept. IsSystemTrayRunning tests
        /// for this same file, so deleting it makes the next check fall back to the process lookup.
        /// All errors, including a missing computer name in the session, are only traced.
        /// </summary>
        private void DeleteTrayOpenFlag()
        {
            try
            {
                //delete the open_ file if 30 seconds have passed since it was last written to...
                FileInfo file = new FileInfo(Server.MapPath("~/Results/open_" + Session["computername"].ToString()));

                if (file.Exists)
                {
                    //only delete the file if 30 seconds have passed since it was written to...
                    if (file.LastWriteTime < DateTime.Now.AddSeconds(-30))
                    {
                        file.Delete();
                        Tracer.Trace(file.FullName + " was successfully deleted");
                    }
                }
            }
            catch (Exception generalEx)
            {
                Tracer.Error(generalEx);
            }
        }
        
        /// <summary>
        /// Reports whether the tray is reachable for this user's computer. It polls for the
        /// open_&lt;computer&gt; flag file 26 times (counter 0 to 25), sleeping 120 ms after each
        /// miss, so a miss blocks the request for roughly 3.1 seconds. Only on the last pass does
        /// it look for a running process by name; true means the flag file appeared or such a
        /// process exists. Errors from the process lookup give false, and other errors are rethrown
        /// with context.
        /// </summary>
        private bool IsSystemTrayRunning()
        {
            bool blnRunning = true;
            int counter = 0;

            try
            {
                // GetUsersComputerName is called only when the session has no name yet. If the
                // name is still null afterwards, the ToString below throws and the outer catch
                // rethrows.
                if (Session["computername"] == null)
                {
                    GetUsersComputerName();
                }


                FileInfo trayFile = new FileInfo(Server.MapPath("~/Results/open_" + Session["computername"].ToString()));

                Tracer.Trace("Attempting to locate the following file: " + trayFile.FullName);

                while (counter <= 25)
                {
                    //if the file isn't there, the tray is not running...
                    trayFile.Refresh();
                    if (trayFile.Exists)
                    {
                        blnRunning = true;
                        break;
                    }
                    else
                    {
                        // The process fallback runs only on the final pass, when the flag file has
                        // been missing for about three seconds.
                        if (counter == 25)
                        {
                            try
                            {
                                //maybe there isn't an open file if the tray crashed? - check for the tray
                                Process[] processes = Process.GetProcessesByName("SilentPrintSystemTray");

                                // Zero processes gives false; the loop then increments counter to
                                // 26 and exits after one more sleep.
                                if (processes.Length < 1)
                                {
                                    //end of the loop and the tray file is not available
                                    blnRunning = false;
                                }
                                else
                                {
                                    blnRunning = true;
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                blnRunning = false;
                            }
                        }
                    }

                    counter++;
                    // The sleep also runs after the last miss, adding one more 120 ms delay before
                    // false is returned.
                    Thread.Sleep(120);
                }
            }
            catch (Exception generalEx)
            {
                blnRunning = false;
                Tracer.Error(generalEx);
                throw new Exception(generalEx.Message + " - when checking if the system tray is running", generalEx.InnerException);
            }

            return blnRunning;
        }

        /// <summary>
        /// Polls the results file the tray writes after a browse dialogue. The first line has the
        /// form "kind,path". The kind selects which field receives the path; for example
        /// "output,D:\Archive" puts "D:\Archive" into txtArchiveName. The file is emptied on every
        /// tick, whether or not a line was read. The timer is turned off only once a non-empty line
        /// has been handled, so blank ticks keep polling.
        /// </summary>
        protected void resultsTimer_Tick(object sender, EventArgs e)
        {
            hidFade.Value = "True";

            //check for a valid result...
            string strResponse = "";

            // Set when a reply was applied; the finally block refreshes contentPanel only in that
            // case.
            bool update = false;

            try
            {
                //if the unique logged-in ID isn't there
                if (String.IsNullOrEmpty(hidResultsFileID.Value))
                {
                    //identify the file to read by varying by computer name (we know the entry box will be disabled, so it will not have input in this case)...
                    GetUsersComputerName();

                    if (Session["computername"] != null)
                    {
                        hidResultsFileID.Value = Session["computername"].ToString();
                    }
                }

                //result file path...
                string strResultFile = GetResultFilePath();

                // A missing results file throws here; it is handled by the general catch, which
                // also stops the timer.
                using (StreamReader rd = new StreamReader(strResultFile))
                {
                    //read the info from the text file...
                    strResponse = rd.ReadLine();

                    //if we have some sensible info, assign it to the relevant field...
                    if (strResponse != null && strResponse.Length > 0)
                    {
                        Tracer.Trace("Read from " + strResultFile + " = " + strResponse);

                        // Split on every comma, so response[1] holds only the text up to the next
                        // comma. A line without a comma makes response[1] throw an
                        // IndexOutOfRangeException.
                        string[] response = strResponse.Split(',');
                                                
                        //response will be input, output [etc.] followed by path

                        if (response[0] == "input")
                        {
                            txtInputName.Text = response[1];
                            update = true;
                        }

                        if (response[0] == "output")
                        {
                            txtArchiveName.Text = response[1];
                            update = true;
                        }

                        if (response[0] == "failed")
                        {
                            txtFailedFolder.Text = response[1];
                            update = true;
                        }

                        // The source path is stored into the session's task configuration before
                        // the textbox is set. If the session has expired, nothing is changed and
                        // the session-specific catch resets the editor panel.
                        if (response[0] == "iposource")
                        {
                            TaskConfigurationFile taskConfig = null;
                            if (Session["AdvancedTaskConfig"] != null)
                            {
                                taskConfig = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                                taskConfig.UpdateSingleVariableValue(this.ddAdvEditorIPOType.Text, this.txtAdvEditorIPOName.Text, null, "source", response[1], false, false);
                            }
                            else
                            {
                                throw new SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                            }
                            txtAdvEditorIPOSource.Text = response[1];
                            this.EnableAdvanceEditControls();
                            update = true;
                            // Re-runs the file-match handler with null arguments so the variables
                            // view reflects the newly chosen source.
                            btnFileMatchVariables_Click(null, null);
                        }

                        if (response[0] == "processfolder")
                        {
                            TaskConfigurationFile taskConfig = null;
                            if (Session["AdvancedTaskConfig"] != null)
                            {
                                taskConfig = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                                taskConfig.UpdateSingleVariableValue(this.ddAdvEditorIPOType.Text, this.txtAdvEditorIPOName.Text, null, "processfolder", response[1], false, false);
                            }
                            else
                            {
                                throw new SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                            }
                            txtAdvEditorIPOProcessFolder.Text = response[1];
                            this.EnableAdvanceEditControls();
                            update = true;
                            // The process folder path follows the same store, show and refresh
                            // sequence as the source path above.
                            btnFileMatchVariables_Click(null, null);
                        }

                        if (response[0] == "file")
                        {
                            txtPrintToFilePath.Text = response[1];
                            update = true;
                        }

                        // "empty" changes no field; the variables view is refreshed only if its
                        // panel is visible. The timer still stops and the controls are re-enabled
                        // below.
                        if (response[0] == "empty")
                        {
                            if (this.pnlAdvEditorVariablesPanel.Visible)
                            {
                                btnFileMatchVariables_Click(null, null);
                            }
                            update = true;
                        }

                        //stop the timer...
                        resultsTimer.Enabled = false;

                        //allow user to change task name and input
                        EnableNewTaskControls();
                        // Both control groups are re-enabled whichever kind of reply arrived,
                        // since either browse flow may have disabled them.
                        EnableAdvanceEditControls();
                    }
                }

                //empty the file...
                int counter = 0; //to limit the number of attempts when trying to write to the file
                bool blnEmptied = false;
                string strError = "";

                while (!blnEmptied && counter < 5)
                {
                    try
                    {
                        //empty the file...
                        using (StreamWriter wr = new StreamWriter(strResultFile, false))
                        {
                            // Writing a blank line rather than deleting leaves the file in place.
                            // ReadLine then returns an empty string, which the length check above
                            // treats as no reply.
                            wr.WriteLine("");
                            blnEmptied = true;

                            if (strResponse != null && strResponse.Length > 0)
                            {
                                Tracer.Trace("Emptied the results files at " + strResultFile);
                            }
                        }
                    }
                    catch (Exception fileEx)
                    {
                        Tracer.Error(fileEx);
                        strError = "Unable to empty the results file at " + strResultFile;
                        counter++;
                    }
                }

                //check to see if this worked...
                if (!blnEmptied)
                {
                    // After five failed attempts the last error message is raised, the general
                    // catch turns the timer off, and the page is reset.
                    throw new WriteToFileException(strError, null);
                }

                //keep the options hidden until a printer has been chosen...
                if (ddPrinterList.Text == "Select Printer")
                {
                    printerOptionsPanel.Visible = false;
                    postProcessPanel.Visible = false;
                    outputFolderPanel.Visible = false;
                    failedFolderPanel.Visible = false;
                }
            }
            catch (ServerBusyException serverBusyEx)
            {
                resultsTimer.Enabled = false;
                Tracer.Error(serverBusyEx);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + serverBusyEx.Message + "');", true);
            }
            catch (SessionVariableException sessionVarEx)
            {
                resultsTimer.Enabled = false;
                Tracer.Error(sessionVarEx);
                ResetControlsForSessionException(sessionVarEx.Message, "advEditorPanel");
            }
            catch (Exception generalEx)
            {
                resultsTimer.Enabled = false;
                Tracer.Error(generalEx);
                ResetForError("resultsTimer_Tick", generalEx, "");
            }
            finally
            {
                // Runs even when an exception was thrown, so fields filled before the failure are
                // still pushed to the page.
                if (update)
                {
                    contentPanel.Update();
                }
            }
        }

        /// <summary>
        /// Locks the advanced-editor controls. EnableAdvanceEditControls must unlock the same set,
        /// so a control added to one list needs adding to the other.
        /// </summary>
        private void DisableAdvanceEditControls()
        {
            btnAdvEditorCreateNewTask.Enabled = false;
            txtAdvEditorNewTaskname.Enabled = false;
            btnAdvEditorSubmitNewTaskName.Enabled = false;
            btnAdvEditorEditTask.Enabled = false;
            ddAdvEditorTaskList.Enabled = false;
            TaskTreeView.Enabled = false;
            txtAdvEditorTaskName.Enabled = false;
            chkAdvEditorDisableTask.Enabled = false;
            btnAdvEditorCloneTask.Enabled = false;
            btnAdvEditorDeleteTask.Enabled = false;
            btnAdvEditorNewInput.Enabled = false;
            btnAdvEditorNewProcess.Enabled = false;
            btnAdvEditorNewOutput.Enabled = false;
            pnlEditorTaskInfo.Enabled = false;
            btnAdvEditorResetToDefault.Enabled = false;
            btnAdvEditorDeleteIPO.Enabled = false;
        }

        /// <summary>
        /// Mirror of DisableAdvanceEditControls, called after each handled browse reply.
        /// </summary>
        private void EnableAdvanceEditControls()
        {
            btnAdvEditorCreateNewTask.Enabled = true;
            txtAdvEditorNewTaskname.Enabled = true;
            btnAdvEditorSubmitNewTaskName.Enabled = true;
            btnAdvEditorEditTask.Enabled = true;
            ddAdvEditorTaskList.Enabled = true;
            TaskTreeView.Enabled = true;
            txtAdvEditorTaskName.Enabled = true;
            chkAdvEditorDisableTask.Enabled = true;
            btnAdvEditorCloneTask.Enabled = true;
            btnAdvEditorDeleteTask.Enabled = true;
            btnAdvEditorNewInput.Enabled = true;
            btnAdvEditorNewProcess.Enabled = true;
            btnAdvEditorNewOutput.Enabled = true;
            pnlEditorTaskInfo.Enabled = true;
            btnAdvEditorResetToDefault.Enabled = true;
            btnAdvEditorDeleteIPO.Enabled = true;
        }

        /// <summary>
        /// Locks the new-task form, including all browse buttons, while a tray dialogue is pending,
        /// so a second request cannot overwrite the first.
        /// </summary>
        private void DisableNewTaskControls()
        {
            txtTaskName.Enabled = false;
            txtInputName.Enabled = false;
            pnlInputOptions.Enabled = false;
            ddPrinterList.Enabled = false;
            printerOptionsPanel.Enabled = false;
            postProcessPanel.Enabled = false;
            outputFolderPanel.Enabled = false;
            failedFolderPanel.Enabled = false;
            chkStartTaskOnCreate.Enabled = false;
            btnSaveNewTask.Enabled = false;
            btnShowFileTypes.Enabled = false;
            btnBrowseInputFolder.Enabled = false;
            btnBrowseOutputFolder.Enabled = false;
            btnBrowsePrintToFile.Enabled = false;
            btnBrowseFailedFolder.Enabled = false;
            chkOverwrite.Enabled = false;
            chkPrintBatchSummary.Enabled = false;
        }

        /// <summary>
        /// Mirror of DisableNewTaskControls, with the same controls in the same order;
        /// resultsTimer_Tick calls it once a reply arrives.
        /// </summary>
        private void EnableNewTaskControls()
        {
            txtTaskName.Enabled = true;
            txtInputName.Enabled = true;
            pnlInputOptions.Enabled = true;
            ddPrinterList.Enabled = true;
            printerOptionsPanel.Enabled = true;
            postProcessPanel.Enabled = true;
            outputFolderPanel.Enabled = true;
            failedFolderPanel.Enabled = true;
            chkStartTaskOnCreate.Enabled = true;
            btnSaveNewTask.Enabled = true;
            btnShowFileTypes.Enabled = true;
            btnBrowseInputFolder.Enabled = true;
            btnBrowseOutputFolder.Enabled = true;
            btnBrowsePrintToFile.Enabled = true;
            btnBrowseFailedFolder.Enabled = true;
            chkOverwrite.Enabled = true;
            chkPrintBatchSummary.Enabled = true;
        }
        
        /// <summary>
        /// Maps the hidden results ID to Results_&lt;ID&gt;.txt inside the site's Results folder.
        /// The path is normalised first, so an ID such as "..\x" resolves to the parent folder and
        /// fails the folder check below.
        /// </summary>
        private string GetResultFilePath()
        {
            string strResultsFolder = Path.GetFullPath(Server.MapPath("~/Results/"));
            string strResultFile = Path.GetFullPath(Path.Combine(strResultsFolder, "Results_" + hidResultsFileID.Value + ".txt"));

            //the results file must sit directly within the results folder...
            if (!String.Equals(Path.GetDirectoryName(strResultFile), strResultsFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid results file ID");
            }

            return strResultFile;
        }

        /// <summary>
        /// Blanks both the results file and the per-computer dialogue file. The results file is
        /// written first, so a failure there leaves the dialogue file untouched. A file error is
        /// wrapped as WriteToFileException and then wrapped again with context appended to the
        /// message.
        /// </summary>
        private void EmptyResultTextFiles()
        {
            try
            {
                //result file path...
                string strResultFile = GetResultFilePath();

                try
                {
                    //empty the file...
                    using (StreamWriter wr = new StreamWriter(strResultFile, false))
                    {
                        wr.WriteLine("");
                        Tracer.Trace("Emptied the results file at " + strResultFile);
                    }

                    //empty the dialogue file...
                    using (StreamWriter wr = new StreamWriter(Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt"), false))
                    {
                        wr.WriteLine("");
                        Tracer.Trace("Emptied the dialogue.txt file at " + Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt"));
                    }
                }
                catch (Exception fileEx)
                {
                    Tracer.Error(fileEx);
                    throw new WriteToFileException(fileEx.Message, fileEx.InnerException);
                }
            }
            catch (Exception generalEx)
            {
                // The appended text has no leading space, so it runs straight on from the inner
                // message.
                throw new Exception(generalEx.Message + "when emptying the results text file", generalEx.InnerException);
            }
        }

        /// <summary>
        /// Same flow as the input browse, but requests the archive (output) dialogue with
        /// "output,&lt;results ID&gt;". A reply of kind output later fills txtArchiveName. Write
        /// failures are wrapped as WriteToFileException and reach ResetForError through the outer
        /// catch.
        /// </summary>
        protected void btnBrowseOutputFolder_Click(object sender, EventArgs e)
        {
            try
            {
                hidFade.Value = "True";

                //check if the tray is running...
                if (IsSystemTrayRunning())
                {
                    //disable controls...
                    DisableNewTaskControls();

                    //start the timer...
                    resultsTimer.Enabled = true;

                    //write "output" to the dialogue txt file so that the tray opens the right dialogue...
                    try
                    {
                        using (StreamWriter wr = new StreamWriter(Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt")))
                        {
                            wr.Write("output," + hidResultsFileID.Value);
                            Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt = output," + hidResultsFileID.Value));
                        }
                    }
                    catch (Exception fileEx)
                    {
                        Tracer.Error(fileEx);
                        throw new WriteToFileException(fileEx.Message, fileEx.InnerException);
                    }
                }
                else
                {
                    //notify...
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The browse facility is not available when the system tray is not running.\\n\\nPlease launch the system tray and try again.');", true);
                    return;
                }
            }
            catch (Exception generalEx)
            {
                Tracer.Error(generalEx);
                ResetForError("btnBrowseOutputFolder_Click", generalEx, "when browsing for an archive folder");
            }
        }
        
        /// <summary>
        /// Same flow as the output browse, requesting the failed-jobs folder with
        /// "failed,&lt;results ID&gt;". A reply of kind failed later fills txtFailedFolder.
        /// </summary>
        protected void btnBrowseFailedFolder_Click(object sender, EventArgs e)
        {
            try
            {
                hidFade.Value = "True";

                //check if the tray is running...
                if (IsSystemTrayRunning())
                {
                    //disable controls...
                    DisableNewTaskControls();

                    //start the timer...
                    resultsTimer.Enabled = true;

                    //write "failed" to the dialogue txt file so that the tray opens the right dialogue...
                    try
                    {
                        using (StreamWriter wr = new StreamWriter(Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt")))
                        {
                            wr.Write("failed," + hidResultsFileID.Value);
                            Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt = failed," + hidResultsFileID.Value));
                        }
                    }
                    catch (Exception fileEx)
                    {
                        Tracer.Error(fileEx);
                        throw new WriteToFileException(fileEx.Message, fileEx.InnerException);
                    }
                }
                else
                {
                    //notify...
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The browse facility is not available when the system tray is not running.\\n\\nPlease launch the system tray and try again.');", true);
                    return;
                }
            }
            catch (Exception generalEx)
            {
                Tracer.Error(generalEx);
                ResetForError("btnBrowseFailedFolder_Click", generalEx, "when browsing for a failed folder");
            }
        }

        /// <summary>
        /// Shows and fills the printer option panels when a real printer is chosen, and hides them
        /// again for the "Select Printer" placeholder. Choosing a printer resets the printer
        /// options to their first entries and reloads paper sources and sizes for that printer. The
        /// archive panel is shown only when the post-process action is "Archive".
        /// </summary>
        protected void ddPrinterList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                hidFade.Value = "True";
                // Turns on the browse ticker through a hidden field for the client side.
                hidTimerTicker.Value = "True"; //turn on the browse ticker...

                //if the user has chosen a valid printer AND the slider animation is not expanded...
                //note that this action is assumed (no saving checks for changes etc.), so might need rolling back for updates...
                if (ddPrinterList.Text != "Select Printer")
                {
                    //reset the variables within the printer options panel...
                    ResetPrinterOptionsPanel();

                    //animate the options slider if necessary...
                    if (hidSlide.Value == "" && hidSlide.Value != "printer")
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "clickScript", "$('#hidSlide').val('printer');document.getElementById( 'btnSlide' ).click('true');", true);
                    }

                    //list the printer bins...
                    List<string> paperSources = ReturnPrinterPaperSources(ddPrinterList.Text);

                    //bind the source to the drop-down...
                    ddPaperSources.DataSource = paperSources;
                    ddPaperSources.DataBind();

                    //list the printer paper sizes...
                    List<string> paperSizes = ReturnPrinterPaperSizes(ddPrinterList.Text);

                    //bind the source to the drop-down...
                    ddPaperSizes.DataSource = paperSizes;
                    ddPaperSizes.DataBind();

                    //make relevant visible...
                    printerOptionsPanel.Visible = true;
                    postProcessPanel.Visible = true;
                    outputFolderPanel.Visible = ddPostProcessAction.Text == "Archive";
                    failedFolderPanel.Visible = true;
                    // The start-on-create checkbox is shown only in the new-task flow, not while
                    // the edit panel is visible.
                    if (!editTaskPanel.Visible)
                    {
                        chkStartTaskOnCreate.Visible = true;
                    }
                    btnSaveNewTask.Visible = true;
                    btnClearNewTask.Visible = true;

                    //if the printer is "Convert to PDF", we need to offer an overwrite option...
                    if (ddPrinterList.Text == "Convert To PDF")
                    {
                        rowOverwrite.Visible = true;
                        FormatPrinterOptionsForConvertToPDF(true);
                    }
                    else
                    {
                        rowOverwrite.Visible = false;
                        FormatPrinterOptionsForConvertToPDF(false);
                    }
                }
                else
                {
                    //close the slider...
                    if (hidSlide.Value == "printer")
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "clickScript", "$('#hidSlide').val('up');document.getElementById( 'btnSlide' ).click(false);", true);
                        hidSlide.Value = "";

                        //reset the post-process actions...
                        ddPostProcessAction.Text = "Delete";
                        txtArchiveName.Text = "";
                        chkOverwriteOutput.Checked = false;
                        outputFolderPanel.Visible = false;
                        btnSaveNewTask.Visible = false;
                        btnClearNewTask.Visible = false;
                    }
                }
            }
            catch (Exception generalEx)
            {
                Tracer.Error(generalEx);
                ResetForError("ddPrinterList_SelectedIndexChanged", generalEx, "when selecting a printer");
            }
        }

        /// <summary>
        /// Clears the archive folder text and its overwrite flag.
        /// </summary>
        private void ResetOutputPanel()
        {
            //reset the variables contained within the output archive panel...
            txtArchiveName.Text = "";
            chkOverwriteOutput.Checked = false;
        }

        /// <summary>
        /// Clears the failed-jobs folder text and its overwrite flag.
        /// </summary>
        private void ResetFailedFolderPanel()
        {
            //reset the variables contained within the failed printjobs panel...
            txtFailedFolder.Text = "";
            chkOverwriteFailed.Checked = false;
        }

        /// <summary>
        /// Moves each option drop-down back to its first item and sets copies to 1. The count
        /// checks skip empty lists, where index 0 would be out of range. Paper sources are not
        /// reset here; the printer handler rebinds them instead.
        /// </summary>
        private void ResetPrinterOptionsPanel()
        {
            //reset the variables contained within the printer options panel...
            if(ddDuplexOptions.Items.Count > 0)
            {
                ddDuplexOptions.SelectedIndex = 0;
            }

            if(ddScaleImage.Items.Count > 0)
            {
                ddScaleImage.SelectedIndex = 0;
            }

            if(ddOrientation.Items.Count > 0)
            {
                ddOrientation.SelectedIndex = 0;
            }

            if(ddPaperSizes.Items.Count > 0)
            {
                ddPaperSizes.SelectedIndex = 0;
            }

            txtCopies.Text = "1";
        }

        /// <summary>
        /// Lists the paper size names for a printer. "Convert To PDF" returns just "Default"
        /// without a service call. Otherwise the service XML is read as root &gt; printer &gt;
        /// children, and each child with non-empty text becomes one size, so empty entries are
        /// dropped.
        /// </summary>
        private List<string> ReturnPrinterPaperSizes(string printer)
        {
            Tracer.Trace("Printer=" + printer);

            List<string> sizes = new List<string>();

            string strResponse = "";

            try
            {
                if(printer == "Convert To PDF")
                {
                    sizes.Add("Default");
                    // This early return happens inside the try, so no trace of the result is
                    // written for that printer.
                    return sizes;
                }

                // The request uses the drop-down's current text, not the printer argument.
                // Backslashes in the name, as in a shared-printer path, are replaced with the
                // ~~FS~~ token before the name is put into the request path.
                strResponse = GetWebResponse("http_func_get_paper_sizes_by_printer/" + ddPrinterList.Text.Replace("\\", "~~FS~~"), ddPaperSizes, false, true);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strResponse);

                XmlNode root = doc.DocumentElement;

                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.Name == "printer")
                    {
                        foreach (XmlNode details in node.ChildNodes)
                        {
                            // Skips children with no text, so the list never contains empty sizes.
                            if (details != null && details.InnerText.Length > 0)
                            {
                                sizes.Add(details.InnerText);
                            }
                        }
                    }
                }

                // Joined only for the trace, with a trailing comma as in GetOutputList.
                string strSizes = "";

                foreach (string strTemp in sizes)
                {
                    strSizes += strTemp + ",";
                }

                Tracer.Trace("Return=" + strSizes);
            }
            catch (WebResponseException webResponseEx)
            {
                Tracer.Error(webResponseEx);
                throw new WebResponseException(webResponseEx.Message + " - when listing the printer paper sizes", webResponseEx.InnerException);
            }
            catch (Exception generalEx)
            {
                Tracer.Error(generalEx);
                // The whole exception, not just its message, is placed in the new message, so the
                // text includes the original type and stack trace.
                throw new Exception(generalEx + " - when listing the printer paper sizes", generalEx.InnerException);
            }
            return sizes;
        }
    }
}
