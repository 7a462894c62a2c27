/*
 * Starts an external executable as a Task and reports when that Task exits. Start checks that the
 * file exists, throwing ArgumentException if it does not, and returns false if starting throws;
 * otherwise it hooks the Exited event and returns whether the Task is running. Connected stays
 * true only while a Task exists and reports Running. When the Task exits, OnExited unhooks itself
 * and calls the OnConnectionStatusChanged callback if one is set.
 */
using System;
using System.IO;

namespace Daldevel.RemoteConnections
{
	/// <summary>
	///     Handles the creation of an external process.
	/// </summary>
	internal class ExternalProcess
	{
		internal delegate void ConnectionStatusChangeCallback(object sender, EventArgs e);

		private Task externalProcess;

		public ExternalProcess(string executablePath)
		{
			this.ExecutablePath = executablePath;
		}

		public bool Connected
		{
			get
			{
				return this.externalProcess != null && this.externalProcess.Running;
			}
		}

		public string ExecutablePath
		{
			get;
			private set;
		}

		public ConnectionStatusChangeCallback OnConnectionStatusChanged
		{
			get;
			set;
		}

		public bool Start(string[] args)
		{
			if (!File.Exists(this.ExecutablePath))
			{
				throw new ArgumentException(string.Format("External process {0} not found", this.ExecutablePath));
			}

			this.externalProcess = new Task(this.ExecutablePath, args);

			try
			{
				this.externalProcess.Start();
			}
			catch
			{
				// Any exception thrown while starting is swallowed and reported as false, and
				// Exited is then never hooked for that Task.
				return false;
			}

			this.externalProcess.Exited += this.OnExited;

			return this.Connected;
		}

		public void Stop()
		{
			if (this.Connected)
			{
				this.externalProcess.Stop();
			}
		}

		/// <summary>
		///     Event handler for Task.Exited. Calls the external handler.
		/// </summary>
		/// <param name="sender">
		///     Event sender.
		/// </param>
		private void OnExited(object sender)
		{
			// Unhooking first means each Task reports its exit at most once.
			this.externalProcess.Exited -= this.OnExited;

			if (this.OnConnectionStatusChanged != null)
			{
				this.OnConnectionStatusChanged(this, EventArgs.Empty);
			}
		}
	}
}
