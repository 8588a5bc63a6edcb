/*
 * Defines the program's exception types, each deriving from FAError_BaseException either directly
 * or through FAError_FormattedException. Most types have a constructor that turns a fixed LANG key
 * into a localized message through Languages.getText. Each type also has a constructor that wraps
 * an existing exception, reusing its message and keeping it as InnerException.
 * FAError_FormattedException subclasses pass their details as a string array, which String.Format
 * substitutes into the localized template in array order. Every construction path ends in the base
 * constructor body, which calls FAStackLogger.testStack.
 */
using System;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Proc;

namespace MireTra.Agnostic.Error
{
    /// <summary>
    /// Both constructors run System.Exception's constructor first, so Message and InnerException
    /// are already set when the body calls FAStackLogger.testStack.
    /// </summary>
    public class FAError_BaseException : Exception
    {
        /// <summary>
        /// Stores sMessage as given, with no lookup of its own; callers pass text that is already
        /// localized or formatted, or a LANG value as it stands.
        /// </summary>
        public FAError_BaseException(string sMessage) : base(sMessage) { FAStackLogger.testStack(); }
        /// <summary>
        /// Copies e.Message as this exception's message and keeps e as InnerException; a null e
        /// throws NullReferenceException while e.Message is evaluated, before any base constructor
        /// runs.
        /// </summary>
        public FAError_BaseException(Exception e) : base(e.Message, e) { FAStackLogger.testStack(); }
    }
    public class FAError_NoError : FAError_BaseException
    {
        /// <summary>
        /// Parameterless constructors like this one localize one fixed LANG key and take no detail
        /// from the caller; most siblings deriving directly from FAError_BaseException follow the
        /// same pattern.
        /// </summary>
        public FAError_NoError() : base(Languages.getText(LANG.err_No_Error)) { }
        /// <summary>
        /// Wrapping constructors like this one reuse the caught exception's message, so this type's
        /// own LANG text is not used at all.
        /// </summary>
        public FAError_NoError(Exception e) : base(e) { }
    }
    public class FAError_CopiedButNotDeleted : FAError_BaseException
    {
        public FAError_CopiedButNotDeleted() : base(Languages.getText(LANG.err_file_copied_but_not_deleted)) { }
        public FAError_CopiedButNotDeleted(Exception e) : base(e) { }
    }
    public class FAError_UnimplementedInheretedFunction : FAError_BaseException
    {
        public FAError_UnimplementedInheretedFunction() : base(Languages.getText(LANG.err_No_Function)) { }
        public FAError_UnimplementedInheretedFunction(Exception e) : base(e) { }
    }
    public class FAError_Licence_Type_Missmatch_Task_Count : FAError_BaseException
    {
        public FAError_Licence_Type_Missmatch_Task_Count() : base(Languages.getText(LANG.err_task_count_not_supported)) { }
        public FAError_Licence_Type_Missmatch_Task_Count(Exception e) : base(e) { }
    }
    
    /// <summary>
    /// Base for errors whose localized text has placeholders; subclasses pass a LANG key and the
    /// detail strings in placeholder order.
    /// </summary>
    public class FAError_FormattedException : FAError_BaseException
    {
        /// <summary>
        /// Looks up sBaseMessage with Languages.getText, then formats it; the string[] is passed to
        /// String.Format as the object[] params array itself, so element k fills placeholder {k}.
        /// Extra elements are ignored and null elements format as empty text. A placeholder index
        /// with no matching element throws FormatException inside this constructor, for example a
        /// template using {0} and {1} given only one value.
        /// </summary>
        public FAError_FormattedException(string sBaseMessage, params string[] sParamName) : 
            base(String.Format(Languages.getText(sBaseMessage), sParamName)) { }
        /// <summary>
        /// Despite the parameter name, this wraps an exception exactly as the base class does; no
        /// template lookup or formatting happens.
        /// </summary>
        public FAError_FormattedException(Exception sBaseMessage) : base(sBaseMessage) { }
    }

