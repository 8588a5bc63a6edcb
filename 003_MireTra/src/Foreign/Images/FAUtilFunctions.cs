using System;
using System.Collections.Generic;
using Aspose.Imaging;

namespace MireTra.Foreign.Images
{
    /// <summary>
    /// Class containing functions to help with the conversion of one PARAMETER to one that is used by Aspose
    /// </summary>
    public static class FAUtilFunctions
    {
        /// <summary>
        /// Converts the color name to an <see cref="Aspose.Imaging.Color"/>
        /// http://docs.aspose.com/display/imagingnet/List+of+Supported+Color+Constant+Names
        /// </summary>
        public static Aspose.Imaging.Color StringToAsposeColor(String sColorName)
        {
            // Looks up a named colour constant, so the string must be a known colour name.
            return Aspose.Imaging.Color.FromName(sColorName);
        }

       
    }
}
