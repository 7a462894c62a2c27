/*
 * Packs an argument array into MessagePack bytes and unpacks such bytes back into an object array.
 * Any exception in either direction is swallowed and reported to the caller as a null result.
 */
using VelvaLix.Serialization;
using MsgPack;
using System;
using System.Linq;

namespace VelvaLix
{
	internal class MsgPackArgumentSerializer : IArgumentSerializer
	{
		public byte[] Serialize(object[] array)
		{
			try
			{
				using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
				{
					using (MsgPack.Packer packer = MsgPack.Packer.Create(stream))
					{
						packer.PackArray(array);
						return stream.ToArray();
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public object[] Deserialize(byte[] data)
		{
			try
			{
				using (System.IO.MemoryStream stream = new System.IO.MemoryStream(data))
				{
					// Each unpacked element is turned into a plain object with ToObject, so the
					// result carries no declared parameter types.
					return (
						from o in Unpacking.UnpackArray(stream)
						select o.ToObject()
						).ToArray();
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
