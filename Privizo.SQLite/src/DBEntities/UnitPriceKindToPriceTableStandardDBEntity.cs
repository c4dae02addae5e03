/*
 * Lists the reference-material standard versions, one row per year, month and revision, which
 * together form the primary key. IsDefault marks which version counts as the default. This class
 * does not limit that flag to a single row.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報参考資料標準情報テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceKindToPriceTableStandardDBEntity : BaseDBEntity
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
		/// デフォルト状態
		/// </summary>
		public bool IsDefault { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindToPriceTableStandardDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="priceTableStandardYear"></param>
		/// <param name="priceTableStandardMonth"></param>
		/// <param name="priceTableStandardRevision"></param>
		/// <param name="isDefault"></param>
		public UnitPriceKindToPriceTableStandardDBEntity(string priceTableStandardYear, string priceTableStandardMonth, short priceTableStandardRevision, bool isDefault)
		{
			// Fills the three key parts and the default flag in the order given, without
			// validation.
			PriceTableStandardYear = priceTableStandardYear;
			PriceTableStandardMonth = priceTableStandardMonth;
			PriceTableStandardRevision = priceTableStandardRevision;
			IsDefault = isDefault;
		}
	}
}
