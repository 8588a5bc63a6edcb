/*
 * Holds process-wide branding and timing settings in static fields. One call to setFlavourDetail
 * fills all of them, and the public getters then read them from anywhere in the process. Until
 * that call runs, every string is empty, the product ID is 64 and the base wait is 1500
 * milliseconds. Only the description has a public setter. Every other value changes only through
 * setFlavourDetail, which overwrites all eight fields on each call, so an omitted description
 * resets it to an empty string.
 */
namespace MireTra.Agnostic.Branding{
    public class MireTra_Flavour_Detail{

        /// <summary>
        /// This is a separate constant from the iBaseMillisecondWait field.
        /// Family.setFlavourDetails passes it as iBaseWait, which replaces the 1500 default.
        /// </summary>
        public const int iConstBaseMillisecondWait = 1000;

        static string sApp = "";
        static string sServiceName = "";
        static string sDisplayName = "";
        static string sVersion = "";
        static string sSupport = "";
        static string sDesc = "";

        static int iProdID = 64;
        static int iBaseMillisecondWait = 1500;
        
        public static void setFlavourDetail(
            string sAppName, 
            string sService, 
            string sDisplay, 
            string sVersion, 
            string sAddress, 
            int prodID, 
            int iBaseWait,
            string sDescription = ""
        )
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
        public static string getAppName(){
            return sApp;
        }
        private static void setApp(string s){
            sApp = s;
        }
        public static string getServiceName(){
            return sServiceName;
        }
        private static void setService(string s){
            sServiceName = s;
        }
        public static string getDisplayName(){
            return sDisplayName;
        }
        private static void setDisplay(string s){
            sDisplayName = s;
        }
        public static string getVersionNumber(){
            return sVersion;
        }
        private static void setVersion(string s){
            sVersion = s;
        }
        public static string getSupportAddress(){
            return sSupport;
        }
        private static void setAddress(string s){
            sSupport = s;
        }
        public static int getProductID(){
            return iProdID;
        }
        private static void setProdID(int s){
            iProdID = s;
        }
        public static int getBaseMilliWait(){
            return iBaseMillisecondWait;
        }
        private static void setWait(int s){
            iBaseMillisecondWait = s;
        }
        public static string getDescription(){
            return sDesc;
        }
        /// <summary>
        /// This setter is public, unlike the others, so the description can be changed after
        /// setFlavourDetail without touching the other values.
        /// </summary>
        public static void setDescription(string s){
            sDesc = s;
        }
    }
}
