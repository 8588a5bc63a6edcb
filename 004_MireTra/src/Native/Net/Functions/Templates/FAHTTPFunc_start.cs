/*
 * Starts the task handler and returns its status document. startTaskHandler clears the service
 * error, loads tasks from XML when none are loaded, calls OnStart and marks the service STARTED.
 * Failures are recorded as the service error and turn the state to ERRORED. An already-running
 * error is the exception: it is rethrown before that step, and customFunction swallows it so the
 * status is still returned.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using System;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_start : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_start()
            : base(LANG.http_func_start)
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }

        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            try
            {
                startTaskHandler(ref t);
            }
            catch (FAError_SoftwareAlreadyRunning)
            {
                // The status is still returned when the software is already running.
            }
            catch
            {
                throw;
            }

            return FAHTTPFunc_getStatus.statusPoll(ref t, bHTML);
        }

        public static void startTaskHandler(ref FATaskHandler_Flavour_Interface t)
        {
            // Clearing first means any non-empty error at the final check can only come from this
            // attempt.
            FARemoteService.setError("", "");
            try
            {
                // When FAProcessFunctions.marw returns true, the start is refused with
                // FAError_Beta_Expired, which the matching catch records as the service error.
                if (FAProcessFunctions.marw())
                {
                    throw new FAError_Beta_Expired();
                }

                // This is in HTTP, so we can't just keep starting this (which just sends an AT to the queue)
                if (t.getTaskCount() == 0)
                {
                    // Tasks are loaded only when the handler holds none, so repeated start
                    // requests do not load them again.
                    t.loadAllTasksFromXML("");
                }

                // OnStart is told whether the state was already STARTED; the state is set only
                // after OnStart returns, so a throw leaves the previous state until the final
                // check marks it ERRORED.
                t.OnStart(FARemoteService.getState() == FARemoteService.eStartingState.STARTED);
                FARemoteService.setState(FARemoteService.eStartingState.STARTED);
            }
            catch (FAError_IPOLimitExceeded exc_ipo)
            {
                FARemoteService.setError(exc_ipo.Message, "");
            }
            catch (FAError_IncompatibleSoftwareRunning exc_isr)
            {
                FARemoteService.setError(exc_isr.Message, "");
            }
            catch (FAError_Licence_Type_Missmatch_Task_Count exc_tcount)
            {
                FARemoteService.setError(exc_tcount.Message, "");
            }
            catch (FAError_SoftwareAlreadyRunning exc_running)
            {
                FARemoteService.setError(exc_running.Message, "");
                // Rethrown so customFunction can catch it and still return the status; the final
                // ERRORED step is skipped in this case.
                throw exc_running;
            }
            catch (FAError_Licence_Type_Missmatch exc)
            {
                FARemoteService.setError(exc.Message, "");
            }
            catch (FAError_Beta_Expired exc_beta)
            {
                FARemoteService.setError(exc_beta.Message, "");
            }
            catch (Exception e)
            {
                FARemoteService.setError(e.Message, e.StackTrace);
            }

            // Any error recorded by the catches above moves the service state to ERRORED.
            if (FARemoteService.getError().Length > 0)
            {
                FARemoteService.setState(FARemoteService.eStartingState.ERRORED);
            }
        }
    }
}
