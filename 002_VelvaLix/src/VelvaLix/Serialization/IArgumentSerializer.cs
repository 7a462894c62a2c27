/*
 * Turns an argument array into bytes and back again.
 */
namespace VelvaLix.Serialization
{
	internal interface IArgumentSerializer
	{
		byte[] Serialize(object[] array);

		object[] Deserialize(byte[] data);
	}
}
