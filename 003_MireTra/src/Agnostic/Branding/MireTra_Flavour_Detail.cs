/*
 * Holds one process-wide set of branding values in static fields: application, service and display
 * names, version, support address, description, a product number and a base wait in milliseconds.
 * setFlavourDetail writes all of them at once through private setters, and callers read them back
 * through the public getters. The fields are static and shared, so the last setFlavourDetail call
 * applies to the whole process. Getters called before that call return empty strings and the
 * initial numbers.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.Properties;
using MireTra.Agnostic.Extensions;
using MireTra.Agnostic.Licensing;

namespace MireTra.Agnostic.Branding
{
    public class MireTra_Flavour_Detail
    {
        
        /// <summary>
        /// Every string detail starts empty, so readers that run before setFlavourDetail get empty
        /// strings rather than null.
        /// </summary>
        private static string sApp = "";
        private static string sServiceName = "";
        private static string sDisplayName = "";
        private static string sVersion = "";
        private static string sSupport = "";
        private static string sDesc = "";
        
        /// <summary>
        /// These defaults apply only until setFlavourDetail replaces them.
        /// </summary>
        private static int iProdID = 64;
        private static int iBaseMillisecondWait = 1500;

        /// <summary>
        /// This public constant is separate from iBaseMillisecondWait, and setting the wait does
        /// not change it.
        /// </summary>
        public const int iConstBaseMillisecondWait = 1000;

        public static void setFlavourDetail(string sAppName, string sService, string sDisplay, string sVersion, string sAddress, int prodID, int iBaseWait, string sDescription = "")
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

        #region Fields

        public static string getAppName() { return sApp; }
        private static void setApp(string s) { sApp = s; }

        public static string getServiceName() { return sServiceName; }
        private static void setService(string s) { sServiceName = s; }

        public static string getDisplayName() { return sDisplayName; }
        private static void setDisplay(string s) { sDisplayName = s; }

        public static string getVersionNumber() { return sVersion; }
        private static void setVersion(string s) { sVersion = s; }

        public static string getSupportAddress() { return sSupport; }
        private static void setAddress(string s) { sSupport = s; }

        public static int getProductID() { return iProdID; }
        private static void setProdID(int s) { iProdID = s; }

        public static int getBaseMilliWait() { return iBaseMillisecondWait; }
        private static void setWait(int s) { iBaseMillisecondWait = s; }

        public static string getDescription() { return sDesc; }
        /// <summary>
        /// This is the only public setter, so the description can be changed on its own later.
        /// setFlavourDetail resets it to empty when no description is passed.
        /// </summary>
        public static void setDescription(string s) { sDesc = s; }
        #endregion
       
    }
}
