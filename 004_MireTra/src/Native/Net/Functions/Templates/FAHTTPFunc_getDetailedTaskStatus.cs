/*
 * Answers the detailed task status HTTP function by building an XML document with one element per
 * requested task. customFunction unwraps the argument list and hands the names to taskStatus.
 * taskStatus wraps a result element around an optional remote-service error block and a tasks
 * group, which the static getDetailedTaskStatus fills. For each task found, that method reports
 * its running state and error state. It then covers the input, process and output stages in that
 * order, each with its handler status, escrow batch sizes, delayed file count where the stage has
 * one, and every IPO with its errors and file counts. All element and attribute names come from
 * Languages lookups, so tag names follow the active language text.
 */
using System.Xml.Linq;
using System.Windows.Forms;

using MireTra.Native.Branding;

using MireTra.Native.Net;
using MireTra.Native.Net.Functions.Base;


using MireTra.Native.IPOs;

using MireTra.Native.Tasks;


using MireTra.Agnostic.Lang;

namespace MireTra.Native.Net.Functions.Templates 
{
	/// <summary>
	/// A function to get the detailed status of a task
	/// </summary>
	public class FAHTTPFunc_getDetailedTaskStatus : FAHTTP_Conditional_Cached_Function 
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public FAHTTPFunc_getDetailedTaskStatus() : base(LANG.http_func_tasks_status, 5) 
		{
			// Both flags are set because customFunction reads task names from args[0] and every
			// task lookup goes through t.
			setRequiresInArgs(true);
			setRequiresTaskHandler(true);
		}

		protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args) 
		{
			// The arguments arrive wrapped, with args[0] holding the real array. That array must
			// be a string[] at run time, or the cast on the next line throws InvalidCastException.
			// An empty inner array means report all tasks.
			args = (object[])args[0];
			return taskStatus(ref t, (string[])args);
		}

		private XDocument taskStatus(ref FATaskHandler_Flavour_Interface t, params string[] args) 
		{
			XDocument x = new XDocument();

			XElement e = new XElement(Languages.getText(LANG.http_noun_result));

			// This is the same localized function name passed to the base constructor, so the
			// result element is labelled with the function's own name.
			string sSuchAndSuch = Languages.getText(LANG.http_func_tasks_status);

			e.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sSuchAndSuch));
			
			// A non-empty remote-service error is reported ahead of the task list; an empty string
			// means no error block is added.
			if(FARemoteService.getError() != "") 
			{
				e.Add(FAHTTPFunc_getDetailedTaskStatus.getErrorMessage());
			}

			XElement taskGroup = null;

			
			taskGroup = new XElement(Languages.getText(LANG.func_noun_tasks));

			// With no names requested, every task the handler knows is reported, in the order
			// getAllTaskNames returns them.
			if (args.Length == 0) 
			{
				args = t.getAllTaskNames();
			}

			// A name with no matching task still gets an element carrying a not-found status, so
			// every requested name appears in the output.
			for (int i = 0; i < args.Length; i++) 
			{
				taskGroup.Add(FAHTTPFunc_getDetailedTaskStatus.getDetailedTaskStatus(ref t, args[i]));
			}
			e.Add(taskGroup);

			x.Add(e);

			return x;
		}

		/// <summary>
		/// Reads the same shared FARemoteService state tested in taskStatus, so the block reflects
		/// whatever message and exception are current at the moment of the call; tag names here are
		/// lower-case.
		/// </summary>
		public static XElement getErrorMessage() 
		{
			XElement e = new XElement(Languages.getTextLower(LANG.func_noun_error), new XElement(Languages.getTextLower(LANG.func_noun_message), FARemoteService.getError()), new XElement(Languages.getTextLower(LANG.func_noun_exception), FARemoteService.getException()));
			
			return e;
		}

		/// <summary>
		/// Builds one task element carrying the requested name as an attribute. A known task gets,
		/// in order: running state, ok/errored status, inputs, process batch escrow, processes,
		/// output batch escrow and outputs. An unknown name gets only a status element.
		/// </summary>
		public static XElement getDetailedTaskStatus(ref FATaskHandler_Flavour_Interface tasks, string sTaskName) 
		{
			FATask t = tasks.getTaskByName(sTaskName);
			XElement e = new XElement(Languages.getText(LANG.func_noun_task), new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_task_name), sTaskName));
			if (t != null)
			{
				// The error flag alone decides this value, independent of whether the task is
				// stopped or started.
				string sStatus = t.isErrored() ? Languages.getTextFormatted(LANG.func_adjective_errored) : Languages.getTextFormatted(LANG.func_adjective_ok);
				
				e.Add(new XElement(Languages.getText(LANG.func_noun_running_state), t.isStopped() ? Languages.getText(LANG.func_verb_stopped) : Languages.getText(LANG.func_verb_started)));
				e.Add(new XElement(Languages.getText(LANG.http_noun_status), sStatus));
				// The group's status attribute reflects the input handler as a whole; each IPO
				// below carries its own running status.
				XElement inputGroup = new XElement(Languages.getText(LANG.func_noun_inputs), new XAttribute(Languages.getText(LANG.http_noun_status), t.getInputHandler().isStopped() ? Languages.getText(LANG.func_verb_stopped) : Languages.getText(LANG.func_verb_started)));

				IPOs.FAIPO[] inputArray = t.getInputHandler().getIPOs();

				foreach (IPOs.FAIPO input in inputArray) 
				{
					XElement errorsGroup = new XElement(Languages.getText(LANG.func_noun_errors));
					// Errors are read by index up to getErrorCount, each producing an error
					// element. An inner error element follows it only when the inner message is
					// non-empty. For example, two errors where only the second has an inner
					// message give: error, error, inner error.
					for (int x = 0; x < input.getErrorCount(); x++) 
					{
						string sErr = input.getErrorMessage(x);
						string sErrTrace = input.getErrorTrace(x);

						errorsGroup.Add(new XElement(Languages.getText(LANG.func_noun_error), new XElement(Languages.getText(LANG.func_noun_message), sErr), new XElement(Languages.getText(LANG.func_noun_trace), sErrTrace)));
						sErr = input.getInnerErrorMessage(x);
						if (sErr != "") 
						{
							errorsGroup.Add(new XElement(Languages.getText(LANG.func_noun_inner_error), new XElement(Languages.getText(LANG.func_noun_message), sErr), new XElement(Languages.getText(LANG.func_noun_trace), input.getInnerErrorTrace(x))));
						}
					}

					// File counts become decimal strings through string concatenation; the
					// sleepingIn value is added directly as the element's content.
					inputGroup.Add(new XElement(Languages.getText(LANG.func_noun_input), 
						new XAttribute(Languages.getText(LANG.func_noun_name), input.getName()), 
						new XElement(Languages.getText(LANG.http_noun_status), input.isRunning() ? Languages.getText(LANG.func_verb_started) : Languages.getText(LANG.func_verb_stopped)), 
						new XElement(Languages.getTextLowerNoSpace(LANG.func_verb_sleep_in), input.sleepingIn()), 
						errorsGroup, 
						new XElement(Languages.getTextLower(LANG.func_noun_files),
						new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_total), "" + input.getTotalFileCount()), 
						new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_ok_files), "" + input.getFileCount()), 
						new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch_files), "" + input.getBatchFileCount()), 
						new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_bad_files), "" + input.getBadFileCount()))
						));
				}
				e.Add(inputGroup);
				
				// Task-level escrow sizes sit beside, not inside, the stage groups. With sizes {3,
				// 7} this gives a count attribute of 2 and two batch children holding 3 and 7. An
				// empty array gives count 0 and no children.
				int[] iProcessEscrowBatchSizes = t.getProcessEscrowBatchSizes();
				XElement escrowBatchSizes = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_process_batch_escrow), new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_count), "" + iProcessEscrowBatchSizes.Length));
				foreach(int i in iProcessEscrowBatchSizes) 
				{
					escrowBatchSizes.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch), "" + i));
				}
				e.Add(escrowBatchSizes);

				// inputGroup is reused for the processes group. The inputs group was already added
				// to e, so reassigning the variable leaves it in place.
				inputGroup = new XElement(Languages.getText(LANG.func_noun_processes), new XAttribute(Languages.getText(LANG.http_noun_status), t.getProcessHandler().isStopped() ? Languages.getText(LANG.func_verb_stopped) : Languages.getText(LANG.func_verb_started)));
				
				{
					// The process handler's own escrow sizes go inside the processes group,
					// separate from the task-level process escrow added just above.
					iProcessEscrowBatchSizes = t.getProcessHandler().getEscrowBatchSizes();
					escrowBatchSizes = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch_escrow), new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_count), "" + iProcessEscrowBatchSizes.Length));
					foreach(int i in iProcessEscrowBatchSizes) 
					{
						escrowBatchSizes.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch), "" + i));
					}
					inputGroup.Add(escrowBatchSizes);
				}

				


				{
					// Only the number of delayed files is reported, as a count attribute on an
					// otherwise empty element.
					int iTempCount = t.getProcessHandler().getDelayedFilesCount();
					XElement UIntTemp = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_delayed), new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_count), "" + iTempCount));
					inputGroup.Add(UIntTemp);
				}



				


				// Each process IPO is written with the same error and file-count layout as the
				// inputs, but under a process element.
				inputArray = t.getProcessHandler().getIPOs();

				foreach(IPOs.FAIPO input in inputArray) 
				{
					XElement errorsGroup = new XElement(Languages.getText(LANG.func_noun_errors));
					
					{
						for(int x = 0; x < input.getErrorCount(); x++) 
						{
							string sErr = input.getErrorMessage(x);
							string sErrTrace = input.getErrorTrace(x);
							
							errorsGroup.Add(new XElement(Languages.getText(LANG.func_noun_error), new XElement(Languages.getText(LANG.func_noun_message), sErr), new XElement(Languages.getText(LANG.func_noun_trace), sErrTrace)));
							sErr = input.getInnerErrorMessage(x);
							if(sErr != "") 
							{
								errorsGroup.Add(new XElement(Languages.getText(LANG.func_noun_inner_error), new XElement(Languages.getText(LANG.func_noun_message), sErr), new XElement(Languages.getText(LANG.func_noun_trace), input.getInnerErrorTrace(x))));
							}
						}
						
						inputGroup.Add(new XElement(Languages.getText(LANG.func_noun_process), 
							new XAttribute(Languages.getText(LANG.func_noun_name), input.getName()), 
							new XElement(Languages.getText(LANG.http_noun_status), input.isRunning() ? Languages.getText(LANG.func_verb_started) : Languages.getText(LANG.func_verb_stopped) ), 
							new XElement(Languages.getTextLowerNoSpace(LANG.func_verb_sleep_in), input.sleepingIn()), 
							errorsGroup, 
							new XElement(Languages.getTextLower(LANG.func_noun_files), 
							new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_total), "" + input.getTotalFileCount()), 
							new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_ok_files), "" + input.getFileCount()), 
							new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch_files), "" + input.getBatchFileCount()), 
							new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_bad_files), "" + input.getBadFileCount()))));
					}
				}
				e.Add(inputGroup);


				// Output-side task-level escrow sits between the processes and outputs groups and
				// mirrors the process escrow block.
				iProcessEscrowBatchSizes = t.getOutputEscrowBatchSizes();
				escrowBatchSizes = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_output_batch_escrow), new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_count), "" + iProcessEscrowBatchSizes.Length));
				foreach(int i in iProcessEscrowBatchSizes) 
				{
					escrowBatchSizes.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch), "" + i));
				}
				e.Add(escrowBatchSizes);

				// The outputs group follows the processes pattern: handler status, handler escrow,
				// delayed count, then one element per IPO.
				inputGroup = new XElement(Languages.getText(LANG.func_noun_outputs), new XAttribute(Languages.getText(LANG.http_noun_status), t.getOutputHandler().isStopped() ? Languages.getText(LANG.func_verb_stopped) : Languages.getText(LANG.func_verb_started)));
				
				{
					iProcessEscrowBatchSizes = t.getOutputHandler().getEscrowBatchSizes();
					escrowBatchSizes = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch_escrow), new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_count), "" + iProcessEscrowBatchSizes.Length));
					foreach(int i in iProcessEscrowBatchSizes) 
					{
						escrowBatchSizes.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch), "" + i));
					}
					inputGroup.Add(escrowBatchSizes);
				}


				


				{
					int iTempCount = t.getOutputHandler().getDelayedFilesCount();
					XElement UIntTemp = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_delayed), new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_count), "" + iTempCount));
					inputGroup.Add(UIntTemp);
				}

				inputArray = t.getOutputHandler().getIPOs();

				foreach(IPOs.FAIPO input in inputArray) 
				{
					XElement errorsGroup = new XElement(Languages.getText(LANG.func_noun_errors));
					
					for(int x = 0; x < input.getErrorCount(); x++) 
					{
						string sErr = input.getErrorMessage(x);
						string sErrTrace = input.getErrorTrace(x);
						
						errorsGroup.Add(new XElement(Languages.getText(LANG.func_noun_error), new XElement(Languages.getText(LANG.func_noun_message), sErr), new XElement(Languages.getText(LANG.func_noun_trace), sErrTrace)));
						sErr = input.getInnerErrorMessage(x);
						if(sErr != "") 
						{
							errorsGroup.Add(new XElement(Languages.getText(LANG.func_noun_inner_error), new XElement(Languages.getText(LANG.func_noun_message), sErr), new XElement(Languages.getText(LANG.func_noun_trace), input.getInnerErrorTrace(x))));
						}
					}
					
					inputGroup.Add(new XElement(Languages.getText(LANG.func_noun_output), 
						new XAttribute(Languages.getTextNoSpace(LANG.func_noun_name), input.getName()), 
						new XElement(Languages.getText(LANG.http_noun_status), input.isRunning() ? Languages.getText(LANG.func_verb_started) : Languages.getText(LANG.func_verb_stopped) ), 
						new XElement(Languages.getTextLowerNoSpace(LANG.func_verb_sleep_in), input.sleepingIn()), 
						errorsGroup, 
						new XElement(Languages.getTextLower(LANG.func_noun_files), 
						new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_total), "" + input.getTotalFileCount()), 
						new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_ok_files), "" + input.getFileCount()), 
						new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch_files), "" + input.getBatchFileCount()), 
						new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_bad_files), "" + input.getBadFileCount()))));
				}
				e.Add(inputGroup);
			}
			else 
			{
				// The not-found message is formatted with the requested name, and no stage groups
				// are added for it.
				e.Add(new XElement(Languages.getText(LANG.http_noun_status), Languages.getTextFormatted(LANG.err_item_doesnt_exist_1p, sTaskName)));
			}

			return e;
		}
	}
}
