/*
 * Links a reference-material standard version to the reference-material versions it covers. Each
 * row holds the standard's year, month and revision, then the material's year, month and revision
 * and its orderer category code, and all seven form the primary key in that order. DisplayOrder is
 * the only column outside the key. As a result, one standard version may list several material
 * versions, and one material version may appear under several standard versions or categories.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報参考資料情報テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceKindToPriceTableDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 参考資料標準年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string PriceTableStandardYear { get; set; }
		/// <summary>
		/// 参考資料標準月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string PriceTableStandardMonth { get; set; }
		/// <summary>
		/// 参考資料標準リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short PriceTableStandardRevision { get; set; }
		/// <summary>
		/// 参考資料年度
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string PriceTableYear { get; set; }
		/// <summary>
		/// 参考資料月度
		/// </summary>
		[Key]
		[Column(Order = 4)]
		public string PriceTableMonth { get; set; }
		/// <summary>
		/// 参考資料リビジョン
		/// </summary>
		[Key]
		[Column(Order = 5)]
		public short PriceTableRevision { get; set; }
		/// <summary>
		/// 参考資料発注機関区分コード
		/// </summary>
		[Key]
		[Column(Order = 6)]
		public string PriceTableOrdererCategoryCode { get; set; }
		/// <summary>
		/// 表示順
		/// </summary>
		public long DisplayOrder { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindToPriceTableDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="priceTableStandardYear"></param>
		/// <param name="priceTableStandardMonth"></param>
		/// <param name="priceTableStandardRevision"></param>
		/// <param name="priceTableYear"></param>
		/// <param name="priceTableMonth"></param>
		/// <param name="priceTableRevision"></param>
		/// <param name="priceTableOrdererCategoryCode"></param>
		/// <param name="displayOrder"></param>
		public UnitPriceKindToPriceTableDBEntity(string priceTableStandardYear, string priceTableStandardMonth, short priceTableStandardRevision, string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode, long displayOrder)
		{
			// Arguments follow the key column order: the standard fields come first, then the
			// material fields, then the category code, with the display order last. Both revisions
			// are shorts and all year and month values are strings. Swapping them, for example
			// passing the standard revision where the material revision belongs, still compiles
			// and saves a different key without any error.
			PriceTableStandardYear = priceTableStandardYear;
			PriceTableStandardMonth = priceTableStandardMonth;
			PriceTableStandardRevision = priceTableStandardRevision;
			PriceTableYear = priceTableYear;
			PriceTableMonth = priceTableMonth;
			PriceTableRevision = priceTableRevision;
			PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode;
			DisplayOrder = displayOrder;
		}
	}
}
