/*
 * Tests the ViewExtensions helpers on MonoMac types: image conversion through PNG, DataTable
 * copies, moving an outline view's selection, collecting DOM elements across frames, element types
 * and clicks, NavigateTo's scheme handling, and filling or emptying arrays. Several checks call an
 * extension on a null receiver and expect null or an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using App.RemoteConnections;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.WebKit;
using Xunit;

namespace Tests.ViewHelpers
{
	// J21: ViewExtensions on the MonoMac stand-in.
	public class ViewExtensionsTests
	{
		[Fact]
		public void An_image_goes_round_trip_through_png()
		{
			byte[] png;
			using (var bitmap = new Bitmap(3, 2))
			using (var stream = new MemoryStream())
			{
				bitmap.SetPixel(0, 0, Color.Red);
				bitmap.SetPixel(2, 1, Color.Blue);
				bitmap.Save(stream, ImageFormat.Png);
				// A 3 by 2 PNG with one red and one blue pixel lets the round trip be checked by
				// size and by pixel.
				png = stream.ToArray();
			}
			var image = new NSImage(NSData.FromArray(png));

			using (var back = new Bitmap(new MemoryStream(image.ToPngBytes())))
			{
				Assert.Equal(new Size(3, 2), back.Size);
				Assert.Equal(Color.Red.ToArgb(), back.GetPixel(0, 0).ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), back.GetPixel(2, 1).ToArgb());
			}
			Assert.Equal(Color.Blue.ToArgb(), image.ToBitmap().GetPixel(2, 1).ToArgb());
			Assert.Equal(new Size(3, 2), image.ToImageDocument().Image.Size);
			Assert.Null(((NSImage)null).ToImageDocument());
		}

		[Fact]
		public void ToDataTableCopy_copies_columns_and_rows_and_keeps_the_original_when_asked()
		{
			var table = new DataTable();
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Port", typeof(int));
			table.Rows.Add("web", 80);
			table.Rows.Add("ssh", 22);

			DataTableCopy copy = table.ToDataTableCopy();
			Assert.Equal(new[] { "Name", "Port" }, copy.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			Assert.Equal(typeof(int), copy.Columns["Port"].DataType);
			Assert.Equal(new object[] { "ssh", 22 }, copy.Rows[1].ItemArray);
			Assert.Null(copy.OriginalDataTable);
			Assert.Same(table, table.ToDataTableCopy(true).OriginalDataTable);
			Assert.Null(((DataTable)null).ToDataTableCopy());
		}

		/// <summary>
		/// With three rows: nothing selected moves next to row 0 and previous to row 2; row 2 stays
		/// on next and row 0 on previous; extending from row 1 selects rows 1 and 2 or 1 and 0, the
		/// last one becoming SelectedRow.
		/// </summary>
		[Theory]
		[InlineData(new int[0], false, new[] { 0 }, new[] { 2 })]
		[InlineData(new[] { 1 }, false, new[] { 2 }, new[] { 0 })]
		[InlineData(new[] { 2 }, false, new[] { 2 }, new[] { 1 })]
		[InlineData(new[] { 0 }, false, new[] { 1 }, new[] { 0 })]
		[InlineData(new[] { 1 }, true, new[] { 1, 2 }, new[] { 1, 0 })]
		public void Row_selection_moves_to_the_next_or_previous_row_and_stops_at_the_ends(int[] selected, bool extend, int[] afterNext, int[] afterPrevious)
		{
			// A fresh view for each direction lets both start from the same selection.
			Func<NSOutlineView> view = () =>
			{
				var v = new NSOutlineView { RowCount = 3 };
				foreach (int row in selected)
				{
					v.SelectRow(row, true);
				}
				return v;
			};
			NSOutlineView next = view();
			next.SelectNextRow(extend);
			Assert.Equal(afterNext.Length, next.SelectedRowCount);
			Assert.Equal(afterNext.Last(), next.SelectedRow);
			NSOutlineView previous = view();
			previous.SelectPreviousRow(extend);
			Assert.Equal(afterPrevious.Length, previous.SelectedRowCount);
			Assert.Equal(afterPrevious.Last(), previous.SelectedRow);
		}

		[Fact]
		public void Elements_of_a_frame_and_its_child_frames_give_their_values_and_take_clicks()
		{
			var mainDocument = new DomDocument();
			var form = mainDocument.CreateElement("form");
			mainDocument.AppendChild(form);
			var user = (DomHtmlInputElement)form.AppendChild(mainDocument.CreateElement("input"));
			var masked = (DomHtmlInputElement)form.AppendChild(mainDocument.CreateElement("input"));
			masked.SetAttribute("type", "PASSWORD");
			masked.SetAttribute("__bitmask_type", "secret");
			var childDocument = new DomDocument();
			var button = (DomHtmlButtonElement)childDocument.AppendChild(childDocument.CreateElement("button"));
			var password = (DomHtmlInputElement)button.AppendChild(childDocument.CreateElement("input"));
			password.SetAttribute("type", "Password");
			var main = new WebFrame { DomDocument = mainDocument };
			var child = new WebFrame { DomDocument = childDocument, ParentFrame = main };
			main.ChildFrames = new[] { child };

			// Inputs are gathered from the main frame and then its child frame, including the one
			// nested inside a button.
			Assert.Equal(new[] { user, masked, password }, main.GetAllDomElements<DomHtmlInputElement>());
			// DescendantNodes covers only the main document, in document order.
			Assert.Equal(new DomElement[] { form, user, masked }, mainDocument.DescendantNodes<DomElement>());
			// An input without a type reads as text, the __bitmask_type attribute wins over the
			// type, and types come back lowercased.
			Assert.Equal(new[] { "text", "secret", "password" }, main.GetAllDomElements<DomHtmlInputElement>().Select(e => e.GetElementType()));
			Assert.Equal(string.Empty, ((DomHtmlElement)null).GetElementType());
			Assert.True(main.IsDescendantFrame(child));
			// Only the parent frame counts its child as a descendant, not the reverse.
			Assert.False(child.IsDescendantFrame(main));
			// A frame with no document yields no elements.
			Assert.Empty(new WebFrame().GetAllDomElements<DomElement>());

			var clicked = new List<DomNode>();
			foreach (var element in new DomNode[] { user, button })
			{
				element.AddEventListener("click", clicked.Add);
			}
			// Clicking reaches the click listener with or without a web view.
			user.ClickElement(null);
			button.ClickElement(new WebView());
			Assert.Equal(new DomNode[] { user, button }, clicked);
		}

		[Theory]
		[InlineData("example.com/login?next=/home", "http://example.com/login?next=/home")]
		[InlineData("https://example.com", "https://example.com")]
		[InlineData("  ", null)]
		[InlineData("not a url", null)]
		public void NavigateTo_adds_the_missing_scheme(string url, string expected)
		{
			var view = new WebView();
			view.NavigateTo(url);
			Assert.Equal(expected, view.MainFrameUrl);
		}

		[Fact]
		public void Arrays_are_emptied_and_built()
		{
			var controller = new NSArrayController();
			foreach (string s in new[] { "a", "b", "c" })
			{
				controller.AddObject(new NSString(s));
			}
			controller.RemoveAllObjects();
			Assert.Empty(controller.ArrangedObjects());

			// ToNSMutableArray keeps the order of the sequence, and a null sequence gives an empty
			// array.
			NSMutableArray array = new[] { new NSString("x"), new NSString("y") }.ToNSMutableArray();
			Assert.Equal(new[] { "x", "y" }, NSArray.ArrayFromHandle<NSString>(array.Handle).Select(s => s.ToString()));
			Assert.Empty(NSArray.ArrayFromHandle<NSObject>(((IEnumerable<NSObject>)null).ToNSMutableArray().Handle));
		}
	}
}
