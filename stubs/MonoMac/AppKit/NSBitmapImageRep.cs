// Stands in for MonoMac.AppKit.NSImageRep and NSBitmapImageRep: decoded image data, encoded again in a file type through System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSImageRep", true)]
	public class NSImageRep : NSObject
	{
	}

	[Register ("NSBitmapImageRep", true)]
	public class NSBitmapImageRep : NSImageRep
	{
		readonly Bitmap bitmap;

		NSBitmapImageRep (Bitmap bitmap)
		{
			this.bitmap = bitmap;
		}

		public static NSImageRep ImageRepFromData (NSData data)
		{
			try {
				using (var stream = data.AsStream ())
				using (var image = Image.FromStream (stream))
					return new NSBitmapImageRep (new Bitmap (image));
			} catch (ArgumentException) {
				return null;
			}
		}

		public NSData RepresentationUsingTypeProperties (NSBitmapImageFileType storageType, NSDictionary properties)
		{
			ImageFormat format;
			// Only PNG is written here and properties is ignored; the real method also writes
			// TIFF, BMP, GIF and JPEG.
			switch (storageType) {
			case NSBitmapImageFileType.Png:
				format = ImageFormat.Png;
				break;
			default:
				throw new ArgumentException ("Unsupported file type", "storageType");
			}
			using (var stream = new MemoryStream ()) {
				bitmap.Save (stream, format);
				return new NSData (stream.ToArray ());
			}
		}
	}

	public enum NSBitmapImageFileType
	{
		Png = 4,
	}
}
