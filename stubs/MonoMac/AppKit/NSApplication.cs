// Stands in for MonoMac.AppKit.NSApplication: Main creates the entry assembly's "AppDelegate", then runs main-thread work until Terminate.
using System;
using System.Linq;
using System.Reflection;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSApplication", true)]
	public class NSApplication : NSResponder
	{
		static NSApplication sharedApplication;

		public static NSApplication SharedApplication {
			get { return sharedApplication; }
		}

		public static void Init ()
		{
			if (sharedApplication == null)
				sharedApplication = new NSApplication ();
		}

		public static void Main (string[] args)
		{
			Init ();
			// Unlike MonoMac, which loads the delegate from the main nib, this stub creates the
			// entry assembly's type registered as AppDelegate.
			var type = Assembly.GetEntryAssembly ().GetTypes ().First (t => {
				var register = (RegisterAttribute) Attribute.GetCustomAttribute (t, typeof (RegisterAttribute), false);
				return register != null && register.Name == "AppDelegate";
			});
			var appDelegate = (NSApplicationDelegate) Activator.CreateInstance (type);
			MainLoop.Post (() => appDelegate.DidFinishLaunching (new NSNotification (new NSString ("NSApplicationDidFinishLaunchingNotification"), sharedApplication, null)));
			MainLoop.Run ();
			Environment.Exit (0);
		}

		public void Terminate (NSObject sender)
		{
			MainLoop.Stop ();
		}
	}

	[Register ("NSApplicationDelegate", false)]
	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching (NSNotification notification)
		{
		}
	}
}
