/*
 * Connects at launch to a loopback TCP port named on the command line and hands the connection to
 * LocalAuthenticationProxy to serve. It quits when the process whose ID is the second argument
 * terminates.
 */
using System.Net;
using System.Net.Sockets;

using Foundation;
using AppKit;

namespace LocalAuthenticationUtility
{
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
    {
        int processID;
        LocalAuthenticationProxy proxy;

        public AppDelegate()
        {
        }

        public override void DidFinishLaunching(NSNotification notification)
        {
            var args = NSProcessInfo.ProcessInfo.Arguments;
            var port = 0;

            // Arguments are port, then process ID, after the program path in args[0]. With fewer
            // than three entries, port and processID both stay 0.
            if (args.Length >= 3) {
                port = int.Parse(args[1]);
                processID = int.Parse(args[2]);
            }

            var client = new TcpClient(IPAddress.Loopback.ToString(), port) {
                NoDelay = true
            };
            
            proxy = new LocalAuthenticationProxy(client);
            proxy.StartReceiving();

            var center = NSWorkspace.SharedWorkspace.NotificationCenter;

            // Workspace termination notifications arrive for every app that quits, so
            // AppTerminated filters them by processID.
            center.AddObserver(this, new ObjCRuntime.Selector("appTerminated:"),
                new NSString("NSWorkspaceDidTerminateApplicationNotification"), null);
        }

        [Export("appTerminated:")]
        void AppTerminated(NSNotification note)
        {
            // The ID of the app that quit comes from the notification's user info, parsed from its
            // string form.
            var pid = int.Parse(note.UserInfo.ObjectForKey(new NSString("NSApplicationProcessIdentifier")).ToString());

            if (pid != processID) {
                return;
            }

            NSApplication.SharedApplication.Terminate(null);
        }
    }
}
