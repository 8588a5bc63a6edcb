/*
 * Moves finished work files to their destination, with an email output that sends files through
 * SMTP. FAOutput is the base: it queues incoming files into a prepare list under a lock and keeps
 * the destination in the base IPO source slot. FAOutput_Email runs one pass of workingWhileLoop at
 * a time, in this order. It moves the files of sent emails to the post list, removes sent
 * containers, starts sending one ready email, then sorts newly prepared files into FAEmail
 * containers. The send is asynchronous, so the email class shares state with the SendCompleted
 * callback: a sending flag, the current message, and a list of email names that were sent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;

using MireTra.Native.Files;
using MireTra.Native.Tasks;
using MireTra.Native.Utility;

namespace MireTra.Native.IPOs.Outputs
{

    /*
        Base class for representing any Output IPO.
        Output IPOs transform files in a working state into files
        that are at their place of completion. Places like directory
        folders, or completion points like an SMTP server or web printer,
        unlike a Process IPO, ALL Output IPOs automatically delete files
        that they are complete with (the only exception being when their
        place of completion is a folder and the folder is not the same
        as the parent folder. This feature can be enabled/disabled.)
    */

    public class FAOutput : FAIPO
    {

        #region INIT
        /// <summary>
        /// Passes the task's base folder to the base class and registers this output's name as an
        /// applied variable. Both formatting flags start as true.
        /// </summary>
        public FAOutput(string name, string output, FATask t, int iFileLimit = int.MaxValue)
                    : base(name, output, t.getBaseFolder(), LANG.func_noun_output, iFileLimit)
        {
            /* Add the var appending order. */
            this.addAppliedVariable(LANG.func_var_string_last_output, this.getName(), FAVariableType.STRING);
            // doFormatBadFiles and formatBadFile both read this flag, so it starts as true unless
            // a later override changes it.
            this.setVariable(new FAVariable(LANG.func_var_bad_file_formatted, true));
            this.setVariable(new FAVariable(LANG.func_var_batch_file_formatted, true));
        }

        #region XML
        /*
            Imports from an XML Node in the exportToXML format listed below.

            Example:
            <fa_boot type="FAOutput">
                <fa_output_path>C:\Desktop\TestInput.pdf</fa_output_path>
                <fa_output_rule>copy</fa_output_rule>
                <!--
                    CHILD
                -->
            </fa_boot>
        */

        public FAOutput(XElement e) : base(e, LANG.func_noun_output) { }
        #endregion //XML
        #endregion //INIT

        #region GETTERS_N_SETTERS

        /* File Path */

        protected string getOutput()
        {
            // The destination path has no field of its own here; it reuses the base class's IPO
            // source value.
            return this.getIPOSource();
        }

        /// <summary>
        /// Writes the same base source value that getOutput reads, so the two always agree.
        /// </summary>
        protected void setOutput(string path)
        {
            this.setIPOSource(path);
        }

        /* COMPLETE Status */
        protected void setCompleted(bool u)
        {
            // Completion is kept in the base class's updated flag; the email output sets it once
            // its post list holds files.
            this.setUpdated(u);
        }
        #endregion //GETTERS_N_SETTERS

        #region XML
        /// <summary>
        /// Adds no elements of its own; the XML matches whatever the base class writes.
        /// </summary>
        public override XElement exportToXML()
        {
            return base.exportToXML();
        }

        /// <summary>
        /// Reads back only what the base class exported, in line with exportToXML.
        /// </summary>
        public override void importFromXML(XElement n)
        {
            base.importFromXML(n);
        }
        #endregion //XML


        #region ADV

        public bool doFormatBatchFiles()
        {
            // Reads the batch-formatting flag, which the constructor sets to true.
            return isVariableTrue(LANG.func_var_batch_file_formatted, true);
        }

        public bool doFormatBadFiles()
        {
            return isVariableTrue(LANG.func_var_bad_file_formatted, true);
        }

        /// <summary>
        /// Returns the files that were not accepted. If the prepare list is free, all files go in
        /// and an empty array comes back. If it is locked, nothing is added and the same array is
        /// returned so the caller can retry. For example, passing three files while locked returns
        /// those three.
        /// </summary>
        public FAFileType[] fileInSafely(params FAFileType[] f)
        {
            // Checking the lock first means this path never waits on a busy prepare list.
            if(!this.isPrepareFilesLocked())
            {
                this.fileIn(f);
                return (new FAFileType[] { });
            }
            return (f);
        }

        /// <summary>
        /// Adds files to the prepare list while holding its lock, then hands them to the base
        /// class.
        /// </summary>
        public override void fileIn(params FAFileType[] f)
        {
            // While this lock is held, a concurrent fileInSafely call gives its files back instead
            // of adding them.
            this.lockPrepareFiles();
            this.addPrepareFile(true, f);
            this.unlockPrepareFiles();

            // The base call runs after the prepare list has been unlocked.
            base.fileIn(f);
        }

        #endregion //ADV

        /// <summary>
        /// Reads the same flag as doFormatBadFiles, but through getVariableSafe with the BOOL type.
        /// </summary>
        public bool formatBadFile()
        {
            return this.getVariableSafe(LANG.func_var_bad_file_formatted, FAVariableType.BOOL).getValueAsBool();
        }
    }



    /// <summary>
    /// At most one message is in flight. sendReadyEmails starts a send only while bSending is
    /// false, and emailSent clears the flag. This matches SmtpClient, which allows only one
    /// SendAsync at a time per instance.
    /// </summary>
    public class FAOutput_Email : FAOutput
    {
        /*
            Outputs items as a Batch Email.

            Properties:
                * TO
                * CC
                * BCC
                * From
                * Body Text (Includes Variables)
                * Contains HTML
                * Body as Matching File
                * Body as Attachment if set
                * Body Text
                * Email Subject (Includes Variables)
                * More than one file per email.
                * More than one email.
        */

        #region VARS
        private System.Net.Mail.SmtpClient sClient;
        /// <summary>
        /// Holds the FAEmail containers by name. sortFilesIntoEmails fills it, sendReadyEmails
        /// reads it, and processSentEmails and clearUpSentEmails drain it.
        /// </summary>
        private FAFileTypeContainer_Manager emailManager = new FAFileTypeContainer_Manager();


        /// <summary>
        /// Names of emails whose send finished without error. emailSent adds them from the async
        /// user state, and processSentEmails removes each one once its container is found.
        /// </summary>
        private List<string> lReadyEmails = new List<string>();
        /// <summary>
        /// emailSent disposes this message, which releases its attachments once the send is over.
        /// </summary>
        private System.Net.Mail.MailMessage mCurrentEmail = null; /* Message currently being sent. */
        /// <summary>
        /// Set just before SendAsync and cleared in emailSent on both the error path and the
        /// success path.
        /// </summary>
        private bool bSending = false; /* Is showing that an email is in process of send. */

        /// <summary>
        /// Starts at construction time and is reset by each send. letSMTPSleep measures idle time
        /// from it.
        /// </summary>
        private DateTime dtLastEmailSent = DateTime.UtcNow;
        #endregion //VARS
        #region INIT
        /// <summary>
        /// Passes an empty output path because the destination is an SMTP server, not a folder. The
        /// defaults below act as fallbacks for per-file overrides in processEmail.
        /// </summary>
        public FAOutput_Email(string name, FATask t, int iFileLimit = int.MaxValue)
            : base(name, "", t, iFileLimit)
        {
            setVariable(LANG.func_var_string_smtp_host, "", FAVariableType.STRING);
            setVariable(LANG.func_var_int_smtp_port, 0, FAVariableType.INT);
            setVariable(LANG.func_var_string_smtp_user, "", FAVariableType.STRING);
            setVariable(LANG.func_var_string_smtp_pass, "", FAVariableType.STRING);
            setVariable(LANG.func_var_string_smtp_anon, false, FAVariableType.BOOL);
            setVariable(LANG.func_var_bool_smtp_ssl, true, FAVariableType.BOOL);

            setVariable(LANG.func_var_bool_email_use_file_as_body, false, FAVariableType.BOOL);
            setVariable(LANG.func_var_bool_email_use_file_as_body_var, false, FAVariableType.BOOL);
            setVariable(LANG.func_var_bool_email_use_file_as_to_list, false, FAVariableType.BOOL);
            setVariable(LANG.func_var_bool_email_use_file_as_cc_list, false, FAVariableType.BOOL);
            setVariable(LANG.func_var_bool_email_use_file_as_attachment, false, FAVariableType.BOOL);

            // processEmail reads the subject per file through getVariableOverride, so a file
            // variable can replace this text.
            setVariable(LANG.func_var_string_email_subject, "Email from " + getName(), FAVariableType.STRING);
            setVariable(LANG.func_var_string_email_from, MireTra_Flavour_Detail.getServiceName() + "@" +
                                                         MireTra_Flavour_Detail.getServiceName() + ".com", FAVariableType.STRING);
            setVariable(LANG.func_var_string_email_body_text, "This is an email from " + getName(), FAVariableType.STRING);
            setVariable(LANG.func_var_bool_email_body_html, false, FAVariableType.BOOL);

            addVariable(LANG.func_var_string_email_to, "recipient@domain.com", FAVariableType.STRING);
            addVariable(LANG.func_var_string_email_cc, "cc@domain.com", FAVariableType.STRING);
            addVariable(LANG.func_var_string_email_bcc, "bcc@domain.com", FAVariableType.STRING);

            // A value of -1 means no splitting; processEmail applies a limit only when it is
            // greater than zero.
            setVariable(LANG.func_var_int_email_attachments_split_by_count, -1, FAVariableType.INT);
            setVariable(LANG.func_var_int_email_attachments_split_by_size, -1, FAVariableType.LONGINT);
        }


        /*
            Imports from an XML Node in the exportToXML format used by the input below.

            Example:
            <fa_boot type="FAOutput_Email">
                <fa_output_path>C:\Desktop\TestInput.pdf</fa_output_path>
                <fa_output_rule>copy</fa_output_rule>
                <!--
                    CHILD
                -->
            </fa_boot>
        */

        public FAOutput_Email(XElement e) : base(e) { }
        #endregion //INIT
        #region OVERLOADS
        /// <summary>
        /// Releases the SMTP client when the object is finalized, if one is still open.
        /// </summary>
        ~FAOutput_Email()
        {
            this.disposeOfSMTP();
        }
        #endregion //OVERLOADS

        #region GETTERS_N_SETTERS

        #endregion //GETTERS_N_SETTERS

        /// <summary>
        /// Handles SendCompleted. The message is disposed first, on every path. On error, the
        /// failure is logged and recorded, and the name is not added to lReadyEmails, so that
        /// container's files stay where they are. On success, the user state (the email name passed
        /// at 360) is queued for processSentEmails. Both paths clear the sending flag so the next
        /// email can start.
        /// </summary>
        protected void emailSent(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (this.mCurrentEmail != null)
            {
                this.mCurrentEmail.Dispose();
                this.mCurrentEmail = null;
            }
            if (e.Error != null)
            {
                this.error(LANG.io_log_error_1p, e.Error.Message);
                this.development(LANG.io_log_error_stack_1p, e.Error.StackTrace);
                this.addError(e.Error);
                this.notSendingEmail();
                return;
            }
            lReadyEmails.Add((string)e.UserState);
            this.notSendingEmail();
        }


        /// <summary>
        /// Reuses the current client when its settings match the email's, and rebuilds it
        /// otherwise. An empty host throws. A port of 0 on the email takes the existing client's
        /// port, so when a client exists the comparison below does not treat the port as changed.
        /// </summary>
        protected System.Net.Mail.SmtpClient getLiveSMTPClient(FAEmail e)
        {
            string sHost = e.getSMTPHost();
            if (sHost == "")
            {
                throw (new FAError_ParamCannotBeEmpty(LANG.func_var_string_smtp_host));
            }
            int iPort = e.getSMTPPort();
            if ((iPort == 0) && (this.sClient != null))
            {
                iPort = this.sClient.Port;
            }
            bool bAnon = e.isAnon();
            string sUser = e.getSMTPUser();
            string sPass = e.getSMTPPass();
            System.Net.NetworkCredential nc = new System.Net.NetworkCredential(sUser, sPass);

            if (this.sClient != null)
            {
                // If any compared setting differs, the old client is disposed and a new one is
                // built below.
                if ((this.sClient.Host != sHost) || (this.sClient.Port != iPort) ||
                     (this.sClient.Credentials != nc) || (this.sClient.UseDefaultCredentials == !bAnon))
                {
                    this.disposeOfSMTP();
                }
            }

            if (this.sClient == null)
            {
                sClient = new System.Net.Mail.SmtpClient(sHost, iPort);
                // Anonymous sending switches off default credentials and skips setting the user
                // and password.
                sClient.UseDefaultCredentials = !bAnon;
                if (!bAnon)
                {
                    sClient.Credentials = nc;
                }
                this.sClient.EnableSsl = e.useSSL();
            }

            
            // Routes completion back to emailSent, which is how lReadyEmails and the sending flag
            // are updated.
            sClient.SendCompleted += new System.Net.Mail.SendCompletedEventHandler(this.emailSent);
            return (sClient);
        }

        /// <summary>
        /// Builds a MailMessage from an FAEmail. MailAddress throws on a malformed address, and
        /// that exception reaches the caller of sendFormattedEmail.
        /// </summary>
        protected System.Net.Mail.MailMessage getFormattedEmail(FAEmail e)
        {
            System.Net.Mail.MailMessage newEmail = new System.Net.Mail.MailMessage();
            newEmail.Subject = e.getSubject();
            newEmail.From = new System.Net.Mail.MailAddress(e.getFrom());

            string[] sTos = e.getFormattedTos();
            for (int i = 0; i < sTos.Length; i++)
            {
                newEmail.To.Add(new System.Net.Mail.MailAddress(sTos[i]));
            }
            
            sTos = e.getFormattedCCs();
            for (int i = 0; i < sTos.Length; i++)
            {
                newEmail.CC.Add(new System.Net.Mail.MailAddress(sTos[i]));
            }
            
            sTos = e.getFormattedBCCs();
            for (int i = 0; i < sTos.Length; i++)
            {
                newEmail.Bcc.Add(new System.Net.Mail.MailAddress(sTos[i]));
            }

            // removeAllAttachments empties the email's attachment list, so the attachments are
            // taken out at this point.
            FAFileType[] ft = e.removeAllAttachments();
            foreach (FAFileType f in ft)
            {
                System.Net.Mail.Attachment nAtt = null;
                if (f.isBatchFile())
                {
                    // Batch files are attached as a generated stream, named by batch name or ID,
                    // not read from a path.
                    nAtt = new System.Net.Mail.Attachment(((FABatchFile)f).getFormattedDataStringAsStream(),
                                                           ((FABatchFile)f).getBatchNameOrID(),
                                                           f.getMIMEType());
                }
                else if (f.isBadFile())
                {
                    // A bad file can add its original file as an extra attachment before its own
                    // report stream.
                    if (((FABadFile)f).getWithCorresponsingFile())
                    {
                        newEmail.Attachments.Add(new System.Net.Mail.Attachment(f.getPath()));
                    }

                    nAtt = new System.Net.Mail.Attachment(((FABadFile)f).getFormattedDataStringAsStream(),
                                                           ((FABadFile)f).tryToGetBadName(),
                                                           f.getMIMEType());
                }
                else
                {
                    // An empty MIME type is passed as null rather than as an empty string.
                    nAtt = new System.Net.Mail.Attachment(f.getPath(), f.getMIMEType() == "" ? null : f.getMIMEType());
                }
                if (nAtt != null)
                {
                    newEmail.Attachments.Add(nAtt);
                }
            }

            // The body and its HTML flag come from the FAEmail after the attachments are built.
            newEmail.Body = e.getFormattedBody();
            newEmail.IsBodyHtml = e.isBodyHTML();

            return (newEmail);
        }

        /*
            Send Email Async. This actually throws part of the sending onto a 
            thread created by the MailClient. That's why this class will do the
            sending IN ADDITION to sortFilesIntoEmails().
        */
        protected void sendFormattedEmail(FAEmail e)
        {
            // The returned client is not used here; the call keeps sClient current, and SendAsync
            // below runs on that field.
            this.getLiveSMTPClient(e);
            System.Net.Mail.MailMessage em = this.getFormattedEmail(e);
            /* Make sure we set the sending email no matter what the response is from sendAsync(). */
            this.sendingEmail();
            // Stored so emailSent can dispose the message when the send finishes.
            this.mCurrentEmail = em;
            // The email name is the user state that emailSent later adds to lReadyEmails.
            sClient.SendAsync(em, e.getName());
        }

        protected bool isSendingEmail()
        {
            return this.bSending;
        }

        protected void sendingEmail()
        {
            this.bSending = true;
        }

        protected void notSendingEmail()
        {
            this.bSending = false;
        }

        /// <summary>
        /// Scans every container, but sendFormattedEmail sets the sending flag before it returns,
        /// so at most one email starts per call. Other ready emails wait for later passes.
        /// </summary>
        protected void sendReadyEmails()
        {
            for (int i = 0; i < this.emailManager.getContainerCount(); i++)
            {
                FAEmail e = (FAEmail)this.emailManager.getContainerByIndex(i);
                if ((!this.isSendingEmail()) && e.isReady())
                {
                    this.sendFormattedEmail(e);
                    // Reset on each send so letSMTPSleep counts idle time from the latest one.
                    this.dtLastEmailSent = DateTime.UtcNow;
                }
            }
        }
        protected bool doSendSingle()
        {
            // Per-file sending is off unless the variable is set.
            return isVariableTrue(LANG.func_var_email_per_file, false);
        }

        protected long getSplitBySize()
        {
            // Returns -1 when the variable is absent, which means no size split.
            FAVariable sv = getVariableByName(LANG.func_var_email_batch_size_bytes);
            if (sv == null)
            {
                return (-1);
            }
            return (sv.getValueAsLongInt());
        }

        protected int getSplitByCount()
        {
            // Returns -1 when the variable is absent, which means no count split.
            FAVariable sv = getVariableByName(LANG.func_var_email_batch_count);
            if (sv == null)
            {
                return (-1);
            }
            return (sv.getValueAsInt());
        }

        /// <summary>
        /// Finds or creates the container for a file and fills in its settings. If the file belongs
        /// to a batch, the batch name replaces the given name.
        /// </summary>
        protected FAEmail processEmail(string sBatchName, FAFileType f)
        {
            if (f.isPartOfBatch()) { sBatchName = f.getBatchNameOrID(); }
            FAEmail eNewEmail = null;
            // A container is created here only when no container with this name exists yet.
            if (this.emailManager.containerExists(sBatchName) == false)
            {
                eNewEmail = new FAEmail(sBatchName);
            }
            /* Just do the file size add, as it's the only type that needs to add to an existing email. */
            int iPart = 0;
            string sBase = sBatchName;
            // Skips past full containers by adding a suffix. For example, if "Out" and "Out_1" are
            // at their limits and "Out_2" does not exist, the loop ends with iPart = 2 and the
            // name "Out_2".
            while (this.emailManager.containerExists(sBatchName) &&
                ((FAEmail)(this.emailManager.getContainer(sBatchName))).isAtLimit())
            {
                iPart++;
                sBatchName = string.Format("{0}_{1}", sBase, iPart);
            }

            if (eNewEmail == null)
            {
                if (this.emailManager.containerExists(sBatchName))
                {
                    // An existing container is taken out of the manager here; sortFilesIntoEmails
                    // adds it back after processing.
                    eNewEmail = (FAEmail)(this.emailManager.removeContainer(sBatchName));
                }
                else
                {
                    eNewEmail = new FAEmail(sBatchName);
                }
            }
            this.information(LANG.output_email_processing_file_2p, f.getID(), sBatchName);

            /* Now obtain the variables. Subject and bodytext can have vars apply to them. */
            string sCurr = this.getVariableOverride(LANG.func_var_string_email_subject, f, sBatchName);
            if (iPart > 0)
            {
                // Continuing the example, iPart = 2 appends the localized "part" word and the
                // number 3 to the subject, because (iPart + 1) is added as a number.
                sCurr = sCurr + " " + Languages.getText(LANG.func_noun_part) + " " + (iPart + 1);
            }
            eNewEmail.setSubject(sCurr);
            sCurr = this.getVariableOverride(LANG.func_var_string_email_from, f, this.getName() +
                           "@" + MireTra_Flavour_Detail.getDisplayName());
            eNewEmail.setFrom(sCurr);
            
            // Only the first of the body, body-variable, to, cc and bcc roles that is true applies
            // to a file. The attachment role is checked separately and defaults to true.
            if (this.getVariableOverride(LANG.func_var_bool_email_use_file_as_body, f, false))
            {
                eNewEmail.addBodyFiles(f);
            }
            else if (this.getVariableOverride(LANG.func_var_bool_email_use_file_as_body_var, f, false))
            {
                eNewEmail.addBodyVarFiles(f);
            }
            else if (this.getVariableOverride(LANG.func_var_bool_email_use_file_as_to_list, f, false))
            {
                eNewEmail.addToFiles(f);
            }
            else if (this.getVariableOverride(LANG.func_var_bool_email_use_file_as_cc_list, f, false))
            {
                eNewEmail.addCCFiles(f);
            }
            else if (this.getVariableOverride(LANG.func_var_bool_email_use_file_as_bcc_list, f, false))
            {
                eNewEmail.addBCCFiles(f);
            }
            if (this.getVariableOverride(LANG.func_var_bool_email_use_file_as_attachment, f, true))
            {
                eNewEmail.addAttachmentFiles(f);
            }

            // The body text replaces the email's body only when the override is not empty.
            sCurr = this.getVariableOverride(LANG.func_var_string_email_body_text, f, "");
            if (sCurr != "")
            {
                eNewEmail.setBody(sCurr);
            }


            /* TO, CC, BCC. All receipient variables where you can overload on a per file basis.*/
            FAVariable[] ret = f.getAllProcessedVariablesWithName(LANG.func_var_string_email_to);
            // Recipient variables set on the file come first, and all of their values are added.
            // Otherwise a single non-empty override value is used. sCurr is reassigned inside each
            // else-if condition.
            if ((ret != null) && (ret.Length > 0))
            {
                eNewEmail.addTo(FATypeConversionFunctions.convertVariableArrayToValueArray(ret));
            }
            else if ((sCurr = this.getVariableOverride(LANG.func_var_string_email_to, f, "")) != "")
            {
                eNewEmail.addTo(sCurr);
            }
            ret = f.getAllProcessedVariablesWithName(LANG.func_var_string_email_cc);
            if ((ret != null) && (ret.Length > 0))
            {
                eNewEmail.addCC(FATypeConversionFunctions.convertVariableArrayToValueArray(ret));
            }
            else if ((sCurr = this.getVariableOverride(LANG.func_var_string_email_cc, f, "")) != "")
            {
                eNewEmail.addCC(sCurr);
            }
            ret = f.getAllProcessedVariablesWithName(LANG.func_var_string_email_bcc);
            if ((ret != null) && (ret.Length > 0))
            {
                eNewEmail.addBCC(FATypeConversionFunctions.convertVariableArrayToValueArray(ret));
            }
            else if ((sCurr = this.getVariableOverride(LANG.func_var_string_email_bcc, f, "")) != "")
            {
                eNewEmail.addBCC(sCurr);
            }
           
            /* HTML body override. */
            eNewEmail.setBodyHTML(
                this.getVariableOverride(LANG.func_var_bool_email_body_html, f, false));

            /* SSL. */
            eNewEmail.setSSL(this.getVariableOverride(LANG.func_var_bool_smtp_ssl, f, true));

            /* Email Splitting Rules. */
            int iCountLimit = this.getVariableOverride(LANG.func_var_int_email_attachments_split_by_count, f, -1);
            // Limits are applied only when they are positive, so the default of -1 leaves the
            // email with no limit.
            int iSizeLimit = this.getVariableOverride(LANG.func_var_int_email_attachments_split_by_size, f, -1);
            if (iCountLimit > 0) { eNewEmail.setFileCountLimit(iCountLimit); }
            if (iSizeLimit > 0) { eNewEmail.setFileSizeLimit(iSizeLimit); }

            /* SMTP Value Override. */
            int iPort = this.getVariableOverride(LANG.func_var_int_smtp_port, f, 0);
            if (iPort > 0)
            {
                // If setting the port fails, a warning is logged and the email keeps its current
                // port.
                try
                {
                    eNewEmail.setSMTPPort((ushort)iPort);
                }
                catch
                {
                    this.warning(LANG.output_email_log_bad_port_1p, iPort.ToString());
                }
            }
            sCurr = this.getVariableOverride(LANG.func_var_string_smtp_host, f, "");
            if (sCurr != "")
            {
                eNewEmail.setSMTPHost(sCurr);
            }
            sCurr = this.getVariableOverride(LANG.func_var_string_smtp_user, f, "");
            if (sCurr != "")
            {
                eNewEmail.setSMTPUser(sCurr);
            }
            sCurr = this.getVariableOverride(LANG.func_var_string_smtp_pass, f, "");
            if (sCurr != "")
            {
                eNewEmail.setSMTPPass(sCurr);
            }
            // Unlike host, user and password, the anonymous flag is always written, with false as
            // the fallback.
            eNewEmail.setAnon(this.getVariableOverride(LANG.func_var_string_smtp_anon, f, false));
            // The file is added last, after all settings and limits are in place.
            eNewEmail.addFiles(true, f);
            

            return (eNewEmail);
        }

        /// <summary>
        /// Drains the process list one file at a time, giving each file a new name and a container.
        /// If processing fails: a bad file loses its corresponding-file flag; a batch file
        /// rethrows; any other file is wrapped as a bad file, adding one to the bad count and
        /// taking one from the file count. Processing is then retried once, and a second failure
        /// propagates.
        /// </summary>
        protected void sortFilesIntoEmails(object sender, DoWorkEventArgs e)
        {
            while(!this.cancelPending(sender, e) && (this.getProcessFileCount() > 0))
            {
                FAFileType f = this.removeFirstProcessFile();
                string sNewName = this.getNewEmailName(this.getName());
                FAEmail processed = null;
                try
                {
                    processed = this.processEmail(sNewName, f);
                    this.important(LANG.output_email_file_processed_2p, f.getOriginalFileName(), sNewName);
                }
                catch (System.Exception err)
                {
                    if (f.isBadFile())
                    {
                        ((FABadFile)f).setWithCorrespondingFile(false);
                    }
                    else if (f.isBatchFile())
                    {
                        throw;
                    }
                    else
                    {
                        f = new FABadFile(f, err.Message, err.StackTrace, false);
                        this.addToBadFileCount(1);
                        this.subtractFromFileCount(1);
                    }
                    /* Try again. */
                    processed = this.processEmail(sNewName, f);
                }
                // Adds the new or updated container back into the manager.
                this.emailManager.addContainer(processed, true, true);
            }
        }

        protected string getNewEmailName(string sBaseName)
        {
            // If the base name is taken, the suffix counts up from the current container count.
            // For example, with 2 containers and "Out" taken, the result is "Out_2", then "Out_3"
            // if that is taken too.
            int iNum = this.emailManager.getContainerCount();
            string sNew = sBaseName;
            while (this.emailManager.containerExists(sNew))
            {
                sNew = this.getName()+ "_" + iNum++;
            }
            return (sNew);
        }

        /// <summary>
        /// Loops while process files remain. Sorting happens only when neither the process list nor
        /// the post list is locked; otherwise it logs that it is busy and checks again.
        /// </summary>
        protected void prepareNewEmails(object sender, DoWorkEventArgs e)
        {
            this.trivial(LANG.output_pending_delete_log_file_count_1p,
                        this.getPrepareFileCount().ToString());
            while ((this.getProcessFileCount() > 0) && !this.cancelPending(sender, e))
            {
                if (!this.isProcessFilesLocked() && !this.isPostFilesLocked())
                {
                    // Both lists are locked so no files move in or out while they are being sorted
                    // into emails.
                    this.lockProcessFiles();
                    this.lockPostFiles();
                    try
                    {
                        this.sortFilesIntoEmails(sender, e);
                    }
                    /* Make sure that we can still unlock. */
                    catch
                    {
                            throw;
                    }
                    finally 
                    {
                        // The lists are unlocked in the reverse order of locking, even when
                        // sorting throws; the exception still propagates.
                        this.unlockPostFiles();
                        this.unlockProcessFiles();
                    }
                }
                else
                {
                    this.information(LANG.output_pending_delete_log_busy);
                }
            }
        }

        /// <summary>
        /// Moves the files of each sent email to the post list while holding the post lock.
        /// </summary>
        protected void processSentEmails(object sender, DoWorkEventArgs e)
        {
            this.lockPostFiles();
            if (this.isPostFilesLocked())
            {
                /*
                    Email containers are not removed after sent,
                    because after sending it informs that the email
                    was OR WAS NOT sent. Therefore this while loop uses
                    the Index to manage this a little better.
                */
                int i = 0;
                while ((this.lReadyEmails.Count > 0) &&
                        !this.cancelPending(sender, e) &&
                        (i < this.lReadyEmails.Count))
                {
                    /*
                        - Add them to the Post Q, if the name has been added
                        to the lReadyEmails List, it's always ready.
                    */
                    string sEmailName = this.lReadyEmails[i];
                    bool moved = false;
                    this.information(LANG.output_email_moving_files_1p, sEmailName);
                    // Each container is removed by index and then added back. The one whose name
                    // matches is marked sent and its files go to the post list.
                    for (int j = 0; j < this.emailManager.getContainerCount(); j++)
                    {
                        FAEmail e1 = (FAEmail)this.emailManager.removeContainer(j);
                        if (sEmailName == e1.getName())
                        {
                            e1.setSent(true);
                            this.addPostFile(true, e1.removeAllFiles());
                            moved = true;
                        }
                        this.emailManager.addContainer(e1, true, false);
                    }
                    if (moved)
                    {
                        // A matched name is removed and i stays put, because the next name shifts
                        // into slot i. An unmatched name is skipped and stays queued for a later
                        // pass.
                        this.lReadyEmails.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                  
                }
            }
            this.unlockPostFiles();
        }


        /* Remove already sent Emails. */
        protected void clearUpSentEmails()
        {
            // Going backwards means removing index i does not shift containers that have not been
            // checked yet.
            for (int i = this.emailManager.getContainerCount() - 1; i >= 0; i--)
            {
                FAEmail f = (FAEmail)this.emailManager.getContainerByIndex(i);
                if (f.isSent()) { this.emailManager.removeContainer(i); }
            }
        }


        /// <summary>
        /// Disposes the idle client, and the next send rebuilds it through getLiveSMTPClient.
        /// </summary>
        protected void letSMTPSleep()
        {
            if (this.sClient != null)
            {
                TimeSpan ts = new TimeSpan(DateTime.UtcNow.Ticks - this.dtLastEmailSent.Ticks);
                /* Give it 1 minute of leeway. */
                if ((ts.TotalMinutes > 1.0) && (this.emailManager.getContainerCount() == 0))
                {
                    this.disposeOfSMTP();
                }
            }
        }

        protected void disposeOfSMTP()
        {
            if (this.sClient != null)
            {
                this.sClient.Dispose();
                this.sClient = null;
            }
        }

        /// <summary>
        /// One pass of the output. Sent emails are finished first so completion can be flagged,
        /// then a ready email is sent. Newly prepared files are sorted after that, so emails built
        /// in this pass are sent on a later one. The idle check runs last.
        /// </summary>
        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            this.processSentEmails(sender, e);
            this.clearUpSentEmails();
            // Finished files in the post list mark this output as completed.
            if (this.getPostFileCount() > 0)
            {
                this.setCompleted(true);
            }

            if (!this.cancelPending(sender, e))
            {
                this.sendReadyEmails();
            }

            if (!this.cancelPending(sender, e))
            {
                /*  Why have it here? Because it allows for instanjection when fileIn() is called when during 
                    iClone loop. */
                this.moveAllFromPrepareToProcess();
                // Runs right after moving prepared files, so files added with fileIn earlier in
                // the pass are sorted in this same pass.
                this.prepareNewEmails(sender, e);
            }
            
            this.letSMTPSleep();
        }
        #region ADV

        #endregion //ADV



    }
}
