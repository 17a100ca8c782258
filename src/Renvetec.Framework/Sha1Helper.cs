/*
 * Hashes a stream, a byte array or a string with SHA-1 and writes the 20-byte digest as 40
 * lower-case hex characters. The two string overloads differ only in encoding, UTF-8 or UTF-16
 * little-endian, so the same text gives two different hashes.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Renvetec.Framework
{
    /// <summary>
    /// SHA-1 hashes as lower-case hexadecimal strings (media hashes, picture hashes, keys).
    /// </summary>
    public static class Sha1Helper
    {
        /// <summary>
        /// Reads from the stream's current position to its end; the stream is neither rewound nor
        /// closed.
        /// </summary>
        public static string ComputeSHA1(Stream stream)
        {
            using (var sha1 = SHA1.Create())
            {
                return ToHex(sha1.ComputeHash(stream));
            }
        }

        public static string ComputeSHA1(byte[] data)
        {
            return ToHex(SHA1.HashData(data));
        }

        public static string ComputeSHA1FromUTF8(string text)
        {
            return ComputeSHA1(Encoding.UTF8.GetBytes(text));
        }

        public static string ComputeSHA1FromUnicode(string text)
        {
            return ComputeSHA1(Encoding.Unicode.GetBytes(text));
        }

        private static string ToHex(byte[] hash)
        {
            var builder = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
            {
                // "x2" pads each byte to two digits: 0x0A gives "0a".
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
