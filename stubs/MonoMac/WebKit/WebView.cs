// Stands in for MonoMac.WebKit.WebView and WebFrame: a view's address and a frame tree with its documents, held in memory (no page is loaded, no script runs).
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace MonoMac.WebKit
{
	[Register ("WebView", true)]
	public class WebView : NSView
	{
		public string MainFrameUrl { get; set; }

		// No script engine: a script gives no result.
		public string StringByEvaluatingJavaScriptFromString (string script)
		{
			return string.Empty;
		}
	}

	[Register ("WebFrame", true)]
	public class WebFrame : NSObject
	{
		public DomDocument DomDocument { get; set; }

		public WebFrame ParentFrame { get; set; }

		public WebFrame[] ChildFrames { get; set; }
	}
}
