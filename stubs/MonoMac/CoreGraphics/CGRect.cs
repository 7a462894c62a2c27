// Stands in for MonoMac.CoreGraphics (CGRect as a type only): 007's bindings name the namespace in a using.
namespace MonoMac.CoreGraphics
{
	public struct CGRect
	{
	}
}
