namespace Services.Core
{
    public static class MyBiometricAuthHelper
    {
        // the codes of LocalAuthentication's errors (LAError) that the app tells apart
        public static class BiometricAuthErrorCode
        {
            public const int UserCanceled = -2;

            /// <summary>
            /// Too many failed tries. Biometry stays blocked until the device passcode is entered.
            /// </summary>
            public const int BiometryLockout = -8;
        }
    }
}
