using System;
using System.Collections.Generic;
using System.Xml.Linq;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;

namespace MireTra.Native.Variables
{
    /// <summary>
    /// Specifies an FAVariableMatcher to work specifically on files. Also
    /// provides additional helper functions for handling file variables.
    /// </summary>
    public class FAFileMatcher : FAVariableMatcher
    {
        #region Constructors
        /// <summary>
        /// Basic constructor
        /// </summary>
        public FAFileMatcher()
        {

        }

        /// <summary>
        /// XML constructor
        /// </summary>
        /// <param name="e"></param>
        public FAFileMatcher(XElement e)
        {
            this.importFromXML(e);
        }

        #endregion Constructors
        #region Member Functions

        /// <summary>
        /// Tests whether a file complies with this matcher.
        /// </summary>
        /// <param name="fComp">The file to compare with this matcher.</param>
        /// <returns>Returns true if the file complies with this matcher, false otherwise.</returns>
        public bool fileMatch(FAFileType fComp, ref List<FALogLine> lMatchLogs)
        {
            // If there are no matches in this matcher, return true. Simple!
            if (this.aVarMatches.Count == 0)
            {
                // An empty matcher accepts every file.
                return true;
            }

            // Array of results of filter so far
            FAMatch[] aMatchResults = new FAMatch[this.aVarMatches.Count];
            int iTotalFalseResult = 0;

            // Iterate through all algorithms
            for (int ii = 0; ii < this.aVarMatches.Count; ii++)
            {
                // Get variable from file to compare
                MireTra.Agnostic.Variables.FAVariable fFileVar = fComp.getProcessedVariableByName(this.aVarMatches[ii].getName());
                // A variable the file does not have is never compared. Its result depends only on
                // whether it is a deal-breaker.
                if (fFileVar != null)
                {
                    // Setup comparison
                    FAVariableMatch fFileVarMatch = new FAVariableMatch(fFileVar, this.aVarMatches[ii].getLogic());

                    // Compare variables
                    aMatchResults[ii] = fFileVarMatch.isMatch(this.aVarMatches[ii].getVariable(), ref lMatchLogs) ? FAMatch.TRUE : FAMatch.FALSE;
                }
                else
                {
                    // We couldn't find a file variable.
                    if (aVarMatches[ii].getGroupLogic() == FAGroupLogic.DEALBREAKER)
                    {
                        // Since this was a dealbreaker, we register a full fail
                        aMatchResults[ii] = FAMatch.FALSE;
                    }
                    else
                    {
                        // Since this wasn't a dealbreaker, we check this in the future
                        aMatchResults[ii] = FAMatch.NULL;
                    }
                }

                // Make sure we don't fail the file: are there more matchers to process?
                if (aMatchResults[ii] == FAMatch.FALSE)
                {
                    iTotalFalseResult++;
                }
            }

            // If we have a full collection of no matches, we should not process this file!
            if (iTotalFalseResult == this.aVarMatches.Count)
            {
                return false;
            }

            iTotalFalseResult = 0;
            int iTotalProperGroupRequirements = 0;
            int iTotalORs = 0;
            int iORsTrue = 0;

            // Iterate through the results and decide based on group logic
            for (int ii = 0; ii < this.aVarMatches.Count; ii++)
            {
                // If this is a dealbreaker and it failed the comparrison
                // Return false, proper group logic not met.
                if (this.aVarMatches[ii].getGroupLogic() == FAGroupLogic.DEALBREAKER &&
                        aMatchResults[ii] == FAMatch.FALSE)
                {
                    // A deal-breaker or required rule that failed rejects the file, whatever the
                    // other rules returned.
                    return false;
                }

                // If this is a required group logic and it failed the comparrison
                // Return false, proper group logic not met.
                if (this.aVarMatches[ii].getGroupLogic() == FAGroupLogic.REQUIRED &&
                        aMatchResults[ii] == FAMatch.FALSE)
                {
                    return false;
                }

                // If this is an or group - increment iTotalORs
                if (this.aVarMatches[ii].getGroupLogic() == FAGroupLogic.OR)
                {
                    iTotalORs++;

                    // If this is false, we add to the total false counter
                    if (aMatchResults[ii] == FAMatch.FALSE)
                    {
                        iTotalFalseResult++;
                    }
                }

                // If we have a match, add a true match mark for ORs
                if (this.aVarMatches[ii].getGroupLogic() == FAGroupLogic.OR &&
                        aMatchResults[ii] == FAMatch.TRUE)
                {
                    // Only matches from OR rules are counted here, for the check that at least
                    // one OR rule matched.
                    iORsTrue++;
                }

                iTotalProperGroupRequirements++;
            }

            // Failure: If we don't have at least one OR matching, we should not
            // process this file.
            if (iTotalORs > 0 && iORsTrue == 0)
            {
                return false;
            }

            // Success: We are not processing this file IF:
            // The iTotalFalseResult is EQUAL to the number of groups. (NOT VERY
            // USEFUL AND A BAD IDEA)
            return (iTotalProperGroupRequirements > iTotalFalseResult);
        }

        #region Implement FAImportExport
        /// <summary>
        /// Exports this object to an XML element
        /// </summary>
        /// <returns></returns>
        public new XElement exportToXML()
        {
            // The root element is named for a file match rather than for variable matches, which
            // is the name FAGroupedFileMatcher looks for on import.
            return this.exportToXML(new XElement(Languages.getTextLower(LANG.func_noun_file_match)));
        }
        #endregion Implement FAImportExport
        #endregion Member Functions
    }
}
