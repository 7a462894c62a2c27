// Stands in for MonoMac.Foundation.NSString: an immutable string object.
using System;
using System.Collections.Generic;
using System.Text;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	[Register ("NSString", true)]
	public class NSString : NSObject
	{
		static readonly Dictionary<IntPtr, NSString> natives = new Dictionary<IntPtr, NSString> ();
		readonly string value;

		public NSString (string str)
		{
			if (str == null)
				throw new ArgumentNullException ("str");
			value = str;
		}

		public static NSString FromData (NSData data, NSStringEncoding encoding)
		{
			if (data == null)
				return null;
			switch (encoding) {
			case NSStringEncoding.UTF8:
				// Invalid UTF-8 throws here, where initWithData:encoding: returns nil; any other
				// encoding throws, though Cocoa supports many.
				return new NSString (new UTF8Encoding (false, true).GetString (data.ToArray ()));
			default:
				throw new ArgumentException ("Unsupported encoding", "encoding");
			}
		}

		public static string FromHandle (IntPtr handle)
		{
			var obj = Runtime.GetNSObject (handle);
			return obj == null ? null : obj.ToString ();
		}

		public static IntPtr CreateNative (string str)
		{
			if (str == null)
				return IntPtr.Zero;
			var ns = new NSString (str);
			lock (natives)
				natives.Add (ns.Handle, ns);
			return ns.Handle;
		}

		public static void ReleaseNative (IntPtr handle)
		{
			lock (natives)
				natives.Remove (handle);
		}

		public static implicit operator NSString (string str)
		{
			return str == null ? null : new NSString (str);
		}

		public override string ToString ()
		{
			return value;
		}

		public override bool Equals (object obj)
		{
			var other = obj as NSString;
			return other != null && other.value == value;
		}

		public override int GetHashCode ()
		{
			return value.GetHashCode ();
		}
	}

	public enum NSStringEncoding : uint
	{
		UTF8 = 4,
	}
}
