namespace Daldevel.RemoteDesktopManager {
	// The kind of operating system that a connection's host runs.
	public enum OSType {
		/// <summary>
		/// Unknown is 0, so a default or unset value reads as Unknown.
		/// </summary>
		Unknown = 0,
		Windows = 1,
		Mac = 2,
		Linux = 3
	}
}
