using System;
using System.Collections.Generic;
using System.Xml.Linq;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Native.Files;

namespace MireTra.Native.Variables
{
    /// <summary>
    /// Represents an Grouped File Matcher.
    /// </summary>
    public class FAGroupedFileMatcher : FAGroupedVariableMatcher
    {
        #region Member Functions
        /// <summary>
        /// Exports this object to an XML element
        /// </summary>
        /// <returns></returns>
        public override XElement exportToXML()
        {
            XElement xReturned = new XElement(Languages.getTextLower(LANG.func_noun_file_matches));

            for(int ii = 0; ii < this.getMatcherCount(); ii++)
            {
                xReturned.Add((this.getMatcher(ii) as FAFileMatcher).exportToXML());
            }

            return xReturned;
        }

        /// <summary>
        /// Imports all variable matchers within the XML element.
        /// </summary>
        /// <param name="e">The XML element containing the matchers.</param>
        public override void importFromXML(XElement e)
        {
            // A single file match element is accepted as one group. Otherwise every file match
            // child becomes its own group.
            if (e.Name.LocalName.ToLower() == Languages.getTextLower(LANG.func_noun_file_match))
            {
                this.addMatcher(new FAFileMatcher(e));
                return;
            }

            IEnumerable<XElement> xFileMatchers = e.Elements(Languages.getTextLower(LANG.func_noun_file_match));
            foreach (XElement xFM in xFileMatchers)
            {
                this.addMatcher(new FAFileMatcher(xFM));
            }
        }

        /// <summary>
        /// Tests whether or not a file complies with any group file match in this grouped file matcher.
        /// </summary>
        /// <param name="f">The file to test with this grouped file matcher.</param>
        /// <returns>Returns TRUE if the file complies with ONE or MORE groups in this grouped file matcher, FALSE otherwise.</returns>
        public virtual bool fileMatch(FAFileType f, ref List<FALogLine> lMatchLogs)
        {
            for (int ii = 0; ii < getMatcherCount(); ii++)
            {
                // The groups are OR'd together, so the first group that accepts the file decides,
                // and later groups are not evaluated or logged.
                if ((this.getMatcher(ii) as FAFileMatcher).fileMatch(f, ref lMatchLogs))
                {
                    return true;
                }
            }

            // Return true if we have no files in trigger.
            return getMatcherCount() == 0;
        }

        /// <summary>
        /// adds a variable match to the file matcher specified.
        /// </summary>
        /// <param name="iIndex">The file matcher to add the variable matches to.</param>
        /// <param name="faM">The variable matches to add to the group.</param>
        public override void addMatch(int iIndex, params FAVariableMatch[] faM)
        {
            while (iIndex > this.lVariableGroups.Count - 1)
            {
                // Padding uses FAFileMatcher, because fileMatch and exportToXML cast every group
                // to that type.
                this.lVariableGroups.Add(new FAFileMatcher());
            }

            this.lVariableGroups[iIndex].addMatch(faM);
        }
        #endregion Member Functions
    }
}
