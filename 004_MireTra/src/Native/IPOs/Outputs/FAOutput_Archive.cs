using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using MireTra.Native;
using MireTra.Native.Tasks;
using MireTra.Native.Files;
using MireTra.Agnostic;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Variables;
using MireTra.Foreign.Zip;
using FAZip = MireTra.Foreign.Zip.FAZip;
using Ionic.Zip;
using Ionic.Zlib;

namespace MireTra.Native.IPOs.Outputs
{
   public class FAOutput_Archive:FAOutput_Folder
   {
		#region VARIABLES
		/// <summary>
		/// This is used if a single batch is split into multiple archives.
		/// </summary>
		FAStringDictionary batchRenames = new FAStringDictionary();
		
		/// <summary>
		/// All the zip files
		/// </summary>
		FAZipHandler zippy = new FAZipHandler();
		
		/// <summary>
		/// Completed archives.  These are archives that have been updated and can be finalized.
		/// </summary>
		List<string> sCompletedArchs = new List<string>();
		#endregion
		
		#region Contructors
		public FAOutput_Archive(string name, string outputPath, bool overwrite, FATask t, int iFileLimit = int.MaxValue):base(name, outputPath, overwrite, t, iFileLimit)
		{
			// Batch files are removed from this output's file matches.
			removeFileMatch(0, LANG.func_var_bool_batch_file);
			setBaseArchiveName(name);
			setCompressionLevelFastest();
			//default zip values
			setVariable(LANG.func_var_archive_type, FAArchive.ZIP, FAVariableType.ARCHIVE);
			setVariable(LANG.func_var_string_zip_password, "", FAVariableType.STRING);
			setVariable(LANG.func_var_bool_zip_encrypt, false, FAVariableType.BOOL);
			setVariable(LANG.func_var_bool_zip_self_extract, false, FAVariableType.BOOL);
			setVariable(LANG.func_var_string_zip_self_extract_dir, "", FAVariableType.STRING);
			setVariable(LANG.func_var_bool_zip_self_extract_console, false, FAVariableType.BOOL);
			setVariable(LANG.func_var_string_zip_self_extract_post_execute_command, "", FAVariableType.STRING);
			// The three limits start at 0, which means no limit; setZipSettings checks for
			// non-zero values.
			setVariable(LANG.func_var_int_zip_max_part_byte_size, (int)0, FAVariableType.LONGINT);
			setVariable(LANG.func_var_int_zip_max_file_size, (int)0, FAVariableType.LONGINT);
			setVariable(LANG.func_var_int_zip_max_file_count, (int)0, FAVariableType.LONGINT);
		}
		#endregion
		
		#region Settings
		/// <summary>
		/// Constructor that takes the root of a process xml
		/// </summary>
		/// <param name="e"></param>
		public FAOutput_Archive(XElement e):base(e){}
		
		/// <summary>
		/// Sets the base name of the .zip archive that will be created for the current file.
		/// </summary>
		/// <param name="s"></param>
		public void setBaseArchiveName(string s)
		{
			setVariable(LANG.func_var_zip_base_name, s, FAVariableType.STRING);
		}
		
		/// <summary>
		/// Sets the xml value of the compression level to 'fastest'
		/// </summary>
		public void setCompressionLevelFastest()
		{
			setVariable(LANG.func_var_zip_compression_level, FATypeConversionFunctions.enumValueNameToString(CompressionLevel.BestSpeed), FAVariableType.STRING);
		}
		
		/// <summary>
		/// Sets the xml value of the compression level to 'smallest'
		/// </summary>
		public void setCompressionLevelSmallest()
		{
			setVariable(LANG.func_var_zip_compression_level, FATypeConversionFunctions.enumValueNameToString(CompressionLevel.BestCompression), FAVariableType.STRING);
		}
		
		/// <summary>
		/// Set the zip file size limit which is slow to check hopefully.  If a file is rather large
		/// it can bloat the zip size a bit.
		/// </summary>
		/// <param name="lBytes">bytes</param>
		public void setZipFileSizeLimit(long lBytes)
		{
			setVariable(LANG.func_var_int_zip_max_file_size, lBytes, FAVariableType.LONGINT);
		}
		
