/*
 * Builds a machine fingerprint for licensing from WMI hardware classes and two registry values,
 * and measures how far two fingerprints differ. refresh turns a list of FAPatternOrigin values, or
 * a default set of four, into FAFingerPrintPattern objects. It then fills each property through
 * System.Management or the registry and stores one line per pattern: the name, a colon, then the
 * concatenated stringToMD5 of each value. exportDetails joins these lines with '|' and import
 * splits such a string back into lines. diffPrints and patternDiff compare two line sets component
 * by component, weighting each mismatch with lookupImportance.
 */
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;
using System;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Proc;

namespace MireTra.Agnostic.Licensing
{
    /// <summary>
    /// Holds one component's two hash strings, taken from two fingerprints, together with its
    /// weight; diffPrints builds one per matched component and reads isMatch and getImportance from
    /// it.
    /// </summary>
    public class FAFingerPrintHashPatternCompare
    {
        string sComponentName;
        string sCompHash1;
        string sCompHash2;
        FAPatternImportance pImport;
        public  FAFingerPrintHashPatternCompare(string comp, string h1, string h2, FAPatternImportance import)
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
        public bool isMatch()
        {
            // Uses ordinal string equality, so hashes that differ only in letter case count as a
            // mismatch, and two null hashes count as a match.
            return sCompHash2 == sCompHash1;
        }
    }
    /// <summary>
    /// Describes one WMI class or the "Regsitry" pseudo-class: its name, its weight, the property
    /// names to read, and a parallel array holding the value read for each name, index for index.
    /// </summary>
    public class FAFingerPrintPattern
    {
        FAPatternImportance pImport;
        string sComponentName;
        string[] aComponentProperties;
        string[] aComponentPropertiesValue;
        /// <summary>
        /// Property values start as null until setPropertyValue fills them. An explicit null
        /// properties array throws NullReferenceException in setProperties, while omitting the
        /// params gives an empty array and a hash of just the name and colon.
        /// </summary>
        public  FAFingerPrintPattern(string name, FAPatternImportance imp = FAPatternImportance.LOW, params string[] properties)
        {
            setName(name);
            setProperties(properties);
            setImportance(imp);
            
        }
        void setImportance(FAPatternImportance i)
        {
            pImport = i;
        }
        FAPatternImportance getImportance()
        {
            return pImport;
        }
        void setName(string name)
        {
            sComponentName = name;
        }
        void setProperties(string[] props)
        {
            aComponentProperties = props;
            // Allocating the value array here keeps it exactly as long as the name array, which
            // the index overload of setPropertyValue relies on for its bounds check.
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
            // Out-of-range indexes, including negative ones, are rejected with false instead of
            // throwing.
            if (iIndex < aComponentPropertiesValue.Length && iIndex > -1)
            {
                aComponentPropertiesValue[iIndex] = sValue;
                return true;
            }
            return false;
        }
        public bool setPropertyValue(string sPropName, string sValue)
        {
            // Sets only the first property with this exact, case-sensitive name; a later duplicate
            // of the name keeps its old value.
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
        public string getHash()
        {
            // For example, a pattern named X with two values gives "X:" followed by both
            // stringToMD5 results with no separator, so diffPrints can take the name before the
            // ':' and the hash text after it.
            string sRes = getName() + ":";
            foreach (string s in aComponentPropertiesValue)
            {
                sRes += FASecurityFunctions.stringToMD5(s);
            }
            return sRes;
        }
        public bool hasProperty(string sProp)
        {
            for (int i = 0; i < aComponentProperties.Length; i++)
            {
                if (aComponentProperties[i] == sProp)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// The bool constructor ignores its argument and leaves the line list empty, so exportDetails
    /// throws until import or refresh fills the list.
    /// </summary>
    public class FAFingerPrint
    {
        List<string> sComponentPrints = new List<string>();
        
        public FAFingerPrint(params FAPatternOrigin[] pats)
        {
            refresh( pats);
        }
        public FAFingerPrint(bool bNoPrints) { }

        public void refresh(params FAPatternOrigin[] pats)
        {
            // Clearing first makes refresh replace the previous lines rather than append to them;
            // the three steps must run in this order because gatherEvidence fills the values that
            // getHash reads.
            sComponentPrints.Clear();
            FAFingerPrintPattern[] fPats = generatePrints(pats);
            fPats = gatherEvidence(fPats);
            processPrints(fPats);
        }
        public static int diffPrints(string [] aThis, string [] aThat)
        {
            // Starts the score at the absolute difference in line counts, e.g. 4 lines against 3
            // gives 1; later mismatches can only raise it.
            int iDifference = aThis.Length - aThat.Length;
            if (iDifference < 0)
            { 
                iDifference = aThat.Length - aThis.Length; 
            }
            foreach (string s in aThis)
            {
                string [] aDetails = s.Split(':');
                for (int i = 0; i < aThat.Length; i++)
                { 
                    // Uses only the first aThat line that begins with this component's name; aThis
                    // lines with no counterpart add nothing beyond the count difference.
                    if (aThat[i].StartsWith(aDetails[0]))
                    {
                        // The second hash is the aThat line with the "name:" text removed.
                        // aDetails[1] throws IndexOutOfRangeException if the aThis line has no
                        // ':'. The weight comes from lookupImportance by name, not from the
                        // pattern that produced the line.
                        FAFingerPrintHashPatternCompare cp = new FAFingerPrintHashPatternCompare(aDetails[0], aDetails[1], aThat[i].Replace(aDetails[0] + ":", ""), lookupImportance(aDetails[0]));
                    
                        if (cp.isMatch()) { break; }
                        // A mismatch scores its importance's enum value plus one, and the score
                        // keeps the larger of that and its current value, so the result is a
                        // maximum, not a sum. Example: a count difference of 1, then a mismatch
                        // whose importance casts to 2, gives 3; a later mismatch casting to 0
                        // gives 1 and leaves 3.
                        int iForDiff = (int)cp.getImportance();
                        iForDiff =  iForDiff + 1; 
                        if (iDifference >= iForDiff) { break; }
                        iDifference = iForDiff; break;
                        
                    }
                }

            }
            return iDifference;
        }
        public int patternDiff(string s)
        {
            // The argument is expected in exportDetails format, with lines joined by '|'.
            string [] aThis = exportDetailsArray();
            string [] aThat = s.Split('|');
            return diffPrints(aThis, aThat);
        }
        public static FAPatternImportance lookupImportance(string sComponent)
        {
            // Unknown names, including an empty string, fall through to HIG.
            switch(sComponent)
            {
                case "Win32_BaseBoard":                         return FAPatternImportance.HIG;
                case "Win32_BIOS":                              return FAPatternImportance.HIG;
                case "Win32_Processor":                         return FAPatternImportance.HIG;
                case "Regsitry":                                return FAPatternImportance.HIG;
                case "Win32_DiskDrive":                         return FAPatternImportance.MED;
                case "Win32_PhysicalMemory":                    return FAPatternImportance.MED;
                case "Win32_NetworkAdapterConfiguration":       return FAPatternImportance.LOW;
            }
            return FAPatternImportance.HIG;
        }
        FAFingerPrintPattern[] generatePrints(params FAPatternOrigin[] pats)
        {
            List<FAFingerPrintPattern> pPats = new List<FAFingerPrintPattern>();
            // A null or empty origin list, which is what refresh or the constructor receives when
            // called with no arguments, selects the four default patterns; duplicated origins
            // produce duplicated patterns and lines.
            if (pats != null && pats.Length > 0)
            {
                foreach (FAPatternOrigin p in pats)
                {
                    pPats.Add(generateStandardPattern(p));
                }

            }
            else
            {
                pPats.AddRange(generateDefaultPatterns());
            }
            return pPats.ToArray();
        }

        FAFingerPrintPattern generateStandardPattern(FAPatternOrigin o)
        {
            switch (o)
            {
                case FAPatternOrigin.Win32_BaseBoard:
                    return new FAFingerPrintPattern("Win32_BaseBoard", FAPatternImportance.HIG, new string[] { "Model", "PartNumber", "SerialNumber", "Version" });
                
                case FAPatternOrigin.Win32_BIOS:
                    return new FAFingerPrintPattern("Win32_BIOS", FAPatternImportance.HIG, new string[] { "IdentificationCode", "SerialNumber" });

                case FAPatternOrigin.Win32_DiskDrive:
                    return new FAFingerPrintPattern("Win32_DiskDrive", FAPatternImportance.MED, new string[] { "Model", "SerialNumber", "Signature", "DeviceID" });
                
                case FAPatternOrigin.Win32_NetworkAdapterConfiguration:
                    return new FAFingerPrintPattern("Win32_NetworkAdapterConfiguration", FAPatternImportance.LOW, new string[] { "MACAddress", "IPAddress" });
                
                case FAPatternOrigin.Regsitry:
                    return new FAFingerPrintPattern("Regsitry", FAPatternImportance.HIG,
                        new string[] { "Reg_MachineGUID", "Reg_ComputerName" });


                case FAPatternOrigin.Win32_PhysicalMemory:
                    return new FAFingerPrintPattern("Win32_PhysicalMemory", FAPatternImportance.MED,
                        new string[] { "Manufacturer", "MemoryType", "SerialNumber" });

                case FAPatternOrigin.Win32_Processor:
                // Any origin not listed above, as well as Win32_Processor, builds the processor
                // pattern.
                default:
                    return new FAFingerPrintPattern("Win32_Processor", FAPatternImportance.HIG, new string[] { "UniqueId", "ProcessorId", "Version", "DeviceID" });
            }
        }
        FAFingerPrintPattern[] generateDefaultPatterns()
        {
            // The default set is processor, base board, registry and disk drive; network adapter,
            // BIOS and memory are used only when requested explicitly.
            return new List<FAFingerPrintPattern>()
            {
                generateStandardPattern(FAPatternOrigin.Win32_Processor),
                generateStandardPattern(FAPatternOrigin.Win32_BaseBoard),
                generateStandardPattern(FAPatternOrigin.Regsitry),
                generateStandardPattern(FAPatternOrigin.Win32_DiskDrive)
            }.ToArray();
        }
       
        // Get
        //      sAddress            "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Cryptography". Do not include the Value name here.
        //      sKey                "MachineGuid". 
        // Return value is the registry value as string. If the value is missing, returns "Not Found";
        // if the key is missing, returns an empty string.

        string getRegValue(string sAddress, string sKey)
        {
            object o  = Registry.GetValue(sAddress, sKey, "Not Found");
            if (o != null)
            {
                return o.ToString();
            }
            return "";
        }
        /// <summary>
        /// Fills every property of every pattern in place and returns the same array.
        /// </summary>
        FAFingerPrintPattern[] gatherEvidence(FAFingerPrintPattern[] fPats)
        {
            for (int i = 0; i < fPats.Length; i++)
            {
                // For Regsitry both properties take the registry branches, so this class is never
                // queried for them.
                // Where WMI is not implemented (Mono), the class's properties stay "".
                ManagementClass mClass = null;
                // Only NotImplementedException is swallowed, which leaves mClass null so
                // WMI-backed properties keep the empty default; other exceptions, including those
                // from GetInstances below, are not caught here and propagate out of refresh.
                try { mClass = new ManagementClass(fPats[i].getName()); } catch (NotImplementedException) { }
                //Really dirty when the data source is not straightforwards
                foreach (string sKey in fPats[i].getProperties())
                {
                    string sValue = "";
                    switch (sKey)
                    {
                        case ("Reg_MachineGUID"):
                            // Both registry reads pass their key path and value name through
                            // FASecurityFunctions.fromBase64 before calling getRegValue, so a
                            // missing value stores "Not Found" and a missing key stores "".
                            sValue = getRegValue(FASecurityFunctions.fromBase64("SEtFWV9MT0NBTF9NQUNISU5FXFNPRlRXQVJFXE1pY3Jvc29mdFxDcnlwdG9ncmFwaHk="), FASecurityFunctions.fromBase64("TWFjaGluZUd1aWQ="));
                            break;

                        case ("Reg_ComputerName"):
                            sValue = getRegValue(FASecurityFunctions.fromBase64("SEtFWV9MT0NBTF9NQUNISU5FXFNZU1RFTVxDdXJyZW50Q29udHJvbFNldFxDb250cm9sXENvbXB1dGVyTmFtZVxDb21wdXRlck5hbWU="), FASecurityFunctions.fromBase64("Q29tcHV0ZXJOYW1l"));
                                
                            break;

                        default:
                            if (mClass == null) break;
                            // Instances are enumerated afresh for every property key, giving one
                            // WMI query per key. Within an instance the last property with a
                            // matching name wins, and the loop stops at the first instance that
                            // yields a non-empty value; e.g. with two drives where the first
                            // reports a null SerialNumber, the second drive's serial is used.
                            foreach (ManagementObject mObject in mClass.GetInstances())
                            {
                                foreach (PropertyData pd in mObject.Properties)
                                {
                                     if (pd.Name == sKey)
                                     {

                                         if (pd.Value != null)
                                         {
                                             sValue = pd.Value.ToString();
                                         }
                                         else
                                         {
                                             sValue = "";
                                         }
                                     }
                                }
                                if (sValue != "")
                                {
                                    break; }
                            }
                            
                            break;
                    }
                    // sKey comes from this pattern's own property list, so the lookup by name
                    // always finds a slot.
                    fPats[i].setPropertyValue(sKey, sValue);
                }
            }
            return fPats;
        }
        
        void processPrints(FAFingerPrintPattern[] fPats)
        {
            foreach(FAFingerPrintPattern p in fPats)
            {
                string sLine = p.getHash();
                if (sLine.Length > 0)
                {
                    sComponentPrints.Add(sLine);
                }
            }
        }
        public void import(string s)
        {
            // Replaces the current lines rather than merging with them; an empty string yields one
            // empty line, which exportDetails then rejects.
            sComponentPrints.Clear();
            sComponentPrints.AddRange(s.Split('|'));
        }
        public string[] exportDetailsArray()
        {

            // ToArray returns a new array, so callers cannot change the stored lines through it.
            return sComponentPrints.ToArray();
        }
           
        public string exportDetails()
        {
            string sComponentPrintLine = "";
            foreach (string comp in exportDetailsArray())
            {
                
                        sComponentPrintLine += comp + "|";
                    
            }
            // Strips the trailing '|'. An empty list, or a single empty line that gives just "|",
            // throws FAError_Licence_Digital_Print_Empty instead of returning an empty
            // fingerprint.
            if (sComponentPrintLine.Length > 1)
            {
                sComponentPrintLine = sComponentPrintLine.Substring(0, sComponentPrintLine.Length - 1);
            }
            else
            {
                throw new Error.FAError_Licence_Digital_Print_Empty();
            }
            return sComponentPrintLine;
        }
    }
    
}
