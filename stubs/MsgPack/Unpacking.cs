// Stand-in for MsgPack.Cli's Unpacking.UnpackArray: the decoding is done by the NuGet package MessagePack.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MessagePack;

namespace MsgPack
{
	public static class Unpacking
	{
		public static IList<MessagePackObject> UnpackArray(Stream stream)
		{
			object[] items = MessagePackSerializer.Deserialize<object[]>(stream, MessagePackSerializerOptions.Standard);
			return items.Select(item => new MessagePackObject(item)).ToList();
		}
	}
}
