/*
 * Checks AuthenticationGate's availability checks and policy evaluations, which go through the
 * helper process the gate starts. The helper's answers follow the device state that
 * LocalAuthenticationHelper sets. A successful result carries no details, while a failed one
 * carries a numeric code, a message and a reason.
 */
using App.RemoteConnections;
using Xunit;

namespace Tests.LocalAuthentication
{
	[Collection("LocalAuthentication")]
	public class AuthenticationGateTests
	{
		[Fact]
		public void PoliciesAreEvaluatedByTheHelper()
		{
			LocalAuthenticationHelper.SetDeviceState("Success");

			// Both the biometric and the non-biometric policy are checked under the same Success
			// state.
			foreach (bool biometrics in new[] { true, false })
			{
				AuthResult availability = AuthenticationGate.CanEvaluatePolicy(biometrics);
				Assert.True(availability.Succeeded);
				Assert.False(availability.HasDetails);

				// A fallback title is passed only for the biometric policy.
				AuthResult evaluation = AuthenticationGate.EvaluatePolicy(biometrics, "Unlock the app", biometrics ? "Use Password" : null);
				Assert.True(evaluation.Succeeded);
				Assert.False(evaluation.HasDetails);
			}
		}

		[Fact]
		public void FailuresComeWithTheirDetails()
		{
			LocalAuthenticationHelper.SetDeviceState("BiometryNotAvailable");
			AuthResult availability = AuthenticationGate.CanEvaluatePolicy(true);
			Assert.False(availability.Succeeded);
			Assert.True(availability.HasDetails);
			// Code, message and reason come back as reported for BiometryNotAvailable. In that
			// same state, the non-biometric policy still succeeds.
			Assert.Equal(-6, availability.Code);
			Assert.Equal("Biometry is not available on this device.", availability.Message);
			Assert.Equal("LAError BiometryNotAvailable", availability.Reason);
			Assert.True(AuthenticationGate.CanEvaluatePolicy(false).Succeeded);

			LocalAuthenticationHelper.SetDeviceState("UserCancel");
			AuthResult evaluation = AuthenticationGate.EvaluatePolicy(true, "Unlock the app");
			Assert.False(evaluation.Succeeded);
			Assert.True(evaluation.HasDetails);
			Assert.Equal(-2, evaluation.Code);
			Assert.Equal("Canceled by user.", evaluation.Message);
			Assert.Equal("LAError UserCancel", evaluation.Reason);
		}

		[Fact]
		public void AHelperThatQuitIsStartedAgain()
		{
			LocalAuthenticationHelper.SetDeviceState("Success");
			Assert.True(AuthenticationGate.CanEvaluatePolicy(true).Succeeded);
			// Quit kills the helper and waits until the gate's client notices. The next evaluation
			// has to start a new process, which shows as a different process id.
			int first = LocalAuthenticationHelper.Running.Id;

			LocalAuthenticationHelper.Quit();

			Assert.True(AuthenticationGate.EvaluatePolicy(true, "Unlock the app").Succeeded);
			Assert.NotEqual(first, LocalAuthenticationHelper.Running.Id);
		}
	}
}
