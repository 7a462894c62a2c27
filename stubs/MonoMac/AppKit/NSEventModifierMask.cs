// Stands in for MonoMac.AppKit.NSEventModifierMask: the modifier-key flags of an event (a type only).
namespace MonoMac.AppKit
{
	[System.Flags]
	public enum NSEventModifierMask : uint
	{
	}
}
