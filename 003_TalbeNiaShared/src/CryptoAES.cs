/*
 * The string overloads wrap the byte overloads. Encrypt turns UTF-8 text into Base64 of the IV
 * followed by the ciphertext, and Decrypt undoes each step in reverse. Both byte overloads get
 * their key from CreateAes, so both sides must pass the same key text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TalbeNia.Shared
{
    /// <summary>
    /// AES keyed from the text it is given: the key is the SHA-256 hash of that text, and every
    /// result starts with its own random IV.
    /// </summary>
    public static class CryptoAES
    {
        public static string Encrypt(string plain, string key)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plain), key));
        }

        public static string Decrypt(string cipher, string key)
        {
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(cipher), key));
        }

        public static byte[] Encrypt(byte[] plain, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                // A fresh IV on each call means the same text encrypted twice gives different
                // bytes, so the IV is written ahead of the ciphertext for Decrypt to read back.
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // Disposing the CryptoStream flushes the final padded block into ms. ToArray
                    // still works on the closed MemoryStream.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(plain, 0, plain.Length);
                    }
                    // With the default 128-bit block, 5 plain bytes give 16 IV bytes plus one
                    // 16-byte padded block: 32 bytes, or 44 Base64 characters.
                    return ms.ToArray();
                }
            }
        }

        public static byte[] Decrypt(byte[] cipher, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                // BlockSize is in bits, so 128 gives the 16-byte IV that Encrypt wrote first.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(cipher, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // Only the bytes after the IV are decrypted, and the padding is stripped from
                    // the result.
                    return decryptor.TransformFinalBlock(cipher, iv.Length, cipher.Length - iv.Length);
                }
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                // SHA-256 always yields 32 bytes, so key text of any length sets a 256-bit key.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }
    }
}
