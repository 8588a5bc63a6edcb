/*
 * Runs as a Windows service that passes each start, stop, pause and continue call straight to the
 * wrapped remote service, which does the actual work.
 */
using MireTra.Native.Net;
using System.ServiceProcess;

namespace MireTra.Native.Service
{
    /// <summary>
    /// The Windows service: hands each service control call on to the remote service it wraps.
    /// </summary>
    public class FALocalService : ServiceBase
    {
        private FARemoteService rService;

        public FALocalService(FARemoteService r, string sServiceName)
        {
            rService = r;
            ServiceName = sServiceName;
            // Without this flag the service controller never calls OnPause or OnContinue, so those
            // hand-offs would go unused.
            CanPauseAndContinue = true;
            CanStop = true;
        }

        protected override void OnStart(string[] args)
        {
            rService.OnStart(args);
        }

        protected override void OnStop()
        {
            rService.OnStop();
        }

        protected override void OnPause()
        {
            rService.OnPause();
        }

        protected override void OnContinue()
        {
            rService.OnContinue();
        }
    }
}
