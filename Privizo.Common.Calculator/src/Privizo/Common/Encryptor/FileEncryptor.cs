/*
 * Writes a stream to disk as a deflate-compressed, AES-128-CBC encrypted file and reads such files
 * back. The file layout is a fixed UTF-8 header, the 16-byte key, the 16-byte IV, then the
 * ciphertext. ReadFileAndDecrypt and IsCheckEncryptFile both depend on that exact order and those
 * lengths. Saving writes to a temp file first and moves it onto the target only after the write
 * completes. Any previous file is moved aside so it can be restored if the swap fails.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Linq;
using System.Text;

using Privizo.Common.Utility;

namespace Privizo.Common.Encryptor
{
    public class FileEncryptor
    {
        /// <summary>
        /// Sixteen bytes serves as the AES block size, key size, IV length and salt length.
        /// </summary>
        private const int Byte16 = 16;
        private const int Byte16ToBit = Byte16 * 8;

        private static readonly byte[] EncryptFileHeaderByte = Encoding.UTF8.GetBytes("PrivizoEncryptFile");
        private const int BufferLen = 4096;
        /// <summary>
        /// Password length: the 32-character hex GUID is cut down to its first 12 characters.
        /// </summary>
        private const int PassLength = Byte16 - 4;

        public bool SaveFileAndEncrypt(string filePath, Stream saveStream)
        {
            //
            // 暗号化ファイルの作成
            //
            // ・ファイルを圧縮する
            // ・ファイルを暗号化する
            // ※openSSL などのツールで暗号化を解く場合は、このクラスで書き込んでいる最初の3つのパラメータをcommandオプションで指定する
            //
            if (!Utility.Utility.IsWritableFile(filePath))
            {
                // Returns false without writing anything when the target cannot be written to.
                return false;
            }

            using (var aes = new AesManaged
            {
                BlockSize = Byte16ToBit,
                KeySize = Byte16ToBit,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            })
            using (var pdb = new Rfc2898DeriveBytes(Guid.NewGuid().ToString("N").Substring(0, PassLength), Byte16))
            {
                // The key is derived from a random GUID-based password with a random 16-byte salt,
                // so every save uses a fresh key. That key is stored in the file, which is what
                // lets ReadFileAndDecrypt work without a password.
                aes.Key = pdb.GetBytes(Byte16);
                aes.GenerateIV();

                // file access error avoided;
                var tmpFilePath = Path.GetTempFileName();
                // Backup name for the existing file, made unique by appending a random name to the
                // temp path.
                var deletingFilePath = tmpFilePath + Path.GetRandomFileName();

                try
                {
                    // The header, key and IV go straight to the FileStream unencrypted, before any
                    // data passes through the CryptoStream.
                    using (var cfs = new FileStream(tmpFilePath, FileMode.Create, FileAccess.Write))
                    using (var cs = new CryptoStream(cfs, aes.CreateEncryptor(aes.Key, aes.IV), CryptoStreamMode.Write))
                    {
                        // header
                        cfs.Write(EncryptFileHeaderByte, 0, EncryptFileHeaderByte.Length);
                        // 暗号化CBCモードで復号化する際に利用する
                        cfs.Write(aes.Key, 0, Byte16);

                        // 初期化ベクトル AesManagedでCBCモードで暗号化する際に利用する
                        cfs.Write(aes.IV, 0, Byte16);

                        // Disposing the DeflateStream flushes the compressor and then closes the
                        // CryptoStream, which writes the final PKCS7-padded block; the temp file
                        // is complete only after these streams close.
                        using (var ds = new DeflateStream(cs, CompressionMode.Compress))
                        {
                            var buf = new byte[BufferLen];
                            int len;
                            while ((len = saveStream.Read(buf, 0, buf.Length)) > 0)
                            {
                                ds.Write(buf, 0, len);
                            }
                        }
                    }

                    // replace
                    if (File.Exists(filePath))
                    {
                        // The old file is moved aside rather than deleted, so the catch block can
                        // put it back.
                        File.Move(filePath, deletingFilePath);
                    }
                    File.Move(tmpFilePath, filePath);
                    // File.Delete does nothing when the backup does not exist, as on a first save.
                    File.Delete(deletingFilePath);
                    return true;
                }
                catch (Exception)
                {
                    // error
                    if (File.Exists(deletingFilePath) && !File.Exists(filePath))
                    {
                        // The original is restored only when the new file never reached filePath.
                        File.Move(deletingFilePath, filePath);
                    }

                    // delete temp files.
                    File.Delete(tmpFilePath);
                    File.Delete(deletingFilePath);
                    return false;
                }
            }
        }

        public MemoryStream ReadFileAndDecrypt(string filePath)
        {
            //
            // 暗号化ファイルを復号化する
            //
            // ※openSSL で指定する際は、
            //   openssl enc -aes-128-cbc -d -in $file_name -out $new_file_name -K $pass(key) -iv $iv
            //
            using (var cfs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (var aes = new AesManaged
            {
                BlockSize = Byte16ToBit,
                KeySize = Byte16ToBit,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            })
            {
                // header
                var readedHeader = new byte[EncryptFileHeaderByte.Length];
                // The header is read only to move past it; its content is compared in
                // IsCheckEncryptFile, not here.
                cfs.Read(readedHeader, 0, readedHeader.Length);

                // 暗号化する際に利用した鍵
                var readedKey = new byte[Byte16];
                cfs.Read(readedKey, 0, Byte16);
                aes.Key = readedKey;

                // 暗号化時に利用した初期化ベクトル
                var readedIV = new byte[Byte16];
                cfs.Read(readedIV, 0, Byte16);
                aes.IV = readedIV;

                // 復号化した結果を取得する
                var ms = new MemoryStream();
                // The CryptoStream starts reading from the file position just after the IV, so
                // only the ciphertext is decrypted.
                using (var cs = new CryptoStream(cfs, aes.CreateDecryptor(aes.Key, aes.IV), CryptoStreamMode.Read))
                using (DeflateStream ds = new DeflateStream(cs, CompressionMode.Decompress))
                {
                    var buf = new byte[BufferLen];
                    int len;
                    while ((len = ds.Read(buf, 0, buf.Length)) > 0)
                    {
                        ms.Write(buf, 0, len);
                    }
                    // The MemoryStream lies outside the using blocks, so the caller owns it; it is
                    // rewound so reading starts at the beginning.
                    ms.Position = 0;
                    return ms;
                }
            }
        }

        public bool IsCheckEncryptFile(string filePath)
        {
            using (var cfs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // A file shorter than the header cannot match, so false is returned without
                // reading.
                if (cfs.Length < EncryptFileHeaderByte.Length)
                {
                    return false;
                }

                // header
                var readedHeader = new byte[EncryptFileHeaderByte.Length];
                cfs.Read(readedHeader, 0, readedHeader.Length);

                // 先にHeaderだけ確認

                return readedHeader.SequenceEqual(EncryptFileHeaderByte);
            }
        }
    }
}
