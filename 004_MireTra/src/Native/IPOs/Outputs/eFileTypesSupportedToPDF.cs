/*
 * File extensions convertible to PDF; same members in the same order as
 * eFileTypesSupportedPrinting, so numeric values line up.
 */
using MireTra.Agnostic.Logging;
using MireTra.Native.Utility;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic;

namespace MireTra.Native.IPOs.Outputs
{
    public enum eFileTypesSupportedToPDF
    {
        txt, jpg, jpeg, png, gif, tif, tiff, bmp, pdf, doc, rtf, docx, odt, htm, html, xhtml, msg, ppt, pptx, odp, xls,
        xlsx, ods, psd, dwg, dxf
    }
}
