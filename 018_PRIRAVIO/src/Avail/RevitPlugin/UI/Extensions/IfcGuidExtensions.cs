using System;

namespace Avail.RevitPlugin.UI.Extensions
{
    /// <summary>
    /// IFC identifiers: a GUID written as 22 characters of the IFC base-64 alphabet (the first
    /// character carries 2 bits, each further group of 4 characters 3 bytes).
    /// </summary>
    public static class IfcGuidExtensions
    {
        private const string IFC_CHARACTERS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        /// <summary>
        /// Turns a 22-character IFC identifier back into its GUID; any other text throws.
        /// </summary>
        public static Guid FromIfcGUID(this string ifcGuid)
        {
            if (ifcGuid == null || ifcGuid.Length != 22)
            {
                throw new ArgumentException($"'{ifcGuid}' is not an IFC GUID.", nameof(ifcGuid));
            }

            var bytes = new byte[16];
            bytes[0] = (byte)Decode(ifcGuid, 0, 2);
            for (var group = 0; group < 5; group++)
            {
                var value = Decode(ifcGuid, 2 + group * 4, 4);
                bytes[1 + group * 3] = (byte)(value >> 16);
                bytes[2 + group * 3] = (byte)(value >> 8);
                bytes[3 + group * 3] = (byte)value;
            }

            var data1 = (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
            var data2 = (short)((bytes[4] << 8) | bytes[5]);
            var data3 = (short)((bytes[6] << 8) | bytes[7]);
            return new Guid(data1, data2, data3, bytes[8], bytes[9], bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15]);
        }

        private static uint Decode(string text, int start, int length)
        {
            uint value = 0;
            for (var i = start; i < start + length; i++)
            {
                var digit = IFC_CHARACTERS.IndexOf(text[i]);
                if (digit < 0)
                {
                    throw new ArgumentException($"'{text}' is not an IFC GUID.", nameof(text));
                }

                value = value * 64 + (uint)digit;
            }

            return value;
        }
    }
}
