/*
 * Maintains M_BasicUnitPriceYears, which holds one row per year, month and revision. Select lists
 * the enabled rows, newest first. SelectMaxRevision computes the next revision number for a year
 * and month, to be used before Insert writes a new row. Delete removes a single revision by its
 * three keys. Every statement runs on BaseDao's Connection through Dapper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using MySql.Data.MySqlClient;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 基礎単価年ダオ
    /// </summary>
    public sealed class BasicUnitPriceYearsDao : BaseDao
    {
        public BasicUnitPriceYearsDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// データ検索
        /// </summary>
        /// <returns>基礎単価年リスト</returns>
        public List<BasicUnitPriceYearsDBEntity> Select()
        {
            // Returns only rows whose Enabled flag is true, with columns aliased to the entity
            // property names.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MBUPY.BasicUnitPriceYear AS BasicUnitPriceYear,");
            sql.Append(" MBUPY.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            sql.Append(" MBUPY.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            sql.Append(" MBUPY.Enabled AS Enabled,");
            sql.Append(" MBUPY.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MBUPY.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_BasicUnitPriceYears MBUPY");
            sql.Append(" WHERE MBUPY.Enabled = True");
            // Sorts on the concatenated year and month strings, so year "2024" with month "04"
            // sorts as "202404". Inside one year and month, the higher revision comes first.
            sql.Append(" ORDER BY CONCAT(MBUPY.BasicUnitPriceYear, MBUPY.BasicUnitPriceMonth) DESC, MBUPY.BasicUnitPriceRevision DESC");

            return Connection.Query<BasicUnitPriceYearsDBEntity>(sql.ToString()).ToList();
        }

        /// <summary>
        /// データ検索(基礎単価年、基礎単価月から基礎単価修正版数を取得)
        /// </summary>
        /// <param name="basicUnitPriceYear">基礎単価年</param>
        /// <param name="basicUnitPriceMonth">基礎単価月</param>
        /// <returns>基礎単価修正版数</returns>
        public short SelectMaxRevision(string basicUnitPriceYear, string basicUnitPriceMonth)
        {
            // Despite its name, the result is the next free revision rather than the current
            // maximum.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            // With no matching rows, the column is NULL and the result is 0. When revisions 0, 1
            // and 2 exist, the result is MAX + 1 = 3. MAX without GROUP BY makes this an aggregate
            // query.
            sql.Append(" IF(MBUPY.BasicUnitPriceRevision IS NULL, 0, MAX(MBUPY.BasicUnitPriceRevision) + 1) AS BasicUnitPriceRevision");
            sql.Append(" FROM M_BasicUnitPriceYears MBUPY");
            sql.Append(" WHERE MBUPY.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND MBUPY.BasicUnitPriceYear = @BasicUnitPriceYear");

            var param = new
            {
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceYear = basicUnitPriceYear
            };

            // The computed value arrives in the BasicUnitPriceRevision property through its alias.
            var entityList = Connection.Query<BasicUnitPriceYearsDBEntity>(sql.ToString(), param).ToList();

            // A result with any row count other than one gives 0, the same value as for a year and
            // month with no revisions.
            if (entityList.Count != 1)
            {
                return 0;
            }

            // The single row's BasicUnitPriceRevision is the next revision number, not an existing
            // one.
            return entityList[0].BasicUnitPriceRevision;
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="entity">基礎単価年DBエンティティ</param>
        /// <returns>影響を受けた行数</returns>
        public int Insert(BasicUnitPriceYearsDBEntity entity)
        {
            var sql = new StringBuilder();

            // Has no column list, so the six values must follow the table's column order.
            // UpdateTimestamp comes from the entity, not from the server clock.
            sql.Append("INSERT INTO M_BasicUnitPriceYears");
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceYear,");
            sql.Append(" @BasicUnitPriceMonth,");
            sql.Append(" @BasicUnitPriceRevision,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                BasicUnitPriceYear = entity.BasicUnitPriceYear,
                BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
                BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="basicUnitPriceYear">基礎単価年</param>
        /// <param name="basicUnitPriceMonth">基礎単価月</param>
        /// <param name="basicUnitPriceRevision">基礎単価修正版数</param>
        /// <returns>影響を受けた行数</returns>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision)
        {
            var sql = new StringBuilder();

            // All three keys must match, so exactly one revision of one year and month is removed;
            // other revisions stay.
            sql.Append("DELETE FROM M_BasicUnitPriceYears");
            sql.Append(" WHERE BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sql.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND BasicUnitPriceYear = @BasicUnitPriceYear");

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision
            };

            return Connection.Execute(sql.ToString(), param);
        }
    }
}
