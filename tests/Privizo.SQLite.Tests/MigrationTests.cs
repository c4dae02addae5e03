/*
 * Runs the SQLite migration over test master folders left in the states an older schema or an
 * interrupted run produces, then checks schema, data and the resume log. A resume log line holds
 * an upgrade name, a step number and a file path, written through the SQLiteMigrationLog logger.
 * The migration continues from the named step and deletes the log once it finishes. Files made
 * from the current templates count as already upgraded, so their bytes must stay untouched. An
 * unreadable file must surface as SQLiteUpgradeException.
 */
using System.IO;
using System.Linq;
using Dapper;
using NLog;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.SQLiteMigrations;
using Privizo.Tests;
using Xunit;

namespace Privizo.SQLite.Tests
{
    public class MigrationTests
    {
        /// <summary>
        /// This relative path resolves against the current directory, which TestFiles.Reset sets to
        /// the output folder, and the tests check the log's presence through it.
        /// </summary>
        private const string ResumeLog = @".\Logs\SQLiteMigrationLog.log";


        private static void Migrate()
        {
            // As the client's DatabaseMigration runs it.
            new SQLiteMigration(SQLiteConfiguration.InitialDirectory, path => new UniversalDBLibrary(path), LogManager.GetLogger("Test")).Execute();
        }

        /// <summary>
        /// The path is recomputed on each use. The relative form creates the file, and joined with
        /// InitialDirectory it reopens the file after the migration.
        /// </summary>
        private static string Yardstick => DBFilePath.GetYardstick("2024", "04", 1, "O", "S");

        [SQLiteFact]
        public void AnOldMasterFolderIsBroughtToTheCurrentSchemaAndAnInterruptedStepIsResumed()
        {
            TestFiles.Reset();
            // Clears a log left by an earlier test, so only the lines written here can steer the
            // resume.
            File.Delete(ResumeLog);
            TestFiles.CreateMaster(DBFilePath.GetVersion(), (c, t) => { });
            // Dropping the link table leaves this file in an older schema, and the assertion below
            // expects the migration to create the table again.
            TestFiles.CreateMaster(DBFilePath.GetUnitPriceKind("01", "2024", "04", 1), (c, t) => c.Execute("DROP TABLE C_UnitPriceKindsToReports", transaction: t));

            // Upgrade25 stopped after its first step on the yardstick file: the table is renamed
            // and the resume log names that step.
            var yardstick = TestFiles.CreateMaster(Yardstick, (c, t) =>
            {
                // Mimics the state after step 1: the old table is gone, and its row survives only
                // in the _TMP copy, which lacks the new column.
                c.Execute("DROP TABLE M_YardstickCorrectionConditions", transaction: t);
                c.Execute("CREATE TABLE M_YardstickCorrectionConditions_TMP (YardstickCode TEXT, CorrectionConditionSequence INTEGER, CorrectionTargetBasicUnitPriceCodeFormula TEXT, CorrectionCodeFormula TEXT, CorrectionValueFormula TEXT)", transaction: t);
                c.Execute("INSERT INTO M_YardstickCorrectionConditions_TMP VALUES ('Y1', 1, 'B', 'C', '2')", transaction: t);
            });
            // The line names Upgrade25, step 1 and the file path in the form the migration writes.
            // Flush puts it on disk before the existence check and before the run reads it.
            LogManager.GetLogger("SQLiteMigrationLog").Info($"Upgrade25 1 {yardstick}");
            LogManager.Flush();
            Assert.True(File.Exists(ResumeLog));

            Migrate();

            using (var library = new UniversalDBLibrary(new UnitPriceKindDBFile("01", "2024", "04", 1).DatabaseFilePath))
            {
                // One row in sqlite_master for the table name means the table exists again.
                Assert.Equal(1, library.Query<int>("SELECT COUNT(*) FROM sqlite_master WHERE name = 'C_UnitPriceKindsToReports'").Single());
            }

            using (var library = new UniversalDBLibrary(Path.Combine(SQLiteConfiguration.InitialDirectory, Yardstick)))
            {
                // The copied row keeps its values and gets 0 in
                // CorrectionTargetConstitutionSequence, a column the _TMP table never had. The
                // _TMP table itself is gone.
                var row = library.Query<(string, long, long, string)>("SELECT YardstickCode, CorrectionConditionSequence, CorrectionTargetConstitutionSequence, CorrectionValueFormula FROM M_YardstickCorrectionConditions").Single();
                Assert.Equal(("Y1", 1L, 0L, "2"), row);
                Assert.Equal(0, library.Query<int>("SELECT COUNT(*) FROM sqlite_master WHERE name = 'M_YardstickCorrectionConditions_TMP'").Single());
            }

            // A completed run deletes the resume log.
            Assert.False(File.Exists(ResumeLog));
        }

