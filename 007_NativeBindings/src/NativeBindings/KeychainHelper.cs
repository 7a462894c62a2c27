/*
 * Binds an Objective-C class registered as KeychainHelper. The class and selector handles are
 * looked up once, and both static members message the class object with them.
 */
using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace NativeBindings {
	[Register("KeychainHelper", true)]
	public class KeychainHelper : NSObject {
		static readonly IntPtr class_ptr = Class.GetHandle ("KeychainHelper");

		const string selAllPasswordsAttributes = "allPasswordsAttributes";
		static readonly IntPtr selAllPasswordsAttributesHandle = Selector.GetHandle (selAllPasswordsAttributes);

		const string selContainsPassword_ = "containsPassword:";
		static readonly IntPtr selContainsPassword_Handle = Selector.GetHandle (selContainsPassword_);

		public KeychainHelper (IntPtr handle) : base(handle)
		{
			// Direct binding is used only when the instance's type comes from this binding's own
			// assembly.
			IsDirectBinding = (this.GetType ().Assembly == API.Messaging.this_assembly);
		}

		public static NSArray AllPasswordsAttributes {
			[Export("allPasswordsAttributes")]
			get {
				var ret = Runtime.GetNSObject<NSArray>(API.Messaging.IntPtr_objc_msgSend (class_ptr, selAllPasswordsAttributesHandle));
				return ret;
			}
		}

		[Export("containsPassword:")]
		public static bool ContainsPassword(string name) {
			if (name == null)
				throw new ArgumentNullException ("name");
			var nsname = NSString.CreateNative (name);
			var ret = API.Messaging.bool_objc_msgSend_IntPtr(class_ptr, selContainsPassword_Handle, nsname);
			// The native string was created for this call, so it is released right after the
			// message.
			NSString.ReleaseNative (nsname);
			return ret;
		}

		public override IntPtr ClassHandle { get { return class_ptr; } }
	} /* class KeychainHelper */
}
