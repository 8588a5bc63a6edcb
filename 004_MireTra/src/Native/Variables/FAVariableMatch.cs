using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using MireTra.Agnostic;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.ImportExport;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Variables;

namespace MireTra.Native.Variables
{
    /// <summary>
    /// Provides a layer on top of the FAVariable class so that the variable's
    /// logic for comparrison is contained within.
    /// </summary>
    public class FAVariableMatch : FAVariable, FAImportExport
    {
        #region Member Variables
        private FAMatchLogic eLogic;
        private FAGroupLogic eGroup;
        #endregion Member Variables

        #region Constructors
        /// <summary>
        /// Creates a new instance of FAVariableMatch type with variable and match
        /// logic specified.
        /// </summary>
        /// <param name="v">Input FAVariable.</param>
        /// <param name="l">Input FAMatchLogic instance.</param>
        /// <returns>Instance of FAVariableMatch.</returns>
        public FAVariableMatch(FAVariable v, FAMatchLogic l, FAGroupLogic g)
            : base(v)
        {
            this.setLogic(l);
            this.setGroupLogic(g);
        }

        /// <summary>
        /// Creates a new instance of FAVariableMatch type with variable and match
        /// logic specified.
        /// </summary>
        /// <param name="v">Input FAVariable.</param>
        /// <param name="l">Input FAMatchLogic instance.</param>
        /// <returns>Instance of FAVariableMatch.</returns>
        public FAVariableMatch(FAVariable v, FAMatchLogic l)
            : base(v)
        {
            this.setLogic(l);
            // A match built without a group logic defaults to OR, which makes it one of the
            // optional alternatives.
            this.setGroupLogic(FAGroupLogic.OR);
        }

        /// <summary>
        /// Clone from FAVariableMatch
        /// </summary>
        /// <param name="v">Variable Match object from which to clone</param>
        public FAVariableMatch(FAVariableMatch v)
            : base (v.getVariable())
        {
            this.setLogic(v.getLogic());
            this.setGroupLogic(v.getGroupLogic());
        }
        /// <summary>
        /// Constructs a FAVariableMatch object from an XML document.
        /// </summary>
        /// <param name="e">XML element containing data.</param>
        public FAVariableMatch(XElement e)
            : base (e)
        {
            // The base constructor reads the variable fields from e, and importFromXML then adds
            // the logic and the group logic.
            this.importFromXML(e);
        }
        #endregion Constructors

        #region Member Functions
        /// <summary>
        /// Tests if one string contains another, including asterisk wildcards.
        /// Asterisk wildcards represent any string.
        /// <example>
        /// ("car", "c*r") == true;
        /// ("carr", "c*r") == true;
        /// ("cassr", "c*r") == true;
        /// ("cari", "c*r") == true;
        /// </example>
        /// </summary>
        /// <param name="s1">The main string to examine.</param>
        /// <param name="s2">The string to look for in s1.</param>
        /// <returns></returns>
        private static bool stringContains(string s1, string s2)
        {
            // A plain substring hit returns at once, so the wildcard and regex passes below only
            // run when the literal text is absent.
            bool bToReturn = s1.Contains(s2);
            if(!bToReturn)
            {
                if(s2.Contains("*"))
                {
                    // Splitting "c*r" gives ["c", "r"], and "*x" gives ["", "x"], so empty pieces
                    // come from leading, trailing or doubled asterisks.
                    string[] aSplit = s2.Split('*');
                    if(aSplit.Length > 0)
                    {
                        int iSplitMatches = 0;
                        int iLastMatchIndex = 0;
                        string s1Mod = s1;
                        foreach(string s in aSplit)
                        {
                            if(s.Length > 0)
                            {
                                // Each piece must appear at or after the index recorded for the
                                // previous piece, which keeps the pieces in their written order.
                                if((s1Mod.Contains(s)) && s1Mod.IndexOf(s) >= iLastMatchIndex)
                                {
                                    iSplitMatches++;
                                    // The index is taken from s1Mod, the same string the
                                    // containment test above runs on, before this piece is
                                    // removed.
                                    iLastMatchIndex = s1Mod.IndexOf(s);
                                    // Every occurrence of the matched piece is removed, so a piece
                                    // repeated later in the pattern has to find a different
                                    // substring.
                                    s1Mod = s1Mod.Replace(s, "");
                                    continue;
                                }
                                else
                                {
                                    // The first piece that is missing or out of order ends the
                                    // scan, which leaves the count short of aSplit.Length and
                                    // gives false.
                                    break;
                                }                                
                            }
                            // Empty pieces count as matched, because an asterisk on its own
                            // accepts any text, including none.
                            iSplitMatches++;
                        }

                        bToReturn = (iSplitMatches == aSplit.Length);
                    }
                }
            }
            if (!bToReturn)
            {
                // The regex test is the last resort and only runs when the value is recognised as
                // a pattern, so a wildcard or plain text value never reaches Regex.IsMatch.
                if (FAFormatter.isUsingRegEx(s2))
                {
                    bToReturn = Regex.IsMatch(s1, s2);
                }
            }
            return bToReturn;
        }

