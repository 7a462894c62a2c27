// Stands in for MonoMac.WebKit's DOM (DomNode, DomDocument, DomElement, DomHtmlElement, DomHtmlInputElement, DomHtmlButtonElement): a tree held in memory.
using System;
using System.Collections.Generic;
using MonoMac.Foundation;

namespace MonoMac.WebKit
{
	[Register ("DOMNode", true)]
	public class DomNode : NSObject
	{
		readonly List<DomNode> childNodes = new List<DomNode> ();

		DomNode parentNode;

		public DomNodeList ChildNodes {
			get { return new DomNodeList (childNodes); }
		}

		public DomNode AppendChild (DomNode newChild)
		{
			if (newChild.parentNode != null)
				newChild.parentNode.childNodes.Remove (newChild);
			childNodes.Add (newChild);
			newChild.parentNode = this;
			return newChild;
		}

		readonly List<KeyValuePair<string, Action<DomNode>>> listeners = new List<KeyValuePair<string, Action<DomNode>>> ();

		// A listener called with this node when an event of the type ("click" ...) is dispatched to it.
		public void AddEventListener (string type, Action<DomNode> listener)
		{
			listeners.Add (new KeyValuePair<string, Action<DomNode>> (type, listener));
		}

		internal void DispatchEvent (string type)
		{
			foreach (var listener in listeners.ToArray ())
				if (listener.Key == type)
					listener.Value (this);
		}
	}

	[Register ("DOMNodeList", true)]
	public class DomNodeList : NSObject, IEnumerable<DomNode>
	{
		readonly DomNode[] nodes;

		internal DomNodeList (List<DomNode> nodes)
		{
			this.nodes = nodes.ToArray ();
		}

		public IEnumerator<DomNode> GetEnumerator ()
		{
			return ((IEnumerable<DomNode>) nodes).GetEnumerator ();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}

	[Register ("DOMDocument", true)]
	public class DomDocument : DomNode
	{
		public DomElement CreateElement (string tagName)
		{
			switch (tagName.ToLowerInvariant ()) {
			case "input":
				return new DomHtmlInputElement ();
			case "button":
				return new DomHtmlButtonElement ();
			default:
				return new DomHtmlElement ();
			}
		}
	}

	[Register ("DOMElement", true)]
	public class DomElement : DomNode
	{
		readonly Dictionary<string, string> attributes = new Dictionary<string, string> ();

		internal DomElement ()
		{
		}

		// The empty string for an attribute the element does not have.
		public string GetAttribute (string name)
		{
			string value;
			return attributes.TryGetValue (name, out value) ? value : string.Empty;
		}

		public void SetAttribute (string name, string value)
		{
			attributes [name] = value;
		}
	}

	[Register ("DOMHTMLElement", true)]
	public class DomHtmlElement : DomElement
	{
		internal DomHtmlElement ()
		{
		}
	}

	[Register ("DOMHTMLInputElement", true)]
	public class DomHtmlInputElement : DomHtmlElement
	{
		internal DomHtmlInputElement ()
		{
		}

		public string Type {
			get {
				var type = GetAttribute ("type");
				return type.Length == 0 ? "text" : type.ToLowerInvariant ();
			}
		}

		// The click goes to the element's listeners (no page script runs in memory).
		public void Click ()
		{
			DispatchEvent ("click");
		}
	}

	[Register ("DOMHTMLButtonElement", true)]
	public class DomHtmlButtonElement : DomHtmlElement
	{
		internal DomHtmlButtonElement ()
		{
		}

		// The click goes to the element's listeners (no page script runs in memory).
		public void Click ()
		{
			DispatchEvent ("click");
		}
	}
}
