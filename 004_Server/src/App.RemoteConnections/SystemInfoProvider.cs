/*
 * Opens a macOS SystemConfiguration dynamic store session through native calls and reads values
 * from it by key. SystemInfoProvider supplies a localized title and hands normalization,
 * description and identifier requests to InfoHelper.
 */
using System;
using System.Runtime.InteropServices;

using MonoMac.CoreFoundation;
using MonoMac.Foundation;


namespace App.RemoteConnections
{

	[Register("SCDynamicStore")]
	public class DynamicStore
	{
		/// <summary>
		/// Stays zero until the constructor runs; a failed SCDynamicStoreCreate also leaves it
		/// zero.
		/// </summary>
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

			// Zero allocator selects the default one; zero callout and context mean no change
			// notifications are set up.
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
			// Under the Core Foundation copy rule the caller owns the returned reference, which is
			// zero when the key has no value.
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
			return InfoHelper.Normalize (value);
		}

		public string GetDescription ()
		{
			return InfoHelper.GetDescription ();
		}

		public string GetIdentifier ()
		{
			return InfoHelper.GetIdentifier ();
		}
	}
}
