<%@ Page Language="C#" AutoEventWireup="true" Async="true" EnableEventValidation="false" Inherits="SilentPrintWebClient.Default" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <title>SilentPrint</title>
    <script type="text/javascript" src="Scripts/jquery.min.js"></script>
    <script type="text/javascript" src="Scripts/page.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="HeaderUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
          <asp:ImageButton ID="btnHome" runat="server" OnClick="btnHome_Click" ImageUrl="~/Images/blank.png" AlternateText="Home" /><label for="btnHome">Home</label>
          <asp:ImageButton ID="btnUserAccount" runat="server" OnClick="btnUserAccount_Click" ImageUrl="~/Images/blank.png" AlternateText="Account" /><label for="btnUserAccount">Account</label>
          <asp:ImageButton ID="btnDownloads" runat="server" OnClick="btnDownloads_Click" ImageUrl="~/Images/blank.png" AlternateText="Downloads" /><label for="btnDownloads">Downloads</label>
          <asp:ImageButton ID="btnSupport" runat="server" OnClick="btnSupport_Click" ImageUrl="~/Images/blank.png" AlternateText="Support" /><label for="btnSupport">Support</label>
          <asp:ImageButton ID="btnKnowledge" runat="server" OnClick="btnKnowledge_Click" ImageUrl="~/Images/blank.png" AlternateText="Knowledge" /><label for="btnKnowledge">Knowledge</label>
          <asp:ImageButton ID="btnHelp" runat="server" OnClick="btnHelp_Click" ImageUrl="~/Images/blank.png" AlternateText="Help" /><label for="btnHelp">Help</label>
        </ContentTemplate></asp:UpdatePanel>
        <div id="sidebar_left" runat="server">
          <asp:ImageButton ID="btnStartProcessing" runat="server" OnClick="btnStartProcessing_Click" ImageUrl="~/Images/blank.png" AlternateText="Start all" /><label for="btnStartProcessing">Start all</label>
          <asp:ImageButton ID="btnStopProcessing" runat="server" OnClick="btnStopProcessing_Click" ImageUrl="~/Images/blank.png" AlternateText="Stop all" /><label for="btnStopProcessing">Stop all</label>
          <asp:ImageButton ID="btnCreateTask" runat="server" OnClick="btnCreateTask_Click" ImageUrl="~/Images/blank.png" AlternateText="Create task" /><label for="btnCreateTask">Create task</label>
          <asp:ImageButton ID="btnBatchJobs" runat="server" OnClick="btnBatchJobs_Click" ImageUrl="~/Images/blank.png" AlternateText="Batch jobs" /><label for="btnBatchJobs">Batch jobs</label>
          <asp:ImageButton ID="btnViewLogs" runat="server" OnClick="btnViewLogs_Click" ImageUrl="~/Images/blank.png" AlternateText="Logs" /><label for="btnViewLogs">Logs</label>
          <asp:ImageButton ID="btnPreferences" runat="server" OnClick="btnPreferences_Click" ImageUrl="~/Images/blank.png" AlternateText="Preferences" /><label for="btnPreferences">Preferences</label>
          <asp:ImageButton ID="btnLicence" runat="server" OnClick="btnLicence_Click" ImageUrl="~/Images/blank.png" AlternateText="Licence" /><label for="btnLicence">Licence</label>
          <asp:ImageButton ID="btnReturnVersion" runat="server" OnClick="btnReturnVersion_Click" ImageUrl="~/Images/blank.png" AlternateText="About" /><label for="btnReturnVersion">About</label>
        </div>
        <asp:UpdatePanel ID="contentPanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
          <asp:Timer ID="resultsTimer" runat="server" OnTick="resultsTimer_Tick" Interval="1000" Enabled="false" />
          <div id="container" runat="server">
            <div id="responseDiv" runat="server">
              <asp:Label ID="lblTableHeaderText" runat="server" Visible="false" />
              <asp:Label ID="lblResponse" runat="server" />
              <asp:Table ID="listTable" runat="server" Visible="false" />
            </div>
          </div>
          <asp:Panel ID="logFormPanel" runat="server" Visible="false">
            <span>Log Tasks</span> <asp:DropDownList ID="ddLogTasks" runat="server" OnSelectedIndexChanged="ddLogTasks_SelectedIndexChanged" AutoPostBack="true"></asp:DropDownList>
            <span>Log Inputs</span> <asp:ListBox ID="lstLogInputs" runat="server" SelectionMode="Multiple"></asp:ListBox>
            <span>Log Outputs</span> <asp:ListBox ID="lstLogOutputs" runat="server" SelectionMode="Multiple"></asp:ListBox>
            <span>Service Log Level</span> <asp:ListBox ID="lstServiceLogLevel" runat="server" SelectionMode="Multiple"><asp:ListItem Text="TRIVIAL" Value="TRIVIAL" /><asp:ListItem Text="INFORMATION" Value="INFORMATION" /><asp:ListItem Text="IMPORTANT" Value="IMPORTANT" /><asp:ListItem Text="WARNING" Value="WARNING" /><asp:ListItem Text="ERROR" Value="ERROR" /><asp:ListItem Text="DEVELOPMENT" Value="DEVELOPMENT" /></asp:ListBox>
            <span>Log Amount Lines</span> <asp:TextBox ID="txtLogAmountLines" runat="server" />
            <asp:Button ID="btnRunSearch" runat="server" OnClick="btnRunSearch_Click" Text="Run Search" />
            <asp:Button ID="btnClearSearch" runat="server" OnClick="btnClearSearch_Click" Text="Clear Search" />
            <asp:Label ID="lblLogValidateError" runat="server" />
            <asp:HyperLink ID="hrefOpenLog" runat="server" />
            <asp:Button ID="btnViewWebsiteLogs" runat="server" OnClick="btnViewWebsiteLogs_Click" Text="View Website Logs" />
            <asp:Button ID="btnViewSystemTrayLogs" runat="server" OnClick="btnViewSystemTrayLogs_Click" Text="View System Tray Logs" />
          </asp:Panel>
          <asp:Panel ID="editTaskPanel" runat="server" Visible="false">
            <span>Edit Task List</span> <asp:DropDownList ID="ddEditTaskList" runat="server" OnSelectedIndexChanged="ddEditTaskList_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="Please select Task" Value="Please select Task" /></asp:DropDownList>
            <asp:Button ID="btnEditTaskStartStopTask" runat="server" OnClick="btnEditTaskStartStopTask_Click" Text="Edit Task Start Stop Task" />
          </asp:Panel>
          <asp:Panel ID="newTaskPanel" runat="server" Visible="false">
            <asp:Label ID="lblNewTaskHeaderText" runat="server" />
            <span>Task Name</span> <asp:TextBox ID="txtTaskName" runat="server" />
            <asp:CheckBox ID="chkStartTaskOnCreate" runat="server" Text="Start Task On Create" />
            <asp:Panel ID="pnlInputOptions" runat="server">
              <span>Input Name</span> <asp:TextBox ID="txtInputName" runat="server" />
              <asp:Button ID="btnBrowseInputFolder" runat="server" OnClick="btnBrowseInputFolder_Click" Text="Browse Input Folder" />
              <asp:CheckBox ID="chkInputSubFolders" runat="server" OnCheckedChanged="chkInputSubFolders_CheckedChanged" AutoPostBack="true" Text="Input Sub Folders" />
              <span>New Task Input Order</span> <asp:DropDownList ID="ddNewTaskInputOrder" runat="server" OnSelectedIndexChanged="ddNewTaskInputOrder_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="Default" Value="Default" /><asp:ListItem Text="File Name (A-Z)" Value="File Name (A-Z)" /><asp:ListItem Text="File Name (Z-A)" Value="File Name (Z-A)" /><asp:ListItem Text="Date Modified (Oldest First)" Value="Date Modified (Oldest First)" /><asp:ListItem Text="Date Modified (Newest First)" Value="Date Modified (Newest First)" /><asp:ListItem Text="File Size (Smallest First)" Value="File Size (Smallest First)" /><asp:ListItem Text="File Size (Largest First)" Value="File Size (Largest First)" /><asp:ListItem Text="File Type (A-Z)" Value="File Type (A-Z)" /><asp:ListItem Text="File Type (Z-A)" Value="File Type (Z-A)" /></asp:DropDownList>
              <asp:Button ID="btnShowFileTypes" runat="server" OnClick="btnShowFileTypes_Click" Text="Show File Types" />
              <asp:CheckBoxList ID="chkLstFileMaskInput" runat="server" OnSelectedIndexChanged="chkLstFileMaskInput_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="txt" Value="txt" /><asp:ListItem Text="jpg" Value="jpg" /><asp:ListItem Text="jpeg" Value="jpeg" /><asp:ListItem Text="png" Value="png" /><asp:ListItem Text="gif" Value="gif" /><asp:ListItem Text="tif" Value="tif" /><asp:ListItem Text="tiff" Value="tiff" /><asp:ListItem Text="bmp" Value="bmp" /><asp:ListItem Text="pdf" Value="pdf" /><asp:ListItem Text="doc" Value="doc" /><asp:ListItem Text="rtf" Value="rtf" /><asp:ListItem Text="docx" Value="docx" /><asp:ListItem Text="odt" Value="odt" /><asp:ListItem Text="htm" Value="htm" /><asp:ListItem Text="html" Value="html" /><asp:ListItem Text="xhtml" Value="xhtml" /><asp:ListItem Text="msg" Value="msg" /><asp:ListItem Text="ppt" Value="ppt" /><asp:ListItem Text="pptx" Value="pptx" /><asp:ListItem Text="odp" Value="odp" /><asp:ListItem Text="xls" Value="xls" /><asp:ListItem Text="xlsx" Value="xlsx" /><asp:ListItem Text="ods" Value="ods" /><asp:ListItem Text="pst" Value="pst" /><asp:ListItem Text="zip" Value="zip" /><asp:ListItem Text="job" Value="job" /></asp:CheckBoxList>
              <asp:Button ID="btnSelectAllFileTypes" runat="server" OnClick="btnSelectAllFileTypes_Click" Text="Select All File Types" />
              <asp:Button ID="btnDeSelectAllFileTypes" runat="server" OnClick="btnDeSelectAllFileTypes_Click" Text="De Select All File Types" />
              <asp:HiddenField ID="hidFileTypes" runat="server" />
              <asp:Label ID="lblFileTypeInstructions" runat="server" />
            </asp:Panel>
            <asp:Button ID="btnTaskTriggers" runat="server" OnClick="btnTaskTriggers_Click" Text="Task Triggers" />
            <asp:Image ID="pctTriggerStatus" runat="server" ImageUrl="~/Images/blank.png" />
            <asp:Panel ID="pnlTaskTriggerSettings" runat="server" Visible="false">
              <span>Trigger Choice</span> <asp:DropDownList ID="ddTriggerChoice" runat="server" OnPreRender="ddTriggerChoice_PreRender" OnSelectedIndexChanged="ddTriggerChoice_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="None" Value="None" /><asp:ListItem Text="Day" Value="Day" /><asp:ListItem Text="Time" Value="Time" /><asp:ListItem Text="Day / Time" Value="Day / Time" /><asp:ListItem Text="File Count" Value="File Count" /><asp:ListItem Text="File Name" Value="File Name" /></asp:DropDownList>
              <asp:Button ID="btnClearTriggers" runat="server" OnClick="btnClearTriggers_Click" Text="Clear Triggers" />
              <asp:Panel ID="pnlDayTimeTrigger" runat="server">
                <table runat="server">
                <tr id="trTimeOfDay" runat="server">
                <td>
                <asp:Button ID="down" runat="server" OnClick="down_Click" Text="down" />
                <asp:Label ID="triggerHour" runat="server" />
                <asp:Label ID="triggerMinute" runat="server" />
                <asp:Button ID="UpButton" runat="server" OnClick="up_Click" Text="Up Button" />
                <asp:HiddenField ID="hidTriggerHour" runat="server" />
                </td>
                </tr>
                <tr id="trDayOfWeek" runat="server">
                <td>
                <span>Day Of Week</span> <asp:DropDownList ID="ddDayOfWeek" runat="server" OnSelectedIndexChanged="ddDayOfWeek_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="Sunday" Value="Sunday" /><asp:ListItem Text="Monday" Value="Monday" /><asp:ListItem Text="Tuesday" Value="Tuesday" /><asp:ListItem Text="Wednesday" Value="Wednesday" /><asp:ListItem Text="Thursday" Value="Thursday" /><asp:ListItem Text="Friday" Value="Friday" /><asp:ListItem Text="Saturday" Value="Saturday" /></asp:DropDownList>
                </td>
                </tr>
                </table>
              </asp:Panel>
              <asp:Panel ID="pnlFileCountTrigger" runat="server">
                <span>Number Of Files</span> <asp:TextBox ID="txtNumberOfFiles" runat="server" OnTextChanged="txtNumberOfFiles_TextChanged" AutoPostBack="true" />
              </asp:Panel>
              <asp:Panel ID="pnlFileNameTrigger" runat="server">
                <span>File Trigger</span> <asp:TextBox ID="txtFileTrigger" runat="server" OnTextChanged="txtFileTrigger_TextChanged" AutoPostBack="true" />
              </asp:Panel>
            </asp:Panel>
            <asp:HiddenField ID="hidResultsFileID" runat="server" />
            <asp:Panel ID="printerListPanel" runat="server">
              <span>Printer List</span> <asp:DropDownList ID="ddPrinterList" runat="server" OnSelectedIndexChanged="ddPrinterList_SelectedIndexChanged" AutoPostBack="true"></asp:DropDownList>
            </asp:Panel>
            <asp:Panel ID="printerOptionsPanel" runat="server">
              <table runat="server">
              <tr id="trPrintToFile" runat="server">
              <td>
              </td>
              <td id="tdPrintToFile" runat="server">
              <asp:Label ID="lblPrintToFile" runat="server" />
              <asp:CheckBox ID="chkPrintToFile" runat="server" OnCheckedChanged="chkPrintToFile_CheckedChanged" AutoPostBack="true" Text="Print To File" />
              </td>
              </tr>
              <tr id="trPrintToFileOutputPath" runat="server">
              <td>
              <asp:Label ID="lblOutputFolderPath" runat="server" />
              <span>Print To File Path</span> <asp:TextBox ID="txtPrintToFilePath" runat="server" />
              <asp:Button ID="btnBrowsePrintToFile" runat="server" OnClick="btnBrowsePrintToFile_Click" Text="Browse Print To File" />
              </td>
              </tr>
              <tr id="rowOverwrite" runat="server">
              <td>
              <asp:CheckBox ID="chkOverwrite" runat="server" Text="Overwrite" />
              </td>
              </tr>
              <tr id="trPrintToFileOutputExtension" runat="server">
              <td>
              <asp:Label ID="lblExtension" runat="server" />
              <span>Print To File Extension</span> <asp:TextBox ID="txtPrintToFileExtension" runat="server" />
              </td>
              </tr>
              <tr id="rowDuplex" runat="server">
              <td>
              <span>Duplex Options</span> <asp:DropDownList ID="ddDuplexOptions" runat="server"><asp:ListItem Text="Default" Value="Default" /><asp:ListItem Text="Simplex" Value="Simplex" /><asp:ListItem Text="Vertical" Value="Vertical" /><asp:ListItem Text="Horizontal" Value="Horizontal" /></asp:DropDownList>
              </td>
              </tr>
              <tr id="rowScale" runat="server">
              <td>
              <span>Scale Image</span> <asp:DropDownList ID="ddScaleImage" runat="server"><asp:ListItem Text="Preserve Ratio" Value="Preserve Ratio" /><asp:ListItem Text="None" Value="None" /><asp:ListItem Text="Stretch" Value="Stretch" /></asp:DropDownList>
              </td>
              </tr>
              <tr id="rowOrientation" runat="server">
              <td>
              <span>Orientation</span> <asp:DropDownList ID="ddOrientation" runat="server"><asp:ListItem Text="Auto" Value="AUTO" /><asp:ListItem Text="Portrait" Value="FORCE_PORTRAIT" /><asp:ListItem Text="Landscape" Value="FORCE_LANDSCAPE" /></asp:DropDownList>
              </td>
              </tr>
              <tr id="rowCopies" runat="server">
              <td>
              <span>Copies</span> <asp:TextBox ID="txtCopies" runat="server" />
              </td>
              </tr>
              <tr id="rowPaperSources" runat="server">
              <td>
              <span>Paper Sources</span> <asp:DropDownList ID="ddPaperSources" runat="server"><asp:ListItem Text="Default" Value="Default" /></asp:DropDownList>
              </td>
              </tr>
              <tr id="rowPaperSize" runat="server">
              <td>
              <span>Paper Sizes</span> <asp:DropDownList ID="ddPaperSizes" runat="server"></asp:DropDownList>
              </td>
              </tr>
              <tr id="rowBatchSheet" runat="server">
              <td>
              <asp:CheckBox ID="chkPrintBatchSummary" runat="server" Text="Print Batch Summary" />
              </td>
              </tr>
              </table>
            </asp:Panel>
            <asp:Panel ID="postProcessPanel" runat="server">
              <span>Post Process Action</span> <asp:DropDownList ID="ddPostProcessAction" runat="server" OnSelectedIndexChanged="ddPostProcessAction_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="Delete" Value="Delete" /><asp:ListItem Text="Archive" Value="Archive" /></asp:DropDownList>
            </asp:Panel>
            <asp:Panel ID="outputFolderPanel" runat="server">
              <span>Archive Name</span> <asp:TextBox ID="txtArchiveName" runat="server" />
              <asp:Button ID="btnBrowseOutputFolder" runat="server" OnClick="btnBrowseOutputFolder_Click" Text="Browse Output Folder" />
              <asp:Panel ID="outputFolderOptions" runat="server">
                <asp:CheckBox ID="chkOverwriteOutput" runat="server" Text="Overwrite Output" />
              </asp:Panel>
            </asp:Panel>
            <asp:Panel ID="failedFolderPanel" runat="server">
              <span>Failed Folder</span> <asp:TextBox ID="txtFailedFolder" runat="server" />
              <asp:Button ID="btnBrowseFailedFolder" runat="server" OnClick="btnBrowseFailedFolder_Click" Text="Browse Failed Folder" />
              <asp:Panel ID="failedFolderOptions" runat="server">
                <asp:CheckBox ID="chkOverwriteFailed" runat="server" Text="Overwrite Failed" />
              </asp:Panel>
            </asp:Panel>
            <asp:Button ID="btnSaveNewTask" runat="server" OnClick="btnSaveNewTask_Click" Text="Save New Task" />
            <asp:Button ID="btnClearNewTask" runat="server" OnClick="btnClearNewTask_Click" Text="Clear New Task" />
            <asp:Button ID="hidBtnHidePrinterOptions" runat="server" OnClick="hidBtnHidePrinterOptions_Click" Text="Hide Printer Options" style="display:none" />
            <asp:Button ID="hidBtnHideTriggerOptions" runat="server" OnClick="hidBtnHideTriggerOptions_Click" Text="Hide Trigger Options" style="display:none" />
            <asp:Button ID="hidBtnShowTriggerOptions" runat="server" OnClick="hidBtnShowTriggerOptions_Click" Text="Show Trigger Options" style="display:none" />
          </asp:Panel>
          <asp:Panel ID="BatchJobPanel" runat="server" Visible="false">
            <span>Saved Batch Jobs</span> <asp:DropDownList ID="ddSavedBatchJobs" runat="server" OnSelectedIndexChanged="ddSavedBatchJobs_SelectedIndexChanged" AutoPostBack="true"></asp:DropDownList>
            <asp:Button ID="btnNewBatchJob" runat="server" OnClick="btnNewBatchJob_Click" Text="New Batch Job" />
            <asp:HiddenField ID="hidNewBatchJob" runat="server" />
            <asp:Panel ID="pnlBatchJobDetails" runat="server" Visible="false">
              <table id="tblNewBatchJob" runat="server">
              <tr>
              <td>
              <span>New Batch Job Name</span> <asp:TextBox ID="txtNewBatchJobName" runat="server" /> <asp:Button ID="btnBatchBrowse" runat="server" OnClick="btnBatchBrowse_Click" Text="Batch Browse" />
              <asp:Table ID="BatchJobTable" runat="server" />
              <asp:Panel ID="pnlOrderBatchFiles" runat="server">
                <span>Batch Order By</span> <asp:DropDownList ID="ddBatchOrderBy" runat="server" OnSelectedIndexChanged="ddBatchOrderBy_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="Order by..." Value="0" /><asp:ListItem Text="File Name (A-Z)" Value="1" /><asp:ListItem Text="File Name (Z-A)" Value="2" /><asp:ListItem Text="Date Modified (Oldest First)" Value="3" /><asp:ListItem Text="Date Modified (Newest First)" Value="4" /></asp:DropDownList>
              </asp:Panel>
              <asp:Panel ID="pnlTaskAndOptionPanel" runat="server">
                <table id="BatchPrinterTable" runat="server">
                <tr>
                <td id="tdBtchPrint" runat="server">
                <span>Batch Task List</span> <asp:DropDownList ID="ddBatchTaskList" runat="server" OnSelectedIndexChanged="ddBatchTaskList_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="Please select Task" Value="Please select Task" /></asp:DropDownList>
                <asp:CheckBox ID="chkDeleteFiles" runat="server" Text="Delete Files" />
                <asp:CheckBox ID="chkDeleteJob" runat="server" Text="Delete Job" />
                <span>Batch Task Input List</span> <asp:DropDownList ID="ddBatchTaskInputList" runat="server"></asp:DropDownList>
                <asp:Button ID="btnSaveBatchJob" runat="server" OnClick="btnSaveBatchJob_Click" Text="Save Batch Job" />
                <asp:Button ID="btnDeleteBatchJob" runat="server" OnClick="btnDeleteBatchJob_Click" Text="Delete Batch Job" />
                <asp:Button ID="btnProcessBatchJob" runat="server" OnClick="btnProcessBatchJob_Click" Text="Process Batch Job" />
                </td>
                <td id="tdSpacer" runat="server">
                <asp:Button ID="btnCancelBatchJob" runat="server" OnClick="btnCancelBatchJob_Click" Text="Cancel Batch Job" />
                </td>
                </tr>
                </table>
              </asp:Panel>
              </td>
              </tr>
              </table>
            </asp:Panel>
            <asp:Timer ID="tmrBatchJob" runat="server" OnTick="tmrBatchJob_Tick" Interval="1000" Enabled="false" />
            <asp:HiddenField ID="hidBatchFileList" runat="server" />
            <asp:HiddenField ID="hidBatchFileListOriginal" runat="server" />
            <asp:Button ID="btnUpdateBatchPanel" runat="server" OnClick="btnUpdateBatchPanel_Click" Text="Update Batch Panel" style="display:none" />
            <asp:Button ID="btnHidFinishBatchProcess" runat="server" OnClick="btnHidFinishBatchProcess_Click" Text="Hid Finish Batch Process" style="display:none" />
          </asp:Panel>
          <asp:Panel ID="taskDetailedStatusPanel" runat="server" Visible="false">
            <h1 id="h1TaskStatus" runat="server">Task Status
            </h1>
            <span>Task List</span> <asp:ListBox ID="lstTaskList" runat="server" OnSelectedIndexChanged="lstTaskList_SelectedIndexChanged" AutoPostBack="true" SelectionMode="Multiple"></asp:ListBox>
            <asp:Panel ID="DetailTaskStatusPanel" runat="server">
              <asp:Table ID="tblDetailTaskSummary" runat="server" />
              <asp:Panel ID="tblDetailTaskStatusPanel" runat="server">
                <asp:Table ID="tblDetailTaskStatus" runat="server" />
              </asp:Panel>
              <asp:Button ID="btnHidtblDetailTaskStatusPanel" runat="server" OnClick="btnHidtblDetailTaskStatusPanel_Click" Text="Hidtbl Detail Task Status Panel" style="display:none" />
            </asp:Panel>
            <asp:Timer ID="taskDetailTimer" runat="server" OnTick="taskDetailTimer_Tick" Interval="5000" Enabled="false" />
            <asp:HiddenField ID="hidFullDetails" runat="server" />
            <asp:HiddenField ID="hidDetailedTaskInfoLastUsed" runat="server" />
          </asp:Panel>
          <asp:Panel ID="preferencesPanel" runat="server" Visible="false">
            <span>Fonts</span> <asp:DropDownList ID="ddFonts" runat="server"></asp:DropDownList>
            <span>Font Sizes</span> <asp:DropDownList ID="ddFontSizes" runat="server"><asp:ListItem Text="8" Value="8" /><asp:ListItem Text="9" Value="9" /><asp:ListItem Text="10" Value="10" /><asp:ListItem Text="11" Value="11" /><asp:ListItem Text="12" Value="12" /><asp:ListItem Text="14" Value="14" /><asp:ListItem Text="16" Value="16" /><asp:ListItem Text="18" Value="18" /><asp:ListItem Text="20" Value="20" /><asp:ListItem Text="24" Value="24" /></asp:DropDownList>
            <span>Font Colours</span> <asp:DropDownList ID="ddFontColours" runat="server"></asp:DropDownList>
            <span>Top Txt File Margin</span> <asp:TextBox ID="txtTopTxtFileMargin" runat="server" />
            <asp:Label ID="lblErrorTopTxtFileMargin" runat="server" />
            <span>Bottom Txt File Margin</span> <asp:TextBox ID="txtBottomTxtFileMargin" runat="server" />
            <asp:Label ID="lblErrorBottomTxtFileMargin" runat="server" />
            <span>Left Txt File Margin</span> <asp:TextBox ID="txtLeftTxtFileMargin" runat="server" />
            <asp:Label ID="lblErrorLeftTxtFileMargin" runat="server" />
            <span>Right Txt File Margin</span> <asp:TextBox ID="txtRightTxtFileMargin" runat="server" />
            <asp:Label ID="lblErrorRightTxtFileMargin" runat="server" />
            <asp:Button ID="btnSaveTxtFilePreferences" runat="server" OnClick="btnSaveTxtFilePreferences_Click" Text="Save Txt File Preferences" />
            <span>Log Tracing</span> <asp:DropDownList ID="ddLogTracing" runat="server" OnSelectedIndexChanged="ddLogTracing_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="None" Value="None" /><asp:ListItem Text="Error Only" Value="Error Only" /><asp:ListItem Text="Full" Value="Full" /></asp:DropDownList>
            <asp:HiddenField ID="hidTraceLevel" runat="server" />
            <span>Service Task Log Tracing</span> <asp:DropDownList ID="ddServiceTaskLogTracing" runat="server" OnSelectedIndexChanged="ddServiceTaskLogTracing_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="TRIVIAL" Value="TRIVIAL" /><asp:ListItem Text="INFORMATION" Value="INFORMATION" /><asp:ListItem Text="IMPORTANT" Value="IMPORTANT" /><asp:ListItem Text="WARNING" Value="WARNING" /><asp:ListItem Text="ERROR" Value="ERROR" /><asp:ListItem Text="DEVELOPMENT" Value="DEVELOPMENT" /></asp:DropDownList>
            <asp:CheckBox ID="chkAutoStart" runat="server" OnCheckedChanged="chkAutoStart_CheckedChanged" AutoPostBack="true" Text="Auto Start" />
          </asp:Panel>
          <asp:Panel ID="advEditorPanel" runat="server" Visible="false">
            <asp:Button ID="btnAdvEditorCreateNewTask" runat="server" OnClick="btnAdvEditorCreateNewTask_Click" Text="Adv Editor Create New Task" />
            <asp:Panel ID="pnlAdvEditorNewTaskName" runat="server" Visible="false">
              <span>Adv Editor New Taskname</span> <asp:TextBox ID="txtAdvEditorNewTaskname" runat="server" />
              <asp:Button ID="btnAdvEditorSubmitNewTaskName" runat="server" OnClick="btnAdvEditorSubmitNewTaskName_Click" Text="Adv Editor Submit New Task Name" />
              <asp:Label ID="lblAdvEditorNewTaskError" runat="server" />
            </asp:Panel>
            <asp:Button ID="btnAdvEditorEditTask" runat="server" OnClick="btnAdvEditorEditTask_Click" Text="Adv Editor Edit Task" />
            <span>Adv Editor Task List</span> <asp:DropDownList ID="ddAdvEditorTaskList" runat="server" OnSelectedIndexChanged="ddAdvEditorTaskList_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="Please select Task" Value="Please select Task" /></asp:DropDownList>
            <asp:Panel ID="advEditorTaskDetailsPanel" runat="server" Visible="false">
              <table id="tblAdvEditorTaskDetails" runat="server">
              <tr>
              <td id="tdAdvEditorTaskTree" runat="server">
              <asp:Panel ID="advEditorTaskTreePanel" runat="server">
                <asp:TreeView ID="TaskTreeView" runat="server" OnSelectedNodeChanged="TaskTreeView_SelectedNodeChanged" />
              </asp:Panel>
              </td>
              <td id="tdAdvEditorTaskInfo" runat="server">
              <asp:Panel ID="advEditorTaskInfoPanel" runat="server">
                <span>Adv Editor Task Name</span> <asp:TextBox ID="txtAdvEditorTaskName" runat="server" />
                <asp:CheckBox ID="chkAdvEditorDisableTask" runat="server" Text="Adv Editor Disable Task" />
                <asp:Button ID="btnAdvEditorCloneTask" runat="server" OnClick="btnAdvEditorCloneTask_Click" Text="Adv Editor Clone Task" />
                <asp:Button ID="btnAdvEditorDeleteTask" runat="server" OnClick="btnAdvEditorDeleteTask_Click" Text="Adv Editor Delete Task" />
                <asp:Button ID="btnAdvEditorNewInput" runat="server" OnClick="btnAdvEditorNewInput_Click" Text="Adv Editor New Input" />
                <asp:Button ID="btnAdvEditorNewProcess" runat="server" OnClick="btnAdvEditorNewProcess_Click" Text="Adv Editor New Process" />
                <asp:Button ID="btnAdvEditorNewOutput" runat="server" OnClick="btnAdvEditorNewOutput_Click" Text="Adv Editor New Output" />
                <asp:Panel ID="pnlEditorTaskInfo" runat="server">
                  <div id="advEditorTaskInfoDiv" runat="server">
                    <span>Adv Editor IPOType</span> <asp:DropDownList ID="ddAdvEditorIPOType" runat="server" OnSelectedIndexChanged="ddAdvEditorIPOType_SelectedIndexChanged" AutoPostBack="true"></asp:DropDownList>
                    <span>Adv Editor IPOName</span> <asp:TextBox ID="txtAdvEditorIPOName" runat="server" />
                    <asp:Button ID="btnAdvEditorCloneIPO" runat="server" OnClick="btnAdvEditorCloneIPO_Click" Text="Adv Editor Clone IPO" />
                    <span>Adv Editor IPOProcess Folder</span> <asp:TextBox ID="txtAdvEditorIPOProcessFolder" runat="server" OnTextChanged="txtAdvEditorIPOProcessFolder_TextChanged" AutoPostBack="true" />
                    <asp:Button ID="btnAdvEditorBrowseIPOProcessFolder" runat="server" OnClick="btnAdvEditorBrowseIPOProcessFolder_Click" Text="Adv Editor Browse IPOProcess Folder" />
                    <span>Adv Editor IPOSource</span> <asp:TextBox ID="txtAdvEditorIPOSource" runat="server" OnTextChanged="txtAdvEditorIPOSource_TextChanged" AutoPostBack="true" />
                    <span>Adv Editor IPOSource</span> <asp:DropDownList ID="ddAdvEditorIPOSource" runat="server" OnSelectedIndexChanged="ddAdvEditorIPOSource_SelectedIndexChanged" AutoPostBack="true"></asp:DropDownList>
                    <asp:Button ID="btnAdvEditorBrowseIPOSourceFolder" runat="server" OnClick="btnAdvEditorBrowseIPOSourceFolder_Click" Text="Adv Editor Browse IPOSource Folder" />
                    <asp:CheckBox ID="chkAdvEditorForceBatchOrder" runat="server" Text="Adv Editor Force Batch Order" />
                    <asp:CheckBox ID="chkAdvEditorReserved" runat="server" Text="Adv Editor Reserved" />
                  </div>
                  <table id="tblVariableButtons" runat="server">
                  <tr>
                  <td>
                  <asp:Button ID="btnFileMatchVariables" runat="server" OnClick="btnFileMatchVariables_Click" Text="File Match Variables" />
                  <asp:Button ID="btnTriggerVariables" runat="server" OnClick="btnTriggerVariables_Click" Text="Trigger Variables" />
                  <asp:Button ID="btnProcessingVariables" runat="server" OnClick="btnProcessingVariables_Click" Text="Processing Variables" />
                  <asp:Button ID="btnAppliedVariables" runat="server" OnClick="btnAppliedVariables_Click" Text="Applied Variables" />
                  <asp:Panel ID="pnlAdvEditorVariablesPanel" runat="server">
                    <div id="NoVariableToList" runat="server" Visible="false">
                      <asp:Label ID="lblNoVariableToList" runat="server" />
                    </div>
                    <asp:Button ID="btnAdvEditorNewVariable" runat="server" OnClick="btnAdvEditorNewVariable_Click" Text="Adv Editor New Variable" />
                    <asp:Button ID="btnAdvEditorDeleteVariable" runat="server" OnClick="btnAdvEditorDeleteVariable_Click" Text="Adv Editor Delete Variable" />
                    <asp:Table ID="tblVariables" runat="server" />
                    <asp:HiddenField ID="hidVaribleRowSelected" runat="server" />
                    <asp:HiddenField ID="hidVariableInformation" runat="server" />
                    <asp:HiddenField ID="hidActiveVariableType" runat="server" />
                    <asp:Button ID="btnHidUpdateVariableInformation" runat="server" OnClick="btnHidUpdateVariableInformation_Click" Text="Hid Update Variable Information" style="display:none" />
                    <asp:Button ID="btnAdvEditorResetToDefault" runat="server" OnClick="btnAdvEditorResetToDefault_Click" Text="Adv Editor Reset To Default" />
                  </asp:Panel>
                  <asp:Button ID="btnAdvEditorDeleteIPO" runat="server" OnClick="btnAdvEditorDeleteIPO_Click" Text="Adv Editor Delete IPO" />
                  </td>
                  </tr>
                  </table>
                </asp:Panel>
              </asp:Panel>
              </td>
              </tr>
              </table>
            </asp:Panel>
          </asp:Panel>
          <asp:Panel ID="EnterpriseAdvertPanel" runat="server" Visible="false">
            <asp:Button ID="btnReturnToSP" runat="server" OnClick="btnReturnToSP_Click" Text="Return To SP" />
            <asp:Button ID="btnShowUpgrades" runat="server" OnClick="btnShowUpgrades_Click" Text="Show Upgrades" />
          </asp:Panel>
          <asp:Panel ID="LicencePanel" runat="server" Visible="false">
            <asp:UpdatePanel ID="LicenceUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
              <asp:Label ID="lblLicenceStatusDescription" runat="server" />
              <asp:Label ID="lblLicenceStatusAdditionalInfo" runat="server" />
              <asp:Label ID="lblLicenceErrorMessage" runat="server" />
              <asp:Label ID="lblLicenceExpiry" runat="server" />
              <asp:Label ID="lblLicenceExpiryAlert" runat="server" />
              <span>User Name</span> <asp:TextBox ID="txtUserName" runat="server" />
              <span>User Password</span> <asp:TextBox ID="txtUserPassword" runat="server" TextMode="Password" />
              <asp:UpdatePanel ID="ActivateDeactivateUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
                <asp:Button ID="btnActivateDeactivate" runat="server" OnClick="btnActivateDeactivate_Click" Text="Activate Deactivate" />
                <asp:HiddenField ID="hidLicenceActivate" runat="server" />
              </ContentTemplate></asp:UpdatePanel>
              <div id="LicOffline" runat="server">
                <asp:Button ID="btnSaveLicenceToFile" runat="server" OnClick="btnSaveLicenceToFile_Click" Text="Save Licence To File" />
                <asp:Button ID="btnImportLicenceFile" runat="server" OnClick="btnImportLicenceFile_Click" Text="Import Licence File" />
              </div>
            </ContentTemplate></asp:UpdatePanel>
          </asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
        <asp:HiddenField ID="hidFade" runat="server" />
        <asp:HiddenField ID="hidSlide" runat="server" />
        <asp:HiddenField ID="hidSlideTrigger" runat="server" />
        <asp:UpdatePanel ID="panel_status_update" runat="server" UpdateMode="Conditional"><ContentTemplate>
          <asp:Label ID="lblComputerName" runat="server" />
          <asp:Label ID="lblLicenceStatus" runat="server" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="taskStatusPanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
          <asp:Button ID="btnStartService" runat="server" OnClick="btnStartService_Click" Text="Start Service" />
          <asp:Button ID="btnStopService" runat="server" OnClick="btnStopService_Click" Text="Stop Service" />
          <asp:Image ID="pctServiceStatus" runat="server" ImageUrl="~/Images/blank.png" />
          <asp:Label ID="lblServiceStatus" runat="server" />
          <div id="task_box" runat="server">
            <asp:Table ID="taskTable" runat="server" />
            <asp:ImageButton ID="btnStartStopTask" runat="server" OnClick="btnStartStopTask_Click" ImageUrl="~/Images/blank.png" AlternateText="Start / stop tasks" /><label for="btnStartStopTask">Start / stop tasks</label>
            <asp:ImageButton ID="btnTaskStatus" runat="server" OnClick="btnTaskStatus_Click" ImageUrl="~/Images/blank.png" AlternateText="Task status" /><label for="btnTaskStatus">Task status</label>
            <asp:ImageButton ID="hidbtnTaskStatus" runat="server" OnClick="hidbtnTaskStatus_Click" ImageUrl="~/Images/blank.png" AlternateText="" style="display:none" />
            <asp:ImageButton ID="btnEditTask" runat="server" OnClick="btnEditTask_Click" ImageUrl="~/Images/blank.png" AlternateText="Edit task" /><label for="btnEditTask">Edit task</label>
            <asp:ImageButton ID="btnAdvancedEditing" runat="server" OnClick="btnAdvancedEditing_Click" ImageUrl="~/Images/blank.png" AlternateText="Advanced editor" /><label for="btnAdvancedEditing">Advanced editor</label>
            <asp:ImageButton ID="btnDeleteTask" runat="server" OnClick="btnDeleteTask_Click" ImageUrl="~/Images/blank.png" AlternateText="Delete task" /><label for="btnDeleteTask">Delete task</label>
            <asp:ImageButton ID="btnAddTask" runat="server" ImageUrl="~/Images/blank.png" AlternateText="Add task" /><label for="btnAddTask">Add task</label>
          </div>
          <asp:HiddenField ID="hidTaskStatusClicked" runat="server" />
          <asp:HiddenField ID="hidTimerTicker" runat="server" />
          <asp:Timer ID="taskStatusTimer" runat="server" OnTick="taskStatusTimer_Tick" Interval="3000" Enabled="false" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="serviceStatusPanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
          <asp:Panel ID="pnlServiceStatus" runat="server" Visible="false">
            <asp:Label ID="lblToolTip" runat="server" />
            <asp:ImageButton ID="btnRefresh" runat="server" OnClick="btnRefresh_Click" ImageUrl="~/Images/blank.png" AlternateText="Refresh" /><label for="btnRefresh">Refresh</label>
          </asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
        <asp:Label ID="lblAlertMessage" runat="server" />
        <asp:Label ID="lblConfirmMessage" runat="server" />
        <asp:HiddenField ID="hidConfirmType" runat="server" />
        <asp:HiddenField ID="hidConfirmValue" runat="server" />
        <asp:HiddenField ID="hidTaskName" runat="server" />
        <asp:Button ID="btnHiddenStartStopTask" runat="server" OnClick="btnHiddenStartStopTask_Click" Text="Hidden Start Stop Task" style="display:none" />
        <asp:Button ID="btnSlide" runat="server" OnClick="btnSlide_Click" Text="Slide" style="display:none" />
        <asp:Button ID="btnFade" runat="server" Text="Fade" style="display:none" />
    </form>
</body>
</html>
