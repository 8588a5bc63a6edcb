/*
 * Builds a hardware fingerprint from WMI classes and compares it with a stored one. FAFingerPrint
 * turns each requested component, or five defaults, into an FAFingerPrintPattern. gatherEvidence
 * fills each property with the first non-empty value found across that WMI class's instances.
 * processPrints then keeps one "Name:hashes" string per component, where the hashes are the MD5 of
 * each property value joined in property order. exportDetails joins those strings with '|' and
 * import splits them back. patternDiff pairs current and stored components by name through
 * FAFingerPrintHashPatternCompare and turns the differences into a score weighted by component
 * importance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using MireTra.Agnostic.Security;

namespace MireTra.Agnostic.Licensing
{
    //overall hash, made from ":" separated hash of hashed component and propertys: fingerprint+|fingerprint2

    public class FAFingerPrintHashPatternCompare
    {
        private string sComponentName = null;
        /// <summary>
        /// In patternDiff, the first hash is the current print's and the second is the stored
        /// one's.
        /// </summary>
        private string sCompHash1 = null;
        private string sCompHash2 = null;
        private FAPatternImportance pImport = FAPatternImportance.LOW;

        public FAFingerPrintHashPatternCompare(string comp, string h1, string h2, FAPatternImportance import)
        {
            sComponentName = comp;
            sCompHash1 = h1;
            sCompHash2 = h2;
            pImport = import;
        }

        public string getComponentName()
        {
            return sComponentName;
        }

        public string getHash1()
        {
            return sCompHash1;
        }

        public string getHash2()
        {
            return sCompHash2;
        }

        public FAPatternImportance getImportance()
        {
            return pImport;
        }

        /// <summary>
        /// Ordinal string equality of the two hashes; two null hashes also count as a match.
        /// </summary>
        public bool isMatch()
        {
            return (sCompHash2 == sCompHash1);
        }
    }

    /// <summary>
    /// One WMI class to read, plus the property names to read from it. Their values live in a
    /// parallel array of the same length, which gatherEvidence fills.
    /// </summary>
    public class FAFingerPrintPattern
    {
        private FAPatternImportance pImport = FAPatternImportance.LOW;

        private string sComponentName = null;
        private string[] aComponentProperties = null;
        private string[] aComponentPropertiesValue = null;

        /// <summary>
        /// With no property names, params yields an empty array, so getHash returns just the name
        /// and a colon.
        /// </summary>
        public FAFingerPrintPattern(string name, FAPatternImportance imp = FAPatternImportance.LOW, params string[] properties)
        {
            setName(name);
            setProperties(properties);
            setImportance(imp);
        }

        private void setImportance(FAPatternImportance i)
        {
            pImport = i;
        }

        private FAPatternImportance getImportance()
        {
            return pImport;
        }

        private void setName(string name)
        {
            sComponentName = name;
        }

        private void setProperties(string[] props)
        {
            aComponentProperties = props;

            // The values array is rebuilt to the same length, so index i in both arrays refers to
            // the same property, and any earlier values are dropped.
            aComponentPropertiesValue = new string[props.Length];
        }

        public string[] getProperties()
        {
            return aComponentProperties;
        }

        public string getName()
        {
            return sComponentName;
        }

        public bool setPropertyValue(int iIndex, string sValue)
        {
            // Out-of-range indexes, including negatives, return false instead of throwing.
            if (iIndex < aComponentPropertiesValue.Length && iIndex > -1)
            {
                aComponentPropertiesValue[iIndex] = sValue;
                return true;
            }

            return false;
        }

        public bool setPropertyValue(string sPropName, string sValue)
        {
            // Only the first property with a matching name receives the value; false means the
            // name is not in this pattern.
            for (int i = 0; i < aComponentProperties.Length; i++)
            {
                if (aComponentProperties[i] == sPropName)
                {
                    aComponentPropertiesValue[i] = sValue;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Example: a BIOS pattern gives "Win32_BIOS:" followed by the MD5 of IdentificationCode
        /// and then of SerialNumber, back to back. Property names are not hashed, so the result
        /// changes only when a value or the property order changes.
        /// </summary>
        public string getHash()
        {

            string sResult = getName() + ":";

            foreach (string sP in aComponentPropertiesValue)
            {
                sResult += FASecurityFunctions.stringToMD5(sP);
            }

            return sResult;
        }

        public bool hasProperty(string sProp)
        {
            for (int i = 0; i < aComponentProperties.Length; i++)
            {
                if (aComponentProperties[i] == sProp)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Fingerprint a computer
    /// </summary>
    public class FAFingerPrint
    {
        /// <summary>
        /// The recorded print, when saved or sent to the server, it should only contain the MD5 prints
        /// </summary>
        private List<string> sComponentPrints = new List<string>();

        /// <summary>
        /// Create a fingerprint using the specified filters for the different hardware components
        /// </summary>
        /// <param name="pats"></param>
        public FAFingerPrint(params FAPatternOrigin[] pats)
        {
            // With no arguments pats is an empty array, so generatePrints falls back to the
            // default components.
            refresh(pats);
        }

        /// <summary>
        /// Leaves the print list empty; import can fill it from a stored string.
        /// </summary>
        public FAFingerPrint(bool bNoPrints) 
        {
        }

        public void refresh(params FAPatternOrigin[] pats)
        {
            // Clearing first makes a second refresh replace the component prints rather than
            // append to them.
            sComponentPrints.Clear();
            FAFingerPrintPattern[] fPats = generatePrints(pats);

            //Then look at the properties of the components and record
            fPats = gatherEvidence(fPats);

            //then process them into md5 overall print
            processPrints(fPats);
        }

        /// <summary>
        /// The score starts as the absolute difference in entry counts. Example: 5 current entries
        /// against 4 stored gives 1. For each current component that has a differing stored entry,
        /// the score is raised to at least that component's importance value plus one. Components
        /// present on only one side add nothing beyond the count difference.
        /// </summary>
        public int patternDiff(string s)
        {
            string[] exports = exportDetailsArray();

            string[] sStored = s.Split('|');

            int iImportDifference = exports.Length - sStored.Length;

            if (iImportDifference < 0)
                iImportDifference = sStored.Length - exports.Length;

            foreach (string _sExp in exports)
            {
                string[] _sParts = _sExp.Split(':');

                for (int i = 0; i < sStored.Length; i++)
                {

                    // Pairs with the first stored entry that begins with the component name, and
                    // stops searching once one is found, whether or not the hashes match.
                    if (sStored[i].StartsWith(_sParts[0]))
                    {
                        // The stored hash is the stored entry with its "Name:" prefix removed.
                        // Importance comes from lookupImportance, not from the pattern that built
                        // the print.
                        FAFingerPrintHashPatternCompare c = new FAFingerPrintHashPatternCompare(_sParts[0], _sParts[1], sStored[i].Replace(_sParts[0] + ":", ""), lookupImportance(_sParts[0]));

                        if (c.isMatch() == false)
                        {
                            // The score is only ever raised, so the result is the larger of the
                            // count difference and the worst mismatch.
                            int iThisComponentImportanceLevel = (int)c.getImportance() + 1;
                            if (iImportDifference < iThisComponentImportanceLevel)
                                iImportDifference = iThisComponentImportanceLevel;
                        }
                        break;
                    }
                }

            }

            return iImportDifference;
        }

        /// <summary>
        /// Mirrors the importances given in generateStandardPattern, and any unlisted name counts
        /// as HIG. Keep the two in step, or patternDiff will weigh a component differently from how
        /// it was created.
        /// </summary>
        public static FAPatternImportance lookupImportance(string sComponent)
        {
            switch (sComponent)
            {
                case "Win32_BaseBoard":
                case "Win32_BIOS":
                case "Win32_Processor":
                    return FAPatternImportance.HIG;
                case "Win32_DiskDrive":
                    return FAPatternImportance.MED;
                case "Win32_NetworkAdapterConfiguration":
                    return FAPatternImportance.LOW;
            }
            return FAPatternImportance.HIG;
        }

        /// <summary>
        /// Create patterns to build a picture
        /// </summary>
        /// <param name="pats"></param>
        /// <returns></returns>
        private FAFingerPrintPattern[] generatePrints(params FAPatternOrigin[] pats)
        {
            List<FAFingerPrintPattern> lFPats = new List<FAFingerPrintPattern>();

            // Null and empty pats both select the default set.
            if (pats != null && pats.Length > 0)
            {
                foreach (FAPatternOrigin p in pats)
                    lFPats.Add(generateStandardPattern(p));
            }
            else
            {
                lFPats.AddRange(generateDefaultPatterns());
            }

            return lFPats.ToArray();
        }

        private FAFingerPrintPattern generateStandardPattern(FAPatternOrigin o)
        {
            switch (o)
            {
                case FAPatternOrigin.Win32_BaseBoard:
                    return new FAFingerPrintPattern("Win32_BaseBoard", FAPatternImportance.HIG, "Model", "PartNumber", "SerialNumber", "Version");
                case FAPatternOrigin.Win32_BIOS:
                    return new FAFingerPrintPattern("Win32_BIOS", FAPatternImportance.HIG, "IdentificationCode", "SerialNumber");
                case FAPatternOrigin.Win32_DiskDrive:
                    return new FAFingerPrintPattern("Win32_DiskDrive", FAPatternImportance.MED, "Model", "SerialNumber", "Signature", "DeviceID");
                case FAPatternOrigin.Win32_NetworkAdapterConfiguration:
                    return new FAFingerPrintPattern("Win32_NetworkAdapterConfiguration", FAPatternImportance.LOW, "MACAddress", "IPAddress");
                case FAPatternOrigin.Win32_Processor:
                    return new FAFingerPrintPattern("Win32_Processor", FAPatternImportance.HIG, "UniqueId", "ProcessorId", "Version", "DeviceID");
            }

            // Any origin not matched by the switch falls back to the processor pattern, so a new
            // origin value needs its own case.
            return new FAFingerPrintPattern("Win32_Processor", FAPatternImportance.HIG, "UniqueId", "ProcessorId", "Version", "DeviceID");
        }

        private FAFingerPrintPattern[] generateDefaultPatterns()
        {
            // This order becomes the order of entries in the exported '|' string.
            return new List<FAFingerPrintPattern>(){
                generateStandardPattern(FAPatternOrigin.Win32_Processor),generateStandardPattern(FAPatternOrigin.Win32_BaseBoard),
                generateStandardPattern(FAPatternOrigin.Win32_BIOS),generateStandardPattern(FAPatternOrigin.Win32_DiskDrive),
                generateStandardPattern(FAPatternOrigin.Win32_NetworkAdapterConfiguration)}.ToArray();
        }

        private FAFingerPrintPattern[] gatherEvidence(FAFingerPrintPattern[] fPats)
        {
            for (int i = 0; i < fPats.Length; i++)
            {

                // ManagementClass binds to the WMI class of that name. GetInstances below runs
                // once per property, so the class is enumerated again for each property.
                ManagementClass mc = new ManagementClass(fPats[i].getName());
                //reset value
                foreach (string sProp in fPats[i].getProperties())
                {
                    // The first instance with a non-empty value wins. A null or absent property
                    // leaves this empty, so the next instance is tried. If no instance has a
                    // value, the property is stored as an empty string.
                    string sValue = "";
                    //get the value
                    foreach (ManagementObject wmi_HD in mc.GetInstances())
                    {
                        foreach (PropertyData p in wmi_HD.Properties)
                        {
                            if (p.Name == sProp)
                            {
                                if (p.Value != null)
                                    sValue = p.Value.ToString();
                                else
                                    sValue = "";
                            }
                        }
                        if (sValue != "")
                        {
                            break;
                        }
                    }
                    fPats[i].setPropertyValue(sProp, sValue);
                }
            }

            return fPats;
        }

        /// <summary>
        /// Turn the patterns into MD5 overall print
        /// </summary>
        /// <param name="fPats"></param>
        private void processPrints(FAFingerPrintPattern[] fPats)
        {
            foreach (FAFingerPrintPattern fPat in fPats)
            {
                //add the pattern to the collection
                string sProcessed = fPat.getHash();

                if (sProcessed.Length > 0)
                    sComponentPrints.Add(sProcessed);
            }
        }

        /// <summary>
        /// Replace the recorded prints with those in a | seperated string
        /// </summary>
        /// <param name="s"></param>
        public void import(string s)
        {
            // Takes the string as given; an empty string yields one empty entry, which patternDiff
            // then counts toward the entry total.
            sComponentPrints.Clear();
            sComponentPrints.AddRange(s.Split('|'));
        }

        public string[] exportDetailsArray()
        {
            return sComponentPrints.ToArray();
        }

        /// <summary>
        /// Export a | seperated string representation ready to save in the database
        /// </summary>
        /// <returns></returns>
        public string exportDetails()
        {
            // Gives the form that import and patternDiff split on '|' again; an empty print list
            // gives an empty string.
            string f = "";

            foreach (string s in exportDetailsArray())
                f += s + "|";

            //Its not that elegant, but remove the trailing |
            if (f.Length > 0)
                f = f.Substring(0, f.Length - 1);

            return f;
        }
    }
}
