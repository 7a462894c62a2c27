// Stands in for MonoMac.Foundation.NSProcessInfo: this process's arguments, id, environment and OS version.
using System;
using System.Collections;
using System.Diagnostics;

namespace MonoMac.Foundation
{
	[Register ("NSProcessInfo", true)]
	public class NSProcessInfo : NSObject
	{
		static readonly NSProcessInfo processInfo = new NSProcessInfo ();

		public static NSProcessInfo ProcessInfo {
			get { return processInfo; }
		}

		public string[] Arguments {
			get { return System.Environment.GetCommandLineArgs (); }
		}

		public int ProcessIdentifier {
			get {
				using (var current = Process.GetCurrentProcess ())
					return current.Id;
			}
		}

		public NSDictionary Environment {
			get {
				var env = new NSMutableDictionary ();
				foreach (DictionaryEntry entry in System.Environment.GetEnvironmentVariables ())
					env.SetValueForKey (new NSString ((string) entry.Value), new NSString ((string) entry.Key));
				return env;
			}
		}

		// the macOS version of this host: MACOS_VERSION (e.g. "10.14"), else the running system's version
		public Version OperatingSystemVersion {
			get {
				var setting = System.Environment.GetEnvironmentVariable ("MACOS_VERSION");
				return string.IsNullOrEmpty (setting) ? System.Environment.OSVersion.Version : new Version (setting);
			}
		}
	}
}
