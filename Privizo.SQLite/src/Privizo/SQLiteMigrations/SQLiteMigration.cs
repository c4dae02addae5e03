/*
 * Brings a directory of SQLite database files up to the current schema by running every private
 * method whose name is Upgrade followed by digits. Each such method checks whether a table or
 * column is present and then sends SQL through ExecuteSql. ExecuteSql applies each statement to
 * every file of the given name anywhere under the directory tree, and after each success it writes
 * the caller name, step number and file path to a separate NLog log. When that log exists at
 * construction, the last method it names and the steps it recorded for that method become resume
 * state. That one method then reruns each guarded block that logged a step, and ExecuteSql skips
 * the steps already logged. Execute stops at the first failing method and deletes the log
 * only after every method has finished.
 */
using Privizo.Common.Format;
using Privizo.SQLiteMigrations;
using Dapper;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Privizo.SQLiteMigrations {
    /// <summary>
    /// Every UpgradeN method follows one pattern. A guard passes either when HasInterruption names
    /// this method as the interrupted one and the log holds a step of this block, or when
    /// ExistTable or ExistColumn finds the target schema missing. The guard is followed by ExecuteSql calls that carry step numbers. Those numbers
    /// must stay unique within one method for a given file, because the resume log identifies a
    /// step only by method, number and path.
    /// </summary>
    public class SQLiteMigration {
        /// <summary>
        /// Root of the database tree. Execute needs it to exist and to hold at least one file at
        /// its top level, while ExistTable, ExistColumn and ExecuteSql search it together with all
        /// of its subdirectories.
        /// </summary>
        private string DatabaseDirectory { get; }
        /// <summary>
        /// One delegate for each method matching MethodNameRegex, built once in the constructor by
        /// reflection over instance non-public methods. Each delegate invokes its method on this
        /// instance with no arguments. UpgradeSample has no digits after "Upgrade", so it is never
        /// collected and never runs.
        /// </summary>
        private readonly UpgradeMethod[] upgrades;

        /// <summary>
        /// Opens a connection wrapper for a full file path. Each caller disposes the wrapper with
        /// using, so one connection is opened and closed per file for every check or step.
        /// </summary>
        private Func<string, ISQLiteMigrationDBLibrary> CreateDBConnection { get; }

        /// <summary>
        /// Caller-supplied logger for progress and errors. Resume lines go through
        /// SQLiteMigrationLogger instead, so the two outputs stay separate.
        /// </summary>
        private ILogger Logger { get; }

        /// <summary>
        /// Relative path, so it resolves against the process's current directory. The constructor
        /// reads this file and Execute deletes it, so it has to be the file that the NLog logger
        /// named "SQLiteMigrationLog" writes to; otherwise no resume information is ever found.
        /// </summary>
        const string SQLiteMigrationLogfilePath = @".\Logs\SQLiteMigrationLog.log";
        /// <summary>
        /// Named NLog logger. Its lines, one per successful ExecuteSql step, form the resume record
        /// that the constructor parses on the next start.
        /// </summary>
        private ILogger SQLiteMigrationLogger { get; }

        /// <summary>
        /// Number of the last method named in the resume log. It stays null when there is no log
        /// file or the file has no lines, and HasInterruption compares caller names against it.
        /// </summary>
        private int? LastUpdatedMethodNumber { get; } = null;

        /// <summary>
        /// Set by ExecuteSql once it has written a resume line during this run. Execute deletes the
        /// log file only when this is true, so a run that writes no step leaves any existing log
        /// file in place.
        /// </summary>
        private bool IsExistSQLiteMigrationLogfile { get; set; } = false;

        /// <summary>
        /// Steps already applied for the method in LastUpdatedMethodNumber, as (step number, file
        /// path) pairs. Entries for earlier methods are discarded while the log is read, so this
        /// list only ever describes that one method.
        /// </summary>
        private List<(int sequence, string file)> AlreadyUpdatedDatabaseInfList { get; } = new List<(int sequence, string file)>();

        /// <summary>
        /// All three arguments are required. A null one throws ArgumentNullException before any
        /// file is read or any method is collected.
        /// </summary>
        public SQLiteMigration(string databaseDirectory, Func<string, ISQLiteMigrationDBLibrary> createDBConnection, ILogger logger) {
            DatabaseDirectory = databaseDirectory ?? throw new ArgumentNullException();
            CreateDBConnection = createDBConnection ?? throw new ArgumentNullException();
            Logger = logger ?? throw new ArgumentNullException();
            // Obtained by name from NLog rather than passed in, so where its lines end up depends
            // on the NLog configuration, not on the caller.
            SQLiteMigrationLogger = LogManager.GetLogger("SQLiteMigrationLog");

            //ログファイルがあったらログを読み込んで今回中断した番号と更新済みデータベースを読み込む
            if (File.Exists(SQLiteMigrationLogfilePath)) {
                // Reads the whole log once, line by line. When the file is absent,
                // LastUpdatedMethodNumber stays null and the list stays empty, so no method is
                // treated as interrupted.
                using (var sr = new StreamReader(SQLiteMigrationLogfilePath)) {
                    // Peek returns -1 at the end of the stream, which ends the loop after the last
                    // line, including a final line without a newline.
                    while (sr.Peek() >= 0) {
                        // The message is located by its caller method name field, so whatever
                        // the log layout puts before it has no effect on parsing. Each line must
                        // still hold that name followed by a step number, a path and one last
                        // field; otherwise the index throws out of the constructor.
                        var logList = sr.ReadLine().Split(' ');
                        var methodIndex = Array.FindIndex(logList, s => MethodNameRegex.IsMatch(s));

                        // The located field is the caller method name that ExecuteSql wrote,
                        // such as Upgrade29. It is turned into a number with
                        // FromTheBeginningNumbers, the same conversion HasInterruption applies to
                        // caller names, so the two sides compare like for like.
                        var methodStr = logList[methodIndex];
                        var methodNumber = methodStr.FromTheBeginningNumbers();

                        // A change of method number starts a new group: the list is emptied, so
                        // only the steps of the last method survive. For example, messages
                        // "Upgrade29 37 a", "Upgrade29 38 a" and "Upgrade30 1 b" leave
                        // LastUpdatedMethodNumber at Upgrade30's number and the list holding only
                        // (1, b).
                        if (LastUpdatedMethodNumber == null || LastUpdatedMethodNumber != methodNumber) {
                            LastUpdatedMethodNumber = methodNumber;

                            AlreadyUpdatedDatabaseInfList.Clear();
                        }

                        // The next field is the step number, and the fields between it and the
                        // last field form the file path, which may contain spaces. int.Parse
                        // throws on a step field that is not numeric, and that failure ends
                        // construction.
                        AlreadyUpdatedDatabaseInfList.Add((int.Parse(logList[methodIndex + 1]), string.Join(" ", logList, methodIndex + 2, logList.Length - methodIndex - 3)));
                    }
                }
            }

            //リフレクションでUpgradeから始まるメソッドを全て取得
            upgrades =
                GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .Select(m => new { m, match = MethodNameRegex.Match(m.Name) })
                .Where(m => m.match.Success)
                .Select(m => new UpgradeMethod { Version = long.Parse(m.match.Groups["Version"].Value), Execute = () => m.m.Invoke(this, null) })
                .OrderBy(m => m.Version)
                .ToArray();
        }

        /// <summary>
        /// Runs every collected upgrade in the order of the array. A FileNotFoundException counts
        /// as a skipped step. Any other exception is logged and rethrown wrapped in
        /// SQLiteUpgradeException, so later upgrades never run and the resume log stays for the
        /// next start.
        /// </summary>
        public void Execute() {
            // Only files directly in DatabaseDirectory count here. A directory that holds
            // databases only in subfolders returns without running anything, even though the
            // helper methods would find those files through their recursive search.
            if (Directory.Exists(DatabaseDirectory) == false || Directory.GetFiles(DatabaseDirectory).Count() == 0) { return; }

            // Later methods read tables and columns that earlier ones create. For example,
            // Upgrade23 alters the table made by Upgrade21, Upgrade30 copies the columns added by
            // Upgrade28, and Upgrade38 renames a column that Upgrade36 keeps. Running the array in
            // order is therefore what keeps each step's input shape as expected.
            foreach (var m in upgrades) {
                try {
                    // The delegate calls MethodInfo.Invoke. Invoke rethrows anything the step
                    // throws wrapped in a TargetInvocationException, and that wrapper is what the
                    // general handler below passes on as the inner exception.
                    m.Execute();

                    // Logged for every method that returns normally, including methods whose
                    // guards skipped all their work because the schema was already current.
                    Logger.Info($"DB更新成功 バージョン={m.Version}");
                }
                catch (FileNotFoundException) {
                    // A missing database is not treated as a failure. ExecuteSql, ExistTable and
                    // ExistColumn also return quietly on their own when no file matches the name.
                    Logger.Info($"DBファイル無し バージョン={m.Version}");
                }
                //上から順番に処理しないと矛盾が発生するため直近のバージョンまで正常に終わらなかったらそこで打ち切る
                catch (Exception e) {
                    // Ends the whole run. Rethrowing skips the log deletion below, so the next
                    // constructor picks up the last logged method and step and resumes from there.
                    Logger.Error(e, $"DB更新失敗 バージョン={m.Version}");
                    throw new SQLiteUpgradeException($"データベースバージョン{m.Version}へのアップグレードに失敗しました。", e);
                }
            }

            //ログファイルが存在したら削除
            if (IsExistSQLiteMigrationLogfile) {
                // Reached only after every upgrade has returned normally. The next start then
                // finds no log and treats no method as interrupted.
                File.Delete(SQLiteMigrationLogfilePath);
            }
        }

        #region 汎用関数

        /// <summary>
        /// SQLを実行
        /// </summary>
        /// <param name="databaseFileName"></param>
        /// <param name="sql"></param>
        /// <param name="sqlSequence"></param>
        /// <param name="useTransaction"></param>
        /// <param name="callerMethodName"></param>
        private void ExecuteSql(string databaseFileName, string sql, int sqlSequence, bool useTransaction = true, [CallerMemberName] string callerMethodName = "") {
            // The name is used as a search pattern, so every file with this name anywhere under
            // DatabaseDirectory is upgraded, one after another. The enumeration is lazy and is
            // walked twice: once by Any and once by the loop.
            var databaseFilePathList = Directory.EnumerateFiles(DatabaseDirectory, databaseFileName, SearchOption.AllDirectories);

            //データベースファイルがなかったらログ出して処理終了
            if (databaseFilePathList.Any() == false) {
                // A missing database returns without throwing and without a resume line, so the
                // calling upgrade method carries on with its next step.
                Logger.Info("DB更新 SQL実行しようと思ったらDBなかった DB名=" + databaseFileName);
                return;
            }

            // Files are processed one at a time, and the first failure stops the loop. Files
            // already done keep their changes and their log lines, so on resume they are skipped
            // for this step.
            foreach (var file in databaseFilePathList) {
                try {
                    //実行するSQLが既に更新されたら(ログがあれば)処理を飛ばす
                    if (HasInterruption(callerMethodName)) {
                        // Skips a step only while the interrupted method is rerunning: a logged
                        // entry with the same step number, whose path contains this file's path,
                        // means the step was already applied here. Example: if Upgrade25 logged
                        // step 1 for Yardstick.sqlite3 and then failed, the rerun skips the rename
                        // there and continues with step 2.
                        if (AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == sqlSequence && x.file.Contains(file))) { continue; }
                    }

                    // A new connection for each file and statement. It is disposed at the end of
                    // the block whether the statement succeeds or throws.
                    using (var dbLibrary = CreateDBConnection(file)) {
                        try {
                            // useTransaction is false only for VACUUM, which SQLite refuses to run
                            // inside an open transaction. Every other step commits or rolls back
                            // as one unit, so a string holding several statements, such as the
                            // rename, create, copy and drop in Upgrade28 step 2, is recorded as a
                            // single resume step.
                            if (useTransaction) {
                                dbLibrary.BeginTransaction();

                                dbLibrary.Execute(sql);

                                dbLibrary.Commit();
                            }
                            else { dbLibrary.Execute(sql); }

                            // Written only after the execute, and after the commit when there is
                            // one. A logged step is therefore one that took effect, and the
                            // constructor finds the method name among the line's fields and reads
                            // the step after it and the path up to the last field.
                            SQLiteMigrationLogger.Info($"{callerMethodName} {sqlSequence} {file}");
                            // Tells Execute that a log file now exists and should be deleted once
                            // every upgrade has finished.
                            IsExistSQLiteMigrationLogfile = true;
                        }
                        catch {
                            // Undoes a partly applied transactional step before the exception
                            // leaves. A VACUUM step runs outside a transaction, so there is
                            // nothing to roll back for it.
                            if (useTransaction) { dbLibrary.RollBack(); }
                            throw;
                        }
                    }
                }
                catch (Exception) {
                    // Records which file and which SQL failed, then rethrows so the upgrade method
                    // and Execute stop as well.
                    Logger.Error("DB更新 SQL実行したら例外出た ファイル=" + file + " SQL=" + sql);
                    throw;
                }
            }
        }

        /// <summary>
        /// テーブルが存在するか
        /// </summary>
        /// <param name="databaseFileName"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private ExistStatus ExistTable(string databaseFileName, string tableName) {
            // Searches all subdirectories like ExecuteSql, but only the first match is inspected.
            // With several copies of a database, the decision is taken from the first file found
            // and then applied by ExecuteSql to all of them.
            var databaseFilePathList = Directory.EnumerateFiles(DatabaseDirectory, databaseFileName, SearchOption.AllDirectories);

            //データベースファイルがなかったらログ出して処理終了
            if (databaseFilePathList.Any() == false) {
                Logger.Info("テーブル存在チェックしようと思ったらDBなかった DB名=" + databaseFileName);
                // FileNotFound is neither Exist nor NotExist. Guards written as "== NotExist"
                // therefore skip their work, and the guards in Upgrade18 and Upgrade21, written as
                // "!= NotExist", return early.
                return ExistStatus.FileNotFound;
            }

            // Opens only the first matching file, read-only in effect, since the query below
            // changes nothing.
            using (var dbLibrary = CreateDBConnection(databaseFilePathList.First())) {
                // sqlite_master holds one row per schema object. Filtering on type 'table' gives a
                // COUNT of 1 when the table exists and 0 otherwise. The = comparison on name is
                // case sensitive, so the name must match exactly as it was stored.
                var sql = "SELECT COUNT(*) FROM sqlite_master WHERE TYPE='table' AND name='" + tableName + "';";

                // COUNT always returns exactly one row, so First never meets an empty sequence
                // here.
                var tableCountList = dbLibrary.Query<int>(sql);

                //見つからない時0
                return tableCountList.First() > 0 ? ExistStatus.Exist : ExistStatus.NotExist;
            }
        }

        /// <summary>
        /// 列が存在するか
        /// </summary>
        /// <param name="databaseFileName"></param>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private ExistStatus ExistColumn(string databaseFileName, string tableName, string columnName) {
            // Same search rule as ExistTable: recursive, and only the first matching file is
            // checked.
            var databaseFilePathList = Directory.EnumerateFiles(DatabaseDirectory, databaseFileName, SearchOption.AllDirectories);

            //データベースファイルがなかったらログ出して処理終了
            if (databaseFilePathList.Any() == false) {
                Logger.Info("列存在チェックしようと思ったらDBなかった DB名=" + databaseFileName);
                return ExistStatus.FileNotFound;
            }

            // Like ExistTable, the answer describes only the first file found, while the following
            // ExecuteSql call reaches every copy.
            using (var dbLibrary = CreateDBConnection(databaseFilePathList.First())) {
                // table_info returns one row per column and no rows at all for a table that does
                // not exist. A missing table is therefore reported as NotExist, the same result as
                // a missing column.
                var sql = "PRAGMA table_info('" + tableName + "');";

                // Rows come back as dynamic objects, and the check reads the name field of each
                // one. Names match ignoring case, so a stored "conditionconvertdata" counts as
                // ConditionConvertData.
                var tableInfoList = dbLibrary.Query<dynamic>(sql);

                //見つからない時NotExist
                return tableInfoList.Any(x => x.name.Equals(columnName, StringComparison.OrdinalIgnoreCase)) ? ExistStatus.Exist : ExistStatus.NotExist;
            }
        }

        /// <summary>
        /// 中断したか
        /// </summary>
        /// <param name="callerMethodName"></param>
        /// <returns></returns>
        private bool HasInterruption([CallerMemberName] string callerMethodName = "") {
            // With no resume log, every method counts as not interrupted and runs only where its
            // existence checks say so.
            if (LastUpdatedMethodNumber != null) {
                // Uses the same FromTheBeginningNumbers conversion as the constructor. Names
                // passed in must therefore match the caller names that ExecuteSql logs: each
                // Upgrade method passes its own name literally, and ExecuteSql passes the caller
                // through CallerMemberName.
                var methodNumber = callerMethodName.FromTheBeginningNumbers();
                // True for exactly one method per run, the last one in the log. Those of that
                // method's guards whose block logged a step then pass, and ExecuteSql decides step
                // by step what still needs to run.
                if (methodNumber == LastUpdatedMethodNumber) { return true; }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Never run, because MethodNameRegex needs digits after "Upgrade". It shows the
        /// guard-then-ExecuteSql form, including a second step that sends two statements in one
        /// string.
        /// </summary>
        private void UpgradeSample() {
            // 列が存在しなかったらALTERを実行
            if (ExistColumn("Version.sqlite3", "M_Versions", "TestColumn1") == ExistStatus.NotExist) {
                ExecuteSql("Version.sqlite3", "ALTER TABLE M_Versions ADD COLUMN TestColumn1", 1);
                ExecuteSql("Version.sqlite3", "ALTER TABLE M_Versions ADD COLUMN TestColumn2; ALTER TABLE M_Versions ADD COLUMN TestColumn3;", 2);
            }
        }

        /// <summary>
        /// Creates one table in UnitPriceKind.sqlite3 and then compacts the file. The early-return
        /// guard exits unless the table is missing or this method is being resumed, and it also
        /// exits when the database file is absent.
        /// </summary>
        private void Upgrade18() {
            // VACUUM rewrites the database file to reclaim space after schema changes. It is
            // passed with useTransaction false in every method that uses it.
            const string Vacuum = "VACUUM;";
            var databaseName = "UnitPriceKind.sqlite3"; //データベースファイル

            //C_UnitPriceKindsToReportsが存在しなかったら作成
            if (HasInterruption("Upgrade18") == false && ExistTable(databaseName, "C_UnitPriceKindsToReports") != ExistStatus.NotExist) { return; }

            // A declared type containing "INT", such as INTERGER, gives a column INTEGER affinity
            // in SQLite, so ReportRevision and Priority store integers.
            var createSql = @"
                        CREATE TABLE C_UnitPriceKindsToReports
                        (
                          ReportYear TEXT NOT NULL,
                          ReportMonth TEXT NOT NULL,
                          ReportRevision INTERGER NOT NULL,
                          ReportCategoryCode TEXT NOT NULL,
                          Priority INTERGER NOT NULL,
                          PRIMARY KEY (ReportYear,ReportMonth,ReportRevision,ReportCategoryCode)
                        );
                      ";

            // Step 1 creates the table inside a transaction, and step 2 compacts the file outside
            // one. On resume, a logged step 1 is skipped and only the VACUUM runs.
            ExecuteSql(databaseName, createSql, 1);
            ExecuteSql(databaseName, Vacuum, 2, false);
        }

        /// <summary>
        /// Adds one integer column to C_BasicUnitPricesToCorrections in BasicUnitPrice.sqlite3 when
        /// the column is missing.
        /// </summary>
        private void Upgrade20() {
            const string databaseName = "BasicUnitPrice.sqlite3"; //データベースファイル
            const string tableName = "C_BasicUnitPricesToCorrections"; //テーブル名
            const string columnName = "DefaultInvalidSetting"; //列名

            //列が存在しなかったらALTERを実行
            if (HasInterruption("Upgrade20") || ExistColumn(databaseName, tableName, columnName) == ExistStatus.NotExist) {
                // SQLite allows ADD COLUMN with NOT NULL only when a non-null default is given.
                // DEFAULT 0 also fills the new column in every existing row.
                var sql = " ALTER TABLE " + tableName + " ADD COLUMN " + columnName + " INTEGER NOT NULL DEFAULT 0;";

                ExecuteSql(databaseName, sql, 1);
            }
        }

        /// <summary>
        /// Creates M_BasicUnitPriceUnitConversions when it is missing. Upgrade23 later adds a
        /// column to this table, so this step has to come first.
        /// </summary>
        private void Upgrade21() {
            var databaseName = "BasicUnitPrice.sqlite3"; //データベースファイル

            //M_BasicUnitPriceUnitConversionsテーブルが存在しなかったら作成
            if (HasInterruption("Upgrade21") == false && ExistTable(databaseName, "M_BasicUnitPriceUnitConversions") != ExistStatus.NotExist) { return; }

            // A named primary-key constraint over the code and sequence makes each unit conversion
            // unique per price and sequence number.
            var createSql = @"
                        CREATE TABLE M_BasicUnitPriceUnitConversions (
                          BasicUnitPriceCode TEXT not null
                          , BasicUnitPriceUnitSequence INTEGER not null
                          , Unit TEXT
                          , Factor REAL
                          , constraint PK_M_BasicUnitPriceUnitConversions primary key (BasicUnitPriceCode,BasicUnitPriceUnitSequence)
                        );
                        ";

            // Single step. On resume, a logged step 1 for a file means that file already has the
            // table.
            ExecuteSql(databaseName, createSql, 1);
        }

        /// <summary>
        /// Adds the StatementYearMonth column to three tables, each in its own database. Each block
        /// is guarded separately, so a database that already has the column is left alone while the
        /// others are still changed.
        /// </summary>
        private void Upgrade22() {
            // The column name added in every block below.
            const string columnName = "StatementYearMonth"; //列名

            {
                var databaseName = "Yardstick.sqlite3"; //Yardstick.sqlite3
                var yardStickDetailTableName = "M_Yardsticks"; //M_Yardsticks

                //列が存在しなかったらALTERを実行
                if (ExistColumn(databaseName, yardStickDetailTableName, columnName) == ExistStatus.NotExist || (HasInterruption("Upgrade22") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 1))) {
                    // Existing rows receive the default text. NOT NULL needs that non-null default
                    // for ADD COLUMN to be accepted.
                    var sql = " ALTER TABLE " + yardStickDetailTableName + " ADD COLUMN " + columnName + " TEXT NOT NULL DEFAULT '0001-01-01 00:00:00';";

                    // The blocks use steps 1, 2 and 3. Each keeps a separate resume entry, and the
                    // file path in the log also tells them apart.
                    ExecuteSql(databaseName, sql, 1);
                }
            }

            {
                var databaseName = "MachineOperation.sqlite3"; //MachineOperation.sqlite3
                var machineOperationTableName = "M_MachineOperations"; //M_MachineOperations

                //列が存在しなかったらALTERを実行
                if (ExistColumn(databaseName, machineOperationTableName, columnName) == ExistStatus.NotExist || (HasInterruption("Upgrade22") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 2))) {
                    var sql = " ALTER TABLE " + machineOperationTableName + " ADD COLUMN " + columnName + " TEXT NOT NULL DEFAULT '0001-01-01 00:00:00';";

                    // Step 2 for MachineOperation.sqlite3. It runs only when this table lacks the
                    // column, or when Upgrade22 is being resumed, the step was logged for some
                    // file, and it is not logged for this file.
                    ExecuteSql(databaseName, sql, 2);
                }
            }

            {
                var databaseName = "ConstructionPackage.sqlite3"; //ConstructionPackage.sqlite3
                var constructionPackageTableName = "M_ConstructionPackages"; //M_ConstructionPackages

                //列が存在しなかったらALTERを実行
                if (ExistColumn(databaseName, constructionPackageTableName, columnName) == ExistStatus.NotExist || (HasInterruption("Upgrade22") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 3))) {
                    var sql = " ALTER TABLE " + constructionPackageTableName + " ADD COLUMN " + columnName + " TEXT NOT NULL DEFAULT '0001-01-01 00:00:00';";

                    // Step 3 for ConstructionPackage.sqlite3, guarded and logged independently of
                    // the two blocks above.
                    ExecuteSql(databaseName, sql, 3);
                }
            }
        }

        /// <summary>
        /// Adds a nullable RoundFormula column to the table created by Upgrade21.
        /// </summary>
        private void Upgrade23() {
            var databaseName = "BasicUnitPrice.sqlite3"; //データベースファイル
            var tableName = "M_BasicUnitPriceUnitConversions"; //テーブル名
            var columnName = "RoundFormula"; //列名

            //列が存在しなかったらALTERを実行
            if (HasInterruption("Upgrade23") || ExistColumn(databaseName, tableName, columnName) == ExistStatus.NotExist) {
                // No NOT NULL is declared, so existing rows get NULL and no default is needed.
                var sql = " ALTER TABLE " + tableName + " ADD COLUMN " + columnName + " TEXT ;";

                ExecuteSql(databaseName, sql, 1);
            }
        }

        /// <summary>
        /// Creates C_UnitPriceKindsToSiteClosingCorrections in UnitPriceKind.sqlite3. Unlike
        /// Upgrade18, the guard runs the create when the table is missing or when resuming, and a
        /// FileNotFound result simply skips it.
        /// </summary>
        private void Upgrade24() {
            {
                var databaseName = "UnitPriceKind.sqlite3"; //データベースファイル
                var tableName = "C_UnitPriceKindsToSiteClosingCorrections"; //テーブル名

                //テーブルが無かったらテーブルを作成
                if (HasInterruption("Upgrade24") || ExistTable(databaseName, tableName) == ExistStatus.NotExist) {
                    // The four-column composite primary key makes year, month, revision and
                    // orderer category together unique.
                    var createSql = @"
                            CREATE TABLE C_UnitPriceKindsToSiteClosingCorrections (
                              SiteClosingCorrectionYear TEXT NOT NULL,
                              SiteClosingCorrectionMonth TEXT NOT NULL,
                              SiteClosingCorrectionRevision INTEGER NOT NULL,
                              SiteClosingCorrectionOrdererCategoryCode TEXT NOT NULL,
                              PRIMARY KEY(SiteClosingCorrectionYear,SiteClosingCorrectionMonth,SiteClosingCorrectionRevision,SiteClosingCorrectionOrdererCategoryCode)
                            ) ;
                            ";

                    ExecuteSql(databaseName, createSql, 1);
                }
            }
        }

        /// <summary>
        /// Rebuilds three correction-condition tables to insert
        /// CorrectionTargetConstitutionSequence as their third column, NOT NULL without a default.
        /// ADD COLUMN cannot do that, because it only appends columns and needs a default for NOT
        /// NULL. Each rebuild is split into five separate steps, so a resume can continue after any
        /// one of them.
        /// </summary>
        private void Upgrade25() {
            {
                var databaseName = "Yardstick.sqlite3"; //データベースファイル
                var tableName = "M_YardstickCorrectionConditions"; //テーブル名

                // CorrectionTargetConstitutionSequenceカラムが存在しなかったら実行
                if ((HasInterruption("Upgrade25") && AlreadyUpdatedDatabaseInfList.Any(x => Path.GetFileName(x.file) == databaseName)) || ExistColumn(databaseName, tableName, "CorrectionTargetConstitutionSequence") == ExistStatus.NotExist) {
                    // Temporary name used by the rename step and later by the drop step. No table
                    // with this name may exist beforehand, or the rename fails.
                    var tableNameTemp = $"{tableName}_TMP"; // 一時テーブル名

                    //列を追加して新しいテーブルを作成
                    var createSql = "CREATE TABLE `" + tableName + @"` (
                                    `YardstickCode` TEXT NOT NULL,
                                    `CorrectionConditionSequence` INTEGER NOT NULL,
                                    `CorrectionTargetConstitutionSequence` INTEGER NOT NULL,
                                    `CorrectionTargetBasicUnitPriceCodeFormula` TEXT,
                                    `CorrectionCodeFormula` TEXT,
                                    `CorrectionValueFormula` TEXT,
                                    PRIMARY KEY(`YardstickCode`,`CorrectionConditionSequence`)
                                    );";

                    //テーブルをリネーム
                    ExecuteSql(databaseName, $"ALTER TABLE {tableName} RENAME TO {tableNameTemp};", 1);

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 2);

                    // The INSERT has no column list, so the SELECT values map to the new table by
                    // position. The literal 0 in third place fills
                    // CorrectionTargetConstitutionSequence for every copied row, and this order
                    // must match the CREATE statement above.
                    var columns = "YardstickCode,CorrectionConditionSequence,0,CorrectionTargetBasicUnitPriceCodeFormula,CorrectionCodeFormula,CorrectionValueFormula";
                    // Resume example: if step 3 was logged, a rerun skips the rename, create and
                    // copy, then drops the _TMP table in step 4 and compacts the file in step 5.
                    var insertInto = $"INSERT INTO {tableName} SELECT {columns} FROM {tableNameTemp};";

                    //値をコピー
                    ExecuteSql(databaseName, insertInto, 3);

                    //テーブルを削除
                    ExecuteSql(databaseName, $"DROP TABLE {tableNameTemp};", 4);

                    //テーブルを掃除
                    ExecuteSql(databaseName, "VACUUM;", 5, false);
                }
            }
            {
                // Same five-step rebuild for MachineOperation.sqlite3, keyed on
                // MachineOperationCode. The step numbers start at 1 again; the resume check still
                // tells these steps apart because it also compares the file path.
                var databaseName = "MachineOperation.sqlite3"; //データベースファイル
                var tableName = "M_MachineOperationCorrectionConditions"; //テーブル名

                // CorrectionTargetConstitutionSequenceカラムが存在しなかったら実行
                if ((HasInterruption("Upgrade25") && AlreadyUpdatedDatabaseInfList.Any(x => Path.GetFileName(x.file) == databaseName)) || ExistColumn(databaseName, tableName, "CorrectionTargetConstitutionSequence") == ExistStatus.NotExist) {
                    var tableNameTemp = $"{tableName}_TMP"; // 一時テーブル名

                    //列を追加して新しいテーブルを作成
                    var createSql = "CREATE TABLE `" + tableName + @"` (
                                `MachineOperationCode` TEXT NOT NULL,
                                `CorrectionConditionSequence` INTEGER NOT NULL,
                                `CorrectionTargetConstitutionSequence` INTEGER NOT NULL,
                                `CorrectionTargetBasicUnitPriceCodeFormula` TEXT,
                                `CorrectionCodeFormula` TEXT,
                                `CorrectionValueFormula` TEXT,
                                PRIMARY KEY(`MachineOperationCode`,`CorrectionConditionSequence`)
                                );";

                    //テーブルをリネーム
                    ExecuteSql(databaseName, $"ALTER TABLE {tableName} RENAME TO {tableNameTemp};", 1);

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 2);

                    // Positional copy as above: the literal 0 fills the new third column, and the
                    // other five columns carry over unchanged.
                    var columns = "MachineOperationCode,CorrectionConditionSequence,0,CorrectionTargetBasicUnitPriceCodeFormula,CorrectionCodeFormula,CorrectionValueFormula";
                    var insertInto = $"INSERT INTO {tableName} SELECT {columns} FROM {tableNameTemp};";

                    //値をコピー
                    ExecuteSql(databaseName, insertInto, 3);

                    //テーブルを削除
                    ExecuteSql(databaseName, $"DROP TABLE {tableNameTemp};", 4);

                    //テーブルを掃除
                    ExecuteSql(databaseName, "VACUUM;", 5, false);
                }
            }
            {
                // Same five-step rebuild for ConstructionPackage.sqlite3, keyed on
                // ConstructionPackageCode, again with its own VACUUM at the end.
                var databaseName = "ConstructionPackage.sqlite3"; //データベースファイル
                var tableName = "M_ConstructionPackageCorrectionConditions"; //テーブル名

                // CorrectionTargetConstitutionSequenceカラムが存在しなかったら実行
                if ((HasInterruption("Upgrade25") && AlreadyUpdatedDatabaseInfList.Any(x => Path.GetFileName(x.file) == databaseName)) || ExistColumn(databaseName, tableName, "CorrectionTargetConstitutionSequence") == ExistStatus.NotExist) {
                    var tableNameTemp = $"{tableName}_TMP"; // 一時テーブル名

                    //列を追加して新しいテーブルを作成
                    var createSql = "CREATE TABLE `" + tableName + @"` (
                                `ConstructionPackageCode` TEXT NOT NULL,
                                `CorrectionConditionSequence` INTEGER NOT NULL,
                                `CorrectionTargetConstitutionSequence` INTEGER NOT NULL,
                                `CorrectionTargetBasicUnitPriceCodeFormula` TEXT,
                                `CorrectionCodeFormula` TEXT,
                                `CorrectionValueFormula` TEXT,
                                PRIMARY KEY(`ConstructionPackageCode`,`CorrectionConditionSequence`)
                                );";

                    //テーブルをリネーム
                    ExecuteSql(databaseName, $"ALTER TABLE {tableName} RENAME TO {tableNameTemp};", 1);

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 2);

                    // Positional copy as in the two blocks above. The new column holds 0 for every
                    // existing row.
                    var columns = "ConstructionPackageCode,CorrectionConditionSequence,0,CorrectionTargetBasicUnitPriceCodeFormula,CorrectionCodeFormula,CorrectionValueFormula";
                    var insertInto = $"INSERT INTO {tableName} SELECT {columns} FROM {tableNameTemp};";

                    //値をコピー
                    ExecuteSql(databaseName, insertInto, 3);

                    //テーブルを削除
                    ExecuteSql(databaseName, $"DROP TABLE {tableNameTemp};", 4);

                    //テーブルを掃除
                    ExecuteSql(databaseName, "VACUUM;", 5, false);
                }
            }
        }

        private void Upgrade26() {
        }

        /// <summary>
        /// Creates two tables in ExpenseKind.sqlite3, each guarded by its own existence check.
        /// </summary>
        private void Upgrade27() {
            {
                var databaseName = "ExpenseKind.sqlite3"; //データベースファイル
                var tableName = "M_ExpenseKindRandomCoefficients"; //テーブル名

                //テーブルが無かったらテーブルを作成
                if ((HasInterruption("Upgrade27") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 1)) || ExistTable(databaseName, tableName) == ExistStatus.NotExist) {
                    var createSql = @"
                            CREATE TABLE M_ExpenseKindRandomCoefficients (
                             ExpenseKindCode TEXT NOT NULL,
                             CoefficientSequence INTEGER NOT NULL,
                             Coefficient REAL NOT NULL,
                             PRIMARY KEY(ExpenseKindCode,CoefficientSequence)
                            );
                        ";

                    // Step 1. The second block continues with 2 and 3 in the same file, so the
                    // steps must not share numbers, or the resume check would skip one because of
                    // the other.
                    ExecuteSql(databaseName, createSql, 1);
                }
            }
            {
                var databaseName = "ExpenseKind.sqlite3"; //データベースファイル
                var tableName = "M_ExpenseKindLimitPriceRoundFormulas"; //テーブル名

                //テーブルが無かったらテーブルを作成
                if ((HasInterruption("Upgrade27") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence >= 2)) || ExistTable(databaseName, tableName) == ExistStatus.NotExist) {
                    var createSql = @"
                            CREATE TABLE M_ExpenseKindLimitPriceRoundFormulas (
                             ExpenseKindCode TEXT NOT NULL,
                             RoundFormula TEXT,
                             PRIMARY KEY(ExpenseKindCode)
                            );
                        ";

                    // Step 2 creates the rounding-formula table, keyed only on ExpenseKindCode, so
                    // each expense kind has at most one row.
                    ExecuteSql(databaseName, createSql, 2);

                    // The compaction sits in the second block only, so it runs when the second
                    // table is created, whether or not the first was.
                    ExecuteSql(databaseName, "VACUUM;", 3, false);
                }
            }
        }

        /// <summary>
        /// Extends M_ExpenseKindConstitutions in two steps. Step 1 appends two columns, and step 2
        /// rebuilds the table so that the new columns sit before Remarks and DisplayOrder.
        /// </summary>
        private void Upgrade28() {
            {
                var databaseName = "ExpenseKind.sqlite3"; //データベースファイル
                var tableName = "M_ExpenseKindConstitutions"; //テーブル名

                // ConstructionPriceAdjustmentMinimumLimitカラムが存在しなかったら実行
                if (HasInterruption("Upgrade28") || ExistColumn(databaseName, tableName, "ConstructionPriceAdjustmentMinimumLimit") == ExistStatus.NotExist) {
                    // Both columns get non-null defaults, so existing rows receive 0. The guard
                    // checks only ConstructionPriceAdjustmentMinimumLimit, so a file that already
                    // has it is taken as having both.
                    var sqlBuilder = new System.Text.StringBuilder();
                    sqlBuilder.AppendLine(" ALTER TABLE M_ExpenseKindConstitutions ADD COLUMN ConstructionPriceAdjustmentSequence INTEGER NOT NULL DEFAULT 0;");
                    sqlBuilder.AppendLine(" ALTER TABLE M_ExpenseKindConstitutions ADD COLUMN ConstructionPriceAdjustmentMinimumLimit REAL NOT NULL DEFAULT 0;");

                    // The two ALTER statements are sent as one step inside one transaction, so
                    // after a rollback neither column remains.
                    ExecuteSql(databaseName, sqlBuilder.ToString(), 1);

                    // Rename, create, copy and drop run as one string and one logged step. The
                    // copy reads both new columns from the _temp table, so it depends on step 1
                    // having been applied to this file.
                    var createSql = @"
                        ALTER TABLE M_ExpenseKindConstitutions RENAME TO M_ExpenseKindConstitutions_temp;
                        CREATE TABLE M_ExpenseKindConstitutions(
                            ExpenseKindCode TEXT NOT NULL
                            , ConstitutionSequence INTEGER NOT NULL
                            , ExpenseKindItemCode TEXT NOT NULL
                            , ExpenseKindItemName TEXT NOT NULL
                            , ConstructionCostConstitutionType INTEGER NOT NULL
                            , CombineAdditionTargetType INTEGER NOT NULL
                            , EditableType INTEGER NOT NULL
                            , HiddenFormula TEXT
                            , Formula TEXT
                            , RoundFormula TEXT
                            , CommentFormula TEXT
                            , CommentRoundFormula TEXT
                            , ConstructionPriceAdjustmentSequence INTEGER NOT NULL DEFAULT 0
                            , ConstructionPriceAdjustmentMinimumLimit REAL NOT NULL DEFAULT 0
                            , Remarks TEXT
                            , DisplayOrder INTEGER NOT NULL
                            , PRIMARY KEY ( ExpenseKindCode, ConstitutionSequence ) );
                        INSERT INTO M_ExpenseKindConstitutions(
                            ExpenseKindCode
                            , ConstitutionSequence
                            , ExpenseKindItemCode
                            , ExpenseKindItemName
                            , ConstructionCostConstitutionType
                            , CombineAdditionTargetType
                            , EditableType
                            , HiddenFormula
                            , Formula
                            , RoundFormula
                            , CommentFormula
                            , CommentRoundFormula
                            , ConstructionPriceAdjustmentSequence
                            , ConstructionPriceAdjustmentMinimumLimit
                            , Remarks
                            , DisplayOrder ) 
                            SELECT 
                                ExpenseKindCode
                                , ConstitutionSequence
                                , ExpenseKindItemCode
                                , ExpenseKindItemName
                                , ConstructionCostConstitutionType
                                , CombineAdditionTargetType
                                , EditableType
                                , HiddenFormula
                                , Formula
                                , RoundFormula
                                , CommentFormula
                                , CommentRoundFormula
                                , ConstructionPriceAdjustmentSequence
                                , ConstructionPriceAdjustmentMinimumLimit
                                , Remarks
                                , DisplayOrder
                            FROM M_ExpenseKindConstitutions_temp;
                        DROP TABLE M_ExpenseKindConstitutions_temp;
                        ";
                    // On failure the rollback in ExecuteSql undoes the whole step, leaving the
                    // original table name in place for the rerun.
                    ExecuteSql(databaseName, createSql, 2);
                }
            }
        }

        /// <summary>
        /// Upgrade29 makes many schema changes across BasicUnitPrice.sqlite3, Correction.sqlite3
        /// and SiteClosingCorrection.sqlite3. Its step numbers run from 1 to 38 without restarting,
        /// and each block carries its own guard.
        /// </summary>
        private void Upgrade29() {
            // Has no trailing semicolon, unlike the VACUUM strings elsewhere. SQLite accepts a
            // single statement either way.
            const string vacuum = "VACUUM";
            var databaseName = "BasicUnitPrice.sqlite3"; //物価資料データベースファイル名

            // M_MarketUnitPriceSiteClosingCoefficientsなければ作成 //現場経費調整係数
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 1)) || ExistTable(databaseName, "M_MarketUnitPriceSiteClosingCoefficients") == ExistStatus.NotExist) {
                // Step 1 creates the first of five BasicUnitPrice.sqlite3 tables, keyed on
                // coefficient code and accomplishment code.
                var createSql = @"
                            create table M_MarketUnitPriceSiteClosingCoefficients (
                             CoefficientCode TEXT not null,
                             AccomplishCode TEXT not null,
                             CoefficientName TEXT,
                             CoefficientSection TEXT,
                             Coefficient REAL not null,
                             primary key (CoefficientCode,AccomplishCode)
                            );
                        ";

                // Each of the five create blocks checks its own table, so a file missing only some
                // of them gets only those tables.
                ExecuteSql(databaseName, createSql, 1);
            }
            // M_MarketUnitPriceSiteClosingCorrectionsなければ作成 //現場経費調整係数種別
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 2)) || ExistTable(databaseName, "M_MarketUnitPriceSiteClosingCorrections") == ExistStatus.NotExist) {
                var createSql = @"
                            create table M_MarketUnitPriceSiteClosingCorrections (
                             BasicUnitPriceCode TEXT not null,
                             BasicUnitPriceSequence INTEGER not null,
                             CoefficientCode TEXT not null,
                             primary key (BasicUnitPriceCode,BasicUnitPriceSequence)
                            );
                        ";

                // Step 2. The table maps each price code and sequence to a single CoefficientCode
                // through its primary key.
                ExecuteSql(databaseName, createSql, 2);
            }
            // M_StandardUnitPricesテーブルがなかったら作成
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 3)) || ExistTable("BasicUnitPrice.sqlite3", "M_StandardUnitPrices") == ExistStatus.NotExist) {
                var createSql = @"
                            create table M_StandardUnitPrices (
                             BasicUnitPriceCode TEXT not null,
                             BasicUnitPriceSequence INTEGER not null,
                             StandardUnitPriceSequence INTEGER not null,
                             NightCorrectionState INTEGER not null,
                             SnowCorrectionState INTEGER not null,
                             TimeConstraintCorrectionState INTEGER not null,
                             AccomplishCode TEXT,
                             UnitPrice REAL not null,
                             Document TEXT,
                             primary key (BasicUnitPriceCode,BasicUnitPriceSequence,StandardUnitPriceSequence)
                            );
                        ";

                // Step 3 creates M_StandardUnitPrices. Its guard passes the file name as a
                // literal, which is the same value as databaseName.
                ExecuteSql(databaseName, createSql, 3);
            }
            //M_BasicUnitPriceAdditionRatesテーブルがなかったら作成
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 4)) || ExistTable("BasicUnitPrice.sqlite3", "M_BasicUnitPriceAdditionRates") == ExistStatus.NotExist) {
                var createSql = @"
                            create table M_BasicUnitPriceAdditionRates (
                             BasicUnitPriceCode TEXT not null,
                             BasicUnitPriceSequence INTEGER not null,
                             AdditionSymbol TEXT not null,
                             AdditionName TEXT,
                             AdditionRate REAL not null,
                             primary key (BasicUnitPriceCode,BasicUnitPriceSequence,AdditionSymbol)
                            );
                        ";

                // Step 4. The key includes AdditionSymbol, so one price row can have several
                // addition rates.
                ExecuteSql(databaseName, createSql, 4);
            }
            //M_BasicUnitPriceCoefficientsテーブルがなかったら作成
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence >= 5 && x.sequence <= 6)) || ExistTable("BasicUnitPrice.sqlite3", "M_BasicUnitPriceCoefficients") == ExistStatus.NotExist) {
                var createSql = @"
                            create table M_BasicUnitPriceCoefficients (
                             BasicUnitPriceCode TEXT not null,
                             BasicUnitPriceSequence INTEGER not null,
                             CoefficientSymbol TEXT not null,
                             CoefficientName TEXT,
                             Coefficient REAL not null,
                             primary key (BasicUnitPriceCode,BasicUnitPriceSequence,CoefficientSymbol)
                            );
                        ";

                // Step 5. The key includes CoefficientSymbol, so one price row can have several
                // coefficients.
                ExecuteSql(databaseName, createSql, 5);

                // Step 6 sits inside the fifth block, so BasicUnitPrice.sqlite3 is compacted only
                // when M_BasicUnitPriceCoefficients is created or when this block is resumed.
                ExecuteSql(databaseName, vacuum, 6, false);
            }


            // The blocks from here on work on Correction.sqlite3 and then
            // SiteClosingCorrection.sqlite3, continuing the step numbering at 7.
            var correctionDatabaseName = "Correction.sqlite3"; //修正規定データベースファイル名

            // M_CorrectionsにCorrectionName列が残っていたら作り直し
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence >= 7 && x.sequence <= 10)) || ExistColumn(correctionDatabaseName, "M_Corrections", "CorrectionName") == ExistStatus.Exist) {
                // Triggered by a column that is still present. The rebuild keeps only
                // CorrectionCode, Priority and DisplayOrder, so CorrectionName and any other old
                // column are dropped together with their data.
                var sqlTmpAlter = "alter table M_Corrections rename to M_Corrections_TMP;";

                var sqlCreate = @"
                            create table M_Corrections (
                             CorrectionCode TEXT not null,
                             Priority INTEGER not null,
                             DisplayOrder INTEGER not null,
                             primary key (CorrectionCode)
                            );
                        ";

                // The INSERT has no column list, so the three selected columns fill the new table
                // by position.
                var sqlInsert = @"
                            insert into M_Corrections
                            select
                            CorrectionCode,
                            Priority,
                            DisplayOrder
                            from M_Corrections_TMP;
                        ";

                var sqlTmpDrop = "drop table M_Corrections_TMP;";

                // Steps 7 to 10 each run in their own transaction. Between step 7 and step 9 the
                // data lives only in M_Corrections_TMP, which is why a resume must skip a logged
                // rename instead of renaming the new table onto the existing _TMP.
                ExecuteSql(correctionDatabaseName, sqlTmpAlter, 7);
                ExecuteSql(correctionDatabaseName, sqlCreate, 8);
                ExecuteSql(correctionDatabaseName, sqlInsert, 9);
                ExecuteSql(correctionDatabaseName, sqlTmpDrop, 10);
            }
            // M_CorrectionSelectionValuesにSelectionIconFileName列がなかったら作り直し
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence >= 11 && x.sequence <= 15)) || ExistColumn(correctionDatabaseName, "M_CorrectionSelectionValues", "SelectionIconFileName") == ExistStatus.NotExist) {
                // Rebuild triggered when SelectionIconFileName is missing. It adds the column
                // between SelectionDisplayValue and DisplayOrder.
                var sqlTmpAlter = "alter table M_CorrectionSelectionValues rename to M_CorrectionSelectionValues_TMP;";

                var sqlCreate = @"
                            create table M_CorrectionSelectionValues (
                             CorrectionCode TEXT not null,
                             SelectionSequence INTEGER not null,
                             SelectionValue TEXT,
                             SelectionDisplayValue TEXT,
                             SelectionIconFileName TEXT,
                             DisplayOrder INTEGER not null,
                             primary key (CorrectionCode,SelectionSequence)
                            );
                        ";

                // Positional copy: the empty string in fifth place fills the new
                // SelectionIconFileName for every existing row.
                var sqlInsert = @"
                            insert into M_CorrectionSelectionValues
                            select
                            CorrectionCode,
                            SelectionSequence,
                            SelectionValue,
                            SelectionDisplayValue,
                            '',
                            DisplayOrder
                            from M_CorrectionSelectionValues_TMP;
                        ";

                var sqlTmpDrop = "drop table M_CorrectionSelectionValues_TMP;";

                // Steps 11 to 14 follow the same rename, create, copy and drop sequence as the
                // M_Corrections block above.
                ExecuteSql(correctionDatabaseName, sqlTmpAlter, 11);
                ExecuteSql(correctionDatabaseName, sqlCreate, 12);
                ExecuteSql(correctionDatabaseName, sqlInsert, 13);
                ExecuteSql(correctionDatabaseName, sqlTmpDrop, 14);
                // Step 15 compacts Correction.sqlite3, but only when this second rebuild runs.
                ExecuteSql(correctionDatabaseName, vacuum, 15, false);
            }

            // The remaining blocks add SiteClosingSection to the site-closing tables and give
            // every existing row section 0.
            var siteClosingDatabaseName = "SiteClosingCorrection.sqlite3"; //現場管理費補正データベースファイル名
            // M_SiteClosingCorrectionsテーブルがなかったら作成
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence >= 16 && x.sequence <= 17)) || ExistTable(siteClosingDatabaseName, "M_SiteClosingCorrections") == ExistStatus.NotExist) {
                var sqlCreate = @"
                            create table M_SiteClosingCorrections (
                             SiteClosingSection INTEGER not null,
                             MarketUnitPriceCorrectionDisplayName TEXT,
                             MarketUnitPriceCorrectionIconFileName TEXT,
                             StandardUnitPriceCorrectionDisplayName TEXT,
                             StandardUnitPriceCorrectionIconFileName TEXT,
                             primary key (SiteClosingSection)
                            );
                        ";

                // Inserts at most one row. The DISTINCT subquery yields '0' once when any old
                // accomplishment row has AccomplishSequence 1, and yields nothing otherwise. '0'
                // is text, but the INTEGER affinity of SiteClosingSection stores it as integer 0,
                // matching the 0 written by the rebuilds below.
                var sqlInsert = @"
                            insert into M_SiteClosingCorrections
                            select
                            tmp.SiteClosingSection,
                            '',
                            '',
                            '',
                            ''
                            from (select distinct '0' as SiteClosingSection from M_SiteClosingCorrectionAccomplishes where AccomplishSequence = 1) tmp;
                        ";

                // Step 17 reads M_SiteClosingCorrectionAccomplishes before step 18 renames it, so
                // this block has to stay ahead of the next one.
                ExecuteSql(siteClosingDatabaseName, sqlCreate, 16);
                ExecuteSql(siteClosingDatabaseName, sqlInsert, 17);
            }
            // M_SiteClosingCorrectionAccomplishesにSiteClosingSection列がなかったら作り直し
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence >= 18 && x.sequence <= 21)) || ExistColumn(siteClosingDatabaseName, "M_SiteClosingCorrectionAccomplishes", "SiteClosingSection") == ExistStatus.NotExist) {
                // Rebuild triggered by the missing SiteClosingSection column. The primary key
                // changes to section and accomplishment code.
                var sqlAlter = "alter table M_SiteClosingCorrectionAccomplishes rename to M_SiteClosingCorrectionAccomplishes_TMP;";

                var sqlCreate = @"
                            create table M_SiteClosingCorrectionAccomplishes (
                             SiteClosingSection INTEGER not null,
                             AccomplishCode TEXT not null,
                             AccomplishOrder INTEGER not null,
                             LocalAccomplishName TEXT,
                             DefaultSetting INTEGER not null,
                             primary key (SiteClosingSection,AccomplishCode)
                            );
                        ";

                // Each old row becomes section 0. The CASE turns AccomplishSequence into an
                // AccomplishCode, and the old sequence is kept as AccomplishOrder; a row with
                // AccomplishSequence 2, for example, becomes (0, 'D7', 2, …). Sequences other than
                // 1 to 3 all map to '', so more than one such row collides on the new primary key
                // and fails the step.
                var sqlInsert = @"
                            insert into M_SiteClosingCorrectionAccomplishes
                            select
                            0,
                            case AccomplishSequence when 1 then 'D8' when 2 then 'D7' when 3 then 'D6' else '' end,
                            AccomplishSequence,
                            LocalAccomplishName,
                            DefaultSetting
                            from M_SiteClosingCorrectionAccomplishes_TMP;
                        ";

                var sqlDrop = "drop table M_SiteClosingCorrectionAccomplishes_TMP;";

                // Steps 18 to 21: rename, create, copy, drop. Each is logged separately for
                // resume.
                ExecuteSql(siteClosingDatabaseName, sqlAlter, 18);
                ExecuteSql(siteClosingDatabaseName, sqlCreate, 19);
                ExecuteSql(siteClosingDatabaseName, sqlInsert, 20);
                ExecuteSql(siteClosingDatabaseName, sqlDrop, 21);
            }
            // M_SiteClosingCorrectionKindsにSiteClosingSection列がなかったら作り直し
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence >= 22 && x.sequence <= 25)) || ExistColumn(siteClosingDatabaseName, "M_SiteClosingCorrectionKinds", "SiteClosingSection") == ExistStatus.NotExist) {
                // Same pattern for M_SiteClosingCorrectionKinds. The key becomes section plus
                // CorrectionKindSequence.
                var sqlAlter = "alter table M_SiteClosingCorrectionKinds rename to M_SiteClosingCorrectionKinds_TMP;";

                var sqlCreate = @"
                            create table M_SiteClosingCorrectionKinds (
                             SiteClosingSection INTEGER not null,
                             CorrectionKindSequence INTEGER not null,
                             CorrectionKindName TEXT,
                             primary key (SiteClosingSection,CorrectionKindSequence)
                            );
                        ";

                // Copies every kind under section 0, keeping its sequence and name.
                var sqlInsert = @"
                            insert into M_SiteClosingCorrectionKinds
                            select
                            0,
                            CorrectionKindSequence,
                            CorrectionKindName
                            from M_SiteClosingCorrectionKinds_TMP;
                        ";

                var sqlDrop = "drop table M_SiteClosingCorrectionKinds_TMP;";

                // Steps 22 to 25, in the same order as the previous blocks.
                ExecuteSql(siteClosingDatabaseName, sqlAlter, 22);
                ExecuteSql(siteClosingDatabaseName, sqlCreate, 23);
                ExecuteSql(siteClosingDatabaseName, sqlInsert, 24);
                ExecuteSql(siteClosingDatabaseName, sqlDrop, 25);
            }
            // M_SiteClosingCorrectionRatesにSiteClosingSection列がなかったら作り直し
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence >= 26 && x.sequence <= 29)) || ExistColumn(siteClosingDatabaseName, "M_SiteClosingCorrectionRates", "SiteClosingSection") == ExistStatus.NotExist) {
                // Rebuild of M_SiteClosingCorrectionRates. Rates are now keyed by section,
                // accomplishment code and kind instead of by accomplishment sequence.
                var sqlAlter = "alter table M_SiteClosingCorrectionRates rename to M_SiteClosingCorrectionRates_TMP;";

                var sqlCreate = @"
                            create table M_SiteClosingCorrectionRates (
                             SiteClosingSection INTEGER not null,
                             AccomplishCode TEXT not null,
                             CorrectionKindSequence INTEGER not null,
                             CorrectionRate REAL not null,
                             primary key (SiteClosingSection,AccomplishCode,CorrectionKindSequence)
                            );
                        ";

                // Uses the same CASE mapping as the accomplishments copy, so each rate points at
                // the code that its accomplishment row received.
                var sqlInsert = @"
                            insert into M_SiteClosingCorrectionRates
                            select
                            0,
                            case AccomplishSequence when 1 then 'D8' when 2 then 'D7' when 3 then 'D6' else '' end,
                            CorrectionKindSequence,
                            CorrectionRate
                            from M_SiteClosingCorrectionRates_TMP;
                        ";

                var sqlDrop = "drop table M_SiteClosingCorrectionRates_TMP;";

                // Steps 26 to 29.
                ExecuteSql(siteClosingDatabaseName, sqlAlter, 26);
                ExecuteSql(siteClosingDatabaseName, sqlCreate, 27);
                ExecuteSql(siteClosingDatabaseName, sqlInsert, 28);
                ExecuteSql(siteClosingDatabaseName, sqlDrop, 29);
            }
            // M_SiteClosingBasicUnitPriceCorrectionsにSiteClosingSection列がなかったら作り直し
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence >= 30 && x.sequence <= 33)) || ExistColumn(siteClosingDatabaseName, "M_SiteClosingBasicUnitPriceCorrections", "SiteClosingSection") == ExistStatus.NotExist) {
                // Rebuild of M_SiteClosingBasicUnitPriceCorrections. It adds the section and a
                // UnitPriceRoundFormula column.
                var sqlAlter = "alter table M_SiteClosingBasicUnitPriceCorrections rename to M_SiteClosingBasicUnitPriceCorrections_TMP;";

                var sqlCreate = @"
                            create table M_SiteClosingBasicUnitPriceCorrections (
                             SiteClosingSection INTEGER not null,
                             CorrectionKindSequence INTEGER not null,
                             BasicUnitPriceAggregateCategoryCode TEXT not null,
                             CorrectionDisplayName TEXT,
                             CorrectionIconFileName TEXT,
                             CorrectionTarget INTEGER not null,
                             UnitPriceRoundFormula TEXT,
                             primary key (SiteClosingSection,CorrectionKindSequence)
                            );
                        ";

                // Every copied row gets section 0 and the literal text '{1}' as its
                // UnitPriceRoundFormula. The remaining columns carry over by position.
                var sqlInsert = @"
                            insert into M_SiteClosingBasicUnitPriceCorrections
                            select
                            0,
                            CorrectionKindSequence,
                            BasicUnitPriceAggregateCategoryCode,
                            CorrectionDisplayName,
                            CorrectionIconFileName,
                            CorrectionTarget,
                            '{1}'
                            from M_SiteClosingBasicUnitPriceCorrections_TMP;
                        ";

                var sqlDrop = "drop table M_SiteClosingBasicUnitPriceCorrections_TMP;";

                // Steps 30 to 33. Upgrade36 rebuilds this table again later.
                ExecuteSql(siteClosingDatabaseName, sqlAlter, 30);
                ExecuteSql(siteClosingDatabaseName, sqlCreate, 31);
                ExecuteSql(siteClosingDatabaseName, sqlInsert, 32);
                ExecuteSql(siteClosingDatabaseName, sqlDrop, 33);
            }
            // M_SiteClosingExpenseCorrectionsにSiteClosingSection列がなかったら作り直し
            if ((HasInterruption("Upgrade29") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence >= 34)) || ExistColumn(siteClosingDatabaseName, "M_SiteClosingExpenseCorrections", "SiteClosingSection") == ExistStatus.NotExist) {
                // Rebuild of M_SiteClosingExpenseCorrections. It adds the section to the key.
                var sqlAlter = "alter table M_SiteClosingExpenseCorrections rename to M_SiteClosingExpenseCorrections_TMP;";

                var sqlCreate = @"
                            create table M_SiteClosingExpenseCorrections (
                             SiteClosingSection INTEGER not null,
                             CorrectionKindSequence INTEGER not null,
                             FormulaParameter TEXT not null,
                             primary key (SiteClosingSection,CorrectionKindSequence)
                            );
                        ";

                // Copies kinds and formula parameters under section 0.
                var sqlInsert = @"
                            insert into M_SiteClosingExpenseCorrections
                            select
                            0,
                            CorrectionKindSequence,
                            FormulaParameter
                            from M_SiteClosingExpenseCorrections_TMP;
                        ";

                var sqlDrop = "drop table M_SiteClosingExpenseCorrections_TMP;";

                // Steps 34 to 37.
                ExecuteSql(siteClosingDatabaseName, sqlAlter, 34);
                ExecuteSql(siteClosingDatabaseName, sqlCreate, 35);
                ExecuteSql(siteClosingDatabaseName, sqlInsert, 36);
                ExecuteSql(siteClosingDatabaseName, sqlDrop, 37);

                // Step 38 compacts SiteClosingCorrection.sqlite3, but only when this last rebuild
                // runs.
                ExecuteSql(siteClosingDatabaseName, vacuum, 38, false);
            }
        }

        /// <summary>
        /// Rebuilds M_ExpenseKindConstitutions in one step when
        /// ConstructionPriceAdjustmentSequenceFormula is missing.
        /// </summary>
        private void Upgrade30() {
            {
                var databaseName = "ExpenseKind.sqlite3"; //データベースファイル
                var tableName = "M_ExpenseKindConstitutions"; //テーブル名

                // ConstructionPriceAdjustmentSequenceFormulaカラムが存在しなかったら実行
                if (HasInterruption("Upgrade30") || ExistColumn(databaseName, tableName, "ConstructionPriceAdjustmentSequenceFormula") == ExistStatus.NotExist) {
                    // ConstructionPriceAdjustmentSequence values move into the new
                    // ConstructionPriceAdjustmentSequenceFormula column, and IsDeemedAssignLine
                    // and IsReferSingleColumn are filled with 0. The SELECT names the columns
                    // added by Upgrade28, so that method must already have run on this file.
                    var createSql = @"
                        ALTER TABLE M_ExpenseKindConstitutions RENAME TO M_ExpenseKindConstitutions_temp;
                        CREATE TABLE M_ExpenseKindConstitutions(
                            ExpenseKindCode TEXT not null
                            , ConstitutionSequence INTEGER not null
                            , ExpenseKindItemCode TEXT not null
                            , ExpenseKindItemName TEXT not null
                            , ConstructionCostConstitutionType INTEGER not null
                            , CombineAdditionTargetType INTEGER not null
                            , IsDeemedAssignLine INTEGER not null
                            , IsReferSingleColumn INTEGER not null
                            , EditableType INTEGER not null
                            , HiddenFormula TEXT
                            , Formula TEXT
                            , RoundFormula TEXT
                            , CommentFormula TEXT
                            , CommentRoundFormula TEXT
                            , ConstructionPriceAdjustmentSequenceFormula TEXT not null
                            , ConstructionPriceAdjustmentMinimumLimit REAL default 0 not null
                            , Remarks TEXT
                            , DisplayOrder INTEGER not null
                            , constraint PK_M_ExpenseKindConstitutions primary key (ExpenseKindCode,ConstitutionSequence) );
                        INSERT INTO M_ExpenseKindConstitutions(
                            ExpenseKindCode
                            , ConstitutionSequence
                            , ExpenseKindItemCode
                            , ExpenseKindItemName
                            , ConstructionCostConstitutionType
                            , CombineAdditionTargetType
                            , IsDeemedAssignLine
                            , IsReferSingleColumn
                            , EditableType
                            , HiddenFormula
                            , Formula
                            , RoundFormula
                            , CommentFormula
                            , CommentRoundFormula
                            , ConstructionPriceAdjustmentSequenceFormula
                            , ConstructionPriceAdjustmentMinimumLimit
                            , Remarks
                            , DisplayOrder ) 
                            SELECT 
                                ExpenseKindCode
                                , ConstitutionSequence
                                , ExpenseKindItemCode
                                , ExpenseKindItemName
                                , ConstructionCostConstitutionType
                                , CombineAdditionTargetType
                                , 0
                                , 0
                                , EditableType
                                , HiddenFormula
                                , Formula
                                , RoundFormula
                                , CommentFormula
                                , CommentRoundFormula
                                , ConstructionPriceAdjustmentSequence
                                , ConstructionPriceAdjustmentMinimumLimit
                                , Remarks
                                , DisplayOrder
                            FROM M_ExpenseKindConstitutions_temp;
                        DROP TABLE M_ExpenseKindConstitutions_temp;
                        ";

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 1);
                }
            }
        }

        /// <summary>
        /// Rebuilds M_RoundSettings in RoundSetting.sqlite3 to insert
        /// IsEnableMultiSundryExpenseRound before MinusRoundDirection.
        /// </summary>
        private void Upgrade31() {
            {
                var databaseName = "RoundSetting.sqlite3"; //データベースファイル
                var tableName = "M_RoundSettings"; //テーブル名

                // IsEnableMultiSundryExpenseRoundカラムが存在しなかったら実行
                if (HasInterruption("Upgrade31") || ExistColumn(databaseName, tableName, "IsEnableMultiSundryExpenseRound") == ExistStatus.NotExist) {
                    // The first of five separately logged steps; the rename keeps the old rows
                    // available for the copy in step 3.
                    var sqlAlter = "alter table M_RoundSettings rename to M_RoundSettings_TMP;";

                    var sqlCreate = @"
                        CREATE TABLE M_RoundSettings (
                         RoundSettingCode TEXT NOT NULL,
                         RoundSettingName TEXT,
                         IsAdvancedSetting INTEGER NOT NULL,
                         IsDivideLevel INTEGER NOT NULL,
                         IsAddUp1Yen INTEGER NOT NULL,
                         IsRateOnlyCalculation INTEGER NOT NULL,
                         IsEnableMultiSundryExpenseRound INTEGER NOT NULL,
                         MinusRoundDirection INTEGER NOT NULL,
                         Remarks TEXT,
                         DisplayOrder INTEGER NOT NULL,
                         PRIMARY KEY(RoundSettingCode)
                        );
                    ";

                    // The INSERT has no column list. The literal 0 in seventh position fills
                    // IsEnableMultiSundryExpenseRound, and the other columns keep their order.
                    var sqlInsert = @"
                        insert into M_RoundSettings
                        select
                        RoundSettingCode,
                        RoundSettingName,
                        IsAdvancedSetting,
                        IsDivideLevel,
                        IsAddUp1Yen,
                        IsRateOnlyCalculation,
                        0,
                        MinusRoundDirection,
                        Remarks,
                        DisplayOrder
                        from M_RoundSettings_TMP;
                    ";

                    // Dropped as step 4 only after the copy succeeds. Step 5 then compacts the
                    // file.
                    var sqlDrop = "drop table M_RoundSettings_TMP;";

                    //テーブルを作成
                    ExecuteSql(databaseName, sqlAlter, 1);
                    ExecuteSql(databaseName, sqlCreate, 2);
                    ExecuteSql(databaseName, sqlInsert, 3);
                    ExecuteSql(databaseName, sqlDrop, 4);
                    // 最後にVACUUM
                    ExecuteSql(databaseName, "VACUUM;", 5, false);
                }
            }
        }

        /// <summary>
        /// One-step rebuild of M_ExpenseKindConstitutions. It adds ExpenseKindItemLevel as the
        /// fourth column, plus two report-hiding flags, all filled with 0.
        /// </summary>
        private void Upgrade32() {
            {
                var databaseName = "ExpenseKind.sqlite3"; //データベースファイル
                var tableName = "M_ExpenseKindConstitutions"; //テーブル名

                // ExpenseKindItemLevelカラムが存在しなかったら実行
                if (HasInterruption("Upgrade32") || ExistColumn(databaseName, tableName, "ExpenseKindItemLevel") == ExistStatus.NotExist) {
                    // The copy reads ConstructionPriceAdjustmentSequenceFormula,
                    // IsDeemedAssignLine and IsReferSingleColumn, which Upgrade30 created, so that
                    // step must have run on this file.
                    var createSql = @"
                        ALTER TABLE M_ExpenseKindConstitutions RENAME TO M_ExpenseKindConstitutions_temp;
                        CREATE TABLE M_ExpenseKindConstitutions (
                            ExpenseKindCode TEXT not null
                            , ConstitutionSequence INTEGER not null
                            , ExpenseKindItemCode TEXT not null
                            , ExpenseKindItemLevel INTEGER default 0 not null
                            , ExpenseKindItemName TEXT not null
                            , ConstructionCostConstitutionType INTEGER not null
                            , CombineAdditionTargetType INTEGER not null
                            , IsDeemedAssignLine INTEGER not null
                            , IsReferSingleColumn INTEGER not null
                            , EditableType INTEGER not null
                            , IsHiddenReportMainAreaItem INTEGER default 0 not null
                            , IsHiddenReportNotMainAreaItem INTEGER default 0 not null
                            , HiddenFormula TEXT
                            , Formula TEXT
                            , RoundFormula TEXT
                            , CommentFormula TEXT
                            , CommentRoundFormula TEXT
                            , ConstructionPriceAdjustmentSequenceFormula TEXT not null
                            , ConstructionPriceAdjustmentMinimumLimit REAL default 0 not null
                            , Remarks TEXT
                            , DisplayOrder INTEGER not null
                            , constraint PK_M_ExpenseKindConstitutions primary key (ExpenseKindCode,ConstitutionSequence)
                            ) ;
                        INSERT INTO M_ExpenseKindConstitutions(
                            ExpenseKindCode
                            , ConstitutionSequence
                            , ExpenseKindItemCode
                            , ExpenseKindItemLevel 
                            , ExpenseKindItemName
                            , ConstructionCostConstitutionType
                            , CombineAdditionTargetType
                            , IsDeemedAssignLine
                            , IsReferSingleColumn
                            , EditableType
                            , IsHiddenReportMainAreaItem
                            , IsHiddenReportNotMainAreaItem
                            , HiddenFormula
                            , Formula
                            , RoundFormula
                            , CommentFormula
                            , CommentRoundFormula
                            , ConstructionPriceAdjustmentSequenceFormula
                            , ConstructionPriceAdjustmentMinimumLimit
                            , Remarks
                            , DisplayOrder ) 
                            SELECT 
                                ExpenseKindCode
                                , ConstitutionSequence
                                , ExpenseKindItemCode
                                , 0 
                                , ExpenseKindItemName
                                , ConstructionCostConstitutionType
                                , CombineAdditionTargetType
                                , IsDeemedAssignLine
                                , IsReferSingleColumn
                                , EditableType
                                , 0
                                , 0
                                , HiddenFormula
                                , Formula
                                , RoundFormula
                                , CommentFormula
                                , CommentRoundFormula
                                , ConstructionPriceAdjustmentSequenceFormula
                                , ConstructionPriceAdjustmentMinimumLimit
                                , Remarks
                                , DisplayOrder
                            FROM M_ExpenseKindConstitutions_temp;
                        DROP TABLE M_ExpenseKindConstitutions_temp;
                        ";

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 1);
                }
            }
        }

        /// <summary>
        /// Adds ConditionConvertData to the condition tables of three databases, using steps 1, 2
        /// and 3.
        /// </summary>
        private void Upgrade33() {
            {
                var databaseName = "Yardstick.sqlite3"; //データベースファイル
                var tableName = "M_YardstickConditions"; //テーブル名

                // ConditionConvertDataカラムが存在しなかったら実行
                if ((HasInterruption("Upgrade33") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 1)) || ExistColumn(databaseName, tableName, "ConditionConvertData") == ExistStatus.NotExist) {
                    // The new column is declared with DEFAULT '', and the copy also writes ''
                    // explicitly, so existing rows get an empty value. The primary key is still
                    // code, condition and node.
                    var createSql = @"
                        ALTER TABLE M_YardstickConditions RENAME TO M_YardstickConditions_temp;
                        CREATE TABLE M_YardstickConditions (
                            YardstickCode TEXT NOT NULL
                            , ConditionCode TEXT NOT NULL
                            , Node TEXT NOT NULL
	                        , ParentNode INTEGER NOT NULL
	                        , ConditionItemDisplayCode TEXT
	                        , ConditionItemCode TEXT
	                        , ConditionTitle TEXT
	                        , ConditionTitleAlias TEXT
	                        , InputType TEXT NOT NULL
	                        , ConditionConvertData TEXT NOT NULL DEFAULT ''
	                        , RecommendFormula TEXT
	                        , CanNotPDFMatching INTEGER NOT NULL DEFAULT 0
	                        , Annotation TEXT
	                        , DisplayOrder INTEGER NOT NULL
                            , constraint PK_M_YardstickConditions primary key (YardstickCode,ConditionCode,Node)
	                    );
                        INSERT INTO M_YardstickConditions(
                            YardstickCode
                            , ConditionCode
                            , Node
	                        , ParentNode
	                        , ConditionItemDisplayCode
	                        , ConditionItemCode
	                        , ConditionTitle
	                        , ConditionTitleAlias
	                        , InputType
                            , ConditionConvertData
	                        , RecommendFormula
	                        , CanNotPDFMatching
	                        , Annotation
                            , DisplayOrder ) 
                            SELECT 
                                YardstickCode
                                , ConditionCode
                                , Node
	                            , ParentNode
	                            , ConditionItemDisplayCode
	                            , ConditionItemCode
	                            , ConditionTitle
	                            , ConditionTitleAlias
	                            , InputType
                                , ''
	                            , RecommendFormula
	                            , CanNotPDFMatching
	                            , Annotation
                                , DisplayOrder
                            FROM M_YardstickConditions_temp;
                        DROP TABLE M_YardstickConditions_temp;
                        ";

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 1);
                }
            }
            {
                // Same rebuild for M_MachineOperationConditions, as step 2.
                var databaseName = "MachineOperation.sqlite3"; //データベースファイル
                var tableName = "M_MachineOperationConditions"; //テーブル名

                // ConditionConvertDataカラムが存在しなかったら実行
                if ((HasInterruption("Upgrade33") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 2)) || ExistColumn(databaseName, tableName, "ConditionConvertData") == ExistStatus.NotExist) {
                    // Column list and positional values match the Yardstick version; only the
                    // leading code column differs.
                    var createSql = @"
                        ALTER TABLE M_MachineOperationConditions RENAME TO M_MachineOperationConditions_temp;
                        CREATE TABLE M_MachineOperationConditions (
                            MachineOperationCode TEXT NOT NULL
                            , ConditionCode TEXT NOT NULL
                            , Node INTEGER NOT NULL
                            , ParentNode INTEGER NOT NULL
                            , ConditionItemDisplayCode TEXT
                            , ConditionItemCode TEXT
                            , ConditionTitle TEXT
                            , ConditionTitleAlias TEXT
                            , InputType TEXT NOT NULL
                            , ConditionConvertData TEXT NOT NULL DEFAULT ''
                            , RecommendFormula TEXT
                            , CanNotPDFMatching INTEGER NOT NULL DEFAULT 0
                            , Annotation TEXT
                            , DisplayOrder INTEGER NOT NULL
                            , constraint PK_M_MachineOperationConditions primary key (MachineOperationCode,ConditionCode,Node)
                        );
                        INSERT INTO M_MachineOperationConditions(
                            MachineOperationCode
                            , ConditionCode
                            , Node
                            , ParentNode
                            , ConditionItemDisplayCode
                            , ConditionItemCode
                            , ConditionTitle
                            , ConditionTitleAlias
                            , InputType
                            , ConditionConvertData
                            , RecommendFormula
                            , CanNotPDFMatching
                            , Annotation
                            , DisplayOrder ) 
                            SELECT 
                                MachineOperationCode
                                , ConditionCode
                                , Node
                                , ParentNode
                                , ConditionItemDisplayCode
                                , ConditionItemCode
                                , ConditionTitle
                                , ConditionTitleAlias
                                , InputType
                                , ''
                                , RecommendFormula
                                , CanNotPDFMatching
                                , Annotation
                                , DisplayOrder
                            FROM M_MachineOperationConditions_temp;
                        DROP TABLE M_MachineOperationConditions_temp;
                        ";

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 2);
                }
            }
            {
                // Same rebuild for M_ConstructionPackageConditions, as step 3.
                var databaseName = "ConstructionPackage.sqlite3"; //データベースファイル
                var tableName = "M_ConstructionPackageConditions"; //テーブル名

                // ConditionConvertDataカラムが存在しなかったら実行
                if ((HasInterruption("Upgrade33") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 3)) || ExistColumn(databaseName, tableName, "ConditionConvertData") == ExistStatus.NotExist) {
                    // The primary-key constraint name differs from the table name, but the key
                    // columns are the package code, condition code and node.
                    var createSql = @"
                        ALTER TABLE M_ConstructionPackageConditions RENAME TO M_ConstructionPackageConditions_temp;
                        CREATE TABLE M_ConstructionPackageConditions (
                            ConstructionPackageCode TEXT NOT NULL
                            , ConditionCode TEXT NOT NULL
                            , Node INTEGER NOT NULL
                            , ParentNode INTEGER NOT NULL
                            , ConditionItemDisplayCode TEXT
                            , ConditionItemCode TEXT
                            , ConditionTitle TEXT
                            , ConditionTitleAlias TEXT
                            , InputType TEXT NOT NULL
                            , ConditionConvertData TEXT NOT NULL DEFAULT ''
                            , RecommendFormula TEXT
                            , CanNotPDFMatching INTEGER NOT NULL DEFAULT 0
                            , Annotation TEXT
                            , DisplayOrder INTEGER NOT NULL
                            , constraint PK_M_ConstructionPackageConditionInheritedConditions primary key (ConstructionPackageCode,ConditionCode,Node)
                        );
                        INSERT INTO M_ConstructionPackageConditions(
                            ConstructionPackageCode
                            , ConditionCode
                            , Node
                            , ParentNode
                            , ConditionItemDisplayCode
                            , ConditionItemCode
                            , ConditionTitle
                            , ConditionTitleAlias
                            , InputType
                            , ConditionConvertData
                            , RecommendFormula
                            , CanNotPDFMatching
                            , Annotation
                            , DisplayOrder ) 
                            SELECT 
                                ConstructionPackageCode
                                , ConditionCode
                                , Node
                                , ParentNode
                                , ConditionItemDisplayCode
                                , ConditionItemCode
                                , ConditionTitle
                                , ConditionTitleAlias
                                , InputType
                                , ''
                                , RecommendFormula
                                , CanNotPDFMatching
                                , Annotation
                                , DisplayOrder
                            FROM M_ConstructionPackageConditions_temp;
                        DROP TABLE M_ConstructionPackageConditions_temp;
                        ";

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 3);
                }
            }
        }

        /// <summary>
        /// Extends CorrectionCode.sqlite3 and Correction.sqlite3, with both changes depending on
        /// one guard.
        /// </summary>
        private void Upgrade34() {
            {
                var databaseName = "CorrectionCode.sqlite3"; //データベースファイル名
                var tableName = "M_CorrectionCodes"; //テーブル名
                var columnName = "CanNotPDFMatching"; //列名

                //列が存在しなかったらカラムを追加と拡張表示番号の粒度追加
                if (HasInterruption("Upgrade34") || ExistColumn(databaseName, tableName, columnName) == ExistStatus.NotExist) {
                    // Step 1 holds two ADD COLUMN statements and a CREATE TABLE. The guard checks
                    // only CanNotPDFMatching, so a file that has it is taken as having the other
                    // two changes as well.
                    var alterSql = $" ALTER TABLE {tableName} ADD COLUMN {columnName} INTEGER NOT NULL DEFAULT 0;" +
                        $" ALTER TABLE {tableName} ADD COLUMN CorrectionNameRegex TEXT;" +
                        @" CREATE TABLE M_CorrectionTargetBasicUnitPriceTypes (
                          CorrectionCode TEXT not null
                          , TargetBasicUnitPriceTypeSequence INTEGER not null 
                          , TargetBasicUnitPriceType INTEGER not null 
                          , constraint PK_M_CorrectionTargetBasicUnitPriceTypes primary key (CorrectionCode,TargetBasicUnitPriceTypeSequence)
                        ) ;";

                    ExecuteSql(databaseName, alterSql, 1);

                    //修正規定の選択値テーブルにアイコン列を追加
                    var correctionAlterSql = " ALTER TABLE M_CorrectionTableSelectionValues ADD COLUMN CellIconFileName TEXT;";

                    // Step 2 changes a different database. It runs whenever the
                    // CorrectionCode.sqlite3 guard passes, without its own check on
                    // Correction.sqlite3.
                    ExecuteSql("Correction.sqlite3", correctionAlterSql, 2);
                }
            }
        }

        /// <summary>
        /// Adds IsOldData to M_UnitPriceYears in License.sqlite3 when the column is missing.
        /// </summary>
        private void Upgrade35() {
            const string databaseName = "License.sqlite3"; //データベースファイル名
            const string tableName = "M_UnitPriceYears"; //テーブル名
            const string columnName = "IsOldData"; //列名

            //列が存在しなかったらカラムを追加
            if (HasInterruption("Upgrade35") || ExistColumn(databaseName, tableName, columnName) == ExistStatus.NotExist) {
                // The non-null default lets existing rows get 0, as ADD COLUMN with NOT NULL
                // requires.
                var sql = $" ALTER TABLE {tableName} ADD COLUMN {columnName} INTEGER NOT NULL DEFAULT 0;";

                ExecuteSql(databaseName, sql, 1);
            }
        }

        /// <summary>
        /// Five guarded rebuilds across four databases, steps 1 to 5. The last three blocks run
        /// when PriceRoundFormula is still present, and they remove that column.
        /// </summary>
        private void Upgrade36() {
            {
                var databaseName = "SiteClosingCorrection.sqlite3"; //データベースファイル
                var tableName = "M_SiteClosingBasicUnitPriceCorrections"; //テーブル名

                // TargetBasicUnitPriceTypeカラムが存在しなかったら実行
                if ((HasInterruption("Upgrade36") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 1)) || ExistColumn(databaseName, tableName, "TargetBasicUnitPriceType") == ExistStatus.NotExist) {
                    // Replaces BasicUnitPriceAggregateCategoryCode with TargetBasicUnitPriceType.
                    // Each listed code becomes a fixed type value, any other code becomes 0, and
                    // the old code column is not kept.
                    var createSql = @"
                        ALTER TABLE M_SiteClosingBasicUnitPriceCorrections RENAME TO M_SiteClosingBasicUnitPriceCorrections_temp;
                        CREATE TABLE M_SiteClosingBasicUnitPriceCorrections (
                         SiteClosingSection INTEGER not null,
                         CorrectionKindSequence INTEGER not null,
                         TargetBasicUnitPriceType INTEGER not null,
                         CorrectionDisplayName TEXT,
                         CorrectionIconFileName TEXT,
                         CorrectionTarget INTEGER not null,
                         UnitPriceRoundFormula TEXT,
                         primary key (SiteClosingSection,CorrectionKindSequence)
                        );
                        INSERT INTO M_SiteClosingBasicUnitPriceCorrections(
                            SiteClosingSection
                            , CorrectionKindSequence
                            , CorrectionKindSequence
                            , TargetBasicUnitPriceType
                            , CorrectionDisplayName
                            , CorrectionIconFileName
                            , CorrectionTarget
                            , UnitPriceRoundFormula ) 
                            SELECT 
                                SiteClosingSection
                                , CorrectionKindSequence
                                , CorrectionKindSequence
                                , CASE 
		                            WHEN BasicUnitPriceAggregateCategoryCode = 'KDSLAGG000000001' THEN 14
                                    WHEN BasicUnitPriceAggregateCategoryCode = 'KDSLAGG000000002' THEN 13
                                    WHEN BasicUnitPriceAggregateCategoryCode = 'KDSLAGG000000003' THEN 17
                                    WHEN BasicUnitPriceAggregateCategoryCode = 'KDSLAGG000000004' THEN 15
                                    WHEN BasicUnitPriceAggregateCategoryCode = 'KDSLAGG000000005' THEN 16
                                    WHEN BasicUnitPriceAggregateCategoryCode = 'KDSLAGG000000008' THEN 17
                                    WHEN BasicUnitPriceAggregateCategoryCode = 'KDSLAGG000000011' THEN 12
                                    ELSE 0
                                    END
                                , CorrectionDisplayName
                                , CorrectionIconFileName
                                , CorrectionTarget
                                , UnitPriceRoundFormula 
                            FROM M_SiteClosingBasicUnitPriceCorrections_temp;
                        DROP TABLE M_SiteClosingBasicUnitPriceCorrections_temp;
                        ";

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 1);
                }
            }
            {
                var databaseName = "BasicUnitPrice.sqlite3"; //データベースファイル
                var tableName = "M_BasicUnitPriceDetails"; //テーブル名

                // IsNotSiteClosingCorrectionTargetカラムが存在しなかったら実行
                if ((HasInterruption("Upgrade36") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 2)) || ExistColumn(databaseName, tableName, "IsNotSiteClosingCorrectionTarget") == ExistStatus.NotExist) {
                    // Adds IsNotSiteClosingCorrectionTarget after UnitPriceType, NOT NULL and
                    // filled with 0 for existing rows. It is step 2.
                    var createSql = @"
                        ALTER TABLE M_BasicUnitPriceDetails RENAME TO M_BasicUnitPriceDetails_temp;
                        CREATE TABLE M_BasicUnitPriceDetails (
                            BasicUnitPriceCode TEXT NOT NULL
                            , BasicUnitPriceSequence INTEGER NOT NULL
                            , BasicUnitPriceType INTEGER NOT NULL
                            , Unit TEXT NOT NULL
                            , UnitPrice REAL
                            , UnitPriceType INTEGER
                            , IsNotSiteClosingCorrectionTarget INTEGER NOT NULL
                            , Document TEXT
                            , SelectionUnitPrice TEXT
                            , UpdateDate TEXT NOT NULL
                            , Remarks TEXT
                            , primary key (BasicUnitPriceCode,BasicUnitPriceSequence)
                        );
                        INSERT INTO M_BasicUnitPriceDetails(
                            BasicUnitPriceCode
                            , BasicUnitPriceSequence
                            , BasicUnitPriceType
                            , Unit
                            , UnitPrice
                            , UnitPriceType
                            , IsNotSiteClosingCorrectionTarget
                            , Document
                            , SelectionUnitPrice
                            , UpdateDate
                            , Remarks ) 
                            SELECT 
                                BasicUnitPriceCode
                                , BasicUnitPriceSequence
                                , BasicUnitPriceType
                                , Unit
                                , UnitPrice
                                , UnitPriceType
                                , 0
                                , Document
                                , SelectionUnitPrice
                                , UpdateDate
                                , Remarks
                            FROM M_BasicUnitPriceDetails_temp;
                        DROP TABLE M_BasicUnitPriceDetails_temp;
                        ";

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 2);
                }
            }
            {
                // Triggered by a column that is still present. The rebuild copies every column
                // except PriceRoundFormula, dropping it together with its values.
                var databaseName = "Yardstick.sqlite3"; //データベースファイル
                var tableName = "M_Yardsticks"; //テーブル名

                // PriceRoundFormulaカラムが存在したら実行
                if ((HasInterruption("Upgrade36") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 3)) || ExistColumn(databaseName, tableName, "PriceRoundFormula") == ExistStatus.Exist) {
                    // The new table keeps StatementYearMonth from Upgrade22 and declares Unit,
                    // which Upgrade38 later renames.
                    var createSql = @"
                        ALTER TABLE M_Yardsticks RENAME TO M_Yardsticks_temp;
                        CREATE TABLE M_Yardsticks
                        (
                         YardstickCode TEXT NOT NULL,
                         YardstickDisplayCode TEXT,
                         YardstickName TEXT  NOT NULL,
                         YardstickNameKana TEXT,
                         YardstickNameAlias TEXT,
                         YardstickStandardName TEXT,
                         PriceTableType INTERGER NOT NULL,
                         Unit TEXT,
                         UnitPriceRoundFormula TEXT,
                         Document TEXT,
                         UpdateDate TEXT NOT NULL,
                         StatementYearMonth TEXT NOT NULL,
                         Remarks TEXT,
                         DisplayOrder INTERGER NOT NULL,
                         PRIMARY KEY (YardstickCode)
                        );
                        INSERT INTO M_Yardsticks(
                            YardstickCode
                            , YardstickDisplayCode
                            , YardstickName
                            , YardstickNameKana
                            , YardstickNameAlias
                            , YardstickStandardName
                            , PriceTableType
                            , Unit
                            , UnitPriceRoundFormula
                            , Document
                            , UpdateDate
                            , StatementYearMonth
                            , Remarks
                            , DisplayOrder ) 
                            SELECT 
                                YardstickCode
                                , YardstickDisplayCode
                                , YardstickName
                                , YardstickNameKana
                                , YardstickNameAlias
                                , YardstickStandardName
                                , PriceTableType
                                , Unit
                                , UnitPriceRoundFormula
                                , Document
                                , UpdateDate
                                , StatementYearMonth
                                , Remarks
                                , DisplayOrder 
                            FROM M_Yardsticks_temp;
                        DROP TABLE M_Yardsticks_temp;
                        ";

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 3);
                }
            }
            {
                // Same removal of PriceRoundFormula for M_MachineOperations, as step 4, also
                // keeping QuantitySurveyFormula.
                var databaseName = "MachineOperation.sqlite3"; //データベースファイル
                var tableName = "M_MachineOperations"; //テーブル名

                // PriceRoundFormulaカラムが存在したら実行
                if ((HasInterruption("Upgrade36") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 4)) || ExistColumn(databaseName, tableName, "PriceRoundFormula") == ExistStatus.Exist) {
                    // The column list and the SELECT list must stay in the same order, since the
                    // copy pairs them by position.
                    var createSql = @"
                        ALTER TABLE M_MachineOperations RENAME TO M_MachineOperations_temp;
                        CREATE TABLE M_MachineOperations
                        (
                         MachineOperationCode TEXT NOT NULL,
                         MachineOperationDisplayCode TEXT,
                         MachineOperationName TEXT  NOT NULL,
                         MachineOperationNameKana TEXT,
                         MachineOperationNameAlias TEXT,
                         MachineOperationStandardName TEXT,
                         PriceTableType INTERGER NOT NULL,
                         QuantitySurveyFormula TEXT,
                         Unit TEXT,
                         UnitPriceRoundFormula TEXT,
                         Document TEXT,
                         UpdateDate TEXT NOT NULL,
                         StatementYearMonth TEXT NOT NULL,
                         Remarks TEXT,
                         DisplayOrder INTERGER NOT NULL,
                         PRIMARY KEY (MachineOperationCode)
                        );
                        INSERT INTO M_MachineOperations(
                            MachineOperationCode
                            , MachineOperationDisplayCode
                            , MachineOperationName
                            , MachineOperationNameKana
                            , MachineOperationNameAlias
                            , MachineOperationStandardName
                            , PriceTableType
                            , QuantitySurveyFormula
                            , Unit
                            , UnitPriceRoundFormula
                            , Document
                            , UpdateDate
                            , StatementYearMonth
                            , Remarks
                            , DisplayOrder ) 
                            SELECT 
                                MachineOperationCode
                                , MachineOperationDisplayCode
                                , MachineOperationName
                                , MachineOperationNameKana
                                , MachineOperationNameAlias
                                , MachineOperationStandardName
                                , PriceTableType
                                , QuantitySurveyFormula
                                , Unit
                                , UnitPriceRoundFormula
                                , Document
                                , UpdateDate
                                , StatementYearMonth
                                , Remarks
                                , DisplayOrder 
                            FROM M_MachineOperations_temp;
                        DROP TABLE M_MachineOperations_temp;
                        ";

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 4);
                }
            }
            {
                // Same removal for M_ConstructionPackages, as step 5. This table has no
                // PriceTableType column.
                var databaseName = "ConstructionPackage.sqlite3"; //データベースファイル
                var tableName = "M_ConstructionPackages"; //テーブル名

                // PriceRoundFormulaカラムが存在したら実行
                if ((HasInterruption("Upgrade36") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 5)) || ExistColumn(databaseName, tableName, "PriceRoundFormula") == ExistStatus.Exist) {
                    var createSql = @"
                        ALTER TABLE M_ConstructionPackages RENAME TO M_ConstructionPackages_temp;
                        CREATE TABLE M_ConstructionPackages
                        (
                         ConstructionPackageCode TEXT NOT NULL,
                         ConstructionPackageDisplayCode TEXT,
                         ConstructionPackageName TEXT  NOT NULL,
                         ConstructionPackageNameKana TEXT,
                         ConstructionPackageNameAlias TEXT,
                         ConstructionPackageStandardName TEXT,
                         Unit TEXT,
                         UnitPriceRoundFormula TEXT,
                         Document TEXT,
                         UpdateDate TEXT NOT NULL,
                         StatementYearMonth TEXT NOT NULL,
                         Remarks TEXT,
                         DisplayOrder INTERGER NOT NULL,
                         PRIMARY KEY (ConstructionPackageCode)
                        );
                        INSERT INTO M_ConstructionPackages(
                            ConstructionPackageCode
                            , ConstructionPackageDisplayCode
                            , ConstructionPackageName
                            , ConstructionPackageNameKana
                            , ConstructionPackageNameAlias
                            , ConstructionPackageStandardName
                            , Unit
                            , UnitPriceRoundFormula
                            , Document
                            , UpdateDate
                            , StatementYearMonth
                            , Remarks
                            , DisplayOrder ) 
                            SELECT 
                                ConstructionPackageCode
                                , ConstructionPackageDisplayCode
                                , ConstructionPackageName
                                , ConstructionPackageNameKana
                                , ConstructionPackageNameAlias
                                , ConstructionPackageStandardName
                                , Unit
                                , UnitPriceRoundFormula
                                , Document
                                , UpdateDate
                                , StatementYearMonth
                                , Remarks
                                , DisplayOrder
                            FROM M_ConstructionPackages_temp;
                        DROP TABLE M_ConstructionPackages_temp;
                        ";

                    //テーブルを作成
                    ExecuteSql(databaseName, createSql, 5);
                }
            }
        }

        /// <summary>
        /// Three independent blocks in three databases, with steps 1 to 3: two round-setting tables
        /// and one priority column.
        /// </summary>
        private void Upgrade37() {
            {
                //物価資料の数量丸め設定
                var databaseName = "BasicUnitPrice.sqlite3"; //データベースファイル
                var tableName = "M_BasicUnitPriceRoundSettings"; //テーブル名

                //テーブルが無かったらテーブルを作成
                if ((HasInterruption("Upgrade37") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 1)) || ExistTable(databaseName, tableName) == ExistStatus.NotExist) {
                    var createSql = @"create table M_BasicUnitPriceRoundSettings (
                    BasicUnitPriceCode TEXT not null
                    , IsYenStop INTEGER not null
                    , YenStopLength INTEGER not null
                    , YenStopMethod INTEGER not null
                    , IsSignificantDigits INTEGER not null
                    , SignificantDigitsLength INTEGER not null
                    , SignificantDigitsMethod INTEGER not null
                    , RoundLength INTEGER not null
                    , RoundMethod INTEGER not null
                    , constraint PK_M_BasicUnitPriceRoundSettings primary key( BasicUnitPriceCode)
                ) ;";

                    // Step 1. The table is keyed only on BasicUnitPriceCode, so there is at most
                    // one rounding setting per price.
                    ExecuteSql(databaseName, createSql, 1);
                }
            }
            {
                //修正規定コードに優先順
                var databaseName = "CorrectionCode.sqlite3"; //データベースファイル
                var tableName = "M_CorrectionCodes"; //テーブル名
                var columnName = "PriorityOrder"; //列名

                //列が存在しなかったらカラムを追加
                if ((HasInterruption("Upgrade37") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 2)) || ExistColumn(databaseName, tableName, columnName) == ExistStatus.NotExist) {
                    // The non-null default gives every existing correction code PriorityOrder 0.
                    var alterSql = @"ALTER TABLE M_CorrectionCodes ADD COLUMN PriorityOrder INTEGER NOT NULL DEFAULT 0;";

                    ExecuteSql(databaseName, alterSql, 2);
                }
            }
            {
                //修正規定の数量丸め設定
                var databaseName = "Correction.sqlite3"; //データベースファイル
                var tableName = "M_CorrectionRoundSettings"; //テーブル名

                //テーブルが無かったらテーブルを作成
                if ((HasInterruption("Upgrade37") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 3)) || ExistTable(databaseName, tableName) == ExistStatus.NotExist) {
                    var createSql = @"create table M_CorrectionRoundSettings (
                    CorrectionCode TEXT not null
                    , IsYenStop INTEGER not null
                    , YenStopLength INTEGER not null
                    , YenStopMethod INTEGER not null
                    , IsSignificantDigits INTEGER not null
                    , SignificantDigitsLength INTEGER not null
                    , SignificantDigitsMethod INTEGER not null
                    , RoundLength INTEGER not null
                    , RoundMethod INTEGER not null
                    , constraint PK_M_CorrectionRoundSettings primary key (CorrectionCode)
                ) ;";

                    // Step 3 creates the matching rounding-setting table for corrections in
                    // Correction.sqlite3, one row per CorrectionCode.
                    ExecuteSql(databaseName, createSql, 3);
                }
            }
        }

        /// <summary>
        /// Renames Unit to UnitFormula in two tables. Each block is guarded on the absence of
        /// UnitFormula, so a file that is already renamed is skipped.
        /// </summary>
        private void Upgrade38() {
            {
                var databaseName = "Yardstick.sqlite3"; //データベースファイル
                //UnitFormula列が存在しなかったらUnit列をリネームする
                if ((HasInterruption("Upgrade38") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 1)) || ExistColumn(databaseName, "M_Yardsticks", "UnitFormula") == ExistStatus.NotExist) {
                    // RENAME COLUMN keeps the column's data and declared type in place, so no copy
                    // through a temporary table is needed.
                    var createSql = $"ALTER TABLE M_Yardsticks RENAME COLUMN Unit TO UnitFormula;";
                    ExecuteSql(databaseName, createSql, 1);
                }
            }
            {
                var databaseName = "MachineOperation.sqlite3"; //データベースファイル
                //UnitFormula列が存在しなかったらUnit列をリネームする
                if ((HasInterruption("Upgrade38") && AlreadyUpdatedDatabaseInfList.Any(x => x.sequence == 2)) || ExistColumn(databaseName, "M_MachineOperations", "UnitFormula") == ExistStatus.NotExist) {
                    var createSql = $"ALTER TABLE M_MachineOperations RENAME COLUMN Unit TO UnitFormula;";
                    // Step 2 for MachineOperation.sqlite3, guarded independently of the Yardstick
                    // block.
                    ExecuteSql(databaseName, createSql, 2);
                }
            }
        }

        /// <summary>
        /// Anchored at both ends: "Upgrade38" matches with Version 38, while "UpgradeSample" and
        /// "Upgrade38a" do not match and are never collected.
        /// </summary>
        private static readonly Regex MethodNameRegex = new Regex(@"^Upgrade(?<Version>\d+)$", RegexOptions.Compiled);

        /// <summary>
        /// Result of ExistTable and ExistColumn. FileNotFound lets guards tell a missing database
        /// apart from a missing table or column.
        /// </summary>
        private enum ExistStatus { NotExist = 0, Exist = 1, FileNotFound = 2 }

        /// <summary>
        /// Pairs an upgrade's number with the delegate that runs it.
        /// </summary>
        private class UpgradeMethod {
            /// <summary>
            /// Parsed from the method name's digits. It appears in Execute's log messages and in
            /// the SQLiteUpgradeException message.
            /// </summary>
            public long Version { get; set; }

            /// <summary>
            /// Defaults to a no-op, so an instance whose Execute was never set can still be called
            /// without a null check.
            /// </summary>
            public Action Execute { get; set; } = () => { };
        }
    }
}
