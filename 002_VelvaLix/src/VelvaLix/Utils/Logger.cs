/*
 * Writes log lines tagged with the logger's name and flags, only when enabled, to a TextWriter or
 * to System.Diagnostics.Trace.
 */
using System;
using System.IO;

namespace VelvaLix.Utils
{
	public class Logger
	{
		private readonly string name;
		private readonly bool enabled;
		private readonly TextWriter writer;

		/// <param name="writer">Where the lines go; null sends them to the process's trace listeners.</param>
		public Logger(string name, bool enabled, TextWriter writer)
		{
			this.name = name;
			this.enabled = enabled;
			this.writer = writer;
		}

		public void Log(string message, LogFlags flags)
		{
			if (!this.enabled)
			{
				return;
			}

			// For example "[RpcClient] Trace: Closing RpcClient".
			string line = $"[{this.name}] {flags}: {message}";

			if (this.writer != null)
			{
				// Locking the writer keeps concurrent WriteLine calls on one shared writer apart.
				lock (this.writer)
				{
					this.writer.WriteLine(line);
				}
			}
			else
			{
				System.Diagnostics.Trace.WriteLine(line);
			}
		}
	}
}
