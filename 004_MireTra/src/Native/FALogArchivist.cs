/*
 * Builds a reserved task that sweeps older log files into zip archives. The constructor makes an
 * archive folder under the service's special folder and adds two outputs in order: an archive
 * output, then a pending-deleter. initialise must be given the task list. It clears every existing
 * input, adds one folder input per task's log folder, then adds the service and example folders.
 * Every input matches files by extension, last-write date and, for some, name fragments. Each
 * input also stamps a zip base name carrying a today token and waits on a countdown trigger before
 * it fires.
 */
using System;
using System.IO;
using System.ServiceProcess;
using MireTra.Agnostic.Lang;                    //For Exception Text
using MireTra.Agnostic.Variables;               //For FAVariable(s)
using MireTra.Agnostic.Logging;                 //For Logging
using MireTra.Agnostic.File;                    //For File Functions
using MireTra.Agnostic.Branding;                //For Flavour details
using MireTra.Native.Files;                     //For FAFileType(s)
using MireTra.Native.IPOs.Inputs;               //For Archivist Inputs
using MireTra.Native.IPOs.Outputs;              //For Archivist Outputs
using MireTra.Native.Tasks;                     //For Archivist's Task(s)
using MireTra.Native.Variables;                 //For FAVariableMatches

namespace MireTra.Native {
	/// <summary>
	/// Inputs are rebuilt at run time through initialise, while the two outputs are fixed once in
	/// the constructor.
	/// </summary>
	public class FALogArchivist : FAReservedTask {
        /// <summary>
        /// Constructing the archivist creates folders on disk, so it needs write access to the
        /// service's special folder.
        /// </summary>
        public FALogArchivist() : base(Languages.getText(LANG.func_noun_archivist), new FAInputHandler(), null, new FAOutputHandler()) {
            //create Archive folder
            DirectoryInfo dA = new DirectoryInfo(FAFileFunctions.getSpecialFolder(MireTra_Flavour_Detail.getServiceName()));

            //Create service folder if it doesn't exist
            if (!(dA.Exists)) {
                // Create also builds any missing parent folders of the service folder.
                dA.Create();
            }

            // CreateSubdirectory returns the existing folder when it is already there, so repeated
            // construction reuses one archive folder.
            dA = dA.CreateSubdirectory(Languages.getText(LANG.func_noun_archive));

            //configuring archive output folder
            string archFolder = dA.ToString();
            // The archive output is given a folder path ending in a backslash; for example
            // C:\X\Archive becomes C:\X\Archive\ while a path already ending in one is left as is.
            if (!(archFolder.EndsWith("\\"))) {
                archFolder += "\\";
            }

			// The output is named from the archivist and out texts, mirroring the archivist and in
			// names that getArchiveInputName gives to inputs.
			FAOutput_Archive aOut = new FAOutput_Archive (Languages.getText (LANG.func_noun_archivist) + " " + Languages.getText (LANG.func_adjective_out), archFolder, true, this, int.MaxValue);
			// New files are appended to the existing archive rather than starting a new one, with
			// each zip capped at 1000000 by the limit set below.
			aOut.setNewFilesToExistingArchive (true);
			// Archive names start with the service name followed by the localised word for logs.
			aOut.setBaseArchiveName (MireTra_Flavour_Detail.getServiceName () + " " + Languages.getText (LANG.func_noun_logs));
            aOut.setCompressionLevelSmallest();
            aOut.setZipFileSizeLimit(1000000);
            aOut.setOverwrite(false);  //The archive output is placed outside of FileAway, thus it cannot ever overwrite itself without obscuring problems.
            aOut.setLoggingPriorityLevel(LogPriority.IMPORTANT);
			// Added first, so it sits at index 0 and is offered files before the deleter.
			getOutputHandler ().addOutput (aOut);
			// Second output; FAOutputHandler forwards what an output produces to the next index,
			// so files leaving the archive output reach this deleter.
			getOutputHandler ().addOutput (new FAOutput_DeleteFromPending (Languages.getText (LANG.func_verb_deleter), this, int.MaxValue));
		}

