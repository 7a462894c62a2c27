// Stands in for the native KeychainHelper class of the app's framework, which 007's binding of that name wraps: its class
// methods read the generic-password items of the keychain stand-in (SecKeyChain).
using System.Linq;
using MonoMac.Foundation;
using MonoMac.Security;

namespace MonoMac.Native
{
	static class KeychainHelper
	{
		[Export ("containsPassword:")]
		static bool ContainsPassword (string name)
		{
			lock (SecKeyChain.items)
				return SecKeyChain.items.Any (item => item.Kind == SecKind.GenericPassword && item.Label == name);
		}

		// The attributes of each item, under the Security framework's keys (kSecAttrLabel, kSecAttrService, kSecAttrAccount).
		[Export ("allPasswordsAttributes")]
		static NSArray AllPasswordsAttributes ()
		{
			var all = new NSMutableArray ();
			lock (SecKeyChain.items) {
				foreach (var item in SecKeyChain.items.Where (item => item.Kind == SecKind.GenericPassword)) {
					var attributes = new NSMutableDictionary ();
					Set (attributes, "labl", item.Label);
					Set (attributes, "svce", item.Service);
					Set (attributes, "acct", item.Account);
					all.Add (attributes);
				}
			}
			return all;
		}

		static void Set (NSMutableDictionary attributes, string key, string value)
		{
			if (value != null)
				attributes.SetValueForKey (new NSString (value), new NSString (key));
		}
	}
}
