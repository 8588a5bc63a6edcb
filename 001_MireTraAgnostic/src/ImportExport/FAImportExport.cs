/*
 * XElement export and import contract, plus a cached-export flag and getter.
 */
using System.Xml.Linq;

namespace MireTra.Agnostic.ImportExport {
    public interface FAImportExport {
        XElement exportToXML();
        bool exportCached();
        XElement getCachedXML();
        void importFromXML(XElement n);
    }
}
