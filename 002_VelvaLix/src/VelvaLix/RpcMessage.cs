/*
 * Turns messages into length-prefixed frames, and frame bodies back into messages. ToFrame writes
 * a blank length, lets the subclass write its kind byte and fields, then patches in the length.
 * FromBody reads the kind byte and hands the reader to the matching subclass's Read, which reads
 * the fields in the same order that Write wrote them.
 */
using System;
using System.IO;

namespace VelvaLix
{
	/// <summary>
	///     A message on the wire. A frame is a 4-byte little-endian length, then that many bytes:
	///     one byte for the kind of message and the message's own fields.
	/// </summary>
	internal abstract class RpcMessage
	{
		protected const byte CallKind = 1;
		protected const byte ResultKind = 2;
		protected const byte RegisterKind = 3;

		public byte[] ToFrame()
		{
			using (MemoryStream stream = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				// Placeholder for the length, overwritten below once the body is written: a 9-byte
				// body gives a 13-byte frame whose first four bytes hold 9.
				writer.Write(0);
				this.Write(writer);
				writer.Flush();
				byte[] frame = stream.ToArray();
				BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
				return frame;
			}
		}

		public static RpcMessage FromBody(byte[] body)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(body)))
			{
				byte kind = reader.ReadByte();
				switch (kind)
				{
					case CallKind:
						return RpcCallMessage.Read(reader);
					case ResultKind:
						return RpcResultMessage.Read(reader);
					case RegisterKind:
						return RpcRegisterMessage.Read(reader);
					default:
						// An unknown kind throws, and the connection's reading loop catches that
						// and closes the connection.
						throw new InvalidDataException($"Unknown message kind {kind}");
				}
			}
		}

		protected abstract void Write(BinaryWriter writer);

		protected static void WriteString(BinaryWriter writer, string value)
		{
			// The leading flag keeps null apart from the empty string.
			writer.Write(value != null);
			if (value != null)
			{
				writer.Write(value);
			}
		}

		protected static string ReadString(BinaryReader reader)
		{
			return reader.ReadBoolean() ? reader.ReadString() : null;
		}

		protected static void WriteBytes(BinaryWriter writer, byte[] value)
		{
			writer.Write(value != null ? value.Length : -1);
			if (value != null)
			{
				writer.Write(value);
			}
		}

		protected static byte[] ReadBytes(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			// A length of -1 means null; a length beyond the bytes left is cut to them, so 1000
			// with 10 bytes left reads 10 bytes.
			return length < 0 ? null : reader.ReadBytes((int)Math.Min(length, reader.BaseStream.Length - reader.BaseStream.Position));
		}
	}
}
