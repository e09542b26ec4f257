/*
 * Builds and checks salted SHA-256 password hashes stored as one string: the algorithm prefix, a
 * 32-character salt, then 64 uppercase hex digits of the hash of password plus salt. CheckHash
 * takes the stored salt, re-derives the string through GenerateSaltedHash and compares the two.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

// Strukur der PW-Hashes ist wie folgt:
// 1. 6 Zeichen: Kennung des Algorithmus als Text >> SHA256
// 2. 32 Zeichen: Salt als Text
// 3. 64 Zeichen: Schluesselwert von 'password+salt' als Text

namespace VelreRa.Util
{
    public class HashUtil : IHashUtil
    {
        public const int SaltLength = 32;
        public const int Sha256OutputLength = 64;
        public const string Sha256PrefixString = "SHA256";

        private static readonly RandomNumberGenerator s_Random = RandomNumberGenerator.Create();
        
        public string GenerateSaltedHash(string password, string salt = null)
        {
            // A missing salt, or one of any length other than 32, is replaced by a fresh random
            // one, which keeps the salt slice at a fixed offset.
            if (string.IsNullOrEmpty(salt) || salt.Length != SaltLength)
            {
                salt = GenerateSalt();
            }

            return Sha256PrefixString + salt + GenerateSha256Hash(password + salt);
        }

        public bool CheckHash(string clearText, string saltedHash)
        {
            if (GetAlgorithmFromSaltedHash(saltedHash) != Sha256PrefixString)
                return false;

            var salt = GetSaltFromSaltedHashString(saltedHash);
            var newSaltedHash = GenerateSaltedHash(clearText, salt);
            // Ordinal comparison of the whole string. Because the digits are written in uppercase,
            // a stored hash in lowercase does not match.
            return saltedHash == newSaltedHash;
        }

        public string GenerateSha256Hash(string input)
        {
            var bytes = Encoding.UTF8.GetBytes(input);
            var hash = SHA256.Create().ComputeHash(bytes);
            return ByteArrayToString(hash);
        }

        private string GenerateSalt()
        {
            // Repeats the 36-character alphabet 32 times and picks one random character from each
            // copy, giving a salt of uppercase letters and digits.
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ" +
                                                "0123456789", SaltLength)
                .Select(chars => chars[NextRandomIndex(chars.Length)]).ToArray());
        }

        private static int NextRandomIndex(int maxValue)
        {
            var buffer = new byte[1];
            // Rejection sampling keeps the pick uniform. For 36 symbols, 256 % 36 is 4, so limit
            // is 252 and bytes 252 to 255 are redrawn; each index then has exactly 7 byte values.
            var limit = 256 - 256 % maxValue;
            do
            {
                s_Random.GetBytes(buffer);
            } while (buffer[0] >= limit);

            return buffer[0] % maxValue;
        }

        private string GetAlgorithmFromSaltedHash(string hashedPasswordFromDb)
        {
            // A string no longer than the prefix yields an empty name, so CheckHash rejects it.
            return hashedPasswordFromDb.Length > Sha256PrefixString.Length
                ? hashedPasswordFromDb.Substring(0, Sha256PrefixString.Length)
                : "";
        }

        private string GetSaltFromSaltedHashString(string saltedHashString)
        {
            return saltedHashString.Substring(Sha256PrefixString.Length, SaltLength);
        }

        private string ByteArrayToString(byte[] b)
        {
            // BitConverter writes pairs like "AB-CD". Dropping the dashes leaves two uppercase hex
            // digits per byte, which is 64 for a 32-byte digest.
            return BitConverter.ToString(b).Replace("-", "");
        }
    }
}