		/// <summary>
		/// How m4any files should be in a zip archive before it is split.
		/// </summary>
		/// <param name="lCount">file count</param>
		public void setZipFileCountLimit(long lCount)
		{
			setVariable(LANG.func_var_int_zip_max_file_count, lCount, FAVariableType.LONGINT);
		}
		#endregion
		
		#region MECE
		/// <summary>
		/// Gets the archive type to use for this file.
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		protected FAArchive getArchiveType(FAFileType f)
		{
			return (FAArchive)getVariableOverride(LANG.func_var_archive_type, f, FAArchive.ZIP);
		}
		
		protected virtual int addFileToArchive(ref FAFileType f, ref string sArchiveName, bool bPreserveOutputDirectoryStructure, bool bNewArchiveNameIfConflict)
		{
			string sArchiveFolder = "";
			
			if(bPreserveOutputDirectoryStructure)
			{
				sArchiveFolder += f.getVariableSafe(LANG.func_var_file_original_sub_folder_structure, FAVariableType.STRING).getValue();
				sArchiveFolder += !sArchiveFolder.EndsWith("\\") && sArchiveFolder.Length > 0 ? "\\" : "";				
			}
			
			int iArchiveFileCount = 0;
			FAArchive fa = getArchiveType(f);
			try
			{
				// A failed add is retried once as a problem file. An exception on the retry is
				// passed on to the caller.
				iArchiveFileCount = addFileToFAZip(f, ref sArchiveName, sArchiveFolder, bNewArchiveNameIfConflict);
			}
			catch(Exception e)
			{
				// A problem file that already failed is retried without its corresponding file, so
				// only its data text is added.
				if(f.isBadFile())
				{
					((FABadFile)f).setWithCorrespondingFile(false);
				}
				else if(f.isBatchFile())
				{
					// Batch files cannot be turned into problem files, so the failure goes to the
					// caller.
					throw;
				}
				else
				{
					// The file is converted to a problem file and moved from the good count to the
					// bad count before the retry.
					f = new FABadFile(f.exportVariables(), e.Message, e.StackTrace, false);
					addToBadFileCount(1);
					subtractFromFileCount(1);
				}
				iArchiveFileCount = addFileToFAZip(f, ref sArchiveName, sArchiveFolder, bNewArchiveNameIfConflict);
			}
			return iArchiveFileCount;
		}
		
		/// <summary>
		/// Gets the extension of the archive that would be used based on the current pool of variables.
		/// </summary>
		/// <param name="f">the file to use the variable pool from</param>
		/// <returns></returns>
		protected string getArchiveExtension(FAFileType f)
		{
			FAArchive fa = getArchiveType(f);
			// Every archive type maps to ".zip".
			return ".zip";
		}
		#endregion
		
		#region Self Extractor
		/// <summary>
		/// Gets the settings to be used when doing a self extract settings.  An exe is spit out instead
		/// of a .zip
		/// </summary>
		/// <returns></returns>
		protected virtual SelfExtractorSaveOptions setSelfExtractorSettings(FAFileType f)
		{
			if(getVariableOverride(LANG.func_var_bool_zip_self_extract, f, false) == true)
			{
				SelfExtractorSaveOptions seso = new SelfExtractorSaveOptions();
            	string sDefaultExtractDir = getVariableOverride(LANG.func_var_string_zip_self_extract_dir, f, "");
            	seso.DefaultExtractDirectory = (sDefaultExtractDir == "" ? null : sDefaultExtractDir);
            	seso.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
            	seso.Flavor = getVariableOverride(LANG.func_var_bool_zip_self_extract_console, f, false) == true ? SelfExtractorFlavor.ConsoleApplication : SelfExtractorFlavor.WinFormsApplication;
            	seso.IconFile = MireTra_Flavour_Detail.getDisplayName() + ".ico";
            	seso.ProductName = MireTra_Flavour_Detail.getDisplayName() + " " + Languages.getText(LANG.func_noun_archive);
            	string sCommand = getVariableOverride(LANG.func_var_string_zip_self_extract_post_execute_command, f, "");
            	seso.PostExtractCommandLine = (sCommand == "" ? null : sCommand);
            	return seso;
			}
			return null;
		}
		#endregion
		
