/*
 * Records and looks up expense aggregation master versions, each a row of year, month and
 * revision. The class is constructed only with a connection and a caller's transaction. Select
 * returns the single matching version or null, and Upsert uses Update as an existence check before
 * inserting. All three statements run synchronously.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System;
    using System.Data.SQLite;
    using System.Linq;
    using System.Text;

    public sealed class ExpenseKindAggregateYearsDao : BaseDao
    {
        public ExpenseKindAggregateYearsDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public ExpenseKindAggregateYearsDBEntity Select(
            string expenseKindAggregateYear, string expenseKindAggregateMonth, short expenseKindAggregateRevision)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MEKAY.ExpenseKindAggregateYear AS ExpenseKindAggregateYear,");
            sb.Append(" MEKAY.ExpenseKindAggregateMonth AS ExpenseKindAggregateMonth,");
            sb.Append(" MEKAY.ExpenseKindAggregateRevision AS ExpenseKindAggregateRevision");
            sb.Append(" FROM M_ExpenseKindAggregateYears MEKAY");
            sb.Append(" WHERE MEKAY.ExpenseKindAggregateYear = @ExpenseKindAggregateYear");
            sb.Append(" AND MEKAY.ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            sb.Append(" AND MEKAY.ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");
            // An anonymous object supplies the three named parameters, with the revision bound as
            // a short.
            var selectT = new
            {
                ExpenseKindAggregateYear = expenseKindAggregateYear,
                ExpenseKindAggregateMonth = expenseKindAggregateMonth,
                ExpenseKindAggregateRevision = expenseKindAggregateRevision
            };
            var result = this.Connection.Query<ExpenseKindAggregateYearsDBEntity>(sb.ToString(), selectT);
            // Exactly one row is required. With no match, or with two duplicate rows for the same
            // year, month and revision, the method returns null rather than picking one.
            if (result.Count() != 1)
            {
                return null;
            }

            // The sequence holds exactly one element here, so FirstOrDefault always returns it.
            return result.FirstOrDefault();
        }

        public void Upsert(ExpenseKindAggregateYearsDBEntity entity)
        {
            // Update rewrites every column with the value it filters on, so it changes no data and
            // only counts matches. A count of 0 means the version is absent and gets inserted; an
            // existing version is left as it is.
            if (Update(entity) == 0)  // 0 row affected
            {
                Insert(entity);
            }
        }

        public int Insert(ExpenseKindAggregateYearsDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_ExpenseKindAggregateYears");
            sb.Append(" VALUES");
            sb.Append(" (@ExpenseKindAggregateYear,");
            sb.Append(" @ExpenseKindAggregateMonth,");
            sb.Append(" @ExpenseKindAggregateRevision)");
            // Returns 1 for the single inserted row.
            return this.Connection.Execute(sb.ToString(), entity, this.Transaction);
        }

        public int Update(ExpenseKindAggregateYearsDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("UPDATE M_ExpenseKindAggregateYears");
            sb.Append(" SET ExpenseKindAggregateYear = @ExpenseKindAggregateYear,");
            sb.Append(" ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth,");
            sb.Append(" ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");
            sb.Append(" WHERE ExpenseKindAggregateYear = @ExpenseKindAggregateYear");
            sb.Append(" AND ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            sb.Append(" AND ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");
            // The result is the number of rows matching all three values.
            return this.Connection.Execute(sb.ToString(), entity, this.Transaction);
        }
    }
}