        /// <summary>
        /// Builds a folder input for the non-task folders, with a zip base name of sZipName plus a
        /// today token and a countdown trigger. Callers add their own file matches before handing
        /// it to the input handler.
        /// </summary>
        protected FAInput_Folder createFolderInput(string sInputName, string sPath, string sZipName) {
            FAInput_Folder fToReturn = new FAInput_Folder(
                sInputName,
                sPath,
                true,
                this,
                int.MaxValue
            );
            //configuring input folder
            fToReturn.setPollingInterval(600000);
            // Subfolder wiping, bad-file acceptance and the two stability checks are set the same
            // way as for task inputs; only the polling interval differs.
            fToReturn.setWipeEmptySubFolders(false);
            fToReturn.setAcceptBadFiles(true);
            fToReturn.setCheckFolderStability(false);
            fToReturn.setCheckFileStability(true);
            fToReturn.setLoggingPriorityLevel(LogPriority.IMPORTANT);
            fToReturn.setVariable(new FAVariable(LANG.func_var_bool_include_batch_file, false));
            // File logging is off for this input, as for the task inputs.
            fToReturn.enableFileLogging(false);

            // The splitter is an underscore followed by the today character wrapped in the
            // variable character on both sides, so the zip base name is the given name, an
            // underscore and that today variable.
            string archivistFieldSplitter = "_" + FAVariableDB.getVariableCharacter() + FAVariableDB.getTodayCharacter() + FAVariableDB.getVariableCharacter();
            fToReturn.addAppliedVariable(LANG.func_var_zip_base_name, sZipName + archivistFieldSplitter, FAVariableType.STRING);

            // Countdown of 43200 seconds, the same 12 hours used for non-reserved tasks, plus
            // whatever getNewDelay() returns, in its own trigger group.
            FATriggerMatcher tSlow = new FATriggerMatcher();
            tSlow.setCountDownTrigger(43200 + getNewDelay(), FAGroupLogic.AND);
            fToReturn.addTriggerGroup(tSlow);

            return fToReturn;
        }

        /// <summary>
        /// Adds the service and example folder inputs. Each uses its localised noun three times:
        /// for the input name, for the subfolder under the service's special folder and for the zip
        /// base name.
        /// </summary>
        protected void addOtherFolders() {
            //service
            FAInput_Folder iToAdd = createFolderInput(
                getArchiveInputName(
                    Languages.getText(
                        LANG.func_noun_service
                    )
                ),
                FAFileFunctions.getSpecialFolder(
                    MireTra_Flavour_Detail.getServiceName(),
                    Languages.getText(
                        LANG.func_noun_service
                    )
                ),
                Languages.getText(
                    LANG.func_noun_service
                )
            );

            // Service folder: .log files in any letter case, last written on or before yesterday,
            // plus an OR-joined match on names containing _arch_.
            iToAdd.addFileMatch(
                new FAVariableMatch(
                    new FAVariable(
                        LANG.func_var_file_extension,
                        "log",
                        FAVariableType.STRING
                    ),
                    FAMatchLogic.EQUALS_CASE_INSENSITIVE,
                    FAGroupLogic.AND
                )
            );
            // A file last written today is later than the %%YESTERDAY%% cutoff and fails
            // LESSER_THAN_OR_EQUAL, so only older files qualify.
            iToAdd.addFileMatch(
                new FAVariableMatch(
                    new FAVariable(
                        LANG.func_var_file_last_write_date,
                        "%%YESTERDAY%%",
                        FAVariableType.DATE
                    ),
                    FAMatchLogic.LESSER_THAN_OR_EQUAL,
                    FAGroupLogic.AND
                )
            );
            // Joined with OR, unlike the two matches before it; how the joins combine is decided
            // by the input's matcher.
            iToAdd.addFileMatch(
                new FAVariableMatch(
                    new FAVariable(
                        LANG.func_var_file_name,
                        "_arch_",
                        FAVariableType.STRING
                    ),
                    FAMatchLogic.CONTAINS,
                    FAGroupLogic.OR
                )
            );

            getInputHandler().addInput(iToAdd);   //add by reference

            //example
            iToAdd = createFolderInput(
                getArchiveInputName(
                    Languages.getText(
                        LANG.func_noun_example
                    )
                ),
                FAFileFunctions.getSpecialFolder(
                    MireTra_Flavour_Detail.getServiceName(),
                    Languages.getText(
                        LANG.func_noun_example
                    )
                ),
                Languages.getText(
                    LANG.func_noun_example
                )
            );

            // Example folder: .log or .xml, both OR-joined, plus the same yesterday cutoff with
            // AND. Unlike the service folder there is no _arch_ name match.
            iToAdd.addFileMatch(
                new FAVariableMatch(
                    new FAVariable(
                        LANG.func_var_file_extension,
                        "log",
                        FAVariableType.STRING
                    ),
                    FAMatchLogic.EQUALS_CASE_INSENSITIVE,
                    FAGroupLogic.OR
                )
            );
            iToAdd.addFileMatch(
                new FAVariableMatch(
                    new FAVariable(
                        LANG.func_var_file_extension,
                        "xml",
                        FAVariableType.STRING
                    ),
                    FAMatchLogic.EQUALS_CASE_INSENSITIVE,
                    FAGroupLogic.OR
                )
            );
            iToAdd.addFileMatch(
                new FAVariableMatch(
                    new FAVariable(
                        LANG.func_var_file_last_write_date,
                        "%%YESTERDAY%%",
                        FAVariableType.DATE
                    ),
                    FAMatchLogic.LESSER_THAN_OR_EQUAL,
                    FAGroupLogic.AND
                )
            );
            getInputHandler().addInput(iToAdd);   //add by reference
        }

