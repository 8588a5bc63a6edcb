/*
 * Builds string identifiers from an optional prefix, the current date as yyyyMMdd, a batch number
 * and a zero-padded sequence number, as prefix + date + "_1_0000000007". The counter, batch, day
 * and date are static, so every FAID created in the process takes the next number from one shared
 * sequence. On a new day of the year the batch goes back to 1, but the counter keeps running. When
 * the counter reaches uint.MaxValue it wraps into a new batch. exportToXML and importFromXML save
 * and restore the shared state, so numbering can resume where it stopped.
 */
namespace MireTra.Agnostic.ID
{
    using MireTra.Agnostic.Lang;
    using System;
    using System.Xml.Linq;

    public class FAID
    {
        private static uint iBatch = 1;
        private static uint iCount = 1;
        private static string sCountLength = "";
        private static string sDate = "";

        private uint iID;

        /// <summary>
        /// Day of year (1 to 366) of the last date reset. The start value 0 never matches, so the
        /// first construction always sets the date.
        /// </summary>
        private static int iLastDay = 0;
        private string sBirthStamp = "";

        public FAID()
        {
            this.setFAID("");
        }

        public FAID(string sFlavour)
        {
            this.setFAID(sFlavour);
        }

        public static XElement exportToXML()
        {
            XElement toReturn = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_file) + Languages.getTextLowerNoSpace(LANG.func_noun_id));

            toReturn.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_id), iCount.ToString()));
            toReturn.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_batch), iBatch.ToString()));
            toReturn.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_day), iLastDay.ToString()));
            toReturn.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_date), sDate));

            return toReturn;
        }

        public static void importFromXML(XElement n)
        {
            // Null input, or an element with another name, is ignored. Otherwise a missing child
            // makes .Value throw, and non-numeric text makes Parse throw.
            if (n == null || n.Name.ToString() != Languages.getTextLowerNoSpace(LANG.func_noun_file) + Languages.getTextLowerNoSpace(LANG.func_noun_id))
                return;

            iCount = uint.Parse(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_id)).Value);
            iBatch = uint.Parse(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_batch)).Value);
            iLastDay = int.Parse(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_day)).Value);
            sDate = n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_date)).Value;
        }

        private void setFAID(string sFlavour)
        {
            #region Initialise
            //  If there's a flavour, we want to use that
            if (sFlavour.Length > 0) this.sBirthStamp = sFlavour;
            //  Setup
            bool bNewBatch = false;


            //  We need to reset the date each day
            if (iLastDay != DateTime.Now.DayOfYear || sDate.Length == 0)
            {
                iLastDay = DateTime.Now.DayOfYear;
                sDate = DateTime.Now.ToString("yyyyMMdd");

                bNewBatch = true;
            }
            this.sBirthStamp += sDate;


            //  If we've run out of count space, we move onto a new batch
            if (iCount == uint.MaxValue)
            {
                iCount = 1;
                iBatch++;
            }


            //  If we're new at the day, we need to setup a new batch
            if (bNewBatch == true)
            {
                iBatch = 1;
            }
            #endregion



            #region  Count & Length
            //  Set our individual ID and increment the shared counter
            iID = iCount++;


            if (sCountLength.Length == 0)
            {
                // uint.MaxValue is 4294967295, which has ten digits, so the format becomes "D10"
                // and ID 7 prints as "0000000007".
                uint m = uint.MaxValue;
                int iLength = m.ToString().Length;
                sCountLength = iLength.ToString();
            }
            #endregion
            this.sBirthStamp += "_" + iBatch.ToString() + "_" + iID.ToString("D" + sCountLength);
        }

        public override string ToString()
        {
            return this.sBirthStamp;
        }
    }
}
