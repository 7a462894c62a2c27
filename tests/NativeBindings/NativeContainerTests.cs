/*
 * Checks that a NativeContainer around an iTermViewController reports session status changes and
 * forwards input, focus and messages to the controller. NewTerminal builds the container with a
 * factory that creates the controller from the owner and settings. Status changes are seen through
 * the SessionStatusChanged event, and unknown selectors through console output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MonoMac.AppKit;
using MonoMac.Foundation;
using NativeBindings;
using Xunit;

namespace Tests.NativeBindings
{
	// J25: NativeContainer over the project's iTermViewController binding, run by the native class's stand-in.
	public class NativeContainerTests
	{
		static NativeContainer NewTerminal ()
		{
			return new NativeContainer ((owner, settings) => new iTermViewController (owner, settings, owner), new NSDictionary ());
		}

		[Fact]
		public void TheControllerReportsConnectedThenDisconnectedToItsContainer ()
		{
			var container = NewTerminal ();
			var statuses = new List<SessionStatus> ();
			// The handler records the container's status at each event, so the list shows the
			// order of the changes.
			container.SessionStatusChanged += (sender, e) => statuses.Add (container.SessionStatus);

			container.Connect (new NSDictionary ());
			Assert.Equal (new List<SessionStatus> { SessionStatus.Connected }, statuses);
			Assert.IsType<NSView> (container.SessionView);
			container.SendInput (NSData.FromString ("ls\n"));
			container.Focus ();

			container.Disconnect ();
			Assert.Equal (new List<SessionStatus> { SessionStatus.Connected, SessionStatus.Disconnected }, statuses);
			// A second Disconnect raises no further event, leaving two entries.
			container.Disconnect ();
			Assert.Equal (2, statuses.Count);
		}

		[Fact]
		public void ASelectorTheControllerDoesNotImplementIsReportedAndSkipped ()
		{
			var container = NewTerminal ();
			var output = new StringWriter ();
			var previous = Console.Out;
			// Console output is captured to check the message for the selector the controller
			// lacks. The previous writer is restored even if an assert fails.
			Console.SetOut (output);
			try {
				// An unimplemented selector gives false instead of throwing.
				Assert.False (container.SendMessageBool ("isReadOnly"));
				// The nativeView message returns the same view object as SessionView.
				Assert.Same (container.SessionView, container.SendMessage<NSView> ("nativeView"));
			} finally {
				Console.SetOut (previous);
			}
			Assert.Equal ("Native object does not implement selector: isReadOnly" + Environment.NewLine, output.ToString ());
		}
	}
}
