/*
 * Store of the user's own and recently used units (Entity Framework), in the user file Unit.sqlite3.
 */
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBContexts.Bases;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBContexts
{
    public class UnitDBContext : BaseDBContext
    {
        static UnitDBContext()
        {
            Database.SetInitializer(new TablesInitializer<UnitDBContext>());
        }

        public UnitDBContext() : base("Unit.sqlite3")
        {
        }

        /// <summary>
        /// The user's own units. Unit itself is the key, so each unit text appears only once.
        /// </summary>
        public DbSet<OriginalUnitDbEntity> Units { get; set; }

        /// <summary>
        /// Recently used units, in the same shape; a unit may appear both here and in Units.
        /// </summary>
        public DbSet<RecentUnitDbEntity> RecentUnits { get; set; }

        /// <summary>
        /// Two separate tables of identical shape, created together in one command.
        /// </summary>
        protected override string CreateTablesSql =>
                "CREATE TABLE IF NOT EXISTS M_OriginalUnits (Unit TEXT, DisplayOrder INTEGER, PRIMARY KEY (Unit));" +
                "CREATE TABLE IF NOT EXISTS M_RecentUnits (Unit TEXT, DisplayOrder INTEGER, PRIMARY KEY (Unit));";
    }
}
