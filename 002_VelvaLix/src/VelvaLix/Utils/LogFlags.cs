/*
 * Kinds of log line; as flags, values can be combined into one.
 */
using System;

namespace VelvaLix.Utils
{
	[Flags]
	public enum LogFlags
	{
		Trace = 1,
		Debug = 2,
		Error = 4
	}
}
