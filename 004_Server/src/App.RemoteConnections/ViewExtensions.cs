/*
 * Extension helpers that bridge MonoMac AppKit and WebKit objects with .NET types. Image
 * conversion is chained: an NSImage is rendered to TIFF, re-encoded as PNG NSData, loaded into a
 * System.Drawing Bitmap, saved back to PNG bytes and finally decoded into an image document. The
 * DOM helpers walk WebKit documents and nested frames so elements can be found, classified and
 * activated. The remaining helpers map dialog codes, copy DataTables, clear array controllers,
 * navigate a WebView and step an outline view's selection.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;
using System.IO;
using MonoMac.Foundation;
using System.Drawing.Imaging;
using System.Windows.Forms;
using MonoMac.WebKit;
using System.Collections.Generic;
using System.Data;

namespace App.RemoteConnections
{
    public static class ViewExtensions
    {        
        public static Bitmap ToBitmap(this NSImage image)
        {
            using (NSData data = image.ToPngData())
            {
                // The stream is left undisposed because a GDI+ Bitmap built from a stream needs
                // that stream open for the bitmap's lifetime.
                var stream = new MemoryStream();
                data.AsStream().CopyTo(stream);
                return new Bitmap(stream);
            }
        }

        public static byte[] ToPngBytes(this NSImage image)
        {
            using (var bitmap = image.ToBitmap())
            using(var ms = new MemoryStream())
            {
                // Saving leaves the position at the end, so the stream is rewound before its whole
                // length is read into the array.
                bitmap.Save(ms, ImageFormat.Png);
                var imgByte = new Byte[ms.Length];
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(imgByte, 0, (int)ms.Length);
                return imgByte;
            }
        }

        public static ParsedImage ToImageDocument(this NSImage image)
        {
            if (image == null)
                return null;

            ImageDecoder decoder = null;
            // Decoding runs inside the using block so the stream is still open; null input returns
            // null before any conversion.
            using(var ms = new MemoryStream(image.ToPngBytes()))
            {
                decoder = ImageFormatFactory.Create<ImageDocument>().Decode(ms);
            }
            return decoder;
        }

        /// <summary>
        /// Codes 0, 1 and 2 are remapped instead of cast, since a plain cast would give None, OK
        /// and Cancel; any other value is cast directly, so 7 becomes DialogResult.No.
        /// </summary>
        public static DialogResult ToDialogResult(this int result)
        {
            switch (result)
            {
                case 0:
                    return DialogResult.OK;
                case 1:
                    return DialogResult.Cancel;
                case 2:
                    return DialogResult.None;
                default:
                    return (DialogResult)result;
            }
        }

        public static NSData ToPngData(this NSImage image)
        {
            using (NSData data = image.AsTiff())
            {
                // The TIFF data is reloaded as a bitmap representation so it can be re-encoded;
                // the empty dictionary requests PNG with no extra properties.
                NSBitmapImageRep imageRep = NSBitmapImageRep.ImageRepFromData (data) as NSBitmapImageRep;
                NSDictionary imageProps = new NSDictionary ();
                return imageRep.RepresentationUsingTypeProperties (NSBitmapImageFileType.Png, imageProps);
            }
        }

        public static DataTableCopy ToDataTableCopy(this DataTable dataTable)
        {
            if (dataTable == null) { return null; }

            // Copies without keeping a reference to the source table.
            return ViewExtensions.ToDataTableCopy(dataTable, false);
        }

        public static DataTableCopy ToDataTableCopy(this DataTable dataTable, bool saveDataTable)
        {
            if (dataTable == null) { return null; }
            DataTableCopy da = new DataTableCopy();

            // Only column names and types are copied, and rows are added from their value arrays,
            // so the copy holds values but no constraints, keys or expressions.
            foreach (DataColumn col in dataTable.Columns)
            {
                da.Columns.Add(col.ColumnName, col.DataType);
            }
            foreach (DataRow dr in dataTable.Rows)
            {
                da.Rows.Add(dr.ItemArray);
            }
            if (saveDataTable) {
                da.OriginalDataTable = dataTable;
            }
            return da;
        }

        /// <summary>
        /// Lazy depth-first walk that yields a matching node before its descendants and still
        /// descends through nodes that don't match; the root itself is never yielded.
        /// </summary>
        public static IEnumerable<T> DescendantNodes<T>(this DomNode root) where T : DomNode
        {
            foreach (var c in root.ChildNodes) {
                var element = c as T;
                if (element != null) {
                    yield return element;
                }
                
                if (c.ChildNodes != null) {
                    foreach (T e in DescendantNodes<T> (c)) {
                        yield return e;
                    }
                }
            }
        }

        public static void RemoveAllObjects(this NSArrayController arrayController)
        {
            if (arrayController == null)
                return;
            
            // Removes from the last index down so that indices not yet visited stay valid as items
            // shift.
            for (int i = arrayController.ArrangedObjects().Length - 1; i >= 0; --i) {
                arrayController.RemoveAt (i);
            }
        }

        /// <summary>
        /// Inputs and buttons are clicked directly; any other element, when a WebView is given, is
        /// looked up by its id attribute in script and sent submit(), so this suits form elements;
        /// with a null WebView nothing happens.
        /// </summary>
        public static void ClickElement(this DomHtmlElement element, WebView webView)
        {
            var input = element as DomHtmlInputElement;
            if (input != null)
            {
                input.Click();
                return;
            }

            var button = element as DomHtmlButtonElement;
            if (button != null)
                button.Click();
            else if (webView != null)
                webView.StringByEvaluatingJavaScriptFromString("document.getElementById('" + element.GetAttribute("id") + "').submit();");
        }

        /// <summary>
        /// Collects matches from this frame's document, then recurses into each child frame,
        /// returning one eager list; a null frame or missing document gives an empty array.
        /// </summary>
        public static IEnumerable<T> GetAllDomElements<T>(this WebFrame frame) where T : DomElement
        {
            if (frame == null || frame.DomDocument == null)
                return new T[] { };
            
            var elements = new List<T>();
            elements.AddRange(DescendantNodes<T> (frame.DomDocument));

            if (frame.ChildFrames != null) {
                foreach (var f in frame.ChildFrames) {
                    elements.AddRange (GetAllDomElements<T> (f));
                }
            }
            return elements;
        }

        /// <summary>
        /// Walks up the ParentFrame chain from childFrame, so it also returns true when childFrame
        /// is frame itself.
        /// </summary>
        public static bool IsDescendantFrame(this WebFrame frame, WebFrame childFrame)
        {
            var f = childFrame;
            IntPtr last = IntPtr.Zero;
            // Stopping when the handle repeats ends the loop if a frame reports the same native
            // object as its parent.
            while (f != null && f.Handle != last) {
                if (frame == f) {
                    return true;
                }
                last = f.Handle;
                f = f.ParentFrame;
            }
            return false;
        }

        public static void NavigateTo(this WebView view, string url)
        {
            if (view == null || string.IsNullOrWhiteSpace(url))
                return;

            var urlSplit = url.Split(new char[]{ '?' });
            NSUrl nsUrl = NSUrl.FromString(urlSplit[0]);
            if (nsUrl == null)
                return;

            if (string.IsNullOrEmpty(nsUrl.Scheme))
                url = "http://" + url;
            
            view.MainFrameUrl = url;
        }

        /// <summary>
        /// With no selection, row 0 is chosen; on the last row the selection stays put, so with 5
        /// rows and row 4 selected, row 4 is reselected.
        /// </summary>
        public static void SelectNextRow(this NSOutlineView outlineView, bool extendSelection = false, bool makeFirstResponder = false)
        {
            if (outlineView == null || outlineView.RowCount <= 0)
                return;

            if (makeFirstResponder)
                outlineView.Window?.MakeFirstResponder (outlineView);
            
            if (outlineView.SelectedRowCount == 0) {
                outlineView.SelectRow (0, extendSelection);
                outlineView.ScrollRowToVisible (0);
            } else {
                int row = (outlineView.SelectedRow == outlineView.RowCount - 1) ? outlineView.SelectedRow : outlineView.SelectedRow + 1;
                outlineView.SelectRow (row, extendSelection);
                outlineView.ScrollRowToVisible (row);
            }
        }

        /// <summary>
        /// Mirror of SelectNextRow: with no selection the last row is chosen, and row 0 stays at
        /// row 0.
        /// </summary>
        public static void SelectPreviousRow(this NSOutlineView outlineView, bool extendSelection = false, bool makeFirstResponder = false)
        {
            if (outlineView == null || outlineView.RowCount <= 0)
                return;

            if (makeFirstResponder)
                outlineView.Window?.MakeFirstResponder (outlineView);
            
            if (outlineView.SelectedRowCount == 0) {
                outlineView.SelectRow (outlineView.RowCount - 1, extendSelection);
                outlineView.ScrollRowToVisible (outlineView.RowCount - 1);
            } else {
                int row = (outlineView.SelectedRow == 0) ? 0 : outlineView.SelectedRow - 1;
                outlineView.SelectRow (row, extendSelection);
                outlineView.ScrollRowToVisible (row);
            }
        }

        /// <summary>
        /// A null sequence yields an empty array rather than null.
        /// </summary>
        public static NSMutableArray ToNSMutableArray<T>(this IEnumerable<T> enumerable) where T : NSObject
        {
            var arr = new NSMutableArray ();
            if (enumerable != null) {
                foreach (var item in enumerable) {
                    arr.Add (item);
                }
            }
            return arr;
        }

        public static string GetElementType(this DomHtmlElement element)
        {
            if (element == null)
                return string.Empty;
            
            // The custom attribute takes precedence; only when it is null or empty does an input
            // element fall back to its Type, and other elements return the attribute value as
            // read.
            string type = element.GetAttribute("__bitmask_type");
            if (string.IsNullOrEmpty(type))
            {
                var valueElement = element as DomHtmlInputElement;
                if (valueElement != null)
                    type = valueElement.Type;
            }
            return type;
        }
    }
}
