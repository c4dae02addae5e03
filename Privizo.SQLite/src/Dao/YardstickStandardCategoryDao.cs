/*
 * Reads all rows of M_YardstickStandardCategories and saves them one at a time. SelectList returns
 * every category. Upsert updates the row with the entity's code and, only if no row changed,
 * inserts it. Insert and Update each copy the entity's three properties into an anonymous
 * parameter object. Both statements run synchronously on the inherited Connection with the
 * Transaction from the second constructor, if one was given.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 物差情報-物差標準分類情報DAO
    /// </summary>
    public sealed class YardstickStandardCategoryDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">データベース接続</param>
        public YardstickStandardCategoryDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///  コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">データベース接続</param>
        /// <param name="transaction">データベースのトランザクション</param>
        public YardstickStandardCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 物差情報-物差標準分類情報を取得を行います
        /// </summary>
        /// <returns>物差情報-物差標準分類情報</returns>
        public IEnumerable<YardstickStandardCategoryDBEntity> SelectList()
        {
            StringBuilder query = new StringBuilder();
            query.Append($"SELECT");
            // The AS aliases give the result columns exactly the entity property names that Dapper
            // maps onto, so the MYSC prefix does not matter.
            query.Append($" MYSC.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            query.Append($" MYSC.YardstickStandardCategoryName AS YardstickStandardCategoryName,");
            query.Append($" MYSC.DisplayOrder AS DisplayOrder");
            query.Append($" FROM M_YardstickStandardCategories MYSC");

            // There is no WHERE and no parameter, so every category is returned. There is no ORDER
            // BY either, even though DisplayOrder is read.
            return Connection.Query<YardstickStandardCategoryDBEntity>(query.ToString());
        }

        /// <summary>
        /// 物差情報-物差標準分類情報を登録OR更新を行います
        /// </summary>
        /// <param name="entity">物差情報-物差標準分類情報</param>
        public void Upsert(YardstickStandardCategoryDBEntity entity)
        {
            // A result of 0 from Update means the code is not stored yet. For example, a new code
            // gives 0 and is inserted, while an existing code gives 1 and no insert runs. Insert's
            // count is discarded.
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        /// <summary>
        /// 物差情報-物差標準分類情報を登録します
        /// </summary>
        /// <param name="entity">物差情報-物差標準分類情報</param>
        /// <returns>作業件数</returns>
        public int Insert(YardstickStandardCategoryDBEntity entity)
        {
            StringBuilder query = new StringBuilder();
            query.Append($"INSERT INTO M_YardstickStandardCategories");
            // VALUES has no column list, so code, name and display order must follow the table's
            // column order.
            query.Append($" VALUES");
            query.Append($" (@YardstickStandardCategoryCode,");
            query.Append($" @YardstickStandardCategoryName,");
            query.Append($" @DisplayOrder)");

            // Only these three properties are copied and bound, so nothing else on the entity
            // reaches the command.
            var datam = new
            {
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickStandardCategoryName = entity.YardstickStandardCategoryName,
                DisplayOrder = entity.DisplayOrder
            };

            // Returns the number of rows inserted, which is 1 for a successful single-row INSERT.
            return Connection.Execute(query.ToString(), datam, Transaction);
        }

        /// <summary>
        /// 物差情報-物差標準分類情報を更新を行います
        /// </summary>
        /// <param name="entity">物差情報-物差標準分類情報</param>
        /// <returns>作業件数</returns>
        public int Update(YardstickStandardCategoryDBEntity entity)
        {
            StringBuilder query = new StringBuilder();
            query.Append($"UPDATE M_YardstickStandardCategories");
            // The key column is reassigned the same value it is matched on, so the row keeps its
            // code.
            query.Append($" SET YardstickStandardCategoryCode = @YardstickStandardCategoryCode,");
            query.Append($" YardstickStandardCategoryName = @YardstickStandardCategoryName,");
            query.Append($" DisplayOrder = @DisplayOrder");
            // Every row with this code is updated. If no row has it, 0 is returned, which is the
            // signal Upsert checks.
            query.Append($" WHERE YardstickStandardCategoryCode = @YardstickStandardCategoryCode");

            // This builds the same three-property parameter object as Insert, so both statements
            // bind identical values.
            var datam = new
            {
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickStandardCategoryName = entity.YardstickStandardCategoryName,
                DisplayOrder = entity.DisplayOrder
            };

            return Connection.Execute(query.ToString(), datam, Transaction);
        }
    }
}
