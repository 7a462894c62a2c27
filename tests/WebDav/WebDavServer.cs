using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests.WebDav
{
    // A real WebDAV server for the tests: Debian's nginx with its DAV modules, on 127.0.0.1 at a free port,
    // serving a temporary root folder behind Basic authentication (UserName / Password). Stopped on Dispose.
    public sealed class WebDavServer : IDisposable
    {
        public const string UserName = "tester";
        public const string Password = "webdav-secret";

        private readonly Process process;

        public WebDavServer()
        {
            Folder = Path.Combine(Path.GetTempPath(), "webdav-" + Guid.NewGuid().ToString("N"));
            Root = Path.Combine(Folder, "root");
            Directory.CreateDirectory(Root);
            Port = Ports.Free();
            File.WriteAllText(Path.Combine(Folder, "htpasswd"), UserName + ":{PLAIN}" + Password + "\n");
            string config = Path.Combine(Folder, "nginx.conf");
            File.WriteAllText(config, string.Join("\n",
                "load_module /usr/lib/nginx/modules/ngx_http_dav_ext_module.so;",
                "daemon off;",
                "master_process off;",
                "pid " + Folder + "/nginx.pid;",
                "error_log " + Folder + "/error.log;",
                "events { worker_connections 64; }",
                "http {",
                "  access_log off;",
                "  client_body_temp_path " + Folder + "/body;",
                "  proxy_temp_path " + Folder + "/proxy;",
                "  fastcgi_temp_path " + Folder + "/fastcgi;",
                "  uwsgi_temp_path " + Folder + "/uwsgi;",
                "  scgi_temp_path " + Folder + "/scgi;",
                "  server {",
                "    listen 127.0.0.1:" + Port + ";",
                "    root " + Root + ";",
                "    location / {",
                "      dav_methods PUT DELETE MKCOL COPY MOVE;",
                "      dav_ext_methods PROPFIND OPTIONS;",
                "      auth_basic webdav;",
                "      auth_basic_user_file " + Folder + "/htpasswd;",
                "    }",
                "  }",
                "}", ""));
            process = Process.Start(new ProcessStartInfo("/usr/sbin/nginx", "-e " + Folder + "/error.log -p " + Folder + " -c " + config)
            {
                UseShellExecute = false,
            });
            WaitUntilListening();
        }

        public string Host
        {
            get { return "127.0.0.1"; }
        }

        public int Port { get; private set; }

        // the folder that the server serves
        public string Root { get; private set; }

        private string Folder { get; set; }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
            process.Dispose();
            Directory.Delete(Folder, true);
        }

        private void WaitUntilListening()
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < deadline)
            {
                if (process.HasExited)
                {
                    throw new InvalidOperationException("nginx exited: " + ReadLog());
                }
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }
            Dispose();
            throw new TimeoutException("nginx did not listen on port " + Port);
        }

        private string ReadLog()
        {
            string log = Path.Combine(Folder, "error.log");
            return File.Exists(log) ? File.ReadAllText(log) : string.Empty;
        }
    }

    // Tests that need the server: [Collection(WebDavCollection.Name)] and take a WebDavServer in their constructor.
    [CollectionDefinition(Name)]
    public class WebDavCollection : ICollectionFixture<WebDavServer>
    {
        public const string Name = "WebDAV server";
    }
}
