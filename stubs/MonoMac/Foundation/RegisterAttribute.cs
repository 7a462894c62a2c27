// Stands in for MonoMac.Foundation.RegisterAttribute: the Objective-C class name a managed class is known by.
using System;

namespace MonoMac.Foundation
{
	[AttributeUsage (AttributeTargets.Class)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name) : this (name, false)
		{
		}

		public RegisterAttribute (string name, bool isWrapper)
		{
			Name = name;
			IsWrapper = isWrapper;
		}

		public string Name { get; private set; }

		// A binding of a native class: its messages go to that class.
		internal bool IsWrapper { get; private set; }
	}
}
