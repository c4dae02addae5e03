using System;
using System.Data.SQLite;
using System.IO;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.SqliteTemplates;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Privizo.Tests
{
    /// <summary>
    /// The folders the App.config names, emptied before each test; SQLite files are written there
    /// with plain SQL.
    /// </summary>
    internal static class TestFolder
    {
        public static void Reset()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists("ClientTestData"))
            {
                Directory.Delete("ClientTestData", true);
            }
            Directory.CreateDirectory(SQLiteConfiguration.InitialDirectory);
            Directory.CreateDirectory(SQLiteConfiguration.InitialUserDirectory);
        }

        /// <summary>
        /// The user stores that price-table searches read, made as their first use in a run makes
        /// them (Entity Framework does that once per process, and Reset deletes them).
        /// </summary>
        public static void MakePriceTableStores()
        {
            foreach (var store in new System.Data.Entity.DbContext[] { new OriginalPriceTableDbContext(), new PriceTableLearningDbContext() })
            {
                using (store)
                {
                    store.Database.Initialize(true);
                }
            }
        }

        /// <summary>
        /// An empty master database at the path, copied from its template; returns the path.
        /// </summary>
        public static string Master(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var file = File.Create(path))
                new SqliteTemplateLoader().Load(path).CopyTo(file);
            return path;
        }

        public static void Execute(string path, string sql)
        {
            using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path }.ToString()))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public static object Scalar(string path, string sql)
        {
            using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path }.ToString()))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    return command.ExecuteScalar();
                }
            }
        }
    }
}
