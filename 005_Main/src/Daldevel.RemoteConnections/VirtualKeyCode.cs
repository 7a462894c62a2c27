namespace Daldevel.RemoteConnections
{
    /// <summary>
    /// Windows virtual key codes; the digit and letter keys have the code of their upper-case character.
    /// </summary>
    public enum VirtualKeyCode
    {
    }
}
