/*
 * Runs the Cocoa app loop; a startup exception is swallowed and the main window is asked to close.
 */
using System;
using System.Diagnostics;
using AppKit;

namespace LocalAuthenticationUtility
{
	static class MainClass
	{
		static void Main (string[] args)
		{
			try {
				NSApplication.Init ();
				NSApplication.Main (args);
			} catch (Exception) {
				Process.GetCurrentProcess ().CloseMainWindow ();
			}
		}
	}
}