        /// <summary>
        /// Order matters: clearing first removes every input, including the service and example
        /// folders added last time. Calling initialise again therefore rebuilds the list without
        /// duplicates.
        /// </summary>
        public override void initialise(FATask[] tasks) {
            //Clean FileAway inputs of previous and future tasks
            clearAllTasksToArchive();

            //Add inputs specified in the parameter
            addTasksToArchive(tasks);

            //Add in the other archiving folders
            addOtherFolders();
        }

        private string getArchiveInputName(FATask t) {
            return getArchiveInputName(t.getName());
        }

        /// <summary>
        /// Both overloads must give the same text, since removeTaskToArchive finds inputs by it; a
        /// task named Foo gives Foo, a space, the archivist noun, a space and the in adjective.
        /// </summary>
        private string getArchiveInputName(string t) {
            return t + " " + Languages.getText(LANG.func_noun_archivist) + " " + Languages.getText(LANG.func_adjective_in);
        }

        /// <summary>
        /// FALogArchivist.tasks handling
        /// For adding tasks that are to be archived,
        /// you can add an array of them using addTasksToArchive.
        /// You can remove a task via removeTaskToArchive with its name,
        /// alternatively you can use removeTaskToArchive with it's FATask reference.
        /// Finally you can remove all tasks via clearAllTasksToArchive()
        /// This is done automatically by the initialise() method
        /// </summary>
        /// <param name="tTasks">Tasks to be archived.</param>
        public void addTasksToArchive(params FATask[] tTasks) {
            // Passed as the input's file limit below.
            int gigabyteFileInAMinute = 200;
            foreach (FATask t in tTasks) {
                // One input per task, reading that task's log folder and named by
                // getArchiveInputName so the task name can remove it again.
                FAInput_Folder fToAdd = new FAInput_Folder(
                    getArchiveInputName(t),
                    t.getLogFolder(),
                    true,
                    this,
                    int.MaxValue
                );
                //configuring input folder
                fToAdd.enableFileLogging(false);
                fToAdd.setWipeEmptySubFolders(false);
                fToAdd.setAcceptBadFiles(true);
                fToAdd.setCheckFolderStability(false);
                fToAdd.setCheckFileStability(true);
                // Polls at 300000, half the 600000 used for the service and example folders.
                fToAdd.setPollingInterval(300000);
                fToAdd.setFileLimit(gigabyteFileInAMinute);
                fToAdd.setVariable(new FAVariable(LANG.func_var_bool_include_batch_file, false));
                fToAdd.setLoggingPriorityLevel(LogPriority.IMPORTANT);

                // One match object shared by groups 0 to 3, so every group carries the same
                // on-or-before-yesterday date cutoff.
                FAVariableMatch vYesterday = new FAVariableMatch(
                        new FAVariable(
                            LANG.func_var_file_last_write_date,
                            "%%YESTERDAY%%",
                            FAVariableType.DATE
                        ),
                        FAMatchLogic.LESSER_THAN_OR_EQUAL,
                        FAGroupLogic.AND
                    );

                //Working file match settings
                fToAdd.addFileMatch(
                    vYesterday
                );
                // Group 0, the default group, needs the name to contain _arch_ and the extension
                // to be log.
                fToAdd.addFileMatch(
                    new FAVariableMatch(
                        new FAVariable(
                            LANG.func_var_file_name,
                            "_arch_",
                            FAVariableType.STRING
                        ),
						FAMatchLogic.CONTAINS,
						FAGroupLogic.AND
                    )
                );
                fToAdd.addFileMatch(
                    new FAVariableMatch(
                        new FAVariable(
                            LANG.func_var_file_extension,
                            "log",
							FAVariableType.STRING
                        ),
                        FAMatchLogic.EQUALS_CASE_INSENSITIVE,
                        FAGroupLogic.AND
                    )
                );
                // Also in group 0: the name must contain _arch_ followed by the today placeholder,
                // with log again required by the next match.
                fToAdd.addFileMatch(
                    new FAVariableMatch(
                        new FAVariable(
                            LANG.func_var_file_name,
                            "_arch_%%TODAY%%",
                            FAVariableType.STRING
                        ),
						FAMatchLogic.CONTAINS,
						FAGroupLogic.AND
                    )
                );
                fToAdd.addFileMatch(
                    new FAVariableMatch(
                        new FAVariable(
                            LANG.func_var_file_extension,
                            "log",
							FAVariableType.STRING
                        ),
                        FAMatchLogic.EQUALS_CASE_INSENSITIVE,
                        FAGroupLogic.AND
                    )
                );
                // Groups 1, 2 and 3 each pair the yesterday cutoff with one name fragment: File_,
                // BAD_ and BATCH_ respectively.
                fToAdd.addFileMatch(
                    1,
                    vYesterday
                );
                fToAdd.addFileMatch(
                    1,
                    new FAVariableMatch(
                        new FAVariable(
                            LANG.func_var_file_name,
                            "File_",
                            FAVariableType.STRING
                        ),
						FAMatchLogic.CONTAINS,
						FAGroupLogic.AND
                    )
                );
                fToAdd.addFileMatch(
                    2,
                    vYesterday
                );
                fToAdd.addFileMatch(
                    2,
                    new FAVariableMatch(
                        new FAVariable(
                            LANG.func_var_file_name,
                            "BAD_",
                            FAVariableType.STRING
                        ),
						FAMatchLogic.CONTAINS,
						FAGroupLogic.AND
                    )
                );
                fToAdd.addFileMatch(
                    3,
                    vYesterday
                );
                fToAdd.addFileMatch(
                    3,
                    new FAVariableMatch(
                        new FAVariable(
                            LANG.func_var_file_name,
                            "BATCH_",
                            FAVariableType.STRING
                        ),
						FAMatchLogic.CONTAINS,
						FAGroupLogic.AND
                    )
                );
                // Same today-token splitter as in createFolderInput, but here the zip base name
                // starts with the task's name.
                string archivistFieldSplitter = "_" + FAVariableDB.getVariableCharacter() + FAVariableDB.getTodayCharacter() + FAVariableDB.getVariableCharacter();
                fToAdd.addAppliedVariable(LANG.func_var_zip_base_name, t.getName() + archivistFieldSplitter, FAVariableType.STRING);
                FATriggerMatcher tSlow = new FATriggerMatcher();
                // Reserved tasks wait 82800 seconds (23 hours) and others 43200 (12 hours), each
                // plus getNewDelay().
                if (t.isReserved()) {
                    tSlow.setCountDownTrigger(82800 + getNewDelay(), FAGroupLogic.AND);    //if reserved wait 23hours
                }
                else {
                    tSlow.setCountDownTrigger(43200 + getNewDelay(), FAGroupLogic.AND);    //12hours
                }
                fToAdd.addTriggerGroup(tSlow);
                getInputHandler().addInput(fToAdd);   //add by reference
            }
        }

        /// <summary>
        /// FALogArchivist.task handling
        /// Removes a task by their name
        /// </summary>
        /// <param name="t">Task to remove.</param>
        public void removeTaskToArchive(FATask t) {
            // Delegates by name, so a task object and its name remove the same input.
            removeTaskToArchive(t.getName());
        }

        /// <summary>
        /// FALogArchivist.task handling
        /// Removes a task by their name
        /// </summary>
        /// <param name="sTaskName">Name of task to remove.</param>
        public void removeTaskToArchive(string sTaskName) {
            // Works for any input named through getArchiveInputName, including the service and
            // example folders when their localised noun is passed.
            getInputHandler().deleteInputByName(getArchiveInputName(sTaskName));
        }

        /// <summary>
        /// FALogArchivist.task handling
        /// Removes all current tasks
        /// </summary>
        public void clearAllTasksToArchive() {
            // Deletes every input, not only task inputs, so the service and example folders are
            // gone too until addOtherFolders runs again.
            getInputHandler().deleteAllInputs();
        }
	}
}
