/*
 * Keeps a named value as text tagged with an FAVariableType, so one class can carry integers,
 * booleans, dates, times and several enumerations. The constructors and the generic setValue turn
 * typed input into that text, and adjustValue then normalises it for the type. The getValueAs
 * methods parse the text back. Comparison and arithmetic operators switch on the left operand's
 * type and parse both sides, and arithmetic returns a changed copy. exportToXML and importFromXML
 * move name, value and type through three child elements of one XML element.
 */
using MireTra.Agnostic.Error;
using MireTra.Agnostic.ImportExport;
using MireTra.Agnostic.Lang;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Xml.Linq;

namespace MireTra.Agnostic.Variables
{
    /// <summary>
    /// A class representing a named, typed value that can be exported to and imported from XML. Has support for equality, comparison and arithmetic operators.
    /// \version (1.0)
    /// </summary>
    public class FAVariable : FAImportExport
    {
        #region Variables

        /// <summary>
        /// The name is also what ToString, the implicit string conversion and GetHashCode return.
        /// </summary>
        private string sName;
        /// <summary>
        /// Dates are stored as year_month_day and times as hour:minute:second, with no zero
        /// padding, for example "1_1_1" and "1:1:1".
        /// </summary>
        private string sValue;
        /// <summary>
        /// Decides how the text is normalised, parsed, compared and combined by the operators.
        /// </summary>
        private FAVariableType eType;

        #endregion Variables

        #region Constructors
        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, string value, FAVariableType type)
        {
            this.setName(name);
            this.setValue(value);
            this.setType(type);
            // adjustValue switches on the stored type, so it must run after setType. With INT, a
            // value of "3.7" is truncated and stored as "3".
            this.adjustValue();
        }



