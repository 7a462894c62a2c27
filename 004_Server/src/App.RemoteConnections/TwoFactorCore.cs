/*
 * Creates and checks time-based one-time codes. Configure hands back the secret already stored in
 * TwoFactorInfo, or a new random Base32 one. VerifyCode and CheckCode both pass the current UTC
 * time to IsValid. IsValid decodes the secret, turns the time into a step count and compares the
 * code with the codes ComputeCode yields for the neighbouring steps.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    // A user's two-factor settings: the secret shared with the authenticator app (Base32), none until configured.
    public class TwoFactorInfo
    {
        public string Secret { get; set; }
    }
}

namespace App.RemoteConnections
{
    // The outcome of configuring two-factor codes: the secret that the user's authenticator app takes.
    public class TwoFactorResult
    {
        public string Secret { get; set; }
    }

    // Time-based one-time passwords (RFC 6238) as an authenticator app computes them: 6 digits, 30-second steps,
    // a Base32 secret; `kind` is the HMAC hash (0 SHA-1, the apps' default; 1 SHA-256; 2 SHA-512).
    public static class TwoFactorCore
    {
        private const int Digits = 6;

        private const int TimeStep = 30;

        // codes of the step before and after are accepted too (clock drift, RFC 6238 section 5.2)
        private const int AllowedDrift = 1;

        private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static bool VerifyCode(string userName, int kind, string code, string secret, string server, string domain)
        {
            return IsValid(kind, code, secret, DateTime.UtcNow);
        }

        public static bool CheckCode(string userName, int kind, string code, string secret, string server, string domain)
        {
            return IsValid(kind, code, secret, DateTime.UtcNow);
        }

        public static TwoFactorResult Configure(string userName, string server, string domain, Daldevel.RemoteDesktopManager.Business.TwoFactorInfo twoFactorInfo)
        {
            var result = new TwoFactorResult();
            // A stored non-empty secret is returned unchanged, so reconfiguring keeps an
            // authenticator that is already set up working.
            if (twoFactorInfo != null && !string.IsNullOrEmpty(twoFactorInfo.Secret))
            {
                result.Secret = twoFactorInfo.Secret;
            }
            else
            {
                // 20 random bytes are 160 bits, exactly 32 Base32 characters, so the new secret
                // has no partial last character.
                var key = new byte[20];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(key);
                }
                result.Secret = ToBase32(key);
            }
            return result;
        }

        private static bool IsValid(int kind, string code, string secret, DateTime utcTime)
        {
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(secret) || kind < 0 || kind > 2)
            {
                return false;
            }
            // Spaces are removed, so "123 456" matches "123456"; any other separator still makes
            // the comparison fail.
            code = code.Replace(" ", string.Empty).Trim();
            byte[] key = FromBase32(secret);
            if (key == null || key.Length == 0)
            {
                return false;
            }
            long step = ToTimeStep(utcTime);
            // With AllowedDrift 1, three steps are tried: at 65 seconds past the epoch the step is
            // 2, so the codes of steps 1, 2 and 3 are accepted.
            for (long s = step - AllowedDrift; s <= step + AllowedDrift; s++)
            {
                if (ComputeCode(kind, key, s) == code)
                {
                    return true;
                }
            }
            return false;
        }

        private static long ToTimeStep(DateTime utcTime)
        {
            // The cast applies to TotalSeconds, so whole seconds are divided as longs and the
            // remainder drops: 59 seconds gives step 1.
            return (long)(utcTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds / TimeStep;
        }

        private static string ComputeCode(int kind, byte[] key, long step)
        {
            byte[] counter = BitConverter.GetBytes(step);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(counter);
            }
            byte[] hash;
            using (HMAC hmac = kind == 1 ? (HMAC)new HMACSHA256(key) : kind == 2 ? (HMAC)new HMACSHA512(key) : new HMACSHA1(key))
            {
                hash = hmac.ComputeHash(counter);
            }
            // The low 4 bits of the last hash byte pick an offset from 0 to 15; offset+3 is at
            // most 18, inside even a 20-byte SHA-1 hash.
            int offset = hash[hash.Length - 1] & 0x0F;
            // Four bytes from the offset form a big-endian integer; masking the top bit keeps it
            // non-negative, so the remainder below is never negative.
            int binary = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
            // Keeps the last 6 decimal digits and pads with zeros: 1234567890 gives 567890, and 42
            // gives 000042. The divisor is written out, so changing Digits alone changes only the
            // padding.
            return (binary % 1000000).ToString("D" + Digits);
        }

        private static string ToBase32(byte[] data)
        {
            var text = new StringBuilder();
            int buffer = 0, bits = 0;
            foreach (byte b in data)
            {
                // Bits go into buffer 8 at a time and come out 5 at a time from the top of the
                // unread part; at most 12 bits stay unread, so bits pushed past the int's top are
                // never needed.
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    text.Append(Base32Alphabet[(buffer >> (bits - 5)) & 31]);
                    bits -= 5;
                }
            }
            if (bits > 0)
            {
                text.Append(Base32Alphabet[(buffer << (5 - bits)) & 31]);
            }
            return text.ToString();
        }

        // null when the text is not Base32
        private static byte[] FromBase32(string text)
        {
            var data = new System.Collections.Generic.List<byte>();
            int buffer = 0, bits = 0;
            foreach (char c in text.ToUpperInvariant())
            {
                if (c == ' ' || c == '-' || c == '=')
                {
                    continue;
                }
                int value = Base32Alphabet.IndexOf(c);
                if (value < 0)
                {
                    return null;
                }
                buffer = (buffer << 5) | value;
                bits += 5;
                // Each full byte is emitted once 8 bits are pending; fewer than 8 bits left at the
                // end are dropped, so 32 characters give 20 bytes.
                if (bits >= 8)
                {
                    data.Add((byte)(buffer >> (bits - 8)));
                    bits -= 8;
                }
            }
            return data.ToArray();
        }
    }
}
