namespace Daldevel.Crypto
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    // Salted hashes of the app's lock password.
    public static class PasswordHasher
    {
        public static string Hash(string password)
        {
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Derive(password, salt));
        }

        public static bool Verify(string password, string hash)
        {
            var parts = hash.Split(':');
            var salt = Convert.FromBase64String(parts[0]);
            return Convert.ToBase64String(Derive(password, salt)) == parts[1];
        }

        private static byte[] Derive(string password, byte[] salt)
        {
            using (var derive = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), salt, 10000))
                return derive.GetBytes(32);
        }
    }

    // Time-based one-time codes (RFC 6238: HMAC-SHA1, 30 second steps, 6 digits) over a Base32 secret.
    public static class OneTimePassword
    {
        public static bool Check(string secret, string code)
        {
            long step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
            for (long s = step - 1; s <= step + 1; s++)
            {
                if (Compute(secret, s) == code)
                    return true;
            }
            return false;
        }

        public static string Compute(string secret, long step)
        {
            var counter = BitConverter.GetBytes(step);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(counter);
            using (var hmac = new HMACSHA1(FromBase32(secret)))
            {
                var hash = hmac.ComputeHash(counter);
                int offset = hash[hash.Length - 1] & 0x0F;
                int value = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
                return (value % 1000000).ToString("D6");
            }
        }

        private static byte[] FromBase32(string secret)
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            var bytes = new System.Collections.Generic.List<byte>();
            int buffer = 0, bits = 0;
            foreach (char c in secret.ToUpperInvariant().TrimEnd('=').Replace(" ", string.Empty))
            {
                buffer = (buffer << 5) | alphabet.IndexOf(c);
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    bytes.Add((byte)(buffer >> bits));
                }
            }
            return bytes.ToArray();
        }
    }
}
