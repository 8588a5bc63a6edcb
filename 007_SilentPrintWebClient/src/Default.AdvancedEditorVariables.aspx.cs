/*
 * Drives the advanced editor's variable grid and the creation of new input, process and output
 * (IPO) entries for a task. Variable rows come either from the session table
 * "CurrentVariableTable" or from a TaskConfigurationFile, whose instance is kept in session as
 * "AdvancedTaskConfig". They are rendered as a server-built table of dropdowns and text boxes, and
 * the table is stored back in session. Client script reports an edit through the hidden field
 * hidVariableInformation, and btnHidUpdateVariableInformation_Click writes it into both the
 * session table and the configuration, then redraws the grid. hidActiveVariableType carries the
 * variable kind between postbacks, so the variable buttons set it before the grid is populated.
 * The new-IPO buttons fill the type dropdown, and choosing a type creates the IPO node, rebuilds
 * the task tree and loads its file match variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using SilentPrintConfiguration;
using SilentPrintTracer;
using System.Data;
using static SilentPrintWebClient.Exceptions;
using System.Web.Script.Serialization;

namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Sorts every level of a tree depth first, comparing only the first character of each
        /// node's Text by character code. Each pass scans the remaining children for the lowest
        /// first character, moves it into a list, and finally re-adds the list in order. The
        /// comparison is strict, so ties keep their existing relative order. Example: "Beta",
        /// "apple", "Alpha" become "Alpha", "Beta", "apple", because 'A' (65) &lt; 'B' (66) &lt;
        /// 'a' (97). The work grows with the square of the child count.
        /// </summary>
        private void SortTreeNode(TreeNode node)
        {
            foreach (TreeNode tn in node.ChildNodes)
            {
                SortTreeNode(tn);
            }

            TreeNode low;
            // Any exception raised while sorting a level is swallowed here, so the method never
            // passes a failure to its caller.
            try
            {
                low = null;
                List<TreeNode> sorted = new List<TreeNode>();
                while (node.ChildNodes.Count > 0)
                {
                    foreach (TreeNode tn in node.ChildNodes)
                    {
                        if (low == null || tn.Text[0] < low.Text[0])
                            low = tn;
                    }
                    // Removing the chosen minimum shrinks ChildNodes, which is what ends the while
                    // loop once every child has been moved to the list.
                    node.ChildNodes.Remove(low);
                    sorted.Add(low);
                    low = null;
                }
                node.ChildNodes.Clear();
                foreach (TreeNode tn in sorted)
                {
                    node.ChildNodes.Add(tn);
                }
            }
            catch { }
        }

        private void ReturnAllPossibleVariables(string strVariableType)
        {

        }

        /// <summary>
        /// Builds the variable grid for the kind in hidActiveVariableType, which callers set before
        /// calling. Lookups use ddAdvEditorIPOType.Text for the IPO type, while strIPOType is only
        /// traced. Rows come from the session table when present and from the configuration
        /// otherwise. One table row is rendered per data row, with the control type chosen by
        /// column heading. The data table is saved to session at the end, so the update handler
        /// indexes the same rows the user sees.
        /// </summary>
        private void PopulateVariablesGrid(string strIPOType, string strIPOName, string strVariableType)
        {
            DataTable dt = null;
            Dictionary<string, string> possibleVars = new Dictionary<string, string>();

            // The "no variables" label starts hidden on every render, and only the
            // NoVariableListException path below shows it again.
            NoVariableToList.Visible = false;

            try
            {
                Tracer.Trace("IPO Type = " + strIPOType);

                TaskConfigurationFile tcf = null;
                //Create the task configuration file object if it is not null otherwise cannot populate variables
                if (Session["AdvancedTaskConfig"] != null)
                {
                    tcf = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                }
                else
                {
                    // Without a session configuration, a new object is built from the task name
                    // box for this render only. It is not put into session here.
                    tcf = new TaskConfigurationFile(txtAdvEditorTaskName.Text, true, true, true);
                }


                //If there is data in the Current Variable Table within session then must have been added to beforehand (do not need to call up a function and populate)
                if (Session["CurrentVariableTable"] != null)
                {
                    dt = (DataTable)Session["CurrentVariableTable"];

                    //Messge to user that there was no valid variables returned
                    if (dt.Rows.Count < 1)
                    {
                        // An empty cached table is treated as having no variables rather than as a
                        // reason to refetch, so a caller wanting a refetch must set the session
                        // entry to null instead.
                        throw new NoVariableListException("No variables are available for listing", null);
                    }
                }
                //Otherwise will need to gather from the server
                else
                {
                    dt = new DataTable();
                    // The returned array is indexed [row, column], and each row is one variable,
                    // with its fields in column order.
                    XmlNode[,] nArrVariables = tcf.PopulateCurrentTaskVariables(ddAdvEditorIPOType.Text, strIPOName, strVariableType);

                    string[] strArrColumnArray = tcf.ReturnValidVariableColumns();

                    //Make sure that there is more than 0 lenght to the array before continuing
                    if (strArrColumnArray != null && strArrColumnArray.Length > 0)
                    {
                        foreach (string strUnitHed in strArrColumnArray)
                        {
                            // Headings are prefixed so that the switch below can match them once
                            // lower-cased. For example, a column "Name" becomes "Variable Name"
                            // and is matched by case "variable name".
                            dt.Columns.Add("Variable " + strUnitHed);
                        }

                        Tracer.Trace(strArrColumnArray.Length.ToString() + " headings have been added to the grid");
                    }
                    else
                    {
                        // With no columns there is nothing to show, so the label is displayed
                        // instead of an empty grid.
                        throw new NoVariableListException("No variables are available for listing", null);
                    }

                    //Go through the rows first, then the columns in each row (input[rows, columns])
                    int iRows = nArrVariables.GetLength(0);
                    int iColumns = nArrVariables.GetLength(1);

                    for (int i = 0; i < iRows; i++)
                    {
                        DataRow row = dt.NewRow();
                        // The inner loop is bounded by the table's column count, not by the
                        // array's second dimension, so the array must have at least as many
                        // columns as there are headings.
                        for (int j = 0; j < row.ItemArray.Length; j++)
                        {
                            row[j] = nArrVariables[i, j].InnerText;
                        }

                        dt.Rows.Add(row);
                    }
                }

                XmlNode[,] nArrPossVariables;
                // The possible-variable list is cached in session under the variable type string
                // ("triggers", "filematches", and so on) joined with the IPO type. Those keys must
                // not collide with other session keys.
                string strPossVarKey = hidActiveVariableType.Value + "|" + ddAdvEditorIPOType.Text;
                if (Session[strPossVarKey] == null)
                {
                    // The first render for a given kind and IPO type loads the full list from the
                    // configuration. Later renders and the update handler reuse the cached array,
                    // and ClearVariableDataTable leaves that cache alone.
                    nArrPossVariables = tcf.PopulateAllPossibleVariables(hidActiveVariableType.Value, ddAdvEditorIPOType.Text);
                    Session[strPossVarKey] = nArrPossVariables;
                }
                else
                {
                    nArrPossVariables = (XmlNode[,])Session[strPossVarKey];
                }

                for (int i = 0; i < nArrPossVariables.GetLength(0); i++)
                {
                    // Column 0 of each possible-variable row is its name. The dictionary acts as a
                    // set, so repeated names appear once in the name dropdowns, and the empty
                    // values are never read.
                    if (!possibleVars.ContainsKey(nArrPossVariables[i, 0].InnerText))
                    {
                        possibleVars.Add(nArrPossVariables[i, 0].InnerText, "");
                    }
                }

                //Create a new HTMLTableHeaderRow Object
                TableHeaderRow thr = new TableHeaderRow();
                //Writing in the Column headings
                foreach (DataColumn col in dt.Columns)
                {
                    // One header cell per data column, using the prefixed heading text.
                    TableHeaderCell th = new TableHeaderCell();
                    th.Text = col.ColumnName;
                    thr.Cells.Add(th);
                }
                //Adding the HTMLTableHeaderRow to the Table
                tblVariables.Rows.Add(thr);


                // add each of the data rows
                int iCount = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    //Creating a new Table Row
                    TableRow tr = new TableRow();

                    // Each row gets a distinct class, such as "CellRow0" or "CellRow1", which is
                    // appended to the CSS class of every control in that row.
                    string strRowTextureClass = "CellRow" + iCount.ToString();

                    // add each of the data row cells in each data row
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        //add the new column to the row
                        TableCell td = new TableCell();

                        int controlWdth = 0;
                        // The first column is narrower for file matches and triggers (150) than
                        // for other kinds (250).
                        if (hidActiveVariableType.Value == "filematches" || hidActiveVariableType.Value == "triggers")
                        {
                            controlWdth = 150;
                        }
                        else
                        {
                            controlWdth = 250;
                        }

                        if (i == 0)
                        {
                            td.Width = controlWdth;
                        }
                        else
                        {
                            // The remaining columns share 561 minus the first column's width,
                            // using integer division. With triggers and 4 columns, each of the
                            // other three gets (561-150)/3 = 137. With processing variables and 4
                            // columns, each gets (561-250)/3 = 103. A one-column table only
                            // reaches i == 0, so this division is never run with a zero divisor.
                            td.Width = (561 - controlWdth) / (dt.Columns.Count - 1);
                        }

                        // Headings other than the five handled cases fall to default and leave the
                        // cell empty.
                        switch (dt.Columns[i].ColumnName.ToLower())
                        {
                            case "variable name":
                                DropDownList ddVarName = new DropDownList();
                                // Control IDs end with iCount, the row's position in dt.
                                // "ddVariablename2" therefore belongs to dt.Rows[2], and the
                                // update handler uses that position to index the session table.
                                ddVarName.ID = "ddVariablename" + iCount.ToString();

                                foreach (KeyValuePair<string, string> kvp in possibleVars)
                                {
                                    ddVarName.Items.Add(kvp.Key);
                                }

                                //Otherwise the user will not be able to select the correct item
                                if (!possibleVars.ContainsKey(dr.ItemArray[i].ToString()))
                                {
                                    // Setting a DropDownList's Text to a value not among its items
                                    // raises an exception, so a stored name missing from the
                                    // possible list is appended first.
                                    ddVarName.Items.Add(dr.ItemArray[i].ToString());
                                }

                                ddVarName.Text = dr.ItemArray[i].ToString();
                                // The onchange call passes the row number, the JavaScript-encoded
                                // current text, the control ID and a literal that differs per
                                // control kind: '0' for name, '1' for value, '3' for logic and '4'
                                // for group logic. AutoPostBack is off, so the change is first
                                // handled in the browser.
                                ddVarName.Attributes.Add("onchange", "DisplaySelectableVariableInfo('" + iCount.ToString() + "','" + HttpUtility.JavaScriptStringEncode(ddVarName.Text) + "','" + ddVarName.ID + "','0')");
                                ddVarName.AutoPostBack = false;
                                ddVarName.CssClass = "fullWdth vcell " + strRowTextureClass;

                                td.Controls.Add(ddVarName);
                                break;
                            case "variable value":
                                // This case reads the following column as the type, so "variable
                                // value" must not be the last column, and the column after it must
                                // hold the type. A True/False dropdown is used only when that type
                                // is "bool" and the value reads true or false, in any letter case.
                                // Otherwise a free text box is shown.
                                if (dr.ItemArray[i + 1].ToString().ToLower() == "bool" && (dr.ItemArray[i].ToString().ToLower() == "true" || dr.ItemArray[i].ToString().ToLower() == "false"))
                                {
                                    DropDownList ddVarValue = new DropDownList();
                                    ddVarValue.ID = "ddValue" + iCount.ToString();
                                    ddVarValue.Items.Add("True");
                                    ddVarValue.Items.Add("False");

                                    ddVarValue.Text = dr.ItemArray[i].ToString();
                                    ddVarValue.Attributes.Add("onchange", "DisplaySelectableVariableInfo('" + iCount.ToString() + "','" + HttpUtility.JavaScriptStringEncode(ddVarValue.Text) + "','" + ddVarValue.ID + "','1')");
                                    ddVarValue.AutoPostBack = false;
                                    ddVarValue.CssClass = "fullWdth vcell " + strRowTextureClass;

                                    td.Controls.Add(ddVarValue);
                                }
                                else
                                {
                                    TextBox tbVarValue = new TextBox();
                                    tbVarValue.ID = "tbValue" + iCount.ToString();
                                    tbVarValue.Text = dr.ItemArray[i].ToString();
                                    tbVarValue.Attributes.Add("onchange", "DisplaySelectableVariableInfo('" + iCount.ToString() + "','" + HttpUtility.JavaScriptStringEncode(tbVarValue.Text) + "','" + tbVarValue.ID + "','1')");
                                    tbVarValue.CssClass = "w95 vcell " + strRowTextureClass;

                                    td.Controls.Add(tbVarValue);
                                }
                                break;
                            case "variable type":
                                // The type is shown read-only and has no ID or onchange, so it
                                // cannot be edited from the grid.
                                TextBox tbVarType = new TextBox();
                                tbVarType.Text = dr.ItemArray[i].ToString();
                                tbVarType.CssClass = "w95 vcell " + strRowTextureClass;
                                tbVarType.ReadOnly = true;

                                td.Controls.Add(tbVarType);
                                break;
                            case "variable logic":
                                DropDownList ddVarLogic = new DropDownList();
                                ddVarLogic.ID = "ddLogic" + iCount.ToString();

                                // Logic choices come from the configuration's "Logic" list. When
                                // that list is null, the current value becomes the only item, so
                                // setting Text below still finds a match.
                                List<string> ddVarLogicList = tcf.ReturnEnumList("Logic");
                                if (ddVarLogicList != null)
                                {
                                    foreach (string strLogicItem in ddVarLogicList)
                                    {
                                        ddVarLogic.Items.Add(strLogicItem);
                                    }
                                }
                                else
                                {
                                    ddVarLogic.Items.Add(dr.ItemArray[i].ToString());
                                }

                                ddVarLogic.Text = dr.ItemArray[i].ToString();
                                ddVarLogic.Attributes.Add("onchange", "DisplaySelectableVariableInfo('" + iCount.ToString() + "','" + HttpUtility.JavaScriptStringEncode(ddVarLogic.Text) + "','" + ddVarLogic.ID + "','3')");
                                ddVarLogic.AutoPostBack = false;
                                ddVarLogic.CssClass = "fullWdth vcell " + strRowTextureClass;

                                td.Controls.Add(ddVarLogic);
                                break;
                            case "variable grouplogic":
                                DropDownList ddVarGroup = new DropDownList();
                                ddVarGroup.ID = "ddGroupLogic" + iCount.ToString();

                                // Same approach as the logic column, using the "Group Logic" list.
                                List<string> ddVarGroupList = tcf.ReturnEnumList("Group Logic");
                                if (ddVarGroupList != null)
                                {
                                    foreach (string strGroupItem in ddVarGroupList)
                                    {
                                        ddVarGroup.Items.Add(strGroupItem);
                                    }
                                }
                                else
                                {
                                    ddVarGroup.Items.Add(dr.ItemArray[i].ToString());
                                }

                                ddVarGroup.Text = dr.ItemArray[i].ToString();
                                ddVarGroup.Attributes.Add("onchange", "DisplaySelectableVariableInfo('" + iCount.ToString() + "','" + HttpUtility.JavaScriptStringEncode(ddVarGroup.Text) + "','" + ddVarGroup.ID + "','4')");
                                ddVarGroup.AutoPostBack = false;
                                ddVarGroup.CssClass = "fullWdth vcell " + strRowTextureClass;

                                td.Controls.Add(ddVarGroup);
                                break;
                            default: break;
                        }

                        //add the column to the end of the new row
                        tr.Cells.Add(td);
                    }

                    // Row IDs such as "Row2" are the targets of the hover and click scripts and of
                    // the SetRowToHighlight call registered by the update handler.
                    tr.ID = "Row" + iCount.ToString();
                    tr.Attributes.Add("onmouseover", "SelectionColour('" + tr.ID + "')");
                    tr.Attributes.Add("onmouseout", "DeSelectionColour('" + tr.ID + "')");
                    tr.Attributes.Add("onclick", "SetRowSelected('" + tr.ID + "')");
                    tr.CssClass = "varRow";
                    //add the new row to the end of the table
                    tblVariables.Rows.Add(tr);

                    //Include counter to know which row is currently being manipulated
                    iCount++;
                }

                // Saving the table, whether fetched or reused, lets the next postback work against
                // the same row order without asking the configuration again.
                Session["CurrentVariableTable"] = dt;
            }
            catch (ServerBusyException se)
            {
                Tracer.Error(se);
                // A busy server is reported with its message only, so the click handlers can show
                // it as an alert.
                throw new ServerBusyException(se.Message, null);
            }
            catch (SessionVariableException sve)
            {
                Tracer.Error(sve);
                // An expired session resets the advanced editor panel instead of propagating.
                ResetControlsForSessionException(sve.Message, "advEditorPanel");
            }
            catch (NoVariableListException nve)
            {
                Tracer.Error(nve);
                // No variables shows the label. When the exception comes from the fetch checks
                // above, no header or rows have been added yet.
                NoVariableToList.Visible = true;
            }
            catch (Exception e)
            {
                //Log the exception
                Tracer.Error(e);
                // Any other failure is rethrown with the caught exception's message and inner
                // exception, and the caller's ResetForError handles it.
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Forces the next PopulateVariablesGrid to fetch from the configuration by nulling the
        /// session table, and removes the rendered rows. The cached possible-variable list is not
        /// touched.
        /// </summary>
        private void ClearVariableDataTable()
        {
            try
            {
                if (Session["CurrentVariableTable"] != null)
                {
                    Session["CurrentVariableTable"] = null;
                }

                tblVariables.Rows.Clear();
            }
            catch (Exception e)
            {
                //Log the exception
                Tracer.Error(e);
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// The order of steps matters. Clearing first makes PopulateVariablesGrid take the fetch
        /// path for the new kind, and hidActiveVariableType is set before populating because the
        /// grid reads it for widths and the cache key. The selected-row value is emptied because
        /// row numbering restarts with the new table.
        /// </summary>
        protected void btnTriggerVariables_Click(object sender, EventArgs e)
        {
            try
            {
                ClearVariableDataTable();
                pnlAdvEditorVariablesPanel.CssClass = "bdBlue";
                hidVaribleRowSelected.Value = "";
                hidActiveVariableType.Value = "triggers";
                PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, "triggers");
            }
            catch (ServerBusyException se)
            {
                Tracer.Error(se);
                // A ServerBusyException from the grid becomes a browser alert through a startup
                // script.
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + se.Message + "');", true);
            }
            catch (Exception ex)
            {
                //return error to user and reset panel
                ResetForError("btnTriggerVariables_Click", ex, "whilst listing the available trigger variables");
            }
        }

        /// <summary>
        /// Same sequence as the trigger handler, for "filematches" with panel class "bdOrg".
        /// </summary>
        protected void btnFileMatchVariables_Click(object sender, EventArgs e)
        {
            try
            {
                ClearVariableDataTable();
                pnlAdvEditorVariablesPanel.CssClass = "bdOrg";
                hidVaribleRowSelected.Value = "";
                hidActiveVariableType.Value = "filematches";
                PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, "filematches");
            }
            catch (ServerBusyException se)
            {
                Tracer.Error(se);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + se.Message + "');", true);
            }
            catch (Exception ex)
            {
                //return error to user and reset panel
                ResetForError("btnFileMatchVariables_Click", ex, "whilst listing the available file match variables");
            }
        }

        /// <summary>
        /// Same sequence as the trigger handler, for "variables" with panel class "bdGreen".
        /// </summary>
        protected void btnProcessingVariables_Click(object sender, EventArgs e)
        {
            try
            {
                ClearVariableDataTable();
                hidVaribleRowSelected.Value = "";
                pnlAdvEditorVariablesPanel.CssClass = "bdGreen";
                hidActiveVariableType.Value = "variables";
                PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, "variables");
            }
            catch (ServerBusyException se)
            {
                Tracer.Error(se);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + se.Message + "');", true);
            }
            catch (Exception ex)
            {
                //return error to user and reset panel
                ResetForError("btnProcessingVariables_Click", ex, "whilst listing the available processing variables");
            }
        }

        /// <summary>
        /// Same sequence as the trigger handler, for "applicablevariables" with panel class
        /// "bdPink".
        /// </summary>
        protected void btnAppliedVariables_Click(object sender, EventArgs e)
        {
            try
            {
                ClearVariableDataTable();
                pnlAdvEditorVariablesPanel.CssClass = "bdPink";
                hidVaribleRowSelected.Value = "";
                hidActiveVariableType.Value = "applicablevariables";
                PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, "applicablevariables");
            }
            catch (ServerBusyException se)
            {
                Tracer.Error(se);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + se.Message + "');", true);
            }
            catch (Exception ex)
            {
                //return error to user and reset panel
                ResetForError("btnAppliedVariables_Click", ex, "whilst listing the available applied variables");
            }
        }

        /// <summary>
        /// Replaces the active kind's variables for the current IPO with the configuration's
        /// defaults and redraws the grid. It needs the session configuration, and raises
        /// SessionVariableException without it.
        /// </summary>
        protected void btnAdvEditorResetToDefault_Click(object sender, EventArgs e)
        {
            try
            {
                TaskConfigurationFile tcf = null;
                //Create the task configuration file object if it is not null otherwise cannot populate variables
                if (Session["AdvancedTaskConfig"] != null)
                {
                    tcf = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                }
                else
                {
                    throw new SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                }

                //Make a data table from the default variables
                DataTable dtDefaultVars = new DataTable();
                XmlNode[,] nArrDefaultVar = tcf.PopulateDefaultVariables(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value);

                int column = nArrDefaultVar.GetLength(1);

                for (int ii = 0; ii < column; ii++)
                {
                    // Headings are built from the XML element names in row 0, with the first
                    // letter upper-cased. An element "name" gives "Variable Name", which matches
                    // the grid's switch cases. Reading row 0 assumes at least one row whenever
                    // there are columns.
                    dtDefaultVars.Columns.Add("Variable " + nArrDefaultVar[0, ii].Name.First().ToString().ToUpper() + nArrDefaultVar[0, ii].Name.Substring(1));
                }

                for (int i = 0; i < nArrDefaultVar.GetLength(0); i++)
                {
                    DataRow row = dtDefaultVars.NewRow();
                    for (int j = 0; j < column; j++)
                    {
                        row[j] = nArrDefaultVar[i, j].InnerText;
                    }

                    dtDefaultVars.Rows.Add(row);
                }

                //Replace all variables in the xml file with a default set so will not need to continually add the same variables
                tcf.ReplaceAllVariables(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value, nArrDefaultVar);

                //Replace the data table stored in session as it will be needed to calculate the correct hidVariableInformation value
                //If the return list does not contain any items the table is stored as null
                Session["CurrentVariableTable"] = dtDefaultVars.Rows.Count > 0 ? dtDefaultVars : null;

                //Repopulate the variables grid with the new data
                PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value);
            }
            catch (ServerBusyException se)
            {
                Tracer.Error(se);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + se.Message + "');", true);
            }
            catch (SessionVariableException sve)
            {
                Tracer.Error(sve);
                ResetControlsForSessionException(sve.Message, "advEditorPanel");
            }
            catch (Exception ex)
            {
                ResetForError("btnAdvEditorResetToDefault_Click", ex, "when attempting to reset an IPO variable list to default");
            }
        }

        /// <summary>
        /// Runs when client script posts the hidden field after an edit in the grid. It updates one
        /// row of the session table and the matching configuration nodes, then redraws the grid. If
        /// the session table is gone, dt is null, the first row access throws, and the general
        /// catch hands the error to ResetForError.
        /// </summary>
        protected void btnHidUpdateVariableInformation_Click(object sender, EventArgs e)
        {
            try
            {
                Tracer.Trace("Updating the selected variable values");
                //Updating value requires number of row values, so datatable must be in session!
                DataTable dt = (DataTable)Session["CurrentVariableTable"];
                // The expected format is "rowIndex,columnIndex,controlId,rowChange,value". The
                // split stops at five fields, so a value containing a comma stays whole in field 4.
                string[] strVarInfoValues = hidVariableInformation.Value.Split(new char[] { ',' }, 5);


                // A non-numeric row or column field throws FormatException, and fewer than five
                // fields throws IndexOutOfRangeException. Both reach the general catch.
                int iTableRowId = Convert.ToInt32(strVarInfoValues[0]);
                int iIndexToChange = Convert.ToInt32(strVarInfoValues[1]);

                //Including the associated parent/child information will allow correct information to be saved
                string strControlID = strVarInfoValues[2];
                string strRowChange = strVarInfoValues[3];
                string strVarName = strVarInfoValues[4];

                string[,] strArrUpdatedDTVariables = null;
                string[] strArrVarType = null, strArrPossVarType = null;

                // A new configuration object is built from the task name box here, rather than
                // taken from session as the grid does.
                TaskConfigurationFile tcf = new TaskConfigurationFile(txtAdvEditorTaskName.Text, false, true, true);

                // Maps the active kind to the element names passed to UpdateVariableChildNodes.
                // File matches and triggers pass a plural and a singular name, such as {
                // "triggers", "trigger" }. An unknown kind leaves the array null.
                switch (hidActiveVariableType.Value)
                {
                    case "filematches":
                        strArrVarType = new string[] { "filematches", "filematch" };
                        break;
                    case "triggers":
                        strArrVarType = new string[] { "triggers", "trigger" };
                        break;
                    case "variables":
                        strArrVarType = new string[] { "variables"};
                        break;
                    case "applicablevariables":
                        strArrVarType = new string[] { "applicablevariables" };
                        break;
                    default:
                        break;
                }

                //Need to ensure that any variable names changed update the respective variable value
                if (strControlID.LastIndexOf("ddVariablename") != -1)
                {
                    XmlNode[,] nArrPossVariables;
                    string strPossVarKey = hidActiveVariableType.Value + "|" + ddAdvEditorIPOType.Text;
                    if (Session[strPossVarKey] == null)
                    {
                        nArrPossVariables = tcf.PopulateAllPossibleVariables(hidActiveVariableType.Value, ddAdvEditorIPOType.Text);
                        Session[strPossVarKey] = nArrPossVariables;
                    }
                    else
                    {
                        nArrPossVariables = (XmlNode[,])Session[strPossVarKey];
                    }

                    // One row, sized to the possible list's column count. It holds the new values
                    // sent to the configuration.
                    strArrUpdatedDTVariables = new string[1, nArrPossVariables.GetLength(1)];
                    for (int i = 0; i < nArrPossVariables.GetLength(0); i++)
                    {
                        // The first possible row with a matching name wins because of the break.
                        // Its columns are copied by index into the table row, so dt must have at
                        // least as many columns as the possible list. With no match, neither the
                        // table nor the configuration changes, but the grid is still redrawn.
                        if (nArrPossVariables[i, 0].InnerText == strVarName)
                        {
                            dt.Rows[iTableRowId][0] = strVarName;
                            //Update the whole row setting of data table
                            for (int ii = 0; ii < nArrPossVariables.GetLength(1); ii++)
                            {
                                dt.Rows[iTableRowId][ii] = nArrPossVariables[i, ii].InnerText;

                                strArrUpdatedDTVariables[0, ii] = nArrPossVariables[i, ii].InnerText;
                            }

                            Session["CurrentVariableTable"] = dt;

                            //Update the child nodes with the new variable naming (and variable value, if stated)
                            tcf.UpdateVariableChildNodes(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, strArrVarType, strRowChange, iTableRowId, strArrUpdatedDTVariables);

                            break;
                        }
                    }

                    //Highlight the selected row
                    ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "setVariable", "SetRowToHighlight('Row" + iTableRowId + "')", true);

                    //Repopulate the variables gridview
                    PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value);
                }
                else
                {
                    strArrUpdatedDTVariables = new string[1, dt.Rows[iTableRowId].ItemArray.Length];
                    // For any other control, only the reported column changes. For example,
                    // "2,1,tbValue2,x,42" sets dt.Rows[2][1] to "42", and then every cell of that
                    // row is copied into the array as a string.
                    dt.Rows[iTableRowId][iIndexToChange] = strVarName;

                    int i = 0;
                    foreach (object objValUp in dt.Rows[iTableRowId].ItemArray)
                    {
                        strArrUpdatedDTVariables[0, i] = i == iIndexToChange ? strVarName : objValUp.ToString();
                        i++;
                    }

                    //At this stage should not need to call up the session varible "CurrentVariableTable", as the variable value or type will not change, based upon what is in session
                    tcf.UpdateVariableChildNodes(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, strArrVarType, strArrUpdatedDTVariables[0, 0], iTableRowId, strArrUpdatedDTVariables);

                    //Highlight the selected row
                    ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "setVariable", "SetRowToHighlight('Row" + iTableRowId + "')", true);

                    //Repopulate the variables gridview
                    PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value);
                }
            }
            catch (ServerBusyException se)
            {
                Tracer.Error(se);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + se.Message + "');", true);
            }
            catch (SessionVariableException sve)
            {
                Tracer.Error(sve);
                ResetControlsForSessionException(sve.Message, "advEditorPanel");
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnHidUpdateVariableInformation_Click", ex, "when updating variable information");
            }
            finally
            {
                //Clear any input the javascript sends as it always posts when we go into Server code (manually interacting with script manager, etc.
                hidVariableInformation.Value = "";
            }
        }

        /// <summary>
        /// Asks the server for IPO names and keeps the text of each child of the root element. A
        /// node is added once for every attribute whose value equals IPOTypeRequired, ignoring
        /// case, and IPOTypeRequired "all" adds a node once per attribute it has. Example: &lt;ipo
        /// type="input"&gt;A&lt;/ipo&gt; is returned for "INPUT" and for "all".
        /// </summary>
        private List<string> LoadIPOList(string IPOTypeRequired)
        {
            //IPO list to return
            List<string> lstIPOList = new List<string>();

            try
            {
                Tracer.Trace("Loading potential IPO list");

                //Make the web resonse request
                string strResponse = GetWebResponse("http_func_get_IPONames", pnlAdvEditorVariablesPanel, false, true);

                //Load the task item nodes
                XmlDocument webResponse = new XmlDocument();
                // A malformed response makes LoadXml throw XmlException, which is rethrown through
                // the general catch.
                webResponse.LoadXml(strResponse);

                foreach (XmlNode taskNode in webResponse.DocumentElement.ChildNodes)
                {
                    foreach (XmlAttribute attrib in taskNode.Attributes)
                    {
                        //IPO table loads process IPO's of type "preprocess", so cannot rely on simple one-to-one for string comparison
                        if (attrib.Value.ToLower() == IPOTypeRequired.ToLower() || IPOTypeRequired.ToLower() == "all")
                        {
                            lstIPOList.Add(taskNode.InnerText);
                        }
                    }
                }
            }
            catch (WebResponseException wre)
            {
                Tracer.Error(wre);
                // Web response failures keep their own exception type, so callers can tell them
                // apart from other errors.
                throw new WebResponseException(wre.Message, wre.InnerException);
            }
            catch (Exception e)
            {
                //Log the exception
                Tracer.Error(e);
                throw new Exception(e.Message, e.InnerException);
            }

            Tracer.Trace("Returned = " + lstIPOList.Count.ToString() + " IPO types");

            return lstIPOList;
        }

        /// <summary>
        /// Fills the type dropdown with input IPOs, then disables the detail controls and enables
        /// only the type dropdown, so a type must be chosen before anything else can be edited.
        /// </summary>
        protected void btnAdvEditorNewInput_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateIPOTypeDropDown("input");
                EnableDisableAdvancedIPOControls(false, true);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnAdvEditorNewInput_Click", ex, "when attempting to create a new advanced input");
            }
        }

        /// <summary>
        /// Same as the new-input handler, for process IPOs.
        /// </summary>
        protected void btnAdvEditorNewProcess_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateIPOTypeDropDown("process");
                EnableDisableAdvancedIPOControls(false, true);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnAdvEditorNewProcess_Click", ex, "when attempting to create a new advanced process");
            }
        }

        private void ClearDropDownList(DropDownList dd)
        {

            if (dd.Items.Count > 0)
            {
                dd.Items.Clear();
            }
        }

        /// <summary>
        /// Same as the new-input handler, for output IPOs.
        /// </summary>
        protected void btnAdvEditorNewOutput_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateIPOTypeDropDown("output");
                EnableDisableAdvancedIPOControls(false, true);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnAdvEditorNewOutput_Click", ex, "when attempting to create a new advanced output");
            }
        }

        /// <summary>
        /// Creates the new IPO node for the chosen type, rebuilds and selects it in the task tree,
        /// unlocks the detail controls and shows its file match variables. It needs the session
        /// configuration.
        /// </summary>
        protected void ddAdvEditorIPOType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // "Please select" is item 0, added by UpdateIPOTypeDropDown, and choosing it does
                // nothing.
                if (ddAdvEditorIPOType.Text != "Please select")
                {
                    TaskConfigurationFile tcf = null;
                    //Create the task configuration file object if it is not null otherwise cannot populate variables
                    if (Session["AdvancedTaskConfig"] != null)
                    {
                        tcf = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                    }
                    else
                    {
                        throw new SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                    }

                    string strRealIPOType = tcf.ReturnRealName(ddAdvEditorIPOType.Text);

                    //Find out whether to include iteration within name
                    int iExludeTypeItems = tcf.HowManyIPOInstances(txtAdvEditorTaskName.Text, ddAdvEditorIPOType.Text, "");
                    // The name used to find the new node gets an "_N" suffix when instances
                    // already exist. With the real name "scan", 2 instances give "scan_2" and 0
                    // instances give "scan". The count is taken before CreateNewIPONode, so it
                    // does not include the node about to be made.
                    string strIPOTypeName = iExludeTypeItems > 0 ? strRealIPOType + "_" + iExludeTypeItems.ToString() : strRealIPOType;

                    //Try to make the object in the xml
                    tcf.CreateNewIPONode(txtAdvEditorTaskName.Text, ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, false, false);

                    //Refresh and highlight the IPO node to select
                    TaskTreeView.Nodes.Clear();
                    // The tree is emptied and then rebuilt from the configuration's updated XML,
                    // so the new node appears in it.
                    FormatTheTaskTree(tcf.ReturnXmlContent(), "task");
                    SelectTaskTreeIPONode(tcf.ConvertIPOTypeToNodeToFind(ddAdvEditorIPOType.Text, false), tcf.ReturnSingleVariableValue(ddAdvEditorIPOType.Text, strIPOTypeName, null, "name", false));

                    //Allow the user to change to the next idstep
                    EnableDisableAdvancedIPOControls(true, false);

                    //Load the new IPO Type variables (except when ddIPOType has not been selected)
                    btnFileMatchVariables_Click(null, null);
                }
            }
            catch (ServerBusyException se)
            {
                Tracer.Error(se);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + se.Message + "');", true);
            }
            catch (InvalidTaskNameException itne)
            {
                Tracer.Error(itne);
                //Reset the dropdown list to the first index and send a warning to the user
                ddAdvEditorIPOType.SelectedIndex = 0;
                ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Please select a valid task name');", true);
            }
            catch (SessionVariableException sve)
            {
                Tracer.Error(sve);
                ResetControlsForSessionException(sve.Message, "advEditorPanel");
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.Message);
                ResetForError("ddAdvEditorIPOType_SelectedIndexChanged", ex, "when selecting an IPO type");
            }
        }

        /// <summary>
        /// Cuts the text at the last underscore. "scan_2" gives "scan", "my_scan" gives "my", and
        /// text without an underscore is returned unchanged.
        /// </summary>
        private string StripIPONameIterations(string stringToStrip)
        {
            string strIPONameWithoutIteration = stringToStrip;

            int iIterationPos = stringToStrip.LastIndexOf("_");
            if (iIterationPos != -1)
            {
                strIPONameWithoutIteration = stringToStrip.Substring(0, iIterationPos);
            }

            return strIPONameWithoutIteration;
        }

        /// <summary>
        /// Rebuilds the type dropdown with "Please select" at index 0 followed by the loaded IPO
        /// names, and leaves index 0 selected. The list is loaded before the dropdown is cleared,
        /// so a failed load leaves the old items in place.
        /// </summary>
        private void UpdateIPOTypeDropDown(string strIPOType)
        {
            try
            {
                Tracer.Trace("IPO Type = " + strIPOType);

                List<string> IPOTypeList = LoadIPOList(strIPOType);

                ClearDropDownList(ddAdvEditorIPOType);

                ddAdvEditorIPOType.Items.Add("Please select");
                foreach (string strIPOItem in IPOTypeList)
                {
                    ddAdvEditorIPOType.Items.Add(strIPOItem);
                }

                ddAdvEditorIPOType.SelectedIndex = 0;

                Tracer.Trace("Successfully added " + IPOTypeList.Count.ToString() + " items to the IPO Type dropdown list");
            }
            catch (Exception e)
            {
                //Log the exception
                Tracer.Error(e);
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Switches the IPO detail, variable and delete controls together with bEnable, and the
        /// type dropdown separately with bEnableIPOType. Callers pass (false, true) after a new-IPO
        /// button and (true, false) once a type has been chosen.
        /// </summary>
        private void EnableDisableAdvancedIPOControls(bool bEnable, bool bEnableIPOType)
        {
            try
            {
                Tracer.Trace("Enable = " + bEnable);

                txtAdvEditorIPOName.Enabled = bEnable;
                // Disabled text boxes get white text and enabled ones black.
                txtAdvEditorIPOName.ForeColor = bEnable ? System.Drawing.Color.Black : System.Drawing.Color.White;
                btnAdvEditorCloneIPO.Enabled = bEnable;

                btnAdvEditorBrowseIPOProcessFolder.Enabled = bEnable;
                btnAdvEditorBrowseIPOSourceFolder.Enabled = bEnable;
                txtAdvEditorIPOProcessFolder.Enabled = bEnable;
                txtAdvEditorIPOProcessFolder.ForeColor = bEnable ? System.Drawing.Color.Black : System.Drawing.Color.White;
                txtAdvEditorIPOSource.Enabled = bEnable;
                txtAdvEditorIPOSource.ForeColor = bEnable ? System.Drawing.Color.Black : System.Drawing.Color.White;

                chkAdvEditorForceBatchOrder.Enabled = bEnable;
                chkAdvEditorReserved.Enabled = bEnable;

                btnFileMatchVariables.Enabled = bEnable;
                btnTriggerVariables.Enabled = bEnable;
                btnProcessingVariables.Enabled = bEnable;
                btnAppliedVariables.Enabled = bEnable;

                btnAdvEditorNewVariable.Enabled = bEnable;
                btnAdvEditorDeleteVariable.Enabled = bEnable;
                btnAdvEditorResetToDefault.Enabled = bEnable;

                btnAdvEditorDeleteIPO.Enabled = bEnable;

                ddAdvEditorIPOType.Enabled = bEnableIPOType;
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                throw new Exception(e.Message, e.InnerException);
            }
        }
    }
}
