using System;
using System.Linq;
using System.Web;
using System.IO;
using SilentPrintConfiguration;
using static SilentPrintWebClient.Exceptions;
using SilentPrintTracer;

namespace SilentPrintWebClient
{
    public class SPHandler : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            try
            {
                // Setup the log
                string log_file;
                log_file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SilentPrint3 Client", "Logs", "Interface.log");
                
                Tracer.Init("Full", log_file);
                
                Tracer.Trace("");
                Tracer.Trace("------------------------------------NEW INSTANCE OF THE SILENT PRINT WEBSITE HANDLER------------------------------------");
                Tracer.Trace("");

                // Return a plain text result
                context.Response.ContentType = "text/plain";

                // The variable we are expecting
                string SPServiceIP = "";
                string handshake = "";

                // Handshake is used to check the local interface is connecting to this service
                try
                {
                    handshake = context.Request.QueryString["handshake"].ToString();

                    if (!string.IsNullOrEmpty(handshake) && handshake.ToLower() == "yes")
                    {
                        context.Response.Write("Contacting website successfully");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Error(string.Format("Handshake parameter does not exist - {0}", ex));
                    // Move onto SPServiceIP
                }

                // Only a request from this machine may point the website at another service
                if (!context.Request.IsLocal)
                {
                    throw new ConfigurationFileUpdateException("The SilentPrint Service IP address can only be updated from this machine", null);
                }

                if (SPGlobalVariables.SPConfig == null)
                {
                    SPGlobalVariables.SPConfig = new SilentPrintConfigurationFile((int)SilentPrintApplicationTypes.Interface);
                }

                try
                {
                    // Get the service IP address being return from the service
                    // SPServiceIP is expected with the value in it with full stops replaced with minus signs 
                    SPServiceIP = context.Request.QueryString["SPServiceIP"].ToString().Replace("-", ".");
                }
                catch (Exception ex)
                {
                    Tracer.Error(string.Format("SPServiceIP parameter does not exist - {0}", ex));
                }

                // Only act if the service IP address is populated
                if (!string.IsNullOrEmpty(SPServiceIP))
                {
                    Tracer.Trace("Parameter received: SPServiceIP = " + SPServiceIP);
                    // Update the SP config object in memory
                    SPGlobalVariables.SPConfig["SPServiceIP"] = SPServiceIP;

                    // Update the licence to have the new SP config information
                    SPGlobalVariables.SPLicence.SPConfig = SPGlobalVariables.SPConfig;

                    Tracer.Trace("SilentPrint Service IP address successfully updated to " + SPServiceIP);
                    context.Response.Write("SPServiceIP successfully updated");
                }
                else
                {
                    throw new ConfigurationFileUpdateException("No value received when attempting to update the SilentPrint Service IP address within the website configuration file", null);
                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new ConfigurationFileUpdateException(ex.Message, ex.InnerException);
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
        
    }
}
