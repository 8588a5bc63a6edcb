/*
 * Static helpers for Windows-style file work. They build backslash paths, write, read and
 * base64-encode file contents, count and size folders, and poll a file or folder until it stops
 * changing. They also walk a tree one directory per call, pick unused names and group files by
 * extension. The class keeps no state, so order matters only inside a call. For example,
 * setTextContent removes the old file and creates the parent folder before writing, and renameFile
 * relies on getUniqueName or deleteFile to free the target. Several methods catch errors and
 * report them as false, empty or zero rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using Microsoft.Win32;

using MireTra.Agnostic.Error;
using System.Threading;

namespace MireTra.Agnostic.File
{
    public class FAFileFunctions
    {
        /// <summary>
        /// True only for a local fixed disk: paths that start with a backslash count as Network,
        /// and removable or optical drives also give false.
        /// </summary>
        public static bool isFileOnFixedDrive(string sFilePath)
        {
            return getFileDriveType(sFilePath) == DriveType.Fixed;
        }

        public static DriveType getFileDriveType(string sFilePath)
        {
            // A leading backslash, as in a UNC share path, is classed as Network without building
            // a DriveInfo for it.
            if (sFilePath.StartsWith("\\"))
                return DriveType.Network;

            return new DriveInfo(sFilePath).DriveType;
        }

        /// <summary>
        /// Every element except the last gets a trailing backslash. The last element counts as a
        /// file name when its final five characters contain a dot, and as a folder otherwise.
        /// Example: ("C:\a", "b", "c.txt") gives "C:\a\b\c.txt", and ("C:\a", "b", "c") gives
        /// "C:\a\b\c\". A folder such as "my.dir" has a dot in "y.dir", so it gets no slash. At
        /// least one element is required.
        /// </summary>
        public static string appendSubPaths(string sBase, params string[] subPathsElements)
        {
            sBase = appendFolderSlashes(sBase);

            if (subPathsElements != null)
            {
                if (subPathsElements.Length > 1)
                    for (int iSub = 0; iSub < subPathsElements.Length-1; iSub++)
                        sBase += appendFolderSlashes(subPathsElements[iSub]);

                string sSub = subPathsElements[subPathsElements.Length - 1];
                int iLast=((sSub.Length>5) ? sSub.Length-5:0);
                if (sSub.Substring(iLast).Contains("."))
                    sBase += subPathsElements[subPathsElements.Length - 1];
                else
                    sBase += appendFolderSlashes(subPathsElements[subPathsElements.Length - 1]);
            }

            return sBase;
        }

        /// <summary>
        /// Adds exactly one backslash when it is missing: "C:\a" becomes "C:\a\", and "C:\a\" is
        /// returned unchanged. Forward slashes are not recognised.
        /// </summary>
        public static string appendFolderSlashes(string sBase)
        {
            if (!sBase.EndsWith("\\"))
                sBase += "\\";

            return sBase;
        }

        /// <summary>
        /// With a product name the result ends in a backslash. With "" it is the bare common
        /// application data path with no trailing backslash, unlike getProgramDataPath.
        /// </summary>
        public static string getSpecialFolder(string sProductName)
        {

            String sPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            
            if(sProductName!="") //if the parameter equals empty string then return the common application data folder itself
                sPath = sPath + "\\" + sProductName + "\\";

            return sPath;
        }

        /// <summary>
        /// Adds each subdirectory with a backslash before and after it, so ("P", "a", "b") ends in
        /// "\P\a\b\". The leading appendFolderSlashes covers the slashless base an empty product
        /// name gives. A call with only a product name binds to the single-parameter overload
        /// above.
        /// </summary>
        public static string getSpecialFolder(string sProductName, params string[] sSubDirectories)
        {

            String sPath = getSpecialFolder(sProductName);
            foreach (String sSubDirectory in sSubDirectories)
            {
                sPath = appendFolderSlashes(sPath) + sSubDirectory;
                if (!sPath.EndsWith("\\"))
                    sPath += "\\";
            }

            return sPath;
        }

        /// <summary>
        /// Reads the product version from the file version resource of the assembly that contains
        /// this class, which need not be the running executable.
        /// </summary>
        public static string getWholeVersionNumber()
        {
            Assembly Asm = Assembly.GetExecutingAssembly();
            FileVersionInfo FVI = FileVersionInfo.GetVersionInfo(Asm.Location);

            return FVI.ProductVersion;
        }

        public static int getBuildNumber()
        {
            Assembly Asm = Assembly.GetExecutingAssembly();
            FileVersionInfo FVI = FileVersionInfo.GetVersionInfo(Asm.Location);

            return FVI.FileBuildPart;
        }

        /// <summary>
        /// Looks up the lowercased extension, dot included, as a key under HKEY_CLASSES_ROOT, so
        /// the answer depends on what the local machine has registered.
        /// </summary>
        public static string getMimeType(string sPath)
        {

            //default mime type to be sent back if nothing is found
            string sMimeType = "application/unknown";

            //get the file extension
            string sExtn = System.IO.Path.GetExtension(sPath).ToLower();

            //descend to the content type of a file by file extension
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sExtn);

            //check whether anything is found
            if (regKey != null && regKey.GetValue("Content Type") != null)
                sMimeType = regKey.GetValue("Content Type").ToString();

            //send back the found mime type
            return sMimeType;
        }

        /// <summary>
        /// Deletes any existing file first; deleteFile clears its attributes, so a read-only file
        /// is replaced too. If that delete fails, opening the writer throws. The parent folder is
        /// created before writing, and StreamWriter writes UTF-8 without a byte order mark.
        /// </summary>
        public static void setTextContent(string sPath, string sContent)
        {
            deleteFile(sPath);

            createSubDirectoryInPath(sPath);

            using (StreamWriter sw = new StreamWriter(sPath))
            {
                try
                {
                    sw.Write(sContent);
                    sw.Flush();
                }
                finally
                {
                    sw.Close();
                }
            }
        }

        public static void setTextContent(FileInfo fi, string sContent)
        {
            setTextContent(fi.FullName, sContent);
        }

        /// <summary>
        /// Encodes the UTF-16 little-endian bytes of the text, so "A" becomes bytes 41 00 and then
        /// "QQA=". Decoding must use the same encoding to get the text back.
        /// </summary>
        public static string encodeToBase64(string sPlain)
        {
            byte[] bytDocument = System.Text.Encoding.Unicode.GetBytes(sPlain);
            return Convert.ToBase64String(bytDocument, 0, bytDocument.Length);
        }
        
        public static string encodeFileToBase64(string sPath)
        {
            return encodeToBase64(new FileInfo(sPath));
        }

        /// <summary>
        /// Loads the whole file into one byte array sized from the stream length, then encodes it
        /// in a single call, so memory use grows with file size.
        /// </summary>
        public static string encodeToBase64(FileInfo fi)
        {
            FileStream fs = null;
            byte[] b;
            long lOffset;
            try
            {
                fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read);
                b = new byte[fs.Length];
                lOffset = fs.Read(b, 0, (int)fs.Length);
                fs.Close();
            }
            catch
            {
                // Closes the stream before rethrowing so a failed read does not leave the file
                // handle open.
                if (fs != null)
                    fs.Close();
                throw;
            }

            string sB64;
            try
            {
                sB64 = Convert.ToBase64String(b, 0, b.Length);
            }
            catch { throw; }

            return sB64;
        }

        /// <summary>
        /// A malformed string throws FormatException before the file is touched. FileMode.Create
        /// then replaces any existing file, but the folder must already exist, because this method
        /// creates none.
        /// </summary>
        public static void decodeFromBase64ToFile(string sPath, string sB64)
        {
            byte[] b;
            try
            {
                b = Convert.FromBase64String(sB64);
            }
            catch { throw; }

            try
            {
                FileStream fs = new FileStream(sPath, FileMode.Create, FileAccess.Write);
                fs.Write(b, 0, b.Length);
                fs.Close();
            }
            catch { throw; }
        }

        public static int getFileCount(string sPath, bool bRecursive)
        {
            return getFileCount(new DirectoryInfo(sPath), bRecursive);
        }

        /// <summary>
        /// A missing folder gives 0 instead of throwing. Recursive mode also counts files in every
        /// nested subfolder.
        /// </summary>
        public static int getFileCount(DirectoryInfo di, bool bRecursive)
        {
            if (!di.Exists)
                return 0;

            return di.GetFiles("*.*", (bRecursive) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).Length;
        }

        public static int getFolderCount(string sPath, bool bRecursive)
        {
            return getFolderCount(new DirectoryInfo(sPath), bRecursive);
        }

        /// <summary>
        /// Same rules as getFileCount but for folders: 0 when the folder is missing, all nested
        /// levels when recursive.
        /// </summary>
        public static int getFolderCount(DirectoryInfo di, bool bRecursive)
        {
            if (!di.Exists)
                return 0;

            return di.GetDirectories("*", (bRecursive) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).Length;
        }

        /// <summary>
        /// Adds up the lengths of the files directly in the folder, then, if recursive, the totals
        /// of each subfolder. Files of 100 and 200 bytes plus a subfolder holding 50 give 300, or
        /// 350 recursively. A missing path throws.
        /// </summary>
        public static long getFolderMemorySize(string sPath, bool bRecursive)
        {
            var files = Directory.EnumerateFiles(sPath);

            var currentSize = files.Select(fFile => new { fFile, fInfo = new FileInfo(fFile) })
                    .Sum(a => a.fInfo.Length);


            if (bRecursive)
            {
                var dirs = Directory.EnumerateDirectories(sPath);
                currentSize += dirs.Sum(sSub => getFolderMemorySize(sSub, true));
            }

            return currentSize;
        }

        /// <summary>
        /// Both snapshots must share the same FullName to count as equal, so this compares two
        /// views of one path taken at different times. The cheap checks run first, and the full
        /// recursive size walk runs last.
        /// </summary>
        public static Boolean areDirectoriesInformationDifferent(DirectoryInfo di1, DirectoryInfo di2)
        {
            if (di1 == null || di2 == null)
                return true;

            if (di1.FullName != di2.FullName)
                return true;
            if (di1.Exists != di2.Exists)
                return true;
            if (di1.GetFiles().Length != di2.GetFiles().Length)
                return true;
            if (di1.GetDirectories().Length != di2.GetDirectories().Length)
                return true;
            if (getFolderMemorySize(di1.FullName, true) != getFolderMemorySize(di2.FullName, true))
                return true;

            return false;
        }

        public static Boolean isFileStable(string sPath, int iPollingPeriod=100)
        {
            return isFileStable(new FileInfo(sPath), iPollingPeriod);
        }

        /// <summary>
        /// Records name, length and UTC last write time, then rechecks about every 50 ms until the
        /// period ends. Any change or exception gives false; a file deleted during polling throws
        /// on Length and so gives false. A stable file blocks the caller for roughly the whole
        /// period. A period of 0 or less skips the loop and reports existence alone.
        /// </summary>
        public static Boolean isFileStable(FileInfo fi, int iPollingPeriod = 100)
        {
            Boolean bStable = fi.Exists;
            try
            {
                if (bStable)
                {
                    String sOriginalFullName = fi.FullName;
                    Int64 lOriginalLength = fi.Length;
                    DateTime dtOriginalRecordTime = fi.LastWriteTimeUtc;

                    DateTime dtThreashold = DateTime.UtcNow.AddMilliseconds(iPollingPeriod);

                    while (DateTime.UtcNow < dtThreashold && fi.Exists)
                    {
                        fi.Refresh();

                        if (sOriginalFullName != fi.FullName ||
                            lOriginalLength != fi.Length ||
                            dtOriginalRecordTime != fi.LastWriteTimeUtc)
                        {
                            bStable = false;
                            break;
                        }
                        System.Threading.Thread.Sleep(50);
                    }
                }
            }
            catch
            {
                bStable = false;
            }

            return bStable;
        }

        public static Boolean isFolderStable(string sPath, Boolean bRecursive, int iPollingPeriod = 500)
        {
            return isFolderStable(new DirectoryInfo(sPath), bRecursive, iPollingPeriod);
        }

        /// <summary>
        /// Compares top-level file and folder counts, the folder's last write time and its total
        /// size on each pass. When recursive, changes deeper down are seen only through the size,
        /// so a rename that keeps sizes equal goes unnoticed. Each pass re-measures the size, so
        /// large trees can stretch the wait past the period.
        /// </summary>
        public static Boolean isFolderStable(DirectoryInfo di, Boolean bRecursive, int iPollingPeriod = 500)
        {
            Boolean bStable = di.Exists;
            try
            {
                if (bStable)
                {
                    int iOriginalFiles = di.GetFiles().Length;
                    int iOriginalDirs = di.GetDirectories().Length;
                    long iOriginalSize = getFolderMemorySize(di.FullName, bRecursive);
                    DateTime dtOriginalRecordTime = di.LastWriteTimeUtc;

                    DateTime dtThreashold = DateTime.UtcNow.AddMilliseconds(iPollingPeriod);

                    while (DateTime.UtcNow < dtThreashold && di.Exists)
                    {
                        di.Refresh();

                        if (iOriginalFiles != di.GetFiles().Length ||
                            iOriginalDirs != di.GetDirectories().Length ||
                            dtOriginalRecordTime != di.LastWriteTimeUtc ||
                            iOriginalSize != getFolderMemorySize(di.FullName, bRecursive))
                        {
                            bStable = false;
                            break;
                        }
                        System.Threading.Thread.Sleep(50);
                    }
                }
            }
            catch
            {
                bStable = false;
            }

            return bStable;
        }

        /// <summary>
        /// Unlike getFileCount, a missing folder is not checked here, so the DirectoryInfo call
        /// throws.
        /// </summary>
        public static FileInfo[] getFiles(DirectoryInfo dir, Boolean bRecursive, String sSearch = "*.*")
        {
            return dir.GetFiles(sSearch, (bRecursive) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        }

        public static FileInfo[] getFiles(String sDir, Boolean bRecursive, String sSearch = "*.*")
        {
            return getFiles(new DirectoryInfo(sDir), bRecursive, sSearch);
        }

        /// <summary>
        /// Starts each call with the skip flag cleared, so sLastSub alone decides where the walk
        /// resumes.
        /// </summary>
        public static FileInfo[] getSubDirFiles(String sRoot, ref String sLastSub)
        {
            Boolean bPrevSubsSkimmed = false;
            return getSubDirFiles(sRoot, ref sLastSub, ref bPrevSubsSkimmed);
        }

        /// <summary>
        /// Returns the files of the next directory after sLastSub, in pre-order with each root
        /// before its subfolders in GetDirectories order, that has files at its top level, and
        /// moves sLastSub there. Example: root R with no files and subfolders A and B, both holding
        /// files. The first call returns A's files. The second skips A, whose match sets the shared
        /// flag, and returns B's. The third returns nothing and leaves sLastSub at B.
        /// </summary>
        public static FileInfo[] getSubDirFiles(String sRoot, ref String sLastSub, ref Boolean bPrevSubsSkimmed)
        {
            DirectoryInfo diRoot = new DirectoryInfo(sRoot);
            List<FileInfo> lFile = new List<FileInfo>();

            // If the remembered folder is gone, the walk restarts from the root.
            if (!Directory.Exists(sLastSub))
                sLastSub = "";

            if (diRoot.Exists)
            {
                if (bPrevSubsSkimmed || sLastSub == "")
                {
                    //if we are on a more recent directory  
                    lFile.AddRange(diRoot.GetFiles("*.*", SearchOption.TopDirectoryOnly));
                    if (lFile.Count > 0)
                        sLastSub = sRoot;
                }

                // The flag turns true at the folder that matches sLastSub, and because it is
                // passed by ref it stays true for every folder visited after it.
                if (lFile.Count == 0)
                {
                    //if nothing new found in this top directory
                    if (!bPrevSubsSkimmed) bPrevSubsSkimmed = (sRoot == sLastSub);

                    DirectoryInfo[] subDirs = diRoot.GetDirectories();
                    foreach (DirectoryInfo di in subDirs)
                    {
                        lFile.AddRange(getSubDirFiles(di.FullName, ref sLastSub, ref bPrevSubsSkimmed));
                        if (lFile.Count > 0)
                        {
                            break;
                        }
                    }
                }
            }
            return lFile.ToArray();
        }

        /// <summary>
        /// Returns the files of the first directory that has any, and sets sEndPath to that
        /// directory, or to "" when none is found. With the flag true, roots come before their
        /// subfolders; with it false, subfolders come first and the root last. Example: R and its
        /// subfolder A both hold files, sEndPath is "": true returns R's files, false returns A's.
        /// </summary>
        public static FileInfo[] getSubDirFiles(String sPath, ref String sEndPath, Boolean bRootFilesBeforeSubDirectories)
        {
            List<FileInfo> lFile = new List<FileInfo>();
            DirectoryInfo diRoot = new DirectoryInfo(sPath);
            if (diRoot.Exists)
            {
                // In root-first mode, a folder equal to sEndPath has its own files skipped, but
                // its subfolders are still searched.
                if (bRootFilesBeforeSubDirectories && sPath!=sEndPath)
                {
                    lFile.AddRange(diRoot.GetFiles("*.*", SearchOption.TopDirectoryOnly));
                    if (lFile.Count > 0)
                        sEndPath = sPath;
                }

                if (lFile.Count == 0)
                {
                    DirectoryInfo[] subDirs = diRoot.GetDirectories();
                    foreach (DirectoryInfo di in subDirs)
                    {
                        lFile.AddRange(getSubDirFiles(di.FullName, ref sEndPath, bRootFilesBeforeSubDirectories));
                        if (lFile.Count > 0)
                        {
                            break;
                        }
                    }
                }

                // In subfolders-first mode, the root's own files are taken only after every
                // subfolder came back empty.
                if (lFile.Count == 0 && !bRootFilesBeforeSubDirectories)
                {
                    lFile.AddRange(diRoot.GetFiles("*.*", SearchOption.TopDirectoryOnly));
                    if (lFile.Count > 0)
                        sEndPath = sPath;
                }

                // Every level that finds nothing clears sEndPath, so later siblings and callers
                // see "" after a fruitless subtree.
                if (lFile.Count==0)
                    sEndPath = "";
            }
            else
                sEndPath = "";

            return lFile.ToArray();
        }

        /// <summary>
        /// Always ends in a backslash, ready for a file or folder name to be appended.
        /// </summary>
        public static string getProgramDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\";
        }

        /// <summary>
        /// sNewFileName is a bare name placed in the same folder. On success it is replaced by the
        /// full new path, for example "C:\in\b001.txt" when b.txt already existed and overwriting
        /// was off. Any failure is swallowed and gives false with sNewFileName unchanged, though
        /// the attributes may already have been reset.
        /// </summary>
        public static Boolean renameFile(string sFilePath, ref string sNewFileName, Boolean bOverWrite)
        {
            FileInfo fi = new FileInfo(sFilePath);
            Boolean bSuccess = false;

            if (fi.Exists)
            {
                try
                {
                    fi.Attributes = FileAttributes.Normal;
                    string sNewPath = Path.GetDirectoryName(sFilePath) + "\\" + sNewFileName;
                    // Without overwrite the target gets a numbered free name. With overwrite the
                    // existing target is deleted first, because MoveTo does not replace files.
                    if(!bOverWrite) sNewPath = getUniqueName(sNewPath);
                    else deleteFile(sNewPath);
                    fi.MoveTo(sNewPath);
                    sNewFileName = sNewPath;
                    bSuccess = true;
                }
                catch { }
            }

            return bSuccess;
        }

        /// <summary>
        /// Returns true only when the file existed and was removed. A missing file or any failure
        /// gives false without throwing. Attributes are reset first so read-only files can be
        /// deleted.
        /// </summary>
        public static Boolean deleteFile(string sPath)
        {
            FileInfo fi = new FileInfo(sPath);
            Boolean bSuccess = false;

            if (fi.Exists)
            {
                try
                {
                    fi.Attributes = FileAttributes.Normal;
                    fi.Delete();
                    bSuccess = true;
                }
                catch { }
            }

            return bSuccess;
        }

        /// <summary>
        /// A free path is returned exactly as given, and the new extension applies only to
        /// candidates built after a collision. Candidates add a three-digit counter starting at
        /// 001: if "r.txt" and "r001.txt" exist, the result is "r002.txt". After 999 the counter
        /// widens to "1000". A new extension "pdf" gets its dot added. Only files are checked, not
        /// folders with the same name.
        /// </summary>
        public static string getUniqueName(string sPath, string sNewExtention = "")
        {
            Int32 iCount=1;
            string sOrigPath = sPath;

            while (System.IO.File.Exists(sPath))
            {
                string sDir = Path.GetDirectoryName(sOrigPath);
                string sFileName = Path.GetFileNameWithoutExtension(sOrigPath);
                string sExt = sNewExtention;
                if (sExt == "")
                    sExt = Path.GetExtension(sOrigPath);
                else
                {
                    if (!sExt.StartsWith("."))
                        sExt = "."+ sExt;
                }
                // Always rebuilt from the original path, so counters replace each other instead of
                // piling up.
                sPath = sDir + "\\" + sFileName + iCount.ToString("D3") + sExt;
                iCount++;
            }
            return sPath;
        }

        /// <summary>
        /// Tries the path with a trailing backslash, then numbered variants from 001 upward until
        /// no folder exists there; "C:\out" taken gives "C:\out001\".
        /// </summary>
        public static String getUniquePath(String sPath)
        {
            Int32 iCount=1;
            sPath += (sPath.EndsWith("\\")) ? "" : "\\";
            String sStart = sPath;

            DirectoryInfo di = new DirectoryInfo(sPath);

            while (di.Exists)
            {
                di = new DirectoryInfo(getNextUniquePathIteration(sStart, iCount++));
            }

            return di.FullName;
        }

        /// <summary>
        /// Drops one trailing backslash before adding the padded counter, so ("C:\out\", 2) gives
        /// "C:\out002\".
        /// </summary>
        public static String getNextUniquePathIteration(String sPath, int iCount)
        {
            if (sPath.EndsWith("\\"))
                sPath = sPath.Substring(0, sPath.Length - 1);
            return sPath + iCount.ToString("D3") + "\\";
        }

        /// <summary>
        /// Expects a lowercase extension without a dot; anything not listed, including "", falls to
        /// ETC.
        /// </summary>
        private static FAFileTypeGroup getFileTypeByExtension(String sExt)
        {
            switch (sExt)
            {
                case "pdf":
                    return FAFileTypeGroup.PDF;
                case "jpg":
                case "jpeg":
                case "png":
                case "gif":
                case "giff":
                case "bmp":
                    return FAFileTypeGroup.IMG;
                case "tif":
                case "tiff":
                    return FAFileTypeGroup.TIFF;
                case "psd":
                    return FAFileTypeGroup.PSD;
                case "dwg":
                case "dxf":
                    return FAFileTypeGroup.CAD;
                case "txt":
                case "xml":
                    return FAFileTypeGroup.TXT;
                case "doc":
                case "docx":
                case "odt":
                case "rtf":
                    return FAFileTypeGroup.WORD;
                case "ppt":
                case "pptx":
                case "odp":
                    return FAFileTypeGroup.SLIDE;
                case "xls":
                case "xlsx":
                case "ods":
                    return FAFileTypeGroup.CELL;
                case "html":
                case "htm":
                case "mht":
                    return FAFileTypeGroup.HTML;
                case "msg":
                    return FAFileTypeGroup.MSG;
                default:
                    return FAFileTypeGroup.ETC;
            }

        }

        /// <summary>
        /// Normalises "Report.PDF" to "pdf" and so to PDF; a file with no extension maps to ETC.
        /// </summary>
        public static FAFileTypeGroup getFileType(String sPath)
        {
            String sExt = Path.GetExtension(sPath).ToLower().Replace(".","");

            return getFileTypeByExtension(sExt);
        }

        /// <summary>
        /// Only TXT and ETC files are read, so files with unlisted extensions are read as text too,
        /// while other groups give "". Each line gets "\r\n", the last one included. A count of -1
        /// reads everything, 0 reads nothing, and 2 turns "a", "b", "c" into "a\r\nb\r\n".
        /// </summary>
        public static String getTextContent(String sPath, Int32 iLineCount=-1)
        {
            String sContent = "";

            switch (getFileType(sPath))
            {
                case FAFileTypeGroup.TXT:
                case FAFileTypeGroup.ETC:
                    using (var reader = new StreamReader(sPath))
                    {
                        try
                        {

                            String sLine;
                            // The count is tested and decremented before ReadLine, so reading
                            // stops without consuming an extra line.
                            while (iLineCount-- != 0 && (sLine = reader.ReadLine()) != null)
                                sContent += sLine + "\r\n";
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }
                    break;
                default:
                    sContent = "";
                    break;
            }
            return sContent;
        }

        /// <summary>
        /// Same rules as getTextContent, but returns the lines without terminators, or an empty
        /// array for non-text groups.
        /// </summary>
        public static String[] getTextContentAsLineArray(String sPath, Int32 iLineCount=-1)
        {
            Queue<String> qLine = new Queue<String>();

            switch (getFileType(sPath))
            {
                case FAFileTypeGroup.TXT:
                case FAFileTypeGroup.ETC:
                    using (var reader = new StreamReader(sPath))
                    {
                        try
                        {

                            String sLine;
                            while (iLineCount-- != 0 && (sLine = reader.ReadLine()) != null)
                                qLine.Enqueue(sLine);
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }
                    break;
            }
            return qLine.ToArray();
        }

        /// <summary>
        /// Groups that getFileType maps extensions to; ETC is the fallback for anything unlisted.
        /// </summary>
        public enum FAFileTypeGroup
        {
	        TXT,
	        PDF,
	        IMG,
	        WORD,
	        SLIDE,
	        CELL,
	        HTML,
	        MSG,
            TIFF,
            PSD,
            CAD,
	        ETC
        }

        /// <summary>
        /// When the flag is false, the root folder itself is deleted with everything in it, not
        /// just its subfolders. When true, the method works depth-first and removes a subfolder
        /// only once it has no files and no folders left. So in R\A\B with B empty, B goes and then
        /// A goes, while R always stays.
        /// </summary>
        public static void deleteSubFolders(String sPath, Boolean bOnlyIfNoFilesFound)
        {
            DirectoryInfo diRoot = new DirectoryInfo(sPath);
            if (diRoot.Exists)
            {
                if (bOnlyIfNoFilesFound)
                {
                    DirectoryInfo[] diSubs = diRoot.GetDirectories("*", SearchOption.TopDirectoryOnly);
                    foreach (DirectoryInfo diSub in diSubs)
                    {
                        deleteSubFolders(diSub.FullName, bOnlyIfNoFilesFound);
                        // Pruning the children first lets a folder that only held empty folders be
                        // deleted in the same pass.
                        if (FAFileFunctions.getFolderCount(diSub, false) == 0 && (!bOnlyIfNoFilesFound || FAFileFunctions.getFileCount(diSub, false) == 0))
                            diSub.Delete(false);
                    }
                }
                else
                    diRoot.Delete(true);
            }
        }

        /// <summary>
        /// Takes a file path and creates its parent folder with any missing levels; for "C:\a\b\"
        /// the parent is "C:\a\b", so folder b is created.
        /// </summary>
        public static void createSubDirectoryInPath(string sPath)
        {
            String sDir = Path.GetDirectoryName(sPath);
            DirectoryInfo di = new DirectoryInfo(sDir + "\\");
            if (!di.Exists) di.Create();
        }
    }
}
