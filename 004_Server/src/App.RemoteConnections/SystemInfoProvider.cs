using System;
using System.Runtime.InteropServices;

using MonoMac.CoreFoundation;
using MonoMac.Foundation;


namespace App.RemoteConnections
{

	[Register("SCDynamicStore")]
	public class DynamicStore
	{
		internal IntPtr storeHandle = IntPtr.Zero;

		[DllImport("/System/Library/Frameworks/SystemConfiguration.framework/SystemConfiguration", EntryPoint = "SCDynamicStoreCopyValue")]
		static extern IntPtr SCDynamicStoreCopyValue (IntPtr store, IntPtr key);
	
		[DllImport("/System/Library/Frameworks/SystemConfiguration.framework/SystemConfiguration", EntryPoint = "SCDynamicStoreCreate")]
		static extern IntPtr SCDynamicStoreCreate (IntPtr allocator, IntPtr name, IntPtr callout, IntPtr context);

		public DynamicStore (string name)
		{
			if (name == null) {
				throw new ArgumentNullException (LocalizedStrings.GetString (539936));
			}

			this.storeHandle = SCDynamicStoreCreate (IntPtr.Zero, new CFString (name).Handle, IntPtr.Zero, IntPtr.Zero);
		}

		public IntPtr StoreHandle {
			get {
				return this.storeHandle;
			}
		}

		public IntPtr CopyValue (string key)
		{
			if (key == null) {
				throw new ArgumentNullException (LocalizedStrings.GetString (571713));
			}
			return SCDynamicStoreCopyValue (this.StoreHandle, new CFString (key).Handle);
		}
	}


	public class SystemInfoProvider : IInfoSource, ICredentialResolver
	{
		public string Title {
			get {
				return LocalizedStrings.GetString (571720);
			}
		}

		public string Normalize (string value)
		{
			return InfoHelper.c869b2a4a709c89ba4a077b491365c30f (value);
		}

		public string GetDescription ()
		{
			return InfoHelper.cfdcf2267db15ffe60950935a4a25b59e ();
		}

		public string GetIdentifier ()
		{
			return InfoHelper.c179822b446af3575a4627f5625d239a7 ();
		}
	}
}
