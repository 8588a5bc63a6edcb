// The page's own script functions that Default.aspx's code registers or writes into its markup.
// They hand values to the hidden fields and press the hidden buttons the code behind reads.
var bLogShown = false;

function clickButton(id) { $('#' + id).click(); }

// hidTaskName takes "function,task,..." and the hidden button runs it on the server
function StartStopTaskElement(sValue, sRunning) {
    $('#hidTaskName').val(sValue + ',' + sRunning);
    clickButton('btnHiddenStartStopTask');
}

function deleteConfirm(sValue) {
    var aParts = sValue.split(',');
    if (!confirm('Are you sure you want to delete the task ' + aParts[1] + '?')) { ClearWaitCursor(); return false; }
    $('#hidTaskName').val(sValue);
    clickButton('btnHiddenStartStopTask');
    return false;
}

function ShowTaskHealth(sValue) {
    $('#hidTaskName').val(sValue);
    clickButton('btnHiddenStartStopTask');
}

function alertConfirmation(sMessage, sButtonID) {
    if (confirm(sMessage)) { clickButton(sButtonID); }
}

// hidVariableInformation takes "rowIndex,columnIndex,controlId,rowChange,value"
function DisplaySelectableVariableInfo(sRow, sOldValue, sControlID, sColumn) {
    $('#hidVariableInformation').val(sRow + ',' + sColumn + ',' + sControlID + ',' + sOldValue + ',' + $('#' + sControlID).val());
    clickButton('btnHidUpdateVariableInformation');
}

function SetRowSelected(sRowID) {
    $('#hidVaribleRowSelected').val(sRowID);
    SetRowToHighlight(sRowID);
}

function SetRowToHighlight(sRowID) {
    $('#tblVariables tr').css('background-color', '');
    $('#' + sRowID).css('background-color', '#DDEEFF');
}

function SelectionColour(sRowID) { $('#' + sRowID).css('outline', '1px solid #55C2EE'); }
function DeSelectionColour(sRowID) { $('#' + sRowID).css('outline', ''); }

// hidBatchFileList holds the batch job's files, comma separated, in print order
function batchFiles() { return $('#hidBatchFileList').val().split(',').filter(function (s) { return s.length > 0; }); }

function ChangeOrder(sDirection, nPosition, sFile) {
    var aFiles = batchFiles();
    var i = nPosition - 1;
    var j = sDirection == 'up' ? i - 1 : i + 1;
    if (j < 0 || j >= aFiles.length) { return; }
    var s = aFiles[i]; aFiles[i] = aFiles[j]; aFiles[j] = s;
    $('#hidBatchFileList').val(aFiles.join(','));
    clickButton('btnUpdateBatchPanel');
}

function RemoveBatchJobFile(sFile) {
    var aFiles = batchFiles();
    var i = aFiles.indexOf(sFile);
    if (i > -1) { aFiles.splice(i, 1); }
    $('#hidBatchFileList').val(aFiles.join(','));
    clickButton('btnUpdateBatchPanel');
}

function showFunction(sButton) { $(sButton).click(); }

function UpdateTaskHasChanged(bChanged) { window.bTaskHasChanged = bChanged; }

function DisableEditControls(sTask, bSupported) {
    $('#btnEditTaskStartStopTask').attr('disabled', 'true');
}

function EnableEditControls(sTask) {
    $('#btnEditTaskStartStopTask').removeAttr('disabled');
}

function SetWaitCursor() { $('body').css('cursor', 'wait'); return true; }
function ClearWaitCursor() { $('body').css('cursor', 'default'); }

function DisableButton(sButton) {
    if (sButton.length > 0) { $('#' + sButton).attr('disabled', 'true'); }
}

function FadeControlIn(sControl) { $('#' + sControl).hide().fadeIn(600); }

function SetCursorToEnd(sControl) {
    var o = document.getElementById(sControl);
    if (o) { o.focus(); var n = o.value.length; o.setSelectionRange(n, n); }
}

function SetTriggerTimeType(sControl) { $('#hidTriggerHour').val(sControl); }

function ResetTriggerFocus() { $('#ddTriggerChoice').focus(); }

function ShowToolTip(sText) { $('#lblToolTip').text(sText); }

function ShowTaskOverview(sTask) { $('#DetailTaskStatusPanel').show(); $('#hidDetailedTaskInfoLastUsed').val(nowText()); }

function HideTaskDetails() { $('#DetailTaskStatusPanel').hide(); }

// The time the task details were last asked for, as the server reads it (yyyy-MM-ddTHH:mm:ss)
function nowText() {
    var d = new Date();
    function p(n) { return (n < 10 ? '0' : '') + n; }
    return d.getFullYear() + '-' + p(d.getMonth() + 1) + '-' + p(d.getDate()) + 'T' + p(d.getHours()) + ':' + p(d.getMinutes()) + ':' + p(d.getSeconds());
}

function CheckLastUsed() {
    if ($('#hidDetailedTaskInfoLastUsed').val() == '') { $('#hidDetailedTaskInfoLastUsed').val(nowText()); }
}
