using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using App.RemoteConnections;
using Xunit;

namespace Tests.LocalAuthentication
{
	// The 008 helper that AuthenticationGate starts: its LAContext stand-in answers as LACONTEXT_STATE says
	// when it starts, so a test sets the device's state and ends the running helper; the gate starts a new one.
	public class LocalAuthenticationHelper : IDisposable
	{
		public LocalAuthenticationHelper()
		{
			// Set once for the whole collection, before any test makes the gate start a helper.
			Environment.SetEnvironmentVariable("MACOS_VERSION", "10.14");
		}

		public static Process Running
		{
			get
			{
				// Reads the gate's private static "helper" field, which is null until the first
				// gate call; renaming that field or "helperProcess" breaks this.
				var client = (AuthHelperClient)typeof(AuthenticationGate).GetField("helper", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				return client == null ? null : (Process)typeof(AuthHelperClient).GetField("helperProcess", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
			}
		}

		private static string deviceState;

		// a running helper already in that state is kept
		public static void SetDeviceState(string state)
		{
			// Without this check every test would pay for a restart even when the state is
			// unchanged.
			if (state == deviceState && Running != null && !Running.HasExited)
				return;
			deviceState = state;
			Environment.SetEnvironmentVariable("LACONTEXT_STATE", state);
			// The helper reads LACONTEXT_STATE only when it starts, so a new state needs a new
			// process.
			Quit();
		}

		// ends the running helper and waits until its client has seen it go
		public static void Quit()
		{
			var process = Running;
			if (process == null || process.HasExited)
				return;
			var client = (AuthHelperClient)typeof(AuthenticationGate).GetField("helper", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			process.Kill();
			var watch = Stopwatch.StartNew();
			// Waiting for HasFailed keeps the next gate call from using the dead client; after 10
			// s this gives up without throwing.
			while (!client.HasFailed && watch.Elapsed < TimeSpan.FromSeconds(10))
				Thread.Sleep(20);
		}

		public void Dispose()
		{
			// Runs once, when the collection ends.
			Quit();
		}
	}

	[CollectionDefinition("LocalAuthentication", DisableParallelization = true)]
	public class LocalAuthenticationCollection : ICollectionFixture<LocalAuthenticationHelper>
	{
	}
}
