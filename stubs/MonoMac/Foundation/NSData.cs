// Stands in for MonoMac.Foundation.NSData: bytes held in unmanaged memory.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace MonoMac.Foundation
{
	[Register ("NSData", true)]
	public class NSData : NSObject
	{
		IntPtr bytes;
		readonly uint length;

		internal NSData (byte[] data)
		{
			length = (uint) data.Length;
			bytes = Marshal.AllocHGlobal (Math.Max (data.Length, 1));
			Marshal.Copy (data, 0, bytes, data.Length);
		}

		~NSData ()
		{
			Free ();
		}

		public static NSData FromString (string s)
		{
			if (s == null)
				throw new ArgumentNullException ("s");
			return new NSData (Encoding.UTF8.GetBytes (s));
		}

		public static NSData FromArray (byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException ("buffer");
			return new NSData (buffer);
		}

		public IntPtr Bytes {
			get { return bytes; }
		}

		public uint Length {
			get { return length; }
		}

		/// <summary>
		/// This stub's stream reads a copy of the bytes, while MonoMac's stream reads the native
		/// bytes in place.
		/// </summary>
		public Stream AsStream ()
		{
			return new MemoryStream (ToArray (), false);
		}

		internal byte[] ToArray ()
		{
			var data = new byte [length];
			Marshal.Copy (bytes, data, 0, data.Length);
			return data;
		}

		void Free ()
		{
			if (bytes != IntPtr.Zero) {
				Marshal.FreeHGlobal (bytes);
				bytes = IntPtr.Zero;
			}
		}

		protected override void Dispose (bool disposing)
		{
			Free ();
			base.Dispose (disposing);
		}
	}
}
