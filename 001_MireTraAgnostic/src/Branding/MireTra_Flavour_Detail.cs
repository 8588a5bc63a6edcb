/*
 * Keeps one set of branding values for the whole process in private static fields and hands them
 * out through static getters. setFlavourDetail is the only way to set most of them, because all
 * the other setters except setDescription are private. So it should run once at startup, before
 * anything reads a value. Until it runs, the strings are empty, the product id is 64 and the base
 * wait is 1000. Nothing guards the fields, so concurrent calls are not coordinated.
 */
using System;

namespace MireTra.Agnostic.Branding
{
    public class MireTra_Flavour_Detail
    {
        /// <summary>
        /// Same number as the starting value of iBaseMillisecondWait, but separate from it: setWait
        /// changes only the field and leaves this constant at 1000.
        /// </summary>
        public const int iConstBaseMillisecondWait=1000;

        /// <summary>
        /// Assigns all eight values in one pass. The description defaults to "", so calling again
        /// without it clears a description set earlier through setDescription.
        /// </summary>
        public static void setFlavourDetail(string sAppName, string sService, string sDisplay, string sVersion, string sAddress, int prodID, int iBaseWait, string sDescription="")
        {
            setApp(sAppName);
            setService(sService);
            setDisplay(sDisplay);
            setVersion(sVersion);
            setAddress(sAddress);
            setProdID(prodID);
            setWait(iBaseWait);
            setDescription(sDescription);
        }

        private static string sApp="";
        public static string getAppName()
        {
            return sApp;
        }
        private static void setApp(string s)
        {
            sApp = s;
        }

        private static string sServiceName = "";
        public static string getServiceName()
        {
            return sServiceName;
        }
        private static void setService(string s)
        {
            sServiceName = s;
        }

        private static string sDisplayName = "";
        public static string getDisplayName()
        {
            return sDisplayName;
        }
        private static void setDisplay(string s)
        {
            sDisplayName = s;
        }

        private static string sVersion = "";
        public static string getVersionNumber()
        {
            return sVersion;
        }
        private static void setVersion(string s)
        {
            sVersion = s;
        }

        private static string sSupport = "";
        public static string getSupportAddress()
        {
            return sSupport;
        }
        private static void setAddress(string s)
        {
            sSupport = s;
        }

        private static Int32 iProdID = 64;
        public static Int32 getProductID()
        {
            return iProdID;
        }
        private static void setProdID(Int32 s)
        {
            iProdID = s;
        }

        private static Int32 iBaseMillisecondWait = 1000;
        public static Int32 getBaseMilliWait()
        {
            return iBaseMillisecondWait;
        }
        private static void setWait(Int32 s)
        {
            iBaseMillisecondWait = s;
        }

        private static string sDesc = "";
        public static string getDescription()
        {
            return sDesc;
        }
        public static void setDescription(string s)
        {
            sDesc = s;
        }
    }
}
