using System;

namespace App.RemoteConnections
{
    /// <summary>
    /// Register returns only ServerUnreachable.
    /// </summary>
    public enum RegistrationError
    {
        Success,
        AlreadyRegistered,
        ServerUnreachable,
    }

    // The app's licence: registered only when the licence server accepts the serial. No server answers here,
    // so nothing is registered: the free edition, no Pro feature, no sub mode.
    public static class LicenseManager
    {
        public static bool IsPro
        {
            get { return false; }
        }

        public static bool IsTrial
        {
            get { return false; }
        }

        public static bool SupportsSubMode
        {
            get { return false; }
        }

        public static string EditionName
        {
            get { return "Free"; }
        }

        // the end of the maintenance that a serial pays for, as the licence server says; none without it
        public static DateTime? GetMaintenanceDate(string serial, bool skipCheck)
        {
            return null;
        }

        // no licence server answers here: registering fails
        public static RegistrationError Register(bool silent)
        {
            return RegistrationError.ServerUnreachable;
        }

        /// <summary>
        /// Always returns false after showing the warning.
        /// </summary>
        public static bool ShowNagMessage(string message)
        {
            AppContext.UserNotifier.ShowWarning(message);
            return false;
        }
    }

    public static class EditionChecker
    {
        /// <summary>
        /// Follows LicenseManager, so it is always false.
        /// </summary>
        public static bool SupportsSubMode
        {
            get { return LicenseManager.SupportsSubMode; }
        }
    }
}
