using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace App.RemoteConnections
{
	// Describes and identifies the machine the app runs on.
	public static class InfoHelper
	{
		// an identifier reduced to its letters, digits and dashes, in capitals
		public static string Normalize (string value)
		{
			// Null gives an empty string.
			if (value == null) {
				return string.Empty;
			}
			var text = new StringBuilder ();
			foreach (char c in value) {
				if (char.IsLetterOrDigit (c) || c == '-') {
					text.Append (char.ToUpperInvariant (c));
				}
			}
			// Dashes at the ends are trimmed, but inner ones stay. For example, " -ab:c- " becomes
			// "ABC".
			return text.ToString ().Trim ('-');
		}

		// the machine's name and its operating system
		public static string GetDescription ()
		{
			return string.Format ("{0} ({1})", Environment.MachineName, Environment.OSVersion.VersionString);
		}

		// a GUID drawn from the machine's name and the hardware addresses of its network interfaces
		public static string GetIdentifier ()
		{
			var source = new StringBuilder (Environment.MachineName);
			// Loopback interfaces and empty or all-zero addresses are dropped. The ordinal sort
			// makes the result independent of interface order. The identifier changes if the
			// machine name or its adapters change.
			var addresses = NetworkInterface.GetAllNetworkInterfaces ()
				.Where (n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				.Select (n => n.GetPhysicalAddress ().ToString ())
				.Where (a => a.Length > 0 && a.Any (c => c != '0'))
				.OrderBy (a => a, StringComparer.Ordinal);
			foreach (string address in addresses) {
				source.Append ('|').Append (address);
			}
			byte[] hash;
			using (var sha = SHA256.Create ()) {
				hash = sha.ComputeHash (Encoding.UTF8.GetBytes (source.ToString ()));
			}
			// The GUID is made from the first 16 of the 32 hash bytes. Normalize then only
			// upper-cases its default 36-character form.
			return Normalize (new Guid (hash.Take (16).ToArray ()).ToString ());
		}
	}
}
