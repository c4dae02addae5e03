/*
 * Store of the activated product keys (Entity Framework), in the user file ProductKey.sqlite.
 */
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBContexts.Bases;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBContexts
{
    public class ProductKeyDBContext : BaseDBContext
    {
        static ProductKeyDBContext()
        {
            Database.SetInitializer(new TablesInitializer<ProductKeyDBContext>());
        }

        /// <summary>
        /// The extension is .sqlite, unlike the .sqlite3 files of some other stores; a different
        /// name would open a different file.
        /// </summary>
        public ProductKeyDBContext() : base("ProductKey.sqlite")
        {
        }

        public DbSet<ProductKeyDBEntity> ProductKeys { get; set; }

        /// <summary>
        /// ProductKey is the key, so each key is stored once, with its license kind as an integer.
        /// </summary>
        protected override string CreateTablesSql =>
                "CREATE TABLE IF NOT EXISTS M_ProductKeys (ProductKey TEXT, LicenseKind INTEGER, PRIMARY KEY (ProductKey));";
    }
}
