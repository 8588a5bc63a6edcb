using System;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Management;
using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Printing
{
	/// <summary>
	/// Static helpers that match printers, paper trays and paper sizes by name against what is
	/// installed on this machine.
	/// </summary>
	public class FAPrintFunctions
	{
		//-----------
		// CHECKERS
		//-----------
		public static bool isSimplex(Duplex d)
		{
			// Any value other than the two two-sided modes counts as simplex, Duplex.Default
			// included.
			return (d != Duplex.Vertical && d != Duplex.Horizontal);
		}

		//-----------
		// MAIN
		//-----------
		public static PaperSource getPaperSource(PrinterSettings ps, string sDesiredSource, PaperSource pDefault)
		{
			return getPaperSource(ps.PaperSources, sDesiredSource, pDefault);
		}

		public static PrinterSettings advanceFromPageToToPage(PrinterSettings ps, int iTotalPages)
		{
			// Starts the next batch on the page after the last one printed; with ToPage 4 and 10
			// pages in total the range becomes 5 to 10.
			ps.FromPage = ps.ToPage + 1;
			ps.ToPage = iTotalPages;
			return ps;
		}

		public static FAPrinterSettings advanceFromPageToToPage(FAPrinterSettings ps, int iTotalPages)
		{
			ps.FromPage = ps.ToPage + 1;
			ps.ToPage = iTotalPages;
			return ps;
		}

		public static PaperSource getPaperSource(PrinterSettings.PaperSourceCollection pSrc, string sDesiredSource, PaperSource pDefault)
		{
			foreach (PaperSource p in pSrc)
			{
				// The tray name match ignores case, and the first tray that matches wins; a null
				// sDesiredSource throws here.
				if (p.SourceName.ToLower().Equals(sDesiredSource.ToLower()))
				{
					return p;
				}
			}
			return pDefault;
		}

		/// <summary>
		/// Falls back to the tray named pDefault, or else to the first tray listed when no tray has
		/// that name.
		/// </summary>
		public static PaperSource getPaperSource(PrinterSettings.PaperSourceCollection pSrc, string sDesiredSource, String pDefault)
		{
			PaperSource psReturn = null;
			foreach (PaperSource p in pSrc)
			{
				// The first tray is taken as the fallback before any names are compared, and a
				// later tray named pDefault replaces it.
				if (psReturn == null || p.SourceName.ToLower().Equals(pDefault.ToLower()))
				{
					psReturn = p;
				}

				if (p.SourceName.ToLower().Equals(sDesiredSource.ToLower()))
				{
					return p;
				}
			}
			// This is null only when the printer lists no trays.
			return psReturn;
		}

		public static String getPrinterName(PrinterSettings.StringCollection sPrints, string sDesiredPrinter)
		{
			// Returns first printer that matches, ignoring case
			foreach (String sPrint in sPrints)
			{
				if (sPrint.ToLower() == sDesiredPrinter.ToLower())
				{
					return sPrint;
				}
			}

			// With no match this returns the printer name of a newly built settings object rather
			// than null.
			FAPrinterSettings ps = new FAPrinterSettings();
			return ps.PrinterName;
		}

		//-------------
		// PROPERTIES
		//-------------
		public static String[] getAllPrinterNames()
		{
			PrintingPermission printPermission = new PrintingPermission(PrintingPermissionLevel.AllPrinting);
			// This copies the installed printer names as they are at the moment of the call.
			// (InstalledPrinters.CopyTo is not implemented on Mono.)
			List<String> s = new List<String>();
			foreach (String sPrinter in PrinterSettings.InstalledPrinters) s.Add(sPrinter);
			return s.ToArray();
		}

		public static String[] getAllPrinterSources(String sPrinterName)
		{
			foreach (String sPrinter in PrinterSettings.InstalledPrinters)
			{
				// The printer name must match exactly, case included, unlike getPrinterName.
				if (sPrinterName == sPrinter)
				{
					PrinterSettings ps = new PrinterSettings();
					ps.PrinterName = sPrinter;

					// Get Output String Save
					List<String> ls = new List<string>(ps.PaperSources.Count);

					// Print Avail Sources
					foreach (PaperSource pSource in ps.PaperSources)
					{
						ls.Add(pSource.SourceName);
					}
					return ls.ToArray();
				}
			}
			// An unknown printer yields an empty array, not null.
			return new String[0];
		}
		public static String[] getAllPaperSizeNames(String sPrinterName)
		{
			List<String> lss = new List<string>();

			foreach (PaperSize ps in getAllPaperSizes(sPrinterName))
			{
				lss.Add(ps.PaperName);
			}
			return lss.ToArray();
		}
		public static PaperSize[] getAllPaperSizes(String sPrinterName)
		{
			foreach (String sPrinter in PrinterSettings.InstalledPrinters)
			{
				if (sPrinterName == sPrinter)
				{
					FAPrinterSettings ps = new FAPrinterSettings();
					ps.PrinterName = sPrinter;

					// Get Output String Save
					List<PaperSize> ls = new List<PaperSize>(ps.PaperSources.Count);

					// Add Default Shortcut
					ls.Add(new PaperSize(Languages.getTextFormatted(LANG.func_noun_default), 0, 0));
					// The two placeholder sizes always come first and have zero width and height;
					// any code that reads sizes by position must allow for them.
					ls.Add(new PaperSize(Languages.getTextFormatted(LANG.func_noun_best_guess), 0, 0));

					// Print Avail Sizes
					foreach (PaperSize pSize in ps.PaperSizes)
					{
						ls.Add(pSize);
					}
					return ls.ToArray();
				}
			}
			return new PaperSize[0];
		}

		/// <summary>
		/// Sorts ascending by height or by width; the comparer reads bHeight on every compare.
		/// </summary>
		private static PaperSize[] sortPaperSizeBy(PaperSize[] ps, bool bHeight)
		{
			// Convert Array to List
			List<PaperSize> lp = new List<PaperSize>(ps);

			lp.Sort((PaperSize p1, PaperSize p2) =>
						{
							if (bHeight)
							{
								int iHeight = p1.Height;
								return iHeight.CompareTo(p2.Height);
							}
							return p1.Width.CompareTo(p2.Width);
						}
					);

			// Convert List back to Array
			return lp.ToArray();
		}
		/// <summary>
		/// Finds a printer paper size that fits the given size, swapping width and height first so
		/// the taller side is treated as the height.
		/// </summary>
		public static PaperSize getPaperSizeToFit(string sPrinterName, int iWidth, int iHeight)
		{
			// Return Custom Paper Size
			PaperSize returnPaper = new PaperSize("Custom", iWidth, iHeight);

			// Switch Dimension Orientation
			if (iWidth > iHeight)
			{
				// Dimension Orientation Switching
				int iTemp = iWidth;
				iWidth = iHeight;
				iHeight = iTemp;
			}

			// Big to Small, to find smallest paper size
			var ps = sortPaperSizeBy(getAllPaperSizes(sPrinterName), true);
			// Reversed so the heights run from largest to smallest before the scan.
			Array.Reverse(ps);

			// Find if Height is greater than any paper size
			for (int i = 0; i < ps.Length; i++)
			{
				// Stops at the first paper that is shorter than the request and returns the one
				// before it, which is the shortest paper still tall enough. Only heights are
				// compared, so the width may still not fit.
				if (iHeight > ps[i].Height)
				{
					// Return Smaller Size if it's within the sort list
					if (i > 0)
					{
						// Paper width is never checked against iWidth here.
						return ps[i - 1];
					}

					// else return Custom
					return returnPaper;
				}
			}

			// return Custom Size by default
			return returnPaper;
		}

		public static PaperSize getPaperSizeByName(string sPrinterName, string sPaperSize)
		{
			// should be well sorted
			var psAllPaperSizes = getAllPaperSizes(sPrinterName);

			// find paper based on lower and trimmed name
			foreach (var ps in psAllPaperSizes)
			{
				if (ps.PaperName.ToLower() == sPaperSize.ToLower().Trim())
				{
					return ps;
				}
			}
			// Returns null when no size matches; the placeholder names are matched as well.
			return null;
		}
	}
}
