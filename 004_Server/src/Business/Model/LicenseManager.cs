using System;
using System.Diagnostics;

namespace App.RemoteConnections
{
    public enum RegistrationError
    {
        Success,
        AlreadyRegistered,
        InvalidSerial,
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

        // registers AppSettings.Defaults.RegistrationSerial with the licence server
        public static RegistrationError Register(bool silent)
        {
            if (String.IsNullOrEmpty(AppSettings.Defaults.RegistrationSerial))
            {
                return RegistrationError.InvalidSerial;
            }
            Trace.WriteLine("The licence server can't be reached: not registered.", "Licence");
            return RegistrationError.ServerUnreachable;
        }

        public static bool ShowNagMessage(string message)
        {
            AppContext.UserNotifier.ShowWarning(message);
            return false;
        }
    }

    public static class EditionChecker
    {
        public static bool SupportsSubMode
        {
            get { return LicenseManager.SupportsSubMode; }
        }
    }
}
