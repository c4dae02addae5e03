/*
 * Runs each updater from start to finish against a local web API server that reads a MariaDB
 * master database. Tests seed rows by reflection through the MariaDB entity and DAO types (Seed),
 * build updaters by reflection (Create), run them (Update), and count the rows in the resulting
 * SQLite file that carry this run's values (MarkedRows). Run, Revision and Marker are random per
 * process, so rows left in the shared master database by earlier runs are not counted, and
 * duplicate-key errors are ignored so tests in one run can seed the same rows. Each test instance
 * writes into its own new temp root.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Tests;
using Privizo.WebApi;
using Privizo.WebClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Privizo.Updater.Tests
{
    /// <summary>
    /// Each updater as the client creates it (UpdaterConfiguration + WebClientFactory), against the
    /// web API stand-in reading the master database that the tests fill through the 010 DAOs.
    /// </summary>
    [Collection(WebApiServerFixture.Name)]
    public sealed class UpdaterJobTests
    {
        /// <summary>
        /// A four-digit suffix for the seeded codes; MarkedRows counts values ending with it.
        /// </summary>
        private static readonly string Run = new Random().Next(1000, 9999).ToString();
        /// <summary>
        /// Lies between 1000 and 30000, so it fits a short. It is used as the Revision key and,
        /// through Revision % 100 + 1, for other numeric columns: for example, 1234 gives 35.
        /// </summary>
        private static readonly short Revision = (short)new Random().Next(1000, 30000);
        /// <summary>
        /// Fills every text column that is not a key, so the marked rows can be found by content.
        /// </summary>
        private static readonly string Marker = "印" + Run;

        /// <summary>Values of the key columns, by the end of their names, longest first.</summary>
        private static readonly (string Suffix, object Value)[] Keys =
        {
            ("StandardCategoryCode", "S" + Run), ("OrdererCategoryCode", "O" + Run), ("UnitPriceDistrictCode", "D" + Run),
            ("LicenseDistrictCode", "L" + Run), ("CategoryCode", "C" + Run), ("OrdererCode", "R" + Run), ("ProductKey", "K" + Run),
            ("Revision", Revision), ("Month", "04"), ("Year", "2091"),
        };

        private readonly WebApiServerFixture server;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own empty
        /// directory.
        /// </summary>
        private readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public UpdaterJobTests(WebApiServerFixture server)
        {
            this.server = server;
        }

        private UpdaterConfiguration Configuration(WebClientFactory factory = null, bool isForceRemakeFile = false)
        {
            // With no factory given, a default WebClientFactory is used, which the failing-server
            // test replaces with one pointed at its own URL.
            return new UpdaterConfiguration { DatabaseRootDirectory = root, WebClientFactory = factory ?? new WebClientFactory(), IsForceRemakeFile = isForceRemakeFile };
        }

        /// <summary>
        /// Each row gives the updater's class name, the client route whose reply types are seeded,
        /// the expected number of marked rows, and link entities seeded in addition to the reply
        /// types.
        /// </summary>
        [SQLiteTheory]
        [InlineData("LicenseUpdater", "License/GetLicenseDistrict", 4, "LicenseToLicenseDistrict LicenseDistrictToOrderer OrdererToUnitPriceDistrict")]
        [InlineData("UnitPriceDistrictUpdater", "License/GetLicenseDistrict", 2, "LicenseToLicenseDistrict LicenseDistrictToOrderer OrdererToUnitPriceDistrict")]
        [InlineData("UnitPriceKindUpdater", "UnitPriceKind/GetUnitPriceKind", 10, "BasicUnitPriceCategory ExpenseKindCategory MachineLossCategory PriceTableOrdererCategory ReportCategory SiteClosingCorrectionOrdererCategory StackAreaOrdererCategory")]
        [InlineData("BasicUnitPriceUpdater", "BasicUnitPrice/GetBasicUnitPrice", 15, "")]
        [InlineData("BasicUnitPriceAggregateUpdater", "BasicUnitPrice/GetBasicUnitPriceAggregate", 2, "")]
        [InlineData("ConstructionPackageUpdater", "ConstructionPackage/GetConstructionPackage", 24, "")]
        [InlineData("ConstructionPackageCommonTableUpdater", "ConstructionPackage/GetConstructionPackageCommonTable", 3, "")]
        [InlineData("YardstickUpdater", "Yardstick/GetYardstick", 24, "")]
        [InlineData("YardstickStandardCategoryUpdater", "Yardstick/GetYardstickStandardCategory", 1, "")]
        [InlineData("YardstickCommonTableUpdater", "Yardstick/GetYardstickCommonTable", 3, "")]
        [InlineData("MachineOperationUpdater", "MachineOperation/GetMachineOperation", 22, "")]
        [InlineData("PriceTableUpdater", "PriceTable/GetPriceTable", 1, "")]
        [InlineData("MachineLossUpdater", "MachineLoss/GetMachineLoss", 3, "")]
        [InlineData("ExpenseKindUpdater", "ExpenseKind/GetExpenseKind", 12, "")]
        [InlineData("ExpenseKindAggregateUpdater", "ExpenseKindAggregate/GetExpenseKindAggregate", 3, "")]
        [InlineData("CorrectionUpdater", "Correction/GetCorrection", 7, "")]
        [InlineData("SiteClosingCorrectionUpdater", "SiteClosingCorrection/GetSiteClosingCorrection", 6, "")]
        [InlineData("StackAreaUpdater", "StackArea/GetStackArea", 2, "")]
        [InlineData("ReportUpdater", "Report/GetReport", 3, "")]
        [InlineData("RoundSettingUpdater", "RoundSetting/GetRoundSetting", 3, "")]
        [InlineData("PDFUpdater", "PDF/GetPDF", 2, "")]
        [InlineData("NotificationUpdater", "Notification/GetNotifications", 1, "NotificationToLicense")]
        [InlineData("MasterUpdater", "Master/GetMaster", 1, "")]
        [InlineData("VersionUpdater", "Version/GetVersion", 1, "")]
        public async Task AnUpdaterRunWritesTheRowsTheMasterDatabaseHolds(string updater, string route, int rows, string links)
        {
            using (var connection = server.OpenMasterDatabase())
            {
                // Seeds one row for every entity found in the route's reply type, nested ones
                // included, plus the listed links.
                foreach (var type in ReplyEntities(route).Concat(links.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
                {
                    Seed(connection, type);
                }
            }

            var path = await Update(Create(updater, Configuration()));

            // Counts the rows in the written file that hold a run key or the marker, and compares
            // them with the count the InlineData row expects.
            Assert.Equal(rows, MarkedRows(path));
        }

        [SQLiteFact]
        public async Task ASecondRunSkipsAnInsertOnlyFileUnlessForcedAndRebuildsARemakeFileOne()
        {
            // MachineLoss stands for the file that is only inserted into and Master for the one
            // rebuilt, as the test name says.
            var insertOnly = Create("MachineLossUpdater", Configuration());
            var remake = Create("MasterUpdater", Configuration());
            using (var connection = server.OpenMasterDatabase())
            {
                // The first batch carries marker "a" and the second marker "b", so rows from each
                // run can be counted apart.
                Seed(connection, "MachineLoss", "a" + Run);
                Seed(connection, "Unit", "a" + Run);
                var insertOnlyPath = await Update(insertOnly);
                var remakePath = await Update(remake);
                Seed(connection, "MachineLoss", "b" + Run);
                Seed(connection, "Unit", "b" + Run);

                await Update(insertOnly);
                await Update(remake);

                // The insert-only file already existed, so the second run wrote none of the "b"
                // rows.
                Assert.Equal(0, MarkedRows(insertOnlyPath, "b" + Run));
                Assert.Equal(1, MarkedRows(remakePath, "a" + Run));
                // The rebuilt file holds both batches because the master database still holds
                // both.
                Assert.Equal(1, MarkedRows(remakePath, "b" + Run));
                // A successful rebuild leaves no _BK backup behind.
                Assert.False(File.Exists(remakePath.Replace(".sqlite3", "_BK.sqlite3")));

                // The old-data download forces the rebuild of an InsertOnly file.
                await Update(Create("MachineLossUpdater", Configuration(isForceRemakeFile: true)));
                // Forcing the rebuild makes the same updater pick up the "b" row.
                Assert.Equal(1, MarkedRows(insertOnlyPath, "b" + Run));
            }
        }

        [SQLiteFact]
        public async Task ARebuildWhoseCommitFailsKeepsTheBackupOfTheOldFile()
        {
            var path = Path.Combine(root, DBFilePath.GetMaster());
            // Plain text instead of a database, so the backup can be recognised by its content
            // afterwards.
            File.WriteAllText(path, Marker);
            var updater = new ReadDuringRebuildUpdater(Configuration());
            try
            {
                // The commit cannot write while Reader holds its lock, so the update fails with
                // SQLiteException.
                await Assert.ThrowsAsync<SQLiteException>(() => updater.Update(CancellationToken.None));
            }
            finally
            {
                // Disposing in finally releases the reader's lock and file handle even when the
                // assertion fails.
                updater.Reader?.Dispose();
            }

            // The old file's content survives in the backup after the failed commit.
            Assert.Equal(Marker, File.ReadAllText(path.Replace(".sqlite3", "_BK.sqlite3")));
        }

        /// <summary>A rebuild of the master file that another connection reads until the commit, which then finds the file locked.</summary>
        private sealed class ReadDuringRebuildUpdater : UpdaterBase
        {
            /// <summary>
            /// Public so the test can dispose it after the update.
            /// </summary>
            public SQLiteConnection Reader;

            public ReadDuringRebuildUpdater(UpdaterConfiguration config) : base(config) { }

            protected override string RelativeDatabasePath => DBFilePath.GetMaster();

            protected override UpdateMode Mode => UpdateMode.RemakeFile;

            protected override Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
            {
                // Shortens how long commands on this connection wait for a lock, so the commit
                // fails quickly instead of waiting out the default.
                connection.DefaultTimeout = 1;
                // The uncommitted insert gives the commit something to write.
                new SQLiteCommand("INSERT INTO M_Units VALUES ('m', 1)", connection, transaction).ExecuteNonQuery();
                Reader = new SQLiteConnection("Data Source=" + connection.FileName);
                Reader.Open();
                // The reader is stepped once and never disposed, which keeps a read open on the
                // file until the test disposes the connection.
                new SQLiteCommand("SELECT name FROM sqlite_master", Reader).ExecuteReader().Read();
                return Task.CompletedTask;
            }
        }

        [SQLiteFact]
        public async Task TheUnitPriceYearsToDownloadOfTheAutoDownloadDistrictsAreWritten()
        {
            using (var connection = server.OpenMasterDatabase())
            {
                // Seeds the whole chain from license through district, orderer and unit-price
                // district to the unit-price years, so the district chosen below reaches a
                // unit-price district.
                foreach (var entity in new[] { "LicenseToLicenseDistrict", "LicenseDistrict", "LicenseDistrictToOrderer", "Orderer", "OrdererToUnitPriceDistrict", "UnitPriceDistrict", "UnitPriceYears" })
                {
                    Seed(connection, entity);
                }
            }
            Directory.CreateDirectory(SQLiteConfiguration.InitialUserDirectory);
            // Deleting the settings file makes the table created next start empty.
            File.Delete(AutoDownloadSettingDBFile.DatabaseFilePath);
            using (var settings = new AutoDownloadSettingDBLibrary())
            {
                settings.CreateTable();
                // Only a license district is set for auto download, with no orderers or unit-price
                // districts.
                settings.DeleteInsert(new[] { new AutoDownloadSettingLicenseDistrictDBEntity { LicenseDistrictCode = (string)Key("LicenseDistrictCode"), LicenseDistrictName = Marker } },
                    new AutoDownloadSettingOrdererDBEntity[0], new AutoDownloadSettingUnitPriceDistrictDBEntity[0]);
            }
            var configuration = Configuration();
            // This updater writes under the configured initial directory rather than the temp
            // root.
            configuration.DatabaseRootDirectory = SQLiteConfiguration.InitialDirectory;

            var path = await Update(new UnitPriceYearsUpdater(configuration, (string)Key("ProductKey")));

            Assert.Equal(1, MarkedRows(path));
            using (var settings = new AutoDownloadSettingDBLibrary())
            {
                // After the run, the settings hold the unit-price district reached from the chosen
                // license district through the seeded chain.
                Assert.Contains(settings.SelectAllUnitPriceDistricts(), d => d.UnitPriceDistrictCode == (string)Key("UnitPriceDistrictCode"));
            }
        }

        [SQLiteFact]
        public async Task AServerErrorIsRetriedThenRolledBackAndTheHalfWrittenFileRemoved()
        {
            // A wrong password makes every database call the server makes fail.
            var broken = new MySqlConnectionStringBuilder(server.ConnectionString) { Password = "wrong" };
            using (var failing = new WebApiServer(FreePort(), broken.ConnectionString, root))
            {
                failing.Start();
                // The client is aimed at the failing server's root URL instead of the shared one.
                var updater = Create("MachineLossUpdater", Configuration(new WebClientFactory(failing.RootUrl)));
                var started = DateTime.Now;

                await Assert.ThrowsAsync<ApiRequestException>(() => updater.Update(CancellationToken.None));

                // The call failing only after at least 50 seconds shows that the request was
                // retried before the error was raised.
                Assert.True(DateTime.Now - started >= TimeSpan.FromSeconds(50));
                // No SQLite file may remain under the test's root, so the partly written file was
                // deleted.
                Assert.Empty(Directory.GetFiles(root, "*.sqlite3", SearchOption.AllDirectories));
            }
        }

        private async Task<string> Update(UpdaterBase updater)
        {
            await updater.Update(CancellationToken.None);
            // RelativeDatabasePath and config are not public, so they are read by reflection. If
            // either is renamed, the lookup returns null and this throws.
            var path = (string)typeof(UpdaterBase).GetProperty("RelativeDatabasePath", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(updater);
            var configuration = (UpdaterConfiguration)typeof(UpdaterBase).GetField("config", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(updater);
            return Path.Combine(configuration.DatabaseRootDirectory, path);
        }

        /// <summary>Builds an updater with the test's keys for the constructor parameters of the same names.</summary>
        private static UpdaterBase Create(string updater, UpdaterConfiguration configuration)
        {
            // Looks up the class by name in Privizo.Updater; Single throws unless the class has
            // exactly one public constructor.
            var constructor = typeof(UpdaterBase).Assembly.GetType("Privizo.Updater." + updater).GetConstructors().Single();
            // The first parameter receives the configuration. fileName receives the marker, and
            // every other parameter gets a key chosen by its name. Replace is case-sensitive, so
            // "districtCode" becomes "unitPriceDistrictCode" while "licenseDistrictCode" is left
            // as it is.
            var arguments = constructor.GetParameters().Skip(1)
                .Select(p => p.Name == "fileName" ? Marker : Key(p.Name.Replace("district", "unitPriceDistrict")))
                .Prepend(configuration).ToArray();
            return (UpdaterBase)constructor.Invoke(arguments);
        }

        private static object Key(string name)
        {
            // Returns the first suffix match, ignoring case, so the order of Keys decides ties:
            // "ordererCategoryCode" gets the orderer value, not the one for "CategoryCode". A name
            // with no match throws.
            return Keys.First(k => name.EndsWith(k.Suffix, StringComparison.OrdinalIgnoreCase)).Value;
        }

        /// <summary>The master tables (by entity name) behind the reply of a route, nested replies included.</summary>
        private static IEnumerable<string> ReplyEntities(string route)
        {
            var parts = route.Split('/');
            // For "BasicUnitPrice/GetBasicUnitPrice" this finds
            // BasicUnitPriceConnection.GetBasicUnitPrice and takes the first generic argument of
            // its return type.
            var reply = typeof(ConnectionBase).Assembly.GetType("Privizo.WebClient." + parts[0] + "Connection").GetMethod(parts[1]).ReturnType.GetGenericArguments()[0];
            // Drops the "Entity" ending: a type named XEntity yields "X". Distinct removes types
            // reached along several paths.
            return Entities(reply).Select(t => t.Name.Substring(0, t.Name.Length - "Entity".Length)).Distinct();
        }

        private static IEnumerable<Type> Entities(Type type)
        {
            // A generic collection is replaced by its element type.
            if (type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type))
            {
                return Entities(type.GetGenericArguments()[0]);
            }
            // Value types and strings contribute no entities.
            if (!type.IsClass || type == typeof(string))
            {
                return Enumerable.Empty<Type>();
            }
            var nested = type.GetProperties().SelectMany(p => Entities(p.PropertyType));
            // Types ending in ResultEntity are only wrappers; their nested types are kept and the
            // wrapper itself is left out.
            return type.Name.EndsWith("ResultEntity") ? nested : nested.Prepend(type);
        }

        /// <summary>
        /// Inserts one row, through the 010 DAO where it inserts one entity: key columns take the
        /// test's keys, other text columns the marker.
        /// </summary>
        private static void Seed(MySqlConnection connection, string entity, string marker = null)
        {
            var mariaDB = typeof(BaseDao).Assembly;
            var dbType = mariaDB.GetType("Privizo.MariaDB.DBEntities." + entity + "DBEntity");
            var row = Activator.CreateInstance(dbType);
            foreach (var property in dbType.GetProperties().Where(p => p.CanWrite))
            {
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // Matches the suffix with case and also requires the key's value type to equal the
                // property type, so a string property ending in "Revision" does not get the short.
                // With no match the default tuple has a null Suffix.
                var key = Keys.FirstOrDefault(k => property.Name.EndsWith(k.Suffix) && k.Value.GetType() == type);
                property.SetValue(row,
                    key.Suffix != null ? key.Value
                    : type == typeof(string) ? marker ?? Marker
                    : type == typeof(bool) ? true
                    : type == typeof(DateTime) ? new DateTime(2024, 4, 1)
                    : type.IsEnum ? Enum.GetValues(type).GetValue(0)
                    : Convert.ChangeType(Revision % 100 + 1, type));
            }
            var dao = mariaDB.GetType("Privizo.MariaDB.Dao." + entity + "Dao");
            // Insert is preferred and InsertOnDuplicateKeyUpdate tried next. Both are null when no
            // DAO class exists, which leads to the generic insert below.
            var insert = dao?.GetMethod("Insert", new[] { dbType }) ?? dao?.GetMethod("InsertOnDuplicateKeyUpdate", new[] { dbType });
            try
            {
                if (insert != null)
                {
                    // DAO types are constructed with the open connection.
                    insert.Invoke(Activator.CreateInstance(dao, connection), new[] { row });
                    return;
                }
                var columns = dbType.GetProperties().Select(p => p.Name).ToList();
                // Picks the table whose columns are exactly the entity's property names. First
                // throws if no table fits.
                var table = connection.Query<(string Table, string Column)>("SELECT TABLE_NAME, COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE()")
                    .GroupBy(c => c.Table).First(t => t.Count() == columns.Count && t.All(c => columns.Contains(c.Column))).Key;
                // Dapper binds each @column parameter to the property of the same name on row.
                connection.Execute("INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c)) + ")", row);
            }
            catch (Exception e) when ((e.InnerException ?? e) is MySqlException m && m.Number == 1062)
            {
                // Seeded already by another test of this run.
            }
        }

        /// <summary>The rows of the SQLite file that hold the marker, or by default the marker or a key of this run, in some column.</summary>
        private static int MarkedRows(string path, string marker = null)
        {
            // By default these are the key values ending in Run, the marker, and the revision. The
            // revision is cast to long because SQLite returns integers as Int64 and Contains
            // compares with Equals, so a short would never match.
            var marks = marker != null ? new object[] { marker } : Keys.Select(k => k.Value).Where(v => v.ToString().EndsWith(Run)).Append(Marker).Append((long)Revision).ToArray();
            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                var tables = new List<string>();
                // All table names are read and the reader is closed before the tables are queried
                // one by one.
                using (var command = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table'", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        tables.Add(reader.GetString(0));
                    }
                }
                var count = 0;
                foreach (var table in tables)
                {
                    // Quoting keeps table names with unusual characters valid in the SELECT.
                    using (var command = new SQLiteCommand("SELECT * FROM \"" + table + "\"", connection))
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A row counts once, however many of its columns match.
                            count += Enumerable.Range(0, reader.FieldCount).Any(i => marks.Contains(reader.GetValue(i))) ? 1 : 0;
                        }
                    }
                }
                return count;
            }
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the OS pick a free port, and stopping the listener releases
            // it for the server to bind.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