		#region Zip based archive (ZIP/RAR)
		/// <summary>
		/// Gets the settings to be used for a particular zip file
		/// </summary>
		/// <param name="f">sample file to get the variable values from</param>
		/// <param name="sArchPath">archive path</param>
		/// <returns></returns>
		protected virtual FAZip setZipSettings(FAFileType f, string sArchPath)
		{
			// Archives are grouped by directory plus file name without extension, so the last zip
			// tracked under that partial path is reused instead of opening the archive a second
			// time.
			string sZipPathPartial = Path.GetDirectoryName(sArchPath) + "\\" + Path.GetFileNameWithoutExtension(sArchPath);
			FAZip z = zippy.removeLastZipByPartialArchPath(sZipPathPartial);
			if(z == null)
			{
				//check if the file exists -> add it to zip object but do not save it.
				//no different if it does/does not exists
				z = new FAZip(sArchPath);
			}
			//give the zip file something to work with
			if(!File.Exists(z.getArchivePath()))
			{
				z.save();
			}
			
			long lMaxFileSize = 0;
			string sBaseFileName = Path.GetFileNameWithoutExtension(sArchPath);
			DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(z.getArchivePath()));
			// The "_INCOMPLETE" marker is removed so the scan matches both incomplete and split
			// archives of the same root name.
			string sRoot = sBaseFileName.Replace("_" + Languages.getTextUpper(LANG.func_adjective_incomplete), "");
			FileInfo[] archives = di.GetFiles(Path.GetFileName(sRoot) + "*.zip");
			FileInfo archive = null;
			// The last entry from GetFiles is the one measured against the limits; with a single
			// match it is that match.
			archive = archives[archives.Length-1];
			if((lMaxFileSize = getVariableOverride(LANG.func_var_int_zip_max_file_size, f, 0)) != 0)
			{
				if(archive.Length > lMaxFileSize)
				{
					//default the split number to the file count of the archives
					int iSplits = archives.Length;
					string sSplits = iSplits.ToString();
					sSplits = iSplits.ToString("D" + (sSplits.Length + 1).ToString()).ToString();
					// The current archive stays tracked so it is still saved, and new files go
					// into the split archive named below.
					zippy.addZip(z);
					z = new FAZip(sArchPath.Replace(sBaseFileName, sBaseFileName + "_" + sSplits));
					//set the split number
					z.setSplit(iSplits);
				}
			}
			else if((lMaxFileSize = getVariableOverride(LANG.func_var_int_zip_max_file_count, f, 0)) != 0)
			{
				// The current zip is kept for saving, and the existing archive on disk is reopened
				// to read its entry count.
				zippy.addZip(z);
				z = new FAZip(archive.FullName);
				if(z.getZipFileCount() > lMaxFileSize)
				{
					// The next split number comes from the reopened archive's own split, not from
					// the count of files in the directory.
					int iSplitsInc = z.getSplit() + 1;
					string sSplitsInc = iSplitsInc.ToString();
					sSplitsInc = iSplitsInc.ToString("D" + (sSplitsInc.Length + 1).ToString()).ToString();
					//break out the archive
					z.Dispose();
					z = new FAZip(sArchPath.Replace(sBaseFileName, sBaseFileName + "_" + sSplitsInc));
					//set the split number
					z.setSplit(iSplitsInc);
				}
			}
			
			// A level stored as a name string is converted back to the enum. BestSpeed is the
			// fallback when no override is set.
			z.setCompressionLevel((CompressionLevel)FATypeConversionFunctions.stringValueToEnum(getVariableOverride(LANG.func_var_zip_compression_level, f, FATypeConversionFunctions.enumValueNameToString(CompressionLevel.BestSpeed)), typeof(CompressionLevel)));
			z.setEncryption(getVariableOverride(LANG.func_var_bool_zip_encrypt, f, false) == true ? EncryptionAlgorithm.WinZipAes256 : EncryptionAlgorithm.None);
			
			string sPass = getVariableOverride(LANG.func_var_string_zip_password, f, "");
			// An empty password means no password is set, even when encryption is switched on.
			if(sPass != "")
			{
				z.setPassword(sPass);
			}
			
			// A segment size of 0 is the default set in the constructor.
			z.setMaxOutputSegmentSize(getVariableOverride(LANG.func_var_int_zip_max_part_byte_size, f, 0));
			
			return z;
		}
		#endregion
		
