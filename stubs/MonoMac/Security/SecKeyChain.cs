// Stands in for MonoMac.Security.SecKeyChain: the user's keychain, kept by the stand-in in this process's memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoMac.Security
{
	public static class SecKeyChain
	{
		internal static readonly List<SecRecord> items = new List<SecRecord> ();

		public static SecStatusCode Add (SecRecord record)
		{
			if (record == null)
				throw new ArgumentNullException ("record");
			lock (items) {
				if (items.Any (item => item.SameItem (record)))
					return SecStatusCode.DuplicateItem;
				items.Add (record.Copy ());
				return SecStatusCode.Success;
			}
		}

		public static SecStatusCode Update (SecRecord query, SecRecord newAttributes)
		{
			if (query == null)
				throw new ArgumentNullException ("query");
			if (newAttributes == null)
				throw new ArgumentNullException ("newAttributes");
			lock (items) {
				var found = items.Where (item => item.Matches (query)).ToList ();
				if (found.Count == 0)
					return SecStatusCode.ItemNotFound;
				// This stub lets an update leave two items with the same identity, where the real
				// keychain answers DuplicateItem.
				foreach (var item in found)
					item.UpdateFrom (newAttributes);
				return SecStatusCode.Success;
			}
		}

		public static SecStatusCode Remove (SecRecord record)
		{
			if (record == null)
				throw new ArgumentNullException ("record");
			lock (items)
				return items.RemoveAll (item => item.Matches (record)) > 0 ? SecStatusCode.Success : SecStatusCode.ItemNotFound;
		}

		public static SecRecord QueryAsRecord (SecRecord query, out SecStatusCode result)
		{
			if (query == null)
				throw new ArgumentNullException ("query");
			lock (items) {
				var found = items.FirstOrDefault (item => item.Matches (query));
				result = found != null ? SecStatusCode.Success : SecStatusCode.ItemNotFound;
				return found == null ? null : found.Copy ();
			}
		}
	}
}
