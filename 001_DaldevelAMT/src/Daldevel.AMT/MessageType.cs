/*
 * Byte codes for redirection session messages, where each reply is its request's code plus one,
 * and a selector between KVM and web ports.
 */
namespace Daldevel.AMT
{
    internal enum MessageType : byte
    {
        StartRedirectionSession = 16,
        StartRedirectionSessionReply = 17,
        EndRedirectionSession = 18,
        AuthenticateSession = 19,
        AuthenticateSessionReply = 20,
        StartKVMRedirection = 64,
        StartKVMRedirectionReply = 65
    }

    internal enum PortType
    {
        KVM = 0,
        WEB = 1
    }
}
