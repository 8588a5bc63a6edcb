/*
 * Prints a Word document with Aspose.Words and throws ArgumentNullException when
 * isPrinterSettingsNull reports no settings. With PrintToFile the document is saved as PostScript
 * to PrintFileName instead. An FAPrinterSettings supplies the job name, can accept all revisions
 * and can set orientation from the first page, writing Landscape back into the caller's settings;
 * a plain PrinterSettings prints under the file name without extension.
 */
using System;
using MireTra.Agnostic;
using MireTra.Agnostic.Printing;
using System.IO;

namespace MireTra.Foreign.Word
{
    public static class FAPrintFunctions
    {
        public static void print(string sPath, System.Drawing.Printing.PrinterSettings ps)
        {
            FAAsposeLicence.setLicence();

            if (!FAPrinterSettings.isPrinterSettingsNull(ps))
            {
                Aspose.Words.Document doc = new Aspose.Words.Document(sPath);
                doc.Protect(Aspose.Words.ProtectionType.NoProtection, "");

                if (ps.PrintToFile)
                {
                    doc.Save(ps.PrintFileName, Aspose.Words.SaveFormat.Ps);
                }
                else
                {
                    var sDocName = "";
                    if (ps is FAPrinterSettings)
                    {
                        sDocName = (ps as FAPrinterSettings).document_spooler_name;

                        if ((ps as FAPrinterSettings).aspose_word_formatting_fix)
                        {
                            doc.AcceptAllRevisions();
                        }
                        if ((ps as FAPrinterSettings).print_orient_auto)
                        {
                            // A first page 842 wide by 595 high sets Landscape for the whole job;
                            // equal sides give portrait.
                            if (doc.GetPageInfo(0).WidthInPoints > doc.GetPageInfo(0).HeightInPoints)
                            {
                                ps.DefaultPageSettings.Landscape = true;
                            }
                            else
                            {
                                ps.DefaultPageSettings.Landscape = false;
                            }
                        }
                    }
                    else
                    {
                        sDocName = Path.GetFileNameWithoutExtension(sPath);
                    }

                    doc.Print(ps, sDocName);
                }
                
                doc = null;
            }
            else
            {
                throw new ArgumentNullException(typeof(System.Drawing.Printing.PrinterSettings).FullName);
            }
        }
    }
}
