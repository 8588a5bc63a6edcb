/*
 * HTTP functions that manage the licence held by the task handler: they upload it, read it back,
 * check its status, and activate or deactivate it. Each builds one result element named with the
 * function's friendly name and fills it inside try. Any exception becomes a localized error
 * element, and the element is added to the document in finally, so a document comes back either
 * way. Set, activate and deactivate are Critical and run on every call, while get and check are
 * conditionally cached for 10 seconds. Licence text passes through FASecurityFunctions.fromBase64
 * on upload and toBase64 on download.
 */
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Security;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Tasks;
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    /// <summary>
    /// Expects the HttpListenerRequest at args[1]; the licence is the whole request body, decoded
    /// by FASecurityFunctions.fromBase64 and handed to t.setLicenceData.
    /// </summary>
    public class FAHTTPFunc_setLicenceFile : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_setLicenceFile() : base (LANG.http_func_licence_set)
        {
            setRequiresTaskHandler(true);
            setRequiresInArgs(false);
        }

        protected override XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {
            System.Xml.Linq.XDocument output = new System.Xml.Linq.XDocument();
            // Unlike activate and deactivate, the root keeps the result noun as given and ignores
            // bHTML.
            System.Xml.Linq.XElement result = new System.Xml.Linq.XElement(Languages.getText(LANG.http_noun_result));
            result.Add(new XAttribute(Languages.getText(LANG.http_noun_name), getFriendlyName()));
            try
            {
                String newLicence = "";
                // A missing or wrongly typed args[1] throws here and lands in the catch as a read
                // error.
                HttpListenerRequest hLR = (HttpListenerRequest)args[1];
                // Disposing the reader also closes the request's input stream, so the body can be
                // read only once.
                using (StreamReader stream = new StreamReader(hLR.InputStream, hLR.ContentEncoding))
                {
                    newLicence = stream.ReadToEnd();
                }
                // If decoding throws, setLicenceData is never called and this request leaves the
                // stored licence unchanged.
                newLicence = FASecurityFunctions.fromBase64(newLicence);
                t.setLicenceData(newLicence);
                result.Add(new XElement(Languages.getText(LANG.func_noun_result),
                                 Languages.getTextFormatted(LANG.func_msg_licence_details_accepted)));
            }
            catch (Exception e)
            {
                result.Add(new XElement(Languages.getText(LANG.func_noun_error),
                                 Languages.getTextFormatted(LANG.func_msg_licence_exception_read, e.Message)));
            }
            finally
            {
                // Runs after either branch, so the caller always gets a result element with either
                // a result child or an error child.
                output.Add(result);
            }
            return output;
        }
    }

    /// <summary>
    /// Asks the handler to activate the licence unless its status shows it busy or unloaded.
    /// </summary>
    public class FAHTTPFunc_activateLicence : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_activateLicence() : base(LANG.http_func_licence_activate)
        {
            setRequiresTaskHandler(true);
            setRequiresInArgs(false);
        }

        protected override XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {
            System.Xml.Linq.XDocument output = new System.Xml.Linq.XDocument();
            // XHTML output uses body as root; XML output uses the lowercased result noun.
            System.Xml.Linq.XElement result = new System.Xml.Linq.XElement(bHTML ? "body" : Languages.getTextLower(LANG.http_noun_result));
            String func = getFriendlyName();
            result.Add(new XAttribute(Languages.getText(LANG.http_noun_name), func));
            try
            {
                // Lowercasing makes the busy test case-insensitive: a status of Loading, Checking
                // or Unloaded refuses the command with the busy message.
                String status = t.getLicenceStatus().ToLower();
                if (status == "loading" || status == "checking" || status == "unloaded") {
                    result.Add(new XElement(Languages.getTextLower(LANG.func_noun_error), 
                                           Languages.getTextFormatted(LANG.func_msg_licence_busy)));
                }
                else { 
                    // The accepted report is added once activateLicence returns without throwing;
                    // any exception from it becomes the error element instead.
                    t.activateLicence();
                    result.Add(new XElement(Languages.getTextLower(LANG.func_noun_report),
                                          Languages.getTextFormatted(LANG.func_msg_licence_command_accepted)));
                }
            }
            catch (Exception e)
            {
                result.Add(new XElement(Languages.getTextLower(LANG.func_noun_error),
                                        Languages.getTextFormatted(LANG.func_msg_licence_exception, e.Message)));
            }
            finally
            {
                output.Add(result);
            }
            return output;
        }
    }

    /// <summary>
    /// Same status gate and output shape as activation; only the handler call differs.
    /// </summary>
    public class FAHTTPFunc_deactivateLicence : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_deactivateLicence() : base(LANG.http_func_licence_deactivate)
        {
            setRequiresTaskHandler(true);
            setRequiresInArgs(false);
        }

        protected override XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {
            System.Xml.Linq.XDocument output = new System.Xml.Linq.XDocument();
            System.Xml.Linq.XElement result = new System.Xml.Linq.XElement(bHTML ? "body" : Languages.getTextLower(LANG.http_noun_result));
            String func = getFriendlyName();
            result.Add(new XAttribute(Languages.getText(LANG.http_noun_name), func));
            try
            {
                String status = t.getLicenceStatus().ToLower();
                if (status == "loading" || status == "checking" || status == "unloaded")
                {
                    result.Add(new XElement(Languages.getTextLower(LANG.func_noun_error),
                                           Languages.getTextFormatted(LANG.func_msg_licence_busy)));
                }
                else
                {
                    t.deactivateLicence();
                    result.Add(new XElement(Languages.getTextLower(LANG.func_noun_report),
                                          Languages.getTextFormatted(LANG.func_msg_licence_command_accepted)));
                }
            }
            catch (Exception e)
            {
                result.Add(new XElement(Languages.getTextLower(LANG.func_noun_error),
                                       Languages.getTextFormatted(LANG.func_msg_licence_exception, e.Message)));
            }
            finally
            {
                output.Add(result);
            }
            return output;
        }
    }

    /// <summary>
    /// Returns the stored licence encoded by FASecurityFunctions.toBase64, cached for 10 seconds.
    /// </summary>
    public class FAHTTPFunc_getLicenceFile : FAHTTP_Conditional_Cached_Function
    {
        /// <summary>
        /// Within 10 seconds of the last rebuild, the same HTML flag with equal string arguments
        /// returns the earlier document. A licence just uploaded can therefore appear only after
        /// the period ends or the request changes.
        /// </summary>
        public FAHTTPFunc_getLicenceFile() : base(LANG.http_func_get_licence, 10)
        {
            setRequiresTaskHandler(true);
            setRequiresInArgs(true);
        }

        protected override XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {
            System.Xml.Linq.XDocument output = new System.Xml.Linq.XDocument();
            System.Xml.Linq.XElement result = new System.Xml.Linq.XElement(Languages.getText(LANG.http_noun_result));
            result.Add(new XAttribute(Languages.getText(LANG.http_noun_name), getFriendlyName()));
            try
            {
                String licence = t.getLicenceData();            
                licence = FASecurityFunctions.toBase64(licence);
                result.Add(new XElement(Languages.getText(LANG.func_noun_data),
                                        licence));
            }
            catch (Exception e)
            {
                result.Add(new XElement(Languages.getText(LANG.func_noun_error),
                                 Languages.getTextFormatted(LANG.func_msg_licence_exception_read, e.Message)));
            }
            finally
            {
                output.Add(result);               
            }
            return output;
        }
    }

    /// <summary>
    /// Reports the licence status and, unless it is unloaded, the message, email and expiry from
    /// the handler; cached for 10 seconds like the licence download.
    /// </summary>
    public class FAHTTPFunc_checkLicence : FAHTTP_Conditional_Cached_Function
    {
        public FAHTTPFunc_checkLicence() : base(LANG.http_func_licence_check, 10)
        {
            setRequiresTaskHandler(true);
            setRequiresInArgs(false);
        }

        protected override XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {
            System.Xml.Linq.XDocument output = new System.Xml.Linq.XDocument();
            System.Xml.Linq.XElement result = new System.Xml.Linq.XElement(Languages.getText(LANG.http_noun_result));
            result.Add(new XAttribute(Languages.getText(LANG.http_noun_name), getFriendlyName()));
            try
            {
                String status = t.getLicenceStatus();
                result.Add(new XElement(Languages.getText(LANG.http_noun_status), status));
                // The test is case-insensitive: for a status of Unloaded only the status element
                // is returned, and any other value adds message, email and expiry.
                if (status.ToLower() != "unloaded")
                {
                    result.Add(new XElement(Languages.getText(LANG.func_noun_message),
                        t.getLicenceMessage()
                        ));
                    result.Add(new XElement(Languages.getText(LANG.func_noun_email),
                        t.getLicenceEmail()
                        ));
                    result.Add(new XElement(Languages.getText(LANG.func_noun_expiry),
                        t.getLicenceExpiry()
                        ));                  
                }               
            }
            catch (Exception e) 
            {
                result.Add(new XElement(Languages.getText(LANG.func_noun_error),
                                 Languages.getTextFormatted(LANG.func_msg_licence_exception_read, e.Message)));
            }
            finally
            {
                output.Add(result);
            }
            return output;                   
        }
    }
}
