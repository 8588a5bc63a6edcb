/*
 * Keeps a list of file containers looked up by name. When a container is added, it decides whether
 * to append it, replace one with the same name, or merge it into that one. Lookups return the
 * first container whose name matches exactly.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.Error;
using System;
using System.Collections.Generic;

namespace MireTra.Native.Files
{
    public class FAFileTypeContainer_Manager
    {
        #region Protected members
        protected List<FAFileTypeContainer> lCont = new List<FAFileTypeContainer>();
        #endregion

        #region Iteration
        public FAFileTypeContainer_Manager() { }
        
        public int containerIndex(FAFileTypeContainer c)
        {
            return containerIndex(c.getName());
        }
        #endregion

        #region Accessors

        public int getContainerCount()
        {
            return lCont.Count;
        }

        /// <summary>
        /// Exact, case-sensitive name comparison, unlike FAFileTypeContainer.Equals, which ignores
        /// case; returns -1 when no name matches.
        /// </summary>
        public int containerIndex(String sName)
        {
            int iResult = -1;
            for (int i = 0; i < lCont.Count; i++)
            {
                if (lCont[i].getName() == sName)
                {
                    iResult = i;
                    break;
                }
            }
            return iResult;
        }

        public FAFileTypeContainer getContainer(String sName)
        {
            int iIndex = containerIndex(sName);
            return getContainerByIndex(iIndex);
        }

        /// <summary>
        /// Only negative indexes are guarded, so callers pass -1 or a result of containerIndex.
        /// </summary>
        public FAFileTypeContainer getContainerByIndex(int iIndex)
        {
            FAFileTypeContainer result = null;
            if (iIndex > -1)
            {
                result = lCont[iIndex];
            }
            return result;
        }

        public FAFileTypeContainer removeContainer(FAFileTypeContainer c)
        {
            return removeContainer(c.getName());
        }

        public FAFileTypeContainer removeContainer(String sName)
        {
            int iIndex = containerIndex(sName);
            return removeContainer(iIndex);
        }
        /// <summary>
        /// Returns null and removes nothing when iIndex is -1.
        /// </summary>
        public FAFileTypeContainer removeContainer(int iIndex)
        {
            FAFileTypeContainer result = getContainerByIndex(iIndex);
            if (iIndex > -1)
            {
                lCont.RemoveAt(iIndex);
            }
            return result;
        }

        public bool containerExists(String sName)
        {
            return (containerIndex(sName) > -1);
        }

        public bool containerExists(FAFileTypeContainer c)
        {
            return (containerIndex(c) > -1);
        }
        
        #endregion

        #region Mutators

        /// <summary>
        /// When a container with the same name exists, c's files move into it and c itself is not
        /// stored; otherwise c is appended.
        /// </summary>
        public virtual void mergeContainers(FAFileTypeContainer c)
        {
            int iC = containerIndex(c);
            if (iC > -1)
            {
                //Container exists, merge
                this.lCont[iC].merge(c);
            }
            else
            {
                //Container doesn't exist, add
                this.addContainer(c,true,false);
            }
        }

        /// <summary>
        /// With bUnique and a name clash, bMerge merges into the existing container; otherwise the
        /// old one is removed and c is appended at the end, which changes its position. Without
        /// bUnique, c is appended even if the name repeats. The bMerge path cannot loop, because
        /// mergeContainers only calls back with bMerge false for a name it did not find.
        /// </summary>
        public void addContainer(FAFileTypeContainer c,bool bUnique = true,bool bMerge = false)
        {
            if (bUnique && containerExists(c))
            {
                if (bMerge)
                {
                    mergeContainers(c);
                }
                else
                {
                    removeContainer(c);
                    lCont.Add(c);
                }
            }
            else
            {
                lCont.Add(c);
            }
        }

        #endregion
    }
}
