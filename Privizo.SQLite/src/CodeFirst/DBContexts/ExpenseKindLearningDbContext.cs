/*
 * Store of the learnt order of expense-kind conditions (Entity Framework), in the user file ExpenseKindLearning.sqlite3.
 */
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBContexts.Bases;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBContexts
{
    public class ExpenseKindLearningDbContext : BaseDBContext
    {
        /// <summary>
        /// The static constructor runs once per process, before the first instance. This registers
        /// the table initializer before Entity Framework first initializes this context type.
        /// </summary>
        static ExpenseKindLearningDbContext()
        {
            Database.SetInitializer(new TablesInitializer<ExpenseKindLearningDbContext>());
        }

        /// <summary>
        /// The base constructor joins this name to the user directory and passes the connection
        /// with ownership, so the context disposes it along with itself.
        /// </summary>
        public ExpenseKindLearningDbContext() : base("ExpenseKindLearning.sqlite3")
        {
        }

        public DbSet<ExpenseKindLearningModeDBEntity> ExpenseKindLearningModes { get; set; }

        public DbSet<ExpenseKindLearningConditionDBEntity> ExpenseKindLearningConditions { get; set; }

        /// <summary>
        /// Both tables share the five-part expense-kind key; conditions add ConditionCode and Node,
        /// so one mode row can own many condition rows. Queries are built from the entity
        /// attributes, so the column names here must match them.
        /// </summary>
        protected override string CreateTablesSql =>
                "CREATE TABLE IF NOT EXISTS M_ExpenseKindLearningModes (ExpenseKindYear TEXT, ExpenseKindMonth TEXT, ExpenseKindRevision INTEGER, ExpenseKindCategoryCode TEXT, ExpenseKindCode TEXT, Mode INTEGER, RecommendMode INTEGER, UpdateDate TEXT, PRIMARY KEY (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode));" +
                "CREATE TABLE IF NOT EXISTS M_ExpenseKindLearningConditions (ExpenseKindYear TEXT, ExpenseKindMonth TEXT, ExpenseKindRevision INTEGER, ExpenseKindCategoryCode TEXT, ExpenseKindCode TEXT, ConditionCode TEXT, Node INTEGER, TextInputValue TEXT, PRIMARY KEY (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode, ConditionCode, Node));";
    }
}
