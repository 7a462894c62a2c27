using System;

namespace Daldevel.Utils
{
	public static class ReflectionUtils
	{
		// The name of the method that a delegate calls.
		public static string ExtractDelegateMethodName(Delegate func)
		{
			// A null delegate throws. For a multicast delegate, the name is that of the last
			// method added.
			return func.Method.Name;
		}
	}
}
