/*
 * Reads and writes the expense kind category master table M_ExpenseKindCategories through Dapper.
 * Upsert combines the two write methods: it tries Update first and falls back to Insert only when
 * no row matched. Both writes run on the Transaction passed to the second constructor, so a caller
 * that batches several upserts builds the DAO with a transaction. SelectList reads on the plain
 * connection and works with the single-argument constructor.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// DAO for ExpenseKindCategory.
    /// </summary>
    public sealed class ExpenseKindCategoryDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        public ExpenseKindCategoryDao(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// SELECT LIST.
        /// </summary>
        /// <returns> ExpenseKindCategoryDBEntity. </returns>
        public IEnumerable<ExpenseKindCategoryDBEntity> SelectList()
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MEKC.ExpenseKindCategoryCode AS ExpenseKindCategoryCode,");
            sql.Append(" MEKC.ExpenseKindCategoryName AS ExpenseKindCategoryName,");
            sql.Append(" MEKC.DisplayOrder AS DisplayOrder");
            // There is no ORDER BY, so rows are not sorted by DisplayOrder here; callers that show
            // categories in order must sort the result themselves.
            sql.Append(" FROM M_ExpenseKindCategories MEKC");

            return Connection.Query<ExpenseKindCategoryDBEntity>(sql.ToString());
        }

        /// <summary>
        /// Upsert.
        /// </summary>
        /// <param name="entity"> Entity. </param>
        public void Upsert(ExpenseKindCategoryDBEntity entity)
        {
            // Update reports how many rows it changed, and 0 means no category with this
            // ExpenseKindCategoryCode exists yet. For example, a new code gives 0 here and is then
            // inserted, while an existing code is overwritten and Insert is skipped. Insert's row
            // count is not passed back to the caller.
            if (Update(entity) == 0)
            {
                Insert(entity);
            }

            return;
        }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entity"> Entity. </param>
        /// <returns> Number of rows processed. </returns>
        public int Insert(ExpenseKindCategoryDBEntity entity)
        {
            var sql = new StringBuilder();

            // The VALUES list is positional with no column list, so the three parameters must
            // match the table's column order and count exactly.
            sql.Append("INSERT INTO M_ExpenseKindCategories");
            sql.Append(" VALUES");
            sql.Append(" (@ExpenseKindCategoryCode,");
            sql.Append(" @ExpenseKindCategoryName,");
            sql.Append(" @DisplayOrder)");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// UPDATE.
        /// </summary>
        /// <param name="entity"> Entity. </param>
        /// <returns> Number of rows processed. </returns>
        public int Update(ExpenseKindCategoryDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("UPDATE M_ExpenseKindCategories");
            // Setting the key column to its own value leaves it unchanged; the WHERE clause on the
            // same code is what picks the row to overwrite.
            sql.Append(" SET ExpenseKindCategoryCode = @ExpenseKindCategoryCode,");
            sql.Append(" ExpenseKindCategoryName = @ExpenseKindCategoryName,");
            sql.Append(" DisplayOrder = @DisplayOrder");
            sql.Append(" WHERE ExpenseKindCategoryCode = @ExpenseKindCategoryCode");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }
    }
}
