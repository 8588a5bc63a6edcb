/*
 * Represents a file whose content is generated as text rather than read from disk. Subclasses
 * supply that text by overriding getFormattedDataString, and this class writes it to a path or
 * wraps it, or the exported variables, in a stream. Only one stream is held at a time: each
 * stream-returning method disposes the previous stream before storing and returning the new one. A
 * caller must therefore finish with a returned stream before asking for another.
 */
using System;
using System.Net.Mail;
using System.IO;
using System.Xml.Linq;
using Aspose.Words;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic.Error;

namespace MireTra.Native.Files
{
    public class FAMetaFile : FAFileType
    {
        /// <summary>
        /// The single stream handed out by the getters, kept so it can be disposed on the next
        /// request or in the finalizer.
        /// </summary>
        private System.IO.Stream sFormattedStream;

        /// <summary>
        /// The first two constructors pass true to the base and set the MIME type to text/plain,
        /// while the last two do not call setMIMEType here.
        /// </summary>
        public FAMetaFile(string id, string sPath, string sLogBase, string sType) : base(id, sPath, sLogBase, sType, true) { setMIMEType(""); }
        public FAMetaFile(string sPath, string sLogBase, string sType) : base(sPath, sLogBase, sType, true) { setMIMEType(""); }
        public FAMetaFile(string sPath, string sType) : base(sPath, sType) { /* Do nothing. */ }
        public FAMetaFile(XElement e, string sType = "") : base(e, sType) { /* Do nothing. */ }

        ~FAMetaFile()
        {
            disposeFormattedStream();
        }

        public override void setMIMEType(string sPath)
        {
            // MIME type relies on the specific file type and must be inherited.
            setVariable<String>(LANG.func_var_string_mime_type, "text/plain", FAVariableType.STRING);
        }

        public void saveFormattedDataString(string sPath, bool bOverwrite)
        {
            // The text first goes to a unique name derived from sPath. With overwrite that file
            // then replaces the existing one; otherwise the original file is left untouched.
            string sTarget = sPath;
            sPath = FAFileFunctions.getUniqueName(sPath);
            try
            {
                System.IO.File.WriteAllText(sPath, getFormattedDataString());
                // When the unique name equals the target, the text was already written in place
                // and no move is needed.
                if (bOverwrite && sPath != sTarget)
                {
                    FAFileFunctions.deleteFile(sTarget);
                    System.IO.File.Move(sPath, sTarget);
                }
            }
            catch (System.Exception e)
            {
                // Failures while writing, deleting or moving are logged as a warning rather than
                // rethrown.
                warning(LANG.file_log_write_exception_2p, new string[] { e.Message, e.StackTrace });
            }
        }

        public virtual string getFormattedDataString()
        {
            // Every derived type must override this, since all save and stream methods depend on
            // it.
            throw new FAError_UnimplementedInheretedFunction();
        }

        public void setFormattedStream(Stream s)
        {
            sFormattedStream = s;
        }

        public Stream getFormattedStream()
        {
            return sFormattedStream;
        }

        public void disposeFormattedStream()
        {
            // Disposing when the field is null is skipped, so repeated calls are harmless.
            if (getFormattedStream() != null)
            {
                sFormattedStream.Dispose();
                setFormattedStream(null);
            }
        }

        public virtual Stream getFormattedDataStringAsStream()
        {
            disposeFormattedStream();
            setFormattedStream(MireTra.Agnostic.FATypeConversionFunctions.stringToStream(getFormattedDataString()));
            return getFormattedStream();
        }

        /// <summary>
        /// Same as the method above but uses the ASCII conversion.
        /// </summary>
        public virtual Stream getFormattedDataASCIIStringAsStream()
        {
            disposeFormattedStream();
            setFormattedStream(MireTra.Agnostic.FATypeConversionFunctions.stringToStreamASCII(getFormattedDataString()));
            return getFormattedStream();
        }

        public virtual Stream getVariablesAsStream()
        {
            disposeFormattedStream();
            // Streams the text form of exportVariables instead of the formatted data.
            setFormattedStream(MireTra.Agnostic.FATypeConversionFunctions.stringToStream(exportVariables().ToString()));
            return getFormattedStream();
        }

        public virtual Stream getVariablesASCIIAsStream()
        {
            disposeFormattedStream();
            setFormattedStream(MireTra.Agnostic.FATypeConversionFunctions.stringToStreamASCII(exportVariables().ToString()));
            return getFormattedStream();
        }

        public override bool exists()
        {
            // A generated file is always reported as absent on disk.
            return false;
        }
    }

}
