/*
 * Writes each prepared file into a destination folder, optionally recreating the file's original
 * subfolder path beneath it. A background loop takes files one at a time from the prepare list
 * while holding both the prepare and post locks, writes each through outputFile, and then moves it
 * to the post list. A file whose output throws is converted to a bad-file record and written a
 * second time. Batch and bad files can be saved as formatted text, and otherwise a bad file
 * becomes a .spv variable export.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.ComponentModel;

using MireTra.Agnostic;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.File;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using MireTra.Native.Variables;

namespace MireTra.Native.IPOs
{
	public class FAOutProc_Folder: FAOutProc
	{
		public FAOutProc_Folder(string name, string outputPath, bool overwrite, FATask t, EIPOType typ, int iFileLimit = Int32.MaxValue)
		: base(name, outputPath, t, typ, iFileLimit)
		{
			setOverwrite(overwrite);
			// Adds a match rule that compares the batch-file flag as not equal to true, joined
			// with AND.
			addFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_bool_batch_file, true), FAMatchLogic.NOT_EQUAL, FAGroupLogic.AND));
			// Folder structure is preserved unless this variable is later set otherwise.
			addVariable(new FAVariable(LANG.func_var_preserve_folder_structure, true));
		}

		public FAOutProc_Folder(XElement e, EIPOType typ)
		: base(e, typ) { }

		protected virtual string outputFile(FAFileType f)
		{
			f.information(LANG.file_log_file_match_output_1p, getName());
			// Ensures a trailing backslash so appended names form a path, e.g. "C:\out" becomes
			// "C:\out\".
			String outputPath = getIPOSource() + (getIPOSource().EndsWith("\\") ? "" : "\\");
			// The per-file override wins, and the default is true.
			if(getVariableOverride(LANG.func_var_preserve_folder_structure, f, true))
			{
				outputPath += f.getVariableSafe(LANG.func_var_file_original_sub_folder_structure, FAVariableType.STRING).getValue();
				outputPath += outputPath.EndsWith("\\") ? "" : "\\";
			}
			// Created before any write so the copy or save calls below find the directory.
			FAFileFunctions.createSubDirectoryInPath(outputPath);
			if(f.isBatchFile() && doFormatBatchFiles())
			{
				// Batch output is always named after the batch with a .txt extension.
				outputPath = outputPath + ((FABatchFile)f).getName() + ".txt";
				((FABatchFile)f).saveFormattedDataString(outputPath, getOverwrite());
			}else if(f.isBadFile())
			{
				String badName;
				// When set, the file that goes with the bad record is copied into the same folder
				// too.
				if(((FABadFile)f).getWithCorresponsingFile())
				{
					badName = outputPath;
					badName += f.renameOnOutput() ? f.getNewName() : f.getOriginalFileName();
					badName = f.copyTo(badName, getOverwrite(), false);
				}
				String name = ((FABadFile)f).tryToGetCurrentFileName();
				// Falls back to the record's ID when no current file name is available.
				if(String.IsNullOrEmpty(name))
				{
					name = ((FABadFile)f).getID();
				}
				outputPath += name;
				if(doFormatBadFiles())
				{
					((FABadFile)f).saveFormattedDataString(outputPath, getOverwrite());
				}else{
					// Only the extension changes, e.g. "C:\out\a.csv" becomes "C:\out\a.spv".
					outputPath = Path.GetDirectoryName(outputPath) + "\\" + Path.GetFileNameWithoutExtension(outputPath) + ".spv";
					((FABadFile)f).exportVariableFile(outputPath, getOverwrite());
				}
			}else{
				outputPath += f.renameOnOutput() ? f.getNewName() : f.getOriginalFileName();
				// copyTo returns the path it actually wrote, which the next line compares
				// case-insensitively with the original name to choose the log message.
				outputPath = f.copyTo(outputPath, getOverwrite(), true);
				if(Path.GetFileName(outputPath).ToLower() != f.getOriginalFileName().ToLower())
				{
					important(LANG.outproc_folder_log_file_copied_3p, f.getOriginalFileName(), Path.GetFileName(outputPath), getIPOSource());
				}else{
					important(LANG.outproc_folder_log_file_copied_2p, f.getOriginalFileName(), getIPOSource());
				}
			}
			return outputPath;
		}

		protected override void workingWhileLoop(Object sender, DoWorkEventArgs e)
		{
			try
			{
				// Runs until the prepare list is empty or cancellation is requested.
				while(getPrepareFileCount() > 0 && !cancelPending(sender, e))
				{
					trivial(LANG.outproc_folder_log_file_count_1p, getPrepareFileCount().ToString());
					// If either list is locked, it logs busy and loops again at once without
					// waiting.
					if(!isPrepareFilesLocked() && !isPostFilesLocked())
					{
						lockPrepareFiles();
						lockPostFiles();
						try{
						String outputPath = "";
						FAFileType prepareFile = getFirstPrepareFile();
						try{
							// If this throws, the file is retried once as a bad file; a second
							// failure escapes the loop after both locks are released.
							outputPath = outputFile(prepareFile);
							trivial(LANG.outproc_folder_log_copying_to_1p, outputPath);
						}catch(Exception ex)
						{
							// A bad file is retried without its corresponding file. Any other
							// non-batch file becomes a bad record with the error text, and it
							// moves from the file count to the bad-file count.
							if(prepareFile.isBadFile())
							{
								((FABadFile)prepareFile).setWithCorrespondingFile(false);
							}else if(prepareFile.isBatchFile()){//Cant Catch Batch
								throw;
							}else{
								prepareFile = new FABadFile(prepareFile.exportVariables(), ex.Message, ex.StackTrace, false);
								addToBadFileCount(1);
								subtractFromFileCount(1);
							}
							outputPath = outputFile(prepareFile);
						}
						trivial(LANG.outproc_folder_log_copying_to_1p, outputPath);
						// Reached only after output succeeds. If the retry throws, the file stays
						// first in the prepare list.
						removeFirstPrepareFile();
						addPostFile(true, prepareFile);
						}finally{
						unlockPostFiles();
						unlockPrepareFiles();
						}
						// Set after every file.
						setCompleted(true);//turn progress bar on 100% until false.
					}else{
						trivial(LANG.outproc_folder_log_busy);
					}
				}
			}catch
			{
				throw;
			}
		}

		public FAFileType[] getAllFiles()
		{
			return getAllProcessFiles();
		}

		public FAFileType[] removeAllFiles()
		{
			return removeAllProcessFiles();
		}

		public FAFileType getFile(int i)
		{
			return getProcessFile(i);
		}

		public FAFileType getFirstFile()
		{
			return getFirstProcessFile();
		}

		public FAFileType getLastFile()
		{
			return getLastProcessFile();
		}

		public FAFileType removeFirstFile()
		{
			return removeFirstProcessFile();
		}

		public FAFileType removeFileAt(int i)
		{
			return removeProcessFileAt(i);
		}

		public void clearFiles()
		{
			clearProcessFiles();
		}

		public bool getOverwrite()
		{
			return isVariableTrue(LANG.func_var_bool_overwrite, false);
		}

		public void setOverwrite(bool o)
		{
			setVariable(LANG.func_var_bool_overwrite, o, FAVariableType.BOOL);
		}

		public String getPath()
		{
			String p = getIPOSource();
			// Adds the same trailing backslash that outputFile uses.
			p += p.EndsWith("\\") ? "" : "\\";
			return p;
		}

		public void setPath(String path)
		{
			setIPOSource(path);
		}
	}
}
