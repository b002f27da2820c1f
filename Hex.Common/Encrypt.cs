/*
 * String helpers for DES encryption and decryption with Base64 text, and for a lowercase hex MD5
 * digest. All text goes through UTF-8 before the byte operations.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Hex.Common
{
    /// <summary>
    /// 加密解密帮助类
    /// </summary>
    public static class Encrypt
    {
        /// <summary>
        /// DES加密，密钥同时作为向量
        /// </summary>
        /// <param name="encryptString">要加密的字符串</param>
        /// <param name="encryptKey">8位密钥</param>
        /// <returns>Base64编码的密文</returns>
        public static string EncryptDES(string encryptString, string encryptKey)
        {
            // DES needs an 8-byte key, so encryptKey must encode to exactly 8 UTF-8 bytes or the
            // encryptor creation throws.
            byte[] key = Encoding.UTF8.GetBytes(encryptKey);
            byte[] input = Encoding.UTF8.GetBytes(encryptString);
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (MemoryStream stream = new MemoryStream())
            {
                // The same key bytes serve as both key and IV, so DecryptDES must also pass the
                // key for both.
                using (CryptoStream crypto = new CryptoStream(stream, des.CreateEncryptor(key, key), CryptoStreamMode.Write))
                {
                    crypto.Write(input, 0, input.Length);
                    // Pads and writes the last block; the ciphertext in the MemoryStream is only
                    // complete after this, so ToArray is called once the CryptoStream is closed.
                    crypto.FlushFinalBlock();
                }
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// DES解密，密钥同时作为向量
        /// </summary>
        /// <param name="decryptString">Base64编码的密文</param>
        /// <param name="decryptKey">8位密钥</param>
        /// <returns>解密后的字符串，不是密文时原样返回</returns>
        public static string DecryptDES(string decryptString, string decryptKey)
        {
            try
            {
                byte[] key = Encoding.UTF8.GetBytes(decryptKey);
                // Text that is not valid Base64 throws here and ends in the catch below.
                byte[] input = Convert.FromBase64String(decryptString);
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                using (MemoryStream stream = new MemoryStream())
                {
                    using (CryptoStream crypto = new CryptoStream(stream, des.CreateDecryptor(key, key), CryptoStreamMode.Write))
                    {
                        crypto.Write(input, 0, input.Length);
                        crypto.FlushFinalBlock();
                    }
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            catch (Exception)
            {
                // Any failure, such as bad Base64, a key of the wrong length or bad padding,
                // returns the input unchanged, so plain text passes through as it is.
                return decryptString;
            }
        }

        /// <summary>
        /// MD5摘要，小写十六进制
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // Each of the 16 hash bytes becomes two lowercase hex digits, giving a
                    // 32-character string.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
