// Stands in for MonoMac.Foundation.NSArray and NSMutableArray: an ordered list of objects.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	[Register ("NSArray", true)]
	public class NSArray : NSObject
	{
		internal readonly List<NSObject> items = new List<NSObject> ();

		/// <summary>
		/// Null entries are stored as given in this stub, while a real NSArray cannot hold nil.
		/// </summary>
		public static NSArray FromNSObjects (params NSObject[] items)
		{
			var array = new NSArray ();
			array.items.AddRange (items);
			return array;
		}

		public static T[] ArrayFromHandle<T> (IntPtr handle) where T : NSObject
		{
			var array = Runtime.GetNSObject<NSArray> (handle);
			return array == null ? null : array.items.Cast<T> ().ToArray ();
		}
	}

	[Register ("NSMutableArray", true)]
	public class NSMutableArray : NSArray
	{
		public NSMutableArray ()
		{
		}

		public void Add (NSObject obj)
		{
			if (obj == null)
				throw new ArgumentNullException ("obj");
			items.Add (obj);
		}
	}
}
