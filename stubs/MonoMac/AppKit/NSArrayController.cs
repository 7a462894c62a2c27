// Stands in for MonoMac.AppKit.NSArrayController: the controller's objects, held in memory.
using System;
using System.Collections.Generic;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSArrayController", true)]
	public class NSArrayController : NSObject
	{
		readonly List<NSObject> objects = new List<NSObject> ();

		public void AddObject (NSObject aObject)
		{
			objects.Add (aObject);
		}

		public NSObject[] ArrangedObjects ()
		{
			// Insertion order, without the real sorting or filtering.
			return objects.ToArray ();
		}

		public void RemoveAt (int index)
		{
			objects.RemoveAt (index);
		}
	}
}
