// Plain stand-in for the BITS transfer API (SharpBits.Base): only the members Avail.Sync calls.
namespace SharpBits.Base
{
    public class BitsFileInfo
    {
        public BitsFileInfo(string remoteName, string localName)
        {
            RemoteName = remoteName;
            LocalName = localName;
        }

        public string RemoteName { get; private set; }

        public string LocalName { get; private set; }
    }
}
