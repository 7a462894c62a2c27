/*
 * Binds the Objective-C class iTermViewController, an NSViewController subclass, and provides the
 * INativeViewController members Connect, SendInput and NativeView that a container forwards to.
 * The owner/settings/delegate initializer passes nil for any null argument. Each instance method
 * either sends straight to Handle or sends to the superclass via SuperHandle, depending on
 * IsDirectBinding, which each constructor fixes. Selector handles are looked up once into static
 * fields and reused by every call.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.AppKit;

namespace NativeBindings {
	[Register("iTermViewController", true)]
	public class iTermViewController : NSViewController, INativeViewController {
		static readonly IntPtr class_ptr = Class.GetHandle ("iTermViewController");

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public iTermViewController() : base(NSObjectFlag.Empty)
		{
			// This is set before any message is sent, since the branch below depends on it; a
			// subclass from another assembly routes init to the superclass implementation.
			IsDirectBinding = (this.GetType ().Assembly == API.Messaging.this_assembly);
			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		[DesignatedInitializer]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public iTermViewController (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// Unlike NativeHelper, the coder's handle is forwarded to initWithCoder:, so this type
			// can be decoded from an archive; coder must not be null because its Handle is read
			// directly.
			IsDirectBinding = (this.GetType ().Assembly == API.Messaging.this_assembly);
			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("initWithCoder:"), coder.Handle), "initWithCoder:");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("initWithCoder:"), coder.Handle), "initWithCoder:");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public iTermViewController (NSObjectFlag t) : base(t)
		{
			IsDirectBinding = (this.GetType ().Assembly == API.Messaging.this_assembly);
		}
		
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public iTermViewController (IntPtr handle) : base(handle)
		{
			IsDirectBinding = (this.GetType ().Assembly == API.Messaging.this_assembly);
		}


		const string selConnectWithOptions_ = "connectWithOptions:";
		static readonly IntPtr selConnectWithOptions_Handle = Selector.GetHandle (selConnectWithOptions_);

		const string selInitWithOwner_AndSettings_AndBroadcastingDelegate_ = "initWithOwner:andSettings:andBroadcastingDelegate:";
		static readonly IntPtr selInitWithOwner_AndSettings_AndBroadcastingDelegate_Handle = Selector.GetHandle (selInitWithOwner_AndSettings_AndBroadcastingDelegate_);

		const string selNativeView = "nativeView";
		static readonly IntPtr selNativeViewHandle = Selector.GetHandle (selNativeView);

		const string selSendInput_ = "sendInput:";
		static readonly IntPtr selSendInput_Handle = Selector.GetHandle (selSendInput_);
		
		[Export ("initWithOwner:andSettings:andBroadcastingDelegate:")]
		public iTermViewController (NSObject parent, NSDictionary settings, NSObject broadcastingDelegate) : base(NSObjectFlag.Empty)
		{
			IsDirectBinding = (this.GetType ().Assembly == API.Messaging.this_assembly);
			if (IsDirectBinding) {
				// Each null argument becomes IntPtr.Zero, which is nil on the Objective-C side, so
				// owner, settings and delegate may each be omitted.
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr (this.Handle, selInitWithOwner_AndSettings_AndBroadcastingDelegate_Handle, parent == null ? IntPtr.Zero : parent.Handle, settings == null ? IntPtr.Zero : settings.Handle, broadcastingDelegate == null ? IntPtr.Zero : broadcastingDelegate.Handle), selInitWithOwner_AndSettings_AndBroadcastingDelegate_);
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (this.SuperHandle, selInitWithOwner_AndSettings_AndBroadcastingDelegate_Handle, parent == null ? IntPtr.Zero : parent.Handle, settings == null ? IntPtr.Zero : settings.Handle, broadcastingDelegate == null ? IntPtr.Zero : broadcastingDelegate.Handle), selInitWithOwner_AndSettings_AndBroadcastingDelegate_);
			}
		}
		
	
		public override IntPtr ClassHandle { get { return class_ptr; } }
		
		[Export ("connectWithOptions:")]
		public virtual void Connect (NSDictionary options)
		{
			if (IsDirectBinding) {
				// A null options dictionary is sent as nil rather than rejected.
				API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selConnectWithOptions_Handle, options == null ? IntPtr.Zero : options.Handle);
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selConnectWithOptions_Handle, options == null ? IntPtr.Zero : options.Handle);
			}
		}
		
		[Export ("sendInput:")]
		public virtual void SendInput (NSData data)
		{
			// Unlike Connect, a missing payload is rejected in managed code before any message is
			// sent.
			if (data == null)
				throw new ArgumentNullException ("data");
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSendInput_Handle, data.Handle);
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSendInput_Handle, data.Handle);
			}
		}
		
		public virtual NSView NativeView {
			[Export ("nativeView")]
			get {
				NSView ret;
				if (IsDirectBinding) {
					// The returned view pointer is wrapped by Runtime.GetNSObject; each read sends
					// nativeView again, so no view is cached on the managed side.
					ret = Runtime.GetNSObject<NSView> (API.Messaging.IntPtr_objc_msgSend (this.Handle, selNativeViewHandle));
				} else {
					ret = Runtime.GetNSObject<NSView> (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selNativeViewHandle));
				}
				return ret;
			}
		}
	} /* class iTermViewController */
}
