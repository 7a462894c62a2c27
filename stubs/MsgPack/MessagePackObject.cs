// Stand-in for MsgPack.Cli's MessagePackObject: holds one value decoded by the NuGet package MessagePack.
namespace MsgPack
{
	public struct MessagePackObject
	{
		private readonly object value;

		public MessagePackObject(object value)
		{
			this.value = value;
		}

		public object ToObject()
		{
			return this.value;
		}
	}
}
