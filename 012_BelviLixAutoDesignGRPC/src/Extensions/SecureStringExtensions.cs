/*
 * Turns a SecureString back into an ordinary managed string by copying it through an unmanaged
 * buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace BelviLix.AutoDesign.GRPC.Extensions
{
	public static class SecureStringExtensions
	{
		#region Public Methods

		// https://www.infosecurity-magazine.com/blogs/encrypting-sensitive-data-memory/

		// cSpell: ignore ptr
		public static string SecureStringToString(this SecureString value)
		{
			var ptr = IntPtr.Zero;
			try
			{
				// The plaintext is copied into unmanaged memory first and then read into a managed
				// string; the returned string is a normal string with no SecureString protection.
				ptr = Marshal.SecureStringToGlobalAllocUnicode(value);
				return Marshal.PtrToStringUni(ptr);
			}
			finally
			{
				// Zeroes the unmanaged copy before freeing it, so the plaintext does not stay
				// behind in that buffer even when reading throws.
				Marshal.ZeroFreeGlobalAllocUnicode(ptr);
			}
		}

		#endregion
	}
}
