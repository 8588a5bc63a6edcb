/*
 * Builds identifier strings of the form flavour + yyyyMMdd + "_" + batch + "_" + ten-digit
 * zero-padded counter. The counters are static fields, so every instance draws from one shared
 * sequence. exportToXML writes that sequence state out and importFromXML restores it; identifiers
 * created before an import use whatever values were in memory.
 */
using System;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Error;
using System.Xml.Linq;

namespace MireTra.Agnostic.ID
{ 
    public class FAID
    {
        /// <summary>
        /// Shared by all instances: iCount is the next number to hand out, and iBatch rises each
        /// time iCount wraps and returns to 1 whenever the day changes.
        /// </summary>
        static uint iBatch = 1;
        static uint iCount = 1;
        /// <summary>
        /// Cached digit count of UInt32.MaxValue (4294967295, so "10"), filled on first use and
        /// used as the padding width for the counter.
        /// </summary>
        static string sCountLength = "";

        /// <summary>
        /// Current day stamp and its day-of-year; a change in the day of year, or an empty stamp,
        /// triggers a fresh date and batch 1.
        /// </summary>
        static string sDate = "";
        static int iLastDay = 0;

        uint iID;
        string sBirthStamp = "";


        public FAID() {
            setFAID("");
        }

        public FAID(string sFlavour) {
            setFAID(sFlavour);
        }

        public static XElement exportToXML()
        {
            // Element names come from the language resources, so import only recognises XML
            // written while the same resource text was in effect.
            XElement xn = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_file) + Languages.getTextLowerNoSpace(LANG.func_noun_id));
            xn.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_id), iCount.ToString()));
            xn.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch), iBatch.ToString()));
            xn.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_day), iLastDay.ToString()));
            xn.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_date), sDate));
            return xn;
        }

        public static void importFromXML(XElement n)
        {
            // A null root or a root with another name is ignored and the current counters are
            // kept; a missing child element makes Element return null, so the .Value access
            // throws.
            if (n == null || n.Name.ToString() != Languages.getTextLowerNoSpace(LANG.func_noun_file) + Languages.getTextLowerNoSpace(LANG.func_noun_id))
                return;

            iCount = uint.Parse(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_id)).Value);
            iBatch = uint.Parse(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_batch)).Value);
            iLastDay = int.Parse(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_day)).Value);
            sDate = n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_date)).Value;
        }

        void setFAID(string sFlavour) {
            if (sFlavour.Length > 0)
                sBirthStamp = sFlavour;

            bool bForceSingle = false;
            // The empty sDate case covers the first call of a process when no import has run.
            if (iLastDay != DateTime.Now.DayOfYear || sDate.Length == 0) {
                iLastDay = DateTime.Now.DayOfYear;
                sDate = DateTime.Now.ToString("yyyyMMdd");
                bForceSingle = true;
            }

            sBirthStamp += sDate;

            // Wraps before the post-increment below can overflow: at UInt32.MaxValue the count
            // restarts at 1 and the batch goes up.
            if (iCount == UInt32.MaxValue) {
                iCount = 1;
                iBatch++;
            }

            // A new day forces batch 1 even right after a wrap, but iCount is not reset, so
            // numbering continues from the previous day.
            if (bForceSingle)
                iBatch = 1;

            iID = iCount++;

            if (sCountLength.Length == 0)
                sCountLength = UInt32.MaxValue.ToString().Length.ToString();

            // Example: flavour "X", batch 1 and iID 7 give "X" + date + "_1_0000000007"; with an
            // empty flavour the stamp starts with the date.
            sBirthStamp += "_" + iBatch.ToString() + "_" + iID.ToString("D" + sCountLength);
        }

        public override string ToString() {
            return sBirthStamp;
        }

    }
}
