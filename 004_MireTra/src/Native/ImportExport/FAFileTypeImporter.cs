/*
 * FAFileTypeImporter turns XML file descriptions into file objects of the most specific matching
 * class. The path overload loads a document, finds its variables element, and builds a plain
 * FAFileType only to read its flags. It then rebuilds the object as a bad, batch or variable file
 * in that order of priority. The XElement overload does the same but handles only the bad and
 * batch cases.
 */
using System;
using System.Xml.Linq;
using MireTra.Native.Files;
using MireTra.Native.ImportExport;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic.Error;

namespace MireTra.Native.ImportExport
{
    // <summary>
    // Used to import XML definitions as FAFileType triggers & metadata.
    // </summary>
    public class FAFileTypeImporter
    {
        // <summary>
        // From .spv file.
        // </summary>
        public static FAFileType importFile(String sSPVPath)
        {
            // Stays null when the root has no variables element, so callers can receive null.
            FAFileType f = null;

            try
            {
                // XDocument.Load throws on a missing or malformed file, and that error reaches the
                // caller.
                XDocument xDoc = XDocument.Load(sSPVPath);

                // The element name is the lowercase localized noun, so matching depends on the
                // current language text.
                XElement xVariables = xDoc.Root.Element(Languages.getTextLower(LANG.func_noun_variables));

                if (xVariables != null)
                {
                    try
                    {
                        f = new FAFileType(xVariables);

                        // Checks run in order, so a description flagged as both bad and batch
                        // becomes an FABadFile.
                        if (f.isBadFile())
                        {
                            f = new FABadFile(sSPVPath, xVariables);
                        }
                        else if(f.isBatchFile())
                        {
                            f = new FABatchFile(xVariables);
                        }
                        else if(f.isVariableFile())
                        {
                            f=new FAVariableFile(sSPVPath, xVariables);
                        }
                    }
                    catch(FAError_ParamCannotBeEmpty) // MetaType value missing, definitely variable file.
                    {
                        // An empty parameter raised while building or checking the file makes the
                        // description load as a variable file.
                        f = new FAVariableFile(sSPVPath, xVariables);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }

            return f;
        }

        // <summary>
        // From FAFileType XElement.
        // </summary>
        public static FAFileType importFile(XElement e)
        {
            FAFileType f = null;

            // A null element returns null rather than throwing.
            if (e != null)
            {
                f = new FAFileType(e);

                // The path is not passed to FABadFile here, unlike in the path overload.
                if (f.isBadFile())
                {
                    f = new FABadFile(e);
                }
                else if (f.isBatchFile())
                {
                    f = new FABatchFile(e);
                }
            }

            return f;
        }
    }
}
