/*
 * This is the command-line entry point. With exactly two arguments, it deserialises an
 * FAPrinterSettings object from the file named by the second argument and passes it with the first
 * argument to FAPrintFunctions.print. With any other argument count, it exits without doing
 * anything.
 */
using MireTra;
using MireTra.Agnostic.Properties;

using MireTra.Agnostic.Printing;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Extensions;
using MireTra.Agnostic;
using MireTra.Agnostic.File;

using System.Runtime.ConstrainedExecution;

using System.Management;
using System.Windows;

using MireTra.Agnostic.Security;


namespace MireTra.Foreign
{
    class Program
    {
        static void Main(string[] args)
        {
            if (2 == args.Length)
            {
                FAPrinterSettings fa = (FAPrinterSettings)FAFileFunctions.deserialiseObjectOfTypeFromPath(typeof(FAPrinterSettings), args[1]); ;
                MireTra.Foreign.PDF.FAPrintFunctions.print(args[0], fa);
            }


        }
    }
}
