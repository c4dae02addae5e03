/*
 * Holds one yearly edition of the expense item data, identified by a year, a month and a revision
 * number. Year and month are strings, so they keep whatever text the caller supplies.
 */
namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 経費項目年度別データベースエンティティです。
    /// </summary>
    public sealed class ExpenseKindYearsDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 経費項目年度を取得または設定します。
        /// </summary>
        /// <returns>経費項目年度</returns>
        public string ExpenseKindYear { get; set; }
        /// <summary>
        /// 経費項目月を取得または設定します。
        /// </summary>
        /// <returns>経費項目月</returns>
        public string ExpenseKindMonth { get; set; }
        /// <summary>
        /// 経費項目版数を取得または設定します。
        /// </summary>
        /// <returns>経費項目版数</returns>
        public short ExpenseKindRevision { get; set; }

        /// <summary>
        /// 経費項目年度別データベースエンティティを初期化します。
        /// </summary>
        public ExpenseKindYearsDBEntity()
        {
        }

        /// <summary>
        /// 【経費項目年度】【経費項目月】【経費項目版数】から値をセットした経費項目年度別データベースエンティティを初期化します。
        /// </summary>
        /// <param name="expenseKindYear">経費項目年度</param>
        /// <param name="expenseKindMonth">経費項目月</param>
        /// <param name="expenseKindRevision">経費項目版数</param>
        public ExpenseKindYearsDBEntity(string expenseKindYear, string expenseKindMonth, short expenseKindRevision)
        {
            // A record made with the parameterless constructor starts with null, null and 0 and is
            // filled through the setters. This constructor sets all three values at once and does
            // not check them.
            this.ExpenseKindYear = expenseKindYear;
            this.ExpenseKindMonth = expenseKindMonth;
            this.ExpenseKindRevision = expenseKindRevision;
        }
    }
}
