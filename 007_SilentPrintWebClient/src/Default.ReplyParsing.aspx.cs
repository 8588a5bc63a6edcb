/*
 * Turns an XML reply from the print service into HTML on this page, choosing what to build from
 * the ID of the control that made the request. A root named error that has a message child is
 * passed to ResetForError, and an empty reply shows a No Tasks Found message or disables the task
 * buttons. The task-list views sort names, skip reserved tasks and make one more GetWebResponse
 * call per task to read its input folder and printer. The health-check view walks nested inputs,
 * processes and outputs and builds Start, Stop and Clear buttons whose onclick handlers call
 * client script. Other IDs write About or start-all and stop-all text into lblResponse one node at
 * a time, and failures are logged and rethrown as WebResponseException or ParseDisplayException.
 */
#region using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
#endregion

namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
		#region parse xml

        /// <summary>
        /// Returns false when the reply is an error with a message or has no child nodes for one of
        /// the four list-style controls; every other completed path returns true. Its output is
        /// written straight into page controls and shared static lists rather than returned, so
        /// callers read the page state after the call, not the result value.
        /// </summary>
        public bool ParseXMLResponse(string response, Control control)
        {
            XmlDocument responseDoc = new XmlDocument();
            // Parsing happens before the try block, so malformed XML escapes as the XmlException
            // thrown by LoadXml rather than being wrapped in ParseDisplayException like the later
            // failures.
            responseDoc.LoadXml(response);       
            XmlNode root = responseDoc.DocumentElement;  

            // The root name is lower-cased first, so both error and Error roots are handled here.
            // An error root with no message child does not return: its children are treated as
            // ordinary result nodes below.
            if (responseDoc.DocumentElement.Name.ToLower() == "error")
            {
                XmlNode messageFromRoot = responseDoc.DocumentElement["message"];
                if (messageFromRoot != null)
                {
                    // The current method's name is passed as the context string together with the
                    // service's message text. The method then returns false so that callers do not
                    // go on to render anything for this reply.
                    ResetForError(Convert.ToString(System.Reflection.MethodInfo.GetCurrentMethod().Name),
                                  messageFromRoot.InnerText, "");
                    return false;
                }
            }

            XmlNodeList nodeList = root.ChildNodes;
            string sFrameworkName = "";

            // An empty root only stops processing for the four IDs in this switch. Any other ID
            // falls through to the loop, which does not run, and the method returns true with
            // nothing written.
            if (nodeList.Count < 1)
            {

                switch (control.ID)
                {
                    case "btnDeleteTask":
                        // The Delete Task heading is added only while lblTableHeaderText is
                        // hidden. When that label is already visible it carries the heading, so
                        // repeating it here would show the heading twice.
                        lblResponse.Text = (lblTableHeaderText.Visible == true ? "" : "<h3>Delete Task</h3>") +
                                           "No Tasks Found";
                        return false;
                    case "btnStartStopTask":
                        lblResponse.Text = "<h3>Start / Stop Tasks</h3>" + "No Tasks Found";
                        return false;
                    case "btnTaskStatus":
                        // The status heading is hidden and the list emptied, so no task names from
                        // an earlier request stay on screen once the service reports that no tasks
                        // exist.
                        h1TaskStatus.Visible = false;
                        lblResponse.Text = "<h3>Task Status</h3>" + "No Tasks Found";
                        lstTaskList.Items.Clear();
                        return false;
                    case "taskStatusPanel":

                        // Status - unavailable, Exceptions - unviewable
                        btnStartStopTask.Enabled = false;
                        btnTaskStatus.Enabled = false;
                        btnEditTask.Enabled = false;
                        btnDeleteTask.Enabled = false;
                        return false;
                }
            }

            // Every exception raised inside this block is logged and then rethrown from the outer
            // catches, so a caller only ever sees WebResponseException or ParseDisplayException
            // from this point on.
            try
            {
                // Each case controls how the loop goes on. A continue moves to the next node. A
                // return true ends the method after the first node, which is enough because those
                // cases read the whole list themselves. Any ID not listed in the switch falls
                // through to the generic About and processing code after it.
                foreach (XmlNode node in nodeList)
                {
                    // The switch selects on the triggering control, not on the node, so the same
                    // branch runs for every child node of the reply.
                    switch (control.ID)
                    {
                        case "taskStatusPanel":

                            string name = "";
                            string running = "";
                            string status = "";
                            // The array holds two attribute name and handler pairs, event name
                            // first and script second, and it is filled again for each row before
                            // the row is added.
                            string[] availableResults = new string[4];

                            try
                            {
                                // The branch rebuilds the whole table from nodeList each time the
                                // outer loop visits a node. Clearing the rows and resetting both
                                // lists first keeps just one copy of each task instead of one per
                                // pass.
                                taskTable.Rows.Clear();
                                // TaskListing and IncompatibleTaskListing are shared static lists
                                // that other code can read after this call. They are replaced on
                                // each rebuild, so they describe only the latest reply.
                                SPGlobalVariables.TaskListing = new List<string>();
                                SPGlobalVariables.IncompatibleTaskListing = new List<string>();

                                // Sort Tasks.TaskListing in alphabetical order
                                Dictionary<string, int> dh = new Dictionary<string, int>();
                                // The dictionary maps each name to the index of its first node,
                                // and the list itself is sorted afterwards. A name that appears
                                // twice is listed twice, but both entries resolve to that first
                                // index. Nodes whose name child is missing or empty are left out
                                // entirely.
                                for (int i = 0; i < nodeList.Count; i++)
                                {
                                    if (nodeList[i]["name"] != null &&
                                        nodeList[i]["name"].InnerText.Length > 0)
                                    {
                                        SPGlobalVariables.TaskListing.Add(nodeList[i]["name"].InnerText);
                                        if (!dh.ContainsKey(nodeList[i]["name"].InnerText))
                                        {
                                            dh.Add(nodeList[i]["name"].InnerText, i);
                                        }
                                    }
                                }

                                // The sort uses the default culture-aware string comparer, so rows
                                // appear in alphabetical order rather than in the order the
                                // service returned them.
                                SPGlobalVariables.TaskListing.Sort();

                                foreach (string arrayItem in SPGlobalVariables.TaskListing)
                                {
                                    int intNodeNumber = 0;

                                    // Every sorted name was added to the dictionary above, so the
                                    // lookup always finds it and the zero default from TryGetValue
                                    // is never used here.
                                    dh.TryGetValue(arrayItem, out intNodeNumber); 

                                    // Non-task nodes and tasks whose reserved value is true, in
                                    // any casing, get no row. A task node that has no reserved
                                    // child throws here, and the catch below turns that into a
                                    // ParseDisplayException.
                                    if (nodeList[intNodeNumber].Name == "task" &&
                                        nodeList[intNodeNumber]["reserved"].InnerText.ToLower() !=
                                        "true")
                                    {
                                        name = nodeList[intNodeNumber]["name"].InnerText;
                                        running = nodeList[intNodeNumber]["running"].InnerText;
                                        status = nodeList[intNodeNumber]["status"].InnerText;

                                        // Both branches attach the same click and hover handlers.
                                        // The only difference is that a status other than OK also
                                        // records the task in IncompatibleTaskListing.
                                        if (status == "OK")
                                        {
                                            availableResults[0] = "onclick";
                                            // The name is JavaScript-string encoded because it
                                            // sits inside a single-quoted script literal. The
                                            // handler stores the name in the hidden field, calls
                                            // DisableButton and then clicks the hidden status
                                            // button, so the server receives the choice on the
                                            // next postback.
                                            availableResults[1] = "$('#hidTaskStatusClicked').val('" +
                                                                  HttpUtility.JavaScriptStringEncode(name) +
                                                                  "');DisableButton('');$('#hidbtnTaskStatus').click();";
                                            availableResults[2] = "onmouseover";
                                            availableResults[3] = "$(this).css('cursor','pointer');";
                                        }
                                        else
                                            //check for incompatible task types
                                        {
                                            availableResults[0] = "onclick";
                                            availableResults[1] = "$('#hidTaskStatusClicked').val('" +
                                                                  HttpUtility.JavaScriptStringEncode(name) +
                                                                  "');DisableButton('');$('#hidbtnTaskStatus').click();";
                                            availableResults[2] = "onmouseover";
                                            availableResults[3] = "$(this).css('cursor','pointer');";
                                            SPGlobalVariables.IncompatibleTaskListing.Add(arrayItem);
                                        }

                                        string addImageOfTaskRunningStatus = "";
                                        // The comparison is exact and case-sensitive, so only the
                                        // text True shows the running image. A value such as true,
                                        // or any other text, shows the stopped image instead.
                                        if (running == "True")
                                        {
                                            // The image id is the task name with its spaces
                                            // removed and HTML-encoded, followed by Image. For
                                            // example, the name Daily Jobs gives the id
                                            // DailyJobsImage.
                                            addImageOfTaskRunningStatus = "<img src='Images/TaskRunning.png' id='" +
                                                                          HttpUtility.HtmlEncode(name.Replace(" ", "")) + "Image' alt='Running'/>"; ;
                                        }
                                        else
                                        {
                                            addImageOfTaskRunningStatus = "<img src='Images/TaskStopped.png' id='" +
                                                                          HttpUtility.HtmlEncode(name.Replace(" ", "")) + "Image' alt='Stopped'/>";
                                        }

                                        // The task name is HTML-encoded before it goes into the
                                        // cell text, and the click handlers built above are passed
                                        // along with it so that the row can be clicked.
                                        AddRowToTable2Cells(taskTable, addImageOfTaskRunningStatus, 32,
                                                            HttpUtility.HtmlEncode(name), 0, availableResults, 2);
                                    }
                                }

                                // Status - Available
                                btnStartStopTask.Enabled = true;
                                btnTaskStatus.Enabled = true;
                                btnEditTask.Enabled = true;
                                btnDeleteTask.Enabled = true;

                            }
                            catch (Exception ex)
                            {
                                // The wrapper combines the caught message with this context text
                                // and passes on the caught exception's own InnerException, so the
                                // outer catches receive one readable message.
                                SilentPrintTracer.Tracer.Error(ex);
                                throw new Exceptions.ParseDisplayException(
                                    ex.Message +
                                    " - when parsing the tasks list status xml response from the SilentPrint service",
                                    ex.InnerException);
                            }
                            // This branch continues with the next node, and because that pass
                            // rebuilds the same table from nodeList, the result after the loop is
                            // a single sorted listing.
                            continue;

                        case "btnStartStopTask":
                            string updatedTaskNameString = "";
                            string updatedTaskRunningValueString = "";
                            // The table heading is set and shown before any parsing happens, so it
                            // stays on the page even if a later step throws.
                            lblTableHeaderText.Text = "<h3>Start / Stop Tasks</h3>";
                            lblTableHeaderText.Visible = true;

                            try
                            {
                                // Clearing lblResponse lets the table be the only content shown.
                                // Otherwise text from an earlier About or status request would
                                // remain above it.
                                lblResponse.Text = "";

                                listTable.Rows.Clear();

                                // Sort Tasks.TaskListing in alphabetical order
                                List<string> lstTasks = new List<string>();
                                // This is the same first-index dictionary used by the status
                                // panel. Repeated names produce repeated rows that all point to
                                // the first matching node.
                                Dictionary<string, int> dh = new Dictionary<string, int>();
                                for (int i = 0; i < nodeList.Count; i++)
                                {
                                    if (nodeList[i]["name"] != null &&
                                        nodeList[i]["name"].InnerText.Length > 0)
                                    {
                                        lstTasks.Add(nodeList[i]["name"].InnerText);
                                        if (!dh.ContainsKey(nodeList[i]["name"].InnerText))
                                        {
                                            dh.Add(nodeList[i]["name"].InnerText, i);
                                        }
                                    }
                                }
                                lstTasks.Sort();

                                foreach (string arrayItem in lstTasks)
                                {
                                    int intNodeNumber = 0;

                                    dh.TryGetValue(arrayItem, out intNodeNumber);

                                    // Only non-reserved task nodes get rows, and a missing
                                    // reserved child throws, which the outer catch reports as a
                                    // ParseDisplayException.
                                    if (nodeList[intNodeNumber].Name == "task" &&
                                        nodeList[intNodeNumber]["reserved"].InnerText.ToLower() !=
                                        "true")
                                    {
                                        updatedTaskNameString = nodeList[intNodeNumber]["name"].InnerText;
                                        updatedTaskRunningValueString =
                                            nodeList[intNodeNumber]["running"].InnerText;

                                        string startStopButton = "";

                                        string[] taskAvailableResults = new string[2];
                                        taskAvailableResults[0] = "onclick";
                                        taskAvailableResults[1] = "";

                                        // Here the running value is compared without regard to
                                        // case, unlike the status panel. A running task gets a red
                                        // Stop button and any other value gets a green Start
                                        // button.
                                        if (updatedTaskRunningValueString.ToLower() == "true")
                                        {
                                            startStopButton = "<input type='button' class='red-btn' value='Stop' />";
                                            // The task's current running value is passed to the
                                            // client handler as the second argument. For a task
                                            // named Daily that is running, the handler becomes
                                            // StartStopTaskElement('StartStopTasks,Daily','True').
                                            taskAvailableResults[1] = "StartStopTaskElement('StartStopTasks," +
                                                                      HttpUtility.JavaScriptStringEncode(updatedTaskNameString) + "','" +
                                                                      HttpUtility.JavaScriptStringEncode(updatedTaskRunningValueString) + "');";
                                        }
                                        else
                                        {
                                            startStopButton = "<input type='button' class='green-btn' value='Start' />";
                                            taskAvailableResults[1] = "StartStopTaskElement('StartStopTasks," +
                                                                      HttpUtility.JavaScriptStringEncode(updatedTaskNameString) + "','" +
                                                                      HttpUtility.JavaScriptStringEncode(updatedTaskRunningValueString) + "');";
                                        }

                                        // This first row of each task pair shows the button beside
                                        // the encoded task name. A second row with its input
                                        // folder and printer follows after the configuration has
                                        // been read.
                                        AddRowToTable2Cells(listTable, startStopButton, 62,
                                                            "<span style='padding-left:10px;'><strong>" +
                                                            HttpUtility.HtmlEncode(updatedTaskNameString) + "</span>", 0, taskAvailableResults,
                                                            1);

                                        string inputFolder = "";
                                        string printerName = "";

                                        XmlDocument doc = new XmlDocument();
                                        // One configuration request is made for each listed task,
                                        // so ten tasks mean ten more round trips to the service. A
                                        // WebResponseException raised by GetWebResponse goes
                                        // through the typed catch below and keeps its type.
                                        doc.LoadXml(GetWebResponse("http_func_config_get/" + updatedTaskNameString, btnStartStopTask,
                                                                   false, true));
                                        XmlNode fetchNode = null;

                                        try
                                        {
                                            // The chained element indexers return null when an
                                            // element is missing, so a missing task, inputs or
                                            // input element causes a NullReferenceException on the
                                            // next indexer. Only a missing source element is
                                            // handled without an error.
                                            fetchNode = doc.DocumentElement["task"]["inputs"]["input"]["source"];
                                            // When the task has no source element, the input
                                            // folder stays empty and the row shows a blank value
                                            // instead of failing.
                                            if (fetchNode != null)
                                            {
                                                inputFolder = HttpUtility.HtmlEncode(fetchNode.InnerText);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // The task name is added to the message when it is not
                                            // empty, so the error shown says which task's
                                            // configuration could not be read.
                                            SilentPrintTracer.Tracer.Error(ex);
                                            throw new Exceptions.ParseDisplayException(
                                                ex.Message +
                                                " - when extracting the input folder value" +
                                                (updatedTaskNameString.Length > 0
                                                     ? " for the task named " + updatedTaskNameString
                                                     : ""), ex.InnerException);
                                        }


                                        try
                                        {
                                            // The printer is read from the first output's source
                                            // in the same way, with the same null handling and the
                                            // same error wrapping as the input folder.
                                            fetchNode = doc.DocumentElement["task"]["outputs"]["output"]["source"];
                                            if (fetchNode != null)
                                            {
                                                printerName = HttpUtility.HtmlEncode(fetchNode.InnerText);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            SilentPrintTracer.Tracer.Error(ex);
                                            throw new Exceptions.ParseDisplayException(
                                                ex.Message + " - when extracting the printer name" +
                                                (updatedTaskNameString.Length > 0
                                                     ? " for the task named " +
                                                       updatedTaskNameString
                                                     : ""), ex.InnerException);
                                        }

                                        // The details row has an empty first cell and no handlers.
                                        // Both values were HTML-encoded when they were read, so
                                        // they are placed into the markup as they are.
                                        AddRowToTable2Cells(listTable,
                                                            "",
                                                            62, "<span style='padding-left:10px'>Input folder: <em>" +
                                                                inputFolder +
                                                                "</em></span><br /><span style='padding-left:10px'>Printer: <em>" +
                                                                printerName + "</em></span><br /><br />", 0, null, 2);

                                        fetchNode = null;
                                        doc = null;
                                    }
                                }
                                // The table is made visible only after every task has been added.
                                // An exception on any task leaves it in its previous visibility.
                                listTable.Visible = true;
                            }
                            catch (Exceptions.WebResponseException e)
                            {                                
                                // A WebResponseException is caught before the general handler so
                                // that it is rethrown with its own type. It is rebuilt from its
                                // message and inner exception rather than rethrown as it is.
                                SilentPrintTracer.Tracer.Error(e);
                                throw new Exceptions.WebResponseException(e.Message, e.InnerException);
                            }
                            catch (Exception ex)
                            {
                                SilentPrintTracer.Tracer.Error(ex);
                                // This also catches the ParseDisplayException thrown by the inner
                                // folder and printer blocks and wraps it again, which keeps its
                                // message but replaces the exception object.
                                throw new Exceptions.ParseDisplayException(ex.Message, ex.InnerException);
                            }
                            // The branch has already read the whole node list, so it ends the
                            // method after the first node instead of repeating the work for each
                            // one.
                            return true;

                        case "btnHiddenStartStopTask":                            
                            // The hidden field is expected to hold at least three comma-separated
                            // fields, with the task name second and its previous running state
                            // third. Fewer fields make the indexing below throw, which is reported
                            // as a ParseDisplayException, and a task name containing a comma
                            // shifts the fields.
                            string[] strTaskName = hidTaskName.Value.Split(',');
                            string clickedTaskName = "";
                            string statusOfTask = "";
                            string taskName = "";
                            string taskRunningValue = "";

                            try
                            {
                                clickedTaskName = strTaskName[1];
                                statusOfTask = strTaskName[2];
                                // The task list is requested again rather than taken from the
                                // reply being parsed, so rows are built from the service's current
                                // list of tasks.
                                string webResponse = GetWebResponse("http_func_tasks_get", btnStartStopTask, false, true);
                                XmlDocument taskDocument = new XmlDocument();
                                taskDocument.LoadXml(webResponse);
                                XmlNode taskroot = taskDocument.DocumentElement;
                                XmlNodeList taskNodeList = taskroot.ChildNodes;

                                //re-populte the tasklist to avoid errors from recently deleted task files
                                listTable.Rows.Clear();

                                // Sort taskNodeList.TaskListing in alphabetical order
                                List<string> lstTasks = new List<string>();
                                Dictionary<string, int> dh = new Dictionary<string, int>();
                                for (int i = 0; i < taskNodeList.Count; i++)
                                {
                                    if (taskNodeList[i]["name"] != null &&
                                        taskNodeList[i]["name"].InnerText.Length > 0)
                                    {
                                        lstTasks.Add(taskNodeList[i]["name"].InnerText);
                                        // Unlike the other list builders, this one adds to the
                                        // dictionary without checking first, so two tasks with the
                                        // same name throw an ArgumentException, which is reported
                                        // as a ParseDisplayException.
                                        dh.Add(taskNodeList[i]["name"].InnerText, i);
                                    }
                                }
                                lstTasks.Sort();

                                foreach (string arrayItem in lstTasks)
                                {
                                    int intNodeNumber = 0;

                                    dh.TryGetValue(arrayItem, out intNodeNumber);

                                    // Reserved tasks and non-task nodes are skipped, the same as
                                    // in the other list views, so the rebuilt table matches the
                                    // original Start and Stop listing.
                                    if (taskNodeList[intNodeNumber].Name == "task" &&
                                        taskNodeList[intNodeNumber]["reserved"].InnerText.ToLower() !=
                                        "true")
                                    {
                                        taskName = taskNodeList[intNodeNumber]["name"].InnerText;
                                        taskRunningValue = taskNodeList[intNodeNumber]["running"].InnerText;

                                        string startStopButton = "";

                                        string[] taskAvailableResults = new string[2];
                                        taskAvailableResults[0] = "onclick";
                                        taskAvailableResults[1] = "";

                                        // Set toggle string
                                        if (taskRunningValue == "True" && clickedTaskName != taskName ||
                                            clickedTaskName == taskName && statusOfTask == "False")
                                        {
                                            startStopButton = "<input type='button' class='red-btn' value='Stop' />";
                                            taskAvailableResults[1] = "StartStopTaskElement('StartStopTasks," +
                                                                      HttpUtility.JavaScriptStringEncode(taskName) + "','" + "True" + "');";
                                        }
                                        else if (taskRunningValue == "False" && clickedTaskName != taskName ||
                                                 clickedTaskName == taskName && statusOfTask == "True")
                                        {
                                            startStopButton = "<input type='button' class='green-btn' value='Start' />";
                                            taskAvailableResults[1] = "StartStopTaskElement('StartStopTasks," +
                                                                      HttpUtility.JavaScriptStringEncode(taskName) + "','" + "False" + "');";
                                        }

                                        AddRowToTable2Cells(listTable, startStopButton, 62,
                                                            "<span style='padding-left:10px;'><strong>" + HttpUtility.HtmlEncode(taskName) +
                                                            "</span>", 0, taskAvailableResults, 1);

                                        string inputFolder = "";
                                        string printerName = "";

                                        XmlDocument doc = new XmlDocument();
                                        // Each task's configuration is requested again, with the
                                        // hidden button passed as the control, to fill the details
                                        // row under the rebuilt button.
                                        doc.LoadXml(GetWebResponse("http_func_config_get/" + taskName,
                                                                   btnHiddenStartStopTask, false, true));
                                        XmlNode fetchNode = null;

                                        try
                                        {
                                            // There is no null check here, so a task without an
                                            // input source throws a NullReferenceException, which
                                            // is wrapped with the input-folder message.
                                            fetchNode = doc.DocumentElement["task"]["inputs"]["input"]["source"];
                                            inputFolder = HttpUtility.HtmlEncode(fetchNode.InnerText);
                                        }
                                        catch (Exception ex)
                                        {
                                            SilentPrintTracer.Tracer.Error(ex);
                                            throw new Exceptions.ParseDisplayException(
                                                ex.Message +
                                                " - when extracting the input folder value" +
                                                (clickedTaskName.Length > 0
                                                     ? " for the task named " + clickedTaskName
                                                     : ""), ex.InnerException);
                                        }

                                        try
                                        {
                                            // The printer lookup also has no null check, so a
                                            // missing output source fails in the same way as a
                                            // missing input source.
                                            fetchNode = doc.DocumentElement["task"]["outputs"]["output"]["source"];
                                            printerName = HttpUtility.HtmlEncode(fetchNode.InnerText);
                                        }
                                        catch (Exception ex)
                                        {
                                            SilentPrintTracer.Tracer.Error(ex);
                                            throw new Exceptions.ParseDisplayException(
                                                ex.Message + " - when extracting the printer name" +
                                                (clickedTaskName.Length > 0
                                                     ? " for the task named " + clickedTaskName
                                                     : ""), ex.InnerException);
                                        }

                                        AddRowToTable2Cells(listTable,
                                                            "",
                                                            62, "<span style='padding-left:10px'>Input folder: <em>" +
                                                                inputFolder +
                                                                "</em></span><br /><span style='padding-left:10px'>Printer: <em>" +
                                                                printerName + "</em></span><br /><br />", 0, null, 2);
                                    }
                                }
                                // After the rebuild the table is shown, and the method returns so
                                // that the remaining nodes of the original reply are not
                                // processed.
                                listTable.Visible = true;
                            }
                            catch (Exceptions.WebResponseException e)
                            {
                                SilentPrintTracer.Tracer.Error(e);
                                throw new Exceptions.WebResponseException(e.Message, e.InnerException);
                            }
                            catch (Exception ex)
                            {
                                SilentPrintTracer.Tracer.Error(ex);
                                throw new Exceptions.ParseDisplayException(ex.Message, ex.InnerException);
                            }
                            return true;

                        case "btnDeleteTask":
                            string taskToDeleteName = "";
                            // The heading label is set before the table is filled. The empty-reply
                            // branch above checks whether this label is visible to decide whether
                            // to add its own heading.
                            lblTableHeaderText.Text = "<h3>Delete Tasks</h3>";
                            lblTableHeaderText.Visible = true;

                            try
                            {
                                lblResponse.Text = "";

                                // Rows from an earlier listing are cleared first, so each request
                                // to delete tasks shows only the tasks in the current reply.
                                listTable.Rows.Clear();

                                // Sort Task.TaskListing in alphabetical order
                                List<string> taskList = new List<string>();
                                Dictionary<string, int> dh = new Dictionary<string, int>();
                                for (int i = 0; i < nodeList.Count; i++)
                                {
                                    if (nodeList[i]["name"] != null &&
                                        nodeList[i]["name"].InnerText.Length > 0)
                                    {
                                        taskList.Add(nodeList[i]["name"].InnerText);
                                        // Duplicate names are checked for here, so repeated task
                                        // names give repeated delete rows that point to the first
                                        // node instead of throwing.
                                        if (!dh.ContainsKey(nodeList[i]["name"].InnerText))
                                        {
                                            dh.Add(nodeList[i]["name"].InnerText, i);
                                        }
                                    }
                                }

                                taskList.Sort();

                                foreach (string arrayItem in taskList)
                                {
                                    int intNodeNumber = 0;

                                    dh.TryGetValue(arrayItem, out intNodeNumber);

                                    if (nodeList[intNodeNumber].Name == "task" &&
                                        nodeList[intNodeNumber]["reserved"].InnerText.ToLower() !=
                                        "true")
                                    {
                                        taskToDeleteName = nodeList[intNodeNumber]["name"].InnerText;
                                        string runningValue = nodeList[intNodeNumber]["running"].InnerText;

                                        string[] taskAvailableResults = new string[2];                 
                                        taskAvailableResults[0] = "onclick";
                                        // Because of the &&, deleteConfirm is called only when
                                        // SetWaitCursor returns a truthy value, and the handler
                                        // returns deleteConfirm's result. Its argument is
                                        // DeleteTask, the encoded name and a trailing comma.
                                        taskAvailableResults[1] =     "return SetWaitCursor() && deleteConfirm('DeleteTask," +
                                                                      HttpUtility.JavaScriptStringEncode(taskToDeleteName) +
                                                                      ",');";
                                        // The delete image cell carries the click handler, while
                                        // the task name is HTML-encoded and shown in bold next to
                                        // it.
                                        AddRowToTable2Cells(listTable,
                                                            "<img src='Images/deleteButton.png' alt='Delete'/>", 62,
                                                            "<span style='padding-left:10px;'><strong>" +
                                                            HttpUtility.HtmlEncode(taskToDeleteName) + "</strong></span>", 0, taskAvailableResults, 1);

                                        string inputFolder = "";
                                        string printerName = "";

                                        XmlDocument doc = new XmlDocument();
                                        // As in the Start and Stop view, every task costs one more
                                        // configuration request, here passing the delete button as
                                        // the control.
                                        doc.LoadXml(GetWebResponse("http_func_config_get/" + taskToDeleteName, btnDeleteTask,
                                                                   false, true));
                                        XmlNode fetchNode = null;

                                        try
                                        {
                                            fetchNode = doc.DocumentElement["task"]["inputs"]["input"]["source"];
                                            // A missing source element throws here without a null
                                            // check and is reported with the name of the task
                                            // being listed.
                                            inputFolder = HttpUtility.HtmlEncode(fetchNode.InnerText);
                                        }
                                        catch (Exception ex)
                                        {
                                            SilentPrintTracer.Tracer.Error(ex);
                                            throw new Exceptions.ParseDisplayException(
                                                ex.Message +
                                                " - when extracting the input folder value" +
                                                (taskToDeleteName.Length > 0
                                                     ? " for the task named " + taskToDeleteName
                                                     : ""), ex.InnerException);
                                        }

                                        try
                                        {
                                            fetchNode = doc.DocumentElement["task"]["outputs"]["output"]["source"];
                                            printerName = HttpUtility.HtmlEncode(fetchNode.InnerText);
                                        }
                                        catch (Exception ex)
                                        {
                                            SilentPrintTracer.Tracer.Error(ex);
                                            throw new Exceptions.ParseDisplayException(
                                                ex.Message + " - when extracting the printer name" +
                                                (taskToDeleteName.Length > 0
                                                     ? " for the task named " +
                                                       taskToDeleteName
                                                     : ""), ex.InnerException);
                                        }

                                        AddRowToTable2Cells(listTable,
                                                            "",
                                                            62, "<span style='padding-left:10px'>Input folder: <em>" +
                                                                inputFolder +
                                                                "</em></span><br /><span style='padding-left:10px'>Printer: <em>" +
                                                                printerName + "</em></span><br /><br />", 0, null, 2);
                                    }
                                }
                                // The delete table is shown only after all rows and their
                                // configuration details were built without an exception.
                                listTable.Visible = true;
                            }
                            catch (Exceptions.WebResponseException e)
                            {
                                SilentPrintTracer.Tracer.Error(e);
                                throw new Exceptions.WebResponseException(e.Message, e.InnerException);
                            }
                            catch (Exception ex)
                            {
                                SilentPrintTracer.Tracer.Error(ex);
                                throw new Exceptions.ParseDisplayException(ex.Message, ex.InnerException);
                            }
                            return true;

                        case "btnTaskStatus":
                            // The status heading hidden by the empty-reply branch is shown again
                            // as soon as a reply contains nodes.
                            h1TaskStatus.Visible = true;

                            // Sort Tasks.TaskListing in alphabetical order
                            List<string> names = new List<string>();

                            // Old entries are removed so that the list shows only the tasks in
                            // this reply.
                            if (lstTaskList.Items.Count > 0)
                                lstTaskList.Items.Clear();

                            for (int i = 0; i < nodeList.Count; i++)
                            {
                                // This case has no try block of its own, so a task node without a
                                // reserved or name child throws and is reported by the
                                // method-level catch as a ParseDisplayException.
                                if (nodeList[i].Name == "task" &&
                                    nodeList[i]["reserved"].InnerText.ToLower() != "true")
                                {
                                    names.Add(nodeList[i]["name"].InnerText);
                                }
                            }

                            // Only non-reserved task names are sorted. Nodes of other kinds were
                            // never added, so they cannot appear in the list.
                            names.Sort();
                            foreach (string arrayItem in names)
                            {
                                lstTaskList.Items.Add(arrayItem);
                            }

                            // The class attribute is set on the list control itself, while the
                            // per-item attributes below make each entry clickable.
                            lstTaskList.Attributes["class"] = "pl10";

                            foreach (ListItem listItem in lstTaskList.Items)
                            {
                                // List item attributes are not stored in view state, which is why
                                // the health-check branch adds these same handlers again on its
                                // postback.
                                listItem.Attributes.Add("onmouseover", "$(this).css('cursor','pointer');");
                                // The click stores the encoded item text in the hidden field and
                                // then clicks btnTaskStatus. This differs from the status panel
                                // rows, which call DisableButton and click the hidden button
                                // instead.
                                listItem.Attributes.Add("onclick",
                                                        "$('#hidTaskStatusClicked').val('" + HttpUtility.JavaScriptStringEncode(listItem.Text) +
                                                        "');$('#btnTaskStatus').click();");
                            }

                            // The selection is cleared so that no entry appears chosen after the
                            // list has been refilled.
                            lstTaskList.ClearSelection();
                            return true;

                        // Each child node is treated as one task's configuration and adds its own
                        // block of summary rows. The summary table is not cleared here, so several
                        // nodes produce several blocks one after another.
                        case "lstTaskList":
                            
                            try
                            {
                                string selectedTaskName = "";

                                XmlNode taskNameNode = null;

                                try
                                {
                                    // A node without a name child throws at InnerText, and the
                                    // message says that the failure happened while listing task
                                    // names.
                                    taskNameNode = node["name"];
                                    selectedTaskName = taskNameNode.InnerText;
                                }
                                catch (Exception ex)
                                {
                                    SilentPrintTracer.Tracer.Error(ex);
                                    throw new Exceptions.ParseDisplayException(
                                        ex.Message + " - when listing the task names", ex.InnerException);
                                }

                                string strTaskRunning = "";
                                XmlDocument docTasks = new XmlDocument();
                                // The running state is not part of the configuration node, so the
                                // full task list is requested to find it.
                                docTasks.LoadXml(GetWebResponse("http_func_tasks_get", lstTaskList, false, false));                                

                                bool blFoundMatch = false;

                                // The document's children are walked and then their children, so
                                // tasks directly under the root element are the ones compared.
                                foreach (XmlNode tasksNode in docTasks.ChildNodes)
                                {
                                    foreach (XmlNode task in tasksNode.ChildNodes)
                                    {
                                        if (task.Name.ToLower() != "error")
                                        {
                                            // After a match, the break leaves only the inner loop.
                                            // Later top-level document children are still visited,
                                            // but their tasks are skipped by this same check.
                                            if (blFoundMatch) break;

                                            // A task whose name matches but which is reserved does
                                            // not match, so its status stays empty. A task element
                                            // without a name or reserved child throws here.
                                            if (task["name"].InnerText == selectedTaskName && task["reserved"].InnerText.ToLower()!="true" )
                                            {
                                                // Only the exact text True shows Started in green.
                                                // Any other running value shows Stopped in red.
                                                strTaskRunning = task["running"].InnerText == "True"
                                                                     ? "<span style='color:green'>Started</span>"
                                                                     : "<span style='color:red'>Stopped</span>";
                                                blFoundMatch = true;
                                            }
                                        }
                                    }
                                }

                                string inputFolder = "";
                                XmlNode nod = null;

                                try
                                {
                                    // Get the input name of IPO - if it is a folder
                                    string inputFolderName = GetIPORealName(IPOTypesEnum.FAInput_Folder.ToString());
                                    // A configuration node without an inputs element leaves nod
                                    // null, and the foreach then throws, which is reported with
                                    // the input-folder message.
                                    nod = node["inputs"];

                                    foreach (XmlNode childNode in nod.ChildNodes)
                                    {
                                        XmlNode n = childNode["name"];

                                        // Only the first input whose name matches supplies the
                                        // folder. When none matches, the input folder stays empty
                                        // in the summary.
                                        if (n.InnerText == inputFolderName)
                                        {
                                            XmlNode value = childNode["source"];
                                            // The folder is HTML-encoded and wrapped in italics,
                                            // so an input found with an empty source still gives a
                                            // non-empty string.
                                            inputFolder = "<em>" + HttpUtility.HtmlEncode(value.InnerText) + "</em>";
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    SilentPrintTracer.Tracer.Error(ex);
                                    throw new Exceptions.ParseDisplayException(
                                        ex.Message + " when extracting the input folder value" +
                                        (selectedTaskName.Length > 0
                                             ? " for the task named " + selectedTaskName
                                             : ""), ex.InnerException);
                                }

                                string printerName = "";

                                try
                                {
                                    string printerCombiName = GetIPORealName(IPOTypesEnum.FAOutput_PrinterCombi.ToString());
                                    // nod now holds the outputs element, and the archive-folder
                                    // search below relies on this assignment having happened
                                    // first.
                                    nod = node["outputs"];
                                    foreach (XmlNode childNode in nod.ChildNodes)
                                    {
                                        XmlNode n = childNode["name"];

                                        if (n.InnerText == printerCombiName)
                                        {
                                            XmlNode value = childNode["source"];
                                            // Unlike the two folder values, the printer name is
                                            // encoded but not italicised.
                                            printerName = HttpUtility.HtmlEncode(value.InnerText);
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    SilentPrintTracer.Tracer.Error(ex);
                                    throw new Exceptions.ParseDisplayException(
                                        ex.Message + " - when extracting the printer name" +
                                        (selectedTaskName.Length > 0
                                             ? " for the task named " + selectedTaskName
                                             : ""), ex.InnerException);
                                }

                                string archiveFolder = "";

                                try
                                {
                                    // Get the name of the FA output with destination type Folder 
                                    string outputFolderName = GetIPORealName(IPOTypesEnum.FAOutput_Folder.ToString());

                                    // This loop reuses nod from the printer block, so it searches
                                    // the outputs element. If the printer block is moved or
                                    // removed, this search reads the wrong element or a null one.
                                    foreach (XmlNode childNode in nod.ChildNodes)
                                    {
                                        XmlNode n = childNode["name"];

                                        if (n.InnerText == outputFolderName)
                                        {
                                            XmlNode value = childNode["source"];
                                            archiveFolder = "<em>" + HttpUtility.HtmlEncode(value.InnerText) + "</em>";
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    SilentPrintTracer.Tracer.Error(ex);
                                    throw new Exceptions.ParseDisplayException(
                                        ex.Message + " - when extracting the archive folder path" +
                                        (selectedTaskName.Length > 0
                                             ? " for the task named " + selectedTaskName
                                             : ""), ex.InnerException);
                                }

                                AddRowToTable3Cells(tblDetailTaskSummary, "Task Name:", 150, HttpUtility.HtmlEncode(selectedTaskName), 0, "", 0, null, false, 0);
                                AddRowToTable3Cells(tblDetailTaskSummary, "Task Status:", 150, strTaskRunning, 0, "", 0, null, false, 0);
                                AddRowToTable3Cells(tblDetailTaskSummary, "Input Folder", 150, inputFolder, 0, "", 0, null, false, 0);
                                AddRowToTable3Cells(tblDetailTaskSummary, "Target Printer:", 150, printerName, 0,"", 0, null, false, 0);
                                // A found archive folder is at least the nine characters of the
                                // empty italic tags, so any match shows Archive, even one with an
                                // empty source, and no match shows Delete.
                                AddRowToTable3Cells(tblDetailTaskSummary, "Post Print Action:", 150, (archiveFolder.Length > 1 ? "Archive" : "Delete"), 0, "", 0, null, false, 0);

                                // The archive folder row is added only in the Archive case, so a
                                // Delete task shows no empty folder line.
                                if(archiveFolder.Length>1)
                                    AddRowToTable3Cells(tblDetailTaskSummary, "Archive Folder:", 150, archiveFolder, 0, "", 0, null, false, 0);

                                // The name is JavaScript-encoded for the script literal and then
                                // HTML-encoded for the double-quoted attribute that holds it. The
                                // label reads Health Check when hidFullDetails is False and Task
                                // Summary otherwise.
                                AddRowToTable3Cells(tblDetailTaskSummary, "<br /><input type='button' id='btnHealthCheckImage' class='page-btn' onmouseover=$(this).css('cursor','pointer'); onclick= " + "\"" + "ShowTaskHealth('showDetail," + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(selectedTaskName)) + ",false');" + "\"" + " value='" + (hidFullDetails.Value == "False" ? "Health Check" : "Task Summary") + "' /><br /><br /><br />", 150, "", 0, "", 0, null, false, 0);                                
                            }
                            catch (Exceptions.WebResponseException e)
                            {
                                SilentPrintTracer.Tracer.Error(e);
                                throw new Exceptions.WebResponseException(e.Message, e.InnerException);
                            }
                            catch (Exception ex)
                            {
                                SilentPrintTracer.Tracer.Error(ex);
                                throw new Exceptions.ParseDisplayException(ex.Message, ex.InnerException);
                            }
                            // Moving to the next node lets a reply with several configuration
                            // nodes show a summary block for each of them.
                            continue;

                        case "btnHealthCheck":
                            try
                            {
                                string selectedTask = "";
                                
                                // Only child elements named Task, in exact case, are rendered.
                                // Each such element writes its rows into tblDetailTaskStatus in
                                // document order.
                                foreach (XmlNode childNode in node)
                                {
                                    if (childNode.Name == "Task")
                                    {                                        
                                        foreach (XmlAttribute xAttribute in childNode.Attributes)
                                        {
                                            if (xAttribute.Name == "taskName")
                                            {                                                
                                                // selectedTask keeps the JavaScript-encoded name
                                                // used by every button handler built below. Only an
                                                // attribute named taskName sets it and adds the name
                                                // row.
                                                selectedTask = HttpUtility.JavaScriptStringEncode(xAttribute.InnerText);
                                                AddRowToTable3Cells(tblDetailTaskStatus, "<strong>Task name:</strong>", 150, HttpUtility.HtmlEncode(xAttribute.InnerText), 150, "", 0, null, false, 0);
                                            }
                                        }

                                        foreach (XmlNode childNodeItem in childNode.ChildNodes)
                                        {
                                            switch(childNodeItem.Name)
                                            {
                                                case "Running":
                                                {
                                                    string buttonText = "";
                                                    string[] btnAvailableResults = new string[2];
                                                    // The exact text started counts as running. Every
                                                    // other value is shown in red with a Start button.
                                                    if (childNodeItem.InnerText == "started")
                                                    {
                                                        childNodeItem.InnerText = "<span style='color:green;'>Started</span>";
                                                        buttonText = "<input type='button' class='red-btn' value='Stop' />";
                                                        btnAvailableResults[0] = "onclick";
                                                        // The third field after the task name is empty here,
                                                        // which is how the handler tells the task itself
                                                        // apart from a named input, process or output.
                                                        btnAvailableResults[1] = "StartStopTaskElement('startStopIPO," + selectedTask + ",','True');";
                                                    }
                                                    else
                                                    {
                                                        //just for correct display
                                                        childNodeItem.InnerText = childNodeItem.InnerText.Substring(0, 1).ToUpper() + childNodeItem.InnerText.Substring(1, childNodeItem.InnerText.Length - 1);
                                                        // The first letter is upper-cased for display, so
                                                        // stopped becomes Stopped. An empty Running value
                                                        // makes Substring throw, which is reported as a
                                                        // ParseDisplayException.
                                                        childNodeItem.InnerText = "<span style='color:red;'>" + childNodeItem.InnerText + "</span>";                                                        
                                                        buttonText = "<input type='button' class='green-btn' value='Start' />";
                                                        btnAvailableResults[0] = "onclick";
                                                        btnAvailableResults[1] = "StartStopTaskElement('startStopIPO," + selectedTask + ",','False');";                                                        
                                                    }

                                                    // The row carries the status markup in the second
                                                    // cell and the button with its handler in the third.
                                                    AddRowToTable3Cells(tblDetailTaskStatus, "<strong>Task status:</strong>", 150, childNodeItem.InnerText, 150, buttonText, 0, btnAvailableResults, true, 3);
                                                    
                                                    break;
                                                }
                                                case "inputs":                                                        
                                                    AddRowToTable3Cells(tblDetailTaskStatus, "<p><br /><strong>Inputs<br /></strong></p>", 150, "", 150, "", 0, null, false, 0);

                                                    // The counter tracks how many input entries have
                                                    // been rendered, so that separators are written only
                                                    // between them.
                                                    int intChildToBeTested = 0;
                                                    
                                                    foreach (XmlNode iPOInputNode in childNodeItem.ChildNodes)
                                                    {
                                                        // Child rows are written inside the attribute loop,
                                                        // so they repeat once for each attribute of the
                                                        // input element, and each attribute's value is shown
                                                        // as the input name.
                                                        foreach (XmlAttribute xAttribute in iPOInputNode.Attributes)
                                                        {
                                                            AddRowToTable3Cells(tblDetailTaskStatus, "<em>Input name:</em>", 150, HttpUtility.HtmlEncode(xAttribute.InnerText), 150, "", 0, null, false, 0);

                                                            foreach (XmlNode iPOChild in iPOInputNode.ChildNodes)
                                                            {
                                                                string buttonText = "";
                                                                string[] btnAvailableResults = new string[2];

                                                                switch (iPOChild.Name)
                                                                {
                                                                    case "Status":
                                                                        if (iPOChild.InnerText == "started")
                                                                        {
                                                                            iPOChild.InnerText = "<span style='color:green;'>Started</span>";
                                                                            buttonText = "<input type='button' class='red-btn' value='Stop' />";
                                                                            btnAvailableResults[0] = "onclick";
                                                                            // The encoded input name goes into the third field
                                                                            // of the handler, and the final argument is True
                                                                            // because the input is currently running.
                                                                            btnAvailableResults[1] = "StartStopTaskElement('startStopIPO," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','True');";
                                                                        }
                                                                        else
                                                                        {
                                                                            //just for correct display
                                                                            iPOChild.InnerText = iPOChild.InnerText.Substring(0, 1).ToUpper() + iPOChild.InnerText.Substring(1, iPOChild.InnerText.Length - 1);
                                                                            iPOChild.InnerText = "<span style='color:red;'>" + iPOChild.InnerText + "</span>";
                                                                            buttonText = "<input type='button' class='green-btn' value='Start' />";
                                                                            btnAvailableResults[0] = "onclick";
                                                                            btnAvailableResults[1] = "StartStopTaskElement('startStopIPO," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','False');";                                                                            
                                                                        }

                                                                        AddRowToTable3Cells(tblDetailTaskStatus, "<em>Status:</em>", 150, iPOChild.InnerText, 150, buttonText, 0, btnAvailableResults, true, 3);
                                                                        break;

                                                                    case "files":
                                                                        foreach (XmlNode filesChild in iPOChild.ChildNodes)
                                                                        {
                                                                            // Zero is shown in green and any other count in red,
                                                                            // and the node text is rewritten in place to hold
                                                                            // this markup.
                                                                            if (filesChild.InnerText == "0")
                                                                                filesChild.InnerText = "<span style='color:green;'>0</span>";
                                                                            else
                                                                                filesChild.InnerText = "<span style='color:red;'>" + filesChild.InnerText + "</span>";

                                                                            // Only the badfiles entry gets a Clear button, whose
                                                                            // handler starts with clearBadFiles. Other counters
                                                                            // get no button and a null handler array.
                                                                            if (filesChild.Name.ToLower() == "badfiles")
                                                                            {
                                                                                buttonText = "<input type='button' class='page-btn-sml' value='Clear'>";
                                                                                btnAvailableResults = new string[2];
                                                                                btnAvailableResults[0] = "onclick";
                                                                                btnAvailableResults[1] = "StartStopTaskElement('clearBadFiles," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','False');";
                                                                            }
                                                                            else
                                                                            {                                                                                
                                                                                buttonText = "";
                                                                                btnAvailableResults=null;
                                                                            }

                                                                            string strFilePropertyName = "";
                                                                            // Element names are lower-cased before matching, so
                                                                            // badFiles and badfiles both map to Bad files.
                                                                            // Unknown names are shown as they are.
                                                                            switch (filesChild.Name.ToLower())
                                                                            {
                                                                                case "total":
                                                                                    strFilePropertyName = "Total files";
                                                                                    break;
                                                                                case "okfiles":
                                                                                    strFilePropertyName = "Ok files";
                                                                                    break;
                                                                                case "batchfile":
                                                                                    strFilePropertyName = "Batch files";
                                                                                    break;
                                                                                case "badfiles":
                                                                                    strFilePropertyName = "Bad files";
                                                                                    break;
                                                                                default:
                                                                                    strFilePropertyName = filesChild.Name;
                                                                                    break;
                                                                            }

                                                                            AddRowToTable3Cells(tblDetailTaskStatus, "<em>" + strFilePropertyName + ":</em>", 150, filesChild.InnerText, 150, buttonText, 0, btnAvailableResults, true, 3);
                                                                        }

                                                                        break;

                                                                    case "errors":
                                                                        // An empty errors value is replaced by a dash, so
                                                                        // the row is never blank, and it gets a Clear button
                                                                        // whose handler starts with clearErrors.
                                                                        if (iPOChild.InnerText == "")
                                                                            iPOChild.InnerText = "-";

                                                                        buttonText = "<input type='button' class='page-btn-sml' value='Clear'>";
                                                                        btnAvailableResults = new string[2];
                                                                        btnAvailableResults[0] = "onclick";
                                                                        btnAvailableResults[1] = "StartStopTaskElement('clearErrors," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','False');";

                                                                        // Error text is HTML-encoded, unlike the status and
                                                                        // file cells, which contain markup built here.
                                                                        AddRowToTable3Cells(tblDetailTaskStatus, "<em>Errors:</em>", 150, HttpUtility.HtmlEncode(iPOChild.InnerText), 150, buttonText, 0, btnAvailableResults, true, 3);
                                                                        buttonText = "";
                                                                        btnAvailableResults=null;
                                                                        break;
                                                                }

                                                                
                                                            }
                                                        }
                                                        // A break row follows every input except the last.
                                                        // With three inputs, separators follow the first and
                                                        // the second, since the counter is compared with the
                                                        // count minus one.
                                                        if (intChildToBeTested < childNodeItem.ChildNodes.Count - 1)
                                                            AddRowToTable3Cells(tblDetailTaskStatus, "<br />", 150, "<br />", 150, "<br />", 0, null, false, 0);

                                                        intChildToBeTested++;
                                                    }

                                                    break;
                                                
                                                // Processes use the same Status, files and errors
                                                // layout as inputs, but each process element is
                                                // named by its attributes under a Processes heading.
                                                case "processes":
                                                    string strText = "";
                                                    AddRowToTable3Cells(tblDetailTaskStatus, "<p><br /><strong>Processes<br /></strong></p>", 150, "", 150, "", 0, null, false, 0);

                                                    int intNoOfProcessChildToBeTested = 0;

                                                    foreach (XmlNode processNode in childNodeItem.ChildNodes)
                                                    {
                                                        // Only children named process, in any casing, are
                                                        // rendered. Other child elements in the processes
                                                        // element are ignored.
                                                        if (processNode.Name.ToLower() == "process")
                                                        {                                                            
                                                            foreach (XmlAttribute xAttribute in processNode.Attributes)
                                                            {
                                                                AddRowToTable3Cells(tblDetailTaskStatus, "<em>Process name:</em>", 150, HttpUtility.HtmlEncode(xAttribute.InnerText), 150, "", 0, null, false, 0);

                                                                foreach (XmlNode processChild in processNode.ChildNodes)
                                                                {
                                                                    string buttonText = "";
                                                                    string[] btnAvailableResults = new string[2];

                                                                    switch (processChild.Name)
                                                                    {
                                                                        case "Status":
                                                                            if (processChild.InnerText == "started")
                                                                            {
                                                                                processChild.InnerText = "<span style='color:green;'>Started</span>";
                                                                                buttonText = "<input type='button' class='red-btn' value='Stop' />";
                                                                                btnAvailableResults[0] = "onclick";
                                                                                // The encoded process name goes into the third
                                                                                // field, so the client can start or stop this one
                                                                                // process of the task.
                                                                                btnAvailableResults[1] = "StartStopTaskElement('startStopIPO," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','True');";
                                                                            }
                                                                            else
                                                                            {
                                                                                //just for correct display
                                                                                processChild.InnerText = processChild.InnerText.Substring(0, 1).ToUpper() + processChild.InnerText.Substring(1, processChild.InnerText.Length - 1);
                                                                                processChild.InnerText = "<span style='color:red;'>" + processChild.InnerText + "</span>";
                                                                                buttonText = "<input type='button' class='green-btn' value='Start' />";
                                                                                btnAvailableResults[0] = "onclick";
                                                                                btnAvailableResults[1] = "StartStopTaskElement('startStopIPO," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','False');";                                                                                
                                                                            }

                                                                            AddRowToTable3Cells(tblDetailTaskStatus, "<em>Status:</em>", 150, processChild.InnerText, 150, buttonText, 0, btnAvailableResults, true, 3);
                                                                            break;

                                                                        case "files":
                                                                            foreach (XmlNode filesChild in processChild.ChildNodes)
                                                                            {
                                                                                if (filesChild.InnerText == "0")
                                                                                    filesChild.InnerText = "<span style='color:green;'>0</span>";
                                                                                else
                                                                                    filesChild.InnerText = "<span style='color:red;'>" + filesChild.InnerText + "</span>";

                                                                                if (filesChild.Name.ToLower() == "badfiles")
                                                                                {
                                                                                    buttonText = "<input type='button' class='page-btn-sml' value='Clear'>";
                                                                                    btnAvailableResults = new string[2];
                                                                                    btnAvailableResults[0] = "onclick";
                                                                                    btnAvailableResults[1] = "StartStopTaskElement('clearBadFiles," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','False');";
                                                                                }
                                                                                else
                                                                                {                                                                                    
                                                                                    buttonText = "";
                                                                                    btnAvailableResults=null;
                                                                                }

                                                                                string strFilePropertyName = "";
                                                                                switch (filesChild.Name.ToLower())
                                                                                {
                                                                                    case "total":
                                                                                        strFilePropertyName = "Total files";
                                                                                        break;
                                                                                    case "okfiles":
                                                                                        strFilePropertyName = "Ok files";
                                                                                        break;
                                                                                    case "batchfile":
                                                                                        strFilePropertyName = "Batch files";
                                                                                        break;
                                                                                    case "badfiles":
                                                                                        strFilePropertyName = "Bad files";
                                                                                        break;
                                                                                    default:
                                                                                        strFilePropertyName = filesChild.Name;
                                                                                        break;
                                                                                }                                                                                
                                                                                
                                                                                AddRowToTable3Cells(tblDetailTaskStatus, "<em>" + strFilePropertyName + ":</em>", 150, filesChild.InnerText, 150, buttonText, 0, btnAvailableResults, true, 3);
                                                                                // The button and handlers are reset after each
                                                                                // counter row, so a Clear button from badfiles does
                                                                                // not carry over to the next counter.
                                                                                buttonText = "";
                                                                                btnAvailableResults = null;
                                                                            }
                                                                            break;

                                                                        case "errors":
                                                                            if (processChild.InnerText == "")
                                                                                processChild.InnerText = "-";

                                                                            buttonText = "<input type='button' class='page-btn-sml' value='Clear'>";
                                                                            btnAvailableResults = new string[2];
                                                                            btnAvailableResults[0] = "onclick";
                                                                            // The clearErrors handler names the task and this
                                                                            // process, so errors can be cleared one process at a
                                                                            // time.
                                                                            btnAvailableResults[1] = "StartStopTaskElement('clearErrors," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','False');";

                                                                            AddRowToTable3Cells(tblDetailTaskStatus, "<em>Errors:</em>", 150, HttpUtility.HtmlEncode(processChild.InnerText), 150, buttonText, 0, btnAvailableResults, true, 3);
                                                                            buttonText = "";
                                                                            btnAvailableResults = null;
                                                                            break;
                                                                    }

                                                                    
                                                                }
                                                            }

                                                            // A separator row is added while the process counter
                                                            // is still below the number of child nodes minus
                                                            // one.
                                                            if (intNoOfProcessChildToBeTested < childNodeItem.ChildNodes.Count - 1)
                                                                AddRowToTable3Cells(tblDetailTaskStatus, "<br />", 150, "<br />", 150, "<br />", 0, null, false, 0);

                                                            intNoOfProcessChildToBeTested++;
                                                        }
                                                    }
                                                        
                                                    break;

                                                // Outputs work differently: the Status and errors
                                                // cases only prepare the button and text, and the
                                                // second switch below writes their row.
                                                case "outputs":
                                                    AddRowToTable3Cells(tblDetailTaskStatus, "<p><strong>Outputs<br /></strong></p>", 150, "", 150, "", 0, null, false, 0);
                                                    foreach (XmlNode outputNode in childNodeItem.ChildNodes)
                                                    {
                                                        if (outputNode.Name.ToLower() == "output")
                                                        {
                                                            string buttonText = "";                                                            

                                                            string[] btnAvailableResults = new string[2];

                                                            // Output elements without attributes are skipped
                                                            // entirely, because their rows are written inside
                                                            // the attribute loop.
                                                            if (outputNode.Attributes.Count > 0)
                                                            {
                                                                foreach (XmlAttribute xAttribute in outputNode.Attributes)
                                                                {
                                                                    // Only an attribute named Name adds the Output name
                                                                    // row, but the child rows below are written once for
                                                                    // each attribute.
                                                                    if (xAttribute.Name == "Name")
                                                                        AddRowToTable3Cells(tblDetailTaskStatus, "<em>Output name</em>", 150, HttpUtility.HtmlEncode(xAttribute.InnerText), 0, "", 0, null, false, 0);

                                                                    foreach (XmlNode outputChild in outputNode.ChildNodes)
                                                                    {
                                                                        switch (outputChild.Name)
                                                                        {
                                                                            case "Status":
                                                                                // A new handler array is created for Status because
                                                                                // the previous child may have set it to null after
                                                                                // its own row.
                                                                                btnAvailableResults = new string[2];
                                                                                if (outputChild.InnerText == "started")
                                                                                {
                                                                                    outputChild.InnerText = "<span style='color:green;'>Started</span>";
                                                                                    buttonText = "<input type='button' class='red-btn' value='Stop' />";
                                                                                    btnAvailableResults[0] = "onclick";
                                                                                    btnAvailableResults[1] = "StartStopTaskElement('startStopIPO," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','True');";
                                                                                }
                                                                                else
                                                                                {
                                                                                    //just for correct display
                                                                                    outputChild.InnerText = outputChild.InnerText.Substring(0, 1).ToUpper() + outputChild.InnerText.Substring(1, outputChild.InnerText.Length - 1);
                                                                                    outputChild.InnerText = "<span style='color:red;'>" + outputChild.InnerText + "</span>";
                                                                                    buttonText = "<input type='button' class='green-btn' value='Start' />";
                                                                                    btnAvailableResults[0] = "onclick";
                                                                                    btnAvailableResults[1] = "StartStopTaskElement('startStopIPO," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','False');";                                                                                    
                                                                                }
                                                                                break;

                                                                            // File counters write their own rows here, which is
                                                                            // why the second switch skips files.
                                                                            case "files":
                                                                                buttonText = "";
                                                                                btnAvailableResults = new string[2];
                                                                                foreach (XmlNode filesChild in outputChild.ChildNodes)
                                                                                {
                                                                                    if (filesChild.InnerText == "0")
                                                                                        filesChild.InnerText = "<span style='color:green;'>0</span>";
                                                                                    else
                                                                                        filesChild.InnerText = "<span style='color:red;'>" + filesChild.InnerText + "</span>";

                                                                                    if (filesChild.Name.ToLower() == "badfiles")
                                                                                    {
                                                                                        buttonText = "<input type='button' class='page-btn-sml' value='Clear'>";
                                                                                        btnAvailableResults = new string[2];
                                                                                        btnAvailableResults[0] = "onclick";
                                                                                        btnAvailableResults[1] = "StartStopTaskElement('clearBadFiles," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','False');";
                                                                                    }
                                                                                    else
                                                                                    {                                                                                        
                                                                                        buttonText = "";
                                                                                        btnAvailableResults=null;
                                                                                    }

                                                                                    string strFilePropertyName = "";
                                                                                    switch (filesChild.Name.ToLower())
                                                                                    {
                                                                                        case "total":
                                                                                            strFilePropertyName = "Total files";
                                                                                            break;
                                                                                        case "okfiles":
                                                                                            strFilePropertyName = "Ok files";
                                                                                            break;
                                                                                        case "batchfile":
                                                                                            strFilePropertyName = "Batch files";
                                                                                            break;
                                                                                        case "badfiles":
                                                                                            strFilePropertyName = "Bad files";
                                                                                            break;
                                                                                        default:
                                                                                            strFilePropertyName = filesChild.Name;
                                                                                            break;
                                                                                    }
                                                                                    AddRowToTable3Cells(tblDetailTaskStatus, "<em>" + strFilePropertyName + ":</em>", 150, filesChild.InnerText, 150, buttonText, 0, btnAvailableResults, true, 3);
                                                                                }
                                                                                break;

                                                                            case "errors":
                                                                                if (outputChild.InnerText == "")
                                                                                    outputChild.InnerText = "-";
                                                                                // The encoded errors text is stored back into the
                                                                                // node, so the row written by the second switch
                                                                                // shows it without further encoding.
                                                                                outputChild.InnerText = HttpUtility.HtmlEncode(outputChild.InnerText);

                                                                                buttonText = "<input type='button' class='page-btn-sml' value='Clear'>";
                                                                                btnAvailableResults = new string[2];
                                                                                btnAvailableResults[0] = "onclick";
                                                                                btnAvailableResults[1] = "StartStopTaskElement('clearErrors," + selectedTask + "," + HttpUtility.JavaScriptStringEncode(xAttribute.InnerText) + "','False');";
                                                                                break;
                                                                        }

                                                                        // An empty errors value was already set to a dash
                                                                        // above, so this check only repeats that result.
                                                                        if (outputChild.Name == "errors" && outputChild.InnerText == "")
                                                                            outputChild.InnerText = "-";

                                                                        strText = "";
                                                                        switch (outputChild.Name)
                                                                        {
                                                                            case "files":
                                                                                // Inside a switch, continue applies to the enclosing
                                                                                // foreach, so files moves straight to the next child
                                                                                // without writing a second row.
                                                                                continue;
                                                                            case "badFiles":
                                                                                strText = "Bad files";
                                                                                break;
                                                                            case "errors":
                                                                                strText = "Errors";
                                                                                break;
                                                                            default:
                                                                                // Any other child, such as Status, is labelled with
                                                                                // its element name and shown with the button
                                                                                // prepared in the first switch.
                                                                                strText = outputChild.Name;
                                                                                break;
                                                                        }
                                                                        
                                                                        // Button text and handlers are reset after each row
                                                                        // so that a child with no case of its own does not
                                                                        // reuse the previous child's button.
                                                                        AddRowToTable3Cells(tblDetailTaskStatus, "<em>" + strText + "</em>", 150, outputChild.InnerText, 150, buttonText, 0, btnAvailableResults, true, 3);
                                                                        buttonText = "";
                                                                        btnAvailableResults = null;
                                                                    }

                                                                    // One blank row is written after each attribute pass
                                                                    // of an output, which separates one output's block
                                                                    // from the next.
                                                                    AddRowToTable2Cells(tblDetailTaskStatus, "<br />", 150, "", 0, null, 2);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    break;
                                            }                                              
                                        }
                                    }
                                }

                                // List item attributes do not survive the postback in view state,
                                // so the handlers from the task status list are added again to
                                // keep its entries clickable.
                                foreach (ListItem listItem in lstTaskList.Items)
                                {
                                    listItem.Attributes.Add("onmouseover", "$(this).css('cursor','pointer');");
                                    listItem.Attributes.Add("onclick",
                                                            "$('#hidTaskStatusClicked').val('" + HttpUtility.JavaScriptStringEncode(listItem.Text) +
                                                            "');$('#btnTaskStatus').click();");
                                }
                            }
                            catch (Exception ex)
                            {
                                SilentPrintTracer.Tracer.Error(ex);
                                throw new Exceptions.ParseDisplayException(ex.Message, ex.InnerException);
                            }
                            // The next node is processed, and each Task element in the reply adds
                            // its own block to the status table.
                            continue;                            
                    }

                    // Control IDs not handled above reach this point, and each node's text is
                    // passed to ReturnButtonName. A non-empty result is written into an opening
                    // span, and the rows below close that span.
                    string btnAppendage = ReturnButtonName(node.InnerText);
                    if (btnAppendage.Length > 0)
                    {
                        lblResponse.Text += "<span " + btnAppendage + " class='hyperStyle'>";
                    }

                    // Both flags are reset for each node. blValidPrompts decides whether a row is
                    // written as its element name, a colon and its text, or as the text alone.
                    bool blValidPrompts = true;

                    bool blLabelHeader = true;
                    string strLabelHeader = "<h1>About</h1>";
                    // The start-all and stop-all buttons show the raw reply text under their own
                    // heading. Every other ID shows the About heading with labelled rows.
                    switch (control.ID)
                    {
                        case "btnStartProcessing":
                            blValidPrompts = false;
                            strLabelHeader = "<h1>Start All Tasks</h1>";
                            break;
                        case "btnStopProcessing":
                            blValidPrompts = false;
                            strLabelHeader = "<h1>Stop All Tasks</h1>";
                            break;
                    }

                    bool blTasksStateReported = false;
                    // The replies Stopped and Started are rewritten into full sentences and marked
                    // as reported, whichever button caused the request.
                    switch (node.InnerText)
                    {
                        case "Stopped":
                            node.InnerText = "All Tasks have been stopped.";
                            blTasksStateReported = true;
                            break;
                        case "Started":
                            node.InnerText = "All Tasks have been started.";
                            blTasksStateReported = true;
                            break;
                    }

                    string errMsg = "";
                    if (!blTasksStateReported)
                    {
                        // For the start-all button, any text other than Started or Stopped is
                        // thrown with that text as the message, so the service's own explanation
                        // reaches the user.
                        if (control.ID == "btnStartProcessing" && node.InnerText != "Started")
                        {
                            if (node.InnerText == "Stopped")
                            {
                                errMsg = "Processing could not be successfully started";
                            }
                            else
                            {
                                errMsg = node.InnerText;
                            }
                            SilentPrintTracer.Tracer.Error(errMsg);
                            // This exception is caught by the general catch below and wrapped
                            // again as a ParseDisplayException with the same message.
                            throw new Exceptions.ParseDisplayException(errMsg, null);
                        }

                        // The stop-all check is the same as the start-all one, so any unexpected
                        // reply text is raised as an error.
                        if (control.ID == "btnStopProcessing" && node.InnerText != "Stopped")
                        {
                            if (node.InnerText == "Started")
                            {
                                errMsg = "Processing could not be successfully stopped";
                            }
                            else
                            {
                                errMsg = node.InnerText;
                            }
                            SilentPrintTracer.Tracer.Error(errMsg);
                            throw new Exceptions.ParseDisplayException(errMsg, null);
                        }
                    }

                    // The heading is written only while lblResponse is empty. If the first node
                    // opened a span, the heading is not added.
                    if (lblResponse.Text.Length < 1)
                    {
                        lblResponse.Text += strLabelHeader;
                    }
                    
                    // The Name node builds the client line. The SPVersion session value is filled
                    // by CheckSPVersion when missing and then shown in parentheses after the
                    // service name.
                    if (node.Name == "Name")
                    {
                        if (Session["SPVersion"]==null)
                        {
                            CheckSPVersion();
                        }
                        // The client name is stored in shared static state the first time only, so
                        // later replies leave it unchanged.
                        if (String.IsNullOrEmpty(SPGlobalVariables.strClientName))
                        {
                            // Spaces and the word Service are removed. For example, My Print
                            // Service becomes MyPrint, which is then shown as MyPrint Client.
                            SPGlobalVariables.strClientName = node.InnerText.Replace(" ", "").Replace("Service", "");                            
                        }
                        // The GUI version comes from the session, and Unavailable is shown when
                        // that value is missing.
                        lblResponse.Text += SPGlobalVariables.strClientName + " Client<br />Version: " + ((Session["GUIVersion"] != null) ? Session["GUIVersion"].ToString() : "Unavailable") + "<br /><br />"; 
                        // Here node.Name is already Name, so the suffix check is true whenever
                        // SPVersion is set, and the span close tag is added only when a span was
                        // opened.
                        lblResponse.Text += (blValidPrompts
                                                 ? node.InnerText + " " +
                                                   ((node.Name.ToLower() == "name" && Session["SPVersion"]!=null)
                                                        ? "(" + Session["SPVersion"].ToString() + ")"
                                                        : "")
                                                 : node.InnerText) + (btnAppendage.Length > 0 ? "</span><br />" : "<br />");
                    }

                    // The Version node gets a Location line appended to its text, and the generic
                    // block below then writes it as Version followed by that text.
                    if (node.Name == "Version")
                    {
                        node.InnerText = node.InnerText + "<br />";
                        if (!string.IsNullOrEmpty(SPGlobalVariables.SPConfig["SPServiceIP"]))
                        {
                            string clientIP = SPGlobalVariables.SPConfig["SPServiceIP"].Replace("http://", "");
                            int colonIndex = clientIP.LastIndexOf(":");
                            if (colonIndex > -1)
                            {
                                clientIP = clientIP.Substring(0, colonIndex);
                            }
                            node.InnerText +="Location: " + clientIP + "<br />";                            
                        }
                        else
                        {                            
                            //unable to determine correct ip address - therefore output remains unknown
                            node.InnerText += "Location: Unidentified<br />";                            
                        }
                    }

                    // The Framework node's InnerText includes its Version child text, so that text
                    // is removed to leave the framework name.
                    if (node.Name == "Framework")
                    {
                        blValidPrompts = false;
                        XmlNode versionNode = node["Version"];
                        // For example, Framework text Engine2.1 with Version 2.1 gives Powered by
                        // Engine and Version 2.1. Replace removes every occurrence of the version
                        // text.
                        lblResponse.Text += "Powered by " + node.InnerText.Replace(versionNode.InnerText,"") + "<br />Version: " + versionNode.InnerText + "<br /><br />";
                        lblResponse.Text += "Licence Status: " + SPGlobalVariables.SPLicence.sLicenceStatusDescription + "<br /><br />";
                        if (!string.IsNullOrEmpty(sFrameworkName))
                        {
                            lblResponse.Text += sFrameworkName;
                        }
                    }

                    if (node.Name == "Copyright")
                    {
                        sFrameworkName = node.InnerText;
                        blLabelHeader = false;
                    }

                    // Every other node becomes one row: the element name, a colon and its text
                    // when prompts apply, or the raw text for the start-all and stop-all buttons.
                    if (node.Name != "Framework" && node.Name != "Name")
                    {
                        if (blLabelHeader)
                        {
                            lblResponse.Text += (!blValidPrompts
                                                     ? node.InnerText
                                                     : node.Name + ": " + node.InnerText +
                                                       " " + ((node.Name.ToLower() == "name" && Session["SPVersion"]!=null) ? "(" + Session["SPVersion"].ToString() + ")" : "")) +
                                                (btnAppendage.Length > 0 ? "</span><br />" : "<br />");
                        }
                    }
                }
            }
			catch(Exceptions.WebResponseException e)
            {
                // An outer WebResponseException keeps its type, while every other failure,
                // including ParseDisplayException from the inner blocks, is wrapped again below
                // with its message kept.
                SilentPrintTracer.Tracer.Error(e);
                throw new Exceptions.WebResponseException(e.Message, e.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.ParseDisplayException(ex.Message, ex.InnerException);
            }
            finally
            {
                // This only drops the local reference to the document. The controls and shared
                // lists filled above keep their contents.
                responseDoc = null;
            }

            // This return is reached by the generic path and by the branches that continue through
            // every node.
            return true;
        } 
        #endregion parse xml
    }
}
