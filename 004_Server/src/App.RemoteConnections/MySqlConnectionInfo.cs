/*
 * Supplies host and database values for a data source, reading them from the parent when the
 * parent is a MySQLConnectionDataSource and otherwise deferring to the base class. Host and schema
 * labels come from the shared FieldLabels resources.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace App.RemoteConnections {
    public class MySqlConnectionInfo : DataSourceBase {
        public MySqlConnectionInfo() {
        }
        protected override string DatabaseName {
            get {
                // A parent of any other type, or a null parent, fails the type test and uses the
                // base implementation.
                if (!(base.Parent is MySQLConnectionDataSource)) {
                    return base.DatabaseName;
                }
                return ((MySQLConnectionDataSource)base.Parent).Database;
            }
        }
        protected override string SchemaLabel {
            get {
                return FieldLabels.lblSchema;
            }
        }
        protected override string HostName {
            get {
                // The same parent test as DatabaseName keeps the host and database drawn from one
                // source.
                if (!(base.Parent is MySQLConnectionDataSource)) {
                    return base.HostName;
                }
                return ((MySQLConnectionDataSource)base.Parent).Host;
            }
        }
        protected override string HostLabel {
            get {
                return FieldLabels.lblHost;
            }
        }
    }
}
