/*
 * Writes orderer category master rows to M_ConstructionPackageOrdererCategories, one entity at a
 * time, through Dapper on the connection given to the constructor. Upsert combines the other two
 * methods: it tries Update keyed on the category code and falls back to Insert only when no row
 * was touched. Every statement passes Transaction, so a caller that builds the DAO with a
 * transaction gets both the update and the insert inside it.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Data.SQLite;
    using System.Text;

    public sealed class ConstructionPackageOrdererCategoryDao : BaseDao
    {
        public ConstructionPackageOrdererCategoryDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ConstructionPackageOrdererCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 登録する。既に存在する場合は既存のデータを上書きする。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        public void Upsert(ConstructionPackageOrdererCategoryDBEntity entity)
        {
            // Update returns the number of affected rows, and zero means no row has this code. For
            // example, an absent code gives 0, so Insert runs; a stored code gives 1 and nothing
            // more happens.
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
        public int Insert(ConstructionPackageOrdererCategoryDBEntity entity)
        {
            var sql = new StringBuilder();

            // VALUES has no column list, so the three parameters fill the table's columns by
            // position and must stay in its column order. Dapper fills each @name from the entity
            // property of the same name.
            sql.Append("INSERT INTO M_ConstructionPackageOrdererCategories");
            sql.Append(" VALUES");
            sql.Append(" (@ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageOrdererCategoryName,");
            sql.Append(" @DisplayOrder)");

            return SqlMapper.Execute(Connection, sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// 更新する。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>更新件数</returns>
        public int Update(ConstructionPackageOrdererCategoryDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("UPDATE M_ConstructionPackageOrdererCategories");
            // The code column is set to the same value it is matched on, so an update never
            // changes the key; only the name and display order change.
            sql.Append(" SET ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" ConstructionPackageOrdererCategoryName = @ConstructionPackageOrdererCategoryName,");
            sql.Append(" DisplayOrder = @DisplayOrder");
            sql.Append(" WHERE ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");

            return SqlMapper.Execute(Connection, sql.ToString(), entity, Transaction);
        }
    }
}
