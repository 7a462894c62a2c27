using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using MySqlConnector;

namespace Tests.MySql
{
    // A real database server for the tests: Debian's MariaDB with a fresh data folder in a temporary folder, on 127.0.0.1
    // at a free port, holding one database made from the schema that 004 ships. Stopped and removed on Dispose.
    public sealed class MariaDbServer : IDisposable
    {
        private readonly string folder;
        private readonly Process process;

        public MariaDbServer()
        {
            folder = Path.Combine(Path.GetTempPath(), "mariadb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Port = Ports.Free();
            // When the tests run as root, both the install tool and the server are given
            // --user=root.
            bool root = Environment.UserName == "root";
            string user = root ? " --user=root" : string.Empty;
            // Uses mariadb-install-db where it exists and mysql_install_db otherwise.
            // --no-defaults keeps system option files out, and root is set up so that the admin
            // connection string below needs no password.
            Run(File.Exists("/usr/bin/mariadb-install-db") ? "/usr/bin/mariadb-install-db" : "/usr/bin/mysql_install_db",
                "--no-defaults --auth-root-authentication-method=normal --skip-test-db --datadir=" + folder + "/data" + user);
            // Start does not wait for the server. Connect retries until the socket accepts
            // connections.
            process = Process.Start(new ProcessStartInfo("/usr/sbin/mariadbd",
                "--no-defaults --datadir=" + folder + "/data --socket=" + folder + "/sock --pid-file=" + folder + "/pid" +
                " --bind-address=127.0.0.1 --port=" + Port + " --log-error=" + folder + "/error.log" + user)
            {
                UseShellExecute = false,
            });
            string admin = "Server=" + folder + "/sock;Protocol=Unix;User ID=root;";
            // A random password for each server instance.
            Password = Guid.NewGuid().ToString("N");
            using (MySqlConnection connection = Connect(admin))
            {
                Execute(connection, "CREATE DATABASE " + Database);
                Execute(connection, "CREATE USER '" + UserName + "'@'127.0.0.1' IDENTIFIED BY '" + Password + "'");
                Execute(connection, "GRANT ALL ON " + Database + ".* TO '" + UserName + "'@'127.0.0.1'");
                Execute(connection, "USE " + Database);
                // The schema file is read from the Schema folder next to the test binaries and
                // sent as a single command.
                Execute(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", "MySql.sql")));
            }
        }

        public string Host
        {
            get { return "127.0.0.1"; }
        }

        public int Port { get; private set; }

        public string Database
        {
            get { return "connections"; }
        }

        public string UserName
        {
            get { return "rdm"; }
        }

        public string Password { get; private set; }

        public string ConnectionString
        {
            get { return "Server=" + Host + ";Port=" + Port + ";Database=" + Database + ";User ID=" + UserName + ";Password=" + Password; }
        }

        public MySQLConnectionDataSource DataSource()
        {
            return new MySQLConnectionDataSource { Host = Host, Port = Port, Database = Database, UserName = UserName, Password = Password };
        }

        public void Dispose()
        {
            // The server may already have exited, for example after a failed start.
            if (!process.HasExited)
            {
                process.Kill();
                // Waits up to 10 s for the killed server before the folder is deleted.
                process.WaitForExit(10000);
            }
            process.Dispose();
            Directory.Delete(folder, true);
        }

        // The server needs a moment to open its socket: try for up to 30 s.
        private MySqlConnection Connect(string connectionString)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                MySqlConnection connection = new MySqlConnection(connectionString);
                try
                {
                    connection.Open();
                    return connection;
                }
                catch (Exception) when (DateTime.UtcNow < deadline && !process.HasExited)
                {
                    // Failures are retried every 100 ms only while the deadline has not passed and
                    // the server is still running. Otherwise the exception propagates, so a server
                    // that died fails the fixture at once.
                    connection.Dispose();
                    Thread.Sleep(100);
                }
            }
        }

        private static void Execute(MySqlConnection connection, string sql)
        {
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        private static void Run(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process setup = Process.Start(info))
            {
                // The tool's standard output and error are read and combined. It is given 60 s,
                // and a timeout or a nonzero exit code throws with that output.
                string output = setup.StandardOutput.ReadToEnd() + setup.StandardError.ReadToEnd();
                if (!setup.WaitForExit(60000) || setup.ExitCode != 0)
                {
                    throw new InvalidOperationException(program + " failed: " + output);
                }
            }
        }
    }
}
