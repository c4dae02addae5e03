/*
 * Replaces the unit-price years in the license database with rows copied from a backup file, or
 * simply clears them. Update always deletes the current rows first. Then, unless the restore type
 * is DELETE, it looks for the backup file; if the file exists, it upserts every backup row and
 * deletes the file. The work runs on a thread-pool thread through Task.Run.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.Dao;
using Privizo.SQLite.Configurations;
using Privizo.Types;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class UnitPriceYearsRestorer : UpdaterBase
    {
        protected override string RelativeDatabasePath
        {
            get
            {
                return DBFilePath.GetLicense();
            }
        }

        private BackupRestoreType RestoreType { get; }

        protected override UpdaterBase.UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        // ===============================

        public UnitPriceYearsRestorer(UpdaterConfiguration config, BackupRestoreType backupRestoreType) : base(config)
        {
            RestoreType = backupRestoreType;
        }

        // ===============================

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            await Task.Run(() =>
            {
                UnitPriceYearsDao restored = new UnitPriceYearsDao(connection);

                // The table is cleared before anything else, so a DELETE request or a missing
                // backup file leaves it empty.
                restored.Delete();

                if (RestoreType != BackupRestoreType.DELETE)
                {
                    FileInfo file = new FileInfo(Path.Combine(config.DatabaseRootDirectory, DBFilePath.GetLicenseBackup()));

                    if (file.Exists)
                    {
                        using (var connection2 = new SQLiteConnectionFactory().Create(Path.Combine(config.DatabaseRootDirectory, DBFilePath.GetLicenseBackup())))
                        {
                            connection2.Open();

                            UnitPriceYearsDao backup = new UnitPriceYearsDao(connection2);

                            foreach (UnitPriceYearsDBEntity entity in backup.Select())
                            {
                                restored.Upsert(entity);
                            }

                            // The connection is closed before the file is deleted, because an open
                            // SQLite connection can keep the file locked on Windows.
                            connection2.Close();
                            connection2.Dispose();

                            // Removing the backup means a later restore finds no file and only
                            // clears the table.
                            file.Delete();
                        }
                    }
                }
            });
        }
    }
}
