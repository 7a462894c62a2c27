// Stands in for MonoMac.Foundation.NSDictionary: keys and values, keys compared by value.
using System;
using System.Collections.Generic;

namespace MonoMac.Foundation
{
	[Register ("NSDictionary", true)]
	public class NSDictionary : NSObject
	{
		internal readonly Dictionary<NSObject, NSObject> entries = new Dictionary<NSObject, NSObject> ();

		public NSDictionary ()
		{
		}

		public NSObject ObjectForKey (NSObject key)
		{
			NSObject value;
			return key != null && entries.TryGetValue (key, out value) ? value : null;
		}

		/// <summary>
		/// This stub sends every key to ObjectForKey, while Cocoa treats a key that starts with "@"
		/// as a property of the dictionary itself.
		/// </summary>
		public override NSObject ValueForKey (NSString key)
		{
			return ObjectForKey (key);
		}
	}

	[Register ("NSMutableDictionary", true)]
	public class NSMutableDictionary : NSDictionary
	{
		public NSMutableDictionary ()
		{
		}

		public static NSMutableDictionary FromDictionary (NSDictionary source)
		{
			var copy = new NSMutableDictionary ();
			foreach (var pair in source.entries)
				copy.entries [pair.Key] = pair.Value;
			return copy;
		}

		public void SetValueForKey (NSObject value, NSString key)
		{
			if (value == null)
				entries.Remove (key);
			else
				entries [key] = value;
		}
	}
}
