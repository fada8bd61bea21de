/*
 * Hashes a password as the Base64 text of the SHA-512 digest of its UTF-8 bytes. Checks new
 * passwords against two rules: at least six characters, and no run of more than three identical
 * characters.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace garbeRex.Patient.Utils
{
    public static class PasswordUtils
    {
        public static string Hash(string password)
        {
            byte[] passwordBytes = new UTF8Encoding().GetBytes(password);
            byte[] hashValue;
            using (SHA512Managed hashing = new SHA512Managed())
            {
                hashValue = hashing.ComputeHash(passwordBytes);
            }
            return System.Convert.ToBase64String(hashValue);
        }

        public static bool IsValid(string password)
        {
            if (string.IsNullOrWhiteSpace(password)) return false;

            // Password rules:
            // Minimum length = 6
            // No more than three consecutive identical characters

            if (password.Count() < 6) return false;
            return IsValidMaxConsecutivesChars(password, 3);
        }

        static bool IsValidMaxConsecutivesChars(string text, int max)
        {
            // Each i starts a window of max + 1 characters, and the loop bound keeps i + max
            // inside the string. With max 3, "abbbb" fails at i = 1 while "abbb" passes, because a
            // run of four is the first one rejected.
            for (int i = 0; i < text.Length - max; i++)
            {
                bool isRunOfSame = true;
                for (int j = 1; j <= max; j++)
                {
                    if (text.ElementAt(i) != text.ElementAt(i + j)) { isRunOfSame = false; break; }
                }
                if (isRunOfSame) return false;
            }
            return true;
        }
    }
}
