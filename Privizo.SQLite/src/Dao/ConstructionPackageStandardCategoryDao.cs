/*
 * Keeps the standard category master in M_ConstructionPackageStandardCategories: Upsert writes one
 * category and SelectList reads them all. Upsert first runs Update keyed on the category code. It
 * runs Insert only when Update touched no row, and both use the transaction given to the
 * constructor, if any. SelectList passes no transaction and returns every row with its code, name
 * and display order.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;

    public sealed class ConstructionPackageStandardCategoryDao : BaseDao
    {
        public ConstructionPackageStandardCategoryDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ConstructionPackageStandardCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 登録する。既に存在する場合は既存のデータを上書きする。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        public void Upsert(ConstructionPackageStandardCategoryDBEntity entity)
        {
            // A return of 0 means the code is not stored yet. For example, a new code yields 0 and
            // is inserted; a stored code yields 1 and its name and display order are overwritten.
            if(this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>
        /// 標準カテゴリのリスト
        /// </summary>
        /// <returns>標準カテゴリのリスト</returns>
        public IEnumerable<ConstructionPackageStandardCategoryDBEntity> SelectList()
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MCPSC.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sql.Append(" MCPSC.ConstructionPackageStandardCategoryName AS ConstructionPackageStandardCategoryName,");
            sql.Append(" MCPSC.DisplayOrder AS DisplayOrder");
            // No ORDER BY is applied, so rows come back in whatever order SQLite reads them.
            // Callers that need display order have to sort by DisplayOrder.
            sql.Append(" FROM M_ConstructionPackageStandardCategories MCPSC");

            // Each column is aliased to its own name, which is the entity property Dapper maps it
            // onto.
            return Connection.Query<ConstructionPackageStandardCategoryDBEntity>(sql.ToString());
        }

        /// <summary>
        /// 登録する。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>登録件数</returns>
        public int Insert(ConstructionPackageStandardCategoryDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageStandardCategories");
            // VALUES without a column list binds the code, name and display order to the table's
            // columns by position.
            sql.Append(" VALUES");
            sql.Append(" (@ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryName,");
            sql.Append(" @DisplayOrder)");

            return SqlMapper.Execute(Connection, sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// 更新する。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>更新件数</returns>
        public int Update(ConstructionPackageStandardCategoryDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("UPDATE M_ConstructionPackageStandardCategories");
            // Setting the code to the value it is matched on leaves the key unchanged; only the
            // name and display order can change.
            sql.Append(" SET ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode,");
            sql.Append(" ConstructionPackageStandardCategoryName = @ConstructionPackageStandardCategoryName,");
            sql.Append(" DisplayOrder = @DisplayOrder");
            sql.Append(" WHERE ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");

            return SqlMapper.Execute(Connection, sql.ToString(), entity, Transaction);
        }
    }
}
