/*
 * Computes the expected RFC 6238 code itself and checks TwoFactorProxy against it: VerifyCode and
 * CheckCode take the current code, refuse a wrong or empty one, pick SHA-1 or SHA-256 by kind, and
 * allow one step of drift but not three. Configure gives a fresh Base32 secret each time none is
 * set and keeps a given one.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using App.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Tests.ViewHelpers
{
	// J17: TwoFactorProxy's codes are RFC 6238 codes as an authenticator app computes them now.
	public class TwoFactorTests
	{
		// RFC 6238's seeds, Base32 as authenticator apps take them
		private const string Sha1Secret = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ";
		private const string Sha256Secret = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQGEZA====";

		private readonly TwoFactorProxy proxy = new TwoFactorProxy();

		private static string CodeNow(HMAC hmac, int stepOffset = 0)
		{
			// One step per 30 seconds since the Unix epoch, for example 95 s gives step 3, plus
			// the offset.
			long step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30 + stepOffset;
			byte[] counter = BitConverter.GetBytes(step);
			// On a little-endian machine this makes the 8-byte counter big-endian, as RFC 6238
			// hashes it.
			Array.Reverse(counter);
			byte[] hash = hmac.ComputeHash(counter);
			// The last byte's low four bits pick where four bytes are read, offset 0 to 15;
			// clearing the top bit keeps the 31-bit value positive.
			int offset = hash[hash.Length - 1] & 0x0F;
			int binary = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
			// The last six decimal digits, zero-padded, so 42 becomes 000042.
			return (binary % 1000000).ToString("D6");
		}

		[Fact]
		public void A_code_of_the_current_time_step_is_accepted_and_a_wrong_one_refused()
		{
			string code = CodeNow(new HMACSHA1(Encoding.ASCII.GetBytes("12345678901234567890")));
			Assert.True(proxy.VerifyCode("alice", 0, code, Sha1Secret, "server", "CORP"));
			Assert.True(proxy.CheckCode("alice", 0, code, Sha1Secret.ToLowerInvariant(), "server", "CORP"));
			// Adding one with wrap-around always gives a different code, for example 999999
			// becomes 000000.
			string wrong = ((int.Parse(code) + 1) % 1000000).ToString("D6");
			Assert.False(proxy.VerifyCode("alice", 0, wrong, Sha1Secret, "server", "CORP"));
			Assert.False(proxy.CheckCode("alice", 0, "", Sha1Secret, "server", "CORP"));
		}

		[Fact]
		public void Kind_selects_the_hash_and_old_codes_are_refused()
		{
			var sha256 = new HMACSHA256(Encoding.ASCII.GetBytes("12345678901234567890123456789012"));
			Assert.True(proxy.VerifyCode("alice", 1, CodeNow(sha256), Sha256Secret, "server", null));
			Assert.False(proxy.VerifyCode("alice", 0, CodeNow(sha256), Sha256Secret, "server", null));
			Assert.False(proxy.VerifyCode("alice", 5, CodeNow(sha256), Sha256Secret, "server", null));
			// one step of clock drift is allowed, three are not
			Assert.True(proxy.VerifyCode("alice", 1, CodeNow(sha256, -1), Sha256Secret, "server", null));
			Assert.False(proxy.VerifyCode("alice", 1, CodeNow(sha256, -3), Sha256Secret, "server", null));
		}

		[Fact]
		public void Configure_gives_a_new_secret_to_a_user_without_one_and_keeps_an_existing_one()
		{
			TwoFactorResult first = proxy.Configure("alice", "RDM", "CORP", new TwoFactorInfo());
			TwoFactorResult second = proxy.Configure("alice", "RDM", "CORP", new TwoFactorInfo());
			Assert.Matches(new Regex("^[A-Z2-7]{32}$"), first.Secret);
			Assert.NotEqual(first.Secret, second.Secret);

			Assert.Equal(Sha1Secret, proxy.Configure("alice", "RDM", null, new TwoFactorInfo { Secret = Sha1Secret }).Secret);
		}
	}
}
