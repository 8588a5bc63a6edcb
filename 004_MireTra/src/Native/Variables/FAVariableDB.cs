/*
 * Keeps an ordered list of FAVariable entries, in which several entries may share a name, and
 * answers lookups by scanning from the front so the earliest match wins. Text expansion replaces
 * date and time tokens inside sections marked by a delimiter string. The delimiter and the tokens
 * live in static fields, so all instances share them. getVariableOverride lets a file's variables
 * take precedence over this store, which in turn takes precedence over a supplied default. Add
 * methods append, set methods remove the first match and then append, and the list can be exported
 * to XML and imported back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Agnostic;

using System.Xml.Linq;
using MireTra.Agnostic.Lang;

namespace MireTra.Native.Variables
{
    public class FAVariableDB
    {
        /// <summary>
        /// Order matters: lookups return the earliest match, setVariable re-adds at the end, and
        /// duplicate names are allowed. Entries are matched against a name through FAVariable's
        /// explicit string conversion.
        /// </summary>
        private
            List<FAVariable>
            lDict = new List<FAVariable>();

        public
            FAVariable
            getVariableSafe(
                                string
                                sName,
                                FAVariableType
                                vType
                           )
        {
            // When the name is found the stored instance is returned and vType is ignored.
            // Otherwise a fresh FAVariable built from sName and vType is returned without being
            // added to the list.
            FAVariable
                v   = getVariableByName(sName);

            if (v != null)
            {
                return v;
            }
            else
            {
                return new FAVariable
                                        (
                                            sName,
                                            vType
                                        );
            }
        }

        public
            FAVariable
            getVariableByName(
                                string
                                sName
                             )
        {
            for
                (
                    int
                    i   = 0;
                    i < getVariableCount();
                    i++
                )
            {
                // String == compares ordinally, so name matching is case-sensitive. The first hit
                // ends the scan.
                if
                    (
                        (string)lDict[i] == sName
                    )
                {
                    return lDict[i];
                }
            }

            // Null signals a missing name to every caller here, such as getProcessedVariableByName
            // and isVariableTrue.
            return null;
        }

        public
            FAVariable[]
                    getAllVariablesWithName(
                                                string
                                                sName
                                           )
        {
            List<FAVariable>
                vReturn     = new
                                        List<FAVariable>();
            int
                iCount          = getVariableCount();

            for
                (
                    int
                    i               = 0;
                    i < iCount;
                    i++
                )
            {
                if
                        (
                            (string)lDict[i] == sName
                        )
                {
                    vReturn.Add(lDict[i]);
                }
            }

            // Keeps list order; the result is empty, not null, when nothing matches.
            return vReturn.ToArray();
        }

        public
            FAVariable
            getProcessedVariableByName(
                                            string
                                            sName
                                      )
        {
            FAVariable
                vOriginal;
            string
                sProcessed;

            vOriginal   = getVariableByName(sName);

            if (vOriginal == null)
            {
                // A missing name gives null, so callers such as getVariableOverride test
                // hasVariable first.
                return null;
            }

            // The name is passed rather than the value. populateStringWithVariables finds the
            // name, swaps in the stored value, and then expands its delimited tokens at the
            // current local time. Example: a stored value "Run %%hh%%" at hour 9 becomes "Run 9".
            sProcessed = this.populateStringWithVariables(vOriginal.getName());
            // When the text changed, a new unstored FAVariable carries the expanded value. When it
            // did not, the stored instance itself is returned, so changes to the result change the
            // store.
            if (vOriginal.getValue() != sProcessed)
            {
                return new FAVariable
                                        (
                                            vOriginal.getName(),
                                            sProcessed,
                                            vOriginal.getType()
                                        );
            }
            else
            {
                return vOriginal;
            }
        }

        /// <summary>
        /// Despite the array result, this holds at most one element: the first match, processed as
        /// in getProcessedVariableByName. It is empty when the name is missing.
        /// </summary>
        public
            FAVariable[]
            getAllProcessedVariableByName(
                                            string
                                            sName
                                         )
        {
            List<FAVariable>
                vVars           = new
                                        List<FAVariable>();
            FAVariable
                vOriginal;
            string
                sProcessed;

            vOriginal   = getVariableByName(sName);

            if (vOriginal != null)
            {
                sProcessed = this.populateStringWithVariables(vOriginal.getName());
                if (vOriginal.getValue() != sProcessed)
                {
                    vVars.Add
                                (
                                    new FAVariable
                                                        (
                                                            vOriginal.getName(),
                                                            sProcessed,
                                                            vOriginal.getType()
                                                        )
                                );
                }
                else
                {
                    vVars.Add(vOriginal);
                }
            }

            return vVars.ToArray();
        }
        // Varibales for use, for instance, in text sections of a layout...
        // e.g. "this is some variable text %%
        // So, it replaces any variable inside 2 %%'s

        // e.g. setVariableCharacter("~")
        // would make the above "this is some variable text ~"
        // This means the user can type in any variable character...
        // Since that character will then no longer be available for general use...
        private
            static string
            sVariableCharacter          = "%%";

        // Years...
        private
            static string
            sDDStamp                    = "DD";

        /// <summary>
        /// Tokens are case-sensitive plain substrings. MM here is the month, while mm below is
        /// minutes.
        /// </summary>
        private
            static string
            sMMStamp                    = "MM";

        private
            static string
            sYYStamp                    = "YY";

        /// <summary>
        /// populateValueString replaces this before the short year, so "YYYY" is not consumed as
        /// two "YY" tokens.
        /// </summary>
        private
            static string
            sYYYYStamp                  = "YYYY";

        // Times...
        private
            static string
            smsStamp                    = "ms";

        private
            static string
            sssStamp                    = "ss";

        private
            static string
            smmStamp                    = "mm";

        /// <summary>
        /// Replaced by DateTime.Hour, which runs from 0 to 23 and has no leading zero.
        /// </summary>
        private
            static string
            shhStamp                    = "hh";

        ///
        /// Date strings...
        /// 
        private
            static string
            sYesterdayStamp                 = "YESTERDAY";

        /// <summary>
        /// The date words are replaced after all the shorter tokens. Redefining a shorter token to
        /// a piece of one of these words, for example the day token to "DA", would corrupt "TODAY"
        /// before it could be matched.
        /// </summary>
        private
            static string
            sTodayStamp                     = "TODAY";

        private
            static string
            sTomorrowStamp                  = "TOMORROW";

        /// <summary>
        /// Gets the current variable character...
        /// Standard is %%...
        /// </summary>
        /// <returns></returns>
        public
            static string
            getVariableCharacter()
        {
            return sVariableCharacter;
        }

        /// <summary>
        /// Sets the variable character so, for instance, %%VAR%% becomes #VAR#
        /// You can sort of see why this is useful for power users!
        /// </summary>
        /// <param name="sV"></param>
        public
            static void
            setVariableCharacter(
                                    string
                                    sV
                                )
        {
            // Static, so the new delimiter applies at once to every FAVariableDB and to the static
            // expansion methods.
            sVariableCharacter = sV;
        }

        public
            static string
            getHourCharacter()
        {
            return shhStamp;
        }

        public
            static string
            getMinuteCharacter()
        {
            return smmStamp;
        }

        public
            static string
            getSecondCharacter()
        {
            return sssStamp;
        }

        public
            static string
            getMilliSecondCharacter()
        {
            return smsStamp;
        }

        public
            static string
            getShortYearCharacter()
        {
            return sYYStamp;
        }

        public
            static string
            getLongYearCharacter()
        {
            return sYYYYStamp;
        }

        public
            static string
            getMonthCharacter()
        {
            return sMMStamp;
        }

        public
            static string
            getDayCharacter()
        {
            return sDDStamp;
        }

        public
            static
                string
                    getYesterdayCharacter()
        {
            return sYesterdayStamp;
        }

        public
            static
                string
                    getTodayCharacter()
        {
            return sTodayStamp;
        }

        public
            static
                string
                    getTomorrowCharacter()
        {
            return sTomorrowStamp;
        }

        public
            static void
                    setHourCharacter(
                                        string
                                        c
                                    )
        {
            // Every token setter changes static state shared by all instances, and takes effect on
            // the next expansion.
            shhStamp = c;
        }

        public
            static void
                    setMinuteCharacter(
                                        string
                                        c
                                      )
        {
            smmStamp = c;
        }

        public
           static void
                   setSecondCharacter(
                                        string
                                        c
                                     )
        {
            sssStamp = c;
        }

        public
            static void
                    setMilliSecondCharacter(
                                            string
                                            c
                                           )
        {
            smsStamp = c;
        }

        public
            static void
                    setShortYearCharacter(
                                            string
                                            c
                                         )
        {
            sYYStamp = c;
        }

        public
            static void
                    setLongYearCharacter
                                        (
                                            string
                                            c
                                        )
        {
            sYYYYStamp = c;
        }

        public
            static void
                    setMonthCharacter
                                        (
                                            string
                                            c
                                        )
        {
            sMMStamp = c;
        }

        public
            static void
                    setDayCharacter
                                    (
                                        string
                                        c
                                    )
        {
            sDDStamp = c;
        }

        public
            static void
                    setYesterdayCharacter
                                    (
                                        string
                                        c
                                    )
        {
            sYesterdayStamp = c;
        }

        public
            static void
                    setTodayCharacter
                                    (
                                        string
                                        c
                                    )
        {
            sTodayStamp = c;
        }

        public
            static void
                    setTomorrowCharacter
                                    (
                                        string
                                        c
                                    )
        {
            sTomorrowStamp = c;
        }

        public
            void
            clearVariables()
        {
            lDict.Clear();
        }

        //////////
        ///
        /// Exists method
        /// 

        public
            bool
            hasVariable(
                                string
                                sVarName
                      )
        {
            int
                iCount      = getVariableCount();

            for
                (
                    int
                    i      = 0;
                    i      < iCount;
                    i++
                )
            {
                // Uses the same case-sensitive first-match rule as getVariableByName, so it agrees
                // with it on every name.
                if ((string)lDict[i] == sVarName)
                {
                    return true;
                }
            }

            return false;
        }

        public
            int
            getVariableCount()
        {
            return lDict.Count;
        }

        // Populate string of variables
        public
            string
            populateStringWithVariables(
                                        string
                                        sVar
                                       )
        {
            // Expands against local time from DateTime.Now.
            return populateStringWithVariables
                                        (
                                            sVar,
                                            DateTime.Now
                                        );
        }

        public
            string
                populateStringWithVariables(
                                                string
                                                sVar,
                                                DateTime
                                                n
                                            )
        {
            // Only a whole-string name match swaps in the stored value. Inside delimiters, names
            // are never looked up; only date and time tokens are replaced there.
            if (hasVariable(sVar))
            {
                sVar = getVariableByName(sVar).getValue();
            }

            // Check if contains variable tag
            if (sVar.Contains(getVariableCharacter()))
            {
                // The loop expects each delimiter occurrence to appear as its own element of
                // sSplits. If "Ref %%DD-MM%% end" splits as "Ref ", "%%", "DD-MM", "%%", " end",
                // then on day 5 of month 3 the result is "Ref 05-03 end". Delimiters are dropped
                // and outside text is copied unchanged.
                string[]
                    sSplits     = FAFormatter.stringSplit
                                                (
                                                    sVar,
                                                    getVariableCharacter(),
                                                    true
                                                );
                string
                    sTemp       = "";
                bool
                    bReplace        = false;

                for (int i = 0; i < sSplits.Length; i++)
                {
                    if (sSplits[i] == getVariableCharacter())
                    {
                        // An unmatched opening delimiter leaves bReplace true, so all the
                        // remaining text is expanded as tokens.
                        bReplace = !bReplace;
                    }
                    else
                    {
                        // Variable replacement
                        if (bReplace == true)
                        {
                            sTemp += populateValueString(sSplits[i], n);
                        }
                        // Straight

                        else
                        {
                            sTemp += sSplits[i];
                        }
                    }
                }

                sVar = sTemp;
            }

            return sVar;
        }

        public
            virtual
            string
            tryToGetVariable(
                                     string
                                     sValue,
                                     DateTime
                                     n
                            )
        {
            string
                v           = sValue;

            // Unlike populateStringWithVariables, the whole string then goes through
            // populateValueString with no delimiters. Any token substring anywhere is replaced,
            // for example "hh" inside an ordinary word.
            if (hasVariable(sValue))
            {
                // getVariable returns the value of the first entry with this name.
                v       = getVariable(sValue);
            }

            v           = populateValueString(v, n);

            return v;
        }

        public
            static
            string
                populateBasicValueFromVariable(
                                                FAVariable
                                                v
                                              )
        {
            // Expands at local time from DateTime.Now.
            return populateBasicValueFromVariable
                                        (
                                            v,
                                            DateTime.Now
                                        );
        }

        public
            static
            string
                populateBasicValueFromVariable(
                                                FAVariable
                                                v,
                                                DateTime
                                                n
                                               )
        {
            // Static and store-independent: only v's own value is expanded, and no name is looked
            // up. The delimited-section handling is the same as in populateStringWithVariables.
            string
                sVar        = v.getValue();

            // Check if contains variable tag
            if (sVar.Contains(getVariableCharacter()))
            {
                string[]
                    sSplits     = MireTra.Agnostic.FAFormatter.stringSplit(
                                                                                sVar,
                                                                                getVariableCharacter(),
                                                                                true
                                                                        );
                string
                    sTemp       = "";
                bool
                    bReplace        = false; // has a replace char...
                
                for (int i = 0 ; i < sSplits.Length; i ++)
                {
                    if (sSplits[i] == getVariableCharacter())
                    {
                        // An unmatched opening delimiter expands the rest of the value, as in the
                        // instance method.
                        bReplace = !bReplace;
                    }
                    else
                    {
                        // Variable replacement
                        if (bReplace == true)
                        {
                            sTemp += populateValueString(sSplits[i], n);
                        }
                        // Straight

                        else
                        {
                            sTemp += sSplits[i];
                        }
                    }
                }
                
                sVar = sTemp;
            }

            return sVar;
        }

        /// <summary>
        /// This function takes a string and populates it with time variables...
        /// e.g. hh would include current hour...
        /// 
        /// Used in printing with variables...
        /// 
        /// </summary>
        /// <param name="sOrigVal"></param>
        /// <returns></returns>
        public static string populateValueString(string sOrigVal, DateTime n)
        {

            // The replacements run in this fixed order, and each one sees the output of the
            // previous one. Day and month are zero-padded to two digits, so day 5 gives "05".
            sOrigVal = sOrigVal.Replace(getDayCharacter(),                      n.Day.ToString("D2"));
            sOrigVal = sOrigVal.Replace(getMonthCharacter(),                    n.Month.ToString("D2"));
            // The long year is written in full. The short year keeps characters 2 and 3 of the
            // year text, which for a four-digit year are its last two digits.
            sOrigVal = sOrigVal.Replace(getLongYearCharacter(),                 n.Year.ToString());
            sOrigVal = sOrigVal.Replace(getShortYearCharacter(),                (n.Year.ToString().Substring(2, 2)));

            // Hour, minute, second and millisecond are not padded: a time of 9 hours 7 minutes
            // gives "9" and "7".
            sOrigVal = sOrigVal.Replace(getHourCharacter(),                     n.Hour.ToString());
            sOrigVal = sOrigVal.Replace(getMinuteCharacter(),                   n.Minute.ToString());
            sOrigVal = sOrigVal.Replace(getSecondCharacter(),                   n.Second.ToString());
            sOrigVal = sOrigVal.Replace(getMilliSecondCharacter(),              n.Millisecond.ToString());

            // TimeSpan(1,0,0,0) is one day. The date words go last, so the text from getDateString
            // is never rescanned for the shorter tokens.
            sOrigVal = sOrigVal.Replace(getYesterdayCharacter(),                FAVariable.getDateString(n.Subtract(new TimeSpan(1,0,0,0)))             );
            sOrigVal = sOrigVal.Replace(getTodayCharacter(),                    FAVariable.getDateString(n)                                             );
            sOrigVal = sOrigVal.Replace(getTomorrowCharacter(),                 FAVariable.getDateString(n.Add(new TimeSpan(1,0,0,0)))                  );


            return sOrigVal;
        }

        public
            virtual
            string
            tryToGetVariable(
                                string
                                sVarName
                            )
        {
            // Uses local time from DateTime.Now.
            return tryToGetVariable
                                (
                                    sVarName,
                                    DateTime.Now
                                );
        }

        public
            string
            getVariable(
                                string
                                sVarName
                       )
        {
            int
                iIndex;

            // Returns the first match's value, or the name itself when the name is absent. A
            // missing variable and one whose value equals its own name therefore look the same to
            // callers.
            if
            (
                (
                    iIndex  = getIndexOfVariable(sVarName)
                )
                > -1
            )
            {
                return getVariable(iIndex).getValue();
            }
            else
            {
                return sVarName;
            }
        }

        public
            int
            getIndexOfVariable(
                                string
                                sVarName
                            )
        {
            int
                iCount      = getVariableCount();

            for
                (
                    int
                    i      = 0;
                    i      < iCount;
                    i ++
                )
            {
                if
                    (
                        (string)lDict[i] == sVarName
                    )
                {
                    return i;
                }
            }

            // -1 marks a missing name, and callers test for > -1.
            return -1;
        }

        public
            int
            getIndexOfVariableFrom(
                                        string
                                        sVarName,
                                        int
                                        iNewIndex = 0
                                  )
        {
            int
                iCount      = getVariableCount();

            // Starts at iNewIndex. A start at or beyond the count returns -1, while a negative
            // start makes the list indexer throw.
            for
                (
                    int
                    i   = iNewIndex;
                    i   < iCount;
                    i ++
                )
            {
                if
                    (
                        (string)lDict[i] == sVarName
                    )
                {
                    return i;
                }
            }

            return -1;
        }

        public
            FAVariable
            getVariable
            (
                int
                index
            )
        {
            // Indexes at or past the end return null. A negative index passes this check, and the
            // list indexer then throws.
            if
                (
                    getVariableCount() > index
                )
            {
                return lDict[index];
            }
            else
            {
                return null;
            }
        }

        /// This function does not do any population of variable values...
        ///  BEFORE USING, check that your var has actually been populated...
        ///  This is done in the printer clases...
        public
            bool
            isVariableTrue(
                                string
                                sVarName,
                                bool
                                bDefault
                          )
        {
            FAVariable
                v           = getVariableByName(sVarName);

            // bDefault comes back unchanged when the variable is missing or not BOOL-typed.
            // Otherwise the stored text is converted, with bDefault passed as the fallback.
            if (v != null)
            {
                if (v.getType() == FAVariableType.BOOL)
                {
                    bDefault = MireTra.Agnostic.FATypeConversionFunctions.stringToBool(v.getValue(),
                                                        bDefault);
                }
            }

            return bDefault;
        }

        public
            MireTra.Agnostic.Variables.FAVariable[]
            getAllVariables()
        {
            // A new array in list order; the variable objects are shared with the store.
            return lDict.ToArray();
        }

        /*
         * File overrides...
         */
        public
            long
            getVariableOverride(
                                    string
                                    sVarName,
                                    MireTra.Native.Files.FAFileType
                                    f,
                                    long
                                    iDefault
                                )
        {
            // Lookup order in every overload: the file's own variable first, then this store, then
            // the default. Both sources are read through getProcessedVariableByName, so tokens in
            // the value are expanded at the current time before conversion. Passing null for f
            // skips the file step.
            if (f != null)
            {
                if (f.hasVariable(sVarName))
                {
                    return f.getProcessedVariableByName(sVarName).getValueAsLongInt();
                }
            }

            if (hasVariable(sVarName))
            {
                return getProcessedVariableByName(sVarName).getValueAsLongInt();
            }

            return iDefault;
        }

        public
            int
            getVariableOverride(
                                    string
                                    sVarName,
                                    MireTra.Native.Files.FAFileType
                                    f,
                                    int
                                    iDefault
                               )
        {
            // Same order as the long overload, but converted with getValueAsInt.
            if (f != null)
            {
                if (f.hasVariable(sVarName))
                {
                    return f.getProcessedVariableByName(sVarName).getValueAsInt();
                }
            }

            if (hasVariable(sVarName))
            {
                return getProcessedVariableByName(sVarName).getValueAsInt();
            }

            return iDefault;
        }

        public
            bool
            getVariableOverride(
                                    string
                                    sVarName,
                                    MireTra.Native.Files.FAFileType
                                    f,
                                    bool
                                    bDefault
                               )
        {
            // Same order, converted with getValueAsBool.
            if (f != null)
            {
                if (f.hasVariable(sVarName))
                {
                    return f.getProcessedVariableByName
                                                        (sVarName).getValueAsBool
                                                                            ();
                }
            }

            if (hasVariable(sVarName))
            {
                return getProcessedVariableByName(sVarName).getValueAsBool();
            }

            return bDefault;
        }

        public
            string
            getVariableOverride(
                                    string
                                    sVarName,
                                    MireTra.Native.Files.FAFileType
                                    f,
                                    string
                                    sDefault
                               )
        {
            if (f != null)
            {
                if (f.hasVariable(sVarName))
                {
                    return f.getProcessedVariableByName(sVarName).getValue();
                }
            }

            if (hasVariable(sVarName))
            {
                return getProcessedVariableByName(sVarName).getValue();
            }

            return sDefault;
        }

        public
            string
            getVariableOverride(
                                    string
                                    sVarName,
                                    MireTra.Native.Files.FAFileType
                                    f,
                                    FAVariable
                                    sDefault
                                )
        {
            if (f != null)
            {
                if (f.hasVariable(sVarName))
                {
                    return f.getProcessedVariableByName(sVarName).getValue();
                }
            }

            if (hasVariable(sVarName))
            {
                return getProcessedVariableByName(sVarName).getValue();
            }

            // sDefault is read only when neither source has the name, and must then be non-null.
            return sDefault.getValue();
        }

        // Note for the below enuns... we have to recast to enun...
        public
            Enum
            getVariableOverride(
                                string
                                sVarName,
                                MireTra.Native.Files.FAFileType
                                f,
                                Enum
                                eDefault
                              )
        {
            // eDefault must be non-null, because its runtime type chooses the converter. The
            // FAScaling test stands apart from the else-if chain below. A FAScaling default that
            // neither source has simply fails the later tests and reaches the final return. Enum
            // types not listed here always get eDefault back.
            if (eDefault.GetType().Equals(typeof(FAScaling)))
            {
                if (f != null)
                {
                    if (f.hasVariable(sVarName))
                    {
                        return (Enum)f.getProcessedVariableByName(sVarName).getValueAsScale();
                    }
                }

                if (hasVariable(sVarName))
                {
                    return (Enum)getProcessedVariableByName(sVarName).getValueAsScale();
                }
            }
            if (eDefault.GetType().Equals(typeof(FAOrientation)))
            {
                if (f != null)
                {
                    if (f.hasVariable(sVarName))
                    {
                        return (Enum)f.getProcessedVariableByName(sVarName).getValueAsOrientation();
                    }
                }

                if (hasVariable(sVarName))
                {
                    return (Enum)getProcessedVariableByName(sVarName).getValueAsOrientation();
                }
            }
            else if (eDefault.GetType().Equals(typeof(System.Drawing.Printing.Duplex)))
            {
                if (f != null)
                {
                    if (f.hasVariable(sVarName))
                    {
                        return (Enum)f.getProcessedVariableByName(sVarName).getValueAsDuplex();
                    }
                }

                if (hasVariable(sVarName))
                {
                    return (Enum)getProcessedVariableByName(sVarName).getValueAsDuplex();
                }
            }
            else if (eDefault.GetType().Equals(typeof(FAArchive)))
            {
                if (f != null)
                {
                    if (f.hasVariable(sVarName))
                    {
                        return (Enum)f.getProcessedVariableByName(sVarName).getValueAsArchive();
                    }
                }

                if (hasVariable(sVarName))
                {
                    return (Enum)getProcessedVariableByName(sVarName).getValueAsArchive();
                }
            }
            else if (eDefault.GetType().Equals (typeof(FAAction)))
            {
                if (f != null)
                {
                    if (f.hasVariable(sVarName))
                    {
                        return (Enum)f.getProcessedVariableByName(sVarName).getValueAsAction();
                    }
                }
                
                if (hasVariable(sVarName))
                {
                    return (Enum)getProcessedVariableByName(sVarName).getValueAsAction();
                }
            }

            return eDefault;
        }


        /// <summary>
        /// Exports the variable list...
        /// </summary>
        /// <returns></returns>
        public
            XElement
            exportVariablesToXML()
        {
            XElement
                xVariables,
                xVariable;
            FAVariable
                [] vList;
            FAVariable
                f;

            // The root element is named with the lowercased localized LANG.func_noun_variables
            // text. Each child is whatever FAVariable.exportToXML produces, added in list order.
            xVariables = new
                                    XElement
                                                (
                                                    MireTra.Agnostic.Lang.Languages.getTextLower
                                                                                            (
                                                                                                LANG.func_noun_variables
                                                                                            )
                                                );
            vList = this.getAllVariables();

            for
                (
                    int i = 0;
                    i < vList.Count();
                    i++
                )
            {
                f = vList[i];

                xVariable = f.exportToXML();

                xVariables.Add(xVariable);
            }

            return xVariables;
        }

        public
            void
            importAllVariablesFromXML(
                                                XElement
                                                e
                                     )
        {
            // A null element is ignored.
            if (e == null)
            {
                return;
            }

            // Only direct children named with the lowercased LANG.func_noun_variable text are
            // read. Each one is appended, so importing into a non-empty store can create
            // duplicates.
            foreach 
                (
                    XElement
                    x in e.Elements
                                (
                                    Languages.getTextLower(LANG.func_noun_variable)
                                )
                )
            {
                importVariableFromXML(x);
            }
        }

        public
            void
            importVariableFromXML(
                                    XElement
                                    e
                                 )
        {
            addVariable
                            (
                                new FAVariable(e)
                            );
        }

        public
            void
                    addVariable(
                                    MireTra.Agnostic.Variables.FAVariable
                                    v
                                )
        {
            // No duplicate check: this appends even when the name already exists.
            lDict.Add(v);
        }

        public
            void
                    addVariableWithUniqueValue(
                                                    MireTra.Agnostic.Variables.FAVariable
                                                    v
                                              )
        {
            // Get all variables in the list with the same name...
            MireTra.Agnostic.Variables.FAVariable[]
                sameNameVariables   = this.getAllVariablesWithName
                                                                (
                                                                    v.getName()
                                                                );

            foreach
                (
                                MireTra.Agnostic.Variables.FAVariable
                                v2
                in              sameNameVariables
                )
            {
                // Values are compared with ordinal string equality, and the variable is dropped
                // when any entry with the same name already holds the same value. Example: with
                // A=1 stored, adding A=1 does nothing and adding A=2 appends it.
                if
                    (
                        v2.getValue()   == v.getValue()
                    )
                {
                    // DO NOT ADD IT NOW!
                    return;
                }
            }

            lDict.Add(v);
        }

        public
            void
                    addVariable
                               <T>
                               (
                                    string
                                    sName,
                                    T
                                    sVal,
                                    FAVariableType
                                    vType
                                )
        {
            FAVariable
                v       = null;

            // vType chooses how sVal becomes the stored text. The result is always appended, and
            // no existing entry is removed.
            switch
                (
                    vType
                )
            {
                case FAVariableType.DUPLEX:

                    // Enum.ToObject needs an integral or enum-typed value and throws
                    // ArgumentException for anything else. The stored text is the enum member name
                    // from Enum.GetName, which is null for a number with no named member.
                    System.Drawing.Printing.Duplex
                        dTemp       = (System.Drawing.Printing.Duplex)
                                        System.Enum.ToObject(
                                                                typeof(System.Drawing.Printing.Duplex),
                                                                sVal
                                                            );

                    v = new FAVariable
                                    (
                                        sName,
                                        Enum.GetName
                                                    (
                                                        typeof(System.Drawing.Printing.Duplex),
                                                        dTemp
                                                    ),
                                        vType
                                    );
                    break;

                case FAVariableType.DAYOFWEEK:

                    // Example: an int 1 gives DayOfWeek.Monday and is stored as the text "Monday".
                    System.DayOfWeek
                        d           = (System.DayOfWeek)
                                        System.Enum.ToObject(
                                                                typeof(System.DayOfWeek),
                                                                sVal
                                                            );

                    v = new FAVariable
                                    (
                                        sName,
                                        Enum.GetName
                                                    (
                                                        typeof(System.DayOfWeek),
                                                        d
                                                    ),
                                        vType
                                    );
                    break;

                case FAVariableType.ARCHIVE:

                    MireTra.Agnostic.FAArchive
                        a           = (MireTra.Agnostic.FAArchive)
                                        System.Enum.ToObject(
                                                                typeof(MireTra.Agnostic.FAArchive),
                                                                sVal
                                                            );

                    v = new FAVariable
                                    (
                                        sName,
                                        Enum.GetName
                                                    (
                                                        typeof(MireTra.Agnostic.FAArchive),
                                                        a
                                                    ),
                                        vType
                                    );
                    break;

                case FAVariableType.ACTION:

                    // ACTION takes another route: sVal is passed as text to stringValueToEnum, and
                    // the stored text comes from enumValueNameToString.
                    MireTra.Agnostic.FAAction
                    fAction     = (MireTra.Agnostic.FAAction)
                                                        FATypeConversionFunctions.stringValueToEnum
                                                                                    (
                                                                                        sVal.ToString(),
                                                                                        typeof(MireTra.Agnostic.FAAction)
                                                                                    );
                    v = new FAVariable
                                            (
                                                sName,
                                                FATypeConversionFunctions.enumValueNameToString
                                                                                        (
                                                                                            fAction
                                                                                        ),
                                                vType
                                            );
                    break;

                case FAVariableType.DATE:
                case FAVariableType.TIME:

                    // Type names are compared. A string value is stored as given, and any other T
                    // is unboxed to DateTime, which throws InvalidCastException when the value is
                    // not a DateTime.
                    if (typeof(T).FullName == typeof(String).FullName)
                    {
                        v = new FAVariable
                                            (
                                                sName,
                                                sVal.ToString(),
                                                vType
                                            );
                    }
                    else
                    {
                    v = new FAVariable
                                    (
                                        sName,
                                        (DateTime)(object)sVal,
                                        vType
                                    );
                    }
                    break;

                default:
                    // Other types store sVal.ToString(), so a null sVal throws
                    // NullReferenceException here.
                    v = new FAVariable
                                    (
                                        sName,
                                        sVal.ToString(),
                                        vType
                                    );
                    break;
            }

            lDict.Add(v);
        }

        public
            void
                    setVariable
                               <T>
                               (
                                    string
                                    sName,
                                    T
                                    sVal,
                                    FAVariableType
                                    vType
                                )
        {
            // deleteVariable removes only the first entry with this name. Any further duplicates
            // stay, and the new entry goes to the end of the list.
            deleteVariable(sName);
            this.addVariable<T>(
                            sName,
                            sVal,
                            vType
                        );
        }

        public
            void
                setVariable(
                                FAVariable
                                v
                            )
        {
            // As in the generic setVariable, only the first same-named entry is replaced, and the
            // new one moves to the end.
            deleteVariable(v.getName());
            this.addVariable
                            (
                                v
                            );
        }

        public
            void
                deleteVariable(
                                    string
                                    sName
                              )
        {
            int
                iIndex  = getIndexOfVariable(sName);

            // A missing name leaves the list unchanged.
            if (iIndex > -1)
            {
                lDict.RemoveAt(iIndex);
            }
        }

        public
            void
                deleteVariable(
                                    int
                                    index
                              )
        {
            // A high out-of-range index is ignored, but a negative one makes RemoveAt throw.
            if (index < getVariableCount())
            {
                lDict.RemoveAt(index);
            }
        }

        /// <summary>
        /// Deletes all variables with value sValue
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="sValue"></param>
        public
            void
                deleteVariableWithNameAndValue(
                                                    string
                                                    sName,
                                                    string
                                                    sValue
                                               )
        {
            int
                iIndex;
            
            // Each search resumes at iIndex. Trace for [A=1, A=2, A=1], deleting A with 1: index 0
            // matches and is deleted, giving [A=2, A=1]. The search from 0 finds A=2, so iIndex
            // moves to 1. Index 1 matches and is deleted, giving [A=2]. The search from 1 returns
            // -1 and the loop ends.
            for
                (
                    iIndex          = 0;
                    (
                        iIndex      = getIndexOfVariableFrom
                                                            (
                                                                sName,
                                                                iIndex
                                                            )
                    ) > -1;
                )
            {
                // If we have the variable with that name and value...
                if
                    (
                        getVariable     (
                                            iIndex
                                        ).getValue()
                        == sValue
                    )
                {
                    deleteVariable
                                    (
                                        iIndex
                                    );
                }
                else
                {
                    // Advances only when nothing was deleted, because RemoveAt shifts the next
                    // entry into the current index and that entry must still be checked.
                    iIndex ++;
                }
            }
        }

        public
            void
            deleteAllVariablesWithName(
                                        string
                                        sName
                                      )
        {
            int
                iIndex;

            // Rescans from the front after each removal until no entry with the name remains; a
            // name with no entries leaves the list untouched.
            while
                (
                    (
                        iIndex  = this.getIndexOfVariable(sName)
                    ) > -1
                )
            {
                this.lDict.RemoveAt(iIndex);
            }
        }
    }
}
