/*
 * Holds the settings a data source imposes on its clients. These are access switches for the two
 * Mac clients, which the constructor turns on, optional minimum and maximum version checks with
 * their version strings and installer paths, and a serial. The two message properties are static,
 * so every instance shares them and they are not part of an instance's serialized form.
 */
using System;

namespace App.RemoteConnections
{
    // The settings a data source imposes on the clients that use it.
    [Serializable]
    public class DataSourceSettings
    {
        public DataSourceSettings()
        {
            // An instance built through this constructor starts with both Mac clients allowed;
            // stored settings must set false to deny access.
            this.AllowAccessMacRDM = true;
            this.AllowAccessMacPVM = true;
        }

        public static string MinimalMacVersionMessage { get; set; }

        public static string MaximalMacVersionMessage { get; set; }

        public bool AllowAccessMacRDM { get; set; }

        public bool AllowAccessMacPVM { get; set; }

        public bool CheckMinimalVersionMac { get; set; }

        public bool CheckMaximalVersionMac { get; set; }

        public string RDMMinimalVersionMac { get; set; }

        public string RDMMaximalVersionMac { get; set; }

        public string RDMInstallerPathMac { get; set; }

        public string PVMMinimalVersionMac { get; set; }

        public string PVMMaximalVersionMac { get; set; }

        public string PVMInstallerPathMac { get; set; }

        public string Serial { get; set; }
    }
}
