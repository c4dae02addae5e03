/*
 * Ensures that a year, month and revision entry exists in M_ExpenseKindYears. Upsert first runs
 * Update and falls back to Insert only when no row was touched. Both statements run synchronously
 * on the connection with the Transaction from BaseDao, so the two steps share one transaction.
 */
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    public sealed class ExpenseKindYearsDao : BaseDao
    {
        public ExpenseKindYearsDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        public void Upsert(ExpenseKindYearsDBEntity entity)
        {
            // A result of 0 means no identical entry exists yet, so the entry is inserted; any
            // other count leaves the table as it was.
            if(Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        /// <summary>
        /// 経費内訳年月版数を挿入する処理
        /// </summary>
        /// <param name="entity">経費内訳年月版数に対応するエンティティ</param>
        /// <returns>挿入処理で影響を受けた行数</returns>
        public int Insert(ExpenseKindYearsDBEntity entity)
        {
            var sql = new StringBuilder();

            // The VALUES list names no columns, so the values bind by position: year, month,
            // revision.
            sql.Append("INSERT INTO M_ExpenseKindYears");
            sql.Append(" VALUES");
            sql.Append(" (@ExpenseKindYear,");
            sql.Append(" @ExpenseKindMonth,");
            sql.Append(" @ExpenseKindRevision)");

            // データ量も少なく、非同期処理の必要性がないため同期処理とする
            return Dapper.SqlMapper.Execute(Connection, sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// 経費内訳年月版数を更新する処理
        /// </summary>
        /// <param name="entity">経費内訳年月版数に対応するエンティティ</param>
        /// <returns>更新処理で影響を受けた行数</returns>
        public int Update(ExpenseKindYearsDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("UPDATE M_ExpenseKindYears");
            sql.Append(" SET ExpenseKindYear = @ExpenseKindYear,");
            sql.Append(" ExpenseKindMonth = @ExpenseKindMonth,");
            sql.Append(" ExpenseKindRevision = @ExpenseKindRevision");
            // The WHERE clause matches on the same three values that SET writes, so the update
            // changes no data. Its affected row count only reports whether an identical entry
            // already exists: 1 if it does, 0 if not.
            sql.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            sql.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sql.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");

            return Dapper.SqlMapper.Execute(Connection, sql.ToString(), entity, Transaction);
        }
    }
}
