/*
 * Imports task configuration from the raw body of the HTTP request into the task handler, saves
 * all tasks, and replies with the resulting task count. args[1] must be the HttpListenerRequest.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Native;
using MireTra.Native.Branding;
using MireTra.Native.Net;
using MireTra.Native.Net.Functions;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Net.Functions.Templates;
using MireTra.Native.Tasks;


namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_importConfigs : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_importConfigs() : 
            base(LANG.http_func_import_configs)
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }
        protected override XDocument customFunction( bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args ) 
        {
            XDocument xml = new XDocument();
            XElement xmlRoot = new XElement( Languages.getTextLower(LANG.http_noun_result) );

            HttpListenerRequest request = (HttpListenerRequest)args[1];
            String sXML = "";
            // The whole body is read as one string, decoded with the request's declared content
            // encoding.
            using ( StreamReader reader = new StreamReader( request.InputStream, request.ContentEncoding ) )
            {
                sXML = reader.ReadToEnd();
            }

            XElement eTasks;
            // DTD processing is prohibited, so a body with a document type declaration makes the
            // load throw XmlException. With no resolver set, no external resources are fetched.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using ( XmlReader xmlReader = XmlReader.Create( new StringReader( sXML ), settings ) )
            {
                eTasks = XElement.Load( xmlReader );
            }
            // Import runs before saving, so the saved state includes the imported tasks; a parse
            // error above throws before either step.
            t.importFromXML( eTasks, false );
            t.saveAllTasksToXML();

            // The count is read after the import and written as text, for example "12 tasks".
            xmlRoot.Add( t.getTaskCount() + " " + Languages.getTextLower(LANG.func_noun_tasks) );
            xml.Add( xmlRoot );
            
            return xml;
        }
    }
}
