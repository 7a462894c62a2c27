/*
 * Checks that SystemInfoProvider's identifier is an uppercase GUID-shaped string equal across
 * instances, and that its description names this machine and does not change between calls.
 */
using App.RemoteConnections;
using Xunit;

namespace Tests.ViewHelpers
{
	// J20: SystemInfoProvider describes and identifies this machine.
	public class SystemInfoTests
	{
		[Fact]
		public void Description_and_identifier_are_present_and_stable()
		{
			var provider = new SystemInfoProvider();
			string identifier = provider.GetIdentifier();
			Assert.Matches("^[0-9A-F]{8}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{12}$", identifier);
			Assert.Equal(identifier, new SystemInfoProvider().GetIdentifier());
			Assert.Contains(System.Environment.MachineName, provider.GetDescription());
			Assert.Equal(provider.GetDescription(), provider.GetDescription());
		}

		[Fact]
		public void Normalize_tidies_a_messy_identifier()
		{
			var provider = new SystemInfoProvider();
			// Normalize trims, drops braces and inner spaces, uppercases, and maps null to an
			// empty string.
			Assert.Equal("AB12-CD34", provider.Normalize("  {ab12-cd 34}\n"));
			Assert.Equal(string.Empty, provider.Normalize(null));
		}
	}
}
