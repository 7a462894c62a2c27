using System.Reflection;
using System.Threading.Tasks;

namespace VelvaLix
{
	/// <summary>
	///     Carries the calls of a proxy to the peer. Out and ref values are written back into <c>parameters</c>.
	/// </summary>
	public interface IRpcProxyCallbackHandler
	{
		object HandleCallback(object proxy, uint? calleeID, string interfaceName, string procedureName, object[] parameters, MethodBase method);

		Task<object> HandleCallbackAsync(object proxy, uint? calleeID, string interfaceName, string procedureName, object[] parameters, MethodBase method);
	}
}
