using System;
using System.Collections.Generic;
using System.Xml.Linq;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.ImportExport;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;

namespace MireTra.Native.Variables
{
    /// <summary>
    /// This type is a collection that helps the program match variables
    /// to return true or false based on a collection of FAVariableMatch.
    /// </summary>
    public class FAVariableMatcher : FAImportExport
    {
        #region Constants
        /// <summary>
        /// Enum for result from variable matching
        /// </summary>
        public enum FAMatch : int
        {
            /// <summary>
            /// NULL means the file has no such variable. FAFileMatcher uses it to tell a missing
            /// value apart from a failed comparison.
            /// </summary>
            FALSE = 0,
            TRUE = 1,
            NULL = 2
        }
        #endregion Constants

        #region Member Variables
        /// <summary>
        /// Names are meant to be unique without regard to case, because every lookup here uses the
        /// first case-insensitive name match.
        /// </summary>
        protected List<FAVariableMatch> aVarMatches = new List<FAVariableMatch>();
        #endregion Member Variables

        #region Constructors
        /// <summary>
        /// Standard constructor
        /// </summary>
        public FAVariableMatcher()
        {
           
        }

        /// <summary>
        /// Constructs this variable matcher from an XML document.
        /// </summary>
        /// <param name="e">The root XML element containing data for
        /// this matcher.</param>
        public FAVariableMatcher(XElement e)
        {
            this.importFromXML(e);
        }

        #endregion Constructors

        #region Member Functions
        /// <summary>
        /// Gets an array of all FAVariableMatch objects currently in the matcher.
        /// </summary>
        /// <returns>An array of FAVariableMatch objects.</returns>
        public FAVariableMatch[] getAllMatches()
        {
            return aVarMatches.ToArray();
        }

        /// <summary>
        /// Removes a math trigger from the file match.
        /// </summary>
        /// <param name="sVarName">The name of the match trigger to remove.</param>
        public void removeMatch(string sVarName)
        {
            // Only the first entry with that name is removed, so duplicates added through addMatch
            // survive.
            int iIndex = matchIndex(sVarName);
            if(iIndex >= 0)
            {
                aVarMatches.RemoveAt(iIndex);
            }
        }

        /// <summary>
        /// Removes the given match triggers from the file match.
        /// </summary>
        /// <param name="fMatches">The match triggers to remove.</param>
        public void removeMatch(params FAVariableMatch[] fMatches)
        {
            foreach(FAVariableMatch fv in fMatches)
            {
                this.removeMatch(fv.getName());
            }
        }

        /// <summary>
        /// Gets the index of a match trigger in the internal collection by its name.
        /// </summary>
        /// <param name="sVarName">The variable name to match.</param>
        /// <returns>An int for the index of the match trigger, -1 if there is no
        /// match trigger by that name.</returns>
        public int matchIndex(string sVarName)
        {
            for (int ii = 0; ii < this.getMatchCount(); ii++)
            {
                if (this.aVarMatches[ii].getName().ToLower().Equals(sVarName.ToLower()))
                {
                    return ii;
                }
            }

            return -1;
        }

        /// <summary>
        /// Tests whether a match with the given name exists in this matcher
        /// </summary>
        /// <param name="sVarName"></param>
        /// <returns></returns>
        public bool matchExists(string sVarName)
        {
            return this.matchIndex(sVarName) >= 0;
        }

        /// <summary>
        /// Gets the number of match triggers stored within this object.
        /// </summary>
        /// <returns>An int containing the number of match triggers stored within this object.</returns>
        public int getMatchCount()
        {
            return this.aVarMatches.Count;
        }

        /// <summary>
        /// Adds a match trigger to the file match object, which specifies what variables
        /// should be present for this file match to return true.
        /// </summary>
        /// <param name="fam">The variables to match.</param>
        public void addMatch(params FAVariableMatch[] fam)
        {
            // No duplicate check is made here. Use setMatch to replace entries that share a name.
            this.aVarMatches.AddRange(fam);
        }

