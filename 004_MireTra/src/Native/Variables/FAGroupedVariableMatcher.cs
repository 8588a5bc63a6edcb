using System;
using System.Collections.Generic;
using System.Xml.Linq;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.ImportExport;
using MireTra.Agnostic.Lang;
using MireTra.Native.Files;

namespace MireTra.Native.Variables
{
    /// <summary>
    /// Defines a base class for a group of variable matchers
    /// </summary>
    public class FAGroupedVariableMatcher : FAImportExport
    {
        #region Member Variables
        protected List<FAVariableMatcher> lVariableGroups;
        #endregion Member Variables

        #region Constructors
        /// <summary>
        /// Basic constructor
        /// </summary>
        public FAGroupedVariableMatcher()
        {
            this.lVariableGroups = new List<FAVariableMatcher>();
        }
        #endregion Constructors

        #region Member Functions
        protected virtual void setCachedXML(XElement c)
        {
            throw new FAError_UnimplementedInheretedFunction();
        }

        public virtual XElement getCachedXML()
        {
            throw new FAError_UnimplementedInheretedFunction();
        }

        /// <summary>
        /// Tests whether we can export this data as cached
        /// </summary>
        /// <returns></returns>
        public bool exportCached()
        {
            throw new FAError_UnimplementedInheretedFunction();
        }

        /// <summary>
        /// Exports this object to an XML element
        /// </summary>
        /// <returns></returns>
        public virtual XElement exportToXML()
        {
            XElement xRoot = new XElement(Languages.getTextLower(LANG.func_noun_variables));

            // Iterate through all grouped variable matchers
            FAVariableMatcher[] fvm = this.lVariableGroups.ToArray();
            // Each matcher in the list exports its own XML element.
            foreach (FAVariableMatcher faVM in fvm)
            {
                xRoot.Add(faVM.exportToXML());
            }

            return xRoot;
        }

        /// <summary>
        /// Imports all variable matchers within the XML element.
        /// </summary>
        /// <param name="e">The XML element containing the matchers.</param>
        public virtual void importFromXML(XElement e)
        {
            bool bFound = false;

            IEnumerable<XElement> xGroupedVariableMatchers = e.Elements(Languages.getTextLower(LANG.func_noun_variables));
            foreach (XElement xGVM in xGroupedVariableMatchers)
            {
                bFound = true;
                this.addMatcher(new FAVariableMatcher(xGVM));
            }

            // When no grouping elements are found, e itself is read as a single matcher, so old
            // flat XML still loads.
            if (!bFound)
            {
                this.addMatcher(new FAVariableMatcher(e));
            }
        }

        /// <summary>
        /// Removes a single match from all matchers in this grouped variable matcher.
        /// </summary>
        /// <param name="sVarName">The variable name to remove.</param>
        public virtual void removeMatch(int iIndex, string sVarName)
        {
            // Only the upper bound is checked, so a negative index throws.
            if (iIndex < this.getMatcherCount())
            {
                this.lVariableGroups[iIndex].removeMatch(sVarName);
            }
        }

        /// <summary>
        /// Removes a single (or set of) match from all matchers in a group
        /// specified by the index.
        /// </summary>
        /// <param name="iIndex"></param>
        /// <param name="sVarName"></param>
        public virtual void removeMatch(int iIndex, params FAVariableMatch[] sVarName)
        {
            if (iIndex < this.getMatcherCount())
            {
                this.lVariableGroups[iIndex].removeMatch(sVarName);
            }
        }

        /// <summary>
        /// Gets the details for a matcher group by index.
        /// </summary>
        /// <param name="i">The index of the matcher group to return.</param>
        /// <returns>An instance of the requested matcher, null otherwise.</returns>
        public virtual FAVariableMatcher getMatcher(int i)
        {
            // Only the upper bound is checked, so a negative index throws rather than returning
            // null.
            if (i < this.lVariableGroups.Count)
            {
                return lVariableGroups[i];
            }

            return null;
        }

        /// <summary>
        /// Adds a matcher to this grouped matcher.
        /// </summary>
        /// <param name="f">The file matcher to add.</param>
        public virtual void addMatcher(FAVariableMatcher f)
        {
            this.lVariableGroups.Add(f);
        }


        /// <summary>
        /// Gets the number of file matchers in this group.
        /// </summary>
        /// <returns></returns>
        public virtual int getMatcherCount()
        {
            return lVariableGroups.Count;
        }

        /// <summary>
        /// adds a variable match to the file matcher specified.
        /// </summary>
        /// <param name="iIndex">The file matcher to add the variable matches to.</param>
        /// <param name="faM">The variable matches to add to the group.</param>
        public virtual void addMatch(int iIndex, params FAVariableMatch[] faM)
        {
            // Empty matchers are appended until the index exists. With two groups, addMatch(4,
            // ...) first creates groups 2, 3 and 4.
            while (iIndex > this.lVariableGroups.Count - 1)
            {
                this.lVariableGroups.Add(new FAVariableMatcher());
            }

            this.lVariableGroups[iIndex].addMatch(faM);
        }

        /// <summary>
        /// Clears matches for specified match index group
        /// </summary>
        /// <param name="iIndex">List of indexes to clear matches for.</param>
        public virtual void clearMatches(params int[] iIndex)
        {
            if (iIndex == null || iIndex.Length == 0)
            {
                // Passing no indexes removes every group, not just their matches.
                this.lVariableGroups.Clear();
                return;
            }

            List<FAVariableMatcher> aVMList = new List<FAVariableMatcher>();
            // The matchers are collected first and removed afterwards, so each index still refers
            // to the original positions while the list shrinks. For example, clearing {0, 1}
            // removes the first two groups.
            foreach (int i in iIndex)
            {
                aVMList.Add(this.getMatcher(i));
            }

            foreach (FAVariableMatcher f in aVMList)
            {
                this.lVariableGroups.Remove(f);
            }

        }
        #endregion Member Functions
    }
}
