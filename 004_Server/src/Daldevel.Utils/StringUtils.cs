using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;

namespace Daldevel.Utils
{
    public static class StringUtils
    {
        public static string NullToEmpty(string value)
        {
            return value ?? String.Empty;
        }

        public static string[] SplitLines(string value)
        {
            if (value == null)
            {
                return new string[0];
            }
            // All line endings split alike: "a\r\nb\rc\n" gives a, b, c and a last empty line.
            return value.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        }

        public static SecureString ToSecureString(this string value)
        {
            SecureString secure = new SecureString();
            // Null gives an empty SecureString, never null.
            if (value != null)
            {
                foreach (char c in value)
                {
                    secure.AppendChar(c);
                }
            }
            // Read-only from here on, so callers can't append to it or change it.
            secure.MakeReadOnly();
            return secure;
        }
    }

    public static class ArrayUtils
    {
        public static bool IsNullOrEmpty<T>(T[] array)
        {
            return array == null || array.Length == 0;
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            // A null array throws, because nothing here checks for null.
            foreach (T item in array)
            {
                action(item);
            }
        }
    }

    public static class FileUtils
    {
        public static string Combine(string folder, string name)
        {
            return Path.Combine(folder, name);
        }

        public static byte[] ReadAllBytes(string file)
        {
            return File.ReadAllBytes(file);
        }
    }

    public static class TempPaths
    {
        public static string TempPath
        {
            get { return Path.GetTempPath(); }
        }
    }
}
