/*
 * Store of the learnt order of price-table conditions (Entity Framework), in the user file PriceTableLearning.sqlite3.
 */
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBContexts.Bases;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBContexts
{
    public class PriceTableLearningDbContext : BaseDBContext
    {
        /// <summary>
        /// Registers the table initializer before the first instance, as the other stores do.
        /// </summary>
        static PriceTableLearningDbContext()
        {
            Database.SetInitializer(new TablesInitializer<PriceTableLearningDbContext>());
        }

        public PriceTableLearningDbContext() : base("PriceTableLearning.sqlite3")
        {
        }

        /// <summary>
        /// Holds one learnt mode and one recommended mode per price table under each year, month,
        /// revision and category pair.
        /// </summary>
        public DbSet<PriceTableLearningModeDBEntity> PriceTableLearningModes { get; set; }

        public DbSet<PriceTableLearningConditionDBEntity> PriceTableLearningConditions { get; set; }

        /// <summary>
        /// Modes are keyed by year, month, revision, orderer and standard category and
        /// PriceTableCode. Conditions add ConditionCode and Node, so one mode row can own many
        /// condition rows. A condition row also keeps a basic unit price's code, names, unit, a
        /// NUMERIC unit price and a TEXT quantity.
        /// </summary>
        protected override string CreateTablesSql =>
                "CREATE TABLE IF NOT EXISTS M_PriceTableLearningModes (Year TEXT, Month TEXT, Revision INTEGER, OrdererCategoryCode TEXT, StandardCategoryCode TEXT, PriceTableCode TEXT, Mode INTEGER, RecommendMode INTEGER, UpdateDate TEXT, PRIMARY KEY (Year, Month, Revision, OrdererCategoryCode, StandardCategoryCode, PriceTableCode));" +
                "CREATE TABLE IF NOT EXISTS M_PriceTableLearningConditions (Year TEXT, Month TEXT, Revision INTEGER, OrdererCategoryCode TEXT, StandardCategoryCode TEXT, PriceTableCode TEXT, ConditionCode TEXT, Node INTEGER, TextInputValue TEXT, BasicUnitPriceCode TEXT, Name TEXT, StandardName TEXT, Unit TEXT, UnitPrice NUMERIC, Quantity TEXT, PRIMARY KEY (Year, Month, Revision, OrdererCategoryCode, StandardCategoryCode, PriceTableCode, ConditionCode, Node));";
    }
}
