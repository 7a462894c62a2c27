/*
 * Gives a value from 0 to maxValue - 1: four cryptographic random bytes read as a uint, modulo
 * maxValue. A maxValue of 0 throws DivideByZeroException.
 */
using System;
using System.Security.Cryptography;

namespace PasswordGenerator
{
	public class PRNG
	{
		private static readonly RNGCryptoServiceProvider Source = new RNGCryptoServiceProvider();

		public int Next(int maxValue)
		{
			byte[] bytes = new byte[4];
			Source.GetBytes(bytes);
			return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
		}
	}
}
