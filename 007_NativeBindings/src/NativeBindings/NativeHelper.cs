/*
 * Exposes class methods of an existing Objective-C class registered as NativeHelper: string
 * encodings, serial ports, volume hosts, key codes, window info, script highlighting and MAC
 * address lookups. Each static member sends its message to the class handle fetched once into
 * class_ptr, using a selector handle also cached in a static field. String arguments become native
 * NSStrings for the call and are released after it. Returned pointers are wrapped as managed
 * strings or NSObjects.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.AppKit;

namespace NativeBindings {
	/// <summary>
	/// The true flag marks this type as a wrapper for an Objective-C class that already exists, so
	/// no new native class is registered under this name.
	/// </summary>
	[Register("NativeHelper", true)]
	public class NativeHelper : NSObject {
		static readonly IntPtr class_ptr = Class.GetHandle ("NativeHelper");

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public NativeHelper() : base(NSObjectFlag.Empty)
		{
			// IsDirectBinding is true only when the object's exact type lives in the same assembly
			// as API.Messaging.this_assembly; a subclass from another assembly instead has init
			// sent to the superclass through SuperHandle.
			IsDirectBinding = (this.GetType ().Assembly == API.Messaging.this_assembly);
			if (IsDirectBinding) {
				// The base constructor got NSObjectFlag.Empty so no init has been sent yet;
				// InitializeHandle stores whatever handle init returns.
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		[DesignatedInitializer]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public NativeHelper (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// Decoding is refused outright: any attempt to create this type from an archive
			// throws.
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public NativeHelper (NSObjectFlag t) : base(t)
		{
			IsDirectBinding = (this.GetType ().Assembly == API.Messaging.this_assembly);
		}
		
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public NativeHelper (IntPtr handle) : base(handle)
		{
			IsDirectBinding = (this.GetType ().Assembly == API.Messaging.this_assembly);
		}


		const string selAvailableStringEncodings = "availableStringEncodings";
		/// <summary>
		/// Selector handles are resolved once when the type initialises, so each call skips the
		/// name lookup.
		/// </summary>
		static readonly IntPtr selAvailableStringEncodingsHandle = Selector.GetHandle (selAvailableStringEncodings);

		const string selSerialPorts = "serialPorts";
		static readonly IntPtr selSerialPortsHandle = Selector.GetHandle (selSerialPorts);

		const string selGetServerHostFromMountedVolume_ = "getServerHostFromMountedVolume:";
		static readonly IntPtr selGetServerHostFromMountedVolume_Handle = Selector.GetHandle (selGetServerHostFromMountedVolume_);

		const string selGetStringRepresentationFromKeyCode_ = "getStringRepresentationFromKeyCode:";
		static readonly IntPtr selGetStringRepresentationFromKeyCode_Handle = Selector.GetHandle (selGetStringRepresentationFromKeyCode_);

		const string selGetWindowInfo = "getWindowInfo";
		static readonly IntPtr selGetWindowInfoHandle = Selector.GetHandle (selGetWindowInfo);

		const string selSyntaxHighlightedStringForScript_WithErrors_ = "syntaxHighlightedStringForScript:withErrors:";
		static readonly IntPtr selSyntaxHighlightedStringForScript_WithErrors_Handle = Selector.GetHandle (selSyntaxHighlightedStringForScript_WithErrors_);

		const string selGetMACAddressFromIP_ = "getMACAddressFromIP:";
		static readonly IntPtr selGetMACAddressFromIP_Handle = Selector.GetHandle (selGetMACAddressFromIP_);

		const string selGetMACAddressFromNetworkInterface_ = "getMACAddressFromNetworkInterface:";
		static readonly IntPtr selGetMACAddressFromNetworkInterface_Handle = Selector.GetHandle (selGetMACAddressFromNetworkInterface_);

		
		public static NSNumber[] AvailableStringEncodings {
			[Export("availableStringEncodings")]
			get {
				// ArrayFromHandle turns the returned NSArray into a managed array whose elements
				// are wrapped as NSNumber.
				var ret = NSArray.ArrayFromHandle<NSNumber>(API.Messaging.IntPtr_objc_msgSend (class_ptr, selAvailableStringEncodingsHandle));
				return ret;
			}
		}
		
		public static NSDictionary SerialPorts {
			[Export("serialPorts")]
			get {
				var ret = Runtime.GetNSObject<NSDictionary>(API.Messaging.IntPtr_objc_msgSend (class_ptr, selSerialPortsHandle));
				return ret;
			}
		}
		
		[Export("getServerHostFromMountedVolume:")]
		public static string GetServerHostFromMountedVolume(string volume) {
			if (volume == null)
				throw new ArgumentNullException ("volume");
			// The native copy must live through the call: FromHandle builds the managed result
			// first, and only then is the NSString released.
			var nsvolume = NSString.CreateNative (volume);
			var ret = NSString.FromHandle(API.Messaging.IntPtr_objc_msgSend_IntPtr(class_ptr, selGetServerHostFromMountedVolume_Handle, nsvolume));
			NSString.ReleaseNative (nsvolume);
			return ret;
		}
		
		[Export("getStringRepresentationFromKeyCode:")]
		public static string GetStringRepresentation(UInt32 keyCode) {
			// The key code goes through the UInt32 send overload as an unsigned 32-bit value, with
			// no conversion on the managed side.
			var ret = NSString.FromHandle(API.Messaging.IntPtr_objc_msgSend_UInt32(class_ptr, selGetStringRepresentationFromKeyCode_Handle, keyCode));
			return ret;
		}
		
		[Export("getWindowInfo")]
		public static NSArray GetWindowInfo() {
			var ret = Runtime.GetNSObject<NSArray>(API.Messaging.IntPtr_objc_msgSend (class_ptr, selGetWindowInfoHandle));
			return ret;
		}
		
		[Export("syntaxHighlightedStringForScript:withErrors:")]
		public static NSAttributedString SyntaxHighlightScript(string source, ref NSDictionary errorDictionary) {
			if (source == null)
				throw new ArgumentNullException ("source");
			// The pointer starts at zero and the incoming errorDictionary value is never read, so
			// the ref parameter works as output only; a zero pointer after the call becomes null,
			// anything else is wrapped as an NSDictionary.
			IntPtr errorDictionary_ptr = IntPtr.Zero;
			var nssource = NSString.CreateNative (source);
			var ret = Runtime.GetNSObject<NSAttributedString>(API.Messaging.IntPtr_objc_msgSend_IntPtr_ref_IntPtr (class_ptr, selSyntaxHighlightedStringForScript_WithErrors_Handle, nssource, ref errorDictionary_ptr));
			NSString.ReleaseNative (nssource);
			errorDictionary = errorDictionary_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSDictionary> (errorDictionary_ptr);
			return ret;
		}

		[Export("getMACAddressFromIP:")]
		public static string GetMACAddressFromIP(string ip) {
			if (ip == null)
				throw new ArgumentNullException ("ip");
			var nsip = NSString.CreateNative (ip);
			var ret = NSString.FromHandle(API.Messaging.IntPtr_objc_msgSend_IntPtr(class_ptr, selGetMACAddressFromIP_Handle, nsip));
			NSString.ReleaseNative (nsip);
			return ret;
		}
		
		[Export("getMACAddressFromNetworkInterface:")]
		public static string GetMACAddressFromNetworkInterface(string networkInterface) {
			if (networkInterface == null)
				throw new ArgumentNullException ("networkInterface");
			var nsnetworkInterface = NSString.CreateNative (networkInterface);
			var ret = NSString.FromHandle(API.Messaging.IntPtr_objc_msgSend_IntPtr(class_ptr, selGetMACAddressFromNetworkInterface_Handle, nsnetworkInterface));
			NSString.ReleaseNative (nsnetworkInterface);
			return ret;
		}
		
		/// <summary>
		/// Reports the cached NativeHelper class handle to the MonoMac runtime.
		/// </summary>
		public override IntPtr ClassHandle { get { return class_ptr; } }
	} /* class NativeHelper */
}
