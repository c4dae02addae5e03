/*
 * Lists the basic unit price versions tied to a unit price kind. Each row holds year, month,
 * revision, category code and priority, and all five form the primary key in that order. Because
 * priority is part of the key, the same version and category may appear more than once, for
 * example with priorities 1 and 2.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報単価地区コードテーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceKindToBasicUnitPriceDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 基礎単価年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string BasicUnitPriceYear { get; set; }
		/// <summary>
		/// 基礎単価月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string BasicUnitPriceMonth { get; set; }
		/// <summary>
		/// 基礎単価リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short BasicUnitPriceRevision { get; set; }
		/// <summary>
		/// 基礎単価区分コード
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string BasicUnitPriceCategoryCode { get; set; }
		/// <summary>
		/// 通番
		/// </summary>
		[Key]
		[Column(Order = 4)]
		public short Priority { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindToBasicUnitPriceDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="basicUnitPriceYear"></param>
		/// <param name="basicUnitPriceMonth"></param>
		/// <param name="basicUnitPriceRevision"></param>
		/// <param name="basicUnitPriceCategoryCode"></param>
		/// <param name="priority"></param>
		public UnitPriceKindToBasicUnitPriceDBEntity(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode, short priority)
		{
			// Takes the five key parts in column order and stores them unchanged, without
			// validation.
			BasicUnitPriceYear = basicUnitPriceYear;
			BasicUnitPriceMonth = basicUnitPriceMonth;
			BasicUnitPriceRevision = basicUnitPriceRevision;
			BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
			Priority = priority;
		}
	}
}
