using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace FreeRDPSandboxed
{
	/// <summary>
	/// Registered for the XIB. The constructors cover native, coder and direct creation, and all
	/// run Initialize.
	/// </summary>
	[Register ("MainWindowController")]
	public class MainWindowController : NSWindowController
	{
		#region Constructors

		// Called when created from unmanaged code
		public MainWindowController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public MainWindowController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Call to load from the XIB/NIB file
		public MainWindowController () : base ("MainWindow")
		{
			Initialize ();
		}
	
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
	
		/// <summary>
		/// Hides the base property to return the typed window; the cast throws if the XIB's window
		/// is another class.
		/// </summary>
		public new MainWindow Window {
			get { return (MainWindow)base.Window; }
		}
	}
}
