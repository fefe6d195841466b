/*
 * Encrypts and decrypts strings with AES, passing the ciphertext around as Base64 text. Encrypt
 * and Decrypt each build a fresh Aes instance. Each gives it the 32-byte key that CreateKey
 * derives from _keyPhrase and _salt, and uses the fixed 16-byte _vector as the IV, so only these
 * same three fields can reverse a result. On encryption, text goes through a StreamWriter into a
 * CryptoStream; on decryption it comes back through a StreamReader, both with their default UTF-8
 * encoding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

// This file implements symmetric AES algorithm.
namespace StoreScanConfigurator
{
    internal static class AESCrypt
    {
        /// <summary>
        /// AES works on 16-byte blocks, so the IV must be exactly 16 bytes or the IV setter throws.
        /// </summary>
        private static byte[] _vector = {
            31, 144, 89, 97, 1, 53, 172, 227,
            205, 155, 181, 187, 194, 126, 11, 40
        };

        private static string _keyPhrase = "KEY_PHRASE_PLACEHOLDER";

        /// <summary>
        /// Rfc2898DeriveBytes rejects salts shorter than 8 bytes; this one is exactly 8.
        /// </summary>
        private static byte[] _salt = new byte[8];

        /// <summary>
        /// 32 bytes selects a 256-bit AES key.
        /// </summary>
        private static int _keyBytes = 32;
        /// <summary>
        /// Runs PBKDF2 with the library's default iteration count and hash on every call. The
        /// inputs are fixed, so the key is the same each time, which Decrypt relies on to undo
        /// Encrypt.
        /// </summary>
        private static byte[] CreateKey()
        {
            byte[] result = new byte[0];

            // converts string password to bytes
            result = new System.Security.Cryptography.Rfc2898DeriveBytes
                (_keyPhrase, _salt).GetBytes(_keyBytes);

            return result;
        }

        public static string Encrypt(string stringToEncrypt)
        {
            string result = null;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = CreateKey();
                aesAlg.IV = _vector;

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (ICryptoTransform encryptor = aesAlg.CreateEncryptor())
                    {
                        using (CryptoStream csEncrypt =
                            new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                //Write string to object-o-EncryptedStream
                                swEncrypt.Write(stringToEncrypt);
                            }
                        }
                    }

                    // Read only after the CryptoStream's using block ends, because disposing it
                    // writes the final padded block; ToArray still works on the memory stream it
                    // closed. With the default PKCS7 padding, "hello" (5 bytes) becomes one
                    // 16-byte block, or 24 Base64 characters; null or empty input still yields one
                    // block of padding.
                    result = Convert.ToBase64String(msEncrypt.ToArray());
                }
            }

            return result;
        }

        public static string Decrypt(string stringToDecrypt)
        {
            string result = null;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = AESCrypt.CreateKey();
                aesAlg.IV = AESCrypt._vector;

                // Throws FormatException if the input is not valid Base64. A wrong key or altered
                // data usually surfaces as a CryptographicException while reading.
                using (MemoryStream msDecrypt =
                        new MemoryStream(Convert.FromBase64String(stringToDecrypt)))
                {
                    using (ICryptoTransform decryptor = aesAlg.CreateDecryptor())
                    {
                        using (CryptoStream csDecrypt =
                            new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt =
                                new StreamReader(csDecrypt))
                            {
                                result = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
