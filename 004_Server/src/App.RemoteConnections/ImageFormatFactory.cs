using System.Data;
using System.Drawing;
using System.IO;

namespace App.RemoteConnections
{
    // A copy of a table's columns and rows, keeping the table it came from when asked to.
    public class DataTableCopy : DataTable
    {
        public DataTable OriginalDataTable { get; set; }
    }

    // An image read from its encoded bytes.
    public abstract class ParsedImage
    {
        public Bitmap Image { get; protected set; }
    }

    // Reads an encoded image (PNG, TIFF, JPEG ...) into itself.
    public abstract class ImageDecoder : ParsedImage
    {
        public ImageDecoder Decode(Stream stream)
        {
            // GDI+ needs a stream-based bitmap's stream to stay open. Copying into a new Bitmap
            // frees Image from the stream, which the caller may then dispose.
            using (var loaded = new Bitmap(stream))
            {
                this.Image = new Bitmap(loaded);
            }
            // Returning this lets creation and decoding chain in a single expression.
            return this;
        }
    }

    // A document holding one image.
    public class ImageDocument : ImageDecoder
    {
    }

    public static class ImageFormatFactory
    {
        /// <summary>
        /// The new() constraint admits only decoders with a parameterless constructor.
        /// </summary>
        public static T Create<T>() where T : ImageDecoder, new()
        {
            return new T();
        }
    }
}
