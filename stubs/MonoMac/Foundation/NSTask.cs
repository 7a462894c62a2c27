// Stands in for MonoMac.Foundation.NSTask: a child process (System.Diagnostics.Process) whose output goes to NSPipes.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Unix.Native;

namespace MonoMac.Foundation
{
	[Register ("NSTask", true)]
	public class NSTask : NSObject
	{
		static readonly NSString didTerminateNotification = new NSString ("NSTaskDidTerminateNotification");
		Process process;

		public static NSString NSTaskDidTerminateNotification {
			get { return didTerminateNotification; }
		}

		public string LaunchPath { get; set; }

		public string[] Arguments { get; set; }

		public NSDictionary Environment { get; set; }

		public NSObject StandardOutput { get; set; }

		public NSObject StandardError { get; set; }

		public int ProcessIdentifier {
			get { return process == null ? 0 : process.Id; }
		}

		public bool IsRunning {
			get { return process != null && !process.HasExited; }
		}

		public void Launch ()
		{
			// Arguments become one quoted command line that the process launcher splits again,
			// where Cocoa passes each one as its own argv entry; only NSPipe outputs are
			// redirected, and an NSFileHandle given here is ignored.
			var info = new ProcessStartInfo (LaunchPath, string.Join (" ", (Arguments ?? new string [0]).Select (Quote))) {
				UseShellExecute = false,
				RedirectStandardOutput = StandardOutput is NSPipe,
				RedirectStandardError = StandardError is NSPipe,
			};
			if (Environment != null) {
				info.EnvironmentVariables.Clear ();
				foreach (var pair in Environment.entries)
					info.EnvironmentVariables [pair.Key.ToString ()] = pair.Value.ToString ();
			}
			var output = StandardOutput as NSPipe;
			var error = StandardError as NSPipe;
			var pumps = new CountdownEvent (1 + (output != null ? 1 : 0) + (error != null ? 1 : 0));
			process = new Process { StartInfo = info, EnableRaisingEvents = true };
			process.Exited += (sender, e) => {
				pumps.Signal ();
				// The notification waits until every pump has closed its pipe; Cocoa gives no such
				// order.
				pumps.Wait ();
				NotificationLoop.Post (() => NSNotificationCenter.DefaultCenter.Post (didTerminateNotification, this, null));
			};
			if (output != null)
				output.OpenWriter ();
			if (error != null)
				error.OpenWriter ();
			try {
				process.Start ();
			} catch {
				if (output != null)
					output.CloseWriter ();
				if (error != null)
					error.CloseWriter ();
				process = null;
				throw;
			}
			if (output != null)
				Pump (process.StandardOutput.BaseStream, output, pumps);
			if (error != null)
				Pump (process.StandardError.BaseStream, error, pumps);
		}

		public void Terminate ()
		{
			if (IsRunning)
				Syscall.kill (process.Id, Signum.SIGTERM);
		}

		static void Pump (Stream stream, NSPipe pipe, CountdownEvent pumps)
		{
			var thread = new Thread (() => {
				var buffer = new byte [4096];
				int n;
				try {
					while ((n = stream.Read (buffer, 0, buffer.Length)) > 0) {
						var chunk = new byte [n];
						Array.Copy (buffer, chunk, n);
						pipe.Write (chunk);
					}
				} catch (IOException) {
				} finally {
					pipe.CloseWriter ();
					pumps.Signal ();
				}
			});
			thread.IsBackground = true;
			thread.Start ();
		}

		static string Quote (string arg)
		{
			if (arg.Length > 0 && arg.IndexOfAny (new [] { ' ', '\t', '"', '\'', '\\' }) < 0)
				return arg;
			return "\"" + arg.Replace ("\\", "\\\\").Replace ("\"", "\\\"") + "\"";
		}
	}
}
