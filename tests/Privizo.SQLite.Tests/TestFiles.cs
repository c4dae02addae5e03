/*
 * Gives every test a fresh folder tree and a way to build a master file: copy the named template,
 * run the caller's writes in one committed transaction, and return the full path.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.SqliteTemplates;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Privizo.SQLite.Tests
{
    /// <summary>
    /// The test folders named by the App.config (relative to the output folder) and master files
    /// made there as the updaters make them: template copy, then one transaction of DAO writes.
    /// </summary>
    internal static class TestFiles
    {
        public static void Reset()
        {
            // The relative folder names below resolve against the output folder only after this
            // call.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Pooled connections can keep files open, which would make deleting the folder fail on
            // those files.
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists("SQLiteTestData"))
            {
                Directory.Delete("SQLiteTestData", true);
            }

            Directory.CreateDirectory(SQLiteConfiguration.InitialDirectory);
            Directory.CreateDirectory(SQLiteConfiguration.InitialUserDirectory);
        }

        public static string CreateMaster(string relativePath, Action<SQLiteConnection, SQLiteTransaction> fill)
        {
            var path = Path.Combine(SQLiteConfiguration.InitialDirectory, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The template is chosen by file name alone, so the last part of the relative path
            // picks the schema. FileMode.Create overwrites any file already there.
            using (var input = new SqliteTemplateLoader().Load(Path.GetFileName(path)))
            using (var file = new FileStream(path, FileMode.Create))
            {
                input.CopyTo(file);
            }

            using (var connection = new SQLiteConnectionFactory().Create(path))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // If fill throws, Commit is skipped and disposing the transaction rolls back
                    // its writes.
                    fill(connection, transaction);
                    transaction.Commit();
                }
            }

            return path;
        }
    }
}
