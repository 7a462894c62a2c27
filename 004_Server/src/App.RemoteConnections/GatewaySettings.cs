namespace App.RemoteConnections
{
    // The app's settings for its agent and jump hosts.
    public class GatewaySettings
    {
        /// <summary>
        /// False by default, as any bool property is.
        /// </summary>
        public bool DisableRdmAgentAndJump { get; set; }
    }
}
