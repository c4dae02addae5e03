/*
 * Base of the user stores: a context over one SQLite file under SQLite:InitialUserDirectory (with
 * the drive GUID as password when passwords are used). Entity Framework does not create SQLite
 * tables, so each store gives its CREATE TABLE IF NOT EXISTS text, which its initializer runs.
 */
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Privizo.Client.Hardware;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.CodeFirst.DBContexts.Bases
{
    public abstract class BaseDBContext : DbContext
    {
        protected BaseDBContext(string fileName) : base(CreateConnection(fileName), true)
        {
        }

        /// <summary>
        /// The tables of this store, as CREATE TABLE IF NOT EXISTS statements.
        /// </summary>
        protected abstract string CreateTablesSql { get; }

        public int ExecuteSql(string sql)
        {
            return this.Database.ExecuteSqlCommand(sql);
        }

        public bool IsExistTable(string table)
        {
            return this.Database.SqlQuery<long>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @p0", table).Single() > 0;
        }

        public void Vacuum()
        {
            this.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");
        }

        protected void CreateTables()
        {
            this.ExecuteSql(this.CreateTablesSql);
        }

        private static SQLiteConnection CreateConnection(string fileName)
        {
            Directory.CreateDirectory(SQLiteConfiguration.InitialUserDirectory);
            var builder = new SQLiteConnectionStringBuilder { DataSource = Path.Combine(SQLiteConfiguration.InitialUserDirectory, fileName) };
            if (SQLiteConfiguration.UsePassword)
            {
                builder.Password = HardDiskDrive.DriveGUID;
            }

            return new SQLiteConnection(builder.ToString());
        }

        /// <summary>
        /// Creates the store's missing tables when the context is first used.
        /// </summary>
        protected sealed class TablesInitializer<TContext> : IDatabaseInitializer<TContext> where TContext : BaseDBContext
        {
            public void InitializeDatabase(TContext context)
            {
                context.CreateTables();
            }
        }
    }
}
