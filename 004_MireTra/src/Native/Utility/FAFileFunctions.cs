/*
 * Reports a file's page count and probes what can be done with a directory path. For a page count,
 * the file's type group is looked up, and the matching per-group method checks that group again
 * before passing the file's path to a format-specific reader. The directory probe records whether
 * the path exists, creates any missing folders, writes and deletes a throwaway file, and then
 * removes the folders it created. Flags are collected in the order they are observed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MireTra.Native.Files;
using MireTra.Native.Utility;
using MireTra.Native.Error;

namespace MireTra.Native.Utility
{
    public class FAFileFunctions
    {

        /// <summary>
        /// Picks a counter by the file's type group, and each counter checks the group again on its
        /// own.
        /// </summary>
        public static int getPageCount(FAFileType f)
        {
            switch (MireTra.Agnostic.File.FAFileFunctions.getFileType(f))
            {
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.PDF:
                    return getPageCount_PDF(f);

                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.IMG:
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.PSD:
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.CAD:
                    return getPageCount_Images(f);

                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.WORD:
                    return getPageCount_Word(f);

                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.SLIDE:
                    return getPageCount_Slide(f);

                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.CELL:
                    return getPageCount_Cell(f);

                // Groups with no counter of their own are counted as a single page.
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Like the slide, cell, word and pdf variants below, this throws FAError_WrongFileType
        /// unless the group matches, and otherwise asks that format's reader for the count by path.
        /// </summary>
        public static int getPageCount_Images(FAFileType f)
        {
            if (MireTra.Agnostic.File.FAFileFunctions.getFileType(f) != MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.IMG)
            {
                throw new FAError_WrongFileType("image", f);
            }
            return MireTra.Foreign.Images.FAReadFunctions.getPageCount(f.getPath());
        }
        public static int getPageCount_Slide(FAFileType f)
        {
            if (MireTra.Agnostic.File.FAFileFunctions.getFileType(f) != MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.SLIDE)
            {
                throw new FAError_WrongFileType("slide", f);
            }
            return MireTra.Foreign.Slides.FAReadFunctions.getPageCount(f.getPath());
        }
        public static int getPageCount_Cell(FAFileType f)
        {
            if (MireTra.Agnostic.File.FAFileFunctions.getFileType(f) != MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.CELL)
            {
                throw new FAError_WrongFileType("cell", f);
            }
            return MireTra.Foreign.Cells.FAReadFunctions.getPageCount(f.getPath());
        }
        public static int getPageCount_Word(FAFileType f)
        {
            if (MireTra.Agnostic.File.FAFileFunctions.getFileType(f) != MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.WORD)
            {
                throw new FAError_WrongFileType("word", f);
            }
            return MireTra.Foreign.Word.FAReadFunctions.getPageCount(f.getPath());
        }
        public static int getPageCount_PDF(FAFileType f)
        {
            if (MireTra.Agnostic.File.FAFileFunctions.getFileType(f) != MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.PDF)
            {
                throw new FAError_WrongFileType("pdf", f);
            }
            return MireTra.Foreign.PDF.FAReadFunctions.getPageCount(f.getPath());
        }

        /// <summary>
        /// The returned flags start with EXISTS or DOES_NOT_EXIST. A successful probe then adds
        /// WRITABLE and READABLE, a failed write adds READABLE and then INACCESSIBLE, and a failed
        /// Create adds only INACCESSIBLE.
        /// </summary>
        public static FAFileAccessRights[] getDirAccessRightsAsString(string sPath)
        {
            List<FAFileAccessRights> rights = new List<FAFileAccessRights>();

            DirectoryInfo d = new DirectoryInfo(sPath);
            rights.Add(d.Exists ? FAFileAccessRights.EXISTS : FAFileAccessRights.DOES_NOT_EXIST);

            //nach erstem gültigen Eltern-Verzeichnis suchen
            DirectoryInfo d2 = new DirectoryInfo(sPath);
            // After the loop, dsearch is the highest missing folder directly under the first
            // existing ancestor, or null when sPath already exists. It must be found before Create
            // makes every level exist. Example: for C:\a\b\c where only C:\a exists, dsearch ends
            // as C:\a\b.
            DirectoryInfo dsearch = null;
            while ((d2 != null) && (!d2.Exists))
            {
                dsearch = d2;
                d2 = d2.Parent;
            }

            //alle nicht existenten Ordner ab dem gültigen
            try
            {
                //Versuch alle anzulegen
                d.Create();
                //Versuch Recht Datei zu schreiben
                try
                {
                    int i = 0;
                    // Adds a backslash unless the full name already ends in one, so the probe file
                    // is placed inside the directory.
                    String sPref = (d.FullName.EndsWith("\\")) ? "" : "\\";
                    sPref += "test";
                    FileInfo fi = new FileInfo(d.FullName + sPref + i);

                    // Takes the first unused numbered name, so test2 is used when test0 and test1
                    // exist, and no existing file is overwritten.
                    while (fi.Exists)
                    {
                        i++;
                        fi = new FileInfo(d.FullName + sPref + i);
                    }

                    using (StreamWriter s = new StreamWriter(fi.FullName))
                    {
                        s.WriteLine("FA Test");
                        s.Flush();
                        s.Close();
                    }
                    fi.Delete();
                    rights.Add(FAFileAccessRights.WRITABLE);
                }
                finally
                {
                    // This runs even when the write throws, so READABLE is recorded before the
                    // exception reaches the outer catch.
                    rights.Add(FAFileAccessRights.READABLE);
                }

                if (dsearch != null)
                {
                    // The recursive delete removes every folder that Create added beneath the
                    // first existing ancestor.
                    dsearch.Delete(true);
                }
            }
            catch
            {
                rights.Add(FAFileAccessRights.INACCESSIBLE);
            }
            return rights.ToArray();
        }
    }
}