        [SQLiteFact]
        public void AResumeLeavesAFileThatAlreadyHadTheChangeAloneAndReadsAPathWithSpaces()
        {
            TestFiles.Reset();
            File.Delete(ResumeLog);
            TestFiles.CreateMaster(DBFilePath.GetVersion(), (c, t) => { });

            // Upgrade22 stopped after its step on the machine operation file; the yardstick file
            // already had the column, so no step was logged for it. An earlier line names a path
            // with spaces.
            TestFiles.CreateMaster(Yardstick, (c, t) => { });
            var machineOperation = TestFiles.CreateMaster(DBFilePath.GetMachineOperation("2024", "04", 1, "O", "S"), (c, t) => { });
            // This path holds spaces, so the resume reader must take everything after the step
            // number as the path rather than splitting on spaces.
            LogManager.GetLogger("SQLiteMigrationLog").Info(@"Upgrade21 1 C:\Program Files\Privizo\BasicUnitPrice.sqlite3");
            LogManager.GetLogger("SQLiteMigrationLog").Info($"Upgrade22 2 {machineOperation}");
            LogManager.Flush();

            Migrate();

            using (var library = new UniversalDBLibrary(Path.Combine(SQLiteConfiguration.InitialDirectory, Yardstick)))
            {
                // The template already has StatementYearMonth. Exactly one such column, with no
                // exception from Migrate, means the step was not applied again to this file.
                Assert.Equal(1, library.Query<int>("SELECT COUNT(*) FROM pragma_table_info('M_Yardsticks') WHERE name = 'StatementYearMonth'").Single());
            }
        }

        [SQLiteFact]
        public void FilesMadeFromTheSchemaScriptsNeedNoUpgradeAndAFailingStepGivesSQLiteUpgradeException()
        {
            TestFiles.Reset();
            File.Delete(ResumeLog);
            var relativePaths = new[]
            {
                DBFilePath.GetVersion(), DBFilePath.GetLicense(), DBFilePath.GetRoundSetting(), DBFilePath.GetCorrectionCode(),
                DBFilePath.GetUnitPriceKind("01", "2024", "04", 1), DBFilePath.GetBasicUnitPrice("2024", "04", 1, "01"),
                DBFilePath.GetCorrection("2024", "04", 1), DBFilePath.GetExpenseKind("2024", "04", 1, "01"),
                DBFilePath.GetSiteClosingCorrection("2024", "04", 1, "O"), Yardstick,
                DBFilePath.GetMachineOperation("2024", "04", 1, "O", "S"), DBFilePath.GetConstructionPackage("2024", "04", 1, "O", "S"),
            };
            foreach (var relativePath in relativePaths)
            {
                TestFiles.CreateMaster(relativePath, (c, t) => { });
            }

            // Raw bytes are kept, so any write by the migration, even one that leaves the schema
            // unchanged, would make the comparison fail.
            var before = relativePaths.Select(p => File.ReadAllBytes(Path.Combine(SQLiteConfiguration.InitialDirectory, p))).ToList();
            Migrate();
            Assert.False(File.Exists(ResumeLog));
            Assert.Equal(before, relativePaths.Select(p => File.ReadAllBytes(Path.Combine(SQLiteConfiguration.InitialDirectory, p))).ToList());

            // Overwriting one master with text leaves a file that cannot be read as a database,
            // and the migration must report this as SQLiteUpgradeException.
            File.WriteAllText(Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetBasicUnitPrice("2024", "04", 1, "01")), "not a database");
            Assert.Throws<SQLiteUpgradeException>(() => Migrate());
        }
    }
}
