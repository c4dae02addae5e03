/*
 * Reads, adds and removes sundry expense rates, each tied to a basic unit price code within a
 * version (year, month, revision) and category. Select returns the whole category for a version,
 * while Delete narrows to one code. Replacing a single code's rate therefore means a Delete for
 * that code followed by an Insert. Every statement binds values through an anonymous object as
 * named parameters and relies on Dapper for mapping and affected-row counts.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 雑費率テーブルにアクセスするDaoです
    /// </summary>
    public sealed class SundryExpenseRateDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlの接続情報</param>
        public SundryExpenseRateDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 雑費率テーブルを取得します
        /// </summary>
        /// <param name="basicUnitPriceYear">対象年</param>
        /// <param name="basicUnitPriceMonth">対象月</param>
        /// <param name="basicUnitPriceRevision">対象リビジョン</param>
        /// <param name="basicUnitPriceCategoryCode">標準単価区分コード</param>
        /// <returns>雑費率情報</returns>
        public List<SundryExpenseRateDBEntity> Select(string basicUnitPriceYear, string basicUnitPriceMonth,
            short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            // The conditions are listed in a different order from the other DAOs, but since they
            // are ANDed the same four values select the same rows.
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MSER.BasicUnitPriceYear,");
            query.Append(" MSER.BasicUnitPriceMonth,");
            query.Append(" MSER.BasicUnitPriceRevision,");
            query.Append(" MSER.BasicUnitPriceCategoryCode,");
            query.Append(" MSER.BasicUnitPriceCode,");
            query.Append(" MSER.BasicUnitPriceSequence,");
            query.Append(" MSER.Rate,");
            query.Append(" MSER.Enabled,");
            query.Append(" MSER.UpdateUserCode,");
            query.Append(" MSER.UpdateTimestamp");
            query.Append(" FROM M_SundryExpenseRates MSER");
            query.Append(" WHERE MSER.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            query.Append(" AND MSER.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            query.Append(" AND MSER.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            query.Append(" AND MSER.BasicUnitPriceYear = @BasicUnitPriceYear");
            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
            };

            // ToList produces the List the signature declares; a filter that matches nothing
            // yields an empty list.
            return Connection.Query<SundryExpenseRateDBEntity>(query.ToString(), param).ToList();
        }

        /// <summary>
        /// 雑費率テーブルにインサートする
        /// </summary>
        /// <param name="entity">設定する値</param>
        /// <returns>更新した数</returns>
        public int Insert(SundryExpenseRateDBEntity entity)
        {
            // No column list is given, so the ten values fill the table's columns by position and
            // must follow its column order.
            var query = new StringBuilder();
            query.Append("INSERT INTO M_SundryExpenseRates");
            query.Append(" VALUES( ");
            query.Append(" @BasicUnitPriceYear,");
            query.Append(" @BasicUnitPriceMonth,");
            query.Append(" @BasicUnitPriceRevision,");
            query.Append(" @BasicUnitPriceCategoryCode,");
            query.Append(" @BasicUnitPriceCode,");
            // The sixth column, BasicUnitPriceSequence, is written as the constant 1 rather than
            // taken from the entity, so every rate inserted here carries sequence 1.
            query.Append(" 1,");
            query.Append(" @Rate,");
            query.Append(" @Enabled,");
            query.Append(" @UpdateUserCode,");
            query.Append(" @UpdateTimestamp) ");
            // No BasicUnitPriceSequence is bound, since the statement supplies it as a literal.
            var param = new
            {
                entity.BasicUnitPriceYear,
                entity.BasicUnitPriceMonth,
                entity.BasicUnitPriceRevision,
                entity.BasicUnitPriceCategoryCode,
                entity.BasicUnitPriceCode,
                entity.Rate,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns the affected-row count from Execute, 1 for a stored row.
            return Connection.Execute(query.ToString(), param);
        }

        /// <summary>
        /// 雑費率テーブルから削除する
        /// </summary>
        /// <param name="basicUnitPriceYear">削除する年</param>
        /// <param name="basicUnitPriceMonth">削除する月</param>
        /// <param name="basicUnitPriceRevision">削除するリビジョン</param>
        /// <param name="basicUnitPriceCode">削除する標準単価コード</param>
        /// <param name="basicUnitPriceCategoryCode">削除する標準単価区分コード</param>
        /// <returns>削除した数</returns>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision,
                            string basicUnitPriceCategoryCode, string basicUnitPriceCode)
        {
            // Matches on the code as well as the version and category, so only that code's rate
            // rows are removed and the rest of the category remains.
            var query = new StringBuilder();
            query.Append("DELETE FROM M_SundryExpenseRates ");
            query.Append(" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");
            query.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            query.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            query.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            query.Append(" AND BasicUnitPriceYear = @BasicUnitPriceYear");
            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                BasicUnitPriceCode = basicUnitPriceCode
            };

            return Connection.Execute(query.ToString(), param);
        }
    }
}