        #region Unspecified Type Constructors

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, string value)
        {
            this.setName(name);
            this.setValue(value);
            // Defaults to STRING, which adjustValue leaves untouched.
            this.setType(FAVariableType.STRING);
            this.adjustValue();
        }
        #endregion



        #region Specified Type Constructors

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, Enum value, FAVariableType type)
        {
            this.setName(name);
            // The enum's text is stored under whatever type the caller passes. For DUPLEX, SCALE,
            // ARCHIVE and DAYOFWEEK, adjustValue then lower-cases it.
            this.setValue(FATypeConversionFunctions.enumValueNameToString(value));
            this.setType(type);
            this.adjustValue();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, DateTime value, FAVariableType type)
        {
            this.setName(name);
            // Only DATE and TIME are accepted. Any other type throws
            // FAError_UnimplementedInheretedFunction after the name is set but before the type is
            // set.
            switch (type)
            {
                case FAVariableType.DATE:
                    this.setValue(getDateString(value));
                    break;
                case FAVariableType.TIME:
                    this.setValue(getTimeString(value));
                    break;
                default:
                    throw new FAError_UnimplementedInheretedFunction();
            }
            this.setType(type);
            this.adjustValue();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, int value)
        {
            this.setName(name);
            // Stored with int.ToString. The text has no ".", so adjustValue leaves it as it is.
            this.setValue(value.ToString());
            this.setType(FAVariableType.INT);
            this.adjustValue();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, Int64 value)
        {
            this.setName(name);
            // Same as the int constructor, but tagged LONGINT and read back through Int64.Parse.
            this.setValue(value.ToString());
            this.setType(FAVariableType.LONGINT);
            this.adjustValue();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, DayOfWeek value)
        {
            this.setName(name);
            // adjustValue lower-cases the day's text, and getValueAsDay converts it back through
            // stringValueToEnum.
            this.setValue(FATypeConversionFunctions.enumValueNameToString(value));
            this.setType(FAVariableType.DAYOFWEEK);
            this.adjustValue();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, Duplex value)
        {
            this.setName(name);
            // Lower-cased by adjustValue, which matches the lower-case names getValueAsDuplex
            // looks for.
            this.setValue(FATypeConversionFunctions.enumValueNameToString(value));
            this.setType(FAVariableType.DUPLEX);
            this.adjustValue();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, FAOrientation value)
        {
            this.setName(name);
            // ORIENTATION is not lower-cased by adjustValue, but getValueAsOrientation lower-cases
            // the text before matching.
            this.setValue(FATypeConversionFunctions.enumValueNameToString(value));
            this.setType(FAVariableType.ORIENTATION);
            this.adjustValue();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, FAScaling value)
        {
            this.setName(name);
            this.setValue(FATypeConversionFunctions.enumValueNameToString(value));
            this.setType(FAVariableType.SCALE);
            this.adjustValue();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, FAArchive value)
        {
            this.setName(name);
            // Lower-cased by adjustValue. getValueAsArchive returns ZIP for any text.
            this.setValue(FATypeConversionFunctions.enumValueNameToString(value));
            this.setType(FAVariableType.ARCHIVE);
            this.adjustValue();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, FAAction value)
        {
            this.setName(name);
            // ACTION text is not lower-cased and is read back through stringValueToEnum.
            this.setValue(FATypeConversionFunctions.enumValueNameToString(value));
            this.setType(FAVariableType.ACTION);
            this.adjustValue();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string name, bool value)
        {
            this.setName(name);
            // bool.ToString gives "True" or "False", which Boolean.Parse in getValueAsBool reads
            // back.
            this.setValue(value.ToString());
            this.setType(FAVariableType.BOOL);
            this.adjustValue();
        }
        #endregion



        #region Copy Constructors

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(XElement e)
        {
            // Delegates to importFromXML, so the value is taken as written and never passes
            // through adjustValue.
            importFromXML(e);
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(FAVariable v)
        {
            // Copies the three fields as stored, without running adjustValue again.
            if (v != null)
            {
                this.setName(v.getName());
                this.setType(v.getType());
                this.setValue(v.getValue());
            }
            else
            {
                // A null source gives an empty name and value. The type comes from passing null to
                // stringValueToEnum.
                this.setName("");
                this.setValue("");
                this.setType((string)null);
            }
        }
        #endregion
        #endregion





        #region Simplification--don't want to use
        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariable(string sName, FAVariableType vType)
        {
            // Each type gets a fixed starting value: BOOL "False", INT and LONGINT "0", DATE
            // "1_1_1", TIME "1:1:1", STRING and unlisted types "".
            this.setName(sName);
            switch (vType)
            {
                case FAVariableType.BOOL:
                    this.setValue(false, vType);
                    break;
                case FAVariableType.ACTION:
                    this.setValue(FAAction.IGNORE, vType);
                    break;
                case FAVariableType.DATE:
                case FAVariableType.TIME:
                    this.setValue(new DateTime(1, 1, 1, 1, 1, 1), vType);
                    break;
                case FAVariableType.DUPLEX:
                    this.setValue(Duplex.Default, vType);
                    break;
                case FAVariableType.DAYOFWEEK:
                    this.setValue(DayOfWeek.Friday, vType);
                    break;
                case FAVariableType.INT:
                case FAVariableType.LONGINT:
                    this.setValue(0, vType);
                    break;
                case FAVariableType.STRING:
                    this.setValue<string>("", vType);
                    break;
                case FAVariableType.SCALE:
                    this.setValue(FAScaling.SCALE_NONE, vType);
                    break;
                case FAVariableType.ORIENTATION:
                    this.setValue(FAOrientation.AUTO, vType);
                    break;
                case FAVariableType.ARCHIVE:
                    this.setValue(FAArchive.ZIP, vType);
                    break;
                default:
                    this.setValue<string>("", vType);
                    break;
            }
            // setValue<T> ran adjustValue while eType still held its default, so the type is set
            // here and adjustValue runs again.
            this.setType(vType);
            this.adjustValue();
        }

        #endregion









        #region Methodology
        
        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static string getDateString(DateTime value)
        {
            // Numbers are joined without zero padding, so year 1, month 1, day 1 gives "1_1_1".
            // getValueAsDate splits on the same underscore.
            return value.Year + "_" + value.Month + "_" + value.Day;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static string getTimeString(DateTime value)
        {
            // Times follow the same rule: 01:01:01 becomes "1:1:1", which getValueAsTime splits on
            // colons.
            return value.Hour + ":" + value.Minute + ":" + value.Second;
        }

        /// <summary>
        /// Normalises the stored value for its type: enumeration-like values are lower-cased and decimal values of integer types are truncated.
        /// </summary>
        private void adjustValue()
        {
            switch (getType())
            {
                case FAVariableType.DUPLEX:
                case FAVariableType.SCALE:
                case FAVariableType.ARCHIVE:
                    this.setValue(this.getValue().ToLower());
                    break;
                case FAVariableType.DAYOFWEEK:
                    this.setValue(this.getValue().ToLower());
                    break;
                case FAVariableType.INT:
                case FAVariableType.LONGINT:
                    // Only text that holds "." is converted. The cast truncates toward zero, so
                    // "3.7" gives 3 and "-2.9" gives -2.
                    if (getValue().Contains("."))
                    {
                        if(this.getType() == FAVariableType.INT)
                            this.setValue((int)(float.Parse(getValue())), this.getType());
                        if(this.getType() == FAVariableType.LONGINT)
                            this.setValue((long)(double.Parse(getValue())), this.getType());
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion




        #region Misc. Functions

        /// <summary>
        /// Rethrows any parse failure with its original stack trace, and callers decide whether to
        /// catch it.
        /// </summary>
        private int parseInt32(string s)
        {
            try
            {
                return Int32.Parse(s);
            }
            catch (Exception ex)
            {
                string x = ex.StackTrace;
                throw;
            }
        }
        #endregion


        #region Setter/Getters
        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public string getName()
        {
            return this.sName;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public void setName(string name)
        {
            this.sName = name;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public string getValue()
        {
            return this.sValue;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public void setValue(string value)
        {
            this.sValue = value;
        }
        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public void setValue<T>(T sVal, FAVariableType vType)
        {
            // Converts a typed value into the text form for vType, then stores it. The final
            // adjustValue uses the stored eType, not vType, so the two may differ.
            string s = "";
            switch (vType)
            {
                case FAVariableType.BOOL:
                    // BOOL, DATE and TIME unbox sVal, so a T of any other type throws
                    // InvalidCastException.
                    s = ((bool)(object)sVal).ToString();
                    break;
                case FAVariableType.DATE:
                    DateTime dt = (DateTime)(object)sVal;
                    s = dt.Year + "_" + dt.Month + "_" + dt.Day;
                    break;
                case FAVariableType.TIME:
                    DateTime t = (DateTime)(object)sVal;
                    s = t.Hour + ":" + t.Minute + ":" + t.Second;
                    break;
                case FAVariableType.INT:
                    // INT and LONGINT go through text and back, which checks and normalises the
                    // value: "+007" becomes "7". Text holding "." throws FormatException here.
                    s = parseInt32(sVal.ToString()).ToString();
                    break;
                case FAVariableType.LONGINT:
                    s = Int64.Parse(sVal.ToString()).ToString();
                    break;
                case FAVariableType.DAYOFWEEK:
                    // Enum.ToObject accepts the enum itself or its underlying integer, so 5 gives
                    // DayOfWeek.Friday.
                    DayOfWeek d = (DayOfWeek)System.Enum.ToObject(typeof(DayOfWeek), sVal);
                    s = FATypeConversionFunctions.enumValueNameToString(d);
                    break;
                case FAVariableType.SCALE:
                    FAScaling fScale = (FAScaling)System.Enum.ToObject(typeof(FAScaling), sVal);
                    s = FATypeConversionFunctions.enumValueNameToString(fScale);
                    break;
                case FAVariableType.ORIENTATION:
                    FAOrientation fOrientation = (FAOrientation)System.Enum.ToObject(typeof(FAOrientation), sVal);
                    s = FATypeConversionFunctions.enumValueNameToString(fOrientation);
                    break;
                case FAVariableType.ARCHIVE:
                    FAArchive fArchive = (FAArchive)System.Enum.ToObject(typeof(FAArchive), sVal);
                    s = FATypeConversionFunctions.enumValueNameToString(fArchive);
                    break;
                case FAVariableType.ACTION:
                    FAAction fAction = (FAAction)System.Enum.ToObject(typeof(FAAction), sVal);
                    s = FATypeConversionFunctions.enumValueNameToString(fAction);
                    break;
                case FAVariableType.DUPLEX:
                    Duplex duplex = (Duplex)System.Enum.ToObject(typeof(Duplex), sVal);
                    s = FATypeConversionFunctions.enumValueNameToString(duplex);
                    break;
                default:
                    // STRING and any type without a case store sVal.ToString().
                    s = sVal.ToString();
                    break;
            }
            this.setValue(s);
            this.adjustValue();
        }


        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public int getValueAsInt()
        {
            // Text that cannot be parsed yields Int32.MinValue instead of an exception. Two INT
            // variables with bad text therefore compare equal, and MinValue feeds into the
            // arithmetic.
            try
            {
                return parseInt32(this.getValue());
            }
            catch
            {
                return Int32.MinValue;
            }
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public Int64 getValueAsLongInt()
        {
            try
            {
                // Text that cannot be parsed yields Int64.MinValue, the same sentinel rule as
                // getValueAsInt.
                return Int64.Parse(this.getValue());
            }
            catch
            {
                return Int64.MinValue;
            }
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public DateTime getValueAsDate()
        {
            // The time of day is taken from the current clock.
            return this.getValueAsDate(System.DateTime.Now);
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public DateTime getValueAsDate(System.DateTime dtDefaultTime)
        {
            // Expects at least three underscore-separated integers. Fewer parts throw
            // IndexOutOfRangeException, and an impossible date such as month 13 throws from the
            // DateTime constructor.
            string[] dateArray = this.getValue().Split('_');
            if (dateArray.Length == 0)
                return System.DateTime.Now;

            // Hour, minute and second come from the argument. The ordering operators pass
            // DateTime(1), so only the parsed date decides.
            DateTime dt = new DateTime(parseInt32(dateArray[0]), parseInt32(dateArray[1]), parseInt32(dateArray[2]), dtDefaultTime.Hour, dtDefaultTime.Minute, dtDefaultTime.Second);

            return dt;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public DateTime getValueAsTime()
        {
            return this.getValueAsTime(System.DateTime.Now);
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public DateTime getValueAsTime(System.DateTime dtDefaultDate)
        {
            // Parts missing from the end default to "0", so "5" reads as 05:00:00 and "5:30" as
            // 05:30:00. More than three parts throws IndexOutOfRangeException.
            string[] tmp = { "0", "0", "0" };

            string[] dateArray = this.getValue().Split(':');
            for (int i = 0; i < dateArray.Length; i++)
                tmp[i] = dateArray[i];

            if (tmp.Length == 0)
                return System.DateTime.Now;

            // The calendar date comes from the argument, and the parsed parts must be valid clock
            // values or the constructor throws.
            DateTime dt = new DateTime(dtDefaultDate.Year, dtDefaultDate.Month, dtDefaultDate.Day, parseInt32(tmp[0]), parseInt32(tmp[1]), parseInt32(tmp[2]));

            return dt;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAOrientation getValueAsOrientation()
        {
            // The match ignores case, and unmatched text falls back to AUTO rather than throwing.
            switch (this.getValue().ToLower())
            {
                case "auto":
                case "default":
                    return FAOrientation.AUTO;
                case "force_landscape":
                    return FAOrientation.FORCE_LANDSCAPE;
                case "force_portrait":
                    return FAOrientation.FORCE_PORTRAIT;
            }
            return FAOrientation.AUTO;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAScaling getValueAsScale()
        {
            // The match ignores case, and unmatched text gives SCALE_NONE.
            switch (this.getValue().ToLower())
            {
                case "scale_none":
                case "default":
                    return FAScaling.SCALE_NONE;
                case "scale_preserve_ratio":
                    return FAScaling.SCALE_PRESERVE_RATIO;
                case "scale_stretch":
                    return FAScaling.SCALE_STRETCH;
            }
            return FAScaling.SCALE_NONE;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAAction getValueAsAction()
        {
            // Conversion and the handling of unknown text are left to stringValueToEnum.
            return (FAAction)FATypeConversionFunctions.stringValueToEnum(this.getValue(), typeof(FAAction));
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAArchive getValueAsArchive()
        {
            // Every text, known or not, maps to ZIP.
            switch (this.getValue().ToLower())
            {
                case "zip":
                default:
                    return FAArchive.ZIP;
            }
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public Duplex getValueAsDuplex()
        {
            // The match ignores case, and unmatched text gives Default.
            switch (this.getValue().ToLower())
            {
                case "default":
                    return Duplex.Default;
                case "horizontal":
                    return Duplex.Horizontal;
                case "vertical":
                    return Duplex.Vertical;
                case "simplex":
                    return Duplex.Simplex;
            }
            return Duplex.Default;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public DayOfWeek getValueAsDay()
        {
            return (DayOfWeek)FATypeConversionFunctions.stringValueToEnum(this.getValue(), typeof(DayOfWeek));
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public bool getValueAsBool()
        {
            // Boolean.Parse accepts "true" or "false" in any case and throws FormatException on
            // anything else.
            return Boolean.Parse(this.getValue());
        }
        #endregion





        #region Operators

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static bool operator ==(FAVariable v1, FAVariable v2)
        {
            // Casting to object compares references, which avoids calling this operator
            // recursively. Two nulls are equal; a single null is not.
            if ((object)v1 == null && (object)v2 == null)
                return true;
            if ((object)v1 == null || (object)v2 == null)
                return false;
            // Variables of different types are never equal, even when their text is the same.
            if (v1.getType() != v2.getType())
                return false;
            switch (v1.getType())
            {
                case FAVariableType.BOOL:
                    return (v1.getValueAsBool() == v2.getValueAsBool());
                case FAVariableType.INT:
                    return (v1.getValueAsInt() == v2.getValueAsInt());
                case FAVariableType.LONGINT:
                    return (v1.getValueAsLongInt() == v2.getValueAsLongInt());
                case FAVariableType.ACTION:
                    return (v1.getValueAsAction() == v2.getValueAsAction());
                case FAVariableType.DATE:
                    DateTime hold = v1.getValueAsDate();
                    // DATE and TIME compare culture-formatted short strings. Time of day is
                    // ignored for dates, and for times any part the short time pattern leaves out
                    // is ignored.
                    return (hold.ToShortDateString() == v2.getValueAsDate().ToShortDateString());
                case FAVariableType.DAYOFWEEK:
                    return (v1.getValueAsDay() == v2.getValueAsDay());
                case FAVariableType.DUPLEX:
                    return (v1.getValueAsDuplex() == v2.getValueAsDuplex());
                case FAVariableType.SCALE:
                    return (v1.getValueAsScale() == v2.getValueAsScale());
                case FAVariableType.TIME:
                    DateTime hold2 = v1.getValueAsTime();
                    return (hold2.ToShortTimeString() == v2.getValueAsTime().ToShortTimeString());
                case FAVariableType.STRING:
                    // String.CompareTo is culture-sensitive, so this can disagree with ordinal
                    // equality.
                    return (v1.getValue().CompareTo(v2.getValue()) == 0);
                default:
                    // The remaining types, ORIENTATION and ARCHIVE among them, compare raw text
                    // exactly. "AUTO" and "auto" are unequal here, although both parse to AUTO.
                    return (v1.getValue() == v2.getValue());
            }
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static bool operator <(FAVariable v1, FAVariable v2)
        {
            // There is no null check, so a null operand throws NullReferenceException. Different
            // types give false, so mixed operands are neither less nor greater.
            if (v1.getType() != v2.getType())
                return false;
            switch (v1.getType())
            {
                case FAVariableType.BOOL:
                    // false sorts below true.
                    return (!v1.getValueAsBool() && v2.getValueAsBool());
                case FAVariableType.LONGINT:
                    return (v1.getValueAsLongInt() < v2.getValueAsLongInt());
                case FAVariableType.INT:
                    return (v1.getValueAsInt() < v2.getValueAsInt());
                case FAVariableType.ACTION:
                    return ((int)v1.getValueAsAction() < (int)v2.getValueAsAction());
                case FAVariableType.TIME:
                    // DateTime(1) is one tick after the minimum and gives a fixed date, so only
                    // the parsed time is compared. The DATE case fixes the time of day the same
                    // way.
                    DateTime ttemp1 = v1.getValueAsTime(new DateTime(1));
                    DateTime ttemp2 = v2.getValueAsTime(new DateTime(1));
                    return (ttemp1 < ttemp2);
                case FAVariableType.DATE:
                    DateTime dtemp1 = v1.getValueAsDate(new DateTime(1));
                    DateTime dtemp2 = v2.getValueAsDate(new DateTime(1));
                    return (dtemp1 < dtemp2);
                case FAVariableType.DAYOFWEEK:
                    // Enumerations are ordered by their underlying integer values, not by name.
                    return ((int)v1.getValueAsDay() < (int)v2.getValueAsDay());
                case FAVariableType.DUPLEX:
                    return ((int)v1.getValueAsDuplex() < (int)v2.getValueAsDuplex());
                case FAVariableType.SCALE:
                    return ((int)v1.getValueAsScale() < (int)v2.getValueAsScale());
                case FAVariableType.STRING:
                    return (v1.getValue().CompareTo(v2.getValue()) < 0);
                default:
                    // The remaining types are ordered by text length alone, so "abcd" is greater
                    // than "zzz".
                    return (v1.getValue().Length < v2.getValue().Length);
            }
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static bool operator >(FAVariable v1, FAVariable v2)
        {
            // Mirrors operator <, with the same null and mixed-type behaviour.
            if (v1.getType() != v2.getType())
                return false;
            switch (v1.getType())
            {
                case FAVariableType.BOOL:
                    return (v1.getValueAsBool() && !v2.getValueAsBool());
                case FAVariableType.LONGINT:
                    return (v1.getValueAsLongInt() > v2.getValueAsLongInt());
                case FAVariableType.INT:
                    return (v1.getValueAsInt() > v2.getValueAsInt());
                case FAVariableType.ACTION:
                    return ((int)v1.getValueAsAction() > (int)v2.getValueAsAction());
                case FAVariableType.TIME:
                    DateTime ttemp1 = v1.getValueAsTime(new DateTime(1));
                    DateTime ttemp2 = v2.getValueAsTime(new DateTime(1));
                    return (ttemp1 > ttemp2);
                case FAVariableType.DATE:
                    DateTime dtemp1 = v1.getValueAsDate(new DateTime(1));
                    DateTime dtemp2 = v2.getValueAsDate(new DateTime(1));
                    return (dtemp1 > dtemp2);
                case FAVariableType.DAYOFWEEK:
                    return ((int)v1.getValueAsDay() > (int)v2.getValueAsDay());
                case FAVariableType.DUPLEX:
                    return ((int)v1.getValueAsDuplex() > (int)v2.getValueAsDuplex());
                case FAVariableType.SCALE:
                    return ((int)v1.getValueAsScale() > (int)v2.getValueAsScale());
                case FAVariableType.STRING:
                    return (v1.getValue().CompareTo(v2.getValue()) > 0);
                default:
                    return (v1.getValue().Length > v2.getValue().Length);
            }
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static bool operator !=(FAVariable v1, FAVariable v2)
        {
            // Mirrors operator == case by case, including the culture-dependent DATE, TIME and
            // STRING comparisons.
            if ((object)v1 == null && (object)v2 == null)
                return false;
            if ((object)v1 == null || (object)v2 == null)
                return true;
            if (v1.getType() != v2.getType())
                return true;

            switch (v1.getType())
            {
                case FAVariableType.BOOL:
                    return !(v1.getValueAsBool() == v2.getValueAsBool());
                case FAVariableType.LONGINT:
                    return !(v1.getValueAsLongInt() == v2.getValueAsLongInt());
                case FAVariableType.INT:
                    return !(v1.getValueAsInt() == v2.getValueAsInt());
                case FAVariableType.ACTION:
                    return !(v1.getValueAsAction() == v2.getValueAsAction());
                case FAVariableType.DATE:
                    DateTime hold = v1.getValueAsDate();
                    return (hold.ToShortDateString() != v2.getValueAsDate().ToShortDateString());
                case FAVariableType.TIME:
                    DateTime hold2 = v1.getValueAsTime();
                    return (hold2.ToShortTimeString() != v2.getValueAsTime().ToShortTimeString());
                case FAVariableType.DAYOFWEEK:
                    return !(v1.getValueAsDay() == v2.getValueAsDay());
                case FAVariableType.DUPLEX:
                    return !(v1.getValueAsDuplex() == v2.getValueAsDuplex());
                case FAVariableType.SCALE:
                    return !(v1.getValueAsScale() == v2.getValueAsScale());
                case FAVariableType.STRING:
                    return !(v1.getValue().CompareTo(v2.getValue()) == 0);
                default:
                    return (v1.getValue() != v2.getValue());
            }
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static bool operator >=(FAVariable v1, FAVariable v2)
        {
            // Different types make both parts false, so >= is false for mixed types. A null v1 or
            // v2 throws in > before == is reached.
            return ((v1 > v2) || (v1 == v2));
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static bool operator <=(FAVariable v1, FAVariable v2)
        {
            // Follows the same rules as >=, using < in place of >.
            return ((v1 < v2) || (v1 == v2));
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static FAVariable operator -(FAVariable v1, FAVariable v2)
        {
            // Every arithmetic operator works on a copy of v1 and returns it, so a + b leaves a as
            // it is. Types without a case are returned unchanged.
            try
            {
                v1 = new FAVariable(v1);
                switch (v1.getType())
                {
                    case FAVariableType.INT:
                        // An operand that cannot be parsed enters the result as Int32.MinValue,
                        // through getValueAsInt.
                        int it1 = v1.getValueAsInt(), it2 = v2.getValueAsInt();
                        v1.setValue(it1 - it2, FAVariableType.INT);
                        break;
                    case FAVariableType.LONGINT:
                        long lit1 = v1.getValueAsLongInt(), lit2 = v2.getValueAsLongInt();
                        // If storing the difference throws, the result is set to "0".
                        try { v1.setValue(lit1 - lit2, FAVariableType.LONGINT); } catch { v1.setValue((uint)0, FAVariableType.LONGINT); }
                        break;
                    case FAVariableType.DATE:
                        DateTime dt1 = v1.getValueAsDate(new DateTime(1)), dt2 = v2.getValueAsDate(new DateTime(1));
                        // The difference is a span, kept as that long after 0001-01-01. A later
                        // v2 throws and is wrapped in the outer catch.
                        DateTime dtFinal = DateTime.MinValue + (dt1 - dt2);
                        v1.setValue(dtFinal, FAVariableType.DATE);
                        break;
                    case FAVariableType.TIME:
                        DateTime dtt1 = v1.getValueAsTime(new DateTime(1)), dtt2 = v2.getValueAsTime(new DateTime(1));
                        // The per-field differences are added to midnight of 0001-01-01, so 5:0:0
                        // minus 1:30:0 gives 3:30:0. A negative total would go below
                        // DateTime.MinValue, which throws and is wrapped by the outer catch.
                        DateTime dttFinal = new DateTime(1, 1, 1).AddHours(dtt1.Hour - dtt2.Hour).AddMinutes(dtt1.Minute - dtt2.Minute).AddSeconds(dtt1.Second - dtt2.Second);
                        v1.setValue(dttFinal, FAVariableType.TIME);
                        break;
                    case FAVariableType.STRING:
                    case FAVariableType.ARCHIVE:
                        string st1 = v1.getValue(), st2 = v2.getValue();
                        // Removes only the last occurrence, so "abcabc" minus "bc" gives "abca".
                        // Text that is not found leaves v1 unchanged.
                        if (st1.Contains(st2))
                            v1.setValue(st1.Remove(st1.LastIndexOf(st2), st2.Length));
                        break;
                }
                return v1;
            }
            catch (Exception e)
            {
                // Any failure, including a null v2, surfaces as FAError_ParamCannotBeEmpty
                // wrapping the original exception.
                throw new FAError_ParamCannotBeEmpty(e);
            }
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static FAVariable operator +(FAVariable v1, FAVariable v2)
        {
            try
            {
                v1 = new FAVariable(v1);
                switch (v1.getType())
                {
                    case FAVariableType.INT:
                        int it1 = v1.getValueAsInt(), it2 = v2.getValueAsInt();
                        v1.setValue(it1 + it2, FAVariableType.INT);
                        break;
                    case FAVariableType.LONGINT:
                        long lit1 = v1.getValueAsLongInt(), lit2 = v2.getValueAsLongInt();
                        // Uses the same fallback to "0" as subtraction.
                        try { v1.setValue(lit1 + lit2, FAVariableType.LONGINT); } catch { v1.setValue((uint)0, FAVariableType.LONGINT); }
                        break;
                    case FAVariableType.DATE:
                        DateTime dt1 = v1.getValueAsDate(new DateTime(1)), dt2 = v2.getValueAsDate(new DateTime(1));
                        // Adds field by field; month or day totals past their range carry over. For
                        // example a month of 7 plus a month of 8 gives March of the next year.
                        DateTime dtFinal = new DateTime((dt1.Year + dt2.Year), 1, 1).AddMonths(dt1.Month + dt2.Month - 1).AddDays(dt1.Day + dt2.Day - 1);
                        v1.setValue(dtFinal, FAVariableType.DATE);
                        break;
                    case FAVariableType.TIME:
                        DateTime dtt1 = v1.getValueAsTime(new DateTime(1)), dtt2 = v2.getValueAsTime(new DateTime(1));
                        // The sum is built on a day counter, and only the time of day is stored,
                        // so overflow past midnight is dropped: 23:0:0 plus 2:0:0 is stored as
                        // "1:0:0".
                        DateTime dttFinal = new DateTime(1, 1, 1).AddHours(dtt1.Hour + dtt2.Hour).AddMinutes(dtt1.Minute + dtt2.Minute).AddSeconds(dtt1.Second + dtt2.Second);
                        v1.setValue(dttFinal, FAVariableType.TIME);
                        break;
                    case FAVariableType.STRING:
                    case FAVariableType.ARCHIVE:
                        string st1 = v1.getValue(), st2 = v2.getValue();
                        // STRING and ARCHIVE concatenate, with v1's text first.
                        v1.setValue(st1 + st2);
                        break;
                }
                return v1;
            }
            catch (Exception e)
            {
                throw new FAError_ParamCannotBeEmpty(e);
            }
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static FAVariable operator *(FAVariable v1, FAVariable v2)
        {
            try
            {
                v1 = new FAVariable(v1);
                switch (v1.getType())
                {
                    case FAVariableType.INT:
                        int it1 = v1.getValueAsInt(), it2 = v2.getValueAsInt();
                        // The product is computed as a long so overflow can be detected. A result
                        // outside the open range between Int32.MinValue and Int32.MaxValue leaves
                        // v1 unchanged; for example, 50000 * 50000 = 2,500,000,000 is not stored.
                        long result = (long)it1 * it2;
                        if (result < Int32.MaxValue && result > Int32.MinValue)
                            v1.setValue((Int32)result, FAVariableType.INT);
                        break;
                    case FAVariableType.LONGINT:
                        long lit1 = v1.getValueAsLongInt(), lit2 = v2.getValueAsLongInt();
                        // A failure while storing is swallowed, and v1 keeps its value.
                        try { v1.setValue(lit1 * lit2, FAVariableType.LONGINT); } catch { }
                        break;
                }
                return v1;
            }
            catch (Exception e)
            {
                throw new FAError_ParamCannotBeEmpty(e);
            }
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static FAVariable operator /(FAVariable v1, FAVariable v2)
        {
            try
            {
                v1 = new FAVariable(v1);
                switch (v1.getType())
                {
                    case FAVariableType.INT:
                        int it1 = v1.getValueAsInt(), it2 = v2.getValueAsInt();
                        // Integer division truncates toward zero, so 7 / 2 gives "3". Division by
                        // zero is caught, and v1 keeps its value.
                        try { v1.setValue((it1 / it2).ToString()); } catch { }
                        break;
                    case FAVariableType.LONGINT:
                        long lit1 = v1.getValueAsLongInt(), lit2 = v2.getValueAsLongInt();
                        try { v1.setValue((lit1 / lit2).ToString()); } catch { }
                        break;
                }
                return v1;
            }
            catch (Exception e)
            {
                throw new FAError_ParamCannotBeEmpty(e);
            }
        }
        #endregion





        #region Operations

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public FAVariableType getType()
        {
            return this.eType;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public void setType(FAVariableType type)
        {
            this.eType = type;
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public void setType(string sTypeName)
        {
            // Used by importFromXML and by the null copy case. Turning the name into a type is
            // left to stringValueToEnum.
            this.eType = (FAVariableType)FATypeConversionFunctions.stringValueToEnum(sTypeName, typeof(FAVariableType));
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public string getTypeAsString()
        {
            // Gives the enum member name, the same text that exportToXML writes and
            // setType(string) reads back.
            return this.getType().ToString();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static string getTypeAsString(FAVariableType t)
        {
            return t.ToString();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public override string ToString()
        {
            // Returns the name, not the value, so string concatenation and the implicit conversion
            // below yield the name.
            return this.getName();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public static implicit operator String(FAVariable f)
        {
            // A null f throws NullReferenceException.
            return f.ToString();
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public bool Equals(FAVariable obj)
        {
            // Unlike operator ==, this needs the same type, name and exact text. INT variables
            // holding "7" and "07" are == but not Equals. A null obj throws.
            return (this.getType().Equals(obj.getType()) && ToString().Equals(obj.ToString()) && getValue().Equals(obj.getValue()));
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public override bool Equals(object obj)
        {
            // Casts first, so an object of any other type throws InvalidCastException.
            return Equals((FAVariable)obj);
        }

        /// <summary>
        /// \since Version 1.0
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes the name alone. This stays consistent with Equals, since objects that are
            // Equals share a name.
            return this.getName().GetHashCode();
        }
        #endregion






        #region FAImportExport Methods

        #region IFAImport
        /// <summary>
        /// Reads three children whose names are lower-cased language texts. The value is stored as
        /// written, and a missing child makes .Value throw NullReferenceException.
        /// </summary>
        public void importFromXML(XElement e)
        {
            this.setName(e.Element(Languages.getTextLower(LANG.func_noun_name)).Value);
            this.setValue(e.Element(Languages.getTextLower(LANG.func_noun_value)).Value);
            this.setType(e.Element(Languages.getTextLower(LANG.func_noun_type)).Value);
        }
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
        #endregion

        #region OExportXML
        /// <summary>
        /// Writes the same three lower-cased child names that importFromXML reads, with the value
        /// as stored and the type as its enum name.
        /// </summary>
        public XElement exportToXML()
        {
            return new XElement(Languages.getTextLower(LANG.func_noun_variable),
                new XElement(Languages.getTextLower(LANG.func_noun_name), getName()),
                new XElement(Languages.getTextLower(LANG.func_noun_value), getValue()),
                new XElement(Languages.getTextLower(LANG.func_noun_type), getTypeAsString())
            );
        }
        #endregion

        #endregion
    }
}
