/*
 * Converts a spreadsheet file to PDF, or stamps a grey, mostly transparent text watermark onto its
 * first worksheet and saves over the source file; both make sure the Aspose licence is set first.
 */
using Aspose.Cells;
using Aspose.Cells.Drawing;
using System.Drawing;

namespace MireTra.Foreign.Cells
{
	public static class FAConvertFunctions
	{
		public static string toPDF(string sPath, string sPDFPath = "")
		{
			FAAsposeLicence.setLicence();
			Workbook _workbook = new Workbook(sPath);
			string sPDFName = sPDFPath;
			// An empty target path means Util.getUniqueName supplies a name from the source path
			// with a .pdf extension.
			if (sPDFPath == "")
			{
				sPDFName = Util.getUniqueName(sPath, ".pdf");
			}
			_workbook.Save(sPDFName, SaveFormat.Pdf);
			return sPDFName;
		}

		public static void wm(string sPath, string wmT)
		{
			FAAsposeLicence.setLicence();
			Workbook _workbook = new Workbook(sPath);
			// A workbook with no sheets gets one added, so index 0 below exists to carry the
			// watermark.
			if (_workbook.Worksheets.Count == 0)
			{
				_workbook.Worksheets.Add(SheetType.Worksheet);
			}
			Worksheet ws = _workbook.Worksheets[0];
			var s = ws.Shapes.AddTextEffect(MsoPresetTextEffect.TextEffect1, wmT, "Arial Black", 50, true, false, 18, 8, 1, 1, 130, 800);
			MsoFillFormat fill = s.FillFormat;
			fill.ForeColor = Color.Gray;
			fill.Transparency = 0.80;
			MsoLineFormat line = s.LineFormat;
			line.IsVisible = false;
			_workbook.Save(sPath);
		}
	}
}
