// Stand-in for MsgPack.Cli's Packer (Create, PackArray): the encoding is done by the NuGet package MessagePack.
using System;
using System.IO;
using MessagePack;

namespace MsgPack
{
	public sealed class Packer : IDisposable
	{
		private readonly Stream stream;

		private Packer(Stream stream)
		{
			this.stream = stream;
		}

		public static Packer Create(Stream stream)
		{
			return new Packer(stream);
		}

		public void PackArray(object[] array)
		{
			byte[] data = MessagePackSerializer.Serialize(array, MessagePackSerializerOptions.Standard);
			this.stream.Write(data, 0, data.Length);
		}

		public void Dispose()
		{
			this.stream.Flush();
		}
	}
}
