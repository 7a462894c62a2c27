/*
 * Wraps an interface method; Name is the bare method name, so overloads share it.
 */
using System.Reflection;

namespace VelvaLix
{
	internal class RpcProcedure
	{
		public RpcProcedure(MethodInfo methodInfo)
		{
			this.MethodInfo = methodInfo;
		}

		public string Name
		{
			get { return this.MethodInfo.Name; }
		}

		public MethodInfo MethodInfo { get; }
	}
}
