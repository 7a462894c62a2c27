using System;
using System.Linq;

namespace VelvaLix
{
	/// <summary>
	///     An interface that can be called over RPC: its name (the interface's type name) and its procedures.
	/// </summary>
	internal class RpcInterface
	{
		private RpcInterface(string name, Type interfaceType)
		{
			this.Name = name;
			this.InterfaceType = interfaceType;
			this.Procedures = interfaceType == null
				? new RpcProcedure[0]
				: new[] { interfaceType }.Concat(interfaceType.GetInterfaces())
					.SelectMany(t => t.GetMethods())
					.Select(m => new RpcProcedure(m))
					.ToArray();
		}

		public string Name { get; }

		/// <summary>
		///     The interface type, or null when it came from the peer and is not loaded here.
		/// </summary>
		public Type InterfaceType { get; }

		public RpcProcedure[] Procedures { get; }

		/// <summary>
		///     The name of an interface, or of the interface that a class (a callee or a ready proxy
		///     such as IClientProxyImplementation) implements.
		/// </summary>
		public static string GetInterfaceName(Type type)
		{
			Type interfaceType = GetInterfaceType(type);
			return interfaceType != null ? interfaceType.Name : type.Name;
		}

		public static RpcInterface CreateDefinition(Type type)
		{
			return new RpcInterface(GetInterfaceName(type), GetInterfaceType(type));
		}

		/// <summary>
		///     The interface as the peer sent it: by name and assembly-qualified type name.
		/// </summary>
		public static RpcInterface FromPeer(string name, string typeName)
		{
			Type type = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName, false);
			return new RpcInterface(name, type != null && type.IsInterface ? type : null);
		}

		public RpcProcedure GetProcedure(string name)
		{
			return this.Procedures.FirstOrDefault(p => p.Name == name);
		}

		private static Type GetInterfaceType(Type type)
		{
			if (type.IsInterface)
			{
				return type;
			}

			return type.GetInterfaces().FirstOrDefault();
		}
	}
}
