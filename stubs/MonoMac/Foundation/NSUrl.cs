// Stands in for MonoMac.Foundation.NSUrl: a URL string, and its scheme when it has one.
using System;
using System.Text.RegularExpressions;

namespace MonoMac.Foundation
{
	[Register ("NSURL", true)]
	public class NSUrl : NSObject
	{
		static readonly Regex valid = new Regex (@"^[A-Za-z0-9\-._~:/?#\[\]@!$&'()*+,;=%]*$");
		static readonly Regex scheme = new Regex (@"^([A-Za-z][A-Za-z0-9+.\-]*):");
		readonly string url;

		NSUrl (string url)
		{
			this.url = url;
		}

		// nil for a string that is not a valid URL.
		public static NSUrl FromString (string s)
		{
			return s != null && valid.IsMatch (s) ? new NSUrl (s) : null;
		}

		public string Scheme {
			get {
				var match = scheme.Match (url);
				return match.Success ? match.Groups [1].Value : null;
			}
		}

		public override string ToString ()
		{
			return url;
		}
	}
}
