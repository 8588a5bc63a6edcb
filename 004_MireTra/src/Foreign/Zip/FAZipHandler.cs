namespace MireTra.Foreign.Zip {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A class to allow you to organize and handle several FAZips.
    /// </summary>
    public class FAZipHandler : IDisposable {
        /// <summary>
        /// Our Local variable to hold all our FAZip objects!
        /// </summary>
        private List<FAZip> zips = new List<FAZip>();

        /// <summary>
        /// Adds a new FAZip to this handler instance
        /// </summary>
        /// <param name="z"><see cref="FAZip"/></param>
        /// <returns>TRUE on success.  FALSE on failure.</returns>
        public bool addZip(FAZip z) {
            // Archive paths must be unique in the handler; a second FAZip whose path matches an
            // existing one, ignoring case, is rejected and this stays false.
            bool b = false;

            if (!containsZip(z)) {
                this.zips.Add(z);
                b = true;
            }

            return b;
        }

        /// <summary>
        /// Returns the FAZip object when given an index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns><see cref="FAZip"/></returns>
        public FAZip getZip(int index) {
            FAZip z;

            // Out-of-range indexes, including the -1 that the path lookups return on no match,
            // yield null instead of throwing.
            if (getZipCount() > index && index >= 0) {
                z = this.zips[index];
            }
            else {
                z = null;
            }

            return z;
        }

        /// <summary>
        /// Removes the FAZip object when given an index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns><see cref="FAZip"/></returns>
        public FAZip removeZip(int index) {
            FAZip z = null;
            if (getZipCount() > index && index >= 0) {
                z = this.zips[index];
                this.zips.RemoveAt(index);

            }
            else {
                // Nothing is removed here, so a missed path lookup passed in as -1 leaves the list
                // unchanged.
                return null;
            }
            return z;
        }

        /// <summary>
        /// Removes the FAZip object when given an ArchivePath.
        /// </summary>
        /// <param name="archPath"></param>
        /// <returns><see cref="FAZip"/></returns>
        public FAZip removeZipByArchPath(string archPath) {
            // Matching is exact apart from case; a partial path finds nothing and returns null.
            return removeZip(this.getIndexOfZipByArchivePath(archPath));
        }

        /// <summary>
        /// Removes the last FAZip object when given an ArchivePath.
        /// (Does not need to be fully qualified path)
        /// </summary>
        /// <param name="archPath"></param>
        /// <returns><see cref="FAZip"/></returns>
        public FAZip removeLastZipByPartialArchPath(string archPath) {
            int c = getZipCount();
            int iIndex = -1, iHighestSplit = -1;
            for (int i = 0; i < c; i++) {
                // getZip cannot return null here because i stays below the count taken before the
                // loop.
                int curSplit = getZip(i).getSplit();
                // Among archives whose path starts with the given prefix, ignoring case, the one
                // with the highest split wins. On equal splits the earliest match is kept because
                // the test is strictly greater. A match with a negative split is never chosen,
                // since the starting value is -1.
                if (getZip(i).getArchivePath().ToLower().StartsWith(archPath.ToLower()) && curSplit > iHighestSplit) {
                    iHighestSplit = curSplit;
                    iIndex = i;
                }
            }

            // If nothing matched, iIndex is still -1 and removeZip returns null.
            return removeZip(iIndex);
        }

        /// <summary>
        /// Gets the Zip object matching the supplied archive path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns><see cref="FAZip"/></returns>
        public FAZip getZipByArchivePath(string path) {
            int i = getIndexOfZipByArchivePath(path);
            return getZip(i);
        }

        /// <summary>
        /// Gets whether this Handler managers the supplied FAZip object.
        /// </summary>
        /// <param name="z"></param>
        /// <returns>TRUE if it does.  FALSE if not.</returns>
        public bool containsZip(FAZip z) {
            return getIndexOfZip(z) >= 0;
        }

        /// <summary>
        /// Gets the index of the supplied FAZip object.
        /// </summary>
        /// <param name="z"></param>
        /// <returns>Index of the FAZip object</returns>
        public int getIndexOfZip(FAZip z) {
            // Identity here is the archive path, not the object reference, so two FAZip objects
            // for the same file count as the same archive.
            return getIndexOfZipByArchivePath(z.getArchivePath());
        }

        /// <summary>
        /// Gets the index of the FAZip object that has a matching Archive path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>Integer Index. -1 if not found</returns>
        public int getIndexOfZipByArchivePath(string path) {
            int c = getZipCount();
            for (int i = 0; i < c; i++) {
                // ToLower uses the current culture, so case matching can vary by locale. A null
                // path throws here.
                if (path.ToLower() == zips[i].getArchivePath().ToLower()) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets the internal flag of how many FAZips this instance
        /// manages an object for.
        /// </summary>
        /// <returns></returns>
        public int getZipCount() {
            return this.zips.Count;
        }

        /// <summary>
        /// Removes all internal FAZips and their ZipFile objects.
        /// </summary>
        public void Dispose() {
            Exception e = null;
            // Each FAZip is taken out of the list before it is disposed, so the loop always ends
            // and the list is empty even when a Dispose throws.
            while (getZipCount() > 0) {
                FAZip z = removeZip(0);
                try {
                    z.Dispose();
                } catch (Exception ex) {
                    // Only the last failure is kept; earlier exceptions are overwritten and lost.
                    e = ex;
                }
            }

            if (e != null) {
                // The rethrow comes only after every archive has been released, so one failure
                // does not leave the others open.
                throw e;
            }
        }

        /// <summary>
        /// Writes changes to the ZipArchive associated with the
        /// FAZip object of a given index.
        /// </summary>
        /// <param name="index"></param>
        public void saveZip(int index) {
            // An invalid index makes getZip return null, so this throws NullReferenceException.
            getZip(index).save();
        }

        /// <summary>
        /// Writes changes to all managed FAZips to their
        /// associated ZipArchives, and then removes the FAZips
        /// and their associated ZipFile objects.
        /// </summary>
        public void saveAndDisposeAllZips() {
            Exception e = null;
            while (getZipCount() > 0) {
                FAZip z = removeZip(0);
                try {
                    // If save throws, Dispose is skipped for that archive, but it has already been
                    // removed from the handler.
                    z.save();
                    z.Dispose();
                } catch (Exception ex) {
                    e = ex;
                }
            }

            if (e != null) {
                // Only the last exception is rethrown, after every archive has been processed.
                throw e;
            }
        }
    }
}
