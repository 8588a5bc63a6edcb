/*
 * Converts arrays element by element with Array.ConvertAll: variables to their values, files to
 * their ToString text, and IPOs to the input, process or output type. A null array makes
 * ConvertAll throw ArgumentNullException.
 */
using System;
using MireTra.Native.IPOs;
using MireTra.Native.Files;
using MireTra.Agnostic.Variables;
using MireTra.Native.IPOs.Inputs;
using MireTra.Native.IPOs.Processes;
using MireTra.Native.IPOs.Outputs;

namespace MireTra.Native.Utility
{
    public class FATypeConversionFunctions
    {
        public static string[] convertVariableArrayToValueArray(FAVariable[] v)
        { return Array.ConvertAll<FAVariable, string>(v, new Converter<FAVariable, string>(faVariableToValue)); }

        /// <summary>
        /// A null variable becomes an empty string instead of failing the whole conversion.
        /// </summary>
        private static string faVariableToValue(FAVariable v)
        {
            if (v == null)
                return "";
            return v.getValue();
        }

        public static string[] convertFAFileArrayToStringArray(FAFileType[] f)
        { return Array.ConvertAll<FAFileType, string>(f, new Converter<FAFileType, string>(faFileToString)); }

        /// <summary>
        /// A null element throws here, unlike in the variable conversion.
        /// </summary>
        private static string faFileToString(FAFileType f)
        { return f.ToString(); }

        public static FAInput[] convertIPOsToInputs(FAIPO[] i)
        { return Array.ConvertAll<FAIPO, FAInput>(i, new Converter<FAIPO, FAInput>(faIPOToInput)); }

        /// <summary>
        /// Each cast throws InvalidCastException for an IPO of another type, so a mixed array fails
        /// as a whole; null elements pass through as null.
        /// </summary>
        private static FAInput faIPOToInput(FAIPO i)
        { return (FAInput) i; }

        public static FAProcess[] convertIPOsToProcesses(FAIPO[] i)
        { return Array.ConvertAll<FAIPO, FAProcess>(i, new Converter<FAIPO, FAProcess>(faIPOToProcess)); }

        private static FAProcess faIPOToProcess(FAIPO i)
        { return (FAProcess)i; }

        public static FAOutput[] convertIPOsToOutputs(FAIPO[] i)
        { return Array.ConvertAll<FAIPO, FAOutput>(i, new Converter<FAIPO, FAOutput>(faIPOToOutput)); }

        private static FAOutput faIPOToOutput(FAIPO i)
        { return (FAOutput)i; }
    }
}
