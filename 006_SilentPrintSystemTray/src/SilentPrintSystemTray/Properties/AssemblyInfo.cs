using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("SilentPrintSystemTray")]
[assembly: AssemblyDescription("SilentPrint3 Client system tray")]
[assembly: AssemblyProduct("SilentPrint3")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("3.0.0.0")]
[assembly: AssemblyFileVersion("3.0.0.0")]
[assembly: InternalsVisibleTo("Tray.Tests")]
