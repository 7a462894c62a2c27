/*
 * Runs the Cocoa application loop. Any exception that escapes it is written to standard error, and
 * then the process's main window is closed.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using System.Diagnostics;

namespace FreeRDPSandboxed
{
	class MainClass
	{
		static void Main (string[] args)
		{
			try {
				NSApplication.Init ();
				NSApplication.Main (args);
			} catch (Exception e) {
				Console.Error.WriteLine (e);
				Process.GetCurrentProcess ().CloseMainWindow ();
			}
		}
	}
}
