//
// Auto-generated from generator.cs, do not edit
//
// We keep references to objects, so warning 414 is expected
#pragma warning disable 414

using System;
using System.ComponentModel;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.CoreGraphics;

namespace NativeBindings {
	[Register ("MRDPViewController", true)]
	public class MRDPViewController : MonoMac.Foundation.NSObject {
		static readonly IntPtr selAddServerDrive_Handle = Selector.GetHandle ("addServerDrive:");
		static readonly IntPtr selAlternateKeyMaskHandle = Selector.GetHandle ("alternateKeyMask");
		static readonly IntPtr selCommandKeyMaskHandle = Selector.GetHandle ("commandKeyMask");
		static readonly IntPtr selConfigureHandle = Selector.GetHandle ("configure");
		static readonly IntPtr selContextHandle = Selector.GetHandle ("context");
		static readonly IntPtr selControlKeyMaskHandle = Selector.GetHandle ("controlKeyMask");
		static readonly IntPtr selDelegateHandle = Selector.GetHandle ("delegate");
		static readonly IntPtr selGetBooleanSettingForIdentifier_Handle = Selector.GetHandle ("getBooleanSettingForIdentifier:");
		static readonly IntPtr selGetErrorInfoString_Handle = Selector.GetHandle ("getErrorInfoString:");
		static readonly IntPtr selGetInt32SettingForIdentifier_Handle = Selector.GetHandle ("getInt32SettingForIdentifier:");
		static readonly IntPtr selGetInt64SettingForIdentifier_Handle = Selector.GetHandle ("getInt64SettingForIdentifier:");
		static readonly IntPtr selGetIntegerSettingForIdentifier_Handle = Selector.GetHandle ("getIntegerSettingForIdentifier:");
		static readonly IntPtr selGetStringSettingForIdentifier_Handle = Selector.GetHandle ("getStringSettingForIdentifier:");
		static readonly IntPtr selInitLoggingWithFilter_FilePath_FileName_Handle = Selector.GetHandle ("initLoggingWithFilter:filePath:fileName:");
		static readonly IntPtr selInvertHungarianCharacterHandle = Selector.GetHandle ("invertHungarianCharacter");
		static readonly IntPtr selIsConnectedHandle = Selector.GetHandle ("isConnected");
		static readonly IntPtr selMappedShortcutsHandle = Selector.GetHandle ("mappedShortcuts");
		static readonly IntPtr selRdpViewHandle = Selector.GetHandle ("rdpView");
		static readonly IntPtr selRestartHandle = Selector.GetHandle ("restart");
		static readonly IntPtr selSendAppSwitchHandle = Selector.GetHandle ("sendAppSwitch");
		static readonly IntPtr selSendCtrlAltDeleteHandle = Selector.GetHandle ("sendCtrlAltDelete");
		static readonly IntPtr selSendKey_Handle = Selector.GetHandle ("sendKey:");
		static readonly IntPtr selSendKey_WithModifier_Handle = Selector.GetHandle ("sendKey:withModifier:");
		static readonly IntPtr selSendKeystrokes_Handle = Selector.GetHandle ("sendKeystrokes:");
		static readonly IntPtr selSendStartHandle = Selector.GetHandle ("sendStart");
		static readonly IntPtr selSetAlternateKeyMask_Handle = Selector.GetHandle ("setAlternateKeyMask:");
		static readonly IntPtr selSetBooleanSettingForIdentifier_WithValue_Handle = Selector.GetHandle ("setBooleanSettingForIdentifier:withValue:");
		static readonly IntPtr selSetCommandKeyMask_Handle = Selector.GetHandle ("setCommandKeyMask:");
		static readonly IntPtr selSetContext_Handle = Selector.GetHandle ("setContext:");
		static readonly IntPtr selSetControlKeyMask_Handle = Selector.GetHandle ("setControlKeyMask:");
		static readonly IntPtr selSetDelegate_Handle = Selector.GetHandle ("setDelegate:");
		static readonly IntPtr selSetInt32SettingForIdentifier_WithValue_Handle = Selector.GetHandle ("setInt32SettingForIdentifier:withValue:");
		static readonly IntPtr selSetInt64SettingForIdentifier_WithValue_Handle = Selector.GetHandle ("setInt64SettingForIdentifier:withValue:");
		static readonly IntPtr selSetIntegerSettingForIdentifier_WithValue_Handle = Selector.GetHandle ("setIntegerSettingForIdentifier:withValue:");
		static readonly IntPtr selSetInvertHungarianCharacter_Handle = Selector.GetHandle ("setInvertHungarianCharacter:");
		static readonly IntPtr selSetIsReadOnly_Handle = Selector.GetHandle ("setIsReadOnly:");
		static readonly IntPtr selSetMappedShortcuts_Handle = Selector.GetHandle ("setMappedShortcuts:");
		static readonly IntPtr selSetShiftKeyMask_Handle = Selector.GetHandle ("setShiftKeyMask:");
		static readonly IntPtr selSetStringSettingForIdentifier_WithValue_Handle = Selector.GetHandle ("setStringSettingForIdentifier:withValue:");
		static readonly IntPtr selShiftKeyMaskHandle = Selector.GetHandle ("shiftKeyMask");
		static readonly IntPtr selStartHandle = Selector.GetHandle ("start");
		static readonly IntPtr selStopHandle = Selector.GetHandle ("stop");

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public MRDPViewController () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;

			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		[DesignatedInitializer]
		public MRDPViewController (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MRDPViewController (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MRDPViewController (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		static IntPtr class_ptr = Class.GetHandle ("MRDPViewController");
		public override IntPtr ClassHandle {
			get { return class_ptr; }
		}

		public virtual NSEventModifierMask AlternateKeyMask {
			[Export ("alternateKeyMask")]
			get {
				if (IsDirectBinding) {
					return (NSEventModifierMask) API.Messaging.UInt32_objc_msgSend (this.Handle, selAlternateKeyMaskHandle);
				} else {
					return (NSEventModifierMask) API.Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selAlternateKeyMaskHandle);
				}
			}
			[Export ("setAlternateKeyMask:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_UInt32 (this.Handle, selSetAlternateKeyMask_Handle, (uint) value);
				} else {
					API.Messaging.void_objc_msgSendSuper_UInt32 (this.SuperHandle, selSetAlternateKeyMask_Handle, (uint) value);
				}
			}
		}

		public virtual NSEventModifierMask CommandKeyMask {
			[Export ("commandKeyMask")]
			get {
				if (IsDirectBinding) {
					return (NSEventModifierMask) API.Messaging.UInt32_objc_msgSend (this.Handle, selCommandKeyMaskHandle);
				} else {
					return (NSEventModifierMask) API.Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selCommandKeyMaskHandle);
				}
			}
			[Export ("setCommandKeyMask:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_UInt32 (this.Handle, selSetCommandKeyMask_Handle, (uint) value);
				} else {
					API.Messaging.void_objc_msgSendSuper_UInt32 (this.SuperHandle, selSetCommandKeyMask_Handle, (uint) value);
				}
			}
		}

		public virtual IntPtr Context {
			[Export ("context")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.IntPtr_objc_msgSend (this.Handle, selContextHandle);
				} else {
					return API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selContextHandle);
				}
			}
			[Export ("setContext:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetContext_Handle, value);
				} else {
					API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetContext_Handle, value);
				}
			}
		}

		public virtual NSEventModifierMask ControlKeyMask {
			[Export ("controlKeyMask")]
			get {
				if (IsDirectBinding) {
					return (NSEventModifierMask) API.Messaging.UInt32_objc_msgSend (this.Handle, selControlKeyMaskHandle);
				} else {
					return (NSEventModifierMask) API.Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selControlKeyMaskHandle);
				}
			}
			[Export ("setControlKeyMask:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_UInt32 (this.Handle, selSetControlKeyMask_Handle, (uint) value);
				} else {
					API.Messaging.void_objc_msgSendSuper_UInt32 (this.SuperHandle, selSetControlKeyMask_Handle, (uint) value);
				}
			}
		}

		public MRDPViewControllerDelegate Delegate {
			get { return WeakDelegate as MRDPViewControllerDelegate; }
			set { WeakDelegate = value; }
		}

		public virtual NSObject WeakDelegate {
			[Export ("delegate")]
			get {
				NSObject ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject (API.Messaging.IntPtr_objc_msgSend (this.Handle, selDelegateHandle));
				} else {
					ret = Runtime.GetNSObject (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDelegateHandle));
				}
				return ret;
			}
			[Export ("setDelegate:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDelegate_Handle, value.Handle);
				} else {
					API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDelegate_Handle, value.Handle);
				}
			}
		}

		public virtual bool InvertHungarianCharacter {
			[Export ("invertHungarianCharacter")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.bool_objc_msgSend (this.Handle, selInvertHungarianCharacterHandle);
				} else {
					return API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selInvertHungarianCharacterHandle);
				}
			}
			[Export ("setInvertHungarianCharacter:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_bool (this.Handle, selSetInvertHungarianCharacter_Handle, value);
				} else {
					API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetInvertHungarianCharacter_Handle, value);
				}
			}
		}

		public virtual bool IsConnected {
			[Export ("isConnected")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.bool_objc_msgSend (this.Handle, selIsConnectedHandle);
				} else {
					return API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsConnectedHandle);
				}
			}
		}

		public virtual NSDictionary[] MappedShortcuts {
			[Export ("mappedShortcuts")]
			get {
				NSDictionary[] ret;
				if (IsDirectBinding) {
					ret = NSArray.ArrayFromHandle<NSDictionary> (API.Messaging.IntPtr_objc_msgSend (this.Handle, selMappedShortcutsHandle));
				} else {
					ret = NSArray.ArrayFromHandle<NSDictionary> (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selMappedShortcutsHandle));
				}
				return ret;
			}
			[Export ("setMappedShortcuts:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				var nsa_value = NSArray.FromNSObjects (value);
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetMappedShortcuts_Handle, nsa_value.Handle);
				} else {
					API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetMappedShortcuts_Handle, nsa_value.Handle);
				}
				nsa_value.Dispose ();
			}
		}

		public virtual NSView RDPView {
			[Export ("rdpView")]
			get {
				NSView ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSView> (API.Messaging.IntPtr_objc_msgSend (this.Handle, selRdpViewHandle));
				} else {
					ret = Runtime.GetNSObject<NSView> (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRdpViewHandle));
				}
				return ret;
			}
		}

		public virtual NSEventModifierMask ShiftKeyMask {
			[Export ("shiftKeyMask")]
			get {
				if (IsDirectBinding) {
					return (NSEventModifierMask) API.Messaging.UInt32_objc_msgSend (this.Handle, selShiftKeyMaskHandle);
				} else {
					return (NSEventModifierMask) API.Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selShiftKeyMaskHandle);
				}
			}
			[Export ("setShiftKeyMask:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_UInt32 (this.Handle, selSetShiftKeyMask_Handle, (uint) value);
				} else {
					API.Messaging.void_objc_msgSendSuper_UInt32 (this.SuperHandle, selSetShiftKeyMask_Handle, (uint) value);
				}
			}
		}

		[Export ("addServerDrive:")]
		public virtual void AddServerDrive (ServerDrive drive)
		{
			if (drive == null)
				throw new ArgumentNullException ("drive");
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selAddServerDrive_Handle, drive.Handle);
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selAddServerDrive_Handle, drive.Handle);
			}
		}

		[Export ("configure")]
		public virtual bool Configure ()
		{
			if (IsDirectBinding) {
				return API.Messaging.bool_objc_msgSend (this.Handle, selConfigureHandle);
			} else {
				return API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selConfigureHandle);
			}
		}

		[Export ("getBooleanSettingForIdentifier:")]
		public virtual bool GetBooleanSetting (int identifier)
		{
			if (IsDirectBinding) {
				return API.Messaging.bool_objc_msgSend_int (this.Handle, selGetBooleanSettingForIdentifier_Handle, identifier);
			} else {
				return API.Messaging.bool_objc_msgSendSuper_int (this.SuperHandle, selGetBooleanSettingForIdentifier_Handle, identifier);
			}
		}

		[Export ("getErrorInfoString:")]
		public virtual string GetErrorInfo (int code)
		{
			if (IsDirectBinding) {
				return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSend_int (this.Handle, selGetErrorInfoString_Handle, code));
			} else {
				return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selGetErrorInfoString_Handle, code));
			}
		}

		[Export ("getInt32SettingForIdentifier:")]
		public virtual uint GetInt32Setting (int identifier)
		{
			if (IsDirectBinding) {
				return API.Messaging.UInt32_objc_msgSend_int (this.Handle, selGetInt32SettingForIdentifier_Handle, identifier);
			} else {
				return API.Messaging.UInt32_objc_msgSendSuper_int (this.SuperHandle, selGetInt32SettingForIdentifier_Handle, identifier);
			}
		}

		[Export ("getInt64SettingForIdentifier:")]
		public virtual ulong GetInt64Setting (int identifier)
		{
			if (IsDirectBinding) {
				return API.Messaging.UInt64_objc_msgSend_int (this.Handle, selGetInt64SettingForIdentifier_Handle, identifier);
			} else {
				return API.Messaging.UInt64_objc_msgSendSuper_int (this.SuperHandle, selGetInt64SettingForIdentifier_Handle, identifier);
			}
		}

		[Export ("getIntegerSettingForIdentifier:")]
		public virtual int GetIntegerSetting (int identifier)
		{
			if (IsDirectBinding) {
				return API.Messaging.int_objc_msgSend_int (this.Handle, selGetIntegerSettingForIdentifier_Handle, identifier);
			} else {
				return API.Messaging.int_objc_msgSendSuper_int (this.SuperHandle, selGetIntegerSettingForIdentifier_Handle, identifier);
			}
		}

		[Export ("getStringSettingForIdentifier:")]
		public virtual string GetStringSetting (int identifier)
		{
			if (IsDirectBinding) {
				return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSend_int (this.Handle, selGetStringSettingForIdentifier_Handle, identifier));
			} else {
				return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selGetStringSettingForIdentifier_Handle, identifier));
			}
		}

		[Export ("initLoggingWithFilter:filePath:fileName:")]
		public virtual void InitLogging (string filter, string filePath, string fileName)
		{
			if (filter == null)
				throw new ArgumentNullException ("filter");
			if (filePath == null)
				throw new ArgumentNullException ("filePath");
			if (fileName == null)
				throw new ArgumentNullException ("fileName");
			var nsstr_filter = NSString.CreateNative (filter);
			var nsstr_filePath = NSString.CreateNative (filePath);
			var nsstr_fileName = NSString.CreateNative (fileName);
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_IntPtr_IntPtr_IntPtr (this.Handle, selInitLoggingWithFilter_FilePath_FileName_Handle, nsstr_filter, nsstr_filePath, nsstr_fileName);
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (this.SuperHandle, selInitLoggingWithFilter_FilePath_FileName_Handle, nsstr_filter, nsstr_filePath, nsstr_fileName);
			}
			NSString.ReleaseNative (nsstr_filter);
			NSString.ReleaseNative (nsstr_filePath);
			NSString.ReleaseNative (nsstr_fileName);
		}

		[Export ("restart")]
		public virtual void Restart ()
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend (this.Handle, selRestartHandle);
			} else {
				API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selRestartHandle);
			}
		}

		[Export ("sendAppSwitch")]
		public virtual void SendAppSwitch ()
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend (this.Handle, selSendAppSwitchHandle);
			} else {
				API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selSendAppSwitchHandle);
			}
		}

		[Export ("sendCtrlAltDelete")]
		public virtual void SendCtrlAltDelete ()
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend (this.Handle, selSendCtrlAltDeleteHandle);
			} else {
				API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selSendCtrlAltDeleteHandle);
			}
		}

		[Export ("sendKey:")]
		public virtual void SendKey (ushort key)
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_UInt16 (this.Handle, selSendKey_Handle, key);
			} else {
				API.Messaging.void_objc_msgSendSuper_UInt16 (this.SuperHandle, selSendKey_Handle, key);
			}
		}

		[Export ("sendKey:withModifier:")]
		public virtual void SendKey (ushort key, ushort modifier)
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_UInt16_UInt16 (this.Handle, selSendKey_WithModifier_Handle, key, modifier);
			} else {
				API.Messaging.void_objc_msgSendSuper_UInt16_UInt16 (this.SuperHandle, selSendKey_WithModifier_Handle, key, modifier);
			}
		}

		[Export ("sendKeystrokes:")]
		public virtual void SendKeystrokes (string keys)
		{
			if (keys == null)
				throw new ArgumentNullException ("keys");
			var nsstr_keys = NSString.CreateNative (keys);
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSendKeystrokes_Handle, nsstr_keys);
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSendKeystrokes_Handle, nsstr_keys);
			}
			NSString.ReleaseNative (nsstr_keys);
		}

		[Export ("sendStart")]
		public virtual void SendStart ()
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend (this.Handle, selSendStartHandle);
			} else {
				API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selSendStartHandle);
			}
		}

		[Export ("setBooleanSettingForIdentifier:withValue:")]
		public virtual int SetBooleanSetting (int identifier, bool value)
		{
			if (IsDirectBinding) {
				return API.Messaging.int_objc_msgSend_int_bool (this.Handle, selSetBooleanSettingForIdentifier_WithValue_Handle, identifier, value);
			} else {
				return API.Messaging.int_objc_msgSendSuper_int_bool (this.SuperHandle, selSetBooleanSettingForIdentifier_WithValue_Handle, identifier, value);
			}
		}

		[Export ("setInt32SettingForIdentifier:withValue:")]
		public virtual int SetInt32Setting (int identifier, uint value)
		{
			if (IsDirectBinding) {
				return API.Messaging.int_objc_msgSend_int_UInt32 (this.Handle, selSetInt32SettingForIdentifier_WithValue_Handle, identifier, value);
			} else {
				return API.Messaging.int_objc_msgSendSuper_int_UInt32 (this.SuperHandle, selSetInt32SettingForIdentifier_WithValue_Handle, identifier, value);
			}
		}

		[Export ("setInt64SettingForIdentifier:withValue:")]
		public virtual int SetInt64Setting (int identifier, ulong value)
		{
			if (IsDirectBinding) {
				return API.Messaging.int_objc_msgSend_int_UInt64 (this.Handle, selSetInt64SettingForIdentifier_WithValue_Handle, identifier, value);
			} else {
				return API.Messaging.int_objc_msgSendSuper_int_UInt64 (this.SuperHandle, selSetInt64SettingForIdentifier_WithValue_Handle, identifier, value);
			}
		}

		[Export ("setIntegerSettingForIdentifier:withValue:")]
		public virtual int SetIntegerSetting (int identifier, int value)
		{
			if (IsDirectBinding) {
				return API.Messaging.int_objc_msgSend_int_int (this.Handle, selSetIntegerSettingForIdentifier_WithValue_Handle, identifier, value);
			} else {
				return API.Messaging.int_objc_msgSendSuper_int_int (this.SuperHandle, selSetIntegerSettingForIdentifier_WithValue_Handle, identifier, value);
			}
		}

		[Export ("setIsReadOnly:")]
		public virtual void SetIsReadOnly (bool isReadOnly)
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_bool (this.Handle, selSetIsReadOnly_Handle, isReadOnly);
			} else {
				API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetIsReadOnly_Handle, isReadOnly);
			}
		}

		[Export ("setStringSettingForIdentifier:withValue:")]
		public virtual int SetStringSetting (int identifier, string value)
		{
			if (value == null)
				throw new ArgumentNullException ("value");
			var nsstr_value = NSString.CreateNative (value);
			int ret;
			if (IsDirectBinding) {
				ret = API.Messaging.int_objc_msgSend_int_IntPtr (this.Handle, selSetStringSettingForIdentifier_WithValue_Handle, identifier, nsstr_value);
			} else {
				ret = API.Messaging.int_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selSetStringSettingForIdentifier_WithValue_Handle, identifier, nsstr_value);
			}
			NSString.ReleaseNative (nsstr_value);
			return ret;
		}

		[Export ("start")]
		public virtual void Start ()
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend (this.Handle, selStartHandle);
			} else {
				API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selStartHandle);
			}
		}

		[Export ("stop")]
		public virtual void Stop ()
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend (this.Handle, selStopHandle);
			} else {
				API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selStopHandle);
			}
		}

	}
}
