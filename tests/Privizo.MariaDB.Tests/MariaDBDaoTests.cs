/*
 * Runs the data access objects against a live MariaDB server, reached through the connection
 * string named MariaDB in the application configuration. Each test first deletes the rows under
 * its own keys so that reruns start from a known state, and most delete them again at the end.
 * Keys differ per test (INS, UPS, DUP, districts 99 and 98), so tests do not see one another's
 * rows. The tests cover plain and upsert inserts, duplicate key errors, a Shift_JIS CSV loaded
 * through LOAD DATA LOCAL INFILE, the order of revisions in version lists, and reading a
 * management user with its salt.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao;
using Xunit;

namespace Privizo.MariaDB.Tests
{
    /// <summary>The 010 DAOs against the MariaDB that .ci/mariadb starts, opened as the tool does through IConnectionFactory.</summary>
    public sealed class MariaDBDaoTests : IDisposable
    {
        /// <summary>
        /// Year, month and revision that key every row these tests write.
        /// </summary>
        private const string Year = "2099";
        private const string Month = "01";
        private const short Revision = 1;

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own connection, which Dispose
        /// closes.
        /// </summary>
        private readonly MySqlConnection connection;

        public MariaDBDaoTests()
        {
            IConnectionFactory factory = new ConnectionFactory(ConfigurationManager.ConnectionStrings["MariaDB"].ConnectionString);
            connection = (MySqlConnection)factory.OpenConnection();
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        /// <summary>
        /// Builds a row under the test revision; DisplayOrder is left unset.
        /// </summary>
        private static BasicUnitPriceDBEntity Price(string category, string code, string name)
        {
            return new BasicUnitPriceDBEntity
            {
                BasicUnitPriceYear = Year,
                BasicUnitPriceMonth = Month,
                BasicUnitPriceRevision = Revision,
                BasicUnitPriceCategoryCode = category,
                BasicUnitPriceCode = code,
                BasicUnitPriceDisplayCode = "D" + code,
                BasicUnitPriceName = name,
                BasicUnitPriceStandardName = "規格",
                BasicUnitPriceAggregateCategoryCode = "A1",
                Enabled = true,
                UpdateUserCode = 1,
                UpdateTimestamp = new DateTime(2024, 4, 1, 9, 30, 0),
            };
        }

        [Fact]
        public void InsertedRowsOfOneRevisionAreSelectedBackByTheirKeys()
        {
            var dao = new BasicUnitPriceDao(connection);
            // Clears rows left over from an earlier run.
            dao.Delete(Year, Month, Revision, "INS");
            dao.Insert(Price("INS", "P001", "生コンクリート"));
            dao.Insert(Price("INS", "P002", "鉄筋"));
            dao.Insert(Price("OTHER", "P003", "砂"));

            // Only category INS comes back; P003 under OTHER is excluded by the key.
            var rows = dao.Select(Year, Month, Revision, "INS").OrderBy(r => r.BasicUnitPriceCode).ToList();

            Assert.Equal(new[] { "P001", "P002" }, rows.Select(r => r.BasicUnitPriceCode));
            Assert.Equal(new[] { "生コンクリート", "鉄筋" }, rows.Select(r => r.BasicUnitPriceName));
            // DisplayOrder was never set, yet the rows come back as 1 and 2 in insertion order.
            Assert.Equal(new long[] { 1, 2 }, rows.Select(r => r.DisplayOrder));
            // The timestamp comes back exact to the second.
            Assert.Equal(new DateTime(2024, 4, 1, 9, 30, 0), rows[0].UpdateTimestamp);
            // The INS rows stay until the next run's opening delete.
            dao.Delete(Year, Month, Revision, "OTHER");
        }

        [Fact]
        public void UpsertUpdatesTheRowOfItsKeyAndDeleteEmptiesTheRevision()
        {
            var dao = new BasicUnitPriceDao(connection);
            dao.Delete(Year, Month, Revision, "UPS");
            dao.InsertOnDuplicateKeyUpdate(Price("UPS", "P001", "旧名称"));
            // Same key, so the second call updates the name rather than adding a row.
            dao.InsertOnDuplicateKeyUpdate(Price("UPS", "P001", "新名称"));

            var row = Assert.Single(dao.Select(Year, Month, Revision, "UPS"));
            Assert.Equal("新名称", row.BasicUnitPriceName);

            // Delete returns the number of rows removed, here the single upserted one.
            Assert.Equal(1, dao.Delete(Year, Month, Revision, "UPS"));
            Assert.Empty(dao.Select(Year, Month, Revision, "UPS"));
        }

        [Fact]
        public void DuplicateInsertGivesTheServersError()
        {
            var dao = new BasicUnitPriceDao(connection);
            dao.Delete(Year, Month, Revision, "DUP");
            dao.Insert(Price("DUP", "P001", "一"));

            var error = Assert.Throws<MySqlException>(() => dao.Insert(Price("DUP", "P001", "二")));

            // 1062 is the server's duplicate entry error number.
            Assert.Equal(1062, error.Number);
            dao.Delete(Year, Month, Revision, "DUP");
        }

        [Fact]
        public void ShiftJisCrLfCsvIsLoadedThroughLoadDataLocalInfile()
        {
            var path = Path.Combine(Path.GetTempPath(), "privizo-era-machine-loss-categories.csv");
            // Two quoted six-field records with CRLF ends; the empty quoted fields must arrive as
            // empty strings.
            var csv = "\"1\",\"01\",\"\",\"\",\"\",\"掘削機械\"\r\n\"2\",\"01\",\"02\",\"\",\"\",\"ブルドーザ\"\r\n";
            File.WriteAllBytes(path, Encoding.GetEncoding("shift_jis").GetBytes(csv));
            var dao = new LoadERAMachineLossCategoryDao(connection);
            dao.Delete(Year, Month, Revision, "99");

            // District 99 and user code 7 are given here rather than in the file, and they appear
            // in every loaded row.
            dao.LoadDataLocalInFile(Year, Month, Revision, "99", path, 7);

            // Dapper fills the value tuple by column position.
            var rows = connection.Query<(string Flag, string Code2, string Name, int User)>(
                "SELECT ERAHierarchyFlag, ERACategory2Code, ERACategoryName, UpdateUserCode FROM M_ERAMachineLossCategories"
                + " WHERE ERAMachineLossYear = @Year AND ERAMachineLossMonth = @Month AND ERAMachineLossRevision = @Revision"
                + " AND ERAMachineLossDistrictCode = '99' ORDER BY ERAHierarchyFlag",
                new { Year, Month, Revision }).ToList();
            Assert.Equal(new[] { ("1", "", "掘削機械", 7), ("2", "02", "ブルドーザ", 7) }, rows);
            dao.Delete(Year, Month, Revision, "99");
            File.Delete(path);
        }

        [Fact]
        public void AFailedImportLeavesNoWorkTableForTheNextImport()
        {
            var path = Path.Combine(Path.GetTempPath(), "privizo-era-machine-loss-categories-again.csv");
            File.WriteAllBytes(path, Encoding.GetEncoding("shift_jis").GetBytes("\"1\",\"01\",\"\",\"\",\"\",\"掘削機械\"\r\n"));
            var dao = new LoadERAMachineLossCategoryDao(connection);
            dao.Delete(Year, Month, Revision, "98");
            dao.LoadDataLocalInFile(Year, Month, Revision, "98", path, 7);

            // A second load of the same record hits the same keys and fails.
            var error = Assert.Throws<MySqlException>(() => dao.LoadDataLocalInFile(Year, Month, Revision, "98", path, 7));
            dao.Delete(Year, Month, Revision, "98");
            // This load must succeed after the failure, so nothing left by the failed call may
            // block it.
            dao.LoadDataLocalInFile(Year, Month, Revision, "98", path, 7);

            // The failure must be the duplicate key error and not some other fault.
            Assert.Equal(1062, error.Number);
            dao.Delete(Year, Month, Revision, "98");
            File.Delete(path);
        }

        [Fact]
        public void EraVersionListsShowRevisionTenBeforeNine()
        {
            var prices = new ERABasicUnitPriceYearsDao(connection);
            var losses = new ERAMachineLossYearsDao(connection);
            // Deleting before each insert keeps reruns from duplicating the version rows.
            foreach (var revision in new short[] { 9, 10 })
            {
                prices.Delete(Year, Month, revision);
                prices.Insert(new ERABasicUnitPriceYearsDBEntity { ERABasicUnitPriceYear = Year, ERABasicUnitPriceMonth = Month, ERABasicUnitPriceRevision = revision, Enabled = true });
                losses.Delete(Year, Month, revision);
                losses.Insert(new ERAMachineLossYearsDBEntity { ERAMachineLossYear = Year, ERAMachineLossMonth = Month, ERAMachineLossRevision = revision, Enabled = true });
            }

            // 10 comes before 9, so revisions are ordered as numbers, descending; as text, "9"
            // would sort after "10".
            Assert.Equal(new short[] { 10, 9 }, prices.Select().Where(r => r.ERABasicUnitPriceYear == Year && r.ERABasicUnitPriceMonth == Month).Select(r => r.ERABasicUnitPriceRevision));
            Assert.Equal(new short[] { 10, 9 }, losses.Select().Where(r => r.ERAMachineLossYear == Year && r.ERAMachineLossMonth == Month).Select(r => r.ERAMachineLossRevision));
        }

        [Fact]
        public void LoginReadsAnEnabledManagementUserAndItsSalt()
        {
            connection.Execute("DELETE FROM M_ManagementUsers WHERE ManagementUserCode IN (901, 902)");
            connection.Execute("DELETE FROM M_ManagementUserSalts WHERE ManagementUserCode = 901");
            // Positional VALUES: 901 is enabled (TRUE) and 902 is not (FALSE).
            connection.Execute(
                "INSERT INTO M_ManagementUsers VALUES (901, 'admin9', '管理者', 'HASH', 1, TRUE, 1, NOW()),"
                + " (902, 'retired9', '退職者', 'HASH2', 2, FALSE, 1, NOW())");
            // Only 901 gets a salt row, with 10000 iterations.
            connection.Execute("INSERT INTO M_ManagementUserSalts VALUES (901, 'SALT', 10000, TRUE, 1, NOW())");

            var user = new ManagementUserDao(connection).Select("admin9");
            var salt = new ManagementUserSaltDao(connection).Select(user.ManagementUserCode);

            Assert.Equal("HASH", user.HashedPassword);
            Assert.Equal(("SALT", 10000), (salt.Salt, salt.Iteration));
            // A disabled user is not returned, so a lookup of that login gives null.
            Assert.Null(new ManagementUserDao(connection).Select("retired9"));
        }
    }
}
