/*
 * Manages a local SQLite file of recently used estimate reports through static calls, each of
 * which opens and disposes its own library or connection. The writers, Regist and UpdateRecord,
 * first call CreateNewDBFile. For a new file it creates the directory, the file, the password and
 * the table; for an existing file it only moves an old password scheme to the drive-based one.
 * Select reads nothing and returns an empty result when the file is missing or its table is empty.
 * Each write runs in one transaction that is rolled back and rethrown on failure, and a delete is
 * followed by a vacuum.
 */
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace Privizo.Model.RecentUsedReport
{
    /// <summary>
    /// 最近使用した見積書データベースのハンドリング機能を提供します
    /// </summary>
    public static class RecentUsedReportDBManager
    {
        #region 公開メソッド定義

        /// <summary>
        /// データベースファイルが存在するかを確認します。
        /// </summary>
        public static bool IsFileExists()
        {
            // Checks only that a file exists at the configured path, not that it opens with the
            // current password or has a table.
            return File.Exists(RecentUsedReportDBFile.DatabaseFilePath);
        }

        /// <summary>
        /// 空のテーブルかを判定します
        /// </summary>
        public static bool IsEmptyTable()
        {
            // DBライブラリを生成
            using (var lib = new RecentUsedReportDBLibray())
            {
                // 最新の状態に保たれたデータベースファイルでない場合は例外スローしているはずなので掴む
                return lib.IsEmptyTable();
            }
        }

        /// <summary>
        /// データベースファイルが使用可能かを判定します。
        /// </summary>
        public static bool IsAvailableDBFile()
        {
            // ファイルがない場合は、そもそもNo
            if (!IsFileExists())
            {
                // A missing file returns here, so IsEmptyTable, and with it the library, is never
                // reached for a path with no file.
                return false;
            }

            // テーブルが空の場合は、使用不可
            return !IsEmptyTable();
        }

        /// <summary>
        /// データベースファイルのパスワードを更新します。
        /// </summary>
        /// <remarks>既存DBで「独自暗号化」からの切り替え先として使用します</remarks>
        public static void UpdateDBFilePassword()
        {
            // ファイルが存在しない場合は、なにもしない
            if (!IsFileExists())
            {
                return;
            }

            // IsEmptyTable serves only as a probe here. If the file opens with the current
            // settings it returns normally and nothing changes. Any exception is taken to mean the
            // file still uses the product-specific password, so the password is switched to the
            // drive-based one.
            try
            {
                // The return value is discarded; the only thing that matters is whether this call
                // throws.
                IsEmptyTable();
            }
            catch
            {
                // DBライブラリを生成
                using (var lib = new RecentUsedReportDBLibray())
                {
                    // 独自暗号化 → ドライブIDを使用するように切り替え
                    lib.SetDatabasePassword(useProductOriginalPassword: false);
                }
            }
        }

        /// <summary>
        /// 新規登録用の空DBファイルを作成します。
        /// </summary>
        public static bool CreateNewDBFile()
        {
            // ファイルが存在する場合は、パスワードの更新のみ行う
            if (IsFileExists())
            {
                // An existing file is never recreated and its table is never rebuilt; only the
                // password migration runs.
                UpdateDBFilePassword();
                // A false result tells the caller that no new file was made, not that something
                // failed.
                return false;
            }

            // ディレクトリがない場合は、ディレクトリを作成する
            string dirPath = Path.GetDirectoryName(RecentUsedReportDBFile.DatabaseFilePath);
            // Directory.CreateDirectory also creates any missing parent folders, so this one call
            // covers a nested path.
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // データベースファイルを作成
            SQLiteConnection.CreateFile(RecentUsedReportDBFile.DatabaseFilePath);

            // ファイル作成直後は暗号化なし（SQLiteConfiguration.UsePassword = false）に
            // なるため、先にパスワードの設定(必要であれば暗号化)を行っておく
            // ※暗号化設定変更の為接続情報が次回から変更となるのでその前にセットしておく
            using (var lib = new RecentUsedReportDBLibray())
            {
                // パスワードを設定してデータベースを暗号化
                lib.SetDatabasePassword(useProductOriginalPassword: true);
            }

            // データベースを生成
            using (var conn = GenerateConnection())
            {
                // This library shares the open connection, so CreateTable runs inside the
                // transaction started below.
                using (var lib = new RecentUsedReportDBLibray(conn))
                {
                    // トランザクション開始
                    using (var tr = conn.BeginTransaction())
                    {
                        // On failure the connection is closed before the delete so that the file
                        // is no longer held open. The half-built file is then removed, which lets
                        // a later call start over from IsFileExists returning false.
                        try
                        {
                            // テーブル作成
                            lib.CreateTable();

                            // コミット
                            tr.Commit();

                            // 成功したのでTrueを返す
                            return true;
                        }
                        catch
                        {
                            // データベース作成失敗の場合はここ
                            // 接続を切断
                            conn.Close();

                            // ゴミファイルを削除
                            File.Delete(RecentUsedReportDBFile.DatabaseFilePath);

                            // 以後は許容しない
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// データベース接続を生成
        /// </summary>
        private static SQLiteConnection GenerateConnection()
        {
            // 接続文字列の生成
            var builder = new SQLiteConnectionStringBuilder()
            {
                DataSource = RecentUsedReportDBFile.DatabaseFilePath,
            };

            // When UsePassword is set, the drive GUID becomes the connection password; otherwise
            // the file is opened with no password. The connection is returned already open, and
            // the caller owns it and must dispose it.
            if (SQLiteConfiguration.UsePassword)
            {
                // パスワードを生成
                builder.Password = Client.Hardware.HardDiskDrive.DriveGUID;
            }

            // 接続文字列の生成
            var con = new SQLiteConnection(builder.ToString());

            // データベースを開く
            con.Open();

            // 戻り値を返す
            return con;
        }

        /// <summary>
        /// 最近使ったデータを読み込みます。
        /// </summary>
        /// <param name="unitPriceKind">単価種類情報</param>
        public static IEnumerable<RecentUsedReportDBEntity> Select(UnitPriceKindEntity unitPriceKind)
        {
            // データベースが利用可能でない場合は、空のコレクションを返す
            if (!IsAvailableDBFile())
            {
                // A missing file or an empty table yields an empty sequence rather than null, so
                // callers can enumerate the result without a check.
                return Enumerable.Empty<RecentUsedReportDBEntity>();
            }

            // The catch only rethrows, so any library error reaches the caller with its original
            // stack trace.
            try
            {
                // ライブラリを生成
                using (var lib = new RecentUsedReportDBLibray())
                {
                    // Selectしたデータを格納するリスト
                    var datas = new List<RecentUsedReportDBEntity>();

                    // ダイレクトで紐付いている物
                    foreach (var report in unitPriceKind.Reports)
                    {
                        // 検索データを取り出す
                        var reportYear = report.ReportYear.Value;
                        // Each directly linked report is looked up by its year, month, revision
                        // and category code, with one library Select per report.
                        var reportMonth = report.ReportMonth.Value;
                        var reportRevision = report.ReportRevision.Value;
                        var reportCategoryCode = report.ReportCategoryCode.Value;

                        // リストに追加
                        datas.AddRange(lib.Select(
                            reportYear,
                            reportMonth,
                            reportRevision,
                            reportCategoryCode));
                    }

                    // Results are appended in report order. A report with no stored rows adds
                    // nothing, and rows are not de-duplicated across reports.
                    return datas;
                }
            }
            catch
            {
                // 上位に例外を議事渡す
                throw;
            }
        }

        /// <summary>
        /// DBにレコードを追加するメソッド
        /// </summary>
        /// <param name="registData">追加対象レコードリスト</param>
        public static void Regist(IEnumerable<RecentUsedReportDBEntity> registData)
        {
            // ファイル作成
            CreateNewDBFile();

            // データベース接続を開く
            using (var conn = GenerateConnection())
            {
                // The library is bound to this connection so that its inserts join the transaction
                // below.
                using (var lib = new RecentUsedReportDBLibray(conn))
                {
                    // トランザクションを開始
                    using (SQLiteTransaction tr = conn.BeginTransaction())
                    {
                        // All records in registData are written under one transaction, so a
                        // failure partway through leaves none of them stored.
                        try
                        {
                            // レコードを追加
                            lib.Regist(registData);

                            // トランザクションをコミット
                            tr.Commit();
                        }
                        catch
                        {
                            // トランザクションをロールバック
                            tr.Rollback();

                            // 情報をスルー
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新対象レコードを更新するメソッド
        /// </summary>
        /// <param name="updateData">更新対象レコード</param>
        public static void UpdateRecord(IEnumerable<RecentUsedReportDBEntity> updateData)
        {
            // ファイル作成
            CreateNewDBFile();

            // データベース接続を開く
            using (var conn = GenerateConnection())
            {
                // CreateNewDBFile runs first here as well, so an update against a newly created
                // file meets an empty table. The library shares this connection so that the
                // updates join the transaction.
                using (var lib = new RecentUsedReportDBLibray(conn))
                {
                    // トランザクションを開始
                    using (SQLiteTransaction tr = conn.BeginTransaction())
                    {
                        // Rolling back on any failure keeps the batch all-or-nothing, and the
                        // exception is rethrown so the caller sees it.
                        try
                        {
                            // レコードを更新
                            lib.UpdateRecord(updateData);

                            // トランザクションをコミット
                            tr.Commit();
                        }
                        catch
                        {
                            // トランザクションをロールバック
                            tr.Rollback();

                            // 情報をスルー
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// データベース内のデータを削除するメソッド
        /// </summary>
        /// <param name="reportYear">年度</param>
        /// <param name="reportMonth">月</param>
        /// <param name="reportRevision">改定</param>
        /// <param name="reportCategoryCode">区分コード</param>
        public static void DeleteRecord(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode)
        {
            // ファイルが存在しない場合は、なにもしない
            if (!IsFileExists())
            {
                return;
            }

            // データベース接続を開く
            using (var conn = GenerateConnection())
            {
                // Unlike Regist and UpdateRecord, this method does not call CreateNewDBFile first,
                // so nothing here creates the file or its table.
                using (var lib = new RecentUsedReportDBLibray(conn))
                {
                    // トランザクションを開始
                    using (SQLiteTransaction tr = conn.BeginTransaction())
                    {
                        // The delete covers every row matching all four key values and commits as
                        // one unit.
                        try
                        {
                            // レコードを削除
                            lib.DeleteRecord(reportYear, reportMonth, reportRevision, reportCategoryCode);

                            // トランザクションをコミット
                            tr.Commit();
                        }
                        catch
                        {
                            // トランザクションをロールバック
                            tr.Rollback();

                            // 情報をスルー
                            throw;
                        }

                        // Vacuum実行
                        lib.Vacuum();
                    }
                }
            }
        }

        #endregion
    }
}
