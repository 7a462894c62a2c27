using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace App.RemoteConnections
{
    // The app's images: blank placeholders (the product's image files are not here).
    public static class ImageResources
    {
        public static Bitmap SessionWebDavLarge
        {
            // Every read creates a new blank bitmap that the caller owns and should dispose.
            get { return new Bitmap(32, 32); }
        }

        public static Bitmap SessionWebDavSmall
        {
            get { return new Bitmap(16, 16); }
        }
    }

    public static class ImageParser
    {
        // the image read back from its PNG form
        public static ParsedImage Parse(Image image)
        {
            // The stream can be disposed on return because Decode copies the image out of it.
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                // Rewinding is required; otherwise decoding would start at the end of the stream.
                stream.Position = 0;
                return ImageFormatFactory.Create<ImageDocument>().Decode(stream);
            }
        }
    }
}
