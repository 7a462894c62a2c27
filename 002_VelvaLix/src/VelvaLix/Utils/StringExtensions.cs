/*
 * Prefixes every line of a text with level tabs, splitting on \r\n or \n and joining with
 * Environment.NewLine.
 */
using System;
using System.Linq;

namespace VelvaLix.Utils
{
	internal static class StringExtensions
	{
		public static string Indent(this string text, int level)
		{
			string indent = new string('\t', level);
			string[] lines = text.Replace("\r\n", "\n").Split('\n');

			return string.Join(Environment.NewLine, lines.Select(l => indent + l));
		}
	}
}