    public class FAError_Licence_Digital_Print_Empty : FAError_BaseException
    {
        /// <summary>
        /// Thrown by FAFingerPrint.exportDetails when it has no fingerprint lines to join.
        /// </summary>
        public FAError_Licence_Digital_Print_Empty() : base(Languages.getText(LANG.err_licence_digi_print_empty)) { }
        public FAError_Licence_Digital_Print_Empty(Exception e) : base(e) { }
    }
    public class FAError_TaskImportNull : FAError_BaseException
    {
        public FAError_TaskImportNull() : base(Languages.getText(LANG.err_task_import_null)) { }
        public FAError_TaskImportNull(Exception e) : base(e) { }
    }
    public class FAError_LicenceUserPassNull : FAError_BaseException
    {
        public FAError_LicenceUserPassNull() : base(Languages.getText(LANG.err_licence_up_null)) { }
        public FAError_LicenceUserPassNull(Exception e) : base(e) { }
    }
    public class FAError_Licence_Date_Mismatch : FAError_BaseException
    {
        public FAError_Licence_Date_Mismatch() : base(Languages.getText(LANG.err_licence_date_mistmatch)) { }
        public FAError_Licence_Date_Mismatch(Exception e) : base(e) { }
    }
    public class FAError_LicenceInvalid : FAError_BaseException
    {
        public FAError_LicenceInvalid() : base(Languages.getText(LANG.err_licence_invalid)) { }
        public FAError_LicenceInvalid(Exception e) : base(e) { }
    }
    public class FAError_BadLicenceImport : FAError_BaseException
    {
        public FAError_BadLicenceImport() : base(Languages.getText(LANG.err_licence_import_bad)) { }
        public FAError_BadLicenceImport(Exception e) : base(e) { }
    }
    public class FAError_LicenceNotFound : FAError_BaseException
    {
        public FAError_LicenceNotFound() : base(Languages.getText(LANG.err_licence_not_found)) { }
        public FAError_LicenceNotFound(Exception e) : base(e) { }
    }

    public class FAError_ThreadTooDeep : FAError_BaseException
    {
        public FAError_ThreadTooDeep() : base(Languages.getText(LANG.err_thread_depth)) { }
        public FAError_ThreadTooDeep(System.Exception e) : base(e) { }
    }
    public class FAError_CredentialsNotProvided : FAError_BaseException
    {
        public FAError_CredentialsNotProvided() : base(Languages.getText(LANG.err_credentials_not_set)) { }
        public FAError_CredentialsNotProvided(Exception e) : base(e) { }
    }
    public class FAError_CredentialsInvalid : FAError_BaseException
    {
        public FAError_CredentialsInvalid() : base(Languages.getText(LANG.err_credentials_invalid)) { }
        public FAError_CredentialsInvalid(Exception e) : base(e) { }
    }
    public class FAError_CredentialsNotFound : FAError_BaseException
    {
        public FAError_CredentialsNotFound() : base(Languages.getText(LANG.err_credentials_not_found)) { }
        public FAError_CredentialsNotFound(Exception e) : base(e) { }
    }
    public class FAError_TaskImportReserved : FAError_BaseException
    {
        public FAError_TaskImportReserved() : base(Languages.getText(LANG.err_task_import_reserved)) { }
        public FAError_TaskImportReserved(Exception e) : base(e) { }
    }
    public class FAError_ReadError : FAError_FormattedException
    {
        /// <summary>
        /// Fills {0} with the file path, {1} with the exception text and {2} with the stack, in
        /// parameter order.
        /// </summary>
        public FAError_ReadError(string sFilePath, string sException, string sStack) : 
            base(LANG.err_file_read_error_3p, new string[] { sFilePath, sException,sStack } ) { }
        public FAError_ReadError(Exception e) : base(e) { }
    }
    public class FAError_LicenceCheck : FAError_FormattedException
    {
        /// <summary>
        /// {0} receives the message and {1} the stack.
        /// </summary>
        public FAError_LicenceCheck(string sMessage , string sStack) : 
            base(LANG.err_lic_check_error_2p,new string[] { sMessage, sStack } ) { }
        public FAError_LicenceCheck(Exception e) : base(e) { }
    }
    public class FAError_SQLStoredProcedureParameter : FAError_FormattedException
    {
        /// <summary>
        /// The three values fill {0} with the procedure, {1} with the exception text and {2} with
        /// the stack; the execution error below uses the same order with its own LANG key.
        /// </summary>
        public FAError_SQLStoredProcedureParameter(string sProc, string sException, string sStack) : 
            base(LANG.err_sql_proc_parameters_3p, 
            new string[] { sProc, sException, sStack } ) { }
        public FAError_SQLStoredProcedureParameter(Exception e) : base(e) { }
    }
    public class FAError_LogReadError : FAError_FormattedException
    {
        public FAError_LogReadError(string sLog) : 
            base(LANG.err_log_read_1p, new string[] { sLog }) { }
        public FAError_LogReadError(Exception e) : base(e) { }
    }
    public class FAError_SQLCommandExecution : FAError_FormattedException
    {
        public FAError_SQLCommandExecution(string sProc, string sException, string sStack) : 
            base(LANG.err_sql_proc_execution_3p, 
            new string[] { sProc,sException,sStack } ) { }
        public FAError_SQLCommandExecution(Exception e) : base(e) { }
    }
    public class FAError_Licence_Type_Missmatch : FAError_FormattedException
    {
        public FAError_Licence_Type_Missmatch(string sTaskName) : 
            base(LANG.err_task_licence_mismatch_1p, new string[] { sTaskName }) { }
        public FAError_Licence_Type_Missmatch(Exception e) : base(e) { }
    }
    public class FAError_MismatchType : FAError_FormattedException
    {
        /// <summary>
        /// The order is swapped relative to the parameters: {0} receives sWrongTypeName and {1}
        /// receives sTypeName.
        /// </summary>
        public FAError_MismatchType(string sTypeName, string sWrongTypeName) : 
            base(LANG.err_type_mismatch_2p, 
            new string[] { sWrongTypeName,sTypeName }) { }
        public FAError_MismatchType(Exception e) : base(e) { }
    }
    public class FAError_PrintTrayError : FAError_FormattedException
    {
        /// <summary>
        /// {0} is the selected tray and {1} the default one.
        /// </summary>
        public FAError_PrintTrayError (string sSelectedTray, string sDefaultTray) : 
            base(LANG.err_printer_wrong_tray_2p, 
            new string[] { sSelectedTray, sDefaultTray }) { }
        public FAError_PrintTrayError(Exception e) : base(e) { }
    }
    public class FAError_InvalidParameter : FAError_FormattedException
    {
        /// <summary>
        /// The two overloads use different LANG keys: this one fills {0} with the name and {1} with
        /// the description, while the single-argument one below fills only {0}.
        /// </summary>
        public FAError_InvalidParameter(string sName, string description) : 
            base(LANG.err_parameter_invalid_2p, new string[] { sName, description }) { }
        public FAError_InvalidParameter(string sName) : 
            base(LANG.err_parameter_invalid_1p, new string[] { sName }) { }
        public FAError_InvalidParameter(Exception e) : base(e) { }
    }
    public class FAError_FileOpenError : FAError_FormattedException
    {
        public FAError_FileOpenError(string sName) : 
            base(LANG.err_file_open_error, new string[] { sName }) { }
        public FAError_FileOpenError(Exception e) : base(e) { }
    }
    public class FAError_ObjectNull : FAError_FormattedException
    {
        public FAError_ObjectNull(string sName) : 
            base(LANG.err_object_null_1p, new string[] { sName }) { }
        public FAError_ObjectNull(Exception e) : base(e) { }
    }
    public class FAError_StackTooLong : FAError_FormattedException
    {
        /// <summary>
        /// Both limits arrive as strings, so callers format any numbers themselves before throwing.
        /// </summary>
        public FAError_StackTooLong(string sCurrent, string sMax) : 
            base(LANG.err_stack_too_long_2p, 
            new string[] { sCurrent, sMax }) { }
        public FAError_StackTooLong(Exception e) : base(e) { }
    }
    public class FAError_TaskNotRecognised : FAError_FormattedException
    {
        /// <summary>
        /// {0} is the name of the unrecognised task.
        /// </summary>
        public FAError_TaskNotRecognised(string sName) :
            base(LANG.err_task_not_recognised_1p, new string[] { sName }) { }
        public FAError_TaskNotRecognised(Exception e) : base(e) { }
    }

