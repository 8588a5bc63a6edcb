namespace MireTra.Foreign.Zip {
    using System;
    using Ionic.Zip;
    using Ionic.Zlib;
    using System.IO;

    /// <summary>
    /// A class to act as a container for a ZipFile object,
    /// and extrapolate some of its functionality further.
    /// </summary>
    public class FAZip : IDisposable {
        /// <summary>
        /// Used as the handler's identity key and as the save target, so changing it affects both
        /// lookups and where save writes.
        /// </summary>
        private string sArchPath = "";
        private ZipFile z = null;
        /// <summary>
        /// Only read by the handler to choose among archives that share a path prefix; the zip
        /// library does not use it.
        /// </summary>
        private int iSplit = 0;

        /// <summary>
        /// Constructor for this object.  Opens the archive at the given path,
        /// or creates a new one if it does not exist.
        /// </summary>
        /// <param name="sArchPath"></param>
        public FAZip(string sArchPath) {
            if (File.Exists(sArchPath)) {
                // An existing file is read so its current entries are kept; otherwise a new empty
                // archive is created that is written only on save.
                setZipFile(ZipFile.Read(sArchPath));
            }
            else {
                setZipFile(new ZipFile(sArchPath));
            }

            setArchivePath(sArchPath);
        }

        public FAZip(ZipFile zip, string sArch) {
            // The path is not checked against the ZipFile's own name; save writes to this path.
            setZipFile(zip);
            setArchivePath(sArch);
        }

        /// <summary>
        /// Returns File path representing  this object's internal Zip archive.
        /// </summary>
        /// <returns></returns>
        public string getArchivePath() {
            return this.sArchPath;
        }

        /// <summary>
        /// Sets a new Archive name file for this object
        /// </summary>
        /// <param name="path"></param>
        public void setArchivePath(string path) {
            this.sArchPath = path;
        }

        /// <summary>
        /// Gets the number of entries in the Zip archive stored in this object
        /// </summary>
        /// <returns></returns>
        public int getZipFileCount() {
            return this.z.Count;
        }

        /// <summary>
        /// Gets the current split for this FAZip.
        /// </summary>
        /// <returns></returns>
        public int getSplit() {
            return this.iSplit;
        }

        /// <summary>
        /// Sets the current split of this FAZip.
        /// </summary>
        /// <returns></returns>
        public void setSplit(int i) {
            this.iSplit = i;
        }

        /// <summary>
        /// Sets the internal ZipFile object to the supplied one.
        /// </summary>
        /// <param name="zip"></param>
        public void setZipFile(ZipFile zip) {
            this.z = zip;
        }

        /// <summary>
        /// Returns the internal ZipFile object.
        /// </summary>
        /// <returns><see cref="ZipFile"/></returns>
        public ZipFile getZipFile() {
            return this.z;
        }

        /// <summary>
        /// Gets the compressed size of the Zip archive that this
        /// object manages internally.
        /// </summary>
        /// <returns>Length of the archive in bytes. 0 if the file does not exist</returns>
        public long getCurrentArchiveSize() {
            FileInfo f = new FileInfo(getArchivePath());
            // Reads the file on disk, so changes not yet saved are not reflected, and an unsaved
            // new archive reports 0.
            return f.Exists ? f.Length : 0;
        }

        #region ZipFile Wrappers

        /// <summary>
        /// Sets the compression level of the internal ZipFile object.
        /// </summary>
        /// <param name="c"></param>
        public void setCompressionLevel(CompressionLevel c) {
            this.z.CompressionLevel = c;
        }

        /// <summary>
        /// Sets the encryption level of the internal ZipFile object.
        /// </summary>
        /// <param name="e"></param>
        public void setEncryption(EncryptionAlgorithm e) {
            this.z.Encryption = e;
        }

        /// <summary>
        /// Sets the password of the internal ZipFile object.
        /// </summary>
        /// <param name="p"></param>
        public void setPassword(string p) {
            this.z.Password = p;
        }

        /// <summary>
        /// Sets the max split output size of the internal ZipFile object.
        /// </summary>
        /// <param name="i"></param>
        public void setMaxOutputSegmentSize(int i) {
            // Takes effect only when the archive is saved; a size of 0 leaves the output unsplit.
            this.z.MaxOutputSegmentSize = i;
        }

        /// <summary>
        /// Disposes the internal ZipFile object.
        /// </summary>
        public void Dispose() {
            // Throws NullReferenceException if setZipFile was given null.
            this.z.Dispose();
        }

        /// <summary>
        /// Writes the contents of the internal ZipFile object to its associated file system archive.
        /// </summary>
        public virtual void save() {
            // Always saves to the stored archive path, not to the ZipFile's own name, so
            // setArchivePath changes where the output goes.
            this.z.Save(getArchivePath());
        }
        #endregion
    }
}
