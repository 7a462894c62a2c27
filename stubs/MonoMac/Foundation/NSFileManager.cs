// Stands in for MonoMac.Foundation.NSFileManager and NSFileAttributes: a file's POSIX permissions read and applied through Mono.Posix.
using System;
using Mono.Unix.Native;

namespace MonoMac.Foundation
{
	[Register ("NSFileManager", true)]
	public class NSFileManager : NSObject
	{
		static readonly NSFileManager defaultManager = new NSFileManager ();

		public static NSFileManager DefaultManager {
			get { return defaultManager; }
		}

		public NSFileAttributes GetAttributes (string path)
		{
			Stat stat;
			if (Syscall.stat (path, out stat) != 0)
				return null;
			// Only the permission bits are filled in; Cocoa also reports size, dates, owner and
			// file type.
			return new NSFileAttributes { PosixPermissions = (uint) (stat.st_mode & FilePermissions.ALLPERMS) };
		}

		public bool SetAttributes (NSFileAttributes attributes, string path)
		{
			if (attributes.PosixPermissions.HasValue)
				return Syscall.chmod (path, (FilePermissions) attributes.PosixPermissions.Value) == 0;
			return true;
		}
	}

	public class NSFileAttributes
	{
		public uint? PosixPermissions { get; set; }
	}
}
