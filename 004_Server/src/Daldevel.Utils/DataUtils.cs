using System;

namespace Daldevel.Utils
{
    public static class DataSetUtils
    {
        public static bool IsNullOrDBNullOrEmpty(object value)
        {
            // Also true for any value whose ToString() is empty, such as an empty string.
            return value == null || value == DBNull.Value || value.ToString().Length == 0;
        }
    }

    public static class ExtensionUtils
    {
        public static Guid ToGuid(string value)
        {
            Guid guid;
            return Guid.TryParse(value, out guid) ? guid : Guid.Empty;
        }
    }
}
