namespace Services.Core
{
    using System;

    // Biometric authentication needs macOS Sierra (10.12) or higher.
    public static class MacOSVersion
    {
        /// <summary>
        /// Version(10, 12) compares lower than 10.12.0, so 10.12 itself meets this.
        /// </summary>
        public static readonly Version RequiredVersion = new Version(10, 12);

        // the version of macOS the app runs on
        public static Version CurrentVersion()
        {
            return MonoMac.Foundation.NSProcessInfo.ProcessInfo.OperatingSystemVersion;
        }
    }
}
