/*
 * Holds the typed references through which the page's server code reaches the controls declared in
 * its markup, plus two shared list-item predicates. Each protected field is filled by the ASP.NET
 * page class compiled from the markup while it builds the control tree, which pairs the field with
 * the control whose ID has the same name. The fields are therefore null before that happens, and a
 * field with no matching control stays null. The controls include several UpdatePanel regions and
 * Timer controls, which depend on the page's ScriptManager for partial-page postbacks, and many
 * HiddenField controls whose values travel with each postback. The two static predicates belong to
 * the type rather than to a page, so every request shares them.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.Win32;

using SilentPrintLicence;
using SilentPrintConfiguration;
using System.Net.NetworkInformation;

namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// The fields are protected rather than private because the page class generated from the
        /// markup derives from this class and has to assign them. Renaming a field without renaming
        /// the control ID, or the other way round, breaks that pairing. The field's type must also
        /// fit the control declared under that ID.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        /// <summary>
        /// Partial-page rendering for the UpdatePanel and Timer controls below needs a
        /// ScriptManager on the page, and ASP.NET allows only one per page. Without it those
        /// controls cannot perform asynchronous postbacks, and a second one is an error.
        /// </summary>
        protected System.Web.UI.ScriptManager ScriptManager1;
        /// <summary>
        /// Controls inside an UpdatePanel are re-rendered on an asynchronous postback without
        /// reloading the whole page. Changes that server code makes during such a postback to
        /// controls outside the panels being refreshed are not sent back to the browser, so a
        /// control must sit in a refreshed panel for its new state to show.
        /// </summary>
        protected System.Web.UI.UpdatePanel HeaderUpdatePanel;
        protected System.Web.UI.WebControls.ImageButton btnHome;
        protected System.Web.UI.WebControls.ImageButton btnUserAccount;
        protected System.Web.UI.WebControls.ImageButton btnDownloads;
        protected System.Web.UI.WebControls.ImageButton btnSupport;
        protected System.Web.UI.WebControls.ImageButton btnKnowledge;
        protected System.Web.UI.WebControls.ImageButton btnHelp;
        protected System.Web.UI.HtmlControls.HtmlGenericControl sidebar_left;
        protected System.Web.UI.WebControls.ImageButton btnStartProcessing;
        protected System.Web.UI.WebControls.ImageButton btnStopProcessing;
        protected System.Web.UI.WebControls.ImageButton btnCreateTask;
        protected System.Web.UI.WebControls.ImageButton btnBatchJobs;
        protected System.Web.UI.WebControls.ImageButton btnViewLogs;
        protected System.Web.UI.WebControls.ImageButton btnPreferences;
        protected System.Web.UI.WebControls.ImageButton btnLicence;
        protected System.Web.UI.WebControls.ImageButton btnReturnVersion;
        protected System.Web.UI.UpdatePanel contentPanel;
        /// <summary>
        /// While enabled, a Timer posts back to the server each time its interval elapses and
        /// raises its Tick event. When the Timer is inside an UpdatePanel or is a trigger for one,
        /// that postback is asynchronous and only the affected panel is redrawn.
        /// </summary>
        protected System.Web.UI.Timer resultsTimer;
        protected System.Web.UI.HtmlControls.HtmlGenericControl container;
        protected System.Web.UI.HtmlControls.HtmlGenericControl responseDiv;
        protected System.Web.UI.WebControls.Label lblTableHeaderText;
        protected System.Web.UI.WebControls.Label lblResponse;
        /// <summary>
        /// Rows and cells added to a Table in server code are not kept in view state. They vanish
        /// on the next postback unless they are built again during that request. The same holds for
        /// the other Table fields below.
        /// </summary>
        protected System.Web.UI.WebControls.Table listTable;
        protected System.Web.UI.WebControls.Panel logFormPanel;
        protected System.Web.UI.WebControls.DropDownList ddLogTasks;
        protected System.Web.UI.WebControls.ListBox lstLogInputs;
        protected System.Web.UI.WebControls.ListBox lstLogOutputs;
        protected System.Web.UI.WebControls.ListBox lstServiceLogLevel;
        protected System.Web.UI.WebControls.TextBox txtLogAmountLines;
        protected System.Web.UI.WebControls.Button btnRunSearch;
        protected System.Web.UI.WebControls.Button btnClearSearch;
        protected System.Web.UI.WebControls.Label lblLogValidateError;
        protected System.Web.UI.WebControls.HyperLink hrefOpenLog;
        protected System.Web.UI.WebControls.Button btnViewWebsiteLogs;
        protected System.Web.UI.WebControls.Button btnViewSystemTrayLogs;
        protected System.Web.UI.WebControls.Panel editTaskPanel;
        protected System.Web.UI.WebControls.DropDownList ddEditTaskList;
        protected System.Web.UI.WebControls.Button btnEditTaskStartStopTask;
        protected System.Web.UI.WebControls.Panel newTaskPanel;
        protected System.Web.UI.WebControls.Label lblNewTaskHeaderText;
        protected System.Web.UI.WebControls.TextBox txtTaskName;
        protected System.Web.UI.WebControls.CheckBox chkStartTaskOnCreate;
        protected System.Web.UI.WebControls.Panel pnlInputOptions;
        protected System.Web.UI.WebControls.TextBox txtInputName;
        protected System.Web.UI.WebControls.Button btnBrowseInputFolder;
        protected System.Web.UI.WebControls.CheckBox chkInputSubFolders;
        protected System.Web.UI.WebControls.DropDownList ddNewTaskInputOrder;
        protected System.Web.UI.WebControls.Button btnShowFileTypes;
        protected System.Web.UI.WebControls.CheckBoxList chkLstFileMaskInput;
        protected System.Web.UI.WebControls.Button btnSelectAllFileTypes;
        protected System.Web.UI.WebControls.Button btnDeSelectAllFileTypes;
        /// <summary>
        /// A HiddenField's Value is written into the page and returned with each postback, which
        /// lets it carry state between client script and server code across requests. The value is
        /// always a string, so any number or list stored in it has to be formatted when written and
        /// parsed again when read.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hidFileTypes;
        protected System.Web.UI.WebControls.Label lblFileTypeInstructions;
        protected System.Web.UI.WebControls.Button btnTaskTriggers;
        protected System.Web.UI.WebControls.Image pctTriggerStatus;
        protected System.Web.UI.WebControls.Panel pnlTaskTriggerSettings;
        protected System.Web.UI.WebControls.DropDownList ddTriggerChoice;
        protected System.Web.UI.WebControls.Button btnClearTriggers;
        protected System.Web.UI.WebControls.Panel pnlDayTimeTrigger;
        protected System.Web.UI.HtmlControls.HtmlTableRow trTimeOfDay;
        protected System.Web.UI.WebControls.Button down;
        protected System.Web.UI.WebControls.Label triggerHour;
        protected System.Web.UI.WebControls.Label triggerMinute;
        protected System.Web.UI.WebControls.Button UpButton;
        protected System.Web.UI.WebControls.HiddenField hidTriggerHour;
        protected System.Web.UI.HtmlControls.HtmlTableRow trDayOfWeek;
        protected System.Web.UI.WebControls.DropDownList ddDayOfWeek;
        protected System.Web.UI.WebControls.Panel pnlFileCountTrigger;
        protected System.Web.UI.WebControls.TextBox txtNumberOfFiles;
        protected System.Web.UI.WebControls.Panel pnlFileNameTrigger;
        protected System.Web.UI.WebControls.TextBox txtFileTrigger;
        protected System.Web.UI.WebControls.HiddenField hidResultsFileID;
        protected System.Web.UI.WebControls.Panel printerListPanel;
        protected System.Web.UI.WebControls.DropDownList ddPrinterList;
        protected System.Web.UI.WebControls.Panel printerOptionsPanel;
        protected System.Web.UI.HtmlControls.HtmlTableRow trPrintToFile;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdPrintToFile;
        protected System.Web.UI.WebControls.Label lblPrintToFile;
        protected System.Web.UI.WebControls.CheckBox chkPrintToFile;
        protected System.Web.UI.HtmlControls.HtmlTableRow trPrintToFileOutputPath;
        protected System.Web.UI.WebControls.Label lblOutputFolderPath;
        protected System.Web.UI.WebControls.TextBox txtPrintToFilePath;
        protected System.Web.UI.WebControls.Button btnBrowsePrintToFile;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowOverwrite;
        protected System.Web.UI.WebControls.CheckBox chkOverwrite;
        protected System.Web.UI.HtmlControls.HtmlTableRow trPrintToFileOutputExtension;
        protected System.Web.UI.WebControls.Label lblExtension;
        protected System.Web.UI.WebControls.TextBox txtPrintToFileExtension;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowDuplex;
        protected System.Web.UI.WebControls.DropDownList ddDuplexOptions;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowScale;
        protected System.Web.UI.WebControls.DropDownList ddScaleImage;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowOrientation;
        protected System.Web.UI.WebControls.DropDownList ddOrientation;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowCopies;
        protected System.Web.UI.WebControls.TextBox txtCopies;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowPaperSources;
        protected System.Web.UI.WebControls.DropDownList ddPaperSources;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowPaperSize;
        protected System.Web.UI.WebControls.DropDownList ddPaperSizes;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowBatchSheet;
        protected System.Web.UI.WebControls.CheckBox chkPrintBatchSummary;
        protected System.Web.UI.WebControls.Panel postProcessPanel;
        protected System.Web.UI.WebControls.DropDownList ddPostProcessAction;
        protected System.Web.UI.WebControls.Panel outputFolderPanel;
        protected System.Web.UI.WebControls.TextBox txtArchiveName;
        protected System.Web.UI.WebControls.Button btnBrowseOutputFolder;
        protected System.Web.UI.WebControls.Panel outputFolderOptions;
        protected System.Web.UI.WebControls.CheckBox chkOverwriteOutput;
        protected System.Web.UI.WebControls.Panel failedFolderPanel;
        protected System.Web.UI.WebControls.TextBox txtFailedFolder;
        protected System.Web.UI.WebControls.Button btnBrowseFailedFolder;
        protected System.Web.UI.WebControls.Panel failedFolderOptions;
        protected System.Web.UI.WebControls.CheckBox chkOverwriteFailed;
        protected System.Web.UI.WebControls.Button btnSaveNewTask;
        protected System.Web.UI.WebControls.Button btnClearNewTask;
        protected System.Web.UI.WebControls.Button hidBtnHidePrinterOptions;
        protected System.Web.UI.WebControls.Button hidBtnHideTriggerOptions;
        protected System.Web.UI.WebControls.Button hidBtnShowTriggerOptions;
        protected System.Web.UI.WebControls.Panel BatchJobPanel;
        protected System.Web.UI.WebControls.DropDownList ddSavedBatchJobs;
        protected System.Web.UI.WebControls.Button btnNewBatchJob;
        protected System.Web.UI.WebControls.HiddenField hidNewBatchJob;
        protected System.Web.UI.WebControls.Panel pnlBatchJobDetails;
        protected System.Web.UI.HtmlControls.HtmlTable tblNewBatchJob;
        protected System.Web.UI.WebControls.TextBox txtNewBatchJobName;
        protected System.Web.UI.WebControls.Table BatchJobTable;
        protected System.Web.UI.WebControls.Panel pnlOrderBatchFiles;
        protected System.Web.UI.WebControls.DropDownList ddBatchOrderBy;
        protected System.Web.UI.WebControls.Panel pnlTaskAndOptionPanel;
        protected System.Web.UI.HtmlControls.HtmlTable BatchPrinterTable;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdBtchPrint;
        protected System.Web.UI.WebControls.DropDownList ddBatchTaskList;
        protected System.Web.UI.WebControls.CheckBox chkDeleteFiles;
        protected System.Web.UI.WebControls.CheckBox chkDeleteJob;
        protected System.Web.UI.WebControls.DropDownList ddBatchTaskInputList;
        protected System.Web.UI.WebControls.Button btnBatchBrowse;
        protected System.Web.UI.WebControls.Button btnSaveBatchJob;
        protected System.Web.UI.WebControls.Button btnDeleteBatchJob;
        protected System.Web.UI.WebControls.Button btnProcessBatchJob;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdSpacer;
        protected System.Web.UI.WebControls.Button btnCancelBatchJob;
        /// <summary>
        /// Each enabled Timer posts back on its own schedule, so several can fire while a user
        /// postback is also under way. By default, when a new asynchronous postback starts while an
        /// earlier one is still pending, the client abandons the earlier one. A tick or a click can
        /// therefore be lost to another postback that follows closely.
        /// </summary>
        protected System.Web.UI.Timer tmrBatchJob;
        protected System.Web.UI.WebControls.HiddenField hidBatchFileList;
        protected System.Web.UI.WebControls.HiddenField hidBatchFileListOriginal;
        protected System.Web.UI.WebControls.Button btnUpdateBatchPanel;
        protected System.Web.UI.WebControls.Button btnHidFinishBatchProcess;
        protected System.Web.UI.WebControls.Panel taskDetailedStatusPanel;
        protected System.Web.UI.HtmlControls.HtmlGenericControl h1TaskStatus;
        protected System.Web.UI.WebControls.ListBox lstTaskList;
        protected System.Web.UI.WebControls.Panel DetailTaskStatusPanel;
        protected System.Web.UI.WebControls.Table tblDetailTaskSummary;
        protected System.Web.UI.WebControls.Panel tblDetailTaskStatusPanel;
        protected System.Web.UI.WebControls.Table tblDetailTaskStatus;
        protected System.Web.UI.WebControls.Button btnHidtblDetailTaskStatusPanel;
        protected System.Web.UI.Timer taskDetailTimer;
        protected System.Web.UI.WebControls.HiddenField hidFullDetails;
        protected System.Web.UI.WebControls.HiddenField hidDetailedTaskInfoLastUsed;
        protected System.Web.UI.WebControls.Panel preferencesPanel;
        protected System.Web.UI.WebControls.DropDownList ddFonts;
        protected System.Web.UI.WebControls.DropDownList ddFontSizes;
        protected System.Web.UI.WebControls.DropDownList ddFontColours;
        protected System.Web.UI.WebControls.TextBox txtTopTxtFileMargin;
        protected System.Web.UI.WebControls.Label lblErrorTopTxtFileMargin;
        protected System.Web.UI.WebControls.TextBox txtBottomTxtFileMargin;
        protected System.Web.UI.WebControls.Label lblErrorBottomTxtFileMargin;
        protected System.Web.UI.WebControls.TextBox txtLeftTxtFileMargin;
        protected System.Web.UI.WebControls.Label lblErrorLeftTxtFileMargin;
        protected System.Web.UI.WebControls.TextBox txtRightTxtFileMargin;
        protected System.Web.UI.WebControls.Label lblErrorRightTxtFileMargin;
        protected System.Web.UI.WebControls.Button btnSaveTxtFilePreferences;
        protected System.Web.UI.WebControls.DropDownList ddLogTracing;
        protected System.Web.UI.WebControls.HiddenField hidTraceLevel;
        protected System.Web.UI.WebControls.DropDownList ddServiceTaskLogTracing;
        protected System.Web.UI.WebControls.CheckBox chkAutoStart;
        protected System.Web.UI.WebControls.Panel advEditorPanel;
        protected System.Web.UI.WebControls.Button btnAdvEditorCreateNewTask;
        protected System.Web.UI.WebControls.Panel pnlAdvEditorNewTaskName;
        protected System.Web.UI.WebControls.TextBox txtAdvEditorNewTaskname;
        protected System.Web.UI.WebControls.Button btnAdvEditorSubmitNewTaskName;
        protected System.Web.UI.WebControls.Label lblAdvEditorNewTaskError;
        protected System.Web.UI.WebControls.Button btnAdvEditorEditTask;
        protected System.Web.UI.WebControls.DropDownList ddAdvEditorTaskList;
        protected System.Web.UI.WebControls.Panel advEditorTaskDetailsPanel;
        protected System.Web.UI.HtmlControls.HtmlTable tblAdvEditorTaskDetails;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdAdvEditorTaskTree;
        protected System.Web.UI.WebControls.Panel advEditorTaskTreePanel;
        /// <summary>
        /// Unlike a Table, a TreeView keeps nodes added in server code in view state, so they
        /// survive postbacks without being rebuilt. Adding the same nodes again on every request
        /// would create duplicates.
        /// </summary>
        protected System.Web.UI.WebControls.TreeView TaskTreeView;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdAdvEditorTaskInfo;
        protected System.Web.UI.WebControls.Panel advEditorTaskInfoPanel;
        protected System.Web.UI.WebControls.TextBox txtAdvEditorTaskName;
        protected System.Web.UI.WebControls.CheckBox chkAdvEditorDisableTask;
        protected System.Web.UI.WebControls.Button btnAdvEditorCloneTask;
        protected System.Web.UI.WebControls.Button btnAdvEditorDeleteTask;
        protected System.Web.UI.WebControls.Button btnAdvEditorNewInput;
        protected System.Web.UI.WebControls.Button btnAdvEditorNewProcess;
        protected System.Web.UI.WebControls.Button btnAdvEditorNewOutput;
        protected System.Web.UI.WebControls.Panel pnlEditorTaskInfo;
        protected System.Web.UI.HtmlControls.HtmlGenericControl advEditorTaskInfoDiv;
        protected System.Web.UI.WebControls.DropDownList ddAdvEditorIPOType;
        protected System.Web.UI.WebControls.TextBox txtAdvEditorIPOName;
        protected System.Web.UI.WebControls.Button btnAdvEditorCloneIPO;
        protected System.Web.UI.WebControls.TextBox txtAdvEditorIPOProcessFolder;
        protected System.Web.UI.WebControls.Button btnAdvEditorBrowseIPOProcessFolder;
        protected System.Web.UI.WebControls.TextBox txtAdvEditorIPOSource;
        protected System.Web.UI.WebControls.DropDownList ddAdvEditorIPOSource;
        protected System.Web.UI.WebControls.Button btnAdvEditorBrowseIPOSourceFolder;
        protected System.Web.UI.WebControls.CheckBox chkAdvEditorForceBatchOrder;
        protected System.Web.UI.WebControls.CheckBox chkAdvEditorReserved;
        protected System.Web.UI.HtmlControls.HtmlTable tblVariableButtons;
        protected System.Web.UI.WebControls.Button btnFileMatchVariables;
        protected System.Web.UI.WebControls.Button btnTriggerVariables;
        protected System.Web.UI.WebControls.Button btnProcessingVariables;
        protected System.Web.UI.WebControls.Button btnAppliedVariables;
        protected System.Web.UI.WebControls.Panel pnlAdvEditorVariablesPanel;
        protected System.Web.UI.HtmlControls.HtmlGenericControl NoVariableToList;
        protected System.Web.UI.WebControls.Label lblNoVariableToList;
        protected System.Web.UI.WebControls.Button btnAdvEditorNewVariable;
        protected System.Web.UI.WebControls.Button btnAdvEditorDeleteVariable;
        protected System.Web.UI.WebControls.Table tblVariables;
        protected System.Web.UI.WebControls.HiddenField hidVaribleRowSelected;
        protected System.Web.UI.WebControls.HiddenField hidVariableInformation;
        protected System.Web.UI.WebControls.HiddenField hidActiveVariableType;
        protected System.Web.UI.WebControls.Button btnHidUpdateVariableInformation;
        protected System.Web.UI.WebControls.Button btnAdvEditorResetToDefault;
        protected System.Web.UI.WebControls.Button btnAdvEditorDeleteIPO;
        protected System.Web.UI.WebControls.Panel EnterpriseAdvertPanel;
        protected System.Web.UI.WebControls.Button btnReturnToSP;
        protected System.Web.UI.WebControls.Button btnShowUpgrades;
        protected System.Web.UI.WebControls.Panel LicencePanel;
        protected System.Web.UI.UpdatePanel LicenceUpdatePanel;
        protected System.Web.UI.WebControls.Label lblLicenceStatusDescription;
        protected System.Web.UI.WebControls.Label lblLicenceStatusAdditionalInfo;
        protected System.Web.UI.WebControls.Label lblLicenceErrorMessage;
        protected System.Web.UI.WebControls.Label lblLicenceExpiry;
        protected System.Web.UI.WebControls.Label lblLicenceExpiryAlert;
        protected System.Web.UI.WebControls.TextBox txtUserName;
        protected System.Web.UI.WebControls.TextBox txtUserPassword;
        protected System.Web.UI.UpdatePanel ActivateDeactivateUpdatePanel;
        protected System.Web.UI.WebControls.Button btnActivateDeactivate;
        protected System.Web.UI.WebControls.HiddenField hidLicenceActivate;
        protected System.Web.UI.HtmlControls.HtmlGenericControl LicOffline;
        protected System.Web.UI.WebControls.Button btnSaveLicenceToFile;
        protected System.Web.UI.WebControls.Button btnImportLicenceFile;
        protected System.Web.UI.WebControls.HiddenField hidFade;
        protected System.Web.UI.WebControls.HiddenField hidSlide;
        protected System.Web.UI.WebControls.HiddenField hidSlideTrigger;
        protected System.Web.UI.UpdatePanel panel_status_update;
        protected System.Web.UI.WebControls.Label lblComputerName;
        protected System.Web.UI.WebControls.Label lblLicenceStatus;
        protected System.Web.UI.UpdatePanel taskStatusPanel;
        protected System.Web.UI.WebControls.Button btnStartService;
        protected System.Web.UI.WebControls.Button btnStopService;
        protected System.Web.UI.WebControls.Image pctServiceStatus;
        protected System.Web.UI.WebControls.Label lblServiceStatus;
        protected System.Web.UI.HtmlControls.HtmlGenericControl task_box;
        protected System.Web.UI.WebControls.Table taskTable;
        protected System.Web.UI.WebControls.ImageButton btnStartStopTask;
        protected System.Web.UI.WebControls.ImageButton btnTaskStatus;
        protected System.Web.UI.WebControls.ImageButton hidbtnTaskStatus;
        protected System.Web.UI.WebControls.ImageButton btnEditTask;
        protected System.Web.UI.WebControls.ImageButton btnAdvancedEditing;
        protected System.Web.UI.WebControls.ImageButton btnDeleteTask;
        protected System.Web.UI.WebControls.ImageButton btnAddTask;
        protected System.Web.UI.WebControls.HiddenField hidTaskStatusClicked;
        protected System.Web.UI.WebControls.HiddenField hidTimerTicker;
        /// <summary>
        /// The Tick handler runs on a full server request each time, so work done there repeats at
        /// every interval for as long as the timer stays enabled and the page is open.
        /// </summary>
        protected System.Web.UI.Timer taskStatusTimer;
        protected System.Web.UI.UpdatePanel serviceStatusPanel;
        protected System.Web.UI.WebControls.Panel pnlServiceStatus;
        protected System.Web.UI.WebControls.Label lblToolTip;
        protected System.Web.UI.WebControls.ImageButton btnRefresh;
        protected System.Web.UI.WebControls.Label lblAlertMessage;
        protected System.Web.UI.WebControls.Label lblConfirmMessage;
        protected System.Web.UI.WebControls.HiddenField hidConfirmType;
        protected System.Web.UI.WebControls.HiddenField hidConfirmValue;
        protected System.Web.UI.WebControls.HiddenField hidTaskName;
        protected System.Web.UI.WebControls.Button btnHiddenStartStopTask;
        protected System.Web.UI.WebControls.Button btnSlide;
        protected System.Web.UI.WebControls.Button btnFade;

        /// <summary>
        /// Static fields hold one value per application domain, shared by every page instance,
        /// every request and every thread serving those requests. A delegate assigned here remains
        /// after the request that set it has ended and is used by all later requests. It must
        /// therefore not capture controls or other state of one particular page.
        /// </summary>
        private static Func<ListItem, bool> listItemPredicateOne;
        /// <summary>
        /// Writing a delegate reference is atomic in .NET. If two requests assign this field at the
        /// same time, it ends up holding one whole delegate or the other, never a torn value. Which
        /// of the two remains depends on timing.
        /// </summary>
        private static Func<ListItem, bool> listItemPredicateTwo;
    }
}
