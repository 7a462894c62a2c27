// Stands in for MonoMac.CoreFoundation.CFString: a string with a handle (toll-free bridged with NSString).
using System;
using MonoMac.Foundation;

namespace MonoMac.CoreFoundation
{
	public class CFString
	{
		readonly NSString str;

		public CFString (string str)
		{
			if (str == null)
				throw new ArgumentNullException ("str");
			this.str = new NSString (str);
		}

		public IntPtr Handle {
			get { return str.Handle; }
		}
	}
}
