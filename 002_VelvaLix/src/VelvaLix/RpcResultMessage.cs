using System.IO;

namespace VelvaLix
{
	/// <summary>
	///     The answer to a call: Output holds the return value then the out and ref values, or Error says why the call failed.
	/// </summary>
	internal class RpcResultMessage : RpcMessage
	{
		public uint CallID { get; set; }

		public byte[] Output { get; set; }

		public string Error { get; set; }

		protected override void Write(BinaryWriter writer)
		{
			writer.Write(ResultKind);
			writer.Write(this.CallID);
			WriteBytes(writer, this.Output);
			WriteString(writer, this.Error);
		}

		internal static RpcResultMessage Read(BinaryReader reader)
		{
			return new RpcResultMessage
			{
				CallID = reader.ReadUInt32(),
				Output = ReadBytes(reader),
				Error = ReadString(reader)
			};
		}
	}
}
