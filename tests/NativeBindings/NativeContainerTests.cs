using System;
using System.IO;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using NativeBindings;
using Xunit;

namespace Tests.NativeBindings
{
	public class NativeContainerTests
	{
		// The native side of a session: it tells its owner the session's status through "sessionStatusChanged:".
		class SessionController : NSObject, INativeViewController
		{
			readonly NSObject owner;
			public int Disconnects;
			bool connected;

			public SessionController (NSObject owner)
			{
				this.owner = owner;
			}

			public NSView NativeView => null;

			public void Connect (NSDictionary options) => Report (SessionStatus.Connected);

			public void SendInput (NSData data)
			{
			}

			[Export ("disconnect")]
			void Disconnect ()
			{
				Disconnects++;
				Report (SessionStatus.Disconnected);
			}

			[Export ("isConnected")]
			bool IsConnected () => connected;

			void Report (SessionStatus status)
			{
				connected = status == SessionStatus.Connected;
				var number = NSNumber.FromInt32 ((int) status);
				Messaging.void_objc_msgSend_IntPtr (owner.Handle, Selector.GetHandle ("sessionStatusChanged:"), number.Handle);
				GC.KeepAlive (number);
			}
		}

		[Fact]
		public void StatusComesFromTheNativeSideAndDisconnectIsSentOnlyWhileConnected ()
		{
			SessionController controller = null;
			var container = new NativeContainer ((owner, settings) => controller = new SessionController (owner));
			int changes = 0;
			container.SessionStatusChanged += (sender, e) => changes++;

			container.Disconnect ();
			Assert.Equal (0, controller.Disconnects);

			container.Connect (new NSDictionary ());
			Assert.Equal (SessionStatus.Connected, container.SessionStatus);
			Assert.Equal (1, changes);
			Assert.True (container.SendMessageBool ("isConnected"));

			container.Disconnect ();
			Assert.Equal (1, controller.Disconnects);
			Assert.Equal (SessionStatus.Disconnected, container.SessionStatus);
			Assert.Equal (2, changes);

			container.Disconnect ();
			Assert.Equal (1, controller.Disconnects);
		}

		[Fact]
		public void ASelectorTheControllerDoesNotExportIsReportedAndSkipped ()
		{
			var container = new NativeContainer ((owner, settings) => new SessionController (owner));
			var output = new StringWriter ();
			var previous = Console.Out;
			Console.SetOut (output);
			try {
				container.Focus ();
				Assert.False (container.SendMessageBool ("isReadOnly"));
				Assert.Null (container.SendMessage<NSView> ("nativeView"));
			} finally {
				Console.SetOut (previous);
			}
			Assert.Contains ("Native object does not implement selector: focus", output.ToString ());
			Assert.Contains ("Native object does not implement selector: isReadOnly", output.ToString ());
			Assert.Contains ("Native object does not implement selector: nativeView", output.ToString ());
		}
	}
}
