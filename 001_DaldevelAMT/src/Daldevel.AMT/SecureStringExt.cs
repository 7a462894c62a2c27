/*
 * Converts between plain strings and SecureString: ToSecureString copies characters into a
 * read-only SecureString, and ToStringValue copies one back out through an unmanaged ANSI buffer.
 * Both return null for null and an empty value for empty input.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Daldevel.AMT
{
    public static class SecureStringExt
    {
        /// <summary>
        /// Returns a secure string object from a string
        /// </summary>
        /// <param name="value">The strin value that needs to be converted</param>
        /// <returns>The secured string</returns>
        public static SecureString ToSecureString(this string value)
        {
            if (value == null)
            {
                return null;
            }
            // The empty case still returns a new read-only instance, so callers can never append
            // to any result of this method.
            if (value.Length == 0)
            {
                var empty = new SecureString();
                empty.MakeReadOnly();

                return empty;
            }
            var result = new SecureString();

            foreach (var current in value)
            {
                result.AppendChar(current);
            }
            result.MakeReadOnly();

            return result;
        }

        public static string ToStringValue(this SecureString secure)
        {
            if (secure == null)
            {
                return null;
            }
            if (secure.Length == 0)
            {
                return string.Empty;
            }

            // ANSI marshaling, so characters outside the system code page may not come back
            // unchanged.
            var stringPtr = Marshal.SecureStringToGlobalAllocAnsi(secure);
            try
            {
                return Marshal.PtrToStringAnsi(stringPtr);
            }
            finally
            {
                // Runs in finally, so the unmanaged copy is zeroed and freed even when reading it
                // throws.
                Marshal.ZeroFreeGlobalAllocAnsi(stringPtr);
            }
        }
    }
}
