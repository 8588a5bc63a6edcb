/*
 * Two contracts for types that write themselves to an XElement and read themselves back from one;
 * the custom form's export takes a path string.
 */
using System.Xml.Linq;
using MireTra.Native.Utility;

namespace MireTra.Agnostic.ImportExport
{
    public interface FAImportExport
    {
        XElement exportToXML();
        bool exportCached();
        XElement getCachedXML();
        void importFromXML(XElement n);
    }

    public interface FAImportExportCustom
    {
        XElement exportToXML(string sPathToExport);
        void importFromXML(XElement n);
    }
}
