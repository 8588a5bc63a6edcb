/*
 * Counts the pages Aspose would render for a spreadsheet file with default image-or-print options,
 * after setting the licence.
 */
using Aspose.Cells;
using Aspose.Cells.Rendering;

namespace MireTra.Foreign.Cells
{
	public static class FAReadFunctions
	{
		public static int getPageCount(string sPath)
		{
			FAAsposeLicence.setLicence();
			Workbook workbook = new Workbook(sPath);
			WorkbookRender wbr = new WorkbookRender(workbook, new ImageOrPrintOptions());
			return wbr.PageCount;
		}
	}
}
