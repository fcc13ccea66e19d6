/*
 * Provides two helpers: DES encryption of a string to Base64, and a random alphanumeric code of a
 * requested length. The methods are static, independent and keep no state between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WxdAutoReg
{
    public class Common
    {
        /// <summary>
        /// DES needs an 8-byte key, so this constant must encode to exactly 8 bytes in UTF-8 or
        /// creating the encryptor throws.
        /// </summary>
        private const string DesKey = "WxdShop8";

        /// <summary>
        /// DES 加密，返回 Base64
        /// </summary>
        public static string DESEncrypt(string text)
        {
            // Null and empty input both give an empty string rather than an encrypted empty block.
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            // The same key bytes are passed below as both the key and the IV.
            byte[] key = Encoding.UTF8.GetBytes(DesKey);
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (MemoryStream ms = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block into ms, so ToArray
                // must come after this block closes.
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, key), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    cs.Write(data, 0, data.Length);
                }
                // With the default PKCS7 padding the output is a multiple of 8 bytes; a 5-byte
                // input gives 8 bytes, which is 12 Base64 characters.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// 生成指定长度的字母数字随机码
        /// </summary>
        public static string CheckRandomCode(int length)
        {
            // The alphabet has 62 characters, so Next(62) picks an index from 0 to 61.
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            Random random = new Random();
            StringBuilder sb = new StringBuilder(length);
            // A length of 0 returns an empty string; a negative length makes the StringBuilder
            // constructor throw.
            for (int i = 0; i < length; i++)
            {
                sb.Append(chars[random.Next(chars.Length)]);
            }
            return sb.ToString();
        }
    }
}
