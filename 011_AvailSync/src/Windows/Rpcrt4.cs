namespace Avail.Sync.Windows
{
    using System.Runtime.InteropServices;

    internal static class Rpcrt4
    {
        /// <summary>
        /// Native win32 method to generate a sequential guid
        /// </summary>
        [DllImport("rpcrt4.dll", SetLastError = true)]
        internal static extern int UuidCreateSequential(out System.Guid value);

        /// <summary>
        /// Result codes returned by UuidCreateSequential. Zero means success, and the other two
        /// values are non-zero statuses.
        /// </summary>
        internal enum RpcUuidCodes : int
        {
            RPC_S_OK = 0,
            RPC_S_UUID_LOCAL_ONLY = 1824,
            RPC_S_UUID_NO_ADDRESS = 1739
        }
    }
}
