/*
 * Describes each parameter of a method as a BetterTypeInfo, in declaration order.
 */
using System.Linq;
using System.Reflection;

namespace VelvaLix
{
	internal static class MethodBaseExtensions
	{
		public static BetterTypeInfo[] GetBetterParameters(this MethodBase method)
		{
			return method.GetParameters().Select(p => new BetterTypeInfo(p)).ToArray();
		}
	}
}
