namespace MireTra.Native.Net
{
    /// <summary>
    /// A product family: its name, its family port and the remote service classes that belong to
    /// it.
    /// </summary>
    public class FARemoteFamilyType
    {
        private string sName;
        private int iPort;
        private string[] sServiceClassNames;

        public FARemoteFamilyType(string sName, int iPort, string[] sServiceClassNames)
        {
            this.sName = sName;
            this.iPort = iPort;
            this.sServiceClassNames = sServiceClassNames;
        }
    }
}
