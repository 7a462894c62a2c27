using System.IO;

namespace VelvaLix
{
	/// <summary>
	///     A call of a procedure of an interface that the peer registered; Input holds the in arguments.
	/// </summary>
	internal class RpcCallMessage : RpcMessage
	{
		public uint CallID { get; set; }

		public string InterfaceName { get; set; }

		public string ProcedureName { get; set; }

		public byte[] Input { get; set; }

		protected override void Write(BinaryWriter writer)
		{
			writer.Write(CallKind);
			writer.Write(this.CallID);
			WriteString(writer, this.InterfaceName);
			WriteString(writer, this.ProcedureName);
			WriteBytes(writer, this.Input);
		}

		internal static RpcCallMessage Read(BinaryReader reader)
		{
			return new RpcCallMessage
			{
				CallID = reader.ReadUInt32(),
				InterfaceName = ReadString(reader),
				ProcedureName = ReadString(reader),
				Input = ReadBytes(reader)
			};
		}
	}
}
