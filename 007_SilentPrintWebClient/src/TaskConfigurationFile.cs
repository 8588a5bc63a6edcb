/*
 * Holds one SilentPrint task's configuration as an XmlDocument and edits it in place. The task
 * element has optional inputs, processes and outputs sections; each holds IPO elements whose name,
 * type, source, processfolder and nested variable lists are found by child element name. The
 * constructors either fetch the task, or a blank template, from the service over HTTP, or parse
 * XML the caller already has. Public edits go through the private lookups FindIPO, Container and
 * Variables, and most end by calling Save, which posts the whole task to http_func_config_set only
 * when the instance was built with bUpdateService and the call passes true. Blank IPOs fetched
 * from the service are cached per type for the instance's lifetime, and every service call goes
 * through CallService, which retries while the service answers busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

namespace SilentPrintWebClient
{
    /// <summary>
    /// One task's configuration XML as the service gives it (http_func_config_get, or its task
    /// template for a new task), edited by the task editors and handed back to the service. The
    /// advanced editor keeps the instance in Session["AdvancedTaskConfig"] and sends every edit to
    /// the service at once; the simple editor posts ReturnXmlContent() itself.
    /// </summary>
    public class TaskConfigurationFile
    {
        /// <summary>
        /// Holds only the task element copied out of the service reply, so DocumentElement is the
        /// task itself and the sections are its direct children.
        /// </summary>
        private XmlDocument xmlTask = new XmlDocument();
        /// <summary>
        /// Used in the service URLs built by Save and BlankIPO, and as the text the rename helpers
        /// replace. UpdateTaskName does not change it; only UpdateSourceToNewTaskName does, so Save
        /// keeps using the earlier name until that runs.
        /// </summary>
        private string strTaskName = "";
        /// <summary>
        /// Gate for Save: when false, edits stay in memory until a caller posts ReturnXmlContent
        /// itself.
        /// </summary>
        private bool bUpdateService = false;
        /// <summary>
        /// Set by PopulateCurrentTaskVariables, so ReturnValidVariableColumns returns an empty
        /// array until that has been called once.
        /// </summary>
        private string[] strArrColumns = new string[0];
        /// <summary>
        /// Keyed by trimmed IPO type. The cached nodes belong to the reply documents, so they are
        /// imported before being attached to the task.
        /// </summary>
        private Dictionary<string, XmlNode> dicBlankIPOs = new Dictionary<string, XmlNode>();

        /// <summary>
        /// Search order for every lookup that takes the first match: inputs, then processes, then
        /// outputs.
        /// </summary>
        private static readonly string[] strArrIPOSections = { "inputs", "processes", "outputs" };

        /// <summary>
        /// Loads the task from the service
        /// </summary>
        /// <param name="taskName">Name of the task</param>
        /// <param name="bNewTask">True to start from the service's template for a new task</param>
        /// <param name="bUpdateService">True to send every edit to the service straight away</param>
        /// <param name="bKeepInSession">True to keep this configuration in Session["AdvancedTaskConfig"]</param>
        public TaskConfigurationFile(string taskName, bool bNewTask, bool bUpdateService, bool bKeepInSession)
        {
            SilentPrintTracer.Tracer.Trace("Task name=" + taskName + ", new task=" + bNewTask);
            this.strTaskName = taskName;
            this.bUpdateService = bUpdateService;

            XmlDocument xmlReply = new XmlDocument();
            // A new task starts from the service's template fetched by name; an existing one
            // starts from its stored configuration.
            if (bNewTask)
            {
                xmlReply.LoadXml(CallService("http_func_get_blank_task_template/" + taskName, null));
            }
            else
            {
                xmlReply.LoadXml(CallService("http_func_config_get/" + taskName, null));
            }
            // An error reply becomes an exception before the task element is looked for.
            CheckForErrorReply(xmlReply);

            // .//task finds the first task element at any depth, so the reply may wrap it in other
            // elements.
            XmlNode taskNode = xmlReply.DocumentElement.SelectSingleNode(".//task");
            if (taskNode == null)
            {
                throw new Exceptions.xmlConfigurationException("No configuration was returned for the task named " + taskName, null);
            }
            // Reloading OuterXml detaches the task from the reply document and makes task the root
            // of xmlTask.
            xmlTask.LoadXml(taskNode.OuterXml);
            if (bNewTask)
            {
                // The template's name child is set, or created, with the requested name.
                SetChildText(xmlTask.DocumentElement, "name", taskName);
            }

            // The instance is only stored when running inside a request that has session state;
            // otherwise it is just returned to the caller.
            if (bKeepInSession && HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                HttpContext.Current.Session["AdvancedTaskConfig"] = this;
            }
        }

        /// <summary>
        /// Builds the configuration from task XML already held
        /// </summary>
        public TaskConfigurationFile(string taskXml, bool bUpdateService)
        {
            // LoadXml throws on malformed XML. The root must be the task element, because sections
            // and name are read as its direct children.
            xmlTask.LoadXml(taskXml);
            // A root with no name child gives an empty task name.
            this.strTaskName = ChildText(xmlTask.DocumentElement, "name");
            this.bUpdateService = bUpdateService;
        }

        #region task

        /// <summary>
        /// The task XML as the service takes it in http_func_config_set / config_add
        /// </summary>
        public string ReturnXmlContent()
        {
            // Only the task element is returned, with no wrapper from the service reply.
            return xmlTask.DocumentElement.OuterXml;
        }

        /// <summary>
        /// Only the name child changes; strTaskName, processing folders and sources are left to the
        /// other rename methods.
        /// </summary>
        public void UpdateTaskName(string newTaskName, bool bSave)
        {
            SetChildText(xmlTask.DocumentElement, "name", newTaskName);
            Save(bSave);
        }

        /// <summary>
        /// Changes the task name inside the processing folders of the IPOs in the sections given
        /// </summary>
        public void UpdateProcessFoldersToNewTaskName(string[] sections, string newTaskName, bool bSave, bool bIncludeTask)
        {
            // bIncludeTask also rewrites a processfolder that sits directly under the task root.
            if (bIncludeTask)
            {
                // Every occurrence of the current name is replaced as a substring; for example,
                // folder C:\Tasks\Old\work with Old renamed to New becomes C:\Tasks\New\work.
                ReplaceInChild(xmlTask.DocumentElement, "processfolder", strTaskName, newTaskName);
            }
            foreach (XmlNode ipo in IPONodes(sections))
            {
                ReplaceInChild(ipo, "processfolder", strTaskName, newTaskName);
            }
            Save(bSave);
        }

        /// <summary>
        /// Changes the old task name inside the sources of the IPOs in the sections given
        /// </summary>
        public void UpdateSourceToNewTaskName(string[] sections, string newTaskName, bool bSave, string oldTaskName)
        {
            // Every occurrence of oldTaskName in each IPO's source is replaced; an empty
            // oldTaskName leaves sources unchanged.
            foreach (XmlNode ipo in IPONodes(sections))
            {
                ReplaceInChild(ipo, "source", oldTaskName, newTaskName);
            }
            // From here on, Save and BlankIPO use the new name in service URLs, which is why
            // CloneMe calls this last among its rename steps.
            strTaskName = newTaskName;
            Save(bSave);
        }

        /// <summary>
        /// Marks the inputs as updated now
        /// </summary>
        public void ResetUpdateTime(string taskName)
        {
            // Only IPOs in the inputs section are touched.
            foreach (XmlNode ipo in IPONodes(new string[] { "inputs" }))
            {
                foreach (XmlNode child in ipo.ChildNodes)
                {
                    // Element names match ignoring case and underscores, so UpdateTime and
                    // update_time both count.
                    if (child.NodeType == XmlNodeType.Element && child.Name.ToLower().Replace("_", "").Replace(" ", "") == "updatetime")
                    {
                        // Ticks are local time in 100-nanosecond units since year 1. No Save is
                        // called here, so the change reaches the service only with a later save or
                        // post.
                        child.InnerText = DateTime.Now.Ticks.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the batch sorter's order from the text shown in the sort order drop-down
        /// </summary>
        public void UpdateTaskSortOrder(string sortOrderText)
        {
            // Text not in the list below keeps these defaults: variable "0", ascending.
            string strVariable = "0";
            string strAscending = "True";
            switch (sortOrderText)
            {
                case "File Name (A-Z)": strVariable = "func_var_file_name_without_extension"; break;
                case "File Name (Z-A)": strVariable = "func_var_file_name_without_extension"; strAscending = "False"; break;
                case "Date Modified (Oldest First)": strVariable = "func_var_file_last_write_date"; break;
                case "Date Modified (Newest First)": strVariable = "func_var_file_last_write_date"; strAscending = "False"; break;
                case "File Size (Smallest First)": strVariable = "func_var_file_file_size_bytes"; break;
                case "File Size (Largest First)": strVariable = "func_var_file_file_size_bytes"; strAscending = "False"; break;
                case "File Type (A-Z)": strVariable = "func_var_file_extension"; break;
                case "File Type (Z-A)": strVariable = "func_var_file_extension"; strAscending = "False"; break;
            }
            // With no sorter process in the task, one is created from the service's blank IPO and
            // then looked up again.
            XmlNode sorter = FindIPO("FAProcess_BatchFileSort", "");
            if (sorter == null)
            {
                CreateNewIPONode(strTaskName, "FAProcess_BatchFileSort", "", false, false);
                sorter = FindIPO("FAProcess_BatchFileSort", "");
            }
            // Container creates the variables element if it is absent. An existing variable only
            // has its value replaced and keeps its type.
            SetVariable(Container(sorter, new string[] { "variables" }), "func_var_batch_order_by_variable", strVariable, "STRING", null, null);
            SetVariable(Container(sorter, new string[] { "variables" }), "func_var_batch_order_ascending", strAscending, "BOOL", null, null);
            Save(true);
        }

        /// <summary>
        /// Sets whether the printer output prints the batch summary sheet
        /// </summary>
        public void UpdatePrintBatchSummarySheet(string taskName, bool bPrint)
        {
            // Only the first printer output of that type is changed. With none, nothing is edited,
            // but Save still runs.
            XmlNode printer = FindIPO("FAOutput_PrinterCombi", "");
            if (printer != null)
            {
                // The flag lives in the filematch under filematches. A new variable gets EQUALS
                // and OR; an existing one only gets the new value.
                SetVariable(Container(printer, new string[] { "filematches", "filematch" }), "func_var_bool_batch_file", bPrint ? "True" : "False", "BOOL", "EQUALS", "OR");
            }
            Save(true);
        }

        /// <summary>
        /// Saves a copy of this task under a new name as a new task of the service
        /// </summary>
        public void CloneMe(string newTaskName, bool bAddToService)
        {
            // The clone is built from this task's XML with bUpdateService false, so none of the
            // rename steps below post anything, and this instance is left unchanged.
            TaskConfigurationFile clone = new TaskConfigurationFile(ReturnXmlContent(), false);
            clone.UpdateTaskName(newTaskName, false);
            // Order matters: the clone's strTaskName is still the old name here, so folders
            // containing it are rewritten before the next call switches strTaskName.
            clone.UpdateProcessFoldersToNewTaskName(strArrIPOSections, newTaskName, false, true);
            clone.UpdateSourceToNewTaskName(strArrIPOSections, newTaskName, false, strTaskName);
            // With bAddToService false, the renamed clone is dropped when the method returns.
            if (bAddToService)
            {
                XmlDocument xmlReply = new XmlDocument();
                // config_add posts the clone's XML under the new name.
                xmlReply.LoadXml(CallService("http_func_config_add/" + newTaskName, clone.ReturnXmlContent()));
                CheckForErrorReply(xmlReply);
            }
        }

        /// <summary>
        /// Deletes the task from the service
        /// </summary>
        public void DeleteTask(string taskName)
        {
            XmlDocument xmlReply = new XmlDocument();
            // The URL uses taskName, not strTaskName, and this instance's XML stays as it was.
            xmlReply.LoadXml(CallService("http_func_config_delete/" + taskName, null));
            CheckForErrorReply(xmlReply);
        }

        #endregion

        #region IPOs

        /// <summary>
        /// How many IPOs of a type the task has (of that name, when a name is given)
        /// </summary>
        public int HowManyIPOInstances(string taskName, string ipoType, string ipoName)
        {
            // Types are compared against the trimmed ipoType. An empty or null ipoName counts
            // every IPO of the type across all three sections.
            return IPONodes(strArrIPOSections).Count(ipo => ChildText(ipo, "type") == ipoType.Trim() &&
                                                            (string.IsNullOrEmpty(ipoName) || ChildText(ipo, "name") == ipoName));
        }

        /// <summary>
        /// Adds an IPO to the task: a copy of the IPO named ipoName when bClone is set, else the
        /// service's blank IPO of the type. It is named as the service names that type, with _n
        /// added when the type is there already.
        /// </summary>
        public void CreateNewIPONode(string taskName, string ipoType, string ipoName, bool bClone, bool bSave)
        {
            ipoType = ipoType.Trim();
            int nCount = HowManyIPOInstances(taskName, ipoType, "");
            // The suffix is the count of that type before adding: the first IPO gets the real
            // name, the second _1, the third _2.
            string strNewName = ReturnRealName(ipoType) + (nCount > 0 ? "_" + nCount.ToString() : "");

            XmlNode newIPO = null;
            if (bClone)
            {
                // FindIPO falls back to the first IPO of the type when no name matches, and throws
                // when the type is absent.
                XmlNode source = FindIPO(ipoType, ipoName);
                if (source == null)
                {
                    throw new Exceptions.xmlConfigurationException("Unable to find " + ipoName + " to copy", null);
                }
                // The deep clone already belongs to xmlTask, so it can be appended without
                // importing.
                newIPO = source.CloneNode(true);
            }
            else
            {
                // The cached blank IPO is imported as a deep copy, so it stays unchanged for later
                // calls.
                newIPO = xmlTask.ImportNode(BlankIPO(ipoType), true);
            }
            SetChildText(newIPO, "name", strNewName);
            // The section is chosen from the type prefix and created under the task root if
            // missing.
            Section(ConvertIPOTypeToNodeToFind(ipoType, false)).AppendChild(newIPO);
            Save(true);
        }

        public void DeleteIPO(string ipoType, string ipoName)
        {
            // With bAnyOfType false, a name that matches nothing removes nothing and throws
            // nothing; an empty ipoName still removes the first IPO of the type.
            XmlNode ipo = FindIPO(ipoType, ipoName, false);
            if (ipo != null)
            {
                ipo.ParentNode.RemoveChild(ipo);
                Save(true);
            }
        }

        /// <summary>
        /// Inputs and outputs are updated by the same shared routine.
        /// </summary>
        public void UpdateExistingInput(string ipoType, string ipoName, string taskName, string source, string[] fileMasks, string[,] triggers, string[,] variables)
        {
            UpdateExistingIPO(ipoType, ipoName, source, fileMasks, triggers, variables);
        }

        public void UpdateExistingOutput(string ipoType, string ipoName, string taskName, string source, string[] fileMasks, string[,] triggers, string[,] variables)
        {
            UpdateExistingIPO(ipoType, ipoName, source, fileMasks, triggers, variables);
        }

        /// <summary>
        /// The IPO type ("FAInput_Folder") of the IPO with that name
        /// </summary>
        public string ReturnIPOTypeName(string ipoName)
        {
            // The name is searched in all sections in order, first match wins; an empty string is
            // returned when no IPO has that name.
            XmlNode ipo = IPONodes(strArrIPOSections).FirstOrDefault(n => ChildText(n, "name") == ipoName);
            return ipo == null ? "" : ChildText(ipo, "type");
        }

        public string ReturnIPOSource(string ipoType, string ipoName)
        {
            // FindIPO throws when the task has no IPO of the type; with the type present but no
            // such name, the first IPO of the type answers.
            return ChildText(FindIPO(ipoType, ipoName), "source");
        }

        public string ReturnIPOProcessingFolder(string ipoType, string ipoName)
        {
            return ChildText(FindIPO(ipoType, ipoName), "processfolder");
        }

        /// <summary>
        /// The name a new IPO of the type gets
        /// </summary>
        public string ReturnRealName(string ipoType)
        {
            // Trimmed, so padded type strings resolve to the same name.
            return Default.GetIPORealName(ipoType.Trim());
        }

        /// <summary>
        /// The task section an IPO type belongs to: inputs, processes or outputs (input, process or
        /// output when bSingular is set)
        /// </summary>
        public string ConvertIPOTypeToNodeToFind(string ipoType, bool bSingular)
        {
            string strType = ipoType.Trim();
            // The prefix decides: FAInput gives input, FAProcess gives process, and anything else,
            // even an empty type, gives output.
            string strNode = strType.StartsWith("FAInput") ? "input" : strType.StartsWith("FAProcess") ? "process" : "output";
            // The plural adds s, except process, which becomes processes; for example,
            // FAOutput_PrinterCombi with bSingular false gives outputs.
            return bSingular ? strNode : (strNode == "process" ? "processes" : strNode + "s");
        }

        #endregion

        #region variables

        /// <summary>
        /// Sets one value of an IPO: a child of the IPO itself ("source", "processfolder") when
        /// path is null, else the value of the named variable in the path given
        /// </summary>
        public void UpdateSingleVariableValue(string ipoType, string ipoName, string[] path, string variableName, string value, bool bAttribute, bool bSave)
        {
            // FindIPO throws for an unknown type, so no null check follows.
            XmlNode ipo = FindIPO(ipoType, ipoName);
            if (path == null)
            {
                SetChildText(ipo, variableName, value);
            }
            else
            {
                // A new variable takes its type from GetVariableType; an existing one keeps its
                // type and only gets the new value.
                SetVariable(Container(ipo, path), variableName, value, GetVariableType(variableName, ipoType, path[0]), null, null);
            }
            Save(true);
        }

        public string ReturnSingleVariableValue(string ipoType, string ipoName, string[] path, string variableName, bool bAttribute)
        {
            // Unlike the update, a missing IPO here yields an empty string rather than an
            // exception.
            XmlNode ipo = FindIPO(ipoType, ipoName, false);
            if (ipo == null)
            {
                return "";
            }
            if (path == null)
            {
                return ChildText(ipo, variableName);
            }
            // Container creates any missing path elements even while reading. A missing variable
            // yields an empty string.
            XmlNode variable = Variables(Container(ipo, path)).FirstOrDefault(v => ChildText(v, "name") == variableName);
            return ChildText(variable, "value");
        }

        /// <summary>
        /// The type of a variable: as the task has it, else as the service's blank IPO has it,
        /// else as its name says
        /// </summary>
        public string GetVariableType(string variableName, string ipoType, string variableType)
        {
            XmlNode variable = null;
            // Every IPO of the type in the task is searched at any depth for a variable with this
            // name and a non-empty type.
            foreach (XmlNode ipo in IPONodes(strArrIPOSections).Where(n => ChildText(n, "type") == ipoType.Trim()))
            {
                variable = AllVariables(ipo).FirstOrDefault(v => ChildText(v, "name") == variableName && ChildText(v, "type").Length > 0);
                if (variable != null)
                {
                    return ChildText(variable, "type");
                }
            }
            // Fetching the blank IPO calls the service. A failure is traced, and the lookup falls
            // through to the name rule instead of throwing.
            try
            {
                variable = AllVariables(BlankIPO(ipoType)).FirstOrDefault(v => ChildText(v, "name") == variableName && ChildText(v, "type").Length > 0);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
            }
            if (variable != null)
            {
                return ChildText(variable, "type");
            }
            // For example, func_var_bool_batch_file gives BOOL from its name when neither source
            // has a type.
            return TypeFromName(variableName);
        }

        /// <summary>
        /// The column names of the variable lists returned by PopulateCurrentTaskVariables
        /// </summary>
        public string[] ReturnValidVariableColumns()
        {
            // The first letter of each column is capitalised and grouplogic becomes GroupLogic, so
            // name, value, type, logic, grouplogic gives Name, Value, Type, Logic, GroupLogic.
            return strArrColumns.Select(c => c == "grouplogic" ? "GroupLogic" : c.Substring(0, 1).ToUpper() + c.Substring(1)).ToArray();
        }

        /// <summary>
        /// The IPO's variables of one kind, one row per variable
        /// </summary>
        public XmlNode[,] PopulateCurrentTaskVariables(string ipoType, string ipoName, string variableType)
        {
            // Stored so that ReturnValidVariableColumns describes this result.
            strArrColumns = Columns(variableType);
            // FindIPO falls back to the first IPO of the type, and Container creates missing list
            // elements, so a task with this IPO type always yields an array, possibly with zero
            // rows.
            return ToRows(Variables(Container(FindIPO(ipoType, ipoName), PathOf(variableType))), strArrColumns);
        }

        /// <summary>
        /// The variables the service's blank IPO of the type has, of one kind
        /// </summary>
        public XmlNode[,] PopulateDefaultVariables(string ipoType, string ipoName, string variableType)
        {
            // The blank IPO comes from the cache or from one service call. ContainerOrNull adds no
            // elements, so a missing list gives zero rows and the cached node stays as received.
            XmlNode blank = BlankIPO(ipoType);
            return ToRows(Variables(ContainerOrNull(blank, PathOf(variableType))), Columns(variableType));
        }

        /// <summary>
        /// Every variable that may be chosen for a kind of variable list: the file variables the
        /// service knows for matches and triggers, else the blank IPO's own variables
        /// </summary>
        public XmlNode[,] PopulateAllPossibleVariables(string variableType, string ipoType)
        {
            List<XmlNode> possible = new List<XmlNode>();
            // Match and trigger lists use the service's example file variables, deduplicated by
            // name and keeping the first seen.
            if (variableType == "filematches" || variableType == "triggers")
            {
                XmlDocument xmlReply = new XmlDocument();
                // This is one service call on every use; the list is not cached.
                xmlReply.LoadXml(CallService("http_func_get_example_file_vars", null));
                CheckForErrorReply(xmlReply);
                foreach (XmlNode variable in xmlReply.DocumentElement.SelectNodes(".//variable"))
                {
                    if (!possible.Any(p => ChildText(p, "name") == ChildText(variable, "name")))
                    {
                        possible.Add(variable);
                    }
                }
            }
            else
            {
                // Other kinds offer every element at any depth below the blank IPO that has a name
                // child.
                possible.AddRange(AllVariables(BlankIPO(ipoType)));
            }
            // ToRows fills any column a variable lacks with an empty placeholder element.
            return ToRows(possible, Columns(variableType));
        }

        /// <summary>
        /// The values an enum of the service takes: "Logic" or "Group Logic" of a match
        /// </summary>
        public List<string> ReturnEnumList(string enumName)
        {
            // The UI labels Logic and Group Logic map to the service's enum names; any other name
            // is looked up as given.
            string strEnum = enumName == "Logic" ? "FAMatchLogic" : enumName == "Group Logic" ? "FAGroupLogic" : enumName;
            XmlDocument xmlReply = new XmlDocument();
            // The reply is not checked for an error message. An enum is matched on the name
            // attribute of the root's direct children.
            xmlReply.LoadXml(CallService("http_func_possible_enums", null));
            foreach (XmlNode enumNode in xmlReply.DocumentElement.ChildNodes)
            {
                if (enumNode.Attributes != null && enumNode.Attributes["name"] != null && enumNode.Attributes["name"].Value == strEnum)
                {
                    // The values are the inner texts of the enum's child nodes, in document order.
                    return enumNode.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText).ToList();
                }
            }
            // Returns null, not an empty list, when the service knows no such enum.
            return null;
        }

        /// <summary>
        /// Rewrites the variable in row rowIndex of a list with the values given (in column order)
        /// </summary>
        public void UpdateVariableChildNodes(string ipoType, string ipoName, string[] path, string variableName, int rowIndex, string[,] values)
        {
            // rowIndex counts only variables that have a name child, in the order ToRows produced
            // them.
            List<XmlNode> variables = Variables(Container(FindIPO(ipoType, ipoName), path));
            if (rowIndex < 0 || rowIndex >= variables.Count)
            {
                throw new Exceptions.xmlConfigurationException("Unable to find the variable " + variableName + " to update", null);
            }
            // The column set follows path[0]: filematches and triggers have five columns, other
            // lists three.
            string[] columns = Columns(path[0]);
            // Only row 0 of values is read. Null cells leave the child unchanged and extra columns
            // on either side are ignored; for example, a 1x3 array against five columns sets only
            // name, value and type.
            for (int i = 0; i < columns.Length && i < values.GetLength(1); i++)
            {
                if (values[0, i] != null)
                {
                    SetChildText(variables[rowIndex], columns[i], values[0, i]);
                }
            }
            Save(true);
        }

        public void CreateNewVariableNode(string ipoType, string ipoName, string variableType, XmlNode[] attributes)
        {
            XmlNode container = Container(FindIPO(ipoType, ipoName), PathOf(variableType));
            // Each given node adds a child with the same name and text. A repeated name overwrites
            // the earlier text, because SetChildText reuses the existing child.
            XmlNode variable = xmlTask.CreateElement("variable");
            foreach (XmlNode attribute in attributes)
            {
                SetChildText(variable, attribute.Name, attribute.InnerText);
            }
            container.AppendChild(variable);
            Save(true);
        }

        public void DeleteVariableNode(string ipoType, string ipoName, string variableType, string variableName, int rowIndex)
        {
            List<XmlNode> variables = Variables(Container(FindIPO(ipoType, ipoName), PathOf(variableType)));
            // The row is used only if its name agrees; otherwise the first variable with that name
            // is removed. With none, nothing is removed and nothing is saved.
            XmlNode variable = (rowIndex >= 0 && rowIndex < variables.Count && ChildText(variables[rowIndex], "name") == variableName)
                ? variables[rowIndex] : variables.FirstOrDefault(v => ChildText(v, "name") == variableName);
            if (variable != null)
            {
                variable.ParentNode.RemoveChild(variable);
                Save(true);
            }
        }

        /// <summary>
        /// Replaces an IPO's variables of one kind with the rows given
        /// </summary>
        public void ReplaceAllVariables(string ipoType, string ipoName, string variableType, XmlNode[,] rows)
        {
            XmlNode container = Container(FindIPO(ipoType, ipoName), PathOf(variableType));
            // Variables returns a separate list, so removing nodes does not disturb this loop.
            // Children without a name child are left in place.
            foreach (XmlNode variable in Variables(container))
            {
                container.RemoveChild(variable);
            }
            // Each row becomes a new variable whose children copy the row nodes' names and texts;
            // an empty rows array leaves the list empty.
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                XmlNode variable = xmlTask.CreateElement("variable");
                for (int j = 0; j < rows.GetLength(1); j++)
                {
                    SetChildText(variable, rows[i, j].Name, rows[i, j].InnerText);
                }
                container.AppendChild(variable);
            }
            Save(true);
        }

        #endregion

        #region helpers

        private void UpdateExistingIPO(string ipoType, string ipoName, string source, string[] fileMasks, string[,] triggers, string[,] variables)
        {
            // Throws for an unknown type. With no IPO of that name, the first IPO of the type is
            // edited and then renamed to ipoName.
            XmlNode ipo = FindIPO(ipoType, ipoName);
            SetChildText(ipo, "name", ipoName);
            // A null source is stored as empty text.
            SetChildText(ipo, "source", source);

            // A null fileMasks leaves the extension matches alone; an array, even an empty one,
            // replaces them all.
            if (fileMasks != null)
            {
                XmlNode container = Container(ipo, PathOf("filematches"));
                // Only extension matches are removed; other match variables in the filematch stay.
                foreach (XmlNode variable in Variables(container).Where(v => ChildText(v, "name") == "func_var_file_extension"))
                {
                    container.RemoveChild(variable);
                }
                // Blank masks are skipped and the rest are trimmed and added as case-insensitive
                // OR matches; for example, " pdf", "", "txt" gives two variables, pdf and txt.
                foreach (string mask in fileMasks.Where(m => m.Trim().Length > 0))
                {
                    AddVariable(container, "func_var_file_extension", mask.Trim(), "STRING", "EQUALS_CASE_INSENSITIVE", "OR");
                }
            }
            if (triggers != null)
            {
                XmlNode container = Container(ipo, PathOf("triggers"));
                // Each row holds name, value, type, logic and grouplogic. Any existing trigger
                // with that name is removed first, so a row replaces it rather than duplicating
                // it.
                for (int i = 0; i < triggers.GetLength(0); i++)
                {
                    foreach (XmlNode variable in Variables(container).Where(v => ChildText(v, "name") == triggers[i, 0]))
                    {
                        container.RemoveChild(variable);
                    }
                    // A trigger left empty is not used
                    if (!string.IsNullOrEmpty(triggers[i, 1]))
                    {
                        AddVariable(container, triggers[i, 0], triggers[i, 1], triggers[i, 2], triggers[i, 3], triggers[i, 4]);
                    }
                }
            }
            if (variables != null)
            {
                XmlNode container = Container(ipo, PathOf("variables"));
                // Each row holds name, value and type. An existing variable gets the new value; a
                // missing one is added with the row's type, or with the type from its name when
                // that is empty.
                for (int i = 0; i < variables.GetLength(0); i++)
                {
                    SetVariable(container, variables[i, 0], variables[i, 1], variables[i, 2], null, null);
                }
            }
            Save(true);
        }

        /// <summary>
        /// The IPO of a type with a name; with no IPO of that name, the first of the type
        /// </summary>
        private XmlNode FindIPO(string ipoType, string ipoName, bool bAnyOfType = true)
        {
            // Types are matched in trimmed form, and the sections are scanned in inputs,
            // processes, outputs order.
            List<XmlNode> ofType = IPONodes(strArrIPOSections).Where(n => ChildText(n, "type") == ipoType.Trim()).ToList();
            // An empty or null name takes the first IPO of the type.
            XmlNode ipo = ofType.FirstOrDefault(n => string.IsNullOrEmpty(ipoName) || ChildText(n, "name") == ipoName);
            // The fallback to the first IPO of the type and the throw both apply only when
            // bAnyOfType is set; with it false, a miss returns null.
            if (ipo == null && bAnyOfType)
            {
                ipo = ofType.FirstOrDefault();
            }
            if (ipo == null && bAnyOfType)
            {
                throw new Exceptions.xmlConfigurationException("The task " + strTaskName + " has no " + ipoType.Trim() + " named " + ipoName, null);
            }
            return ipo;
        }

        private List<XmlNode> IPONodes(string[] sections)
        {
            List<XmlNode> ipos = new List<XmlNode>();
            foreach (string section in sections)
            {
                // The indexer returns the first direct child element with that name; a task
                // without that section contributes nothing.
                XmlNode sectionNode = xmlTask.DocumentElement[section];
                if (sectionNode != null)
                {
                    // Text, comment and whitespace nodes are skipped; every element child counts
                    // as an IPO.
                    ipos.AddRange(sectionNode.ChildNodes.Cast<XmlNode>().Where(n => n.NodeType == XmlNodeType.Element));
                }
            }
            return ipos;
        }

        private XmlNode Section(string section)
        {
            XmlNode sectionNode = xmlTask.DocumentElement[section];
            if (sectionNode == null)
            {
                // A missing section is created as the last child of the task root.
                sectionNode = xmlTask.DocumentElement.AppendChild(xmlTask.CreateElement(section));
            }
            return sectionNode;
        }

        private XmlNode BlankIPO(string ipoType)
        {
            ipoType = ipoType.Trim();
            // The task name in the URL is strTaskName at the first fetch; later calls reuse the
            // cached node, even after a rename.
            if (!dicBlankIPOs.ContainsKey(ipoType))
            {
                XmlDocument xmlReply = new XmlDocument();
                xmlReply.LoadXml(CallService("http_func_get_blank_IPO/" + ipoType + "/" + strTaskName, null));
                CheckForErrorReply(xmlReply);
                // The first element child of the reply root is taken as the IPO.
                XmlNode ipo = xmlReply.DocumentElement.ChildNodes.Cast<XmlNode>().FirstOrDefault(n => n.NodeType == XmlNodeType.Element);
                if (ipo == null)
                {
                    throw new Exceptions.xmlConfigurationException("The SilentPrint service returned no " + ipoType, null);
                }
                dicBlankIPOs[ipoType] = ipo;
            }
            return dicBlankIPOs[ipoType];
        }

        /// <summary>
        /// The element names a kind of variable list holds each variable under
        /// </summary>
        private static string[] PathOf(string variableType)
        {
            // Match and trigger lists sit one level deeper, so filematches gives
            // filematches/filematch; any other kind is a single element named as given, such as
            // variables.
            switch (variableType)
            {
                case "filematches": return new string[] { "filematches", "filematch" };
                case "triggers": return new string[] { "triggers", "trigger" };
                default: return new string[] { variableType };
            }
        }

        /// <summary>
        /// Every list has name, value and type; matches and triggers also have logic and
        /// grouplogic.
        /// </summary>
        private static string[] Columns(string variableType)
        {
            if (variableType == "filematches" || variableType == "triggers")
            {
                return new string[] { "name", "value", "type", "logic", "grouplogic" };
            }
            return new string[] { "name", "value", "type" };
        }

        /// <summary>
        /// Walks the path one child name at a time, appending an element at each missing step, so
        /// after this call the whole path exists in the IPO's document.
        /// </summary>
        private XmlNode Container(XmlNode ipo, string[] path)
        {
            XmlNode node = ipo;
            foreach (string element in path)
            {
                XmlNode child = node[element];
                if (child == null)
                {
                    child = node.AppendChild(node.OwnerDocument.CreateElement(element));
                }
                node = child;
            }
            return node;
        }

        /// <summary>
        /// Read-only counterpart of Container: it returns null at the first missing step and leaves
        /// the document unchanged.
        /// </summary>
        private static XmlNode ContainerOrNull(XmlNode ipo, string[] path)
        {
            XmlNode node = ipo;
            foreach (string element in path)
            {
                node = node == null ? null : node[element];
            }
            return node;
        }

        /// <summary>
        /// Returns a separate list of the element children that have a name child; a null container
        /// gives an empty list.
        /// </summary>
        private static List<XmlNode> Variables(XmlNode container)
        {
            if (container == null)
            {
                return new List<XmlNode>();
            }
            return container.ChildNodes.Cast<XmlNode>().Where(n => n.NodeType == XmlNodeType.Element && n["name"] != null).ToList();
        }

        private static IEnumerable<XmlNode> AllVariables(XmlNode ipo)
        {
            // Every element at any depth below the IPO that has a name child, so unlike Variables
            // it spans all lists.
            return ipo.SelectNodes(".//*[name]").Cast<XmlNode>();
        }

        /// <summary>
        /// One row per variable, one column per name given; a value a variable lacks is empty
        /// </summary>
        private static XmlNode[,] ToRows(List<XmlNode> variables, string[] columns)
        {
            // Columns a variable has are its own live child nodes, so editing their text edits the
            // task. Placeholders for missing columns live in a scratch document and are never part
            // of the task.
            XmlDocument xmlRows = new XmlDocument();
            XmlNode[,] rows = new XmlNode[variables.Count, columns.Length];
            for (int i = 0; i < variables.Count; i++)
            {
                for (int j = 0; j < columns.Length; j++)
                {
                    rows[i, j] = variables[i][columns[j]] ?? xmlRows.CreateElement(columns[j]);
                }
            }
            return rows;
        }

        private void SetVariable(XmlNode container, string name, string value, string type, string logic, string groupLogic)
        {
            // Matched by name among the container's direct variables. An existing variable keeps
            // its type, logic and group logic, and only its value changes.
            XmlNode variable = Variables(container).FirstOrDefault(v => ChildText(v, "name") == name);
            if (variable == null)
            {
                // A missing type is taken from the name; for example, func_var_int_copies gives
                // INT.
                AddVariable(container, name, value, string.IsNullOrEmpty(type) ? TypeFromName(name) : type, logic, groupLogic);
                return;
            }
            SetChildText(variable, "value", value);
        }

        private void AddVariable(XmlNode container, string name, string value, string type, string logic, string groupLogic)
        {
            XmlNode variable = container.AppendChild(container.OwnerDocument.CreateElement("variable"));
            SetChildText(variable, "name", name);
            SetChildText(variable, "value", value);
            SetChildText(variable, "type", type);
            // logic and grouplogic are written only when logic is given; a null groupLogic is then
            // written as empty text.
            if (!string.IsNullOrEmpty(logic))
            {
                SetChildText(variable, "logic", logic);
                SetChildText(variable, "grouplogic", groupLogic);
            }
        }

        /// <summary>
        /// The variable type its name tells, as the service names its variables
        /// (func_var_bool_..., func_var_int_..., func_var_time ...)
        /// </summary>
        private static string TypeFromName(string name)
        {
            // Strips every func_var_, then decides by prefix or exact match. For example,
            // func_var_date_created gives DATE, func_var_file_limit gives INT through file_limit,
            // func_var_time gives TIME, and anything else gives STRING.
            string strName = name.Replace("func_var_", "");
            if (strName.StartsWith("bool")) return "BOOL";
            if (strName.StartsWith("int") || strName == "file_limit") return "INT";
            if (strName.StartsWith("duplex")) return "DUPLEX";
            if (strName == "enum_scale") return "SCALE";
            if (strName == "enum_orientation") return "ORIENTATION";
            if (strName == "day_of_week") return "DAYOFWEEK";
            if (strName == "time") return "TIME";
            if (strName.StartsWith("date")) return "DATE";
            return "STRING";
        }

        private static string ChildText(XmlNode node, string child)
        {
            // Reads the first child element with that name; a null node or a missing child gives
            // an empty string, never null.
            return (node == null || node[child] == null) ? "" : node[child].InnerText;
        }

        private static void SetChildText(XmlNode node, string child, string value)
        {
            // A missing child is created and appended last; null is stored as empty text.
            XmlNode childNode = node[child];
            if (childNode == null)
            {
                childNode = node.AppendChild(node.OwnerDocument.CreateElement(child));
            }
            childNode.InnerText = value ?? "";
        }

        private static void ReplaceInChild(XmlNode node, string child, string oldText, string newText)
        {
            // Plain case-sensitive substring replacement; an empty oldText or a missing child does
            // nothing.
            if (node[child] != null && !string.IsNullOrEmpty(oldText))
            {
                node[child].InnerText = node[child].InnerText.Replace(oldText, newText);
            }
        }

        private static void CheckForErrorReply(XmlDocument xmlReply)
        {
            XmlNode root = xmlReply.DocumentElement;
            // A reply is an error when its root is named error in any case, or when a message
            // element is its only child. The message text, or else the root's text, goes into the
            // exception.
            if (root.Name.ToLower() == "error" || (root["message"] != null && root.ChildNodes.Count == 1))
            {
                throw new Exceptions.WebResponseException(root["message"] != null ? root["message"].InnerText : root.InnerText);
            }
        }

        /// <summary>
        /// Sends the task to the service when every edit is to be saved at once
        /// </summary>
        private void Save(bool bSave)
        {
            // Nothing is sent unless both the instance and the call ask for it.
            if (!bUpdateService || !bSave)
            {
                return;
            }
            XmlDocument xmlReply = new XmlDocument();
            // The whole task XML is posted every time, not only the edit just made.
            xmlReply.LoadXml(CallService("http_func_config_set/" + strTaskName, ReturnXmlContent()));
            XmlNode result = xmlReply.DocumentElement["Task"];
            // Success is a Task child whose text is exactly Updated; anything else throws with the
            // reply's message when it has one.
            if (result == null || result.InnerText != "Updated")
            {
                XmlNode message = xmlReply.DocumentElement["message"];
                throw new Exceptions.UnsuccessfulTaskUpdateException(message != null ? message.InnerText : "An error occurred when updating " + strTaskName);
            }
        }

        /// <summary>
        /// One call to the service: a GET, or a POST of the data given
        /// </summary>
        private string CallService(string strFunction, string strPost)
        {
            // The function path is appended to the configured base address with no separator
            // added.
            string strURL = SPGlobalVariables.SPConfig["SPServiceIP"] + strFunction;
            SilentPrintTracer.Tracer.Trace("Making service call - " + strFunction);
            using (ExtendedWebClient client = new ExtendedWebClient())
            {
                client.Encoding = Encoding.UTF8;
                // Up to five attempts, numbered 0 to 4, with 500 ms between them; a busy root on
                // the fifth attempt throws ServerBusyException. A reply that is not XML throws
                // from LoadXml.
                for (int nRetries = 0; ; nRetries++)
                {
                    // A non-null strPost, even an empty one, makes the request a POST of that
                    // string; null makes a GET.
                    string strResponse = strPost == null ? client.DownloadString(strURL) : client.UploadString(strURL, strPost);
                    XmlDocument xmlReply = new XmlDocument();
                    xmlReply.LoadXml(strResponse);
                    if (xmlReply.DocumentElement.Name.ToLower() != "busy")
                    {
                        return strResponse;
                    }
                    if (nRetries >= 4)
                    {
                        throw new Exceptions.ServerBusyException("The SilentPrint service is currently too busy to process the request. Please try again.");
                    }
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        #endregion
    }
}