		#region Zip based archive (FAZip)
		/// <summary>
		/// Filesystem uses winzip.  FA uses FAZip
		/// </summary>
		/// <param name="f"></param>
		/// <param name="sArchPath"></param>
		/// <returns></returns>
		protected virtual FAZip setFAZipSettings(FAFileType f, string sArchPath)
		{
			return setZipSettings(f, sArchPath);
		}
		
		#region Zip File System
		/// <summary>
		/// Adds the file to the current FAZip object.
		/// If the FAZip is too large it will be replaced.
		/// </summary>
		/// <param name="z">FAZip</param>
		/// <param name="f"></param>
		/// <param name="sArchFolder"></param>
		/// <returns></returns>
		protected virtual int addFileToZipFile(ref FAZip z, FAFileType f, string sArchFolder)
		{
			// Entries that fail while the archive is being saved are skipped rather than aborting
			// the whole archive.
			z.getZipFile().ZipErrorAction = ZipErrorAction.Skip;
			if(sArchFolder != "")
			{
				// The folder entry is created only once per archive, because adding a name that
				// already exists would collide.
				if(z.getZipFile()[sArchFolder] == null)
				{
					z.getZipFile().AddDirectoryByName(sArchFolder);
				}
			}
			if(f.isBatchFile())
			{
				((FABatchFile)f).setEndBatchVariables();
				// The batch summary is written as a text entry named ID_name.txt; it has no file
				// on disk.
				string s = ((FABatchFile)f).getFormattedDataString();
				string sBatchFolderName = ((FABatchFile)f).getID() + "_" + ((FABatchFile)f).getName() + ".txt";
				if(sArchFolder != "")
				{
					z.getZipFile().AddEntry(sArchFolder + "\\" + sBatchFolderName, s);
				}
				else
				{
					z.getZipFile().AddEntry(sBatchFolderName, s);
				}
			}
			else if(f.isBadFile())
			{
				string s = ((FABadFile)f).getFormattedDataString();
				string sFileName = ((FABadFile)f).tryToGetCurrentFileName();
				if(sArchFolder != "")
				{
					z.getZipFile().AddEntry(sArchFolder + "\\" + sFileName, s);
				}
				else
				{
					z.getZipFile().AddEntry(sFileName, s);
				}
				if(((FABadFile)f).getWithCorresponsingFile())
				{
					// The entry is renamed so it uses the current file name under the archive
					// folder, not the name of the source path.
					z.getZipFile().AddFile(f.getPath(), sArchFolder).FileName = sArchFolder + f.getCurrentFileName();
				}
			}
			else
			{
				z.getZipFile().AddFile(f.getPath(), sArchFolder).FileName = sArchFolder + f.getCurrentFileName();
			}
			return z.getZipFileCount();
		}
		
		protected virtual int addFileToFAZip(FAFileType f, ref string sArchiveName, string sArchFolder, bool bNewArchiveNameIfConflict)
		{
			//default the return count to 0
			int iReturn = 0;
			
			//default the archive path
			string sArchPath = sArchiveName + ".zip";
			//make a new unique file path if conflict
			if(bNewArchiveNameIfConflict)
			{
				// Without a unique name, an existing archive of the same name would be used as the
				// target.
				sArchPath = FAFileFunctions.getUniqueName(sArchPath, "");
			}
			
			//track how long each files take to add to an archive
			DateTime dStart = DateTime.UtcNow;
			
			//use fa zip
			FAZip z = setFAZipSettings(f, sArchPath);
			iReturn = addFileToZipFile(ref z, f, sArchFolder);
			//make a note of the file path for post changes
			sArchiveName = z.getArchivePath();
			//Archive the zip changes
			zippy.addZip(z);
			//done
			information(LANG.output_archive_log_time_to_add_3p, Path.GetFileName(sArchiveName), f.getLongFileSize().ToString(), new TimeSpan(DateTime.UtcNow.Ticks - dStart.Ticks).TotalMilliseconds.ToString());
			return iReturn;
		}
		#endregion
		#endregion
		
		
		#region Convert to exe
		/// <summary>
		/// Takes a path to a zip archive
		/// </summary>
		/// <param name="sZipPath">Zip archive path</param>
		/// <returns></returns>
		protected bool convertZipToSelfExtract(string sZipPath)
		{
			bool bReturn = false;
			if(File.Exists(sZipPath))
			{
				// Passing null means only this output's own variables decide whether to build an
				// exe and how it is built.
				SelfExtractorSaveOptions seso = setSelfExtractorSettings(null);
				if(seso != null)
				{
                	using(ZipFile zipFile = ZipFile.Read(sZipPath))
                	{
                		// A unique name is used so an existing exe is never overwritten.
                		string sZipPathExe = FAFileFunctions.getUniqueName(Path.GetDirectoryName(sZipPath) + "\\" + Path.GetFileNameWithoutExtension(sZipPath) + ".exe");
                		zipFile.SaveSelfExtractor(sZipPathExe, seso);
                		bReturn = true;
                	}
				}
                // The zip is deleted only after the exe has been written.
                if(bReturn)
                {
                	FAFileFunctions.deleteFile(sZipPath);
                }
			}
			return bReturn;
		}
		
