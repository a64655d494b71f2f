/*
 * Converts a SecureString to a plain string and a plain string to a read-only SecureString.
 */
using Common.Logging;
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Hydrogen.Net.Core.Extensions
{
    public static class SecureStringExtension
    {
        static readonly ILog LOG = LogManager.GetLogger("Hydrogen.Net.Core");

        /// <summary>
        /// helper method for converting SecureStrings into strings
        /// </summary>
        public static string ConvertToUnsecureString(this SecureString securePassword)
        {
            if (securePassword == null)
                throw new ArgumentNullException("securePassword");

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                // Copies the secure contents into an unmanaged UTF-16 buffer and builds a managed
                // string from it. The finally block zeroes and frees that buffer even if the copy
                // throws.
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        public static SecureString ConvertToSecureString(this string password)
        {
            if (password == null)
                throw new ArgumentNullException(nameof(password));

            unsafe
            {
                // Pinning keeps the string's characters at a fixed address while the SecureString
                // constructor reads Length characters through the pointer. MakeReadOnly then
                // blocks any later change to the result.
                fixed (char* passwordChars = password)
                {
                    SecureString securePassword = new SecureString(passwordChars, password.Length);
                    securePassword.MakeReadOnly();
                    return securePassword;
                }
            }
        }
    }
}
