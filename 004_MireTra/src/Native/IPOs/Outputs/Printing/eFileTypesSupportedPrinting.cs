/*
 * File extensions accepted for printing, written lowercase without dots; the members match
 * eFileTypesSupportedToPDF.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.Logging;
using MireTra.Native.Utility;
using MireTra.Agnostic.Variables;

namespace MireTra.Native.IPOs.Outputs.Printing
{
    public enum eFileTypesSupportedPrinting
    {
        txt, jpg, jpeg, png, gif, tif, tiff, bmp, pdf, doc, rtf, docx, odt, htm, html, xhtml, msg, ppt, pptx, odp, xls,
        xlsx, ods, psd, dwg, dxf
    }
}
