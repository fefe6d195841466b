/*
 * Encrypts and decrypts strings with RC2, exchanging the ciphertext as Base64. Each call derives a
 * 128-bit key from _keyPhrase with PasswordDeriveBytes.CryptDeriveKey using SHA1, and uses the
 * fixed 8-byte _vector as the IV, so the same phrase and vector are needed to reverse a result.
 * Text is encoded as UTF-16 (Encoding.Unicode) in both directions, and the output is not
 * interchangeable with AESCrypt's.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security;
using System.Text;

namespace StoreScanConfigurator
{

    internal static class RC2Crypt
    {

        /// <summary>
        /// RC2 uses 8-byte blocks, so the IV is 8 bytes.
        /// </summary>
        private static byte[] _vector = { 11, 1, 41, 168, 86, 46, 124, 15 };

        private static string _keyPhrase = "KEY_PHRASE_PLACEHOLDER";

        private static byte[] _key = new byte[16];

        public static string Encrypt(string plainText)
        {
            RC2CryptoServiceProvider RC2 = new RC2CryptoServiceProvider();
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(_keyPhrase, null);
            byte[] key = pdb.CryptDeriveKey("RC2", "SHA1", 128, new byte[8]);
            RC2.Key = key;
            RC2.IV = _vector;

            byte[] encrypted;

            using (ICryptoTransform encrypt = RC2.CreateEncryptor())
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encrypt, CryptoStreamMode.Write))
                    {
                        byte[] plainBytes = System.Text.Encoding.Unicode.GetBytes(plainText);
                        cs.Write(plainBytes, 0, plainBytes.Length);
                    }
                    // Taken after the CryptoStream is disposed so the final padded block is
                    // included. "abc" is 6 UTF-16 bytes, padded to one 8-byte block, or 12 Base64
                    // characters. "abcd" is exactly 8 bytes, so PKCS7 adds a full extra block: 16
                    // bytes, or 24 characters.
                    encrypted = ms.ToArray();
                }
            }
            return Convert.ToBase64String(encrypted);
        }


        public static string Decrypt(string encryptedText)
        {
            string plainText = null;

            byte[] cipherBytes = Convert.FromBase64String(encryptedText);
            RC2CryptoServiceProvider RC2 = new RC2CryptoServiceProvider();
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(_keyPhrase, null);
            byte[] key = pdb.CryptDeriveKey("RC2", "SHA1", 128, new byte[8]);
            RC2.Key = key;
            RC2.IV = _vector;

            using (ICryptoTransform decrypt = RC2.CreateDecryptor())
            {
                using (var memoryStream = new MemoryStream(cipherBytes))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decrypt, CryptoStreamMode.Read))
                    {
                        // Must use Encoding.Unicode to match Encrypt. Invalid Base64 has already
                        // thrown FormatException above, and a wrong key usually fails here with a
                        // CryptographicException.
                        using (var streamReader = new StreamReader(cryptoStream, Encoding.Unicode))
                        {
                            plainText = streamReader.ReadToEnd();
                        }
                    }
                }
            }

            return plainText;
        }
    }
}
