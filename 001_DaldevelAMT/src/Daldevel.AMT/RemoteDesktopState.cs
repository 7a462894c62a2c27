namespace Daldevel.AMT
{
    /// <summary>
    /// Values are non-sequential; other ushort values cast without matching any member.
    /// </summary>
    public enum RemoteDesktopState : ushort
    {
        /// <remarks>Redirection state is enabled, but offline.</remarks>
        EnabledOffline = 6,

        /// <remarks>Redirection state is enabled.</remarks>
        Enabled = 2,

        /// <remarks>Redirection state is disabled.</remarks>
        Disabled = 3
    }
}
