/*
 * Reads and writes report categories in M_ReportCategories, keyed by a category code. SelectList
 * returns every row, and Select returns one category or null unless exactly one row matches.
 * Upsert calls Update and falls back to Insert only when Update affected no row, both using the
 * transaction given to BaseDao. Insert fills the table by column position.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 内訳書区分のデータアクセスクラスです。
    /// </summary>
    public sealed class ReportCategoryDao : BaseDao
    {
        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        public ReportCategoryDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        /// <param name="transaction">トランザクション</param>
        public ReportCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 内訳書区分一覧を取得します。
        /// </summary>
        /// <returns>内訳書区分一覧</returns>
        public IEnumerable<ReportCategoryDBEntity> SelectList()
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MRPTC.ReportCategoryCode AS ReportCategoryCode,");
            query.Append(" MRPTC.ReportCategoryName AS ReportCategoryName,");
            query.Append(" MRPTC.DisplayOrder AS DisplayOrder");
            // No ORDER BY, so rows are unsorted; DisplayOrder is returned for callers to sort by.
            query.Append(" FROM M_ReportCategories MRPTC");

            // The overload without a parameter object is used because the statement has no
            // placeholders.
            return Connection.Query<ReportCategoryDBEntity>(query.ToString());
        }

        /// <summary>
        /// 内訳書区分情報を取得します。
        /// </summary>
        /// <param name="reportCategoryCode">内訳書区分コード</param>
        /// <returns>内訳書区分</returns>
        public ReportCategoryDBEntity Select(string reportCategoryCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MRPTC.ReportCategoryCode AS ReportCategoryCode,");
            query.Append(" MRPTC.ReportCategoryName AS ReportCategoryName,");
            query.Append(" MRPTC.DisplayOrder AS DisplayOrder");
            query.Append(" FROM M_ReportCategories MRPTC");
            query.Append(" WHERE MRPTC.ReportCategoryCode = @ReportCategoryCode");

            var param = new
            {
                ReportCategoryCode = reportCategoryCode
            };

            // Dapper's default buffering loads the matches into a list, so Count() and
            // FirstOrDefault() do not run the query twice; zero or several matches return null.
            var result = Connection.Query<ReportCategoryDBEntity>(query.ToString(), param);
            if (result.Count() != 1)
            {
                return null;
            }

            return result.FirstOrDefault();
        }

        /// <summary>
        /// 内訳書区分情報を新規登録または更新を行います。
        /// </summary>
        /// <param name="entity">内訳書区分情報</param>
        public void Upsert(ReportCategoryDBEntity entity)
        {
            // 更新件数が0件のときは登録を行う
            if (Update(entity) == 0)
            {
                // Reached only when no row has this category code; the insert count is discarded.
                Insert(entity);
            }
        }

        /// <summary>
        /// 内訳書区分情報を登録します。
        /// </summary>
        /// <param name="entity">内訳書区分情報</param>
        /// <returns>登録件数</returns>
        public int Insert(ReportCategoryDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO M_ReportCategories");
            // No column list, so the three values must follow the table's column order: code,
            // name, display order.
            query.Append(" VALUES");
            query.Append(" (@ReportCategoryCode,");
            query.Append(" @ReportCategoryName,");
            query.Append(" @DisplayOrder)");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }

        /// <summary>
        /// 内訳書区分情報を更新します。
        /// </summary>
        /// <param name="entity">内訳書区分情報</param>
        /// <returns>更新件数</returns>
        public int Update(ReportCategoryDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("UPDATE M_ReportCategories");
            query.Append(" SET ReportCategoryCode = @ReportCategoryCode,");
            query.Append(" ReportCategoryName = @ReportCategoryName,");
            query.Append(" DisplayOrder = @DisplayOrder");
            // The code is both set and used as the filter, so a matched row keeps its code and
            // only its name and display order change; the affected count decides whether Upsert
            // inserts.
            query.Append(" WHERE ReportCategoryCode = @ReportCategoryCode");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }
    }
}