		/// <summary>
		/// calls the correct convertTOExe method
		/// </summary>
		/// <param name="sArchPath">archive location to convert</param>
		/// <returns></returns>
		protected bool convertArchiveToSelfExtract(string sArchPath)
		{
			switch(Path.GetExtension(sArchPath).ToLower())
			{
				case ".zip":
					return convertZipToSelfExtract(sArchPath);
			}
			return false;
		}
		#endregion
		
		#region Helpers
		/// <summary>
		/// Changes the file name for the case specified
		/// </summary>
		/// <param name="sArchPath">path the file to change</param>
		protected virtual void markArchiveComplete(string sArchPath)
		{
			//check if a new zip archive should be made a self extracting archive -> re-save the file
			string sExePath = FAFileFunctions.getUniqueName(Path.GetDirectoryName(sArchPath) + "\\" + Path.GetFileNameWithoutExtension(sArchPath) + ".exe");
			if(convertArchiveToSelfExtract(sArchPath))
			{
				sArchPath = sExePath;
			}
			
			//remove "_INCOMPLETE" from path -> marking the file now public
			string sFinalArchivePath = sArchPath.Replace("_" + Languages.getTextUpper(LANG.func_adjective_incomplete), "");
			// With overwrite on, a finished archive with the same name is removed first; otherwise
			// the final name gets a unique suffix.
			if(getOverwrite())
			{
				FAFileFunctions.deleteFile(sFinalArchivePath);
			}
			else
			{
				sFinalArchivePath = FAFileFunctions.getUniqueName(sFinalArchivePath);
			}
			
			//Rename to final path -> to public location
			sFinalArchivePath = Path.GetFileName(sFinalArchivePath);
            FAFileFunctions.renameFile(sArchPath, ref sFinalArchivePath, getOverwrite());
			information(LANG.output_archive_log_complete_1p, Path.GetFileName(sFinalArchivePath));
		}
		#endregion
		
		#region zip all files in pool
		/// <summary>
		/// Add all files to the zip.  If a limit is set, the files will be added in chunks.
		/// </summary>
		/// <param name="iFilesToProcess">This saves the number of of files to process at the time of the method call.  While calling this method it is possible that
		/// more files will be added into the file pool.  This number can be used to only process as many files as are in the file pool at the time of this method being called.</param>
		/// <param name="lMaxProcessSize">Use this to limit the yield sizes of zipped up files.</param>
		protected void zipAllProcessFiles(long iFilesToProcess = 0, ulong lMaxProcessSize = 0)
		{
			FAFileType[] faPilot;
			// A value of 0, or one larger than the pool, takes the whole pool or a size-bounded
			// part of it. Only a smaller positive value takes exactly that many files.
			if(iFilesToProcess == 0 || iFilesToProcess > getProcessFileCount())
			{
				if(lMaxProcessSize == 0)
				{
					faPilot = removeAllProcessFiles();
				}
				else
				{
					List<FAFileType> lPilot = new List<FAFileType>();
					ulong lRunningSize = 0;
					// The size check runs before each file is taken, so the last file may pass the
					// limit. For example, a 100-byte limit with two 60-byte files takes both,
					// giving 120 bytes.
					while(getProcessFileCount() > 0 && lRunningSize < lMaxProcessSize)
					{
						FAFileType fa = null;
						
						try
						{
							fa = removeFirstProcessFile();
                            if (fa == null)
                            {
                                throw new FAError_ObjectNull(typeof(FAFileType).Name);
                            }
							lRunningSize += fa.getLongFileSize();
						}
						catch(Exception e)
						{
							// A file that was taken but then failed is still added as a problem
							// file, so it is not lost from the pool.
							if(fa != null)
							{
								fa = new FABadFile(fa, e.Message, e.StackTrace, true);
							}
							warning(LANG.dev_log_message_1p, e.Message);
							development(LANG.dev_log_stack_1p, e.StackTrace);
						}
						finally
						{
							if(fa != null)
							{
								lPilot.Add(fa);
							}
						}
					}
					faPilot = lPilot.ToArray();
				}
			}
			else
			{
            	// This count is fixed when the call starts. Files added to the pool during the
            	// loop wait for the next pass.
            	faPilot = new FAFileType[iFilesToProcess];
				for(int i = 0; i < iFilesToProcess; i++)
				{
					faPilot[i] = removeFirstProcessFile();
				}
			}
			
			for(int i = 0; i < faPilot.Length; i++)
			{
				addToCompletedArchives(zipFile(faPilot[i]));
			}
		}
		
