/*
 * XElement import and export, where export also receives a path string.
 */
using System.Xml.Linq;

namespace MireTra.Agnostic.ImportExport {
    public interface FAImportExportCustom {
        XElement exportToXML(string sPathToExport);
        void importFromXML(XElement n);
    }
}
