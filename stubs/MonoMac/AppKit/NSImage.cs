// Stands in for MonoMac.AppKit.NSImage: an image held as a System.Drawing bitmap, given out as TIFF data.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSImage", true)]
	public class NSImage : NSObject
	{
		readonly Bitmap bitmap;

		public NSImage (NSData data)
		{
			using (var stream = data.AsStream ())
			using (var image = Image.FromStream (stream))
				bitmap = new Bitmap (image);
		}

		public NSData AsTiff ()
		{
			using (var stream = new MemoryStream ()) {
				bitmap.Save (stream, ImageFormat.Tiff);
				return new NSData (stream.ToArray ());
			}
		}
	}
}
