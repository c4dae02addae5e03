/*
 * Resets the stored data version in the version database under the SQLite initial directory, doing
 * nothing when that database file does not exist and logging any exception instead of throwing it.
 */
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using NLog;
using System;
using System.IO;

namespace Privizo.Pages.Start.ViewModel
{
    public class VersionResetModel
    {
        ILogger Logger { get; }

        public VersionResetModel(ILogger logger)
        {
            this.Logger = logger;
        }

        public void ResetVersion(string fileName)
        {
            try
            {
                var filePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetVersion());
                if (File.Exists(filePath))
                {
                    var versionDbLibrary = new VersionDBLibrary();
                    // The reset runs inside a transaction; if it throws, Commit is skipped and the
                    // error is only logged.
                    versionDbLibrary.BeginTransaction();

                    versionDbLibrary.ResetVersion(fileName);
                    versionDbLibrary.Commit();
                }
            }
            catch (Exception e)
            {
                this.Logger.Error(e);
            }
        }
    }
}