		/// <summary>
		/// add a complete archive to the local pool
		/// </summary>
		/// <param name="sArch">path of the archive to save</param>
		protected void addToCompletedArchives(string sArch)
		{
			// Empty paths are ignored, as are duplicates, so each archive is completed only once.
			if(sArch != "" && !sCompletedArchs.Contains(sArch))
			{
				sCompletedArchs.Add(sArch);
			}
		}
		
		/// <summary>
		/// Mark all the completed archives from the pool as complete.
		/// </summary>
		protected void completeAllArchives()
		{
			// The loop runs over a copy of the list, and the list is cleared once every archive is
			// marked complete.
			foreach(string sArch in sCompletedArchs.ToArray())
			{
				markArchiveComplete(sArch);
			}
			sCompletedArchs.Clear();
		}
		
		/// <summary>
		/// Use this if you only want to work through one file at a time.
		/// </summary>
		protected void zipNextProcessFile()
		{
			FAFileType f = removeFirstProcessFile();
			// zipFile returns the archive path with its extension, or an empty path for batch
			// members, so it is recorded as it is.
			addToCompletedArchives(zipFile(f));
		}
		
		/// <summary>
		/// Checks if a file should be zipped and does so.
		/// </summary>
		/// <param name="f">file to act on</param>
		/// <returns></returns>
		protected string zipFile(FAFileType f)
		{
			int iBatchFileCount = -1;
			string sPathOut = "";
			string sBatchPathFromFile = "";
			string sBatchPath = "";
			string sArchPath = "";
			
			//create a new archive name if my conditions are set
			bool bNewArchiveNameIfConflict = true;
			
			// Batch archives are named after the batch, or after its ID when it has no name, and
			// are recorded as complete only when the batch file reports that all of its files are
			// in.
			if(f.isPartOfBatch())
			{
				int i = 0;
				bNewArchiveNameIfConflict = false;
				if(f.isBatchFile())
				{
					string sName = ((FABatchFile)f).getName();
					if(sName == "")
					{
						sName = f.getID();
					}
					sPathOut = getPath() + sName + "_" + Languages.getTextUpper(LANG.func_adjective_incomplete);
					sBatchPath = sPathOut;
					//make sure the filename is not in use yet
					if(!bNewArchiveNameIfConflict && batchRenames.containsKey(sPathOut))
					{
						sPathOut = Path.ChangeExtension(batchRenames.getVal(sPathOut), null);
					}
					else
					{
						sPathOut = FAFileFunctions.getUniqueName(sPathOut);
						bNewArchiveNameIfConflict = true;
					}
					iBatchFileCount = ((FABatchFile)f).getTotalFileCountInBatch();
					i = addFileToArchive(ref f, ref sPathOut, getVariableOverride(LANG.func_var_preserve_folder_structure, f, true), bNewArchiveNameIfConflict);
				}
				else
				{
					string sName = f.getVariableSafe(LANG.func_var_string_batch_name, FAVariableType.STRING).getValue();
					if(sName == "")
					{
						sName = f.getVariableByName(LANG.func_var_string_batch_id).getValue();
					}
					sPathOut = getPath() + sName + "_" + Languages.getTextUpper(LANG.func_adjective_incomplete);
					sBatchPath = sPathOut;
					//make sure the filename is not in use yet
					if(!bNewArchiveNameIfConflict && batchRenames.containsKey(sPathOut))
					{
						sPathOut = Path.ChangeExtension(batchRenames.getVal(sPathOut), null);
					}
					else
					{
						sPathOut = FAFileFunctions.getUniqueName(sPathOut);
						bNewArchiveNameIfConflict = true;
					}
					information(LANG.output_archive_log_adding_to_2p, f.getFileName(), sPathOut);
					i = addFileToArchive(ref f, ref sPathOut, getVariableOverride(LANG.func_var_preserve_folder_structure, f, true), bNewArchiveNameIfConflict);
				}
				
				// iBatchFileCount stays -1 for batch members, so only the batch file itself can
				// close the archive.
				if(iBatchFileCount != -1 && i >= iBatchFileCount)
				{
					//final file in batch has been reached
					addToCompletedArchives(sPathOut);
					batchRenames.removeKey(sBatchPath);
				}
			}
			else
			{
				string sFileInfoBaseName = getVariableOverride(LANG.func_var_zip_base_name, f, getName());
				//replace the file name if we want it changed to something else
				sPathOut = getPath();
				//add a \ to the path then add the file name
				if(!sPathOut.EndsWith("\\"))
				{
					sPathOut += "\\";
				}
				
				//NOTE: This is the archive base path -> not the file path.  This will get .zip, .rar.
				string sArchBasePath = sPathOut + sFileInfoBaseName;
				//unknown file name -> add a suffix etc.
				sPathOut = sPathOut + sFileInfoBaseName + "_" + Languages.getTextUpper(LANG.func_adjective_incomplete);
				
				//check if the file already exists in the same pool -> means the files should be added to the zip
				if(addNewFilesToExistingArchive(f))
				{
					bNewArchiveNameIfConflict = false;
					string sFoundFile = sFileInfoBaseName + "_" + Languages.getTextUpper(LANG.func_adjective_incomplete) + getArchiveExtension(f);
					FAFileFunctions.renameFile(sArchBasePath + getArchiveExtension(f), ref sFoundFile, true);
  		            // The output path follows the renamed file only when the rename returned both
  		            // a directory and a name.
  		            if(Path.GetDirectoryName(sFoundFile) != "" && Path.GetFileNameWithoutExtension(sFoundFile) != "")
		            {
		               sPathOut = Path.GetDirectoryName(sFoundFile) + "\\" + Path.GetFileNameWithoutExtension(sFoundFile);
		            }
		            //make a note of the changed file name for toggling 'Marke Complete' status later on.
		            addToCompletedArchives(sPathOut + getArchiveExtension(f));
				}
				else if(getOverwrite())
				{
					//delete the file if overwrite is on
          			FAFileFunctions.deleteFile(sPathOut);
				}
				else
				{
					sPathOut = FAFileFunctions.getUniqueName(sPathOut);
				}
				
				information(LANG.output_archive_log_adding_to_2p, f.getFileName(), sPathOut);
				important(LANG.output_archive_log_adding_to_2p, f.getOriginalFileName(), sPathOut);
				
				addFileToArchive(ref f, ref sPathOut, getVariableOverride(LANG.func_var_preserve_folder_structure, f, true), bNewArchiveNameIfConflict);
				
				sArchPath = sPathOut;
			}
			
			if(bNewArchiveNameIfConflict)
			{
				//make sure this comes after the if::false branch above due to special conditon.
				bNewArchiveNameIfConflict = false;
				// The batch path is mapped to the name actually used, so a batch split across
				// archives can find it again.
				batchRenames.add(sBatchPath, sPathOut);
			}
			
			//move to post
			addPostFile(true, new FAFileType[]{ f });
			// Batch members return an empty path; their archive is recorded when the batch
			// completes.
			return sArchPath;
		}
		
