/*
 * Checks when ApplicationLock locks and unlocks under different biometric device states. The tests
 * belong to the LocalAuthentication collection, which runs them one at a time and whose fixture
 * sets MACOS_VERSION to 10.14. Each test instance resets the lock in its constructor, so no state
 * carries over between tests.
 */
using System;
using App.RemoteConnections;
using Xunit;

namespace Tests.LocalAuthentication
{
	[Collection("LocalAuthentication")]
	public class ApplicationLockTests
	{
		private readonly ApplicationLock applicationLock = new ApplicationLock();

		public ApplicationLockTests()
		{
			applicationLock.ResetLock();
		}

		/// <summary>
		/// Sets the state the helper will report, then requires biometry and locks the app.
		/// </summary>
		private void LockWithBiometry(string deviceState)
		{
			LocalAuthenticationHelper.SetDeviceState(deviceState);
			applicationLock.IsBiometryRequired = true;
			applicationLock.SetLockedState(true);
		}

		[Fact]
		public void AnUnlockedAppStaysUnlocked()
		{
			Assert.False(applicationLock.IsLocked);
			Assert.True(applicationLock.TryUnlock("Unlock"));
			Assert.False(applicationLock.IsLocked);
		}

		[Fact]
		public void BiometryUnlocksTheApp()
		{
			LockWithBiometry("Success");
			Assert.True(applicationLock.TryUnlock("Unlock"));
			Assert.False(applicationLock.IsLocked);
		}

		[Fact]
		public void ACanceledPromptLeavesTheAppLocked()
		{
			LockWithBiometry("UserCancel");
			Assert.False(applicationLock.TryUnlock("Unlock"));
			Assert.True(applicationLock.IsLocked);
		}

		[Fact]
		public void ALockedOutBiometryIsUnlockedWithTheOwnersPasswordFirst()
		{
			// Even with biometry locked out, TryUnlock succeeds and the app ends unlocked.
			LockWithBiometry("BiometryLockout");
			Assert.True(applicationLock.TryUnlock("Unlock"));
			Assert.False(applicationLock.IsLocked);
		}

		[Fact]
		public void BiometryNeedsMacOSSierra()
		{
			LockWithBiometry("Success");
			// With the version set to 10.11, a device that would succeed still leaves the app
			// locked. The finally block restores the collection's 10.14.
			Environment.SetEnvironmentVariable("MACOS_VERSION", "10.11");
			try
			{
				Assert.False(applicationLock.TryUnlock("Unlock"));
				Assert.True(applicationLock.IsLocked);
			}
			finally
			{
				Environment.SetEnvironmentVariable("MACOS_VERSION", "10.14");
			}
		}

		[Fact]
		public void TheLockStateFollowsWhatUnlocksTheApp()
		{
			// Right after the reset nothing is required, so a refresh leaves the app unlocked.
			// Requiring biometry, or setting a passcode after another reset, makes a refresh lock
			// it.
			applicationLock.RefreshLockState();
			Assert.False(applicationLock.IsLocked);

			applicationLock.IsBiometryRequired = true;
			applicationLock.RefreshLockState();
			Assert.True(applicationLock.IsLocked);

			applicationLock.ResetLock();
			applicationLock.Passcode = "1234";
			applicationLock.RefreshLockState();
			Assert.True(applicationLock.IsLocked);
		}
	}
}
