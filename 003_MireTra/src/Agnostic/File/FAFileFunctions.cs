using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;
using System.Diagnostics;
using System.Collections;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.File
{
	public class FAZip
	{
	}

	public class FAFileFunctions
	{
		public enum FAFileTypeGroup { TXT, PDF, IMG, WORD, SLIDE, CELL, HTML, MSG, TIFF, PSD, CAD, ETC }; 

		/// <summary>
		/// Returns the encoding found from a byte order mark, or eDefault (UTF8 when null) when
		/// there is no mark.
		/// </summary>
		public static Encoding getFileEncoding(string sPath, Encoding eDefault)
		{
			if (eDefault == null) eDefault = Encoding.UTF8;

			Encoding encReturn = eDefault;
			using(var sr = new StreamReader(sPath, eDefault, true))
			{
				// Sets encoding
				sr.Peek();
				encReturn = sr.CurrentEncoding;
			}
			return encReturn;
		}

		public static void serialiseObjectOfTypeToPath(object o, Type t, string sPath)
		{
			// Serialise the Settings Object
			XmlSerializer xs = new XmlSerializer(t);

			// StreamWriter overwrites any existing file and uses UTF-8.
			using (TextWriter tw = new StreamWriter(sPath))
			{
				// Write stream to buffer
				xs.Serialize(tw, o);
			}
		}
			
		public static object deserialiseObjectOfTypeFromPath(Type t, string sPath)
		{
			object oDeserialiseObjectOfType = null;

			// De Serialise the Output Object
			XmlSerializer xs = new XmlSerializer(t);
			// FileMode.Open throws when the file is missing.
			using (FileStream fs = new FileStream(sPath, FileMode.Open))
			{
				oDeserialiseObjectOfType = xs.Deserialize(fs);
			}

			return oDeserialiseObjectOfType;
		}

		public static bool isFileOnFixedDrive(string sFilePath)
		{
			return (getFileDriveType(sFilePath) == DriveType.Fixed);
		}

		public static DriveType getFileDriveType(string sFilePath)
		{
			//\\[server]\Folder or //[server]/folder are always network drives and not local drives to this station
			if (sFilePath.StartsWith("\\"))
			{
				return System.IO.DriveType.Network;
			}
			// DriveInfo throws for paths it cannot root, such as relative names.
			return new System.IO.DriveInfo(sFilePath).DriveType;
		}

		public static string appendSubPaths(string sBase, params String[] subPathsElements)
		{
			sBase = appendFolderSlashes(sBase);

			// this takes the string and then concatenates it producing base\sub for instance
			if (subPathsElements != null && subPathsElements.Length > 0)
			{
				int i;
				if (subPathsElements.Length > 1)
				{
					for (i = 0; i < subPathsElements.Length - 1; i++)
					{
						sBase += appendFolderSlashes(subPathsElements[i]);
					}
				}

				// last part of bass, might be a pseudo file or something that has a freaky dot in it
				string s = subPathsElements[subPathsElements.Length - 1];
				// The last element is treated as a file name when a dot appears in its final five
				// characters; "report.docx" gets no trailing slash, while "v1.2folder" does.
				int iSubSect = s.Length > 5 ? s.Length - 5 : 0;
				if (s.Substring(iSubSect).Contains("."))
				{
					// return filename, only if dot is only 5 characters from end, if none exist, just do last part
					sBase += subPathsElements[subPathsElements.Length - 1];
				}
				else
				{
					sBase += appendFolderSlashes(subPathsElements[subPathsElements.Length - 1]);
				}
			}
			return sBase;
		}

		public static string appendFolderSlashes(string sBase)
		{
			if (!sBase.EndsWith(@"\"))
			{
				sBase += @"\";
			}
			return sBase;
		}

		public static string getSpecialFolder(string sProductName)
		{
			//\ProgramData\[PRODUCT NAME]\
			string sReturn = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

			// if product name is "" it wont append any more, used for elysium, 
			if (sProductName != "")
			{
				// Yields ProgramData\name\ ; when the name is empty the path has no trailing
				// slash.
				sReturn += "\\" + sProductName + "\\";
			}
			return sReturn;
		}

		public static string getSpecialFolder(string sProductName, params string[] sSubDirectories)
		{
			string s = appendFolderSlashes(getSpecialFolder(sProductName));
			foreach (var sSD in sSubDirectories)
			{
				// Each subdirectory gets a trailing backslash added only when it has none.
				s += sSD;
				if (!s.EndsWith("\\"))
				{
					s += "\\";
				}
			}
			return s;
		}

		public static string getWholeVersionNumber()
		{
			Assembly objAssemb = Assembly.GetExecutingAssembly();
			FileVersionInfo objFV = FileVersionInfo.GetVersionInfo(objAssemb.Location);
			return objFV.ProductVersion;
		}

		public static int getBuildNumber()
		{
			Assembly objAssemb = Assembly.GetExecutingAssembly();
			FileVersionInfo objFV = FileVersionInfo.GetVersionInfo(objAssemb.Location);

			return objFV.FileBuildPart;
		}

		public static string getMimeType(string sPath)
		{
			string sReturn = "application/unknown";
			string fileExt = System.IO.Path.GetExtension(sPath).ToLower();
			Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(fileExt);
			// An extension with no Content Type value in the registry falls back to
			// application/unknown.
			if (regKey != null && regKey.GetValue("Content Type") != null)
			{
				sReturn = regKey.GetValue("Content Type").ToString();
			}
			return sReturn;
		}

		public static void setTextContent(string sPath, string sContent)
		{
			// Delete File
			deleteFile(sPath);

			// Create SubDirectory
			createSubDirectoryInPath(sPath);

			// The old file is deleted before writing, so a failed write leaves no file at all. The
			// output is UTF-8 with a byte order mark.
			using (var sw = new StreamWriter(sPath, false, Encoding.UTF8))
			{
				try
				{
					// Write, Flush, Close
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

		public static string encodeToBase64(string sPlain)
		{
			// Return the Encoded File
			var sPlainBytes = Encoding.Unicode.GetBytes(sPlain);
			// Uses Encoding.Unicode, which is UTF-16LE, so decoders must use the same encoding to
			// get the text back.
			return System.Convert.ToBase64String(sPlainBytes, 0, sPlainBytes.Length);
		}

		public static string encodeFileToBase64(string sPath)
		{
			// Encode the string
			return encodeToBase64(new FileInfo(sPath));
		}

		public static string encodeToBase64(FileInfo fi)
		{
			byte[] inArray;
			// Read the File
			FileStream fs = null;
			try
			{
				fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read);
				inArray = new byte[fs.Length];
				// A single Read call with the cast to int limits files to under 2 GB.
				fs.Read(inArray, 0, (int)fs.Length);
				fs.Close();
			}
			catch
			{
				if (fs != null) fs.Close();
				throw;
			}

			// Return the Encoded File
			try
			{

				return System.Convert.ToBase64String(inArray, 0, inArray.Length);
			}
			catch
			{
				throw;
			}
		}

		//Reads from Base64 coded string as bytes and writes bytes to a File
		public static void decodeFromBase64ToFile(string sPath, string sB64)
		{
			// Decode Base64 String
			byte[] outArray;
			try
			{
				outArray = System.Convert.FromBase64String(sB64);
			}
			catch
			{
				throw;
			}


			// Write the File from Byte Array
			try
			{
				// FileMode.Create truncates any existing file.
				FileStream fs = new FileStream(sPath, FileMode.Create, FileAccess.Write);
				fs.Write(outArray, 0, outArray.Length);
				fs.Close();
			}
			catch
			{
				throw;
			}
		}

		//How many items are in a specific Sub Directory.
		public static int getFileCount(string sPath, bool bRecursive, params string[] aIgnorePaths)
		{
			return getFileCount(new DirectoryInfo(sPath), bRecursive,true, aIgnorePaths);
		}

		/// <summary>
		/// When there are ignore paths, a file that matches more than one prefix is subtracted once
		/// for each match, so the count can drop below the true number of files.
		/// </summary>
		public static int getFileCount(DirectoryInfo di, bool bRecursive , bool bIncludeSystemFiles = true , params string[] aIgnorePaths)
		{
			if (!di.Exists)
				return 0;
			if (bIncludeSystemFiles)
			{
				// The fast path applies only when system files are included and there are no
				// ignore paths.
				if (aIgnorePaths == null || aIgnorePaths.Length == 0)
					return di.GetFiles("*.*", bRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).Length;
				
			}
			var aFiles = di.GetFiles("*.*", bRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
			var iEx = 0;
			foreach (var fi in aFiles)
			{
				// System files are excluded unless bIncludeSystemFiles is true.
				if (!bIncludeSystemFiles && fi.Attributes.HasFlag(FileAttributes.System))
				{
					iEx++;
					continue;
				}

				// Ignore prefixes take effect only for a recursive count.
				if (bRecursive && aIgnorePaths != null && aIgnorePaths.Length > 0)
					foreach (var s in aIgnorePaths)
						if ( s != "" && fi.FullName.ToLower().StartsWith(s.ToLower()))
							iEx++;
			}
			return aFiles.Length - iEx;
		}

		//How many folders are in a specific Sub Directory.
		public static int getFolderCount(string sPath, bool bRecursive)
		{
			return getFolderCount(new DirectoryInfo(sPath), bRecursive);
		}
		public static int getFolderCount(DirectoryInfo di, bool bRecursive)
		{
			if (!di.Exists)
				return 0;

			// Returns SubDirectories of current directory
			return di.GetDirectories("*", bRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).Length;
		}

		//How is the memory on a specific Sub Directory
		public static long getFolderMemorySize(string sPath, bool bRecursive)
		{
			// Adds up the sizes of the files in this folder and, when recursive, the sizes in
			// every subfolder.
			IEnumerable<string> fi = Directory.EnumerateFiles(sPath);
			var iTotalLength = (from sFile in fi 
								let fInfo = new FileInfo(sFile)
								select fInfo.Length).Sum();
			
			if(bRecursive)
			{
				IEnumerable<string> di = Directory.EnumerateDirectories(sPath);
				iTotalLength += (from sSub in di select getFolderMemorySize(sSub, true)).Sum();
			}
			
			return iTotalLength;
		}

		//What is different about 2 directory proposed information
		public static bool areDirectoriesInformationDifferent(DirectoryInfo di1, DirectoryInfo di2)
		{
			// A null on either side counts as a difference.
			if (di1 == null || di2 == null) return true;

			if (di1.FullName != di2.FullName) return true;

			if (di1.Exists != di2.Exists) return true;

			if (di1.GetFiles().Length != di2.GetFiles().Length) return true;

			if (di1.GetDirectories().Length != di2.GetDirectories().Length) return true;

			if (getFolderMemorySize(di1.FullName, true) != getFolderMemorySize(di2.FullName, true)) return        true;

			//Values of info returned mean its the same, even if DirectoryInfo is initialed separately
			return false;
		}

		//Is a file still stable and not being written too
		public static bool isFileStable(string sPath, int iPollingPeriod = 100)
		{
			return isFileStable(new FileInfo(sPath), iPollingPeriod);
		}

		/// <summary>
		/// Polls for iPollingPeriod milliseconds, in 50 ms steps, and reports false if the size,
		/// write time or name changes or if an error is raised.
		/// </summary>
		public static bool isFileStable(FileInfo fi, int iPollingPeriod = 100)
		{
			// A file that does not exist reports false. One that disappears during the poll ends
			// the loop and still reports true.
			bool bReturn = fi.Exists;
			try
			{
				if (bReturn)
				{
					string sTempFullName = fi.FullName;
					long lTempSize = fi.Length;
					DateTime dTempDateModif = fi.LastWriteTimeUtc;

					DateTime iStartTime = System.DateTime.UtcNow;
					DateTime iSterileTime = iStartTime.AddMilliseconds(iPollingPeriod);

					while (System.DateTime.UtcNow < iSterileTime && fi.Exists)
					{
						fi.Refresh();
						if (sTempFullName != fi.FullName || lTempSize != fi.Length || dTempDateModif != fi.LastWriteTimeUtc)
						{
							bReturn = false;
							break;
						}
						else
						{
							System.Threading.Thread.Sleep(50);
						}
					}
				}
			}
			catch
			{
				bReturn = false;
			}

			return bReturn;
		}

		public static bool isFolderStable(string sPath, bool bRecursive, int iPollingPeriod = 500)
		{
			return isFolderStable(new DirectoryInfo(sPath), bRecursive, iPollingPeriod);
		}

		public static bool isFolderStable(DirectoryInfo di, bool bRecursive, int iPollingPeriod = 500)
		{
			bool bReturn = di.Exists;
			try
			{
				if (bReturn)
				{
					// The counts cover only the top level, while the size follows bRecursive.
					int iTempFilesCount	= di.GetFiles().Length;
					int iTempDirsCount	= di.GetDirectories().Length;
					long lTempSize		= getFolderMemorySize(di.FullName, bRecursive);
					DateTime dTempDateModif = di.LastWriteTimeUtc;

					DateTime iStartTime = System.DateTime.UtcNow;

					DateTime iSterileTime = iStartTime.AddMilliseconds(iPollingPeriod);
					while (System.DateTime.UtcNow < iSterileTime && di.Exists)
					{
						// Each poll re-reads the folder size, so a large recursive tree can make
						// one poll outlast the whole period.
						di.Refresh();
						if (iTempFilesCount != di.GetFiles().Length 
							|| iTempDirsCount  != di.GetDirectories().Length 
							|| dTempDateModif  != di.LastWriteTimeUtc 
							|| lTempSize	   != getFolderMemorySize(di.FullName, bRecursive))
						{
							bReturn = false;
							break;
						}
						else
						{
							System.Threading.Thread.Sleep(50);
						}
					}
				}
			}
			catch
			{
				bReturn = false;
			}

			return bReturn;
		}

		public static FileInfo[] getFiles(DirectoryInfo dir, bool bRecursive, string sSearch = "*.*")
		{
			return dir.GetFiles(sSearch, bRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
		}

		public static FileInfo[] getFiles(string sDir, bool bRecursive, string sSearch = "*.*")
		{
			return getFiles(new DirectoryInfo(sDir), bRecursive, sSearch);
		}

		public static FileInfo[] getSubDirFiles(string sRoot, ref string sLastSub)
		{
			bool bPrevSubsSkimmed = false;
			return getSubDirFiles(sRoot, ref sLastSub, ref bPrevSubsSkimmed);
		}

		/// <summary>
		/// Finds the first folder, in depth-first order, that has top-level files, and remembers it
		/// in sLastSub; bPrevSubsSkimmed says whether the scan has gone past the last remembered
		/// folder.
		/// </summary>
		public static FileInfo[] getSubDirFiles(string sRoot, ref string sLastSub, ref bool bPrevSubsSkimmed)
		{
			//Check Root
			DirectoryInfo di = new DirectoryInfo(sRoot);
			var returnList = new List<FileInfo>();

			// A stale or missing last folder resets the scan to start from the root.
			if (!Directory.Exists(sLastSub))
				sLastSub = "";//Set root start


			if (di.Exists)
			{

				//If last touched sub directory has more files, then we skip scan of sub specified
				if (bPrevSubsSkimmed || sLastSub == "")
				{
					returnList.AddRange(di.GetFiles("*.*", SearchOption.TopDirectoryOnly));
					//Last Touched Sub Found with some contents
					if (returnList.Count > 0)
						sLastSub = sRoot;
				}


				//No files found in last known scanned full file path.
				if (returnList.Count == 0)
				{
					//If we didnt start from last known sub path, then we need to explore previous directories to find the right
					//starting directory to work with from last time we scanned this root.
					if (!bPrevSubsSkimmed)
						bPrevSubsSkimmed = (sRoot == sLastSub);

					DirectoryInfo[] aSubDirs = di.GetDirectories();
					foreach (DirectoryInfo subDi in aSubDirs)
					{
						returnList.AddRange(getSubDirFiles(subDi.FullName, ref sLastSub, ref bPrevSubsSkimmed));
						if (returnList.Count > 0)
							break;
					}
				}
			}

			return returnList.ToArray();
		}

		/// <summary>
		/// Returns the files of the first folder found that has files, and stores that folder in
		/// sEndPath; when none is found, sEndPath becomes empty.
		/// </summary>
		public static FileInfo[] getSubDirFiles(string sPath, ref string sEndPath, bool bRootFilesBeforeSubDirectories)
		{
			List<FileInfo> lReturnFiles = new List<FileInfo>();
			DirectoryInfo di = new DirectoryInfo(sPath);

			//Check Sub Path
			if (di.Exists)
			{
				// Skips the files of the folder that was returned last time, so repeated calls
				// move on to other folders.
				if (bRootFilesBeforeSubDirectories && sPath != sEndPath)
				{
					lReturnFiles.AddRange(di.GetFiles("*.*", SearchOption.TopDirectoryOnly));
					//Last Touched Sub Found with some contents
					if (lReturnFiles.Count > 0)
						sEndPath = sPath;
				}

				//No Root Files
				if (lReturnFiles.Count == 0)
				{
					//Check Sub Sub Paths
					DirectoryInfo[] aSubDirs = di.GetDirectories();
					foreach (DirectoryInfo subDi in aSubDirs)
					{
						lReturnFiles.AddRange(getSubDirFiles(subDi.FullName, ref sEndPath, bRootFilesBeforeSubDirectories));
						if (lReturnFiles.Count > 0)
							break;
					}
				}

				//No Sub Sub Files and no Root Files
				if (lReturnFiles.Count == 0 && !bRootFilesBeforeSubDirectories)
				{
					//Try Again not to do with sub directory priorities, because if haven't already then end subs have files
					lReturnFiles.AddRange(di.GetFiles("*.*", SearchOption.TopDirectoryOnly));
					//Last Touched Sub Found with some contents
					if (lReturnFiles.Count > 0)
						sEndPath = sPath;
				}

				if (lReturnFiles.Count == 0)
				{
					sEndPath = "";
				}
			}
			else
			{
				sEndPath = "";
			}


			return lReturnFiles.ToArray();
		}



		public static string getProgramDataPath()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\";
		}

		public static bool renameFile(string sFilePath, ref string sNewFileName, bool bOverWrite)
		{
			FileInfo fi = new FileInfo(sFilePath);
			bool bReturn = false;

			// success - true, failed - false
			if (fi.Exists)
			{
				try
				{
					// Remove Old Attributes
					fi.Attributes = FileAttributes.Normal;

					// Save File Name
					string sDest = Path.GetDirectoryName(sFilePath) + @"\" + sNewFileName;

					if (!bOverWrite)
					{
						// Rename to unique name
						sDest = getUniqueName(sDest);
					}
					else
					{
						// Delete Destination
						deleteFile(sDest);
					}

					// Rename
					fi.MoveTo(sDest);

					// Update FileName
					sNewFileName = sDest;
					// sNewFileName now holds the full destination path, not just the name.
					bReturn = true;
				}
				catch
				{
				}
			}
			// Any exception gives false; the original file's attributes may already have been
			// reset.
			return bReturn;
		}

		public static bool deleteFile(string sPath)
		{
			FileInfo fi = new FileInfo(sPath);
			bool bReturn = false;

			// success - true, failed - false
			if (fi.Exists)
			{
				try
				{
					// Remove Old Attributes
					fi.Attributes = FileAttributes.Normal;

					// Delete the File
					fi.Delete();
					bReturn = true;
				}
				catch
				{
				}
			}
			return bReturn;
		}

		public static bool moveFile(string sFrom, string sTo, bool bOverwrite)
		{
			FileInfo fi = new FileInfo(sFrom);
			bool bReturn = false;

			// success - true, failed - false
			if (fi.Exists)
			{
				try
				{
					// Remove Old Attributes
					fi.Attributes = FileAttributes.Normal;

					if (!bOverwrite)
					{
						// Create Unique Name if Overwriting is OFF
						sTo = getUniqueName(sTo);
					}
					else
					{
						//Delete destination because overwriting is allowed
						deleteFile(sTo);
					}

					// Remove File
					fi.MoveTo(sTo);
					// Moving to a folder that does not exist throws, so false is returned.
					bReturn = true;
				}
				catch
				{
				}
			}
			return bReturn;
		}

		/// <summary>
		/// Returns the path unchanged when it is free; otherwise it appends a three-digit counter,
		/// giving name001, name002 and so on. sNewExtention is used only when a numbered name is
		/// needed.
		/// </summary>
		public static string getUniqueName(string sPath, string sNewExtention = "")
		{
			//Numbered 001
			int iTry = 1;
			string sTemp = sPath;

			//Keep Old Extention if not specified
			while (System.IO.File.Exists(sPath))
			{
				string sDir = Path.GetDirectoryName(sTemp);
				string sFN = Path.GetFileNameWithoutExtension(sTemp);
				string sEXT = sNewExtention;
				if (sEXT == "")
					sEXT = Path.GetExtension(sTemp);
				else if (!sEXT.StartsWith("."))
					sEXT = "." + sEXT;

				// The counter is added to the original stem each time, so the names do not pile up
				// as name001002.
				sPath = sDir + "\\" + sFN + iTry.ToString("D3") + sEXT;

				iTry++;
			}
			return sPath;
		}

		public static string getUniquePath(string sPath)
		{
			int iTry = 1;

			sPath += (sPath.EndsWith("\\") ? "" : "\\");

			string sTemp = sPath;

			//Untill the new unique path doesnt exist, i.e. nothing inside name incremented dir
			DirectoryInfo di = new DirectoryInfo(sPath);
			// The returned path always ends in a backslash.
			while (di.Exists)
			{
				di = new DirectoryInfo(getNextUniquePathIteration(sTemp, iTry++));
			}

			return di.FullName;
		}

		public static string getNextUniquePathIteration(string sPath, int iCount)
		{
			if (sPath.EndsWith("\\"))
			{
				//Remove Trailing Slash
				sPath = sPath.Substring(0, sPath.Length - 1);
			}

			// "C:\x\" with count 2 becomes "C:\x002\".
			return sPath + iCount.ToString("D3") + "\\";
		}

		private static FAFileTypeGroup getFileTypeByExtension(string sExt)
		{
			switch (sExt)
			{
				case "pdf": return FAFileTypeGroup.PDF;
					
				case "jpg":
				case "jpeg":
				case "png":
				case "gif":
				case "giff":
				case "bmp": return FAFileTypeGroup.IMG;

				case "tif":
				case "tiff": return FAFileTypeGroup.TIFF;

				case "psd": return FAFileTypeGroup.PSD;

				case "dwg":
				case "dxf": return FAFileTypeGroup.CAD;

				case "txt":
				case "cache":
				case "xml": return FAFileTypeGroup.TXT;

				case "doc":
				case "docx":
				case "odt":
				case "rtf": return FAFileTypeGroup.WORD;

				case "ppt":
				case "pptx":
				case "odp": return FAFileTypeGroup.SLIDE;

				case "xls":
				case "xlsx":
				case "ods": return FAFileTypeGroup.CELL;

				case "html":
				case "htm":
				case "mht": return FAFileTypeGroup.HTML;

				case "msg": return FAFileTypeGroup.MSG;

				default: return FAFileTypeGroup.ETC;
			}
		}

		public static FAFileTypeGroup getFileType(string sPath)
		{
			// getFileTypeByExtension expects the extension in lower case with no dot.
			String sExt = Path.GetExtension(sPath).ToLower().Replace(".", "");
			return getFileTypeByExtension(sExt);
		}

		public static string getTextContent(string sPath, int iLineCount = -1)
		{
			string sReturn = "";
			FAFileTypeGroup ft = getFileType(sPath);
			if (ft == FAFileTypeGroup.TXT || 
				ft == FAFileTypeGroup.ETC)
			{
				using (var sr = new StreamReader(sPath, System.Text.Encoding.UTF8))
				{
					// Read, Close
					try
					{
						string line;
						// A count of -1 reads every line; the post-decrement means a count of 3
						// returns three lines.
						while ((line = sr.ReadLine()) != null && iLineCount-- != 0)
						{
							sReturn += line + "\r\n";
						}
						// Removes an Unwanted Ending Line
						if (sReturn.Length >= 2)
							sReturn = sReturn.Substring(0, sReturn.Length - 2);
					}
					finally
					{
						sr.Close();
					}
				}
			}
			else
			{
				sReturn = "";
			}
			return sReturn;
		}

		public static string[] getTextContentAsLineArray(string sPath, int iLineCount = -1)
		{
			Queue<string> q = new Queue<string>();

			FAFileTypeGroup ft = getFileType(sPath);
			if (ft == FAFileTypeGroup.TXT || 
				ft == FAFileTypeGroup.ETC)
			{
				using (var sr = new StreamReader(sPath, System.Text.Encoding.UTF8))
				{
					// Read, Close
					try
					{
						string line;
						while ((line = sr.ReadLine()) != null && iLineCount-- != 0)
						{
							q.Enqueue(line);
						}
					}
					finally
					{
						sr.Close();
					}
				}
			}
			return q.ToArray();
		}

		public static void deleteSubFolders(string sPath , bool bOnlyIfNoFilesFound)
		{
			var di = new DirectoryInfo(sPath);
			if (di.Exists)
			{
				//sub folders only
				if (bOnlyIfNoFilesFound)	//delete ones with not files in them or any sub dirs
				{
					var aSubDirs = di.GetDirectories("*", SearchOption.TopDirectoryOnly);
					foreach (var sSub in aSubDirs)
					{
						deleteSubFolders(sSub.FullName, bOnlyIfNoFilesFound);

						//Only empty folders
						if (getFolderCount(sSub, false) == 0 && getFileCount(sSub, false, false, new string[] { }) == 0)
							sSub.Delete(true);
					}
				}
				else        //Delete regardless of what files or folders are inside
					di.Delete(true);
			}
		}

		public static void createSubDirectoryInPath(string sPath)
		{
			// Creates the parent folder of the given file path; Create also builds any missing
			// levels above it.
			string sDirectoryToCreate = Path.GetDirectoryName(sPath);
			var di = new DirectoryInfo(sDirectoryToCreate + "\\");
			if (!di.Exists)
			{
				di.Create();
			}
		}
	}
}
