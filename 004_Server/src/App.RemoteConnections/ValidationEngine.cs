using System;

namespace App.RemoteConnections
{
    // Only ValidationForwarder, which nothing calls, uses these: they have no behaviour here.
    class ValidationRequest
    {
    }

    static class ValidationEngine
    {
        /// <summary>
        /// Each delegate is null until assigned, and invoking an unset one throws
        /// NullReferenceException.
        /// </summary>
        public static Func<ValidationRequest, bool> IsValid { get; set; }

        public static Func<string, bool> IsKnownName { get; set; }

        public static Func<ValidationRequest, bool> IsAllowed { get; set; }
    }
}
