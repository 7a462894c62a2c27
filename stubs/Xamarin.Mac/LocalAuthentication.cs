// Stand-in for Xamarin.Mac's LocalAuthentication namespace (LAContext, Touch ID and the owner's password).
using System;
using System.Threading;
using Foundation;

namespace LocalAuthentication
{
    public enum LAPolicy
    {
        DeviceOwnerAuthenticationWithBiometrics = 1,
        DeviceOwnerAuthentication = 2
    }

    public delegate void LAContextReplyHandler(bool success, NSError error);

    public class LAContext : NSObject
    {
        enum LAStatus
        {
            Success = 0,
            AuthenticationFailed = -1,
            UserCancel = -2,
            UserFallback = -3,
            SystemCancel = -4,
            PasscodeNotSet = -5,
            BiometryNotAvailable = -6,
            BiometryNotEnrolled = -7,
            BiometryLockout = -8
        }

        // The device's state, from the environment variable LACONTEXT_STATE: an LAStatus name (unset or "Success": Touch ID ready).
        // Shared by every context of the process: a lockout ends once the owner authenticates with the password.
        static LAStatus? deviceState;

        static LAStatus DeviceState
        {
            get {
                if (deviceState == null) {
                    var setting = Environment.GetEnvironmentVariable("LACONTEXT_STATE");
                    deviceState = string.IsNullOrEmpty(setting) ? LAStatus.Success : (LAStatus)Enum.Parse(typeof(LAStatus), setting, true);
                }
                return deviceState.Value;
            }
            set { deviceState = value; }
        }

        /// <summary>
        /// Stored but never read in this stub, whereas LAContext uses it as the title of the
        /// fallback button in its prompt.
        /// </summary>
        public string LocalizedFallbackTitle { get; set; }

        public bool CanEvaluatePolicy(LAPolicy policy, out NSError error)
        {
            var status = Availability(policy);
            error = status == LAStatus.Success ? null : Error(status);
            return error == null;
        }

        /// <summary>
        /// No prompt appears and localizedReason is ignored in this stub: the reply comes from the
        /// LACONTEXT_STATE setting, whereas LAContext asks the user and shows that reason in its
        /// prompt.
        /// </summary>
        public void EvaluatePolicy(LAPolicy policy, string localizedReason, LAContextReplyHandler reply)
        {
            var status = Availability(policy);
            if (status == LAStatus.Success && DeviceState > LAStatus.PasscodeNotSet && DeviceState < LAStatus.Success)
                status = DeviceState; // the user's answer to the prompt
            if (status == LAStatus.Success && policy == LAPolicy.DeviceOwnerAuthentication && DeviceState == LAStatus.BiometryLockout)
                DeviceState = LAStatus.Success;

            ThreadPool.QueueUserWorkItem(_ => reply(status == LAStatus.Success, status == LAStatus.Success ? null : Error(status)));
        }

        static LAStatus Availability(LAPolicy policy)
        {
            var state = DeviceState;
            if (state == LAStatus.PasscodeNotSet)
                return state;
            if (policy == LAPolicy.DeviceOwnerAuthenticationWithBiometrics && state <= LAStatus.BiometryNotAvailable)
                return state;
            return LAStatus.Success;
        }

        static NSError Error(LAStatus status)
        {
            string description;
            switch (status) {
                case LAStatus.UserCancel: description = "Canceled by user."; break;
                case LAStatus.BiometryLockout: description = "Biometry is locked out."; break;
                case LAStatus.BiometryNotAvailable: description = "Biometry is not available on this device."; break;
                case LAStatus.BiometryNotEnrolled: description = "No identities are enrolled."; break;
                case LAStatus.PasscodeNotSet: description = "Passcode not set."; break;
                default: description = "Authentication failed."; break;
            }
            return new NSError((long)status, description, "LAError " + status);
        }
    }
}