        /// <summary>
        /// Gets a copy of the match triggers in this file match.
        /// </summary>
        /// <returns>An array of FAVariableMatch objects.</returns>
        public FAVariableMatch[] getMatches()
        {
            return this.aVarMatches.ToArray();
        }

        /// <summary>
        /// Gets a copy of a match trigger in this file match.
        /// </summary>
        /// <param name="sVarName">The name of the match trigger to return</param>
        /// <returns>An FAVariableMatch object, null if it doesn't exist.</returns>
        public FAVariableMatch getMatch(string sVarName)
        {
            int iIndex = this.matchIndex(sVarName);
            if(iIndex >= 0)
            {
                // The stored instance itself is returned, not a copy, so changes to it alter this
                // matcher.
                return this.aVarMatches[iIndex];
            }

            return null;
        }

        /// <summary>
        /// Sets the match trigger(s) of the file match. Any match trigger with
        /// the same name as another match trigger will overwrite the match trigger.
        /// </summary>
        /// <param name="fam">One or more match triggers.</param>
        public void setMatch(params FAVariableMatch[] fam)
        {
            // Removal runs before adding so that an entry with the same name is replaced rather
            // than duplicated. Each name in fam removes only one existing entry.
            this.removeMatch(fam);
            this.addMatch(fam);
        }

        /// <summary>
        /// Gets whether a match trigger is included by its variable name in this file match.
        /// </summary>
        /// <param name="m">The match trigger to test.</param>
        /// <returns>Returns true if the match trigger exists, false otherwise.</returns>
        public bool hasMatch(FAVariableMatch m)
        {
            return getMatch(m.getName()) != null;
        }

        /// <summary>
        /// Gets whether a match trigger is included by its variable name in this file match.
        /// </summary>
        /// <param name="m">The match trigger to test.</param>
        /// <returns>Returns true if the match trigger exists, false otherwise.</returns>
        public bool hasMatch(string sName)
        {
            return getMatch(sName) != null;
        }

        /// <summary>
        /// Clears all match triggers in the file match.
        /// </summary>
        public void clearMatches()
        {
            aVarMatches.Clear();
        }

        /// <summary>
        /// Exports the given variable matcher to an XML document.
        /// Implement FAExportable
        /// </summary>
        /// <returns>An XML element containing all info in this matcher.</returns>
        public XElement exportToXML()
        {
            return this.exportToXML(new XElement(Languages.getTextLower(LANG.func_noun_variable_matches)));
        }

        /// <summary>
        /// The caching members always throw here, so callers must not use them on this type.
        /// </summary>
        protected virtual void setCachedXML(XElement c)
        {
            throw new FAError_UnimplementedInheretedFunction();
        }

        public virtual XElement getCachedXML()
        {
            throw new FAError_UnimplementedInheretedFunction();
        }

        public bool exportCached()
        {
            throw new FAError_UnimplementedInheretedFunction();
        }

        /// <summary>
        /// Exports this file matcher to an XML element within the given root element.
        /// </summary>
        /// <param name="xRoot">The root element.</param>
        /// <returns>An XML element containing this class.</returns>
        public XElement exportToXML(XElement xRoot)
        {
            foreach(FAVariableMatch fVM in this.aVarMatches)
            {
                xRoot.Add(fVM.exportToXML());
            }

            return xRoot;

        }

        /// <summary>
        /// Constructs this object from an XML element.
        /// </summary>
        /// <param name="e">The XML element containing variable matcher data.</param>
        /// <returns>A variable matcher initialized to the values in the XML element.</returns>
        public void importFromXML(XElement e)
        {
            // Only direct child elements with the variable name are read, and they are appended to
            // any matches already present.
            IEnumerable<XElement> aVariables = e.Elements(Languages.getTextLower(LANG.func_noun_variable));
            foreach (XElement xVar in aVariables)
            {
                this.addMatch(new FAVariableMatch(xVar));
            }
        }
        #endregion Member Functions
    }
}
