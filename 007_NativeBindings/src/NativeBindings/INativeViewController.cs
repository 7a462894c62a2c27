/*
 * A controller that exposes a native view, connects with options and takes input as data.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace NativeBindings {
	public interface INativeViewController {
		void Connect(NSDictionary options);

		void SendInput(NSData data);

		NSView NativeView { get; }
	}
}
