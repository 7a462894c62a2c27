// Stands in for MonoMac.ObjCRuntime.DesignatedInitializerAttribute: marks a binding's designated initializer.
using System;

namespace MonoMac.ObjCRuntime
{
	[AttributeUsage (AttributeTargets.Constructor | AttributeTargets.Method)]
	public sealed class DesignatedInitializerAttribute : Attribute
	{
	}
}
