namespace Avail.Sync
{
    using System;
    using Avail.Sync.Windows;

    /// <summary>
    /// Makes keys that grow in the order SQL Server sorts uniqueidentifier values, so new rows go
    /// to the end of an index.
    /// </summary>
    public static class SequentialGuid
    {
        private static readonly object _locker = new object();
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static bool _nativeAvailable = true;
        private static long _lastMilliseconds;
        private static ushort _sequence;

        public static Guid NewSqlCompatibleGuid()
        {
            if (_nativeAvailable)
            {
                try
                {
                    Guid guid;
                    int result = Rpcrt4.UuidCreateSequential(out guid);
                    if (result == (int)Rpcrt4.RpcUuidCodes.RPC_S_OK || result == (int)Rpcrt4.RpcUuidCodes.RPC_S_UUID_LOCAL_ONLY)
                    {
                        // The first three fields are stored little-endian; SQL Server compares
                        // them byte by byte, so their bytes are reversed to make the time order hold.
                        byte[] s = guid.ToByteArray();
                        byte[] t = new byte[16];
                        t[3] = s[0];
                        t[2] = s[1];
                        t[1] = s[2];
                        t[0] = s[3];
                        t[5] = s[4];
                        t[4] = s[5];
                        t[7] = s[6];
                        t[6] = s[7];
                        Array.Copy(s, 8, t, 8, 8);
                        return new Guid(t);
                    }
                }
                catch (DllNotFoundException)
                {
                    _nativeAvailable = false;
                }
                catch (EntryPointNotFoundException)
                {
                    _nativeAvailable = false;
                }
            }

            return NewManagedSequentialGuid();
        }

        /// <summary>
        /// Where rpcrt4 is not there: random bytes, with the milliseconds since 1900 in the last six
        /// bytes and a counter for keys made in the same millisecond in bytes 8 and 9, the bytes
        /// SQL Server compares first.
        /// </summary>
        private static Guid NewManagedSequentialGuid()
        {
            byte[] bytes = Guid.NewGuid().ToByteArray();
            long milliseconds;
            ushort sequence;

            lock (_locker)
            {
                milliseconds = (long)(DateTime.UtcNow - BaseDate).TotalMilliseconds;
                if (milliseconds <= _lastMilliseconds)
                {
                    milliseconds = _lastMilliseconds;
                    _sequence++;
                }
                else
                {
                    _lastMilliseconds = milliseconds;
                    _sequence = 0;
                }
                sequence = _sequence;
            }

            bytes[8] = (byte)(sequence >> 8);
            bytes[9] = (byte)sequence;
            for (int i = 0; i < 6; i++)
            {
                bytes[15 - i] = (byte)(milliseconds >> (8 * i));
            }
            return new Guid(bytes);
        }
    }
}
