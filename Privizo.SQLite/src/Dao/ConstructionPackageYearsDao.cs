/*
 * Records combinations of package year, month and revision in M_ConstructionPackageYears. Upsert
 * runs Update first and Insert only when Update reports no affected row, using the transaction
 * given to the constructor if any. The year, month and revision together are both the match key
 * and the only columns set, so a matching row is rewritten with identical values. In effect,
 * Upsert adds a combination only when it is missing.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Data.SQLite;
    using System.Text;

    public sealed class ConstructionPackageYearsDao : BaseDao
    {
        public ConstructionPackageYearsDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ConstructionPackageYearsDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 登録する。既に存在する場合は既存のデータを上書きする。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        public void Upsert(ConstructionPackageYearsDBEntity entity)
        {
            // For example, a year, month and revision already stored gives 1 and nothing more
            // happens; a new combination gives 0 and is inserted.
            if(this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>
        /// 登録する。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>登録件数</returns>
        public int Insert(ConstructionPackageYearsDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageYears");
            // The year, month and revision fill the table's columns by position, so this order
            // must match the table.
            sql.Append(" VALUES");
            sql.Append(" (@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision)");

            return SqlMapper.Execute(Connection, sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// 更新する。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>更新件数</returns>
        public int Update(ConstructionPackageYearsDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("UPDATE M_ConstructionPackageYears");
            sql.Append(" SET ConstructionPackageYear = @ConstructionPackageYear,");
            sql.Append(" ConstructionPackageMonth = @ConstructionPackageMonth,");
            sql.Append(" ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");

            return SqlMapper.Execute(Connection, sql.ToString(), entity, Transaction);
        }
    }
}
