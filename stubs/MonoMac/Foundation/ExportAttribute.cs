// Stands in for MonoMac.Foundation.ExportAttribute: the selector a managed member answers to.
using System;

namespace MonoMac.Foundation
{
	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute (string selector)
		{
			Selector = selector;
		}

		public string Selector { get; private set; }
	}
}
