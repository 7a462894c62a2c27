// Stands in for the native iTermViewController class of the app's framework (a terminal session's view controller), which
// 007's binding of that name wraps: it keeps its owner and the input it is sent, and tells the owner "sessionStatusChanged:"
// when it connects and disconnects. No terminal runs.
using System.Collections.Generic;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.Native
{
	class iTermViewController
	{
		readonly NSView view = new NSView ();
		readonly List<NSData> input = new List<NSData> ();
		NSObject owner;

		[Export ("initWithOwner:andSettings:andBroadcastingDelegate:")]
		iTermViewController Init (NSObject owner, NSDictionary settings, NSObject broadcastingDelegate)
		{
			this.owner = owner;
			return this;
		}

		[Export ("connectWithOptions:")]
		void Connect (NSDictionary options)
		{
			Report (1);
		}

		[Export ("sendInput:")]
		void SendInput (NSData data)
		{
			input.Add (data);
		}

		[Export ("nativeView")]
		NSView NativeView ()
		{
			return view;
		}

		[Export ("disconnect")]
		void Disconnect ()
		{
			Report (0);
		}

		[Export ("focus")]
		void Focus ()
		{
		}

		// The owner's status: 0 disconnected, 1 connected.
		void Report (int status)
		{
			if (owner != null)
				Dispatcher.Send (owner, "sessionStatusChanged:", NSNumber.FromInt32 (status));
		}
	}
}
