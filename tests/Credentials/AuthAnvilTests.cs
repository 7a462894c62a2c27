/*
 * Runs the AuthAnvil password provider and the keychain credential provider against an in-process
 * AuthAnvil server that one fixture starts for the test class and shares across its tests. The
 * fixture writes a client certificate to a temporary folder and registers its thumbprint with two
 * organisations. It then adds a user and several password records and exposes their ids. Each test
 * builds a CredentialsConnection from those values through Connection. The tests cover listing by
 * list mode, lookup by id and vault key, resolution from account settings, failed logons and
 * password prompting. Several tests end by asserting that the server holds no session, and
 * SessionCount is shared by the whole class, so a provider left logged on in one test could break
 * that check in another.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using App.RemoteConnections;
using AuthAnvil;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Tests.Credentials
{
	// The AuthAnvil stand-in on a free loopback port: organisation 1 ("Acme", the test certificate registered) with user alice,
	// two public records, alice's private record, and a record of another organisation.
	public class AuthAnvilFixture : IDisposable
	{
		/// <summary>
		/// Base64 of a DER client certificate. The fixture writes the decoded bytes to client.cer,
		/// so the server (by thumbprint) and the provider (by file path) see the same certificate.
		/// </summary>
		private const string CertificateDer = "MIICFDCCAX2gAwIBAgIUA5i0KtpWJfL1cDmT2rDPcqTGvIswDQYJKoZIhvcNAQELBQAwGzEZMBcGA1UEAwwQQXV0aEFudmlsIGNsaWVudDAgFw0yNjEyMTAyMTI2NDZaGA8yMTI2MTExNjIxMjY0NlowGzEZMBcGA1UEAwwQQXV0aEFudmlsIGNsaWVudDCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA4idz3vGMmn8lTxOma6RaymYv5ZaXOxZ1WubNOnaQrSqBSuBtgKM4h+0m9fZ1rwAaor8TjKtNRsEIEDaVhG0NpdvZqRLMHnipYE01q9L12HAbm0at/mYZwosDAXAOU8nl/ru4xURcx+jlQKpFqXhxwSYHeYGu8fCyizbFjRRuQjkCAwEAAaNTMFEwHQYDVR0OBBYEFKbY6/C3RK44B99BTW/FpEqwUvp3MB8GA1UdIwQYMBaAFKbY6/C3RK44B99BTW/FpEqwUvp3MA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAleXG7snOyg9WTV1XDQTrBm8yT9j/HlnAkXkdMpLQLs7EFvdBwBU0xdwDBsD47xhnt7SQ86q1klHxPBbDQXZotzNHBLF/WfRKzeH0s5Bs7/GErPjdY4GZrKdX2hYAwuS0zbpLFkIIzPVsdtmLhCcAz5SP5Jr16bDxmeBOhlVIzg0=";

		public AuthAnvilFixture()
		{
			// A GUID-named folder keeps separate fixture instances from sharing certificate files.
			// Dispose deletes it recursively.
			Folder = Path.Combine(Path.GetTempPath(), "authanvil-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			CertificatePath = Path.Combine(Folder, "client.cer");
			File.WriteAllBytes(CertificatePath, Convert.FromBase64String(CertificateDer));
			// Organisations are registered by this thumbprint, so it is read from the same file
			// that every connection points at.
			string thumbprint = new X509Certificate2(CertificatePath).Thumbprint;

			Server = new AuthAnvilServer();
			Organization = Server.AddOrganization("Acme", thumbprint);
			// The test user's name and password here are the ones Connection and the
			// account-settings test send.
			Server.AddUser(Organization, "alice", "s3cret");
			WebServer = Server.AddPassword(Organization, "IT", "Web server", "CORP", "webadmin", "W3b!");
			Server.AddPassword(Organization, "IT", "Mail server", "CORP", "mailadmin", "M4il!");
			// The only record created private. It needs its vault key, and the tests compare
			// IsPrivate against this id.
			Database = Server.AddPrivatePassword(Organization, "alice", "vault-key", "Alice's database", "DB", "dbuser", "D8!");
			// The second organisation gets the same thumbprint as the first, so the certificate is
			// the same for both. Its one record is later expected not to be found through a
			// connection to the first organisation.
			int other = Server.AddOrganization("Other", thumbprint);
			OtherOrganization = Server.AddPassword(other, "Ops", "Router", "", "root", "R!");

			// The server is started last, after all data is in place. Ports.Free picks the port,
			// and the returned Url is what connections are given.
			Url = Server.Start(Ports.Free());
		}

		public AuthAnvilServer Server { get; private set; }
		public string Url { get; private set; }
		public string Folder { get; private set; }
		public string CertificatePath { get; private set; }
		public int Organization { get; private set; }
		public Guid WebServer { get; private set; }
		public Guid Database { get; private set; }
		public Guid OtherOrganization { get; private set; }

		public void Dispose()
		{
			// The server is stopped before the folder holding the certificate file is deleted.
			Server.Dispose();
			Directory.Delete(Folder, true);
		}
	}

	// J14: AuthAnvilPasswordProvider and KeychainCredentialProvider.GetCredentials against the stand-in server.
	public class AuthAnvilTests : IClassFixture<AuthAnvilFixture>
	{
		private readonly AuthAnvilFixture server;

		public AuthAnvilTests(AuthAnvilFixture fixture)
		{
			server = fixture;
		}

		/// <summary>
		/// Builds a connection for the test user of the first organisation, with only the password
		/// and the list mode varying. Tests change other properties on the returned object when
		/// they need to.
		/// </summary>
		private CredentialsConnection Connection(string password, AuthAnvilPasswordServerListMode mode = AuthAnvilPasswordServerListMode.Simple)
		{
			return new CredentialsConnection
			{
				AuthAnvilPasswordServerWebUrl = server.Url,
				AuthAnvilPasswordServerCertificatePathMac = server.CertificatePath,
				AuthAnvilPasswordServerOrganizationID = server.Organization,
				AuthAnvilPasswordServerUsername = "alice",
				AuthAnvilPasswordServerPassword = password,
				AuthAnvilPasswordServerListMode = mode
			};
		}

		/// <summary>
		/// Simple lists both the public records and the user's private record, while OnlyPublic and
		/// OnlyPrivate list one kind each. Names are sorted ordinally, so the comparison does not
		/// depend on the server's order. The other organisation's record never appears.
		/// </summary>
		[Theory]
		[InlineData(AuthAnvilPasswordServerListMode.Simple, "Alice's database,Mail server,Web server")]
		[InlineData(AuthAnvilPasswordServerListMode.OnlyPublic, "Mail server,Web server")]
		[InlineData(AuthAnvilPasswordServerListMode.OnlyPrivate, "Alice's database")]
		public void Logon_lists_the_passwords_of_the_list_mode_and_logs_out_on_dispose(AuthAnvilPasswordServerListMode mode, string names)
		{
			CredentialsConnection connection = Connection("s3cret", mode);
			using (var provider = new AuthAnvilPasswordProvider(connection))
			{
				Assert.True(provider.IsLoggedOn);
				PasswordListItem[] items = provider.GetPasswordList();
				Assert.Equal(names, string.Join(",", items.Select(i => i.PasswordName).OrderBy(n => n, StringComparer.Ordinal)));
				// IsPrivate must be true exactly for the database record and false for every other
				// listed item.
				Assert.True(items.All(i => i.IsPrivate == (i.PasswordId == server.Database)));
			}
			// Leaving the using block disposes the provider. The zero count shows that disposing
			// logged the session out.
			Assert.Equal(0, server.Server.SessionCount);
		}

		[Fact]
		public void Credentials_are_found_by_id_private_ones_with_their_vault_key()
		{
			using (var provider = new AuthAnvilPasswordProvider(Connection("s3cret")))
			{
				// A public record is found with a null vault key. The expected string joins
				// domain, user name, password and name with slashes.
				StoredCredential web = provider.FindCredential(server.WebServer, null);
				Assert.Equal("CORP/webadmin/W3b!/Web server", web.Domain + "/" + web.UserName + "/" + web.Password + "/" + web.PasswordName);
				// a vault key given for a public record: the public record
				Assert.Equal("webadmin", provider.GetUserName(server.WebServer, "vault-key"));

				// Each getter returns one field of the private record when the right vault key is
				// passed.
				Assert.Equal("DB", provider.GetDomain(server.Database, "vault-key"));
				Assert.Equal("dbuser", provider.GetUserName(server.Database, "vault-key"));
				Assert.Equal("D8!", provider.GetPassword(server.Database, "vault-key"));
				Assert.Equal("Alice's database", provider.GetPasswordName(server.Database, "vault-key"));
				Assert.True(provider.HasCredential(server.Database, "vault-key"));

				// The private record is not returned without its vault key or with a wrong one. A
				// record of the other organisation is reported absent. For an unknown id,
				// GetPassword returns an empty string rather than null.
				Assert.Null(provider.FindCredential(server.Database, null));
				Assert.Null(provider.FindCredential(server.Database, "wrong-key"));
				Assert.False(provider.HasCredential(server.OtherOrganization, null));
				Assert.Equal(string.Empty, provider.GetPassword(Guid.NewGuid(), null));
			}
		}

		[Fact]
		public void GetCredentials_fills_domain_user_and_password_from_the_account_settings()
		{
			// These account settings are static and outlive the test. With UseMyAccountSettings
			// set, the logon succeeds even though the connection's own password is "not used", so
			// the user name, password and vault key come from these settings.
			GatewayConfig.AccountSettings.AuthAnvilPasswordServerOrganizationID = server.Organization;
			GatewayConfig.AccountSettings.AuthAnvilPasswordServerUsername = "alice";
			GatewayConfig.AccountSettings.AuthAnvilPasswordServerPassword = "s3cret";
			GatewayConfig.AccountSettings.AuthAnvilPasswordServerPrivateVaultKey = "vault-key";
			CredentialsConnection connection = Connection("not used");
			connection.UseMyAccountSettings = true;
			// The record id is stored on the connection as a string.
			connection.AuthAnvilPasswordServerPasswordGuid = server.Database.ToString();

			IResolvedCredential credential = new KeychainCredentialProvider().GetCredentials(connection);

			Assert.True(credential.Result);
			Assert.Equal("DB\\dbuser:D8!", credential.Domain + "\\" + credential.UserName + ":" + credential.Password);

			// A GUID the server never issued makes Result false.
			connection.AuthAnvilPasswordServerPasswordGuid = Guid.NewGuid().ToString();
			Assert.False(new KeychainCredentialProvider().GetCredentials(connection).Result);

			// no password chosen yet: the user is asked which one (declined unless the app answers)
			connection.AuthAnvilPasswordServerPasswordGuid = null;
			// With no id on the connection and no CredentialChoice callback, the choice is
			// declined and Result is false.
			Assert.False(new KeychainCredentialProvider().GetCredentials(connection).Result);
			// The callback answers with the web server's id. The finally block clears it because
			// the notifier on AppContext is shared with other tests.
			App.RemoteConnections.AppContext.UserNotifier.CredentialChoice = c => server.WebServer.ToString();
			try
			{
				credential = new KeychainCredentialProvider().GetCredentials(connection);
			}
			finally
			{
				App.RemoteConnections.AppContext.UserNotifier.CredentialChoice = null;
			}
			Assert.Equal("CORP\\webadmin:W3b!", credential.Domain + "\\" + credential.UserName + ":" + credential.Password);
			// The chosen id is written back onto the connection. The session count confirms that
			// every provider used in this test logged out.
			Assert.Equal(server.WebServer.ToString(), connection.AuthAnvilPasswordServerPasswordGuid);
			Assert.Equal(0, server.Server.SessionCount);
		}

		[Fact]
		public void A_wrong_password_or_a_missing_or_invalid_certificate_ends_without_a_session()
		{
			// A wrong password, a certificate path with no file behind it, and a file that is not
			// a certificate each make the logon fail. Afterwards the server holds no session,
			// although none of these providers is disposed.
			Assert.False(new AuthAnvilPasswordProvider(Connection("wrong")).IsLoggedOn);

			CredentialsConnection missing = Connection("s3cret");
			missing.AuthAnvilPasswordServerCertificatePathMac = Path.Combine(server.Folder, "missing.cer");
			Assert.False(new AuthAnvilPasswordProvider(missing).IsLoggedOn);

			CredentialsConnection invalid = Connection("s3cret");
			invalid.AuthAnvilPasswordServerCertificatePathMac = Path.Combine(server.Folder, "invalid.cer");
			File.WriteAllText(invalid.AuthAnvilPasswordServerCertificatePathMac, "not a certificate");
			Assert.False(new AuthAnvilPasswordProvider(invalid).IsLoggedOn);
			Assert.Equal(0, server.Server.SessionCount);
		}

		[Fact]
		public void With_PromptForPassword_the_user_is_asked_again_until_the_logon_succeeds_or_the_prompt_declines()
		{
			// The prompt returns the queued answers in order, and null once the queue is empty.
			var answers = new System.Collections.Generic.Queue<string>(new[] { "wrong", "s3cret" });
			// With a null password and PromptForPassword set, the provider asks for a password.
			// The first answer fails, and the second one logs on.
			CredentialsConnection connection = Connection(null);
			connection.PromptForPassword = true;
			App.RemoteConnections.AppContext.UserNotifier.PasswordPrompt = message => answers.Count > 0 ? answers.Dequeue() : null;
			try
			{
				using (var provider = new AuthAnvilPasswordProvider(connection))
				{
					Assert.True(provider.IsLoggedOn);
					// The accepted answer is stored back on the connection.
					Assert.Equal("s3cret", connection.AuthAnvilPasswordServerPassword);
				}
				answers.Enqueue("wrong");
				// This new connection has a null password and leaves PromptForPassword unset, and
				// it is expected not to log on.
				Assert.False(new AuthAnvilPasswordProvider(Connection(null)).IsLoggedOn);
			}
			finally
			{
				// Cleared so the shared notifier does not answer prompts in other tests.
				App.RemoteConnections.AppContext.UserNotifier.PasswordPrompt = null;
			}
		}
	}
}
