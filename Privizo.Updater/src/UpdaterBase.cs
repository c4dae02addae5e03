/*
 * Drives every database update: it builds the file path, creates the file from an embedded
 * template when it is missing, and wraps the subclass's Update in one connection and one
 * transaction. The mode decides the file handling. RemakeFile always backs up, deletes and
 * rebuilds; InsertOnly fills a new file once and leaves an existing one alone unless the
 * configuration forces a rebuild; UpdateInsert updates an existing file in place. The subclass
 * work is retried on request failures and then either committed as a whole or rolled back.
 */
using Privizo.SQLite.Configurations;
using Privizo.SQLite.SqliteTemplates;
using Privizo.WebAPI.Entities.Licenses;
using Privizo.WebClient;
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// DB及びライブラリを更新するための実装基底クラス
    /// </summary>
    public abstract class UpdaterBase 
    {
        #region 列挙型

        /// <summary>
        /// 更新モード
        /// </summary>
        protected enum UpdateMode
        {
            /// <summary>追加のみ</summary>
            InsertOnly,

            /// <summary>更新追加</summary>
            UpdateInsert,

            /// <summary>新たに作成する</summary>
            RemakeFile,
        }

        #endregion

        #region フィールド

        /// <summary>更新機設定</summary>
        protected readonly UpdaterConfiguration config;

        /// <summary>SQLite接続ファクトリ</summary>
        private readonly SQLiteConnectionFactory connectionFactory = new SQLiteConnectionFactory();

        /// <summary>テンプレートローダ</summary>
        private readonly SqliteTemplateLoader templateLoader = new SqliteTemplateLoader();

        #endregion

        #region プロパティ

        /// <summary>
        /// DBファイルへの相対パスを取得する
        /// </summary>
        protected abstract string RelativeDatabasePath { get; }

        /// <summary>
        /// 更新機のモードを取得する
        /// </summary>
        protected virtual UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// インスタンスを生成する
        /// </summary>
        /// <param name="config">更新機設定</param>
        public UpdaterBase(UpdaterConfiguration config)
        {
            this.config = config;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// DBを更新する
        /// </summary>
        public async Task Update(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                // 最初からキャンセルされている場合はNoneにする
                cancellationToken = CancellationToken.None;
            }

            // The subclass's relative path is joined to the configured root; Path.Combine throws
            // when the root is null.
            string dbPath = Path.Combine(this.config.DatabaseRootDirectory, this.RelativeDatabasePath);

            // A rebuild copies the file to the name from CreateBackupPass before deleting it, and
            // CreateBackup never overwrites a copy left by an earlier run.
            if (File.Exists(dbPath) && (this.Mode == UpdateMode.RemakeFile || (this.Mode == UpdateMode.InsertOnly && this.config.IsForceRemakeFile)))
            {
                // DBが存在しており、
                // ・DBを再構成モード
                // または
                // ・強制DB再構成モード
                // のいずれか
                CreateBackup(dbPath);
                File.Delete(dbPath);
            }

            // After a rebuild the file is gone, so this branch recreates it too; an InsertOnly
            // file that already existed and was not forced returns here without being opened.
            if (!File.Exists(dbPath))
            {
                // DBが存在しない場合はファイルを配置する
                await this.SaveTemplate(dbPath);
            }
            else if (this.Mode == UpdateMode.InsertOnly)
            {
                // テンプレートからコピーする場合、存在したら処理を抜ける
                return;
            }

            using (var con = connectionFactory.Create(dbPath))
            {
                await con.OpenAsync();

                var connectionSw = Stopwatch.StartNew();

                // Every subclass write shares this one transaction, so the writes are committed or
                // discarded together.
                var tran = con.BeginTransaction();

                // 非同期処理にすると、失敗した際に全ての更新処理は行われずにファイルの削除連絡がくるようにする。
                try
                {
                    try
                    {
                        if (cancellationToken.IsCancellationRequested == false)
                        {
                            // リクエスト中に中断した場合はスキップ処理が行われる
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        // Each pass counts one attempt. Only ApiRequestException is retried, after
                        // waits of 5, 10, 15 and 20 seconds, and the fifth failure is rethrown.
                        // The transaction is not rolled back between attempts, so writes made
                        // before a request failed stay in it.
                        var retryCount = 0;

                        // 更新
                        while (true)
                        {
                            retryCount++;
                            try
                            {
                                await this.Update(con, tran, cancellationToken);
                                break;
                            }
                            catch (ApiRequestException _ex)
                            {
                                // リトライ可能なら一定時間を空けてリトライする
                                if (retryCount < 5)
                                {
                                    await Task.Delay(TimeSpan.FromSeconds(retryCount * 5));
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // 予期せぬ処理中断等をした際には、
                        // 全ての更新処理をロールバック＆接続を閉じてファイルを削除する
                        try
                        {
                            // Disposing the uncommitted transaction discards its writes. An
                            // InsertOnly file reaching this point was created or rebuilt by this
                            // run, and it is deleted after the connection is closed; a backup from
                            // a rebuild is left in place.
                            tran.Dispose();
                            con.Close();
                            con.Dispose();

                            if (this.Mode == UpdateMode.InsertOnly)
                            {
                                File.Delete(dbPath);
                            }
                        }
                        catch (Exception) { } //エラーが発生しても無視
                        // Cleanup errors are swallowed so the caller always receives the original
                        // exception.
                        throw;
                    }

                    // コミットが完了するまでは処理は完了しない
                    await Task.Run(tran.Commit);

                    // This is the same rebuild condition as at the start; reaching it means the
                    // update was committed, so the backup is removed only now.
                    if (File.Exists(dbPath) && (this.Mode == UpdateMode.RemakeFile || (this.Mode == UpdateMode.InsertOnly && this.config.IsForceRemakeFile)))
                    {
                        // DBが存在しており、
                        // ・DBを再構成モード
                        // または
                        // ・強制DB再構成モード
                        // のいずれか(テンプレートからのコピーを除く)
                        DeleteBackup(dbPath);
                    }

                    tran.Dispose();
                    con.Close();
                    con.Dispose();
                }
                finally
                {
                    tran.Dispose();
                }
            }
        }

        /// <summary>
        /// 物理DBテンプレートを出力ディレクトリにコピーする
        /// </summary>
        protected async Task<string> SaveTemplate(string outputPath)
        {
            // 出力先ファイルにコピーする
            {
                // 出力先ディレクトリが存在しない場合は作成する
                string dirPath = Path.GetDirectoryName(outputPath);
                // Creates the database directory on first use, including any missing parents.
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                // ファイル名ロード
                string templateName = Path.GetFileName(this.RelativeDatabasePath);

                // テンプレートを出力先ファイルにコピーする
                using (Stream input = this.templateLoader.Load(templateName))
                using (Stream file = new FileStream(outputPath, FileMode.Create))
                {
                    // FileMode.Create truncates any existing file, and the template is chosen by
                    // file name alone, so paths ending in the same name get the same template.
                    await input.CopyToAsync(file);
                }
            }

            // DB暗号化パスワードはここで設定
            if (SQLiteConfiguration.UsePassword)
            {
                // When passwords are in use, the fresh copy is opened through a separately built
                // factory and given a password from the drive GUID before any updater opens it.
                var BackConnectionFactory = new SQLiteConnectionFactory(false);
                using (var con = BackConnectionFactory.Create(outputPath))
                {
                    await con.OpenAsync();
                    con.ChangePassword(Client.Hardware.HardDiskDrive.DriveGUID);
                }
            }

            // 出来上がったファイルのパスを返す
            return outputPath;
        }

        /// <summary>
        /// サーバ接続クラスのインスタンスを生成する
        /// </summary>
        /// <typeparam name="T">サーバ接続クラスの型</typeparam>
        /// <returns>サーバ接続クラスのインスタンス</returns>
        protected T Api<T>() where T : ConnectionBase, new()
        {
            // Each call creates a new connection object through the configured factory.
            return this.config.WebClientFactory.Create<T>();
        }

        /// <summary>
        /// データベースファイルの更新時処理を行う
        /// </summary>
        /// <param name="connection">接続</param>
        /// <param name="transaction">トランザクション</param>
        /// <param name="cancellationToken">キャンセル機能</param>
        protected abstract Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken);

        /// <summary>
        /// バックアップを作成する
        /// </summary>
        /// <param name="filePass">バックアップ元のファイルパス</param>
        protected void CreateBackup(string filePass)
        {
            // バックアップを作成
            FileInfo fileInfo = new FileInfo(filePass);

            // バックアップファイル名の作成
            string bkfilepass = CreateBackupPass(filePass);

            // 同じ名前のファイルが存在しない場合作成する
            FileInfo bkFileInfo = new FileInfo(bkfilepass);

            // Copies only when the source exists and no backup is present, so a backup left by a
            // failed rebuild survives the next attempt.
            if (fileInfo.Exists && !bkFileInfo.Exists)
            {
                // 上書きさせない
                fileInfo.CopyTo(bkfilepass);
            }
        }

        /// <summary>
        /// バックアップを削除する
        /// </summary>
        /// <param name="originalFilePass">バックアップ元のファイルパス</param>
        protected void DeleteBackup(string originalFilePass)
        {
            // バックアップのファイルパス作成
            FileInfo fileInfo = new FileInfo(CreateBackupPass(originalFilePass));

            // ファイルの削除
            if (fileInfo.Exists)
            {
                // ファイルが存在すれば削除する
                fileInfo.Delete();
            }
        }

        /// <summary>
        /// ファイルパスの拡張子部分を変換してBKにする
        /// </summary>
        /// <param name="originalFilePass">変換元のファイルパス</param>
        private string CreateBackupPass(string originalFilePass)
        {
            // Example: data/license.sqlite3 becomes data/license_BK.sqlite3. Every occurrence of
            // .sqlite3 in the path is removed, and a path without it gets _BK.sqlite3 appended.
            string extension = ".sqlite3";

            // 拡張子で区切る
            return originalFilePass.Replace(extension, string.Empty) + "_BK" + extension;
        }
        #endregion
    }

}
