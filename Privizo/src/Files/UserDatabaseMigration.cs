/*
 * Brings the user's local SQLite files up to date at startup in two separate passes.
 * UpdatePassword runs only when the configuration asks for passwords, and it encrypts a fixed list
 * of user files whose first probe fails with SQLite error code 26. Execute initializes the
 * OriginalPriceTableDbContext database and then runs every upgrade method that the constructor
 * found by reflection. Methods named Upgrade followed by digits take no arguments, and methods
 * named UpgradeOriginalPriceTable followed by digits receive the shared context. No applied
 * version is stored, so every upgrade runs on every start and must first check whether its change
 * is already present, usually with IsExistTable or IsExistColumn. Any failure is logged and
 * rethrown as InitializeException, and the remaining steps do not run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Practices.Unity;
using NLog;
using Privizo.Pages.Start.ViewModel;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBContexts.Bases;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBLibraries;

namespace Privizo.Files
{
    /// <summary>
    ///     UserDB更新制御
    /// </summary>
    public class UserDatabaseMigration
    {
        /// <summary>
        ///     OriginalPriceTable以外データベース更新処理メソッド名
        /// </summary>
        private readonly UpgradeMethod[] upgrades;

        /// <summary>
        ///     OriginalPriceTable用データベース更新処理メソッド名群
        /// </summary>
        private readonly UpgradeMethod<OriginalPriceTableDbContext>[] originalPriceTableUpgrades;

        /// <summary>
        /// Anchored at both ends and requiring digits straight after Upgrade, so UpgradeSample and
        /// UpgradeDbContextSample never match, and a name like UpgradeOriginalPriceTable3 falls
        /// only to the second pattern; the two sets never overlap.
        /// </summary>
        private static readonly Regex MethodNameRegex = new Regex(@"^Upgrade(?<Version>\d+)$", RegexOptions.Compiled);
        /// <summary>
        /// Collects methods that take the OriginalPriceTableDbContext as their one argument
        /// (UpgradeOriginalPriceTable1).
        /// </summary>
        private static readonly Regex OriginalPriceTableMethodNameRegex = new Regex(@"^UpgradeOriginalPriceTable(?<Version>\d+)$", RegexOptions.Compiled);

        /// <summary>コンストラクタ</summary>
        public UserDatabaseMigration()
        {
            // Scans private instance methods (inherited members such as Finalize never match) and
            // wraps each match in a closure that invokes it on this instance; Version is the
            // parsed digit run, so Upgrade021 and Upgrade21 both give 21. The array is sorted by
            // Version so Execute runs it in ascending order, and Version also feeds log and error text.
            upgrades =
                GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Select(m => new { m, match = MethodNameRegex.Match(m.Name) })
                    .Where(a => a.match.Success)
                    .Select(a => new UpgradeMethod
                    {
                        Execute = () => { a.m.Invoke(this, null); },
                        Version = long.Parse(a.match.Groups["Version"].Value)
                    })
                    .OrderBy(u => u.Version)
                    .ToArray();
            // Same scan for the context-taking pattern; Invoke passes the context as the only
            // argument, so a matching method with any other parameter list fails only when Execute
            // calls it.
            originalPriceTableUpgrades =
                GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Select(m => new { m, match = OriginalPriceTableMethodNameRegex.Match(m.Name) })
                    .Where(a => a.match.Success)
                    .Select(a => new UpgradeMethod<OriginalPriceTableDbContext>
                    {
                        Execute = x => { a.m.Invoke(this, new[] { x }); },
                        Version = long.Parse(a.match.Groups["Version"].Value)
                    })
                    .ToArray();
        }

        /// <summary>ロガー</summary>
        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary>
        ///     パスワード使用時、ユーザーデータベースを暗号化する
        /// </summary>
        public void UpdatePassword()
        {
            // With passwords turned off no file is opened or changed.
            if (!SQLiteConfiguration.UsePassword)
            {
                return;
            }
            // Only these six names under InitialUserDirectory are probed; the
            // OriginalBasicUnitPrice and OriginalMaterial files that the upgrades edit are not in
            // this list.
            var fileNames = new[]
            {
                "ProductKey.sqlite", // プロダクトキー
                "RecentFile.sqlite", //最近使ったファイルクラス
                "ExpenseKindLearning.sqlite3", // 科目並び順
                "PriceTableLearning.sqlite3", // 歩掛並び順
                "RecentStackHistory.sqlite3", //最近使った材料の検索の積上げ条件
                "Unit.sqlite3" //単位
            };
            // Files are handled one by one, and the first failure throws out of the loop, leaving
            // later files as they were.
            foreach (var fileName in fileNames)
            {
                ApplyPassword(fileName);
            }
        }

        /// <summary>
        ///     ユーザーデータベース暗号化
        /// </summary>
        /// <param name="fileName">対象ファイル</param>
        private void ApplyPassword(string fileName)
        {
            // Resolves against InitialUserDirectory, the same root that ExecuteSql and the
            // existence checks use.
            var fileFullPath = Path.Combine(SQLiteConfiguration.InitialUserDirectory, fileName);
            // A missing file is skipped silently, so a fresh install without these files passes.
            if (!File.Exists(fileFullPath))
            {
                return;
            }
            using (var db = new UniversalDBLibrary(fileFullPath))
            {
                // DB接続チェック
                var sql = "SELECT 0 FROM sqlite_master;";
                // Set only by the error-code-26 branch; it decides whether the second try block
                // runs.
                var isNotEncrypted = false; // 暗号くされてます？
                try
                {
                    // The query is needed because SQLite does not read the file until the first
                    // statement; success means the file needs no change, and the method returns
                    // below.
                    db.Query<int>(sql);
                    Logger.Info("暗号化状態確認 ファイル=" + fileName);
                }
                catch (System.Data.SQLite.SQLiteException e) when (e.ErrorCode == (int)System.Data.SQLite.SQLiteErrorCode.NotADb)
                {
                    // The exception filter lets only a SQLiteException with error code 26 reach
                    // this branch; every other error falls to the general handler below.
                    isNotEncrypted = true;
                }
                catch (Exception e)
                {
                    // Logged with the file name and rethrown as InitializeException with the
                    // original as inner exception.
                    Logger.Error(e, "UserDBオープン失敗 ファイル=" + fileName);
                    throw new InitializeException("ファイルを開けませんでした ファイル=" + fileName, e);
                }
                // Reached after a successful first probe; nothing is written to the file.
                if (!isNotEncrypted)
                {
                    return;
                }
                try
                {
                    // Applies the password through UniversalDBLibrary and repeats the same probe,
                    // so success is only logged after a read on the changed file works; a failure
                    // of either call becomes InitializeException.
                    db.SetDatabasePassword(true);
                    db.Query<int>(sql);
                    Logger.Info("暗号化成功 ファイル=" + fileName);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "UserDB暗号化失敗 ファイル=" + fileName);
                    throw new InitializeException("ファイルの暗号化に失敗しました ファイル=" + fileName, e);
                }
            }
        }

        /// <summary>
        ///     実行
        /// </summary>
        public void Execute()
        {
            // One context spans both loops; the reflected UpgradeOriginalPriceTable methods share
            // it, while the plain upgrades open their own connections and leave it unused until it
            // is disposed at the end.
            using (var DbContext = new OriginalPriceTableDbContext())
            {
                // With force set to false, Entity Framework runs the context's database
                // initializer only if it has not yet run for this context type in the process, and
                // here that happens before any upgrade receives the context.
                DbContext.Database.Initialize(false);

                // Context-based upgrades run before the plain ones; the first exception is logged
                // with its Version, wrapped in InitializeException, and skips everything after it.
                foreach (var upgrade in originalPriceTableUpgrades)
                {
                    try
                    {
                        upgrade.Execute(DbContext);
                        Logger.Info($"OriginalPriceTable更新成功 バージョン={upgrade.Version}");
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"OriginalPriceTable更新失敗 バージョン={upgrade.Version}");
                        throw new InitializeException($"OriginalPriceTableバージョン{upgrade.Version}へのアップグレードに失敗しました。", e);
                    }
                }

                // Each plain upgrade runs on every start because no applied version is recorded;
                // the method body decides whether there is work to do.
                foreach (var upgrade in upgrades)
                {
                    try
                    {
                        upgrade.Execute();
                        Logger.Info($"UserDB更新成功 バージョン={upgrade.Version}");
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"UserDB更新失敗 バージョン={upgrade.Version}");
                        throw new InitializeException($"ユーザーデータベースバージョン{upgrade.Version}へのアップグレードに失敗しました。", e);
                    }
                }
            }
        }

        /// <summary>
        ///     生SQL実行ユーティリティ
        /// </summary>
        /// <param name="useTransaction">トランザクション使用するかどうか</param>
        private void ExecuteSql(string databaseFileName, string sql, bool useTransaction = true)
        {
            // Unlike ApplyPassword, which skips a missing file, this method throws
            // ApplicationException before its try block, so only Execute's handler logs it.
            var fileName = Path.Combine(SQLiteConfiguration.InitialUserDirectory, databaseFileName);
            if (!File.Exists(fileName))
            {
                throw new ApplicationException("UserDB更新 SQL実行しようと思ったらDBなかった DB名=" + databaseFileName);
            }
            try
            {
                using (var db = new UniversalDBLibrary(fileName))
                {
                    try
                    {
                        // With a transaction, a multi-statement script such as a table rebuild
                        // applies completely or not at all; without one, each statement commits on
                        // its own. VACUUM must pass false because SQLite refuses to run VACUUM
                        // inside a transaction.
                        if (useTransaction)
                        {
                            db.BeginTransaction();
                            db.Execute(sql);
                            db.Commit();
                        }
                        else
                        {
                            db.Execute(sql);
                        }
                    }
                    catch
                    {
                        // Rolls back only when a transaction was begun; the bare throw keeps the
                        // original exception and stack for the outer handler.
                        if (useTransaction) db.RollBack();
                        throw;
                    }
                }
            }
            catch (Exception)
            {
                // Logs the file and the full SQL text and rethrows unchanged; failures while
                // opening or disposing the connection also pass through here.
                Logger.Error("UserDB更新 SQL実行したら例外出た ファイル=" + databaseFileName + " SQL=" + sql);
                throw;
            }
        }

        /// <summary>
        ///     テーブル存在チェックユーティリティ
        /// </summary>
        private bool IsExistTable(string databaseFileName, string tableName)
        {
            var fileName = Path.Combine(SQLiteConfiguration.InitialUserDirectory, databaseFileName);
            if (!File.Exists(fileName))
            {
                throw new ApplicationException("テーブル存在チェックしようと思ったらUserDBなかった DB名=" + Path.GetFileName(databaseFileName));
            }
            using (var db = new UniversalDBLibrary(fileName))
            {
                // Quotes in the table name are doubled so it stays a single SQL string literal; a
                // null name becomes an empty literal and yields false. Only rows of type 'table'
                // count, so an index or view with that name does not.
                var sql = "SELECT COUNT(*) FROM sqlite_master WHERE TYPE='table' AND name='" + tableName?.Replace("'", "''") + "';";
                // COUNT(*) always returns exactly one row, so First always has a value to read.
                return db.Query<int>(sql).First() > 0;
            }
        }

        /// <summary>
        ///     列存在チェックユーティリティ
        /// </summary>
        private bool IsExistColumn(string databaseFileName, string tableName, string columnName)
        {
            var fileName = Path.Combine(SQLiteConfiguration.InitialUserDirectory, databaseFileName);
            if (!File.Exists(fileName))
            {
                throw new ApplicationException("列存在チェックしようと思ったらUserDBなかった DB名=" + databaseFileName);
            }
            using (var db = new UniversalDBLibrary(fileName))
            {
                var sql = "PRAGMA table_info('" + tableName?.Replace("'", "''") + "');";
                // Column names compare case-insensitively, as SQLite treats identifiers;
                // columnName must be non-null because Equals is called on it.
                return db.Query<dynamic>(sql).Any(x => columnName.Equals(x.name, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        ///     更新処理サンプル。
        ///     パッケージ管理にて公開されない開発用。
        /// </summary>
        private void UpgradeSample()
        {
            // The name has no digits, so the constructor never collects this method; it shows the
            // pattern of checking the schema first, changing it through ExecuteSql, then running
            // VACUUM outside a transaction.
            var databaseFileName = "OriginalBasicUnitPrice.sqlite3";
            var tableName = "M_OriginalBasicUnitPrices";
            // The existence check is what makes repeated startups harmless, and CREATE TABLE IF
            // NOT EXISTS repeats that guard at the SQL level.
            if (!IsExistTable(databaseFileName, "M_TestTables"))
            {
                // テーブル新規作成例
                var sql = new StringBuilder();
                sql.AppendLine("CREATE TABLE IF NOT EXISTS M_TestTables (");
                sql.AppendLine(" TestColumnA TEXT NOT NULL,");
                sql.AppendLine(" TestColumnB TEXT NOT NULL,");
                sql.AppendLine(" TestColumnC TEXT,");
                sql.AppendLine(" TestColumnD REAL NOT NULL,");
                sql.AppendLine(" PRIMARY KEY(TestColumnA, TestColumnB)");
                sql.AppendLine(");");
                ExecuteSql(databaseFileName, sql.ToString());
                // VACUUM rewrites the file after the schema change and needs useTransaction false.
                ExecuteSql(databaseFileName, "VACUUM;", false);
            }
            if (!IsExistColumn(databaseFileName, tableName, "TestColumn1"))
            {
                // カラム追加例
                var sql = new StringBuilder();
                // The three ALTER statements share one ExecuteSql call and therefore one
                // transaction, so either all three columns are added or none; SQLite accepts ADD
                // COLUMN without a type. The guard checks only TestColumn1.
                sql.AppendLine("ALTER TABLE " + tableName + " ADD COLUMN TestColumn1;");
                sql.AppendLine("ALTER TABLE " + tableName + " ADD COLUMN TestColumn2;");
                sql.AppendLine("ALTER TABLE " + tableName + " ADD COLUMN TestColumn3;");
                ExecuteSql(databaseFileName, sql.ToString());
                ExecuteSql(databaseFileName, "VACUUM;", false);
            }
        }

        /// <summary>
        /// Sets BasicUnitPriceType to 16 wherever it is 1 or 2. There is no guard, but a repeat run
        /// changes only rows that still hold 1 or 2, so after the first run it finds nothing unless
        /// such rows appear again.
        /// </summary>
        private void Upgrade21()
        {
            var How = " UPDATE M_OriginalBasicUnitPriceOriginalCategories"
                      + " SET BasicUnitPriceType = 16"
                      + " Where BasicUnitPriceType = 1"
                      + " OR BasicUnitPriceType = 2";
            // ExecuteSql runs the update in a transaction and throws if the file is missing.
            ExecuteSql("OriginalBasicUnitPrice.sqlite3", How);
        }

        /// <summary>
        /// Rebuilds M_OriginalBasicUnitPrices so that UnitPrice is declared REAL, but only while
        /// its declared type is the exact string INTERGER; after the rebuild that check fails, so
        /// the change happens once.
        /// </summary>
        private void Upgrade22()
        {
            // This connection stays open while ExecuteSql opens a second connection on the same
            // file to run the rebuild.
            using (var db = new UniversalDBLibrary(Path.Combine(SQLiteConfiguration.InitialUserDirectory, "OriginalBasicUnitPrice.sqlite3")))
            {
                var sql = " PRAGMA table_info(M_OriginalBasicUnitPrices)";
                // Stays empty when no UnitPrice column exists, which skips the rebuild.
                var unitPriceType = string.Empty;
                foreach (dynamic info in db.Query<dynamic>(sql))
                {
                    IDictionary<string, object> infoDynamic = info;
                    if ((string)infoDynamic["name"] == "UnitPrice")
                    {
                        unitPriceType = (string)infoDynamic["type"];
                        break;
                    }
                }

                // The match is exact and case-sensitive: a declared type of INTERGER triggers the
                // rebuild, while REAL, INTEGER or an empty string do not.
                if (unitPriceType == "INTERGER")
                {
                    // SQLite cannot change a column's type in place, so the script renames the
                    // table, recreates it, copies rows with IFNULL turning nulls into '' for the
                    // NOT NULL columns, and drops the old copy; ExecuteSql runs all of it in one
                    // transaction.
                    var sqlStatement = @"
                                ALTER TABLE M_OriginalBasicUnitPrices RENAME TO M_OriginalBasicUnitPrices_temp;
                                CREATE TABLE M_OriginalBasicUnitPrices(
                                    BasicUnitPriceCode TEXT PRIMARY KEY,
                                    BasicUnitPriceDisplayCode TEXT NOT NULL,
                                    BasicUnitPriceName TEXT NOT NULL,
                                    BasicUnitPriceStandardName TEXT NOT NULL,
                                    Unit TEXT NOT NULL,
                                    UnitPrice REAL NOT NULL,
                                    BasicUnitPriceAggregateCategoryCode TEXT NOT NULL,
                                    UpdateDate TEXT NOT NULL,
                                    Remarks TEXT NOT NULL,
                                    DisplayOrder INTERGER NOT NULL );
                                INSERT INTO M_OriginalBasicUnitPrices(
                                    BasicUnitPriceCode,
                                    BasicUnitPriceDisplayCode,
                                    BasicUnitPriceName,
                                    BasicUnitPriceStandardName,
                                    Unit,
                                    UnitPrice,
                                    BasicUnitPriceAggregateCategoryCode,
                                    UpdateDate,
                                    Remarks,
                                    DisplayOrder )
                                    SELECT
                                        BasicUnitPriceCode,
                                        IFNULL(BasicUnitPriceDisplayCode, ''),
                                        IFNULL(BasicUnitPriceName, ''),
                                        IFNULL(BasicUnitPriceStandardName, ''),
                                        IFNULL(Unit, ''),
                                        IFNULL(UnitPrice, ''),
                                        IFNULL(BasicUnitPriceAggregateCategoryCode, ''),
                                        IFNULL(UpdateDate, ''),
                                        IFNULL(Remarks, ''),
                                        IFNULL(DisplayOrder, '')
                                    FROM M_OriginalBasicUnitPrices_temp;
                                DROP TABLE M_OriginalBasicUnitPrices_temp;";
                    ExecuteSql("OriginalBasicUnitPrice.sqlite3", sqlStatement);
                }
            }
        }

        /// <summary>
        /// Adds a NOT NULL BasicUnitPriceType column to M_OriginalMaterials and fills it from
        /// category codes, only while the column is missing; the rebuild and all per-row updates go
        /// out as one script, so they commit or roll back together.
        /// </summary>
        private void Upgrade23()
        {
            if (!IsExistColumn("OriginalMaterial.sqlite3", "M_OriginalMaterials", "BasicUnitPriceType"))
            {
                // Every copied row first gets BasicUnitPriceType 17, and UPDATEs appended below
                // overwrite it; nulls in key and NOT NULL text columns become '' and a null
                // DisplayOrder becomes '0'.
                var sql = @"
                        ALTER TABLE M_OriginalMaterials RENAME TO M_OriginalMaterials_temp;
                        CREATE TABLE M_OriginalMaterials(
                            PriceTableCode TEXT NOT NULL,
                            ConditionCode TEXT NOT NULL,
                            ConditionItemCode TEXT NOT NULL,
                            BasicUnitPriceCode TEXT NOT NULL,
                            BasicUnitPriceDisplayCode TEXT,
                            BasicUnitPriceDisplaySubCode TEXT,
                            BasicUnitPriceName TEXT,
                            BasicUnitPriceStandardName TEXT,
                            Unit TEXT NOT NULL,
                            UnitPrice TEXT NOT NULL,
                            BasicUnitPriceAggregateCategoryCode TEXT NOT NULL,
                            BasicUnitPriceType INTEGER NOT NULL,
                            UpdateDate TEXT NOT NULL,
                            Remarks TEXT ,
                            DisplayOrder INTEGER NOT NULL,
                            PRIMARY KEY(PriceTableCode, ConditionCode, ConditionItemCode, BasicUnitPriceCode));
                        INSERT INTO M_OriginalMaterials(
                            PriceTableCode,
                            ConditionCode,
                            ConditionItemCode,
                            BasicUnitPriceCode,
                            BasicUnitPriceDisplayCode,
                            BasicUnitPriceDisplaySubCode,
                            BasicUnitPriceName ,
                            BasicUnitPriceStandardName ,
                            Unit ,
                            UnitPrice,
                            BasicUnitPriceAggregateCategoryCode,
                            BasicUnitPriceType,
                            UpdateDate,
                            Remarks,
                            DisplayOrder )
                            SELECT
                                IFNULL(MOMT.PriceTableCode, ''),
                                IFNULL(MOMT.ConditionCode, ''),
                                IFNULL(MOMT.ConditionItemCode, ''),
                                IFNULL(MOMT.BasicUnitPriceCode, ''),
                                MOMT.BasicUnitPriceDisplayCode,
                                MOMT.BasicUnitPriceDisplaySubCode,
                                MOMT.BasicUnitPriceName ,
                                MOMT.BasicUnitPriceStandardName ,
                                IFNULL(MOMT.Unit, ''),
                                IFNULL(MOMT.UnitPrice, ''),
                                IFNULL(MOMT.BasicUnitPriceAggregateCategoryCode, ''),
                                17,
                                IFNULL(MOMT.UpdateDate, ''),
                                MOMT.Remarks,
                                IFNULL(MOMT.DisplayOrder, '0')
                            FROM M_OriginalMaterials_temp MOMT;
                            DROP TABLE M_OriginalMaterials_temp;";

                // The type lookup runs on OriginalBasicUnitPrice.sqlite3 because that file holds
                // M_OriginalBasicUnitPriceOriginalCategories; the aggregate table is attached to
                // the same connection.
                using (var db = new UniversalDBLibrary(Path.Combine(SQLiteConfiguration.InitialUserDirectory, "OriginalBasicUnitPrice.sqlite3")))
                {
                    // Selects only columns the pre-upgrade table already has, because it runs on
                    // OriginalMaterial.sqlite3 below, before the rebuild script executes.
                    var originalConstructionPackageInfomationsSql = @"
                    SELECT
                        PriceTableCode,
                        ConditionCode,
                        ConditionItemCode,
                        BasicUnitPriceCode,
                        BasicUnitPriceAggregateCategoryCode
                    FROM
                        M_OriginalMaterials;";
                    // Taken from InitialDirectory, not the user directory; quotes are doubled
                    // because the path is embedded in the ATTACH string literal.
                    var basicUnitPriceAggregatePath = Path.Combine(SQLiteConfiguration.InitialDirectory, "BasicUnitPriceAggregate.sqlite3").Replace("'", "''");
                    // Attaches the aggregate database as BUPA and unions its category types with
                    // the user's own categories; UNION drops identical pairs but keeps a code that
                    // appears with two different types.
                    var originalBasicUnitPriceTypesSql =
                        $@"
                    ATTACH DATABASE '{basicUnitPriceAggregatePath}' AS BUPA;
                    SELECT
                        BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,
                        BasicUnitPriceType AS BasicUnitPriceType
                    FROM M_BasicUnitPriceAggregates
                    UNION
                    SELECT
                        BasicUnitPriceOriginalCategoryCode AS BasicUnitPriceAggregateCategoryCode,
                        BasicUnitPriceType AS BasicUnitPriceType
                    FROM M_OriginalBasicUnitPriceOriginalCategories;
                    DETACH BUPA";

                    // Both values are stored as strings from ToString, so the later lookup is a
                    // plain string comparison, and the type is pasted into the SQL as text.
                    var basicUnitPriceTypes = new List<(string, string)>();
                    foreach (dynamic info in db.Query<dynamic>(originalBasicUnitPriceTypesSql))
                    {
                        IDictionary<string, object> dict = info;
                        var BasicUnitPriceAggregateCategoryCode = dict["BasicUnitPriceAggregateCategoryCode"];
                        var BasicUnitPriceType = dict["BasicUnitPriceType"];
                        basicUnitPriceTypes.Add((BasicUnitPriceAggregateCategoryCode.ToString(), BasicUnitPriceType.ToString()));
                    }

                    // A second connection, to OriginalMaterial.sqlite3, reads the rows as they are
                    // before the upgrade; the SQL built from them later runs through ExecuteSql on
                    // the same file.
                    using (var originalPriceDb = new UniversalDBLibrary(Path.Combine(SQLiteConfiguration.InitialUserDirectory, "OriginalMaterial.sqlite3")))
                    {
                        var sqlStatements = new List<string>();
                        foreach (dynamic info in originalPriceDb.Query<dynamic>(originalConstructionPackageInfomationsSql))
                        {
                            IDictionary<string, object> dict = info;
                            // Key values have their quotes doubled because they are placed inside
                            // string literals in the UPDATE; the category code is left as is
                            // because it only feeds the lookup.
                            var priceTableCode = dict["PriceTableCode"].ToString().Replace("'", "''");
                            var conditionCode = dict["ConditionCode"].ToString().Replace("'", "''");
                            var conditionItemCode = dict["ConditionItemCode"].ToString().Replace("'", "''");
                            var basicUnitPriceCode = dict["BasicUnitPriceCode"].ToString().Replace("'", "''");
                            var basicUnitPriceAggregateCategoryCode = dict["BasicUnitPriceAggregateCategoryCode"].ToString();
                            // When no code matches, FirstOrDefault returns a default tuple whose
                            // Item2 is null, so the row gets no UPDATE and keeps 17; when a code
                            // has several types, the first in list order wins.
                            var basicUnitPriceType = basicUnitPriceTypes.FirstOrDefault(x => x.Item1 == basicUnitPriceAggregateCategoryCode).Item2;
                            if (basicUnitPriceType != null)
                            {
                                // For example, a row with category code C and a lookup pair (C, 5)
                                // yields SET BasicUnitPriceType = 5, limited by the WHERE clause
                                // to that row's four key values.
                                var sqlStatement = $@"
                            UPDATE M_OriginalMaterials 
                            SET BasicUnitPriceType = {basicUnitPriceType} 
                            WHERE PriceTableCode = '{priceTableCode}' 
                              AND ConditionCode = '{conditionCode}' 
                              AND ConditionItemCode = '{conditionItemCode}' 
                              AND BasicUnitPriceCode = '{basicUnitPriceCode}';";
                                sqlStatements.Add(sqlStatement);
                            }
                        }

                        // The rebuild script comes first, so the column exists when the UPDATEs
                        // run; the whole text goes to OriginalMaterial.sqlite3 in one transaction
                        // while both query connections are still open.
                        ExecuteSql("OriginalMaterial.sqlite3", sql + string.Join("", sqlStatements));
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds five tables in OriginalBasicUnitPrice.sqlite3 to add columns and NOT NULL
        /// rules. The guard checks only IsNotSiteClosingCorrectionTarget, so the other four tables
        /// are rebuilt only together with the first; one ExecuteSql transaction means a failure in
        /// any part leaves all five as they were.
        /// </summary>
        private void Upgrade24()
        {
            if (!IsExistColumn("OriginalBasicUnitPrice.sqlite3", "M_OriginalBasicUnitPrices", "IsNotSiteClosingCorrectionTarget"))
            {
                // Existing rows get IsNotSiteClosingCorrectionTarget '0'. Several columns,
                // including BasicUnitPriceName, Unit and UnitPrice, are copied without IFNULL into
                // NOT NULL columns, so a null in any of them fails the insert and rolls back the
                // whole upgrade.
                var sql = @"
                        ALTER TABLE M_OriginalBasicUnitPrices RENAME TO M_OriginalBasicUnitPrices_temp;
                        CREATE TABLE M_OriginalBasicUnitPrices(
                            BasicUnitPriceCode TEXT NOT NULL PRIMARY KEY,
                            BasicUnitPriceDisplayCode TEXT NOT NULL,
                            BasicUnitPriceName TEXT NOT NULL,
                            BasicUnitPriceStandardName TEXT NOT NULL,
                            Unit TEXT NOT NULL,
                            UnitPrice REAL NOT NULL,
                            BasicUnitPriceAggregateCategoryCode TEXT NOT NULL,
                            IsNotSiteClosingCorrectionTarget INTEGER NOT NULL,
                            UpdateDate TEXT NOT NULL,
                            Remarks TEXT NOT NULL,
                            DisplayOrder INTERGER NOT NULL );
                        INSERT INTO M_OriginalBasicUnitPrices(
                            BasicUnitPriceCode,
                            BasicUnitPriceDisplayCode,
                            BasicUnitPriceName,
                            BasicUnitPriceStandardName,
                            Unit,
                            UnitPrice,
                            BasicUnitPriceAggregateCategoryCode,
                            IsNotSiteClosingCorrectionTarget,
                            UpdateDate,
                            Remarks,
                            DisplayOrder )
                            SELECT
                                IFNULL(BasicUnitPriceCode, ''),
                                IFNULL(BasicUnitPriceDisplayCode, ''),
                                BasicUnitPriceName,
                                IFNULL(BasicUnitPriceStandardName, ''),
                                Unit,
                                UnitPrice,
                                BasicUnitPriceAggregateCategoryCode,
                                '0',
                                UpdateDate,
                                IFNULL(Remarks, ''),
                                DisplayOrder
                            FROM M_OriginalBasicUnitPrices_temp;
                            DROP TABLE M_OriginalBasicUnitPrices_temp;";

                // Every existing correction link gets CharacteristicCorrectionFlg '1'; null flags
                // default to '0' and null text to ''.
                sql += @"
                        ALTER TABLE C_BasicUnitPricesToCorrections RENAME TO C_BasicUnitPricesToCorrections_temp;
                        CREATE TABLE C_BasicUnitPricesToCorrections(
                            BasicUnitPriceCode TEXT NOT NULL, 
                            CorrectionCode TEXT NOT NULL, 
                            DefaultSetting INTERGER NOT NULL, 
                            DefaultSettingValue TEXT NOT NULL, 
                            DefaultInvalidSetting INTERGER NOT NULL, 
                            CharacteristicCorrectionFlg INTERGER NOT NULL,
                            PRIMARY KEY(BasicUnitPriceCode, CorrectionCode));
                        INSERT INTO C_BasicUnitPricesToCorrections(
                            BasicUnitPriceCode, 
                            CorrectionCode, 
                            DefaultSetting, 
                            DefaultSettingValue, 
                            DefaultInvalidSetting,
                            CharacteristicCorrectionFlg )
                            SELECT
                                IFNULL(BasicUnitPriceCode, ''),
                                IFNULL(CorrectionCode, ''),
                                IFNULL(DefaultSetting, '0'), 
                                IFNULL(DefaultSettingValue, ''), 
                                IFNULL(DefaultInvalidSetting, '0'),
                                '1'
                            FROM C_BasicUnitPricesToCorrections_temp;
                        DROP TABLE C_BasicUnitPricesToCorrections_temp;";

                // Adds NOT NULL and a composite primary key; null values are replaced, and two old
                // rows with the same key pair would fail the insert.
                sql += @"
                        ALTER TABLE C_BasicUnitPricesToExpenseKindAggregates RENAME TO C_BasicUnitPricesToExpenseKindAggregates_temp;
                        CREATE TABLE C_BasicUnitPricesToExpenseKindAggregates(
                            BasicUnitPriceCode TEXT NOT NULL, 
                            ExpenseKindAggregateCode TEXT NOT NULL, 
                            DefaultSetting INTERGER NOT NULL, 
                            PRIMARY KEY(BasicUnitPriceCode, ExpenseKindAggregateCode));
                        INSERT INTO C_BasicUnitPricesToExpenseKindAggregates(
                            BasicUnitPriceCode, 
                            ExpenseKindAggregateCode, 
                            DefaultSetting)
                            SELECT
                                IFNULL(BasicUnitPriceCode, ''),
                                IFNULL(ExpenseKindAggregateCode, ''),
                                IFNULL(DefaultSetting, '0')
                            FROM C_BasicUnitPricesToExpenseKindAggregates_temp;
                        DROP TABLE C_BasicUnitPricesToExpenseKindAggregates_temp;";
                // Node becomes the primary key, and null node fields become '0'; CategoryCode,
                // CategoryName and BasicUnitPriceCode stay nullable and are copied unchanged.
                sql += @"
                        ALTER TABLE M_OriginalBasicUnitPriceHierarchies RENAME TO M_OriginalBasicUnitPriceHierarchies_temp;
                        CREATE TABLE M_OriginalBasicUnitPriceHierarchies(
                            Node INTERGER NOT NULL PRIMARY KEY, 
                            ParentNode INTERGER NOT NULL,  
                            ElementType INTERGER NOT NULL, 
                            CategoryCode TEXT , 
                            CategoryName TEXT , 
                            BasicUnitPriceCode TEXT, 
                            DisplayOrder INTERGER NOT NULL );
                        INSERT INTO M_OriginalBasicUnitPriceHierarchies(
                            Node, 
                            ParentNode,  
                            ElementType, 
                            CategoryCode, 
                            CategoryName, 
                            BasicUnitPriceCode, 
                            DisplayOrder)
                            SELECT
                                IFNULL(Node, '0'),
                                IFNULL(ParentNode, '0'),
                                IFNULL(ElementType, '0'),
                                CategoryCode, 
                                CategoryName, 
                                BasicUnitPriceCode, 
                                IFNULL(DisplayOrder, '0')
                            FROM M_OriginalBasicUnitPriceHierarchies_temp;
                        DROP TABLE M_OriginalBasicUnitPriceHierarchies_temp;";

                // Category code becomes a NOT NULL primary key; a null type or display order
                // becomes '0' and a null name becomes ''.
                sql += @"
                        ALTER TABLE M_OriginalBasicUnitPriceOriginalCategories RENAME TO M_OriginalBasicUnitPriceOriginalCategories_temp;
                        CREATE TABLE M_OriginalBasicUnitPriceOriginalCategories(
                            BasicUnitPriceOriginalCategoryCode TEXT NOT NULL PRIMARY KEY, 
                            BasicUnitPriceOriginalCategoryName TEXT NOT NULL, 
                            BasicUnitPriceType INTERGER NOT NULL, 
                            DisplayOrder INTERGER NOT NULL );
                        INSERT INTO M_OriginalBasicUnitPriceOriginalCategories(
                            BasicUnitPriceOriginalCategoryCode, 
                            BasicUnitPriceOriginalCategoryName, 
                            BasicUnitPriceType, 
                            DisplayOrder )
                            SELECT
                                IFNULL(BasicUnitPriceOriginalCategoryCode, ''),
                                IFNULL(BasicUnitPriceOriginalCategoryName, ''),
                                IFNULL(BasicUnitPriceType, '0'), 
                                IFNULL(DisplayOrder, '0')
                            FROM M_OriginalBasicUnitPriceOriginalCategories_temp;
                        DROP TABLE M_OriginalBasicUnitPriceOriginalCategories_temp;";

                // All five rebuilds run as one script in one transaction.
                ExecuteSql("OriginalBasicUnitPrice.sqlite3", sql);
            }
        }

        /// <summary>
        /// Converts an original-price-table file of the old layout (OriginalPriceTableUpgrader1
        /// leaves a file of the new layout as it is).
        /// </summary>
        private void UpgradeOriginalPriceTable1(OriginalPriceTableDbContext dbContext)
        {
            new OriginalPriceTableUpgrader1().Upgrade(dbContext);
        }

        /// <summary>
        /// The name does not fit the UpgradeOriginalPriceTable pattern, so this method is never
        /// collected; it shows a context-based upgrade that returns early when the table is absent,
        /// saves an entity, then runs raw SQL in an explicit transaction.
        /// </summary>
        private void UpgradeDbContextSample(OriginalPriceTableDbContext dbContext)
        {
            if (!dbContext.IsExistTable("M_OriginalConstructionPackageStandardAreaBasicUnitPrices"))
            {
                return;
            }

            var item = new OriginalConstructionPackageContitutionRateItemDBEntity
            {
                PriceTableCode = "Test",
                ConstitutionItemKey = "K1",
                DisplayOrder = 1
            };
            dbContext.OriginalConstructionPackageContitutionRateItems.Add(item);
            // SaveChanges commits on its own, before the transaction below is opened, so a later
            // failure does not undo this row.
            dbContext.SaveChanges();

            // Both raw statements share one transaction; leaving the using block without Commit
            // rolls them back.
            using (var transaction = dbContext.Database.BeginTransaction())
            {
                dbContext.ExecuteSql(
                    @"ALTER TABLE M_OriginalConstructionPackageStandardAreaBasicUnitPrices RENAME TO M_OriginalConstructionPackageStandardAreaBasicUnitPrices_TMP;");

                var sql = @"CREATE TABLE M_OriginalPriceTableTests (PriceTableCode TEXT NOT NULL, ConstitutionSequence INTEGER NOT NULL, Remarks TEXT, PRIMARY KEY(PriceTableCode, ConstitutionSequence));";
                dbContext.ExecuteSql(sql);
                transaction.Commit();
            }
        }

        /// <summary>
        ///     更新処理
        /// </summary>
        private class UpgradeMethod
        {
            /// <summary>
            /// Invokes the method by reflection, so anything it throws reaches Execute wrapped in
            /// TargetInvocationException, which becomes the inner exception of the
            /// InitializeException.
            /// </summary>
            public Action Execute { get; set; }

            /// <summary>
            /// Parsed from the digits in the method name; used to order the upgrades and in log and error messages.
            /// </summary>
            public long Version { get; set; }
        }

        /// <summary>
        ///     DBContextを受け取る更新処理
        /// </summary>
        private class UpgradeMethod<T> where T : BaseDBContext
        {
            /// <summary>
            /// Receives the context that Execute created; the constraint admits any BaseDBContext,
            /// though only OriginalPriceTableDbContext is passed here.
            /// </summary>
            public Action<T> Execute { get; set; }

            /// <summary>
            /// Digits from the UpgradeOriginalPriceTable name, used only in messages.
            /// </summary>
            public long Version { get; set; }
        }
    }
}
