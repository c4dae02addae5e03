/*
 * Reads a temporary license term from an encrypted SQLite file. Read opens the file with a
 * password derived from the system license, looks up the row whose product key equals that
 * license, and decrypts the stored start and end strings into DateTime values. It returns null
 * when the license is empty, when no row matches, or when SQLite reports that the file is not a
 * database. Unparsable dates raise IllegalTemporaryLicenseDataException.
 */
using Privizo.TemporaryLicense.Databases;
using Privizo.TemporaryLicense.Models;
using System;
using System.Data.SQLite;
using System.IO;

namespace Privizo.TemporaryLicense
{
    public class TemporaryLicenseReader
    {
        #region プロパティ

        private string TemporaryLicenseFilePath { get; }

        #endregion プロパティ

        #region メソッド

        public TemporaryLicenseReader(string temporaryLicenseFilePath)
        {
            if (string.IsNullOrEmpty(temporaryLicenseFilePath)) throw new ArgumentNullException();

            this.TemporaryLicenseFilePath = temporaryLicenseFilePath;
        }

        /// <summary>
        /// 期限付ライセンス情報を読み込みます。
        /// </summary>
        /// <param name="systemLicense">システムライセンス。</param>
        public TemporaryLicenseTerm Read(string systemLicense)
        {
            // The file check runs before the license check, so a missing file throws
            // FileNotFoundException even when the license is empty.
            if (!File.Exists(this.TemporaryLicenseFilePath)) throw new FileNotFoundException();
            if (string.IsNullOrEmpty(systemLicense)) return null;

            #region SQLiteにアクセス

            try
            {
                // The system license is both the password source and the lookup key, and the using
                // block disposes the connection on every path.
                using (var db = new TemporaryLicenseDbLibrary(this.TemporaryLicenseFilePath, TemporaryLicenseHelper.CreatePassword(systemLicense)))
                {
                    var result = db.Select(systemLicense);

                    // Select gives a default entity rather than null when no row matches, so
                    // comparing against default is what catches that case.
                    if (result is null || result == default(TemporaryLicenseDbEntity)) return null;
                    // TryParse uses the current culture. A null result from Decrypt makes TryParse
                    // fail, but Base64 or padding errors escape as their own exceptions.
                    if (!DateTime.TryParse(StringEncryptor.Decrypt(result.Value.EncryptedStartDate), out var start)) throw new IllegalTemporaryLicenseDataException("一時ライセンス有効開始日データが不正です。");
                    if (!DateTime.TryParse(StringEncryptor.Decrypt(result.Value.EncryptedEndDate), out var end)) throw new IllegalTemporaryLicenseDataException("一時ライセンス有効終了日データが不正です。");

                    return new TemporaryLicenseTerm(start, end);
                }
            }
            catch (SQLiteException e) when (e.ErrorCode == (int)SQLiteErrorCode.NotADb)
            {
                // システムライセンスの有効ファイルをもっていない場合は起こりえます。
                // 一時ライセンスの取得に失敗したことになります。
            }
            catch
            {
                // Every other exception, including decryption and date errors, is rethrown
                // unchanged.
                throw;
            }

            #endregion SQLiteにアクセス

            // Execution reaches here only after the NotADb catch, because the try block otherwise
            // returns or throws.
            return null;
        }

        #endregion メソッド
    }
}
