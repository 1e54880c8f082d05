/*
 * Converts between plain strings and SecureString: it builds one from characters, reads its text
 * back through unmanaged memory, and replaces its contents.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace BelviLix.AutoDesign.Common.Extensions
{
    internal static class SecureStringExtensions
    {
        public static SecureString ToSecureString(this string plainStr)
        {
            var secureString = new SecureString();
            secureString.Clear();
            // Enumerating a null plainStr throws NullReferenceException here.
            foreach (var c in plainStr)
            {
                secureString.AppendChar(c);
            }
            return secureString;
        }

        public static string GetValue(this SecureString secureString)
        {
            var valuePtr = IntPtr.Zero;
            try
            {
                // The text is copied to unmanaged memory and then into a managed string; the
                // finally block zeroes and frees the unmanaged copy even if the read fails.
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        public static void SetValue(this SecureString secureString, string value)
        {
            // Clearing first makes the new value replace the old one instead of appending to it.
            secureString.Clear();
            // A null value leaves the SecureString empty.
            if (value != null)
            {
                foreach (var c in value)
                {
                    secureString.AppendChar(c);
                }
            }
        }
    }
}