    public class FAError_BackgroundWorkerNotCancelledTypeName : FAError_FormattedException
    {
        /// <summary>
        /// {0} receives the worker's type and {1} its name.
        /// </summary>
        public FAError_BackgroundWorkerNotCancelledTypeName(string sType , string sName) :
            base(LANG.err_background_worker_not_cancelled_2p, new string[] { sType, sName })
        { }
        public FAError_BackgroundWorkerNotCancelledTypeName(Exception e) : base(e) { }
    }
    public class FAError_BackgroundWorkerNotCancelled : FAError_BaseException
    {
        /// <summary>
        /// Passes LANG.err_background_worker_not_cancelled to the base constructor as the message
        /// itself, without Languages.getText; the batch, IPO, beta and licence-null errors below do
        /// the same.
        /// </summary>
        public FAError_BackgroundWorkerNotCancelled() :
            base(LANG.err_background_worker_not_cancelled) { }
        public FAError_BackgroundWorkerNotCancelled(Exception e) : base(e) { }
    }
    public class FAError_BatchSheetWrongFilesReturned : FAError_BaseException
    {
        public FAError_BatchSheetWrongFilesReturned() :
            base(LANG.err_wrong_files_returned_from_batch) { }
        public FAError_BatchSheetWrongFilesReturned(Exception e) : base(e) { }
    }
    public class FAError_IPOsNotStopped : FAError_BaseException
    {
        public FAError_IPOsNotStopped() :
            base(LANG.err_ipos_not_stopped) { }
        public FAError_IPOsNotStopped(Exception e) : base(e) { }
    }
    public class FAError_Beta_Expired : FAError_BaseException
    {
        public FAError_Beta_Expired() :
            base(LANG.err_beta_expired) { }
        public FAError_Beta_Expired(Exception e) : base(e) { }
    }
    public class FAError_LicenceNull : FAError_BaseException
    {
        public FAError_LicenceNull() : base(LANG.err_licence_null) { }
        public FAError_LicenceNull(Exception e) : base(e) { }
    }
    public class FAError_ParamCannotBeEmpty : FAError_FormattedException
    {
        /// <summary>
        /// The name of the empty parameter fills {0}.
        /// </summary>
        public FAError_ParamCannotBeEmpty(string sParamName) : 
            base (LANG.err_Empty_Param_1p, new string [] { sParamName }){ }
        public FAError_ParamCannotBeEmpty(Exception e) : base(e) { }
    }
    public class FAError_TaskImportException : FAError_FormattedException
    {
        /// <summary>
        /// {0} is the task name, {1} the message and {2} the stack.
        /// </summary>
        public FAError_TaskImportException(string sTaskName, string sMessage, string sStack) : 
            base(LANG.err_imported_task_exception_3p, new string[] { sTaskName,sMessage, sStack }) { }
        public FAError_TaskImportException(Exception e) : base(e) { }
    }
    public class FAError_ImportTypeNotFound : FAError_FormattedException
    {
        public FAError_ImportTypeNotFound(string sTypeName) :
            base(LANG.err_imported_type_missing_1p, new string[] { sTypeName }) { }
        public FAError_ImportTypeNotFound(Exception e) : base(e) { }
    }
    public class FAError_NonUniqueName : FAError_FormattedException
    {
        public FAError_NonUniqueName(string sName) :
            base(LANG.err_Non_Unique_Name_1p, new string[] { sName }) { }
        public FAError_NonUniqueName(Exception e) : base(e) { }
    }
    public class FAError_TypeNotFound : FAError_FormattedException
    {
        public FAError_TypeNotFound(string sName) :
            base(LANG.err_type_not_found_1p, new string[] { sName }) { }
        public FAError_TypeNotFound(Exception e) : base(e) { }
    }
    public class FAError_BatchSheetMismatch : FAError_FormattedException
    {
        /// <summary>
        /// {0} is what was found in the batch and {1} what was expected.
        /// </summary>
        public FAError_BatchSheetMismatch(string sVarFound , string sVarExpected) :
            base(LANG.err_invalid_file_in_batch_2p, new string[] { sVarFound, sVarExpected }) { }
        public FAError_BatchSheetMismatch(Exception e) : base(e) { }
    }
    public class FAError_DoesNotBelongInBatch : FAError_FormattedException
    {
        public FAError_DoesNotBelongInBatch(string sFile) :
            base(LANG.err_does_not_belong_in_batch_1p, new string[] { sFile }) { }
        public FAError_DoesNotBelongInBatch(Exception e) : base(e) { }
    }
    public class FAError_IncompatibleSoftwareRunning : FAError_FormattedException
    {
        /// <summary>
        /// {0} names the conflicting program; the already-running error below uses the same single
        /// placeholder.
        /// </summary>
        public FAError_IncompatibleSoftwareRunning(string sProg) : 
            base(LANG.err_incompatible_software_running_1p, new string[] { sProg } ){ }
        public FAError_IncompatibleSoftwareRunning(Exception e) : base(e) { }
    }
    public class FAError_SoftwareAlreadyRunning : FAError_FormattedException
    {
        public FAError_SoftwareAlreadyRunning(string sProg) :
            base(LANG.err_software_already_running_1p, new string[] { sProg }) { }
        public FAError_SoftwareAlreadyRunning(Exception e) : base(e) { }
    }
    public class FAError_IPOLimitExceeded : FAError_FormattedException
    {
        /// <summary>
        /// tIPO.FullName is read while the argument array is built, so a null tIPO throws
        /// NullReferenceException before the base constructor runs. A null FullName, as for a
        /// generic type parameter, formats as empty text.
        /// </summary>
        public FAError_IPOLimitExceeded(string sTaskName, Type tIPO) :
            base(LANG.err_ipo_limit_exceeded_2p, new string[] { sTaskName , tIPO.FullName }) { }
        public FAError_IPOLimitExceeded(Exception e) : base(e) { }
    }

    public class FAError_HTTPException : FAError_FormattedException
    {
        /// <summary>
        /// Unlike the other three-value errors, the URL comes last: {0} is the exception text, {1}
        /// the stack and {2} the URL.
        /// </summary>
        public FAError_HTTPException(string sException, string sStack, string sURL) : 
            base(LANG.err_http_exception_3p, new string[] { sException, sStack, sURL }) { }
        public FAError_HTTPException(Exception e) : base(e) { }
    }


}
