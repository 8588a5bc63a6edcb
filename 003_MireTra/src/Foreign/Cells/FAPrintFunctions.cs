/*
 * Sends a spreadsheet to a printer, either the whole workbook or chosen sheets. With print-to-file
 * set, the workbook is turned into a temporary PDF, printed through the PDF printing helper, and
 * then deleted. Otherwise Aspose renders straight to the printer. For FAPrinterSettings, the
 * settings are stored in the static pCurrent so the perPage callback can hand them to every page,
 * and the spooler job name comes from those settings. Sheet-wise printing copies orientation,
 * colour mode, margins and copies from the printer settings into each sheet's page setup.
 */
using Aspose.Cells.Rendering;
using System.Drawing.Printing;
using System.Drawing;
using System;
using System.Drawing.Imaging;
using Aspose.Cells.Drawing;
using MireTra.Agnostic.Printing;
using System.Runtime.InteropServices;
using Aspose.Cells;
using System.Collections.Generic;
using MireTra.Foreign.PDF;

namespace MireTra.Foreign.Cells
{
	public static class FAPrintFunctions
	{
		/// <summary>
		/// Shared static state read by perPage; it holds the settings of the most recent
		/// whole-workbook print to an FAPrinterSettings.
		/// </summary>
		private static PrinterSettings pCurrent;

		/// <summary>
		/// Page-settings callback that gives each rendered page the default page settings of
		/// pCurrent.
		/// </summary>
		private static void perPage(object sender, QueryPageSettingsEventArgs args)
		{
			args.PageSettings = pCurrent.DefaultPageSettings;
		}

		/// <summary>
		/// Sammtliche Seiten aller Sheets im File in den Drucker schicken
		/// </summary>
		/// <param name="sPath">File-Path, in File Excel-Tabelle</param>
		/// <param name="ps">Windows.PrinterSettings (inkl Drucker, Papier..)</param>
		public static void print(string sPath, PrinterSettings ps)
		{
			FAAsposeLicence.setLicence();
			// When isPrinterSettingsNull reports the settings as null, the else branch throws
			// ArgumentNullException instead of printing.
			if (!FAPrinterSettings.isPrinterSettingsNull(ps, 0))
			{
				if (ps.PrintToFile)
				{
					string sPDFName = Util.getUniqueName(sPath, "");
					sPDFName = FAConvertFunctions.toPDF(sPath, sPDFName);
					PDF.FAPrintFunctions.print(sPDFName, ps);
					Util.deleteFile(sPDFName);
				}
				else
				{
					Workbook _workbook = new Workbook(sPath);
					ImageOrPrintOptions imgOptions = new ImageOrPrintOptions();
					imgOptions.PrintWithStatusDialog = false;
					if (ps is FAPrinterSettings)
					{
						pCurrent = ps;
						imgOptions.CustomQueryPageSettingsEventHandler += new QueryPageSettingsEventHandler(perPage);
						WorkbookRender wr = new WorkbookRender(_workbook, imgOptions);
						wr.ToPrinter(ps.PrinterName, (ps as FAPrinterSettings).document_spooler_name);
					}
					else
					{
						WorkbookRender wr = new WorkbookRender(_workbook, imgOptions);
						wr.ToPrinter(ps);
					}
				}
			}
			else
			{
				throw new ArgumentNullException(typeof(PrinterSettings).FullName);
			}
		}

		/// <summary>
		/// Sammtliche Seiten des spezifizierten Sheets im File in den Drucker schicken
		/// </summary>
		/// <param name="sPath">File-Path, in File Excel-Tabelle</param>
		/// <param name="ps">Windows.PrinterSettings (inkl Drucker, Papier..)</param>
		/// <param name="sheetsToPrint">Integer-Array of 1-based counted Worksheets</param>
		public static void print(string sPath, PrinterSettings ps, int[] sheetsToPrint)
		{
			FAAsposeLicence.setLicence();
			if (!FAPrinterSettings.isPrinterSettingsNull(ps, 0))
			{
				// Print-to-file converts the whole workbook, so sheetsToPrint has no effect on
				// this path.
				if (ps.PrintToFile)
				{
					string sPDFName = Util.getUniqueName(sPath, "");
					sPDFName = FAConvertFunctions.toPDF(sPath, sPDFName);
					PDF.FAPrintFunctions.print(sPDFName, ps);
					Util.deleteFile(sPDFName);
				}
				else
				{
					Workbook _workbook = new Workbook(sPath);
					WorksheetCollection ws = _workbook.Worksheets;
					// Sheet numbers are 1-based: sheetsToPrint {2} prints only ws[1], and an empty
					// array prints every sheet.
					var l_iRuns = new List<int>(sheetsToPrint);
					ImageOrPrintOptions imgOptions = new ImageOrPrintOptions();
					imgOptions.PrintWithStatusDialog = false;
					for (int t = 0; t < ws.Count; t++)
					{
						if ((sheetsToPrint.Length == 0) || (l_iRuns.Contains(t + 1)))
						{
							SheetRender sr = new SheetRender(setWorkSheetSettings(ws[t], ps), imgOptions);
							string docName = (ps is FAPrinterSettings) ? (ps as FAPrinterSettings).document_spooler_name : System.IO.Path.GetFileNameWithoutExtension(sPath);
							// Each sheet is its own print job, so the second of five sheets of
							// Report.xlsx is named Report_2/5.
							docName = docName + "_" + (t+1) + "/" + ws.Count;
							sr.ToPrinter(ps.PrinterName, docName);
						}
					}
				}
			}
			else
			{
				throw new ArgumentNullException(typeof(PrinterSettings).FullName);
			}
		}

		private static Aspose.Cells.Worksheet setWorkSheetSettings(Aspose.Cells.Worksheet ws, PrinterSettings ps)
		{
			if (!FAPrinterSettings.isPrinterSettingsNull(ps, 0))
			{
				ws.PageSetup.Orientation = ps.DefaultPageSettings.Landscape ? Aspose.Cells.PageOrientationType.Landscape : Aspose.Cells.PageOrientationType.Portrait;
				ws.PageSetup.BlackAndWhite = !ps.DefaultPageSettings.Color;
				Margins m = ps.DefaultPageSettings.Margins;
				double d;
				// PrinterSettings margins are in hundredths of an inch, so 50 becomes 0.5 inch;
				// zero stays zero.
				d = (m.Bottom == 0) ? 0 : m.Bottom / 100.0;
				ws.PageSetup.BottomMarginInch = d;
				d = (m.Top == 0) ? 0 : m.Top / 100.0;
				ws.PageSetup.TopMarginInch = d;
				d = (m.Left == 0) ? 0 : m.Left / 100.0;
				ws.PageSetup.LeftMarginInch = d;
				d = (m.Right == 0) ? 0 : m.Right / 100.0;
				ws.PageSetup.RightMarginInch = d;
				// Copies is a short and is widened to int for the page setup.
				ws.PageSetup.PrintCopies = (int)ps.Copies;
			}
			return ws;
		}
	}
}
