/*
 * Encrypts and decrypts strings with DES, producing and accepting Base64 text. Encode and Decode
 * share a built-in key and IV, so text from Encode comes back only through Decode with the same
 * fields. EncryptDES and DecryptDES take the key from the caller and reuse it as the IV. Each call
 * builds its own provider and streams, so no state carries over between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using Autofac;

namespace RallaTor.Scripts.Core.Coder
{
    [Register]
    public class Coder : ICoder
    {
        /// <summary>
        /// IV used by both Encode and Decode; a round trip needs the same bytes on both sides.
        /// </summary>
        private readonly byte[] _keyvi = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        // 密钥
        private readonly string _encryptKey = "ENCRYPT_KEY_PLACEHOLDER";

        /// <summary>
        /// 编码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string Encode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException(code);
            }

            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(code);

            // The key text is left-padded with '0' to at least 8 characters and then cut to the
            // first 8, so "abc" becomes "00000abc". DES needs 8 key bytes, so this assumes each
            // character encodes to a single byte.
            byte[] rgbKey = System.Text.Encoding.UTF8.GetBytes(_encryptKey.PadLeft(8, '0').Substring(0, 8));

            using (MemoryStream ms = new MemoryStream())
            {
                DESCryptoServiceProvider mCsp = new DESCryptoServiceProvider();
                CryptoStream cs = new CryptoStream(ms, mCsp.CreateEncryptor(rgbKey, _keyvi), CryptoStreamMode.Write);
                cs.Write(buffer, 0, buffer.Length);
                // Writes the final padded block; without this call ms would miss the tail of the
                // ciphertext.
                cs.FlushFinalBlock();

                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// 解码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string Decode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException(code);
            }
            try
            {
                byte[] buffer = Convert.FromBase64String(code);

                byte[] rgbKey = System.Text.Encoding.UTF8.GetBytes(_encryptKey.PadLeft(8, '0').Substring(0, 8));

                using (MemoryStream ms = new MemoryStream())
                {
                    DESCryptoServiceProvider mCsp = new DESCryptoServiceProvider();
                    CryptoStream cs = new CryptoStream(ms, mCsp.CreateDecryptor(rgbKey, _keyvi), CryptoStreamMode.Write);
                    cs.Write(buffer, 0, buffer.Length);
                    // Padding is checked here, so a wrong key or corrupt input usually throws, and
                    // the catch below turns that into an empty string.
                    cs.FlushFinalBlock();

                    return System.Text.Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string DecryptDES(string encryptString, string encryptKey)
        {
            // Throws ArgumentOutOfRangeException if encryptKey has fewer than 8 characters. The
            // same 8 bytes serve as both key and IV, and unlike Decode, failures reach the caller.
            byte[] Key = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
            byte[] Vector = Key;
            byte[] inputByteArray = Convert.FromBase64String(encryptString);

            DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateDecryptor(Key, Vector), CryptoStreamMode.Write);

            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();

            return System.Text.Encoding.UTF8.GetString(mStream.ToArray());

        }

        public string EncryptDES(string encryptString, string encryptKey)
        {
            byte[] Key = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
            byte[] Vector = Key;
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(encryptString);

            DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(Key, Vector), CryptoStreamMode.Write);

            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();

            return Convert.ToBase64String(mStream.ToArray());
        }


    }
}
