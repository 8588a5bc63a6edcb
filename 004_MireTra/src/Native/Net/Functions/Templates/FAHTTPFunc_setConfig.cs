/*
 * Critical HTTP function that creates or replaces tasks from an XML body posted with the request.
 * A task named in args[0] that exists and is not stopped is skipped and reported. Otherwise any
 * existing task of that name is deleted, the body is parsed as one XML element, and the handler
 * imports it, reporting the task as updated or added. The body is read once and reused for every
 * name.
 */
using MireTra.Agnostic.Lang;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Tasks;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_setConfig : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_setConfig() : base(LANG.http_func_config_set)
        {
            setRequiresTaskHandler(true);
            setRequiresInArgs(true);
        }

        protected override XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {
            // args[0] must be the string array of task names and args[1] the HttpListenerRequest;
            // other types throw InvalidCastException out of this method.
            return setConfig(ref t, (HttpListenerRequest)args[1], (String[])args[0]);
        }

        public XDocument setConfig(ref FATaskHandler_Flavour_Interface t, HttpListenerRequest hLR, params string[] args)
        {
            XDocument output = new XDocument();
            XElement result = new XElement(Languages.getTextLower(LANG.http_noun_result));
            // Read lazily and shared across names, so a request whose tasks are all running never
            // reads the body, and later names reuse the first read.
            String sBody = null;

            foreach (String sTaskName in args)
            {
                if (t.getTaskByName(sTaskName) != null && t.getTaskByName(sTaskName).isStopped() == false)
                {
                    result.Add(new XElement(Languages.getText(LANG.func_noun_task),
                                            new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_task_name), sTaskName),
                                            Languages.getText(LANG.func_msg_could_not_set_running_task)));
                    continue;
                }
                Boolean bDeleted = false;
                // A non-null result means a task existed and was deleted, which makes the report
                // say updated instead of added.
                FATask tNew = t.deleteTaskByName(sTaskName, true);
                if (tNew != null)
                {
                    bDeleted = true;
                }
                String sRead = "";
                XElement xFAtask = null;
                XElement xFAtaskName = null;
                Boolean bCompleteRead = false;

                // The first pass reads and parses the body. Later passes sleep 10 ms each until
                // the deleted task reports isDeleted, so the import does not start before the
                // removal finishes.
                while ((tNew != null && tNew.isDeleted() == false) || bCompleteRead == false)
                {
                    if (bCompleteRead == false)
                    {
                        if (sBody == null)
                        {
                            using (StreamReader stream = new StreamReader(hLR.InputStream, hLR.ContentEncoding))
                            {
                                sBody = stream.ReadToEnd();
                            }
                        }
                        sRead = sBody;
                        xFAtask = XElement.Parse(sRead);
                        xFAtaskName = xFAtask.Element(Languages.getTextLower(LANG.func_noun_name));
                        bCompleteRead = true;
                        // Names compare case-insensitively, and if the posted XML names a
                        // different task from the one deleted, the wait is skipped. Example:
                        // deleting Alpha with a body named alpha keeps waiting.
                        if (tNew != null && xFAtaskName != null && xFAtaskName.Value.ToLower() != tNew.getName().ToLower())
                        { // if it contains the name FAtask and it's not the one we're deleting, exit the loop and create a new task (we've failed the purge [or at least not completed it])
                            break;
                        }
                        else continue;                      
                    }
                    else Thread.Sleep(10);
                }

                // Imports under the name in the XML when it has one, and otherwise under the
                // requested name.
                t.importFromXML(xFAtask, xFAtaskName != null ? xFAtaskName.Value : sTaskName, true);

                // The report uses the requested name even when the XML imported the task under
                // another name.
                if (bDeleted == true)
                {
                    result.Add(new XElement(Languages.getText(LANG.func_noun_task),
                                            new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_task_name), sTaskName),
                                            Languages.getText(LANG.func_verb_updated)));
                }
                else
                {
                    result.Add(new XElement(Languages.getText(LANG.func_noun_task),
                                            new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_task_name), sTaskName),
                                            Languages.getText(LANG.func_verb_added)));
                }
            }
            output.Add(result);
           
            return output;
        }        
    }
}
