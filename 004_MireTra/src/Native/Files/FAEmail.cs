/*
 * Collects the pieces of one outgoing email: plain data (sender, subject, body, recipient lists,
 * SMTP settings) and six named sub-containers of files that later feed the body, the recipient
 * lists and the attachments. Files added through addFiles also pass through incrementBatchCount,
 * which tracks how many distinct members of a batch have arrived and how many the batch file
 * announces. isReady compares those two counts and otherwise falls back to isAtLimit, which checks
 * the attachment container against optional count and size limits. The getFormatted methods drain
 * their file containers, turning body files into text and recipient files into deduplicated
 * addresses. merge folds another FAEmail into this one and fills only fields that are still empty.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MireTra.Native.Files
{
    public class FAEmail : FAFileTypeContainer
    {
        /// <summary>
        /// Number of distinct batch member file IDs seen by incrementBatchCount; isReady compares
        /// it with iBatchMax.
        /// </summary>
        private int iBatchCount = 0;
        /// <summary>
        /// Expected member count, taken from the most recently added batch file; it stays 0 until a
        /// batch file arrives.
        /// </summary>
        private int iBatchMax = 0;
        private int iNumber = 1;
        /// <summary>
        /// -1 turns off the attachment count check in isAtLimit; any other value is compared with
        /// &gt;=.
        /// </summary>
        private int iFileCountLimit = -1;
        /// <summary>
        /// -1 turns off the attachment size check; otherwise it is compared with the attachment
        /// container's running total.
        /// </summary>
        private long iFileSizeLimit = -1;
        private String sLastFileIDInBatch = "";
        /// <summary>
        /// IDs already counted, so a member file added twice raises iBatchCount only once.
        /// </summary>
        private HashSet<String> lBatchFileIDs = new HashSet<String>();
        private int iOf = 1;
        private String sSubject = "";
        private String sFrom = "";
        private String sBody = "";
        private ushort iSMTP = 0;
        /// <summary>
        /// Recipient addresses; addContactTo keeps each list free of exact duplicates.
        /// </summary>
        private List<String>
                sTo = new List<String>(),
                sCC = new List<String>(),
                sBCC = new List<String>();
        private String
                sSMTP = "", //host
                sSMTPU = "", //user
                sSMTPP = ""; //pass
        /// <summary>
        /// bSSL starts true, so SSL stays on unless setSSL(false) is called; the other flags start
        /// false.
        /// </summary>
        private bool
            bSent = false,
            bSendAnon = false,
            bHTML = false,
            bSSL = true;
        //Type of files
        private FAFileTypeContainer
            lBodies = new FAFileTypeContainer("bodies"),
            lBodyVars = new FAFileTypeContainer("bodyVars"),
            lTos = new FAFileTypeContainer("tos"),
            lCCs = new FAFileTypeContainer("ccs"),
            lBCCs = new FAFileTypeContainer("bccs"),
            lAttachments = new FAFileTypeContainer("att");
        
        public FAEmail(String sName) : base(sName) { }
        #region Mutators

        /// <summary>
        /// For each file that is part of a batch, a batch file sets iBatchMax to its own file
        /// count, and a later batch file overwrites it. Any other member is counted once per ID.
        /// Files not part of a batch are ignored. Example: a batch file reporting 3, then members
        /// A, B and A again, gives iBatchMax 3 and iBatchCount 2.
        /// </summary>
        public void incrementBatchCount(params FAFileType[] ft)
        {
            foreach (FAFileType f in ft)
            {
                if (f.isPartOfBatch())
                {
                    if (f.isBatchFile())
                    {
                        iBatchMax = ((FABatchFile)f).getFileCount();
                    }
                    else
                    {
                        // Each distinct ID is counted once; any repeat of an ID is skipped.
                        if (lBatchFileIDs.Add(f.getID()))
                        {
                            //New File ID of a batch, not the entire batch being added
                            ++iBatchCount;
                            sLastFileIDInBatch = f.getID();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counting runs for every passed file before the base add, whether or not bUnique lets the
        /// base keep it; repeated IDs are filtered by lBatchFileIDs instead.
        /// </summary>
        public override void addFiles(bool bUnique=true,params FAFileType[] f)
        {
            this.incrementBatchCount(f);
            base.addFiles(bUnique,f);
        }

        /// <summary>
        /// Ready when no batch members were counted, when the count equals the announced total, or
        /// when the attachments reach a limit. Example: a batch file announces 3 and two members
        /// have arrived, so 2 vs 3 waits unless isAtLimit is true; the third member makes it ready.
        /// Members that arrive before their batch file leave iBatchMax at 0, so they wait too.
        /// </summary>
        public bool isReady()
        {
            //No batch and.... batch is completed
            if (iBatchCount == 0) return true;

            //There is a batch and it's completed!
            if (iBatchCount == iBatchMax) return true;

            //There's a batch .... and the email is at it's limit. Gotta send!
            if (isAtLimit()) return true;

            //No batch, and we don't need to send this time around
            return false;
        }

        #region Body
        public void setBodyHTML(bool h)
        {
            this.bHTML = h;
        }

        public bool isBodyHTML()
        {
            return this.bHTML;
        }

        public void setSSL(bool s)
        {
            bSSL = s;
        }

        public bool useSSL()
        {
            return bSSL;
        }
        #endregion

        #region Files
        /// <summary>
        /// These six adders all use unique mode, so a file already held by the target container is
        /// skipped.
        /// </summary>
        public void addBodyFiles(params FAFileType[] t)
        {
            lBodies.addFiles(true, t);
        }

        public void addBodyVarFiles(params FAFileType[] t)
        {
            lBodyVars.addFiles(true, t);
        }

        public void addToFiles(params FAFileType[] t)
        {
            lTos.addFiles(true, t);
        }

        public void addCCFiles(params FAFileType[] t)
        {
            lCCs.addFiles(true, t);
        }

        public void addBCCFiles(params FAFileType[] t)
        {
            lBCCs.addFiles(true, t);
        }

        public void addAttachmentFiles(params FAFileType[] t)
        {
            lAttachments.addFiles(true, t);
        }

        /// <summary>
        /// Each removeAll method hands back that container's files and leaves the container empty.
        /// </summary>
        public FAFileType[] removeAllBodyFiles()
        {
            return lBodies.removeAllFiles();
        }

        public FAFileType[] removeAllBodyVarFiles()
        {
            return lBodyVars.removeAllFiles();
        }

        public FAFileType[] removeAllToFiles()
        {
            return lTos.removeAllFiles();
        }

        public FAFileType[] removeAllCCFiles()
        {
            return lCCs.removeAllFiles();
        }

        public FAFileType[] removeAllBCCFiles()
        {
            return lBCCs.removeAllFiles();
        }

        public FAFileType[] removeAllAttachments()
        {
            return lAttachments.removeAllFiles();
        }

        /// <summary>
        /// Returns null when there are no attachments, because removeFileAt rejects index 0 on an
        /// empty list.
        /// </summary>
        public FAFileType removeFirstAttachment()
        {
            return lAttachments.removeFileAt(0);
        }
        #endregion

        #region Files Container By Type
        /// <summary>
        /// These return the live containers held in the fields, so callers that remove from them
        /// change this email, as merge and the getFormatted methods do.
        /// </summary>
        public FAFileTypeContainer getBodyFileContainer()
        {
            return this.lBodies;
        }
        public FAFileTypeContainer getBodyVarFileContainer()
        {
            return this.lBodyVars;
        }
        public FAFileTypeContainer getTosFileContainer()
        {
            return this.lTos;
        }
        public FAFileTypeContainer getCCsFileContainer()
        {
            return this.lCCs;
        }
        public FAFileTypeContainer getBCCsFileContainer()
        {
            return this.lBCCs;
        }
        public FAFileTypeContainer getAttachmentFileContainer()
        {
            return this.lAttachments;
        }
        #endregion

        #region Attachment Count
        public int getAttachmentCount()
        {
            return lAttachments.getFileCount();
        }
        #endregion

        #region Attachment File Size
        /// <summary>
        /// The value is the container's running sum, which leaves out batch files and counts only
        /// files added in unique mode.
        /// </summary>
        public long getAttachmentsTotalFileSize()
        {
            return lAttachments.getTotalFileSize();
        }
        #endregion

        #region Usernames and Passwords

        public bool isAnon()
        {
            return bSendAnon;
        }

        public void setAnon(bool a)
        {
            this.bSendAnon = a;
        }

        public void setSMTPHost(String h)
        {
            this.sSMTP = h;
        }

        public void setSMTPPort(ushort p)
        {
            this.iSMTP = p;
        }

        public void setSMTPUser(String u)
        {
            this.sSMTPU = u;
        }

        public void setSMTPPass(String p)
        {
            this.sSMTPP = p;
        }

        #endregion

        #region Job/Sent stuff

        public String getSMTPHost()
        {
            return sSMTP;
        }

        public ushort getSMTPPort()
        {
            return iSMTP;
        }

        public String getSMTPUser()
        {
            return sSMTPU;
        }

        public String getSMTPPass()
        {
            return sSMTPP;
        }

        public void setSent(bool s)
        {
            this.bSent = s;
        }

        public bool isSent()
        {
            return this.bSent;
        }

        public void setNummber(int i)
        {
            this.iNumber = i;
        }

        public int getNumber()
        {
            return iNumber;
        }



        public void setFileSizeLimit(int i)
        {
            this.iFileSizeLimit = i;
        }

        public long getFileSizeLimit()
        {
            return this.iFileSizeLimit;
        }

        public void setFileCountLimit(int i)
        {
            this.iFileCountLimit = i;
        }

        public int getFileCountLimit()
        {
            return this.iFileCountLimit;
        }

        public void setOfSet(int i)
        {
            this.iOf = i;
        }

        public int getOfSet()
        {
            return this.iOf;
        }

        #endregion

        #region Actual Data
        public void setBody(String b)
        {
            this.sBody = b;
        }

        public String getBody()
        {
            return sBody;
        }

        public void setFrom(String f)
        {
            this.sFrom = f;
        }

        public String getFrom()
        {
            return sFrom;
        }

        public void setSubject(String s)
        {
            this.sSubject = s;
        }

        public String getSubject()
        {
            return sSubject;
        }

        /// <summary>
        /// Uses List.Contains, so matching is exact and case-sensitive; two addresses that differ
        /// only in case are both kept.
        /// </summary>
        private bool containsContact(ref List<String> l, String c)
        {
            return l.Contains(c);
        }

        private String[] getAllContactsFor(ref List<String> l)
        {
            return l.ToArray();
        }

        /// <summary>
        /// Adds each address that is not yet present, in order; repeats within c itself are also
        /// dropped because the list is checked again after every add.
        /// </summary>
        private void addContactTo(ref List<String> l, params String[] c)
        {
            foreach (String s in c)
            {
                if (!containsContact(ref l, s))
                {
                    l.Add(s);
                }
            }
        }

        public String[] getAllTos()
        {
            return getAllContactsFor(ref sTo);
        }

        public String[] getAllCCs()
        {
            return getAllContactsFor(ref sCC);
        }

        public String[] getAllBCCs()
        {
            return getAllContactsFor(ref sBCC);
        }

        public void addTo(params String[] t)
        {
            addContactTo(ref this.sTo, t);
        }

        public void addCC(params String[] cc)
        {
            addContactTo(ref this.sCC, cc);
        }

        public void addBCC(params String[] bcc)
        {
            addContactTo(ref this.sBCC, bcc);
        }

        #endregion

        #endregion Mutators
        #region Overrides

        /// <summary>
        /// Casts c to FAEmail, so merging any other container type throws InvalidCastException.
        /// Text fields are copied only where this email's value is the empty string, and contact
        /// lists are joined without duplicates.
        /// </summary>
        public override void merge(FAFileTypeContainer c)
        {
            //Body of email will... presumably be the same?
            FAEmail incomingEmail = ((FAEmail)c);
            if (this.getName() == "") this.setName(incomingEmail.getName()); //Silly, but necessary
            if (this.getFrom() == "") this.setFrom(incomingEmail.getFrom()); //Silly, but necessary
            if (this.getSubject() == "") this.setSubject(incomingEmail.getSubject()); //Silly, but necessary            
            if (this.getBody() == "") this.setBody(incomingEmail.getBody()); //Silly, but necessary

            //Grab all my contacts if I have them
            this.addTo(incomingEmail.getAllTos());
            this.addCC(incomingEmail.getAllCCs());
            this.addBCC(incomingEmail.getAllBCCs());

            //Add all the files
            this.addAttachmentFiles(incomingEmail.removeAllFiles());

            // The incoming email's main files were already moved into this email's attachments
            // above; each typed container is now drained into its match here, so the incoming
            // email ends with every container empty.
            this.lBodies.merge(incomingEmail.getBodyFileContainer());
            this.lBodyVars.merge(incomingEmail.getBodyVarFileContainer());
            this.lTos.merge(incomingEmail.getTosFileContainer());
            this.lCCs.merge(incomingEmail.getCCsFileContainer());
            this.lBCCs.merge(incomingEmail.getBCCsFileContainer());
            this.lAttachments.merge(incomingEmail.getAttachmentFileContainer());

        }
        #endregion

        #region Logic
        /// <summary>
        /// Example: with a count limit of 5 and five attachments, 5 &gt;= 5 returns true; with both
        /// limits at -1 this always returns false.
        /// </summary>
        public bool isAtLimit()
        {
            //Check for file count, super easy!
            if (getFileCountLimit() != -1 && getAttachmentCount() >= getFileCountLimit())
                return true;

            //Check for file sizes
            if (getFileSizeLimit() != -1 && getAttachmentsTotalFileSize() >= getFileSizeLimit())
                return true;

            //Not at limit!
            return false;
        }
        #endregion Logic

        #region Helper

        /// <summary>
        /// Drains the body container from the front and appends to sBody: bad and batch files add
        /// their formatted data plus CRLF, other files add their raw content with no separator.
        /// Because the container ends empty, a second call returns only sBody.
        /// </summary>
        public String getFormattedBody()
        {
            String sTemp = getBody();
            while (getBodyFileContainer().getFileCount() > 0)
            {
                FAFileType f = getBodyFileContainer().removeFileAt(0);
                if (f.isBadFile())
                {
                    sTemp += ((FABadFile)f).getFormattedDataString() + "\r\n";
                }
                else if (f.isBatchFile())
                {
                    sTemp += ((FABatchFile)f).getFormattedDataString() + "\r\n";
                }
                else
                {
                    sTemp += f.getFileContent();
                }
            }
            return sTemp;
        }

        /// <summary>
        /// Drains the To container, splits each ordinary file into lines and adds them as
        /// addresses; bad and batch files are removed but add nothing. The result also holds
        /// addresses set directly with addTo, and later calls return the accumulated list.
        /// </summary>
        public String[] getFormattedTos()
        {
            while (getTosFileContainer().getFileCount() > 0)
            {
                FAFileType f = getTosFileContainer().removeFileAt(0);
                if (!f.isBadFile() && !f.isBatchFile())
                {
                    addTo(f.getFileContentAsTextLines());
                }
            }
            return getAllTos();
        }

        /// <summary>
        /// Same draining as getFormattedTos, applied to the CC container and list.
        /// </summary>
        public String[] getFormattedCCs()
        {
            while (getCCsFileContainer().getFileCount() > 0)
            {
                FAFileType f = getCCsFileContainer().removeFileAt(0);
                if (!f.isBadFile() && !f.isBatchFile())
                {
                    addCC(f.getFileContentAsTextLines());
                }
            }
            return getAllCCs();
        }

        /// <summary>
        /// Same draining as getFormattedTos, applied to the BCC container and list.
        /// </summary>
        public String[] getFormattedBCCs()
        {
            while (getBCCsFileContainer().getFileCount() > 0)
            {
                FAFileType f = getBCCsFileContainer().removeFileAt(0);
                if (!f.isBadFile() && !f.isBatchFile())
                {
                    addBCC(f.getFileContentAsTextLines());
                }
            }
            return getAllBCCs();
        }

        #endregion
    }
}
