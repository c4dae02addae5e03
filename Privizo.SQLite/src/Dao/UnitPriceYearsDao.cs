/*
 * Reads and writes rows of M_UnitPriceYears, each holding a price district code, a year, a month,
 * a revision and an IsOldData flag. Four Select overloads return the same five columns, each
 * narrowing further by district, then year, then month, and all sort the newest period first.
 * Upsert is the only public write path: it calls the private Update and falls back to the private
 * Insert when no row matched. Delete clears the whole table. Update and Insert pass the
 * constructor's transaction, if any; the reads pass none.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 単価年月次テーブルDao
    /// </summary>
    public sealed class UnitPriceYearsDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceYearsDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceYearsDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {

        }

        /// <summary>
        /// SELECT(全検索)
        /// </summary>
        /// <returns>取得結果</returns>
        public IEnumerable<UnitPriceYearsDBEntity> Select()
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" UnitPriceDistrictCode,");
            sql.Append(" UnitPriceYear,");
            sql.Append(" UnitPriceMonth,");
            sql.Append(" UnitPriceRevision,");
            sql.Append(" IsOldData");
            sql.Append(" FROM M_UnitPriceYears");
            // Year and month are joined as text before sorting, so with year "2023" the month "04"
            // gives "202304", which sorts ahead of "202303"; within one period the higher revision
            // comes first.
            sql.Append(" ORDER BY UnitPriceYear || UnitPriceMonth DESC, UnitPriceRevision DESC");
            // Dapper fills each entity property from the column of the same name; with no WHERE
            // clause an empty table yields an empty sequence, not null.
            return Connection.Query<UnitPriceYearsDBEntity>(sql.ToString());
        }

        /// <summary>
        /// SELECT(単価地区コード)
        /// </summary>
        /// <param name="unitPriceDistrictCode">単価地区コード</param>
        /// <returns>取得結果</returns>
        public IEnumerable<UnitPriceYearsDBEntity> Select(string unitPriceDistrictCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" UnitPriceDistrictCode,");
            sql.Append(" UnitPriceYear,");
            sql.Append(" UnitPriceMonth,");
            sql.Append(" UnitPriceRevision,");
            sql.Append(" IsOldData");
            sql.Append(" FROM M_UnitPriceYears");
            // Only rows of the given district are returned; an unknown code yields an empty
            // sequence.
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            // Same newest-first order as the unfiltered Select, so the first element is the latest
            // period and revision for the district.
            sql.Append(" ORDER BY UnitPriceYear || UnitPriceMonth DESC, UnitPriceRevision DESC");
            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode
            };
            return Connection.Query<UnitPriceYearsDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// SELECT(単価地区コード, 単価年次)
        /// </summary>
        /// <param name="unitPriceDistrictCode">単価地区コード</param>
        /// <param name="unitPriceYear">単価年次</param>
        /// <returns>取得結果</returns>
        public IEnumerable<UnitPriceYearsDBEntity> Select(
            string unitPriceDistrictCode
            , string unitPriceYear
            )
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" UnitPriceDistrictCode,");
            sql.Append(" UnitPriceYear,");
            sql.Append(" UnitPriceMonth,");
            sql.Append(" UnitPriceRevision,");
            sql.Append(" IsOldData");
            sql.Append(" FROM M_UnitPriceYears");
            // Both conditions must hold, so a year with no rows in that district yields an empty
            // sequence.
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode AND UnitPriceYear = @UnitPriceYear");
            // Every row shares the year here, so the sort in effect orders by month, then by
            // revision, both descending.
            sql.Append(" ORDER BY UnitPriceYear || UnitPriceMonth DESC, UnitPriceRevision DESC");
            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
            };
            return Connection.Query<UnitPriceYearsDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// SELECT(単価地区コード, 単価年次, 単価月次)
        /// </summary>
        /// <param name="unitPriceDistrictCode">単価地区コード</param>
        /// <param name="unitPriceYear">単価年次</param>
        /// <param name="unitPriceMonth">単価月次</param>
        /// <returns>取得結果</returns>
        public IEnumerable<UnitPriceYearsDBEntity> Select(
            string unitPriceDistrictCode
            , string unitPriceYear
            , string unitPriceMonth
            )
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" UnitPriceDistrictCode,");
            sql.Append(" UnitPriceYear,");
            sql.Append(" UnitPriceMonth,");
            sql.Append(" UnitPriceRevision,");
            sql.Append(" IsOldData");
            sql.Append(" FROM M_UnitPriceYears");
            // District, year and month are all fixed, so the rows returned differ only by revision
            // and IsOldData.
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode AND UnitPriceYear = @UnitPriceYear AND UnitPriceMonth = @UnitPriceMonth");
            // With year and month fixed, this puts the highest revision first.
            sql.Append(" ORDER BY UnitPriceYear || UnitPriceMonth DESC, UnitPriceRevision DESC");
            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth
            };
            return Connection.Query<UnitPriceYearsDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// UPDATE or INSERT
        /// </summary>
        /// <param name="entity">登録対象データ</param>
        public void Upsert(UnitPriceYearsDBEntity entity)
        {
            // Update returns the number of rows it matched; zero means no row has these four key
            // values, so the entity is inserted instead.
            if (Update(entity) == 0)
            {
                // Insert's own count is discarded, and Upsert reports nothing to the caller.
                Insert(entity);
            }
        }

        /// <summary>
        /// INSERT
        /// </summary>
        /// <param name="entity">登録対象データ</param>
        /// <returns>登録件数</returns>
        private int Insert(UnitPriceYearsDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_UnitPriceYears");
            // No column list is given, so the table's columns must run district, year, month,
            // revision, IsOldData; a different column order in the schema would put values in the
            // wrong places.
            sql.Append(" VALUES");
            sql.Append(" (@UnitPriceDistrictCode,");
            sql.Append(" @UnitPriceYear,");
            sql.Append(" @UnitPriceMonth,");
            sql.Append(" @UnitPriceRevision,");
            sql.Append(" @IsOldData)");
            // Each @ parameter is filled from the entity's like-named property, and the
            // constructor's transaction, if any, goes with the statement.
            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// UPDATE
        /// </summary>
        /// <param name="entity">更新対象データ</param>
        /// <returns>更新件数</returns>
        private int Update(UnitPriceYearsDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("UPDATE M_UnitPriceYears");
            sql.Append(" SET UnitPriceDistrictCode = @UnitPriceDistrictCode,");
            sql.Append(" UnitPriceYear = @UnitPriceYear,");
            sql.Append(" UnitPriceMonth = @UnitPriceMonth,");
            sql.Append(" UnitPriceRevision = @UnitPriceRevision");
            // The WHERE clause matches all four of district, year, month and revision, so a row
            // counts as existing only when the whole period and the revision match.
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND UnitPriceRevision = @UnitPriceRevision");
            // Returns the count of matched rows, which Upsert reads to decide whether to insert.
            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// DELETE(全削除)
        /// </summary>
        public void Delete()
        {
            var sql = new StringBuilder();
            // No WHERE clause, so every district's rows are removed.
            sql.Append("DELETE FROM M_UnitPriceYears;");
            Connection.Execute(sql.ToString(), null, Transaction);
        }
    }
}
