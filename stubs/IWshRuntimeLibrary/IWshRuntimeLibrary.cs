// Stand-in for IWshRuntimeLibrary, the COM interop of the Windows Script Host, with only the
// members the tray calls. WshShell.CreateShortcut gives a shortcut object; its Save() writes a
// Shell Link (.lnk) file at the path asked for, holding the description, the target path and
// the icon location.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string Description { get; set; }
        string IconLocation { get; set; }
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShell
    {
        /// <summary>
        /// A shortcut to be saved at the given path. Nothing is written until Save().
        /// </summary>
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshShortcut : IWshShortcut
    {
        // Shell link header values
        private const int HeaderSize = 0x4C;
        private static readonly Guid LinkCLSID = new Guid("00021401-0000-0000-C000-000000000046");
        private const uint HasName = 0x4, HasRelativePath = 0x8, HasIconLocation = 0x40, IsUnicode = 0x80, HasExpString = 0x200;
        private const uint EnvironmentVariableDataBlockSignature = 0xA0000001;
        private const int SW_SHOWNORMAL = 1;

        public string FullName { get; private set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }
        public string TargetPath { get; set; }

        public WshShortcut(string fullName)
        {
            FullName = fullName;
            Description = "";
            IconLocation = "";
            TargetPath = "";
        }

        public void Save()
        {
            using (BinaryWriter bw = new BinaryWriter(new FileStream(FullName, FileMode.Create, FileAccess.Write), Encoding.Unicode))
            {
                long now = DateTime.Now.ToFileTime();

                // ShellLinkHeader
                bw.Write(HeaderSize);
                bw.Write(LinkCLSID.ToByteArray());
                bw.Write(HasName | HasRelativePath | HasIconLocation | IsUnicode | HasExpString);
                bw.Write((uint)0);          // file attributes
                bw.Write(now);              // creation time
                bw.Write(now);              // access time
                bw.Write(now);              // write time
                bw.Write((uint)0);          // file size
                bw.Write(0);                // icon index
                bw.Write(SW_SHOWNORMAL);
                bw.Write((ushort)0);        // hot key
                bw.Write((ushort)0);
                bw.Write((uint)0);
                bw.Write((uint)0);

                // StringData: name, relative path, icon location
                WriteString(bw, Description);
                WriteString(bw, TargetPath);
                WriteString(bw, IconLocation);

                // EnvironmentVariableDataBlock carrying the target path
                bw.Write((uint)0x314);
                bw.Write(EnvironmentVariableDataBlockSignature);
                bw.Write(FixedBytes(Encoding.Default.GetBytes(TargetPath), 260));
                bw.Write(FixedBytes(Encoding.Unicode.GetBytes(TargetPath), 520));

                // TerminalBlock
                bw.Write((uint)0);
            }
        }

        private static void WriteString(BinaryWriter bw, string value)
        {
            bw.Write((ushort)value.Length);
            bw.Write(Encoding.Unicode.GetBytes(value));
        }

        private static byte[] FixedBytes(byte[] value, int size)
        {
            byte[] buffer = new byte[size];
            Array.Copy(value, buffer, Math.Min(value.Length, size - 2));
            return buffer;
        }
    }
}
