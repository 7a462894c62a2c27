/*
 * Checks that KeychainCredentialProvider saves, reads back, replaces, lists and removes named
 * passwords in the keychain. It also checks how the provider handles items it did not write
 * itself: a conflicting generic password, and an internet password keyed by server. Each test
 * builds names from a fresh GUID so entries cannot collide across tests or runs, and removes the
 * items it created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.RemoteConnections;
using MonoMac.Foundation;
using MonoMac.Security;
using Xunit;

namespace Tests.Credentials
{
	// J13: passwords kept in the keychain (the MonoMac stand-in's) through KeychainCredentialProvider.
	public class KeychainStoreTests
	{
		private readonly KeychainCredentialProvider provider = new KeychainCredentialProvider();

		private static string NewName()
		{
			return "entry-" + Guid.NewGuid().ToString("N");
		}

		private bool Save(string name, string password)
		{
			// Every save uses the same account, comment, persistence and type, so only the name
			// and the password vary.
			return provider.SavePassword(name, "alice", password, "a comment", CredentialNativeTypes.CRED_PERSIST.LOCAL_MACHINE, CredentialNativeTypes.CRED_TYPE.GENERIC);
		}

		[Fact]
		public void Save_read_back_replace_and_remove()
		{
			string name = NewName();
			Assert.True(Save(name, "first"));
			string userName, password;
			Assert.True(provider.TryGetPassword(name, out userName, out password));
			Assert.Equal("first", password);
			Assert.Equal("alice", userName);

			// Saving under a name that already exists replaces the password instead of failing.
			Assert.True(Save(name, "second"));
			Assert.True(provider.TryGetPassword(name, out userName, out password));
			Assert.Equal("second", password);

			provider.RemovePassword(name);
			Assert.False(provider.TryGetPassword(name, out userName, out password));
		}

		[Fact]
		public void Saved_names_are_contained_and_listed_in_order()
		{
			// The aa- and zz- prefixes fix the expected order whatever the GUIDs are. Because the
			// earlier name is saved second, insertion order alone cannot pass the check.
			string later = "zz-" + NewName(), earlier = "aa-" + NewName();
			Assert.True(Save(later, "2"));
			Assert.True(Save(earlier, "1"));

			Assert.True(provider.ContainsPassword(earlier));
			Assert.False(provider.ContainsPassword(NewName()));
			List<string> names = provider.GetAllPasswords().Select(entry => entry.Name).ToList();
			// The range runs from 0 to one less than the later name's index, so it asserts both
			// that the earlier name is listed and that it comes first.
			Assert.InRange(names.IndexOf(earlier), 0, names.IndexOf(later) - 1);

			provider.RemovePassword(earlier);
			provider.RemovePassword(later);
			Assert.False(provider.ContainsPassword(earlier));
		}

		[Fact]
		public void A_save_that_the_keychain_refuses_gives_false()
		{
			string name = NewName();
			// A generic password already holding this service under a different label makes the
			// provider's save return false. The item is added and removed directly through
			// SecKeyChain.
			var other = new SecRecord(SecKind.GenericPassword) { Label = "another label", Service = name, Account = "alice" };
			Assert.Equal(SecStatusCode.Success, SecKeyChain.Add(other));
			string userName, password;
			Assert.False(Save(name, "new"));
			// The refused save leaves nothing readable under that name.
			Assert.False(provider.TryGetPassword(name, out userName, out password));
			SecKeyChain.Remove(other);
		}

		[Fact]
		public void Unknown_name_gives_false_and_empty_strings()
		{
			string userName, password;
			Assert.False(provider.TryGetPassword(NewName(), out userName, out password));
			// On a miss, both out values are empty strings, not null.
			Assert.Equal(string.Empty, userName);
			Assert.Equal(string.Empty, password);
		}

		[Fact]
		public void An_older_internet_password_is_read_and_replaced_on_save()
		{
			string name = NewName();
			// An internet password keyed by server name and the application label, with an empty
			// account, is readable through TryGetPassword.
			Assert.Equal(SecStatusCode.Success, SecKeyChain.Add(new SecRecord(SecKind.InternetPassword)
			{
				ApplicationLabel = ApplicationInfo.ApplicationIds.ApplicationLabel,
				Server = name,
				Account = string.Empty,
				ValueData = NSData.FromString("old")
			}));
			string userName, password;
			Assert.True(provider.TryGetPassword(name, out userName, out password));
			Assert.Equal("old", password);

			Assert.True(Save(name, "new"));
			SecStatusCode status;
			// After the save, the internet password item is gone, and the new value is read back
			// from the item the save wrote.
			SecKeyChain.QueryAsRecord(new SecRecord(SecKind.InternetPassword) { Server = name }, out status);
			Assert.Equal(SecStatusCode.ItemNotFound, status);
			Assert.True(provider.TryGetPassword(name, out userName, out password));
			Assert.Equal("new", password);
			provider.RemovePassword(name);
		}
	}
}
