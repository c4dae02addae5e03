/*
 * Produces a license file in memory from an embedded SQLite template. The constructor validates
 * its inputs and picks a unique temporary file path. Publish copies the template to that path,
 * sets a password derived from the product key, and inserts one row holding the key and both
 * dates, encrypted, inside a transaction. It then reads the finished file back into a
 * MemoryStream. The temporary file remains on disk until Dispose or DeleteTempFile removes it, so
 * callers should wrap the publisher in using.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Privizo.TemporaryLicense.Models
{
    /// <summary>
    /// 有効期限付きライセンスのファイルを発行するクラス。
    /// usingを使用して読み込ませてください。
    /// </summary>
    public class TemporaryLicensePublisher : IDisposable
    {
        /// <summary>
        /// Makes Dispose idempotent, so a second call does not try to delete the file again.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// 読み取りデバイスに登録されている製品キー
        /// </summary>
        private string ProductKey { get; }

        /// <summary>
        /// 有効期限（開始）
        /// </summary>

        private DateTime ValidTemporaryStartDate { get; }

        /// <summary>
        /// 有効期限（終了）
        /// </summary>

        private DateTime ValidTemporaryEndDate { get; }


        /// <summary>
        /// 一時ファイルを作成するパスを設定してください
        /// 通常はアプリケーションのsetting.confの設定値か
        /// %localappdata%や% tmp%などから取得してください
        /// </summary>
        private string TemporaryFilePath { get; }

        /// <summary>
        /// コンストラクタを作成します。
        /// </summary>
        /// <param name="productKey"></param>
        /// <param name="validTemporaryStartDate"></param>
        /// <param name="validTemporaryEndDate"></param>
        /// <param name="temporaryDirectory"></param>
        public TemporaryLicensePublisher(string productKey, DateTime validTemporaryStartDate, DateTime validTemporaryEndDate, string temporaryDirectory)
        {
            // IsNullOrEmpty rejects an empty string as well as null, and both throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(productKey))
            {
                throw new ArgumentNullException(nameof(productKey));
            }
            if (string.IsNullOrEmpty(temporaryDirectory))
            {
                throw new ArgumentNullException(nameof(temporaryDirectory));
            }
            // The directory is checked only here, so a directory removed after construction makes
            // Publish fail when it creates the file.
            if (!Directory.Exists(temporaryDirectory))
            {
                throw new ArgumentException("存在しないパスです。：" + temporaryDirectory);
            }

            ProductKey = productKey;
            ValidTemporaryStartDate = validTemporaryStartDate;
            ValidTemporaryEndDate = validTemporaryEndDate;
            // A fresh GUID per instance gives each publisher its own file, named like
            // "<directory>\<guid>.tmp", so concurrent publishers in one directory never share a
            // path.
            TemporaryFilePath = Path.Combine(temporaryDirectory, Guid.NewGuid().ToString() + ".tmp");
        }

        /// <summary>
        /// 有効期限付きライセンスのファイルを発行する
        /// </summary>
        /// <returns></returns>
        public MemoryStream Publish()
        {
            try
            {
                using (Stream source = this.LoadTemplate("TemporaryLicense.sqlite3"))
                using (FileStream target = new FileStream(TemporaryFilePath, FileMode.Create))
                {
                    source.CopyTo(target);
                }
            }
            catch (Exception)
            {
                throw;
            }

            // The row is inserted and committed inside this block, and the file is read back only
            // after the block ends.
            using (var dbLib = new Databases.TemporaryLicenseDbLibrary(TemporaryFilePath))
            {
                try
                {
                    //ファイル毎でセキュリティを実装する
                    var password = TemporaryLicenseHelper.CreatePassword(ProductKey);
                    // The password is set first, then the transaction is begun, the row inserted
                    // and the transaction committed, in that order.
                    dbLib.SetDatabasePassword(password);

                    /*
                     * 処理手順について説明します
                     * ①トランザクションを開始する
                     * ②ライセンスの情報を生成する
                     * ③1行を挿入
                     * ④トランザクションをコミットする
                     */

                    dbLib.BeginTransaction();

                    var r = new Databases.TemporaryLicenseDbEntity()
                    {
                        ProductKey = ProductKey,
                        EncryptedStartDate = StringEncryptor.Encrypt(ValidTemporaryStartDate.ToString("yyyy-MM-dd HH:mm:ss")),
                        EncryptedEndDate = StringEncryptor.Encrypt(ValidTemporaryEndDate.ToString("yyyy-MM-dd HH:mm:ss"))
                    };
                    dbLib.Insert(r);

                    dbLib.Commit();
                }
                catch (Exception)
                {
                    throw;
                }
            }

            // CopyTo leaves Position at the end of the stream, so the caller must seek to 0 before
            // reading, and the caller owns the returned stream.
            var useStream = new MemoryStream();
            using (var sourceFile = new FileStream(
                    TemporaryFilePath, FileMode.Open, FileAccess.Read))
            {
                sourceFile.CopyTo(useStream);
                return useStream;
            }
        }

        /// <summary>
        /// 一時ファイルを削除する
        /// </summary>
        public void DeleteTempFile()
        {
            try
            {
                // The existence check turns repeated calls into no-ops once the file has been
                // removed.
                if (!string.IsNullOrEmpty(TemporaryFilePath) && File.Exists(TemporaryFilePath))
                {
                    File.Delete(TemporaryFilePath);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// テンプレートをロードする
        /// </summary>
        /// <param name="templateFileName"></param>
        /// <returns></returns>
        private Stream LoadTemplate(string templateFileName)
        {
            // The resource name is the fixed namespace prefix plus the file name, so the template
            // must be embedded under exactly
            // "Privizo.TemporaryLicense.Templates.TemporaryLicense.sqlite3".
            string name = "Privizo.TemporaryLicense.Templates." + templateFileName;
            return this.GetType().Assembly.GetManifestResourceStream(name);
        }


        /// <summary>
        /// リソースの解放操作を定義します。
        /// </summary>
        /// <param name="disposing">破棄が実行されているか否かを示す値</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The file is deleted only on an explicit Dispose call, where disposing is true.
                if (disposing)
                {
                    this.DeleteTempFile();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// リソースの解放操作を定義します。
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
