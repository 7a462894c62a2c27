/*
 * Holds one shared settings object: a single instance is created when the type initialises, and
 * both AppSettings.Defaults and AppOptions.Defaults return it, so a change made through either is
 * seen through the other. The constructor gives the registration strings empty values and turns on
 * embedded opening and default sorting, while every other value keeps its type default.
 * DataSources is not stored here but read live from DataSourceManager on each get.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App.RemoteConnections
{
    // The user's settings of the app (one set: AppSettings.Defaults, also AppOptions.Defaults and AppContext.Settings).
    public class AppSettings
    {
        private static readonly AppSettings defaults = new AppSettings();

        public AppSettings()
        {
            this.RegistrationSerial = String.Empty;
            this.RegistrationName = String.Empty;
            this.DefaultOpenEmbedded = true;
            this.UseDefaultSort = true;
        }

        public static AppSettings Defaults
        {
            get { return defaults; }
        }

        public DebugLevel DebugLevel { get; set; }

        public string RegistrationSerial { get; set; }

        public string RegistrationName { get; set; }

        public ConnectionDisplayMode RDPDisplayMode { get; set; }

        public int RDPDisplayMonitor { get; set; }

        public FtpApplication DefaultFtpApplication { get; set; }

        public WebBrowserApplication DefaultLogMeInApplication { get; set; }

        public VNCApplication DefaultVNCApplication { get; set; }

        public WebBrowserApplication DefaultWebBrowserApplication { get; set; }

        public bool DefaultOpenEmbedded { get; set; }

        public bool UseDefaultSort { get; set; }

        /// <summary>
        /// Read in seconds: ConnectionHelpers.WaitStartupDelay multiplies it by 1000 for
        /// Thread.Sleep, so 0 means no wait.
        /// </summary>
        public int StartupDelay { get; set; }

        public bool IgnoreFilter { get; set; }

        public bool UseLegacyHelper { get; set; }

        public DataSource[] DataSources
        {
            get { return DataSourceManager.DataSources; }
        }

        // the folder of the sandboxed RDP helper; empty: the app bundle's
        public string SandboxedRDPPath { get; set; }

        /// <summary>
        /// A level of None never counts as enabled, even when DebugLevel is None too; any other
        /// level is enabled when it is at or below the configured level in the enum's order.
        /// </summary>
        public bool IsDebug(DebugLevel level)
        {
            return level != DebugLevel.None && this.DebugLevel >= level;
        }
    }

    public static class AppOptions
    {
        public static AppSettings Defaults
        {
            get { return AppSettings.Defaults; }
        }
    }
}
