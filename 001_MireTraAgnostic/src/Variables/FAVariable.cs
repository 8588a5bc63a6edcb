/*
 * Holds a named variable whose value is always stored as text, with a FAVariableType tag that
 * decides how that text is written, normalised, parsed, compared and combined. Typed constructors
 * and setValue<T> turn inputs into a fixed text form: dates as Year_Month_Day, times as
 * Hour:Minute:Second, and enums through FATypeConversionFunctions. adjustValue then lowercases
 * enum text and truncates decimal numbers, and the getValueAs* readers parse the text back. The
 * comparison operators treat variables of different types as neither equal nor ordered. The
 * arithmetic operators work on a copy of the left operand and wrap any failure in
 * FAError_ParamCannotBeEmpty. importFromXML and exportToXML map the three fields to child elements
 * whose names come from Languages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Drawing.Printing;
using System.Xml.Linq;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.ImportExport;
using MireTra.Agnostic.Error;

namespace MireTra.Agnostic.Variables
{
    /// <summary>
    /// Implements FAImportExport, but only importFromXML and exportToXML do real work here; the
    /// cached-XML members throw.
    /// </summary>
    public class FAVariable : FAImportExport
    {
        /**
         * Member data
         */
        private string sName;           private string sValue;      
        /// <summary>
        /// eType picks the branch used to parse, normalise and compare sValue. sName feeds
        /// ToString, Equals and the hash code, but not == or the ordering operators.
        /// </summary>
        private FAVariableType eType;

        /**
         * Constructors and Copy Constructors
         */
        public FAVariable(string name, string value, FAVariableType type)
        {  setName(name);  setValue(value);  setType(type);  adjustValue();  }
        /// <summary>
        /// Each typed constructor sets the type before calling adjustValue, because adjustValue
        /// branches on getType(). These overloads store the raw text first and normalise it
        /// afterwards.
        /// </summary>
        public FAVariable(string name, string value)
        {  setName(name);  setValue(value);  setType(FAVariableType.STRING);  adjustValue();  }
        /// <summary>
        /// Any enum is stored by its value name, whatever type tag is passed with it.
        /// </summary>
        public FAVariable(string name, Enum value, FAVariableType type) 
        {  setName(name); setValue(FATypeConversionFunctions.enumValueNameToString(value)); setType(type); adjustValue();  }
        /// <summary>
        /// Fields are not zero-padded, so a time of 9:05:03 is stored as "9:5:3".
        /// </summary>
        public FAVariable(string name, DateTime value, FAVariableType type)
        {  setName(name);
            switch (type) {
                case FAVariableType.DATE:
                    setValue(getDateString(value)); break;
                case FAVariableType.TIME:
                    setValue(getTimeString(value)); break;
                // Only DATE and TIME have a text form for a DateTime; any other type throws.
                default: throw new FAError_UnimplementedInheretedFunction();
            }
            setType(type);  adjustValue(); }
        public FAVariable(string name, int value)
        {  setName(name); setValue(value.ToString()); setType(FAVariableType.INT); adjustValue();  }
        public FAVariable(string name, long value)
        {  setName(name); setValue(value.ToString()); setType(FAVariableType.LONGINT);  adjustValue();  }
        public FAVariable(string name, Duplex value)
        {  setName(name);  setValue(FATypeConversionFunctions.enumValueNameToString(value));  setType(FAVariableType.DUPLEX);  adjustValue();  }
        public FAVariable(string name, DayOfWeek value)
        {  setName(name);  setValue(FATypeConversionFunctions.enumValueNameToString(value));  setType(FAVariableType.DAYOFWEEK);  adjustValue();  }
        public FAVariable(string name, FAScaling value)
        {  setName(name);  setValue(FATypeConversionFunctions.enumValueNameToString(value));  setType(FAVariableType.SCALE);  adjustValue();  }
        public FAVariable(string name, FAArchive value)
        {  setName(name);  setValue(FATypeConversionFunctions.enumValueNameToString(value));  setType(FAVariableType.ARCHIVE);  adjustValue();  }
        public FAVariable(string name, FAAction value)
        {  setName(name);  setValue(FATypeConversionFunctions.enumValueNameToString(value));  setType(FAVariableType.ACTION); adjustValue();  }
        /// <summary>
        /// bool.ToString writes "True" or "False", which getValueAsBool reads back.
        /// </summary>
        public FAVariable(string name, bool value)
        {  setName(name);  setValue(value.ToString());  setType(FAVariableType.BOOL);  adjustValue(); }
        /// <summary>
        /// Importing stores name, value and type as read, without adjustValue.
        /// </summary>
        public FAVariable(XElement e)
        { importFromXML(e); }
        /// <summary>
        /// Copies the stored text and type as they are, with no normalising. A null source gives an
        /// empty name and value and passes a null type name to the string overload of setType.
        /// </summary>
        public FAVariable(FAVariable v)
        {
            if (v != null) {
                setName(v.getName());
                setType(v.getType());
                setValue(v.getValue()); }
            else {
                setName("");
                setValue("");
                setType((string)null);
            }
        }
        /// <summary>
        /// Gives each type a parseable starting value: false, "1_1_1" or "1:1:1", Duplex.Default,
        /// Friday, 0, SCALE_NONE, ZIP, IGNORE, or "" for STRING and unknown types.
        /// </summary>
        public FAVariable(string sName, FAVariableType vType)
        { 
            setName(sName);
            switch (vType) {
                case FAVariableType.BOOL: setValue<bool>(false, vType);  break;
                case FAVariableType.DATE:
                case FAVariableType.TIME: setValue<DateTime>(new DateTime(1,1,1,1,1,1), vType);  break;
                case FAVariableType.DUPLEX: setValue<Duplex>(Duplex.Default, vType); break;
                case FAVariableType.DAYOFWEEK: setValue<DayOfWeek>(DayOfWeek.Friday, vType); break;
                case FAVariableType.INT:
                // An int 0 passed with LONGINT goes through the Int64.Parse branch of setValue<T>
                // and is stored as "0".
                case FAVariableType.LONGINT: setValue<int>(0, vType);  break;
                case FAVariableType.SCALE: setValue<FAScaling>(FAScaling.SCALE_NONE, vType);  break;
                case FAVariableType.ARCHIVE: setValue<FAArchive>(FAArchive.ZIP, vType);  break;
                case FAVariableType.ACTION: setValue<FAAction>(FAAction.IGNORE, vType);  break;
                case FAVariableType.STRING:
                default: setValue<string>("", vType);  break;
            }
            // setValue<T> already ran adjustValue, but against the type the object held before
            // this call, so it runs again once vType is set.
            setType(vType);  adjustValue();
        }
        /// <summary>
        /// Produces the same Year_Month_Day text that setValue&lt;T&gt; writes for DATE and that
        /// getValueAsDate splits on '_'.
        /// </summary>
        public static string getDateString(DateTime value)
        { return value.Year + "_" + value.Month + "_" + value.Day; }
        public static string getTimeString(DateTime value)
        { return value.Hour + ":" + value.Minute + ":" + value.Second; }

        /**
         * adjust the format of the string values to mirror the needed structure to typecast
         */
        private void adjustValue()
        {
            // Enum-backed values are lowercased so they match the lowercase cases in the
            // getValueAs* switches; ACTION values are not lowercased here. All types other than
            // the enum-backed, INT and LONGINT cases are left as stored.
            switch (getType()) {
                case FAVariableType.DUPLEX :
                case FAVariableType.SCALE :
                case FAVariableType.ARCHIVE : setValue(getValue().ToLower());  break;
                case FAVariableType.DAYOFWEEK: setValue(getValue().ToLower());  break;
                case FAVariableType.INT: 
                    // A value containing '.' is parsed as a float and truncated toward zero, so
                    // "3.7" becomes "3" and "-3.7" becomes "-3". The nested adjustValue call then
                    // finds no '.' and stops.
                    if (getValue().Contains("."))
                    setValue<int>(((int)(float.Parse(getValue()))), getType());  break;
                case FAVariableType.LONGINT:
                    // The LONGINT case does the same through double and long.
                    if (getValue().Contains("."))
                    setValue<Int64>(((long)(double.Parse(getValue()))), getType()); break;
                default: break;
            }
        }

        private int parseInt32(string s)
        {
            // A bare throw rethrows the original exception unchanged; getValueAsInt turns it into
            // int.MinValue.
            try { return int.Parse(s); }
            catch (Exception e) { 
                string m = e.StackTrace;
                throw;
            }
        }

        /**
         * Accessors and Mutators
         */
        public string getName()     { return sName;             }
        public void setName(string name) { sName = name;        }
        public string getValue()    { return sValue;            }
        /// <summary>
        /// Stores the text as given without adjustValue. The import, copy and division paths write
        /// through here and keep whatever form they pass.
        /// </summary>
        public void setValue(string value)   { sValue = value;  }
        /// <summary>
        /// Converts sVal to this type's text form using vType, but never sets the type. The
        /// adjustValue call at the end uses the type already on the object.
        /// </summary>
        public void setValue<T>(T sVal, FAVariableType vType)
        {
            // This local shadows the field; the field changes only at the setValue call after the
            // switch.
            string sValue = "";
            switch (vType) {
                // The (T)(object) casts unbox, so T must be exactly bool here, or DateTime for
                // DATE and TIME, or an InvalidCastException is thrown.
                case FAVariableType.BOOL: sValue = ((bool)(object)sVal).ToString();  break;
                case FAVariableType.DATE:
                    DateTime t0 = (DateTime)(object)sVal;
                    sValue = t0.Year + "_" + t0.Month + "_" + t0.Day;  break;
                case FAVariableType.TIME:
                    DateTime t1 = (DateTime)(object)sVal;
                    sValue = t1.Hour + ":" + t1.Minute + ":" + t1.Second;  break;
                case FAVariableType.INT:
                    // INT and LONGINT accept any T whose ToString gives integer text. A fraction
                    // or an out-of-range value throws from the parse.
                    sValue = (parseInt32(sVal.ToString())).ToString();  break;
                case FAVariableType.LONGINT:
                    sValue = (Int64.Parse(sVal.ToString())).ToString();  break;
                case FAVariableType.DAYOFWEEK:
                    // Enum.ToObject accepts an enum value or an integral number, so 5 gives
                    // DayOfWeek.Friday.
                    DayOfWeek day = (DayOfWeek)Enum.ToObject(typeof(DayOfWeek), sVal);
                    sValue = FATypeConversionFunctions.enumValueNameToString(day);  break;
                case FAVariableType.SCALE:
                    FAScaling scale = (FAScaling)Enum.ToObject(typeof(FAScaling), sVal);
                    sValue = FATypeConversionFunctions.enumValueNameToString(scale); break;
                case FAVariableType.ARCHIVE:
                    FAArchive archive = (FAArchive)Enum.ToObject(typeof(FAArchive), sVal);
                    sValue = FATypeConversionFunctions.enumValueNameToString(archive);  break;
                case FAVariableType.ACTION:
                    FAAction action = (FAAction)Enum.ToObject(typeof(FAAction), sVal);
                    sValue = FATypeConversionFunctions.enumValueNameToString(action);  break;
                case FAVariableType.DUPLEX:
                    Duplex duplex = (Duplex)Enum.ToObject(typeof(Duplex), sVal);
                    sValue = FATypeConversionFunctions.enumValueNameToString(duplex);  break;
                case FAVariableType.STRING :
                default: sValue = sVal.ToString();  break;
            }
            setValue(sValue);
            adjustValue();
        }
        public int getValueAsInt()
        {
            // A parse failure returns int.MinValue, so unparsable text reads the same as a stored
            // int.MinValue.
            try{ return parseInt32(getValue()); }
            catch { return int.MinValue; }
        }
        public long getValueAsLongInt()
        {
            // A failure likewise reads as long.MinValue.
            try { return long.Parse(getValue()); }
            catch { return long.MinValue; }
        }
        public DateTime getValueAsDate()
        { return getValueAsDate(DateTime.Now); }
        public DateTime getValueAsDate(DateTime dtDefaultTime)
        {
            // The text must have at least three numeric parts, year, month and day; fewer throw
            // IndexOutOfRangeException and non-numbers throw FormatException. The hour, minute and
            // second come from dtDefaultTime.
            string[] dateValues = getValue().Split('_');
            if (dateValues.Length == 0) return DateTime.Now;
            DateTime d = new DateTime(parseInt32(dateValues[0]), parseInt32(dateValues[1]), parseInt32(dateValues[2]), dtDefaultTime.Hour, dtDefaultTime.Minute, dtDefaultTime.Second);
            return d;
        }
        public DateTime getValueAsTime()
        { return getValueAsTime(DateTime.Now); }
        public DateTime getValueAsTime(DateTime dtDefaultDate)
        {
            // Missing segments stay "0", so "14" reads as 14:00:00 and "14:30" as 14:30:00. More
            // than three segments overflow the copy loop and throw.
            string[] allSegments = new string[] {"0","0","0"};
            string[] timeValues = getValue().Split(':');
            for(int i = 0; i < timeValues.Length; i++)
                allSegments[i] = timeValues[i];
            if (allSegments.Length == 0) return DateTime.Now;
            // Only the year, month and day are taken from dtDefaultDate.
            DateTime d = new DateTime(dtDefaultDate.Year, dtDefaultDate.Month, dtDefaultDate.Day, parseInt32(allSegments[0]), parseInt32(allSegments[1]), parseInt32(allSegments[2]));
            return d;
        }
        public FAScaling getValueAsScale()
        {
            // Matching ignores case; any unrecognised text reads as SCALE_NONE.
            switch (getValue().ToLower()) {
                case "scale_preserve_ratio" : return FAScaling.SCALE_PRESERVE_RATIO;
                case "scale_stretch" : return FAScaling.SCALE_STRETCH;
                case "scale_none" :
                case "default" :
                default : return FAScaling.SCALE_NONE;
            } 
        }
        public FAAction getValueAsAction()
        { return (FAAction)FATypeConversionFunctions.stringValueToEnum(getValue(), typeof(FAAction)); }
        public FAArchive getValueAsArchive()
        {
            // Every value, matched or not, reads as FAArchive.ZIP.
            switch (getValue().ToLower()) {
                case "zip" : return FAArchive.ZIP;
            }
            return FAArchive.ZIP;
        }
        public Duplex getValueAsDuplex()
        {
            // "duplex_short" or "horizontal" maps to Horizontal and "duplex_long" or "vertical" to
            // Vertical; anything else reads as Duplex.Default.
            switch (getValue().ToLower()) {
                case "duplex_short" : return Duplex.Horizontal;
                case "horizontal" : return Duplex.Horizontal;
                case "duplex_long"  : return Duplex.Vertical;
                case "vertical" : return Duplex.Vertical;
                // "simplex" is read as Duplex.Simplex.
                case "simplex": return Duplex.Simplex;
                case "default" : return Duplex.Default;
            }
            return Duplex.Default;
        }
        public DayOfWeek getValueAsDay()
        { return (DayOfWeek)FATypeConversionFunctions.stringValueToEnum(getValue(), typeof(DayOfWeek));  }
        /// <summary>
        /// bool.Parse ignores case and throws on any other text; the comparison operators let that
        /// exception through.
        /// </summary>
        public bool getValueAsBool()
        { return bool.Parse(getValue()); }
        /**
         *  Overloaded operators
         */
        public static bool operator ==(FAVariable v1, FAVariable v2)
        {
            // Casting to object keeps these null checks from calling this operator again.
            if ((object)v1 == null && (object)v2 == null) return true;
            if ((object)v1 == null || (object)v2 == null) return false;
            // The name is never compared, so two variables with different names but equal typed
            // values are ==.
            if (v1.getType() != v2.getType()) return false;
            switch (v1.getType())
            {
                case FAVariableType.BOOL: return v1.getValueAsBool() == v2.getValueAsBool();
                case FAVariableType.INT: return v1.getValueAsInt() == v2.getValueAsInt();
                case FAVariableType.LONGINT: return v1.getValueAsLongInt() == v2.getValueAsLongInt();
                case FAVariableType.ACTION: return v1.getValueAsAction() == v2.getValueAsAction();
                // DATE and TIME compare the current culture's short date or time text, so only the
                // parts that format shows count.
                case FAVariableType.DATE: return v1.getValueAsDate().ToShortDateString() == v2.getValueAsDate().ToShortDateString();
                case FAVariableType.DAYOFWEEK: return v1.getValueAsDay() == v2.getValueAsDay();
                case FAVariableType.DUPLEX: return v1.getValueAsDuplex() == v2.getValueAsDuplex();
                case FAVariableType.SCALE: return v1.getValueAsScale() == v2.getValueAsScale();
                case FAVariableType.TIME: return v1.getValueAsTime().ToShortTimeString() == v2.getValueAsTime().ToShortTimeString();
                case FAVariableType.STRING: return v1.getValue().CompareTo(v2.getValue()) == 0;
                // ARCHIVE and other types compare the stored text exactly; ARCHIVE text is already
                // lowercased.
                default: return v1.getValue() == v2.getValue();
            }
        }
        public static bool operator <(FAVariable v1, FAVariable v2)
        {
            // Unlike ==, there is no null check, so a null operand throws NullReferenceException.
            if (v1.getType() != v2.getType()) return false;
            switch (v1.getType())
            {
                // false sorts before true, enum-backed types sort by their underlying number, and
                // STRING uses culture-aware CompareTo.
                case FAVariableType.BOOL: return !v1.getValueAsBool() && v2.getValueAsBool();
                case FAVariableType.LONGINT: return v1.getValueAsLongInt() < v2.getValueAsLongInt();
                case FAVariableType.INT: return v1.getValueAsInt() < v2.getValueAsInt();
                case FAVariableType.ACTION: return (int)v1.getValueAsAction() < (int)v2.getValueAsAction();
                // The default DateTime(1) fixes the date part, so TIME ordering depends only on
                // the time, and DATE ordering only on the date.
                case FAVariableType.TIME: DateTime d1 = v1.getValueAsTime(new DateTime(1)); DateTime d2 = v2.getValueAsTime(new DateTime(1)); return d1 < d2;
                case FAVariableType.DATE: DateTime d3 = v1.getValueAsDate(new DateTime(1)); DateTime d4 = v2.getValueAsDate(new DateTime(1)); return d3 < d4;
                case FAVariableType.DAYOFWEEK: return (int)v1.getValueAsDay() < (int)v2.getValueAsDay();
                case FAVariableType.DUPLEX: return (int)v1.getValueAsDuplex() < (int)v2.getValueAsDuplex();
                case FAVariableType.SCALE: return (int)v1.getValueAsScale() < (int)v2.getValueAsScale();
                case FAVariableType.STRING: return v1.getValue().CompareTo(v2.getValue()) < 0;
                // ARCHIVE and other types are ordered by text length.
                default: return v1.getValue().Length < v2.getValue().Length;
            }
        }
        public static bool operator >(FAVariable v1, FAVariable v2)
        {
            // Mirrors < with the comparisons reversed.
            if (v1.getType() != v2.getType()) return false;
            switch (v1.getType())
            {
                case FAVariableType.BOOL: return v1.getValueAsBool() && !v2.getValueAsBool();
                case FAVariableType.LONGINT: return v1.getValueAsLongInt() > v2.getValueAsLongInt();
                case FAVariableType.INT: return v1.getValueAsInt() > v2.getValueAsInt();
                case FAVariableType.ACTION: return (int)v1.getValueAsAction() > (int)v2.getValueAsAction();
                case FAVariableType.TIME: DateTime d1 = v1.getValueAsTime(new DateTime(1)); DateTime d2 = v2.getValueAsTime(new DateTime(1)); return d1 > d2;
                case FAVariableType.DATE: DateTime d3 = v1.getValueAsDate(new DateTime(1)); DateTime d4 = v2.getValueAsDate(new DateTime(1)); return d3 > d4;
                case FAVariableType.DAYOFWEEK: return (int)v1.getValueAsDay() > (int)v2.getValueAsDay();
                case FAVariableType.DUPLEX: return (int)v1.getValueAsDuplex() > (int)v2.getValueAsDuplex();
                case FAVariableType.SCALE: return (int)v1.getValueAsScale() > (int)v2.getValueAsScale();
                case FAVariableType.STRING: return v1.getValue().CompareTo(v2.getValue()) > 0;
                default: return v1.getValue().Length > v2.getValue().Length;
            }
        }
        public static bool operator !=(FAVariable v1, FAVariable v2)
        {
            if ((object)v1 == null && (object)v2 == null) return false;
            if ((object)v1 == null || (object)v2 == null) return true;
            // Each branch negates the matching branch of ==.
            if (v1.getType() != v2.getType()) return true;
            switch (v1.getType())
            {
                case FAVariableType.BOOL: return v1.getValueAsBool() != v2.getValueAsBool();
                case FAVariableType.LONGINT: return v1.getValueAsLongInt() != v2.getValueAsLongInt();
                case FAVariableType.INT: return v1.getValueAsInt() != v2.getValueAsInt();
                case FAVariableType.ACTION: return v1.getValueAsAction() != v2.getValueAsAction();
                case FAVariableType.TIME: return v1.getValueAsTime().ToShortTimeString() != v2.getValueAsTime().ToShortTimeString();
                case FAVariableType.DATE: return v1.getValueAsDate().ToShortDateString() != v2.getValueAsDate().ToShortDateString();
                case FAVariableType.DAYOFWEEK: return v1.getValueAsDay() != v2.getValueAsDay();
                case FAVariableType.DUPLEX: return v1.getValueAsDuplex() != v2.getValueAsDuplex();
                case FAVariableType.SCALE: return v1.getValueAsScale() != v2.getValueAsScale();
                case FAVariableType.STRING: return v1.getValue().CompareTo(v2.getValue()) != 0;
                // Matches ==, which compares the stored values only.
                default: return v1.getValue() != v2.getValue();
            }
        }
        public static bool operator >=(FAVariable v1, FAVariable v2)
        { return v1 > v2 || v1 == v2; }
        public static bool operator <=(FAVariable v1, FAVariable v2)
        { return v1 < v2 || v1 == v2; }

        /// <summary>
        /// Arithmetic works on a copy of v1 and returns it, so the left operand is left as it is.
        /// </summary>
        public static FAVariable operator -(FAVariable v1, FAVariable v2)
        {
            try {
                // Only v1's type is checked. v2 is read through the same getter whatever its own
                // type, so an unparsable v2 counts as int.MinValue or long.MinValue.
                v1 = new FAVariable(v1);
                switch (v1.getType()) {
                    case FAVariableType.INT:
                        int n1 = v1.getValueAsInt(); int n2 = v2.getValueAsInt();
                        v1.setValue<int>((n1 - n2), FAVariableType.INT);  break;
                    case FAVariableType.LONGINT:
                        long n3 = v1.getValueAsLongInt(); long n4 = v2.getValueAsLongInt();
                        try { v1.setValue<long>((n3 - n4), FAVariableType.LONGINT); }
                        catch { v1.setValue<uint>(0, FAVariableType.LONGINT); }
                        break;
                    case FAVariableType.DATE:
                        // The difference is a span, kept as that long after 0001-01-01; a later d2
                        // throws.
                        DateTime d1 = v1.getValueAsDate(new DateTime(1)); DateTime d2 = v2.getValueAsDate(new DateTime(1));
                        DateTime d3 = DateTime.MinValue + (d1 - d2);
                        // A one-day difference is stored as "1_1_2".
                        v1.setValue<DateTime>(d3,FAVariableType.DATE);  break;
                    case FAVariableType.TIME:
                        DateTime t1 = v1.getValueAsTime(new DateTime(1)); DateTime t2 = v2.getValueAsTime(new DateTime(1));
                        // Negative fields borrow from the one above; a negative total throws, which
                        // surfaces as FAError_ParamCannotBeEmpty.
                        DateTime t3 = new DateTime(1, 1, 1).AddHours(t1.Hour - t2.Hour).AddMinutes(t1.Minute - t2.Minute).AddSeconds(t1.Second - t2.Second);
                        // For example, "1:0:0" minus "0:30:0" adds 1 hour and then −30 minutes,
                        // giving "0:30:0".
                        v1.setValue<DateTime>(t3, FAVariableType.TIME); break;
                    case FAVariableType.STRING: case FAVariableType.ARCHIVE:
                        string a1 = v1.getValue(); string a2 = v2.getValue();
                        // Only the last occurrence of a2 is removed, so "abcabc" minus "bc" gives
                        // "abca". Other types come back as unchanged copies.
                        if (a1.Contains(a2)) v1.setValue(a1.Remove(a1.LastIndexOf(a2), a2.Length)); break;
                }
                return v1; }
            catch (Exception ex) { throw new FAError_ParamCannotBeEmpty(ex); }
        }
        public static FAVariable operator +(FAVariable v1, FAVariable v2)
        {
            try
            {
                v1 = new FAVariable(v1);
                switch (v1.getType())
                {
                    case FAVariableType.INT:
                        int n1 = v1.getValueAsInt(); int n2 = v2.getValueAsInt();
                        v1.setValue<int>((n1 + n2), FAVariableType.INT); break;
                    case FAVariableType.LONGINT:
                        long n3 = v1.getValueAsLongInt(); long n4 = v2.getValueAsLongInt();
                        try { v1.setValue<long>((n3 + n4), FAVariableType.LONGINT); }
                        catch { v1.setValue<uint>(0, FAVariableType.LONGINT); }
                        break;
                    case FAVariableType.DATE:
                        DateTime d1 = v1.getValueAsDate(new DateTime(1)); DateTime d2 = v2.getValueAsDate(new DateTime(1));
                        // The fields are added as counts: years are summed, and months and days
                        // are each offset by one, so "1_1_1" plus "1_1_1" gives "2_2_2". A year of
                        // 0 in either operand makes getValueAsDate throw.
                        DateTime d3 = new DateTime((d1.Year + d2.Year), 1, 1).AddMonths(d1.Month + d2.Month - 1).AddDays(d1.Day + d2.Day - 1);
                        v1.setValue<DateTime>(d3, FAVariableType.DATE); break;
                    case FAVariableType.TIME:
                        DateTime t1 = v1.getValueAsTime(new DateTime(1)); DateTime t2 = v2.getValueAsTime(new DateTime(1));
                        // Sums above 23 hours or 59 minutes or seconds carry over.
                        DateTime t3 = new DateTime(1, 1, 1).AddHours(t1.Hour + t2.Hour).AddMinutes(t1.Minute + t2.Minute).AddSeconds(t1.Second + t2.Second);
                        // Only hours, minutes and seconds are stored, so a day carried over is
                        // dropped: 23:0:0 plus 2:0:0 gives "1:0:0".
                        v1.setValue<DateTime>(t3, FAVariableType.TIME); break;
                    case FAVariableType.STRING: case FAVariableType.ARCHIVE:
                        string a1 = v1.getValue(); string a2 = v2.getValue();
                        // Text is concatenated; BOOL and enum-backed types come back as unchanged
                        // copies.
                        v1.setValue(a1 + a2); break;
                }
                return v1;
            }
            catch (Exception ex)
            { throw new FAError_ParamCannotBeEmpty(ex); }
        }
        public static FAVariable operator *(FAVariable v1, FAVariable v2)
        {
            try
            {
                v1 = new FAVariable(v1);
                switch (v1.getType())
                {
                    case FAVariableType.INT:
                        int n1 = v1.getValueAsInt(); int n2 = v2.getValueAsInt();
                        // The product is formed in long so it cannot overflow before the range
                        // check.
                        long n12 = (long)n1 * n2;
                        // A product outside the open range between int.MinValue and int.MaxValue
                        // leaves the copy at v1's value; 50000 × 50000 is one such case.
                        if(n12 < int.MaxValue && n12 > int.MinValue) v1.setValue<int>(((int)n12), FAVariableType.INT);  break;
                    case FAVariableType.LONGINT:
                        long n3 = v1.getValueAsLongInt(); long n4 = v2.getValueAsLongInt();
                        // If storing the product throws, the copy keeps v1's value. Only INT and
                        // LONGINT are multiplied.
                        try{ v1.setValue<long>((n3 * n4), FAVariableType.LONGINT); }
                        catch { }
                        break;
                }
                return v1;
            }
            catch (Exception ex)
            { throw new FAError_ParamCannotBeEmpty(ex); }
        }
        public static FAVariable operator /(FAVariable v1, FAVariable v2)
        {
            try
            {
                v1 = new FAVariable(v1);
                switch (v1.getType())
                {
                    case FAVariableType.INT:
                        int n1 = v1.getValueAsInt(); int n2 = v2.getValueAsInt();
                        // Integer division truncates toward zero, so 7/2 gives "3" and -7/2 gives
                        // "-3". Dividing by zero is caught and leaves v1's value in place.
                        try { v1.setValue((n1 / n2).ToString()); }
                        catch { }
                        break;
                    case FAVariableType.LONGINT:
                        long n3 = v1.getValueAsLongInt(); long n4 = v2.getValueAsLongInt();
                        try { v1.setValue((n3 / n4).ToString()); }
                        catch { }
                        break;
                }
                return v1;
            }
            catch (Exception ex)
            { throw new FAError_ParamCannotBeEmpty(ex); }
        }
        
        public FAVariableType getType() { return eType; }
        public void setType(FAVariableType type) { eType = type; }
        /// <summary>
        /// Converts the type name through FATypeConversionFunctions.stringValueToEnum; exportToXML
        /// writes the name this reads.
        /// </summary>
        public void setType(string sTypeName) { eType = (FAVariableType)FATypeConversionFunctions.stringValueToEnum(sTypeName, typeof(FAVariableType)); }
        public string getTypeAsString() { return getType().ToString(); }
        public static string getTypeAsString(FAVariableType t) { return t.ToString(); }

        /// <summary>
        /// Returns the name, not the value, so the implicit string conversion below also yields the
        /// name.
        /// </summary>
        public override string ToString()   { return getName();  }
        public static implicit operator string(FAVariable f)    { return f.ToString();  }
        public bool Equals(FAVariable obj)
        {
            // This check is stricter than ==: it compares type, name and the exact stored text.
            // "True" and "true" are == as BOOL, but they are not Equals.
            return getType().Equals(obj.getType()) &&
                ToString().Equals(obj.ToString()) &&
                getValue().Equals(obj.getValue());
        }
        public override bool Equals(object obj)
        {
                // An argument that is not a FAVariable makes this cast throw.
                return Equals((FAVariable)obj);
        }
        public override int GetHashCode()
        {
            // Hashing the name alone is consistent with Equals, since equal variables share a
            // name.
            return getName().GetHashCode();
        }

        /**
         * Import and export functionalities: abstracted away from the serialization library
         */
        public void importFromXML(XElement e)
        {
            // Each child element is looked up by its localised lowercase name. The text is stored
            // without adjustValue.
            setName(e.Element(Languages.getTextLower(LANG.func_noun_name)).Value);
            setValue(e.Element(Languages.getTextLower(LANG.func_noun_value)).Value);
            setType(e.Element(Languages.getTextLower(LANG.func_noun_type)).Value);
        }
        /// <summary>
        /// setCachedXML and getCachedXML are virtual so that a subclass can supply them; here they
        /// and exportCached throw FAError_UnimplementedInheretedFunction.
        /// </summary>
        protected virtual void setCachedXML(XElement c)                     
        {  throw new FAError_UnimplementedInheretedFunction(); }
        public virtual XElement getCachedXML()                       
        { throw new FAError_UnimplementedInheretedFunction(); }
        public bool exportCached()
        { throw new FAError_UnimplementedInheretedFunction(); }
        public XElement exportToXML()
        {
            // Writes the same three localised child names that importFromXML reads. The type is
            // written as its enum name, so an exported element can be imported back.
            return new XElement(Languages.getTextLower(LANG.func_noun_variable),
                new XElement( Languages.getTextLower(LANG.func_noun_name), getName()),
                new XElement( Languages.getTextLower(LANG.func_noun_value), getValue()),
                new XElement( Languages.getTextLower(LANG.func_noun_type), this.getTypeAsString()));
        }
    }
}
