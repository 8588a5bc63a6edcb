/*
 * FAIPOExporter builds XML that describes what the program can offer: local printers and their
 * sources, blank tasks, and blank stage templates chosen by type name. It also builds a trigger
 * template, a list of stage type names, a language dictionary and the supported languages. Each
 * blank template is made by constructing a throwaway FATask and a stage attached to it, exporting
 * that stage, and calling cleanUp on the task. exportBlankIPO tries the input, process and output
 * factories in turn and treats an exception as "not this category".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MireTra.Native.Tasks;
using MireTra.Native.IPOs.Inputs;
using MireTra.Native.IPOs.Processes;
using MireTra.Native.IPOs.Outputs;
using MireTra.Native.IPOs.Outputs.Printing;
using MireTra.Native.Variables;
using MireTra.Native.Files;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic.Printing;

namespace MireTra.Native.ImportExport
{
    // <summary>
    // Used to export an FAIPO object as an XML operation.
    // </summary>
    public class FAIPOExporter
    {
        /// <summary>
        /// A name counts as valid when a blank export of it succeeds. Any exception, whether an
        /// unknown type or a constructor failure, gives false. The check builds a temporary task
        /// and then discards it.
        /// </summary>
        public static Boolean isValidIPO(String s)
        {
            try
            {
                XElement e = exportBlankIPO(s);
                return e != null;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Adds one name child per printer; with no printers the root is returned empty.
        /// </summary>
        public static XElement exportLocalPrinterList()
        {
            String[] printerNames = FAPrintFunctions.getAllPrinterNames();
            XElement root = new XElement(Languages.getTextLower(LANG.func_noun_printers));

            foreach (String printerName in printerNames)
            {
                root.Add(new XElement(Languages.getTextLower(LANG.func_noun_name), printerName));
            }

            return root;
        }
        /// <summary>
        /// The localized default label is always the first source, ahead of the printer's own
        /// sources. Each real source name is passed through sanitiseString before it is added.
        /// </summary>
        public static XElement exportLocalPrinterSourcesList(String sPrinterName)
        {
            String[] sources = FAPrintFunctions.getAllPrinterSources(sPrinterName);
            XElement root = new XElement(Languages.getTextLower(LANG.func_noun_sources));

            root.Add(new XElement(Languages.getTextLower(LANG.func_noun_name), Languages.getTextFormatted(LANG.func_noun_default)));

            foreach(String source in sources)
            {
                String s = FAFormatter.sanitiseString(source);
                root.Add(new XElement(Languages.getTextLower(LANG.func_noun_name), s));
            }

            return root;
        }
        /// <summary>
        /// An empty name is replaced by the localized blank-task label. The task's XML is wrapped
        /// in a tasks root and the task is cleaned up after export.
        /// </summary>
        public static XElement exportBlankTask(String sTaskName)
        {
            if (sTaskName == "")
            {
                sTaskName = Languages.getText(LANG.func_noun_blank_task);
            }
            FATask tBlank = new FATask(sTaskName);

            XElement root = new XElement(Languages.getTextLower(LANG.func_noun_tasks), tBlank.exportToXML());
            tBlank.cleanUp();

            return root;
        }
        /// <summary>
        /// Tries the input, process and output factories in that order, and the first one that does
        /// not throw supplies the result. For "FAOutput_Null", the input and process factories
        /// throw ImportTypeNotFound and the output factory succeeds. If all three throw, the task
        /// is cleaned up and FAError_TypeNotFound is raised.
        /// </summary>
        public static XElement exportBlankIPO(String sInputType, String sTaskName = "")
        {
            if (sTaskName == "")
            {
                sTaskName = Languages.getText(LANG.func_noun_blank_task);
            }
            FATask tBlank = new FATask(sTaskName);

            XElement xIPO = null;

            try
            {
                xIPO = exportBlankInput(sInputType, ref tBlank);
            }
            catch
            {
                try
                {
                    xIPO = exportBlankProcess(sInputType, ref tBlank);
                }
                catch
                {
                    try
                    {
                        xIPO = exportBlankOutput(sInputType, ref tBlank);
                    }
                    catch
                    {
                        tBlank.cleanUp();
                        throw new FAError_TypeNotFound(sInputType);
                    }
                }
            }

            // Cleanup also runs on the success path, so the temporary task is released whichever
            // factory produced the element.
            tBlank.cleanUp();
            return xIPO;
        }
        /// <summary>
        /// Type names are matched as exact, case-sensitive class-name strings. The folder input
        /// gets a fixed default folder path and false for its flag argument.
        /// </summary>
        public static XElement exportBlankInput(String sInputType, ref FATask t)
        {
            switch (sInputType)
            {
                case "FAInput_Folder":
                    return new FAInput_Folder("FAInput_Folder", @"C:\FAInput_Folder\", false, t).exportToXML();
                case "FAInput_ServerBatch":
                    return new FAInput_ServerBatch("FAInput_ServerBatch", t).exportToXML();
            }

            // An unmatched name throws, which exportBlankIPO uses to move on to the process
            // factory.
            throw new FAError_ImportTypeNotFound(sInputType);
        }
        /// <summary>
        /// Every listed process type needs only a name and the task; any other name throws so the
        /// output factory is tried next.
        /// </summary>
        public static XElement exportBlankProcess(String sProcessType, ref FATask t)
        {
            switch (sProcessType)
            {
                case "FAProcess_BatchFileSort":
                    return new FAProcess_BatchFileSort("FAProcess_BatchFileSort", t).exportToXML();
                case "FAProcess_DeleteFromPending":
                    return new FAProcess_DeleteFromPending("FAProcess_DeleteFromPending", t).exportToXML();
                case "FAProcess_Null":
                    return new FAProcess_Null("FAProcess_Null", t).exportToXML();
                case "FAProcess_SetVariable":
                    return new FAProcess_SetVariable("FAProcess_SetVariable", t).exportToXML();
                case "FAProcess_AddVariable":
                    return new FAProcess_AddVariable("FAProcess_AddVariable", t).exportToXML();
                case "FAProcess_RemoveVariable":
                    return new FAProcess_RemoveVariable("FAProcess_RemoveVariable", t).exportToXML();
                default:
                    throw new FAError_ImportTypeNotFound(sProcessType);
            }
        }
        /// <summary>
        /// Path-based outputs get fixed default folder paths, PrinterCombi gets the literal printer
        /// name "PrinterName", and Prepper takes only the task.
        /// </summary>
        public static XElement exportBlankOutput(String sOutputType, ref FATask t)
        {
            switch (sOutputType)
            {
                case "FAOutput_PrinterCombi":
                    return new FAOutput_PrinterCombi("FAOutput_PrinterCombi", "PrinterName", t).exportToXML();
                case "FAOutput_DeleteFromPending":
                    return new FAOutput_DeleteFromPending("FAOutput_DeleteFromPending", t).exportToXML();
                case "FAOutput_Folder":
                    return new FAOutput_Folder("FAOutput_Folder", @"C:\FAOutput_Folder\", false, t).exportToXML();
                case "FAOutput_ConvertToPDF":
                    return new FAOutput_ConvertToPDF("FAOutput_ConvertToPDF", @"C:\FAOutput_ConvertToPDF\", false, t).exportToXML();
                case "FAOutput_FailedFolder":
                    return new FAOutput_FailedFolder("FAOutput_FailedFolder", @"C:\FAOutput_Folder\", false, t).exportToXML();
                case "FAOutput_BatchFileSort":
                    return new FAOutput_BatchFileSort("FAOutput_BatchFileSort", t).exportToXML();
                case "FAOutput_ServerBatch":
                    return new FAOutput_ServerBatch("FAOutput_ServerBatch", t).exportToXML();
                case "FAOutput_Prepper":
                    return new FAOutput_Prepper(t).exportToXML();
                case "FAOutput_Archive":
                    return new FAOutput_Archive("FAOutput_Archive", @"C:\FAOutput_Archive\", false, t).exportToXML();
                case "FAOutput_Null":
                    return new FAOutput_Null("FAOutput_Null", t).exportToXML();
                case "FAOutput_Email":
                    return new FAOutput_Email("FAOutput_Email", t).exportToXML();
                default:
                    throw new FAError_ImportTypeNotFound(sOutputType);
            }
        }
        /// <summary>
        /// Attaches a folder input to a temporary task and adds blank triggers to it. Only the
        /// triggers are exported, not the whole stage.
        /// </summary>
        public static XElement exportBlankIPOTriggers()
        {
            String sTaskName = Languages.getText(LANG.func_noun_blank_task);
            FATask tBlank = new FATask(sTaskName);

            FAInput_Folder f = new FAInput_Folder("FAInput_Folder", @"C:\FAInput_Folder\", false, tBlank);
            f.addBlankTriggers();

            XElement root = f.exportTriggersToXML();

            tBlank.cleanUp();
            return root;
        }
        /// <summary>
        /// Returns pairs of lowercase localized category noun and type name, grouped as inputs,
        /// processes and outputs. The names listed are the strings the export and import switches
        /// match on, so a name added to those switches reaches callers only if it is also added
        /// here.
        /// </summary>
        public static Tuple<String,String>[] getIPONames()
        {
            List<Tuple<String, String>> ipos = new List<Tuple<String, String>>();

            String sType = Languages.getTextLower(LANG.func_noun_input);
            ipos.Add(new Tuple<string, string>(sType, "FAInput_Folder"));
            ipos.Add(new Tuple<string, string>(sType, "FAInput_ServerBatch"));

            sType = Languages.getTextLower(LANG.func_noun_process);
            ipos.Add(new Tuple<string, string>(sType, "FAProcess_BatchFileSort"));
            ipos.Add(new Tuple<string, string>(sType, "FAProcess_DeleteFromPending"));
            ipos.Add(new Tuple<string, string>(sType, "FAProcess_Null"));
            ipos.Add(new Tuple<string, string>(sType, "FAProcess_SetVariable"));
            ipos.Add(new Tuple<string, string>(sType, "FAProcess_AddVariable"));
            ipos.Add(new Tuple<string, string>(sType, "FAProcess_RemoveVariable"));

            sType = Languages.getTextLower(LANG.func_noun_output);
            ipos.Add(new Tuple<string, string>(sType, "FAOutput_PrinterCombi"));
            ipos.Add(new Tuple<string, string>(sType, "FAOutput_DeleteFromPending"));
            ipos.Add(new Tuple<string, string>(sType, "FAOutput_Folder"));
            ipos.Add(new Tuple<string, string>(sType, "FAOutput_FailedFolder"));
            ipos.Add(new Tuple<string, string>(sType, "FAOutput_ConvertToPDF"));
            ipos.Add(new Tuple<string, string>(sType, "FAOutput_ServerBatch"));
            ipos.Add(new Tuple<string, string>(sType, "FAOutput_Prepper"));
            ipos.Add(new Tuple<string, string>(sType, "FAOutput_Archive"));
            ipos.Add(new Tuple<string, string>(sType, "FAOutput_Null"));
            ipos.Add(new Tuple<string, string>(sType, "FAOutput_Email"));

            return ipos.ToArray();
        }

        /// <summary>
        /// The root element name and its language attribute use the requested language. Each child
        /// element is named with the current language's variable noun and carries the resource key
        /// as its code attribute and the requested language's unformatted text as its value.
        /// </summary>
        public static XElement exportDictionary(String sLanguageCode)
        {
            XElement root = new XElement(Languages.getTextLower(sLanguageCode, LANG.func_noun_dictionary), 
                new XAttribute(Languages.getTextLower(sLanguageCode, LANG.func_noun_language),
                Languages.getTextLower(sLanguageCode, LANG.func_var_language_name)));

            // The relative path is resolved against the process's current working directory; every
            // key in that resource file becomes one entry.
            System.Resources.ResXResourceReader reader = new System.Resources.ResXResourceReader("Languages\\LANG.resx");
            foreach (System.Collections.DictionaryEntry P in reader)
            {
                root.Add(new XElement(Languages.getTextLower(LANG.func_noun_variable), 
                    new XAttribute(Languages.getTextLower(LANG.func_noun_code), P.Key.ToString()),
                    Languages.getTextUnformattted(sLanguageCode, P.Key.ToString())));
            }

            return root;
        }

        // <summary>
        // Local
        // </summary>
        public static XElement getSupportedLanguage()
        {
            // Lists ENG as its only language, naming it with the English language-name text.
            XElement root = new XElement(Languages.getTextLower(LANG.func_noun_languages));

            root.Add(new XElement(Languages.getTextLower(LANG.func_noun_language),
                new XAttribute(Languages.getTextLower(LANG.func_noun_code), "ENG"),
                new XAttribute(Languages.getTextLower(LANG.func_noun_name), Languages.getText("ENG", LANG.func_var_language_name))));

            return root;
        }
    }
}
