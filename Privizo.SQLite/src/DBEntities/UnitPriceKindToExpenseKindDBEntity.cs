/*
 * Lists expense kind data versions by year, month, revision and category code, which together form
 * the primary key. IsDefault marks which of these versions is the default. Nothing in this class
 * limits the flag to a single row.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報経費項目区分情報テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceKindToExpenseKindDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 経費項目区分年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string ExpenseKindYear { get; set; }
		/// <summary>
		/// 経費項目区分月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string ExpenseKindMonth { get; set; }
		/// <summary>
		/// 経費項目区分リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short ExpenseKindRevision { get; set; }
		/// <summary>
		/// 経費項目区分区分コード
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string ExpenseKindCategoryCode { get; set; }
		/// <summary>
		/// デフォルト状態
		/// </summary>
		public bool IsDefault { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindToExpenseKindDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="basicUnitPriceYear"></param>
		/// <param name="basicUnitPriceMonth"></param>
		/// <param name="basicUnitPriceRevision"></param>
		/// <param name="basicUnitPriceCategoryCode"></param>
		/// <param name="isDefault"></param>
		public UnitPriceKindToExpenseKindDBEntity(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode, bool isDefault)
		{
			// The parameters carry basic unit price names but map in order onto the expense kind
			// columns. The first goes to ExpenseKindYear, followed by month, revision and category
			// code, and the last goes to IsDefault.
			ExpenseKindYear = basicUnitPriceYear;
			ExpenseKindMonth = basicUnitPriceMonth;
			ExpenseKindRevision = basicUnitPriceRevision;
			ExpenseKindCategoryCode = basicUnitPriceCategoryCode;
			IsDefault = isDefault;
		}
	}
}
