/*
 * Hashes with PBKDF2 (Rfc2898DeriveBytes, 10000 iterations, 32 bytes) over a new random 16-byte
 * salt and stores "salt:hash" in Base64; Verify re-derives with the stored salt and compares the
 * texts.
 */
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
            // Text without a colon throws at parts[1], and invalid Base64 throws FormatException.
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
}
