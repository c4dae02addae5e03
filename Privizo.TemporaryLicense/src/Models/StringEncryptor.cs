/*
 * Encrypts and decrypts strings with Rijndael using a 256-bit key, a 128-bit block, CBC mode and
 * PKCS7 padding. The key and IV are fixed in the class, so the same input always gives the same
 * Base64 output. Encrypt writes the text through a CryptoStream into memory and Base64-encodes the
 * bytes, and Decrypt reverses those steps.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Privizo.TemporaryLicense.Models
{
    internal static class StringEncryptor
    {
        /// <summary>
        /// The UTF-8 byte length must be exactly 16 to match BlockSize, so any non-ASCII character
        /// would change the count.
        /// </summary>
        private static readonly string IV = "PLACEHOLDER_IV16";    // 16
        /// <summary>
        /// The UTF-8 byte length must be exactly 32 to match KeySize.
        /// </summary>
        private static readonly string Key = "PLACEHOLDER_KEY_0123456789ABCDEF";    // 32
        private static readonly int KeySize = 256;
        private static readonly int BlockSize = 128;

        public static string Encrypt(string value)
        {
            // 暗号化
            using (var rijndael = CreateRijndael())
            using (var encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV))
            using (var memoryStream = new MemoryStream())
            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
                // The writer must be disposed before memoryStream.ToArray so that the final padded
                // block is flushed; reading earlier would give truncated ciphertext.
                using (var streamWriter = new StreamWriter(cryptoStream))
                {
                    // 暗号化データのストリームに書き込み
                    streamWriter.Write(value);
                }

                // メモリストリームに格納された暗号化データを返す
                return System.Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Only the first line is returned, so plaintext with line breaks comes back cut at the
        /// first break, and empty plaintext yields null. Invalid Base64 or a padding mismatch
        /// throws instead.
        /// </summary>
        public static string Decrypt(string value)
        {
            // 復号化
            using (var rijndael = CreateRijndael())
            using (var decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV))
            using (var memoryStream = new MemoryStream(System.Convert.FromBase64String(value)))
            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
            using (var streamReader = new StreamReader(cryptoStream))
            {
                // 一行分を読み込んでその文字列を返す
                return streamReader.ReadLine();
            }
        }

        /// <summary>
        /// A new instance is built on every call, and the Key and IV passed to CreateEncryptor and
        /// CreateDecryptor are these same values.
        /// </summary>
        private static RijndaelManaged CreateRijndael()
        {
            // Rijndael ready for service.
            return new RijndaelManaged()
            {
                KeySize = KeySize,
                BlockSize = BlockSize,
                Mode = CipherMode.CBC,
                IV = Encoding.UTF8.GetBytes(IV),
                Key = Encoding.UTF8.GetBytes(Key),
                Padding = PaddingMode.PKCS7
            };
        }
    }
}
