/*
 * Lowercases the input, then uppercases each character when its own PRNG draw exceeds zero.
 */
using System;

namespace PasswordGenerator
{
	public class CaseRandomizer
	{
		public static string RandomizeCase(string input)
		{
			string result = "";
			// Empty input yields an empty string.
			foreach (char c in input.ToLower())
			{
				result += new PRNG().Next(2) > 0 ? c.ToString().ToUpper() : c.ToString();
			}
			return result;
		}
	}
}
