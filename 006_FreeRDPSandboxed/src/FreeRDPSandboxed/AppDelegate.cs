/*
 * Reads a server port, a container ID and a watched process ID from the command line, and marks
 * the RDP session as running in an IPC container. It then connects an RPC client to that port on
 * localhost and registers a ClientProxy, so session events travel over this link. The app quits
 * when the watched process exits or either connection drops.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using VelvaLix;

namespace FreeRDPSandboxed
{
	[Register("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		private readonly Daldevel.RemoteConnections.RDPSession session = new Daldevel.RemoteConnections.RDPSession ();
		private int processID;
		private RpcClient client;

		public AppDelegate()
		{

		}

		public override void DidFinishLaunching (NSNotification notification)
		{
			// Arguments[0] is the executable path, so the expected values sit at indexes 1 to 3.
			string[] args = NSProcessInfo.ProcessInfo.Arguments;
		
			int serverPort = 0;
			string uid = string.Empty;

			NSNotificationCenter center = NSWorkspace.SharedWorkspace.NotificationCenter;
			// This observer fires for every application that quits, so AppTerminated has to filter
			// by process ID.
			center.AddObserver(this, new Selector("appTerminated:"), "NSWorkspaceDidTerminateApplicationNotification", null);
		
			// With no extra arguments, the port stays 0 and the container ID stays empty.
			if (args.Length > 1) {
				serverPort = int.Parse (args [1]);
				uid = args [2];
				processID = int.Parse (args [3]);
			}

			session.IPCContainer = true;
			session.IPCContainerID = uid;
			session.OnConnectionLost = this.OnConnectionLost;

			BaseConnectionSettings.CallTimeout = 10000;
			this.client = new RpcClient("localhost", serverPort);		

			// A dropped RPC link and a lost RDP connection both end in OnConnectionLost.
			this.client.OnDisconnection += (client) =>
			{
				this.OnConnectionLost();
			};

			// ClientProxy attaches the session callbacks in its constructor, so registering it is
			// all that is needed.
			this.client.RegisterCallee(new ClientProxy (session, this.client));
		}

		[Export ("appTerminated:")]
		private void AppTerminated(NSNotification note)
		{
			int pid = int.Parse (note.UserInfo.ObjectForKey (new NSString ("NSApplicationProcessIdentifier")).ToString());

			if (pid != this.processID) {
				return;
			}

			if (this.session != null) {
				this.session.Disconnect ();
			}

			NSApplication.SharedApplication.Terminate (null);
		}

		private void OnConnectionLost()
		{
			// AppKit calls belong on the main thread, so termination is queued there.
			this.BeginInvokeOnMainThread (() => {
				NSApplication.SharedApplication.Terminate (null);
			});
		}
	}
}
