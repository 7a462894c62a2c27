namespace App.RemoteConnections {
    // The labels of a data source's connection fields.
    public static class FieldLabels {
        /// <summary>
        /// These are constants, so their values are compiled into every assembly that uses them.
        /// </summary>
        public const string lblSchema = "Schema";
        public const string lblHost = "Host";
    }
}
