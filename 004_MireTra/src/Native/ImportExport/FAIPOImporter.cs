/*
 * FAIPOImporter recreates stage objects from saved XML, with one factory each for inputs,
 * processes and outputs. Each factory reads the text of the element's type child, found by the
 * lowercase localized type noun, and switches on it to call the matching class's XML constructor.
 * A name not in the switch throws FAError_ImportTypeNotFound, so an element can be offered to the
 * wrong category's factory and fail there. The type strings must equal the class names the
 * exporter writes.
 */
using System;
using System.Xml.Linq;
using MireTra.Native.Tasks;
using MireTra.Native.IPOs;
using MireTra.Native.IPOs.Inputs;
using MireTra.Native.IPOs.Processes;
using MireTra.Native.IPOs.Outputs;
using MireTra.Native.IPOs.Outputs.Printing;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;

namespace MireTra.Native.ImportExport
{
	// <summary>
	// Used to Import XML definitions to FAIPO objects.
	// </summary>
	public class FAIPOImporter
	{
        // <summary>
        // Create a new Input derived from the given XElement
        // </summary>
        public static FAInput importInput(XElement e)
        {
            // If the type child is missing, Element returns null and reading Value throws a
            // NullReferenceException before the switch is reached.
            String sType = e.Element(Languages.getTextLower(LANG.func_noun_type)).Value;

            switch (sType)
            {
                case "FAInput_Folder":       return new FAInput_Folder(e);
                case "FAInput_ServerBatch":  return new FAInput_ServerBatch(e);
            }

            // Reached only when the type text matches no case; the unmatched text goes into the
            // error.
            throw new FAError_ImportTypeNotFound(sType);
        }

        // <summary>
        // Create a new Process derived from the given XElement
        // </summary>
        public static FAProcess importProcess(XElement e)
        {
            // Reads the type text the same way as importInput, with the same failure when the type
            // child is absent.
            String sType = e.Element(Languages.getTextLower(LANG.func_noun_type)).Value;

            switch (sType)
            {
                case "FAProcess_BatchFileSort": return new FAProcess_BatchFileSort(e);
                case "FAProcess_DeleteFromPending": return new FAProcess_DeleteFromPending(e);
                case "FAProcess_Null": return new FAProcess_Null(e);
                case "FAProcess_SetVariable": return new FAProcess_SetVariable(e);
                case "FAProcess_AddVariable": return new FAProcess_AddVariable(e);
                case "FAProcess_RemoveVariable": return new FAProcess_RemoveVariable(e);
            }

            // Process names such as "FAOutput_Null" land here, because each factory knows only its
            // own category.
            throw new FAError_ImportTypeNotFound(sType);
        }

        // <summary>
        // Create a new Output derived from the given XElement
        // </summary>
        public static FAOutput importOutput(XElement e)
        {
            // Matching is exact and case-sensitive, so "faoutput_null" would not match
            // "FAOutput_Null".
            String sType = e.Element(Languages.getTextLower(LANG.func_noun_type)).Value;

            switch (sType)
            {
                // The order of cases does not affect the result, because each name appears once.
                case "FAOutput_PrinterCombi": return new FAOutput_PrinterCombi(e);
                case "FAOutput_DeleteFromPending":       return new FAOutput_DeleteFromPending(e);
                case "FAOutput_FailedFolder":   return new FAOutput_FailedFolder(e);
                case "FAOutput_Folder":         return new FAOutput_Folder(e);
                case "FAOutput_Prepper":        return new FAOutput_Prepper(e);
                case "FAOutput_ConvertToPDF":   return new FAOutput_ConvertToPDF(e);
                case "FAOutput_BatchFileSort":  return new FAOutput_BatchFileSort(e);
                case "FAOutput_ServerBatch":    return new FAOutput_ServerBatch(e);
                case "FAOutput_Archive":        return new FAOutput_Archive(e);
                case "FAOutput_Null":           return new FAOutput_Null(e);
                case "FAOutput_Email":          return new FAOutput_Email(e);
            }

            // Thrown for any type text not listed above, including text that is empty or contains
            // only whitespace.
            throw new FAError_ImportTypeNotFound(sType);
        }
	}
}
