/*
 * Lists the versions of the expense kind aggregate data, one row per year, month and revision. The
 * three values form the composite primary key in that column order. Two rows with the same three
 * values cannot both be saved, because they would share a key.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;



namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報経費項目区分集計情報テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceKindToExpenseKindAggregateDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 経費項目区分集計年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string ExpenseKindAggregateYear { get; set; }
		/// <summary>
		/// 経費項目区分集計月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string ExpenseKindAggregateMonth { get; set; }
		/// <summary>
		/// 経費項目区分集計リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short ExpenseKindAggregateRevision { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindToExpenseKindAggregateDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="expenseKindAggregateYear"></param>
		/// <param name="expenseKindAggregateMonth"></param>
		/// <param name="expenseKindAggregateRevision"></param>
		public UnitPriceKindToExpenseKindAggregateDBEntity(string expenseKindAggregateYear, string expenseKindAggregateMonth, short expenseKindAggregateRevision)
		{
			// Stores the key parts as given; year and month stay strings, so they keep whatever
			// format the caller passes.
			ExpenseKindAggregateYear = expenseKindAggregateYear;
			ExpenseKindAggregateMonth = expenseKindAggregateMonth;
			ExpenseKindAggregateRevision = expenseKindAggregateRevision;
		}
	}
}
