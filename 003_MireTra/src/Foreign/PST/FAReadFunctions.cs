/*
 * Copies every message in a PST store to disk, in a directory tree that mirrors the store's
 * folders. extractTo opens the store and starts a depth-first walk at its root folder. Each folder
 * becomes a directory named from its display name. Each message is saved there as a .msg file
 * named from its delivery time, and that saved path is then handed to the Email read functions.
 */
using System;
using System.Linq;


using MireTra.Foreign;
using MireTra.Foreign.Email;
using Aspose.Email.Outlook;
using System.Runtime.InteropServices;
using System.IO;
namespace MireTra.Foreign.PST
{
    public static class FAReadFunctions
    {
        

        //http://www.aspose.com/Products/Aspose.Email/Features/Open-MSG-and-PST/CSharp/Extract-Messages-and-Attachments-from-PST.aspx
        public static void extractTo(String sPath, String sRootFolder)
        {
            FAAsposeLicence.setLicence();
            using (Aspose.Email.Outlook.Pst.PersonalStorage pst = Aspose.Email.Outlook.Pst.PersonalStorage.FromFile(sPath, false)) {
                extractFolder(pst, pst.RootFolder, sRootFolder);
            }
        }

        private static void extractFolder(Aspose.Email.Outlook.Pst.PersonalStorage p, Aspose.Email.Outlook.Pst.FolderInfo f, String sRoot)
        {
            String sDir = toFolderName(f.DisplayName);
            // The trailing backslash lets the folder name be appended to form a path. The
            // directory ends in a backslash, so createSubDirectoryInPath creates the folder
            // itself.
            if (!sRoot.EndsWith("\\")) sRoot += "\\";
            sDir = sRoot + sDir + "\\";
            Util.createSubDirectoryInPath(sDir);
            foreach (Aspose.Email.Outlook.Pst.MessageInfo message in f.GetContents())
            {
                Aspose.Email.Outlook.MapiMessage toReadMapi = p.ExtractMessage(message);
                DateTime d = toReadMapi.DeliveryTime;
                // The name is the year, then two-digit month, day, hour, minute and second, then
                // four-digit milliseconds, joined by underscores. For example, 45 ms becomes 0045.
                String sFileName = d.Year + "_" + d.Month.ToString("D2") + "_" + d.Day.ToString("D2") + "_" + d.Hour.ToString("D2") + "_" + d.Minute.ToString("D2") + "_" + d.Second.ToString("D2") + "_" + d.Millisecond.ToString("D4");
                sFileName += ".msg";
                sFileName = Util.makeFileSystemSafe(sFileName);
                // Messages with identical delivery times get 001, 002 and so on before the
                // extension, rather than overwriting each other.
                sFileName = Util.getUniqueName(sDir + sFileName);
                Util.createSubDirectoryInPath(sFileName);
                toReadMapi.Save(sFileName);
                // The message is saved first because both Email helpers are given the saved file's
                // path.
                MireTra.Foreign.Email.FAReadFunctions.extractMail(toReadMapi, sFileName);
                MireTra.Foreign.Email.FAReadFunctions.clearAttachments(sFileName);
                
            }
            if (f.HasSubFolders)
            {
                foreach (Aspose.Email.Outlook.Pst.FolderInfo child in f.EnumerateFolders()) {
                    // Passing this folder's directory as the root nests each child directory
                    // inside its parent.
                    extractFolder(p, child, sDir);
                }
            }
        }

        private static String toFolderName(String sName)
        {
            String s = Util.makeFileSystemSafe(sName);
            // Invalid file-name characters include both slashes, so a display name containing them
            // cannot create extra directory levels.
            foreach (char c in Path.GetInvalidFileNameChars()) s = s.Replace(c, '_');
            // A name made only of dots and spaces has its dots replaced, so ".." becomes "__" and
            // cannot point to a parent directory. An empty name stays empty, so that folder's
            // messages land directly in the parent directory.
            if (s.Trim(' ', '.').Length == 0) s = s.Replace('.', '_');
            return s;
        }
    }
}
