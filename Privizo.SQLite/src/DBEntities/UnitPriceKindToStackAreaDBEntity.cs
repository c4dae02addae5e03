/*
 * Lists the stockpile area data versions for each orderer category. Year, month, revision and
 * orderer category code form the primary key in that order, and the table has no other columns.
 * The same four values begin the key of the stockpile area table, which adds the area code as a
 * fifth part.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報盛土スパン情報テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceKindToStackAreaDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 盛土スパン情報年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string StackAreaYear { get; set; }
		/// <summary>
		/// 盛土スパン情報月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string StackAreaMonth { get; set; }
		/// <summary>
		/// 盛土スパン情報リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short StackAreaRevision { get; set; }
		/// <summary>
		/// 盛土スパン情報発注機関区分コード
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string StackAreaOrdererCategoryCode { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindToStackAreaDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="stackAreaYear"></param>
		/// <param name="stackAreaMonth"></param>
		/// <param name="stackAreaRevision"></param>
		/// <param name="stackAreaOrdererCategoryCode"></param>
		public UnitPriceKindToStackAreaDBEntity(string stackAreaYear, string stackAreaMonth, short stackAreaRevision, string stackAreaOrdererCategoryCode)
		{
			// Stores the four key parts unchanged, without validation.
			StackAreaYear = stackAreaYear;
			StackAreaMonth = stackAreaMonth;
			StackAreaRevision = stackAreaRevision;
			StackAreaOrdererCategoryCode = stackAreaOrdererCategoryCode;
		}
	}
}
