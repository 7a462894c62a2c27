/*
 * Runs parameterized SQL against the MySQL database that a MySQLConnectionDataSource describes.
 * Every public execute method goes through Run. Run uses the transaction's connection when one is
 * given; otherwise it opens a new MySqlConnection from the data source's current settings and
 * disposes it once the command has run. CreateParameter and ToDbValue both turn null into DBNull,
 * and ToDbValue also turns Guid.Empty into DBNull. The scalar helpers turn a null or DBNull result
 * into 0 or default(T).
 */
using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using MySqlConnector;

namespace App.RemoteConnections
{
    // Runs SQL on a MySQL data source's database (MySqlConnector), one connection a call unless a transaction is given.
    public class DataAccess
    {
        private readonly MySQLConnectionDataSource dataSource;

        public DataAccess(MySQLConnectionDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        // the data source's settings as they are now
        private string ConnectionString
        {
            get
            {
                // Rebuilt on every read, so a change to the data source's host, port or
                // credentials applies to the next call.
                MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
                builder.Server = this.dataSource.Host;
                builder.Port = (uint)this.dataSource.Port;
                builder.Database = this.dataSource.Database;
                builder.UserID = this.dataSource.UserName;
                builder.Password = this.dataSource.Password;
                return builder.ConnectionString;
            }
        }

        public static object GuidToDbValue(Guid id)
        {
            // Guid.Empty is stored as NULL, so an unset ID column reads back as NULL rather than
            // as a zero GUID.
            if (id == Guid.Empty)
            {
                return DBNull.Value;
            }
            return id;
        }

        /// <summary>
        /// Unlike CreateParameter, this also maps Guid.Empty: ToDbValue(Guid.Empty) gives
        /// DBNull.Value, while ToDbValue(5) gives 5 unchanged.
        /// </summary>
        public object ToDbValue(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is Guid)
            {
                return GuidToDbValue((Guid)value);
            }
            return value;
        }

        public IDbDataParameter CreateParameter(string name, object value)
        {
            // Only null becomes DBNull here; a Guid.Empty passed in stays a GUID value.
            return new MySqlParameter(name, value ?? DBNull.Value);
        }

        public int ExecuteNonQuery(string sql, IDbDataParameter[] parameters)
        {
            // A timeout of -1 leaves the command's default timeout in place.
            return this.ExecuteNonQuery(sql, null, parameters, -1);
        }

        public int ExecuteNonQuery(string sql, IDbTransaction transaction, IDbDataParameter[] parameters, int timeout)
        {
            return this.Run(transaction, sql, parameters, timeout, command => command.ExecuteNonQuery());
        }

        public int ExecuteScalar(string sql, IDbDataParameter[] parameters)
        {
            object value = this.Run(null, sql, parameters, -1, command => command.ExecuteScalar());
            // Convert.ToInt32 accepts any numeric type, so a long 42 gives 42; null and DBNull
            // both give 0, which makes them indistinguishable from a real 0.
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public T ExecuteScalar<T>(string sql, IDbDataParameter[] parameters)
        {
            object value = this.Run(null, sql, parameters, -1, command => command.ExecuteScalar());
            // This is a direct unboxing cast, so T must match the returned type exactly; a long
            // result read as int throws InvalidCastException.
            return value == null || value == DBNull.Value ? default(T) : (T)value;
        }

        public DataTable GetDataTable(string sql, IDbDataParameter[] parameters)
        {
            return this.Run(null, sql, parameters, -1, command =>
            {
                DataTable table = new DataTable();
                // The reader is disposed inside the action, before Run disposes the connection,
                // and the table keeps its rows after both are gone.
                using (IDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            });
        }

        private T Run<T>(IDbTransaction transaction, string sql, IDbDataParameter[] parameters, int timeout, Func<IDbCommand, T> action)
        {
            // With a transaction, its connection is reused and stays open for the later commands
            // in that transaction.
            IDbConnection connection = transaction != null ? transaction.Connection : new MySqlConnection(this.ConnectionString);
            try
            {
                // Opens only when not already open, so a transaction's open connection is used as
                // it is.
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.Transaction = transaction;
                    if (timeout >= 0)
                    {
                        command.CommandTimeout = timeout;
                    }
                    // parameters must not be null; pass an empty array when there are none.
                    foreach (IDbDataParameter parameter in parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                    // The action runs before the connection is disposed, so any reader must be
                    // fully read inside it, as GetDataTable does.
                    return action(command);
                }
            }
            finally
            {
                // Only a connection created here is disposed; a transaction's connection stays
                // with its caller.
                if (transaction == null)
                {
                    connection.Dispose();
                }
            }
        }
    }
}
