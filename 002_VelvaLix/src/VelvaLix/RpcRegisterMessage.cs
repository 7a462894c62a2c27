/*
 * Carries a list of interfaces as a count, then each interface's name and assembly-qualified type
 * name. Read rebuilds them through RpcInterface.FromPeer, so a type the reader cannot load yields
 * an interface with no type and no procedures.
 */
using System.IO;

namespace VelvaLix
{
	/// <summary>
	///     The interfaces whose callees a client registered; the server answers with the same message.
	/// </summary>
	internal class RpcRegisterMessage : RpcMessage
	{
		public RpcInterface[] Interfaces { get; set; }

		protected override void Write(BinaryWriter writer)
		{
			writer.Write(RegisterKind);
			writer.Write(this.Interfaces.Length);
			foreach (RpcInterface @interface in this.Interfaces)
			{
				WriteString(writer, @interface.Name);
				// Null when the interface type is not loaded here.
				WriteString(writer, @interface.InterfaceType?.AssemblyQualifiedName);
			}
		}

		internal static RpcRegisterMessage Read(BinaryReader reader)
		{
			RpcInterface[] interfaces = new RpcInterface[reader.ReadInt32()];
			for (int i = 0; i < interfaces.Length; i++)
			{
				string name = ReadString(reader);
				interfaces[i] = RpcInterface.FromPeer(name, ReadString(reader));
			}

			return new RpcRegisterMessage { Interfaces = interfaces };
		}
	}
}
