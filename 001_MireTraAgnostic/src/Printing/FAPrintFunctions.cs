/*
 * Static helpers that match printer and paper-tray names against what System.Drawing.Printing
 * reports as installed, and step a print range forward. The name lookups compare
 * case-insensitively and fall back to a default when nothing matches. The getAllPrinterSources
 * lookup is the exception: it matches exactly and returns an empty array instead. The
 * PrinterSettings overload of getPaperSource forwards its PaperSources collection to the
 * collection overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Printing;

namespace MireTra.Agnostic.Printing
{
    public class FAPrintFunctions
    {
        /// <summary>
        /// True for every value other than Vertical and Horizontal, so Duplex.Simplex and
        /// Duplex.Default both count as simplex.
        /// </summary>
        public static bool isSimplex(Duplex d) {
            return (d != Duplex.Vertical && d != Duplex.Horizontal);
        }
        public static PaperSource getPaperSource(PrinterSettings ps, string sDesiredSource, PaperSource pDefault)
        {
            return getPaperSource(ps.PaperSources, sDesiredSource, pDefault);
        }
        /// <summary>
        /// The new range starts after the current ToPage and runs to iTotalPages, so pages 1–4 of
        /// 10 become 5–10. The passed object itself is changed and also returned.
        /// </summary>
        public static PrinterSettings advanceFromPageToToPage(PrinterSettings ps, int iTotalPages) {
            ps.FromPage = ps.ToPage + 1;
            ps.ToPage = iTotalPages; return ps;
        }
        public static FAPrinterSettings advanceFromPageToToPage(FAPrinterSettings ps, int iTotalPages) {
            ps.FromPage = ps.ToPage + 1;
            ps.ToPage = iTotalPages; return ps;
        }
        public static PaperSource getPaperSource(PrinterSettings.PaperSourceCollection pSrc, string sDesiredSource, PaperSource pDefault) 
        {
            // The first case-insensitive SourceName match wins; pDefault is returned only when no
            // source matches.
            foreach (PaperSource ps in pSrc) {
                if (ps.SourceName.ToLower().Equals(sDesiredSource.ToLower())) return ps;
            }
            return pDefault;
        }
        public static PaperSource getPaperSource(PrinterSettings.PaperSourceCollection pSrc, string sDesiredSource, string pDefault)
        {
            PaperSource newPDefault = null;
            foreach (PaperSource ps in pSrc) {
                // The first source serves as the fallback until a source named pDefault replaces
                // it. The loop returns as soon as the desired source appears, so a default-named
                // source listed after it is never seen. An empty collection returns null.
                if (newPDefault == null || ps.SourceName.ToLower().Equals(pDefault.ToLower())) newPDefault = ps;
                if (ps.SourceName.ToLower().Equals(sDesiredSource.ToLower())) return ps;
            }
            return newPDefault;
        }
        public static string getPrinterName(PrinterSettings.StringCollection sPrints, string sDesiredPrinter)
        {
            foreach (string s in sPrints) {
                // A case-insensitive match returns the installed spelling of the name.
                if (s.ToLower() == sDesiredPrinter.ToLower()) {
                    return s;
                }
            }
            // With no match, the name comes from a new PrinterSettings, which holds the system
            // default printer.
            PrinterSettings defaultP = new PrinterSettings();
            return defaultP.PrinterName;
        }
        public static string[] getAllPrinterNames() {
            PrintingPermission pp = new PrintingPermission(PrintingPermissionLevel.AllPrinting);
            string[] node = new string[PrinterSettings.InstalledPrinters.Count];
            PrinterSettings.InstalledPrinters.CopyTo(node, 0);
            return node;
        }
        public static string[] getAllPrinterSources(string sPrinterName) {
            foreach (string printer in PrinterSettings.InstalledPrinters) {
                // Unlike the other lookups, this match is exact and case-sensitive. An unknown
                // printer falls through to the empty array.
                if (sPrinterName == printer) {
                    PrinterSettings psPrinter = new PrinterSettings();
                    psPrinter.PrinterName = printer;
                    List<string> paperBins = new List<string>(psPrinter.PaperSources.Count);
                    foreach (PaperSource paper in psPrinter.PaperSources)
                        paperBins.Add(paper.SourceName);
                    return paperBins.ToArray(); }
            }
            return new string[0];
        }
    }
}