        /// <summary>
        /// Performs a comparrison of given FAVariables using a FAMatchLogic
        /// type.
        /// </summary>
        /// <param name="v1">The first FAVariable in the comparrison.</param>
        /// <param name="l">The logic to use to compare the given variables1</param>
        /// <param name="v2">The second FAVariable in the comparrison.</param>
        /// <returns>True if the logic works out, false otherwise.</returns>
        public static bool isMatch(FAVariable v1, FAMatchLogic l, FAVariable v2, ref List<FALogLine> lTriggerLogs)
        {
            bool bToReturn = false;
            // A null on either side gives false and adds no log line.
            if(v1 != null && v2 != null)
            {
                #region String-Only Comparrisons
                // The first switch handles comparisons that work on raw strings. Every other logic
                // falls through to the object comparisons in the inner switch.
                switch (l)
                {
                    case FAMatchLogic.CONTAINS_CASE_SENSITIVE:
                        bToReturn = FAVariableMatch.stringContains(v1.getValue(), v2.getValue());
                        break;
                    case FAMatchLogic.EQUALS_CASE_INSENSITIVE:
                        // Both sides are trimmed and lowercased, so " PDF " equals "pdf".
                        bToReturn = v1.getValue().ToLower().Trim().Equals(v2.getValue().Trim().ToLower());
                        break;
                    case FAMatchLogic.NOT_CONTAINS:
                        // This test is case-insensitive but literal, so asterisks in v2 are not
                        // treated as wildcards here.
                        bToReturn = !v1.getValue().ToLower().Contains(v2.getValue().ToLower());
                        break;
                    default:
                    #endregion
                        #region Object Comparrisons
                        switch (l)
                        {
                            case FAMatchLogic.NOT_EQUAL:
                                // These operators come from FAVariable, so the meaning of equality
                                // and ordering depends on that type.
                                bToReturn = (v1 != v2);
                                break;
                            case FAMatchLogic.GREATER_THAN:
                                bToReturn = (v1 > v2);
                                break;
                            case FAMatchLogic.GREATER_THAN_OR_EQUAL:
                                bToReturn = (v1 >= v2);
                                break;
                            case FAMatchLogic.LESSER_THAN:
                                bToReturn = (v1 < v2);
                                break;
                            case FAMatchLogic.LESSER_THAN_OR_EQUAL:
                                bToReturn = (v1 <= v2);
                                break;
                            case FAMatchLogic.CONTAINS:
                                // Lowercasing both sides before stringContains also lowercases any
                                // regex pattern in v2.
                                bToReturn = (FAVariableMatch.stringContains(v1.getValue().ToLower(), v2.getValue().ToLower()));
                                break;
                            case FAMatchLogic.EQUALS:
                            default:
                                // Any logic value not listed falls back to equality.
                                bToReturn = (v1 == v2);
                                break;
                        }
                        #endregion

                        break;
                }

                // Only successful comparisons are logged, so the log shows why a rule fired rather
                // than why it failed.
                if(bToReturn == true)
                {
                    lTriggerLogs.Add(new FALogLine(LogPriority.TRIVIAL, Languages.getTextFormatted(Agnostic.Lang.LANG.var_log_variable_comparrison_5p, v1.getName(), v1.getValue(), ""+l, v2.getValue(), bToReturn.ToString())));
                }
            }

            return bToReturn;
        }

