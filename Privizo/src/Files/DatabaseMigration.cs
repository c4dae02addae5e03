/*
 * Runs the local SQLite database migrations in the configured initial directory, opening each
 * database file through UniversalDBLibrary and logging through the injected logger.
 */
using NLog;

using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBLibraries;
using Privizo.SQLiteMigrations;


namespace Privizo.Files
{
    public class DatabaseMigration
    {
        public DatabaseMigration() 
        {
             
        }

        /// <summary>
        /// Set by Unity property injection only when the instance is resolved through the
        /// container.
        /// </summary>
        [Microsoft.Practices.Unity.Dependency]
        public ILogger Logger { get; set; }

        public void Execute()
        {
            var migration = new SQLiteMigration(SQLiteConfiguration.InitialDirectory, filePath => new UniversalDBLibrary(filePath), Logger);
            migration.Execute();
        }
    }
}
