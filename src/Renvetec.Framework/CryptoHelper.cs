/*
 * Encrypts and decrypts strings with Rijndael in CBC mode and carries the ciphertext as Base64
 * text. Both methods derive a 256-bit key from a passphrase through PasswordDeriveBytes with no
 * salt, and both use one fixed IV, so Decrypt recovers only text that Encrypt produced with the
 * same passphrase. Empty input and any exception both yield null.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Renvetec.Framework
{
    public class CryptoHelper
    {
        /// <summary>
        /// Both methods share this IV. It must be 16 bytes to match the default 128-bit Rijndael
        /// block size, or creating the transform throws and the method returns null.
        /// </summary>
        private static readonly byte[] initVectorBytes = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
       
        public const string CredentialEncryptPass = "CREDENTIAL_ENCRYPT_PASS_PLACEHOLDER";
        /// <summary>
        /// Key length in bits; dividing by 8 gives the 32 bytes requested from the key derivation.
        /// </summary>
        private const int keysize = 256;

        public static string Encrypt(string plainText, string passPhrase = CredentialEncryptPass)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return null;
            }
            try
            {
                byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
                // No salt is given, so the same passphrase always derives the same key, which is
                // what lets Decrypt rebuild it.
                byte[] keyBytes = new PasswordDeriveBytes(passPhrase, null).GetBytes(keysize / 8);

                using (
                    RijndaelManaged symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
                    using (MemoryStream memoryStream = new MemoryStream())
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        // Writes the final padded block; without it the last partial block stays
                        // buffered and the output is cut short. With the default PKCS7 padding, a
                        // 5-byte input becomes one 16-byte block, which is 24 Base64 characters.
                        cryptoStream.FlushFinalBlock();
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }


        public static string Decrypt(string cipherText, string passPhrase = CredentialEncryptPass)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return null;
            }
            try
            {
                // Text that is not valid Base64 throws FormatException here, which the catch below
                // turns into null.
                byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
                byte[] keyBytes = new PasswordDeriveBytes(passPhrase, null).GetBytes(keysize / 8);

                using (
                    RijndaelManaged symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
                    using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        // Padded ciphertext is never shorter than its plaintext, so a buffer of
                        // the ciphertext's length can hold the output. Only decryptedByteCount
                        // bytes are decoded.
                        byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                        int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                        return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                    }
                }
            }
            catch (Exception)
            {
                // A wrong passphrase usually surfaces as a padding error while reading, so it also
                // ends here as null.
                return null;
            }
        }
    }
}