        /// <summary>
        /// Tests this FAVariableMatch against another FAVariable
        /// </summary>
        /// <param name="v2"></param>
        /// <returns></returns>
        public bool isMatch(FAVariable v2, ref List<FALogLine> lTriggerLogs)
        {
            // Populate value!
            v2.setValue(FAVariableDB.populateBasicValueFromVariable(v2));

            // Any exception raised during the comparison counts as no match, so bad values or bad
            // regex patterns never propagate to the caller.
            try
            {
                return FAVariableMatch.isMatch(this.getVariable(), this.getLogic(), v2, ref lTriggerLogs);
            }
            catch
            {
                // Get back original!
                v2.setValue(FAVariableDB.populateBasicValueFromVariable(v2));
                return false;
            }
        }

        /// <summary>
        /// Gets the FAVariable represented by this class.
        /// </summary>
        /// <returns>An instance of FAVariable.</returns>
        public FAVariable getVariable()
        {
            // A new FAVariable is returned on each call, so changing it does not affect this
            // match.
            return new FAVariable(this.getName(), this.getValue(), this.getType());
        }

        /// <summary>
        /// Sets the FAVariable represented by this class.
        /// </summary>
        /// <param name="v">An instance of FAVariable to set.</param>
        public void setVariable(FAVariable v)
        {
            this.setName(v.getName());
            this.setValue(v.getValue());
            this.setType(v.getType());
        }

        /// <summary>
        /// Gets the group logic assigned to this variable match
        /// </summary>
        /// <returns></returns>
        public FAGroupLogic getGroupLogic()
        {
            return this.eGroup;
        }

        /// <summary>
        /// Gets the string representation of the group logic assigned to this
        /// variable match
        /// </summary>
        /// <returns></returns>
        public string getGroupLogicAsString()
        {
            return FATypeConversionFunctions.enumValueNameToString(this.eGroup);
        }

        /// <summary>
        /// Sets the group logic of this variable match
        /// </summary>
        /// <param name="g"></param>
        public void setGroupLogic(FAGroupLogic g)
        {
            this.eGroup = g;
        }

        /// <summary>
        /// Sets the group logic of this variable match
        /// </summary>
        /// <param name="g"></param>
        public void setGroupLogic(string g)
        {
            // Enum.Parse is case-sensitive here, so the string must be exactly the enum name. An
            // unknown name throws.
            this.setGroupLogic((FAGroupLogic)Enum.Parse(typeof(FAGroupLogic), g));
        }

        /// <summary>
        /// Gets the match logic represented by this class.
        /// </summary>
        /// <returns>An instance of FAMatchLogic.</returns>
        public FAMatchLogic getLogic()
        {
            return this.eLogic;
        }

        /// <summary>
        /// Gets the string representation of the logic of this class.
        /// </summary>
        /// <returns></returns>
        public string getLogicAsString()
        {
            return FATypeConversionFunctions.enumValueNameToString(this.eLogic);
        }

        /// <summary>
        /// Sets the match logic represented in this class.
        /// </summary>
        /// <param name="l">An instance of FAMatchLogic to set.</param>
        public void setLogic(FAMatchLogic l)
        {
            this.eLogic = l;
        }

        /// <summary>
        /// Sets the logic via a string
        /// </summary>
        /// <param name="l"></param>
        public void setLogic(string l)
        {
            this.setLogic((FAMatchLogic)Enum.Parse(typeof(FAMatchLogic), l));
        }

        /// <summary>
        /// Exports this object to an XML element
        /// </summary>
        /// <returns></returns>
        public XElement exportToXML()
        {
            XElement xNew = this.getVariable().exportToXML();
            // The logic and group logic are written as enum names so that importFromXML can parse
            // them back.
            xNew.Add(new XElement(Languages.getTextLower(LANG.func_noun_logic), Enum.GetName(typeof(FAMatchLogic), this.getLogic())));
            xNew.Add(new XElement(Languages.getTextLower(LANG.func_noun_group_logic), Enum.GetName(typeof(FAGroupLogic), this.getGroupLogic())));

            return xNew;
        }

        /// <summary>
        /// Imports this object from an XML element
        /// </summary>
        /// <param name="e"></param>
        public void importFromXML(XElement e)
        {
            // Both elements must be present. A missing one makes Element return null, and reading
            // Value then throws.
            this.setLogic(e.Element(Languages.getTextLower(LANG.func_noun_logic)).Value);
            this.setGroupLogic(e.Element(Languages.getTextLower(LANG.func_noun_group_logic)).Value);
        }
        #endregion Member Functions
    }
}
