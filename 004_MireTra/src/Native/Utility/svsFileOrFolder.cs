/*
 * Enums for file access checks and supported file types. eFileTypesSupported shares its first 23
 * entries with the printing list but ends with pst, zip and job.
 */
using MireTra.Agnostic.Logging;
using MireTra.Agnostic;

namespace MireTra.Native.Utility
{
    public enum FAFileAccessRights
    {
        INACCESSIBLE,
        EXISTS,
        DOES_NOT_EXIST,
        READABLE,
        WRITABLE
    }

    public enum eFileTypesSupported
    {
        txt, jpg, jpeg, png, gif, tif, tiff, bmp, pdf, doc, rtf, docx, odt, htm, html, xhtml, msg, ppt, pptx, odp, xls, 
        xlsx, ods, pst, zip, job
    }
}
