/*
 * Maintains the original category table M_OriginalBasicUnitPriceOriginalCategories: it creates the
 * table, counts rows, finds the highest display order, and inserts, updates, lists and deletes
 * categories. BasicUnitPriceAggregateDBEntity serves for both input and output. The entity's
 * aggregate code and name are mapped onto the original code and name columns, so one entity type
 * carries either kind of category.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基本単価・原本カテゴリDao
    /// </summary>
    public class OriginalBasicUnitPriceOriginalCategoryDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLite接続</param>
        public OriginalBasicUnitPriceOriginalCategoryDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 件数取得
        /// </summary>
        public int GetRecordCount()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" COUNT(*)");
            sql.Append(" FROM M_OriginalBasicUnitPriceOriginalCategories");

            // COUNT(*) always yields exactly one row, so First never sees an empty sequence; an
            // empty table gives 0.
            return Connection.Query<int>(sql: sql.ToString()).First();
        }

        /// <summary>
        /// 表示順の最大値を取得する
        /// </summary>
        /// <returns></returns>
        public int GetMaxDisplayOrder()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            // An aggregate without GROUP BY still returns one row, but on an empty table MAX is
            // NULL rather than a number.
            sql.Append(" MAX(MBUPOC.DisplayOrder)");
            sql.Append(" FROM M_OriginalBasicUnitPriceOriginalCategories MBUPOC");

            return Connection.Query<int?>(sql: sql.ToString()).First() ?? 0;
        }

        /// <summary>
        /// テーブルを作成する
        /// </summary>
        internal void CreateTable()
        {
            // A plain CREATE TABLE, so SQLite raises an error if the table already exists; callers
            // must create it only once.
            StringBuilder sql = new StringBuilder();

            sql.Append(" CREATE TABLE M_OriginalBasicUnitPriceOriginalCategories(");
            sql.Append(" BasicUnitPriceOriginalCategoryCode TEXT NOT NULL PRIMARY KEY,");
            sql.Append(" BasicUnitPriceOriginalCategoryName TEXT NOT NULL,");
            // The declared type name contains INT, so SQLite gives these columns integer affinity.
            sql.Append(" BasicUnitPriceType INTERGER NOT NULL,");
            sql.Append(" DisplayOrder INTERGER  NOT NULL);");

            Connection.Execute(
                sql: sql.ToString());
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="registData"></param>
        internal void Regist(IEnumerable<BasicUnitPriceAggregateDBEntity> registData)
        {
            // VALUES without a column list depends on the column order set in CreateTable: code,
            // name, type, display order.
            var sql = "INSERT INTO M_OriginalBasicUnitPriceOriginalCategories VALUES" +
                      "(@BasicUnitPriceOriginalCategoryCode, @BasicUnitPriceOriginalCategoryName, @BasicUnitPriceType, @DisplayOrder); ";

            // Each item is inserted by its own statement. A duplicate code violates the primary
            // key and throws, and rows already inserted by this loop are not undone here.
            foreach (var item in registData)
            {
                var parameters = new
                {
                    BasicUnitPriceOriginalCategoryCode = item.BasicUnitPriceAggregateCategoryCode,
                    BasicUnitPriceOriginalCategoryName = item.BasicUnitPriceAggregateCategoryName,
                    BasicUnitPriceType = item.BasicUnitPriceType,
                    DisplayOrder = item.DisplayOrder
                };

                Connection.Execute(
                    sql: sql,
                    param: parameters);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="updateData"></param>
        internal void UpdateRecord(IEnumerable<BasicUnitPriceAggregateDBEntity> updateData)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("UPDATE M_OriginalBasicUnitPriceOriginalCategories");
            sql.Append(" SET");
            sql.Append(" BasicUnitPriceOriginalCategoryName = @BasicUnitPriceOriginalCategoryName,");
            // DisplayOrder is not in the SET list, so an update keeps each row's existing order.
            sql.Append(" BasicUnitPriceType = @BasicUnitPriceType");
            sql.Append(" WHERE BasicUnitPriceOriginalCategoryCode = @BasicUnitPriceOriginalCategoryCode");

            var sqlStr = sql.ToString();

            // An item whose code has no row updates nothing and raises no error.
            foreach (var item in updateData)
            {
                var parameters = new
                {
                    BasicUnitPriceOriginalCategoryName = item.BasicUnitPriceAggregateCategoryName,
                    BasicUnitPriceOriginalCategoryCode = item.BasicUnitPriceAggregateCategoryCode,
                    BasicUnitPriceType = item.BasicUnitPriceType,
                };

                Connection.Execute(
                    sql: sqlStr,
                    param: parameters);
            }
        }

        /// <summary>
        /// リスト出力
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceAggregateDBEntity> SelectList()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MBUPOC.BasicUnitPriceOriginalCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" MBUPOC.BasicUnitPriceOriginalCategoryName AS BasicUnitPriceAggregateCategoryName,");
            // A NULL type is reported as 0. The aliases rename the columns to the aggregate
            // entity's property names so Dapper can map them.
            sql.Append(" CASE WHEN MBUPOC.BasicUnitPriceType IS NULL THEN 0 ELSE MBUPOC.BasicUnitPriceType END AS BasicUnitPriceType,");
            sql.Append(" MBUPOC.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_OriginalBasicUnitPriceOriginalCategories MBUPOC");

            return Connection.Query<BasicUnitPriceAggregateDBEntity>(
                sql: sql.ToString());
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="deleteCodeList"></param>
        internal void DeleteRecord(IEnumerable<string> deleteCodeList)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append(" DELETE");
            sql.Append(" FROM M_OriginalBasicUnitPriceOriginalCategories");
            // Dapper expands the array into a parenthesised list with one parameter per code, and
            // an empty list deletes nothing. ToArray throws if deleteCodeList is null.
            sql.Append(" WHERE BasicUnitPriceOriginalCategoryCode in @parameters");

            var parameters = new
            {
                parameters = deleteCodeList.ToArray()
            };

            Connection.Execute(
                sql: sql.ToString(),
                param: parameters);
        }
    }
}
