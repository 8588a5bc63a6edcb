using System;

using System.Xml.Linq;

namespace MireTra.Agnostic.ImportExport
{
    /// <summary>
    /// Import/Export Interface
    /// Pass through both export and cache export
    /// </summary>
    public interface FAImportExport
    {
        /// <summary>
        /// Return an <see cref="XElement"/> object for the import
        /// </summary>
        /// <returns></returns>
        XElement exportToXML();
        /// <summary>
        /// If not true do not cache the object
        /// </summary>
        /// <returns></returns>
        Boolean exportCached();
        /// <summary>
        /// Returns the cache associated with only the Cached Object, if <see cref="exportCached"/> or
        /// <see cref="getCachedXML"/> are not overrided, this method acts the same as the other export method
        /// </summary>
        /// <returns></returns>
        XElement getCachedXML();
        /// <summary>
        /// Pass an <see cref="XElement"/> to build the export object
        /// </summary>
        /// <param name="n"></param>
        void importFromXML(XElement n);
    }
}