		/// <summary>
		/// Flush all archiving work
		/// </summary>
		protected void saveDisposeAndCompleteArchives()
		{
			if(zippy.getZipCount() > 0)
			{
				trivial(LANG.output_zip_ready_zip_count_1p, zippy.getZipCount().ToString());
				// Each zip is removed before it is saved, so an archive that fails to save is
				// logged and dropped rather than retried, and the loop always ends.
				while(zippy.getZipCount() > 0)
				{
					DateTime dStart = DateTime.UtcNow;
					string sPath = "";
					try
					{
						FAZip z = zippy.removeZip(0);
						
						if(z != null)
						{
							try{
								sPath = z.getArchivePath();
								z.save();
								z.Dispose();
								information(LANG.output_archive_log_time_to_save_2p, Path.GetFileName(z.getArchivePath()), new TimeSpan(DateTime.UtcNow.Ticks - dStart.Ticks).TotalMilliseconds.ToString());
							}
							catch(Exception e1)
							{
								// An archive that wasn't saved isn't marked complete
								sCompletedArchs.Remove(sPath);
								warning(LANG.output_archive_zip_save_exception_1p, sPath);
								development(LANG.dev_log_message_1p, "inner: " + e1.Message);
								development(LANG.dev_log_stack_1p, "inner: " + e1.StackTrace);
							}
						}
						else
						{
							warning(LANG.output_archive_zip_null);
						}
					}
					catch(Exception e)
					{
						if(sPath != "")
						{
							warning(LANG.output_archive_zip_save_exception_1p, sPath);
						}
						development(LANG.dev_log_message_1p, e.Message);
						development(LANG.dev_log_stack_1p, e.StackTrace);
					}
				}
				
				// Renaming happens only after every zip has been saved, so no archive becomes
				// public while it is still being written.
				completeAllArchives();
			}
		}
		#endregion
		

