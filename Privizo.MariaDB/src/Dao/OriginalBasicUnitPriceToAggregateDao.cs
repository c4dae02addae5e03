/*
 * Manages C_OriginalBasicUnitPricesToAggregates, a list of basic unit price aggregate category
 * codes, each with a DefaultSetting and a DisplayOrder. Select returns the rows sorted by
 * DisplayOrder, Insert appends a row at the end of that order, and Delete clears the table. A
 * Delete followed by Inserts therefore rebuilds the list numbered from 1 in call order.
 */
using System.Linq;
using System.Text;

using Dapper;

using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 元設計書単価割増対象積算価格区分マスタのデータアクセスオブジェクトクラスです。
    /// </summary>
    public sealed class OriginalBasicUnitPriceToAggregateDao : BaseDao
    {
        /// <summary>
        /// 元設計書単価割増対象積算価格区分マスタのデータアクセスオブジェクトクラスのデフォルトコンストラクタです。
        /// </summary>
        /// <param name="connection">
        /// データベースとの接続を表す MySqlConnection インスタンスです。
        /// </param>
        public OriginalBasicUnitPriceToAggregateDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 元設計書単価割増対象積算価格区分マスタのSELECT文を発行します。
        /// </summary>
        /// <returns>
        /// 元設計書単価割増対象積算価格区分マスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.IEnumerable<OriginalBasicUnitPriceToAggregateDBEntity> Select()
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" COBUPTA.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            query.Append(" COBUPTA.DefaultSetting AS DefaultSetting,");
            query.Append(" COBUPTA.DisplayOrder AS DisplayOrder");
            query.Append(" FROM C_OriginalBasicUnitPricesToAggregates COBUPTA");
            // Sorting by DisplayOrder makes the result follow insertion order for rows added
            // through Insert, since each new row gets the next number.
            query.Append(" ORDER BY COBUPTA.DisplayOrder");

            return Connection.Query<OriginalBasicUnitPriceToAggregateDBEntity>(query.ToString());
        }

        /// <summary>
        /// 元設計書単価割増対象積算価格区分マスタのINSERT文を発行します。
        /// </summary>
        /// <param name="entity">
        /// 元設計書単価割増対象積算価格区分マスタに対応したエンティティです。
        /// </param>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Insert(OriginalBasicUnitPriceToAggregateDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO C_OriginalBasicUnitPricesToAggregates");
            query.Append(" VALUES(");
            query.Append(" @BasicUnitPriceAggregateCategoryCode,");
            query.Append(" @DefaultSetting,");
            // DisplayOrder is computed in SQL as one past the current maximum, or 1 when the table
            // is empty and MAX is NULL; after a Delete, three Inserts get 1, 2 and 3.
            query.Append(" (SELECT");
            query.Append(" COALESCE(MAX(COBUPTA.DisplayOrder) + 1, 1) AS DisplayOrder");
            query.Append(" FROM C_OriginalBasicUnitPricesToAggregates COBUPTA)");
            query.Append(" )");

            // Only the code and DefaultSetting are sent; the third value always comes from the
            // subquery, never from the entity.
            var parameters = new
            {
                BasicUnitPriceAggregateCategoryCode = entity.BasicUnitPriceAggregateCategoryCode,
                DefaultSetting                      = entity.DefaultSetting
            };

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 元設計書単価割増対象積算価格区分マスタのDELETE文を発行します。
        /// </summary>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Delete()
        {
            // Removes all rows and returns the count deleted.
            var query = new StringBuilder();
            query.Append("DELETE FROM C_OriginalBasicUnitPricesToAggregates");

            return Connection.Execute(query.ToString());
        }
    }
}
