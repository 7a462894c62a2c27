/*
 * Wraps a native view controller built by a caller-supplied factory and forwards connection, input
 * and arbitrary Objective-C messages to it. The constructor hands the factory this container and
 * the settings, keeps the result, and requires it to be an NSObject because every message send
 * goes through its handle. Native code reports status by sending sessionStatusChanged: to this
 * object, which updates SessionStatus. Disposing disconnects first, then disposes the native
 * object.
 */
using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.AppKit;

namespace NativeBindings {
	public class NativeContainer : NSObject {
		public NativeContainer(Func<NSObject, NSDictionary, INativeViewController> funcCreateNativeViewController) : this(funcCreateNativeViewController, null) {}

		public NativeContainer(Func<NSObject, NSDictionary, INativeViewController> funcCreateNativeViewController, NSDictionary settings) {
			// The factory runs before the check below; a null or non-NSObject result makes the
			// `as` cast yield null, so the constructor throws.
			nativeViewController = funcCreateNativeViewController(this, settings);

			if(NativeObject == null) {
				throw new Exception("Native object could not be cast to NSObject");
			}
		}

		public event EventHandler SessionStatusChanged;

		NSObject NativeObject { get { return nativeViewController as NSObject; } }

		protected INativeViewController NativeViewController { get { return nativeViewController; } }
		INativeViewController nativeViewController;

		public SessionStatus SessionStatus {
			get { return sessionStatus; }

			set {
				// Equal values are ignored, so repeated reports of one status raise no event; the
				// field starts Disconnected, so a first Disconnected report is silent.
				if(sessionStatus != value) {
					sessionStatus = value;
					if(SessionStatusChanged != null) SessionStatusChanged(this, EventArgs.Empty);
				}
			}
		}
		SessionStatus sessionStatus = SessionStatus.Disconnected;

        public NSView SessionView { get { return nativeViewController.NativeView; } }

		public void Connect(NSDictionary options) {
			nativeViewController.Connect(options);
		}

		public void Disconnect()
		{
            // Only a Connected session gets the disconnect message; any other status makes this a
            // no-op, which also keeps Dispose from messaging an idle session.
            if (SessionStatus == SessionStatus.Connected)
                SendMessage(selDisconnect);
		}
        static Selector selDisconnect = new Selector("disconnect");

		public void Focus() {
			SendMessage(new Selector("focus"));
		}

		public void SendInput(NSData data) {
			nativeViewController.SendInput(data);
		}

		public void SendMessage(string selectorName) {
			var selector = new Selector(selectorName);
			SendMessage(selector);
		}

		/// <summary>
		/// A selector the native object does not implement is logged to the console and skipped,
		/// because the Objective-C runtime raises on an unrecognised selector.
		/// </summary>
		public void SendMessage(Selector selector) {
			if(!NativeObject.RespondsToSelector(selector)) {
				System.Console.WriteLine("Native object does not implement selector: {0}", selector.Name);
				return;
			}
			Messaging.void_objc_msgSend(NativeObject.Handle, selector.Handle);
		}

		public bool SendMessageBool(string selectorName) {
			var selector = new Selector(selectorName);
			return SendMessageBool(selector);
		}

		public bool SendMessageBool(Selector selector) {
			if(!NativeObject.RespondsToSelector(selector)) {
				System.Console.WriteLine("Native object does not implement selector: {0}", selector.Name);
				return false;
			}
			return Messaging.bool_objc_msgSend(NativeObject.Handle, selector.Handle);
		}

		public T SendMessage<T>(string selectorName) where T: NSObject {
			var selector = new Selector(selectorName);
			return SendMessage<T>(selector);
		}

		/// <summary>
		/// The returned pointer is wrapped as T by Runtime.GetNSObject; a missing selector yields
		/// null, the default of a reference type.
		/// </summary>
		public T SendMessage<T>(Selector selector) where T: NSObject {
			if(!NativeObject.RespondsToSelector(selector)) {
				System.Console.WriteLine("Native object does not implement selector: {0}", selector.Name);
				return default(T);
			}

			var ptr = Messaging.IntPtr_objc_msgSend(NativeObject.Handle, selector.Handle);
			return Runtime.GetNSObject<T>(ptr);
		}

		protected override void Dispose(bool disposing) {
			if(disposing) {
				Disconnect();

				if(NativeObject != null) {
					NativeObject.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		[Export("sessionStatusChanged:")]
		private void SessionStatusChangedInternal(NSNumber sessionStatus) {
			// The number's integer value is cast straight to SessionStatus and goes through the
			// property setter, so the change event fires from here.
			SessionStatus = (SessionStatus)sessionStatus.IntValue;
		}
	}
}
