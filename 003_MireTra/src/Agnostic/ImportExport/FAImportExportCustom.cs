using System;

using System.Xml.Linq;

namespace MireTra.Agnostic.ImportExport
{
    /// <summary>
    /// Custom Export/Import
    /// For Use when a custom path is needed for the export (Not Stored in the DB but in a file)
    /// </summary>
    public interface FAImportExportCustom
    {
        /// <summary>
        /// Exports the Object in its entirety
        /// </summary>
        /// <param name="sPathToExport"></param>
        /// <returns></returns>
        XElement exportToXML(String sPathToExport);
        /// <summary>
        /// Imports based and builds excatly as extracted in the export method
        /// </summary>
        /// <param name="n"></param>
        void importFromXML(XElement n);
    }
}
