/*
 * A named, ordered list of files that keeps a running byte total. In unique mode addFiles skips
 * files already present, as found by indexOfFile, and adds the size of each new non-batch file to
 * the total. merge drains another container into this one through that unique path. Two containers
 * count as equal when their names match, ignoring case.
 */
using MireTra.Agnostic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MireTra.Native.Files
{
    public class FAFileTypeContainer
    {
        private long iCurrentFileSize = 0;
        private String sCommonName = "";
        private List<FAFileType> lFiles = new List<FAFileType>();

        public FAFileTypeContainer(String sName)
        {
            this.setName(sName);
        }

        public FAFileTypeContainer(String sName,FAFileType[] aFiles,bool bUnique=true)
        {
            this.setName(sName);
            addFiles(bUnique,aFiles);

        }
        #region Mutators
        #region Container Information
        public void setName(String name)
        {
            this.sCommonName = name;
        }

        public String getName()
        {
            return this.sCommonName;
        }

        public void clearFiles()
        {
            lFiles.Clear();
        }

        public int getFileCount()
        {
            return lFiles.Count;
        }

        public FAFileType[] removeAllFiles()
        {
            FAFileType[] result = lFiles.ToArray();
            clearFiles();
            return result;
        }

        /// <summary>
        /// An out-of-range index, including any index on an empty list, returns null instead of
        /// throwing.
        /// </summary>
        public FAFileType removeFileAt(int i)
        {
            if (i > -1 && i < lFiles.Count)
            {
                FAFileType result = lFiles[i];
                lFiles.RemoveAt(i);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Linear scan that compares with the == operator of FAFileType and returns the first
        /// match, or -1.
        /// </summary>
        public int indexOfFile(FAFileType f)
        {
            int iResult = -1;
            for (int i = 0; i < lFiles.Count; i++)
            {
                if (lFiles[i] == f)
                {
                    iResult = i;
                    break;
                }
            }
            return iResult;
        }

        public bool contains(FAFileType f)
        {
            return (indexOfFile(f) > -1);
        }

        #endregion

        #region File Size
        /// <summary>
        /// Get the total file size of the container. This is the total file size
        /// of each non-batch file added uniquely to the container.
        /// </summary>
        public long getTotalFileSize()
        {
            return iCurrentFileSize;
        }
        protected virtual void incrementTotalFileSize(FAFileType t)
        {
            if (!t.isBatchFile())
            {
                iCurrentFileSize += t.getFileSize();
            }
        }
        #endregion

        #region Mutators

        /// <summary>
        /// Unique mode adds files one at a time, so repeats inside f are also skipped after the
        /// first. Non-unique mode appends everything as given and does not touch the size total.
        /// </summary>
        public virtual void addFiles(bool bUnique=true,params FAFileType[] f)
        {
            if (bUnique)
            {
                foreach (FAFileType ft in f)
                {
                    if (!this.contains(ft))
                    {
                        lFiles.Add(ft);
                        incrementTotalFileSize(ft);
                    }
                }
            }
            else
            {
               lFiles.AddRange(f);
            }
        }

        /// <summary>
        /// Moves rather than copies: c is left empty, and files already held here are dropped
        /// instead of being added twice.
        /// </summary>
        public virtual void merge(FAFileTypeContainer c)
        {
            //Don't force add files. 
            this.addFiles(true,c.removeAllFiles());
        }

        #endregion
        #endregion
        #region Strangling
        /// <summary>
        /// Null gives false; otherwise both names are lowered before comparing, so "Att" equals
        /// "att".
        /// </summary>
        public bool Equals(FAFileTypeContainer obj)
        {
            if (obj == null) return false;
            return (this.getName().ToLower() == obj.getName().ToLower());
        }
        #endregion
        #region Override
        /// <summary>
        /// Casts obj, so comparing with an object that is not a container throws
        /// InvalidCastException; a null obj reaches the typed overload and gives false.
        /// </summary>
        public override bool Equals(object obj) { return this.Equals((FAFileTypeContainer)obj); }
        public override int GetHashCode() { return base.GetHashCode(); }
        #endregion
    }
}
