using System.Net.Sockets;
using Foundation;
using AppKit;

namespace LocalAuthenticationUtility
{
    public enum LocalAuthenticationMessageType : int
    {
        CanEvaluatePolicy = 0,
        CanEvaluatePolicyWithBiometrics = 1,
        EvaluatePolicy = 2,
        EvaluatePolicyWithBiometrics = 3
    }
}