		#region MECE
		/// <summary>
		/// Change the behaviour of the 'AddToExisting' variable.
		/// </summary>
		/// <param name="bAdd"></param>
		public void setNewFilesToExistingArchive(bool bAdd)
		{
			setVariable(LANG.func_var_zip_add_to_existing_archive, bAdd, FAVariableType.BOOL);
		}
		
		/// <summary>
		/// Does a file already exist?  Should it be overwriten or appended to?
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public bool addNewFilesToExistingArchive(FAFileType t)
		{
			return getVariableOverride(LANG.func_var_zip_add_to_existing_archive, t, false);
		}	
		#endregion
		
		#region Override
		/// <summary>
		/// do the embedded work
		/// </summary>
		protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
		{
			try
			{
				// Files waiting in prepare are moved into the process pool before the counts below
				// are read.
				if(getPrepareFileCount() > 0)
				{
					moveAllFromPrepareToProcess();
				}
				
				if(getProcessFileCount() > 0 && !cancelPending(sender, e))
				{
					trivial(LANG.output_archive_log_file_count_1p, getProcessFileCount().ToString());
					//for when someone deletes the folder work is being done in...
					FAFileFunctions.createSubDirectoryInPath(getPath());
					
					// Both pools are locked together, and a pass is skipped when either is already
					// busy.
					if(!isProcessFilesLocked() && !isPostFilesLocked())
					{
						lockProcessFiles();
						lockPostFiles();
						
						try
						{
							//how many files, for each archive (optimisation)
							long lMaxFileSize = getVariableSafe(LANG.func_var_int_zip_max_file_size, FAVariableType.LONGINT).getValueAsLongInt();
							long lMaxFileCount = getVariableSafe(LANG.func_var_int_zip_max_file_count, FAVariableType.LONGINT).getValueAsLongInt();
							// A size limit, a count limit or more than 10 waiting files switches
							// to batch zipping; otherwise one file is zipped per pass.
							if(lMaxFileSize > 0 || lMaxFileCount > 0 || getProcessFileCount() > 10)
							{
								// The file count limit also caps how many files are taken from the
								// pool in this pass.
								zipAllProcessFiles(lMaxFileCount, (ulong)lMaxFileSize);
							}
							else
							{
								zipNextProcessFile();
							}
						}
						catch
						{
							throw;
						}
						finally
						{
							unlockPostFiles();
							unlockProcessFiles();
						}
					}
					else
					{
						trivial(LANG.output_busy);
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				//final check to see how many zips are left
				saveDisposeAndCompleteArchives();
				//setting the complete flag (if not set beforehand)
				if(getPostFileCount() > 0)
				{
					setCompleted(true);
				}
			}
		}
		#endregion
	}
}
