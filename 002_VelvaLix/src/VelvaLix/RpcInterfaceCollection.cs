using System.Collections.Generic;

namespace VelvaLix
{
	/// <summary>
	///     Interfaces by name; the first one added under a name is kept, unless its type was not loaded here.
	/// </summary>
	internal class RpcInterfaceCollection
	{
		private readonly Dictionary<string, RpcInterface> interfaces = new Dictionary<string, RpcInterface>();

		public void Add(RpcInterface @interface)
		{
			lock (this.interfaces)
			{
				RpcInterface existing;
				if (!this.interfaces.TryGetValue(@interface.Name, out existing) || (existing.InterfaceType == null && @interface.InterfaceType != null))
				{
					this.interfaces[@interface.Name] = @interface;
				}
			}
		}

		public void AddRange(IEnumerable<RpcInterface> interfaces)
		{
			foreach (RpcInterface @interface in interfaces)
			{
				this.Add(@interface);
			}
		}

		public bool TryGetInterface(string name, out RpcInterface @interface)
		{
			lock (this.interfaces)
			{
				return this.interfaces.TryGetValue(name, out @interface);
			}
		}
	}
}
