/*
 * Reads, adds and removes rows that link expense kind aggregate codes to a version made of year,
 * month and revision, each with a default setting. Select returns all rows of one version. Insert
 * stores one row taken from an entity. Delete drops every row of a version. All run through Dapper
 * on the Connection inherited from BaseDao. Delete works on a whole version, and no method here
 * updates or removes a single code.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 費用内訳書内費用種別集計DBから情報を取得する処理紐付ファイルクラス
    /// </summary>
    public class DetailToExpenseKindAggregateDao : BaseDao
    {
        #region Constructor.
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションインスタンス</param>
        public DetailToExpenseKindAggregateDao(MySqlConnection connection) : base(connection)
        {
        }
        #endregion

        #region Query.
        /// <summary>
        /// 選択クエリを実行します。
        /// </summary>
        /// <param name="expenseKindAggregateYear">入力項目集計形態年</param>
        /// <param name="expenseKindAggregateMonth">入力項目集計形態月</param>
        /// <param name="expenseKindAggregateRevision">入力項目集計形態版</param>
        public List<DetailToExpenseKindAggregateDBEntity> Select(
            string expenseKindAggregateYear,
            string expenseKindAggregateMonth,
            short expenseKindAggregateRevision
        )
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("SELECT");
            // Aliases equal the property names of DetailToExpenseKindAggregateDBEntity, so Dapper
            // can map by name.
            stringBuilder.Append(" CDTEKA.ExpenseKindAggregateYear AS ExpenseKindAggregateYear,");
            stringBuilder.Append(" CDTEKA.ExpenseKindAggregateMonth AS ExpenseKindAggregateMonth,");
            stringBuilder.Append(" CDTEKA.ExpenseKindAggregateRevision AS ExpenseKindAggregateRevision,");
            stringBuilder.Append(" CDTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            stringBuilder.Append(" CDTEKA.DefaultSetting AS DefaultSetting");
            stringBuilder.Append(" FROM C_DetailsToExpenseKindAggregates CDTEKA");
            // The query has no Enabled filter, so every linked code of the version is returned;
            // with no ORDER BY the rows come in no particular order.
            stringBuilder.Append(" WHERE CDTEKA.ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");
            stringBuilder.Append(" AND CDTEKA.ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            stringBuilder.Append(" AND CDTEKA.ExpenseKindAggregateYear = @ExpenseKindAggregateYear");

            var param = new
            {
                ExpenseKindAggregateYear = expenseKindAggregateYear,
                ExpenseKindAggregateMonth = expenseKindAggregateMonth,
                ExpenseKindAggregateRevision = expenseKindAggregateRevision
            };
            // An unknown version gives an empty list rather than null; buffered: true reads all
            // rows before the list is built.
            return Connection.Query<DetailToExpenseKindAggregateDBEntity>(stringBuilder.ToString(), param, buffered: true).ToList();
        }

        /// <summary>
        /// 挿入クエリを実行します。
        /// </summary>
        /// <param name="entity">費用内訳書内費用種別集計情報DBエンティティ</param>
        public int Insert(DetailToExpenseKindAggregateDBEntity entity)
        {
            var stringBuilder = new StringBuilder();
            // The five values are positional because the statement names no columns, so they must
            // keep the table's column order: year, month, revision, code, then DefaultSetting.
            stringBuilder.Append("INSERT INTO C_DetailsToExpenseKindAggregates");
            stringBuilder.Append(" VALUES(");
            stringBuilder.Append(" @ExpenseKindAggregateYear,");
            stringBuilder.Append(" @ExpenseKindAggregateMonth,");
            stringBuilder.Append(" @ExpenseKindAggregateRevision,");
            stringBuilder.Append(" @ExpenseKindAggregateCode,");
            stringBuilder.Append(" @DefaultSetting)");
            // Only these five properties are read from the entity, and each name pairs with one
            // placeholder above.
            var param = new
            {
                ExpenseKindAggregateYear = entity.ExpenseKindAggregateYear,
                ExpenseKindAggregateMonth = entity.ExpenseKindAggregateMonth,
                ExpenseKindAggregateRevision = entity.ExpenseKindAggregateRevision,
                ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode,
                DefaultSetting = entity.DefaultSetting
            };
            // Returns the affected row count, 1 when the row is stored.
            return Connection.Execute(stringBuilder.ToString(), param);
        }

        /// <summary>
        /// DBに登録されているデータを削除する処理を実行します。
        /// </summary>
        /// <param name="expenseKindAggregateYear">入力項目集計形態年</param>
        /// <param name="expenseKindAggregateMonth">入力項目集計形態月</param>
        /// <param name="expenseKindAggregateRevision">入力項目集計形態版</param>
        public int Delete(
            string expenseKindAggregateYear,
            string expenseKindAggregateMonth,
            short expenseKindAggregateRevision
        )
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("DELETE FROM C_DetailsToExpenseKindAggregates");
            // Only year, month and revision are matched, so all aggregate codes of that version
            // are removed together.
            stringBuilder.Append(" WHERE ExpenseKindAggregateYear = @ExpenseKindAggregateYear");
            stringBuilder.Append(" AND ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            stringBuilder.Append(" AND ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");

            var param = new
            {
                ExpenseKindAggregateYear = expenseKindAggregateYear,
                ExpenseKindAggregateMonth = expenseKindAggregateMonth,
                ExpenseKindAggregateRevision = expenseKindAggregateRevision
            };
            // Returns the number of deleted rows, 0 when the version had no linked codes.
            return Connection.Execute(stringBuilder.ToString(), param);
        }
        #endregion
    }
}
