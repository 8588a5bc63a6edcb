/*
 * Defines the exceptions the library throws, all derived from FAError_BaseException, which derives
 * from System.Exception. Every exception is built through one of the two base constructors, so
 * FAStackLogger.testStack runs for each one created. Most subclasses follow one pattern: a
 * parameterless constructor whose message is Languages.getText for a fixed LANG key, and a
 * constructor that wraps another exception. Callers tell errors apart by catching the specific
 * type, while the message text is whatever Languages returns for the key.
 */
using System;

using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Proc;

namespace MireTra.Agnostic.Error
{
    public class FAError_BaseException : Exception
    {
        /// <summary>
        /// Message-only form, so the exception has no inner exception; testStack runs after the
        /// base Exception is set up.
        /// </summary>
        public FAError_BaseException(string sMessage) : base(sMessage) {
            FAStackLogger.testStack();
        }

        /// <summary>
        /// Copies the wrapped exception's message and keeps it as InnerException, so its stack
        /// trace stays reachable. A null argument throws NullReferenceException at e.Message before
        /// the base is built.
        /// </summary>
        public FAError_BaseException(Exception e) : base(e.Message, e) {
            FAStackLogger.testStack();
        }
    }

    public class FAError_NoError : FAError_BaseException
    {
        /// <summary>
        /// The localised text for the LANG key becomes the message, and the other parameterless
        /// constructors below repeat this.
        /// </summary>
        public FAError_NoError() : base(Languages.getText(LANG.err_No_Error)) { }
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

    public class FAError_FormattedException : FAError_BaseException
    {
        /// <summary>
        /// sBaseMessage goes through Languages.getText first, and the result is used as a
        /// String.Format pattern with the params: a pattern "{0} not found" with "Email" gives
        /// "Email not found". A pattern with more placeholders than arguments throws
        /// FormatException while the exception is being built.
        /// </summary>
        public FAError_FormattedException(string sBaseMessage, params string[] sParamName) : base(String.Format(Languages.getText(sBaseMessage), sParamName)) { }
        /// <summary>
        /// The parameter is an exception to wrap, handled like the other wrapping constructors.
        /// </summary>
        public FAError_FormattedException(Exception sBaseMessage) : base(sBaseMessage) { }
    }

    public class FAError_TaskImportNull : FAError_BaseException
    {
        public FAError_TaskImportNull() : base(Languages.getText(LANG.err_task_import_null)) { }
        public FAError_TaskImportNull(Exception e) : base(e) { }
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
        public FAError_ThreadTooDeep(Exception e) : base(e) { }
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
}
