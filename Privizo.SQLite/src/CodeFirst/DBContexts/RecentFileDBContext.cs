/*
 * Store of the recently used files (Entity Framework), in the user file RecentFile.sqlite.
 */
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBContexts.Bases;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBContexts
{
    public class RecentFileDBContext : BaseDBContext
    {
        /// <summary>
        /// Registers the table initializer before the first instance, so the table exists when
        /// first used.
        /// </summary>
        static RecentFileDBContext()
        {
            Database.SetInitializer(new TablesInitializer<RecentFileDBContext>());
        }

        public RecentFileDBContext() : base("RecentFile.sqlite")
        {
        }

        public DbSet<RecentFileDBEntity> RecentFiles { get; set; }

        /// <summary>
        /// FilePath is the key, so each path has one row. The two cost columns are text, not
        /// numbers.
        /// </summary>
        protected override string CreateTablesSql =>
                "CREATE TABLE IF NOT EXISTS M_RecentFiles (FilePath TEXT, ConstructionPrice TEXT, DirectConstructionCost TEXT, UpdateDate TEXT, PRIMARY KEY (FilePath));";
    }
}
