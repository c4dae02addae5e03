/*
 * Holds one user-defined basic unit price row: its codes, names, unit, decimal price, aggregate
 * category, site closing exclusion flag, update date, remarks and display order. Only the implicit
 * parameterless constructor exists. SetOriginalBasicUnitPriceDBEntityProperties overwrites every
 * column in one call. SetBasicUnitPriceAggregateCategoryCode changes only the category and leaves
 * the rest as it was.
 */
using Privizo.SQLite.DBEntities.Bases;
using System;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 基礎単価(オリジナル)のデータベースエンティティクラス
	/// </summary>
	public sealed class OriginalBasicUnitPriceDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 基礎単価コード
		/// </summary>
		public string BasicUnitPriceCode { get; set; }

		/// <summary>
		/// 基礎単価表示用コード
		/// </summary>
		public string BasicUnitPriceDisplayCode { get; set; }

		/// <summary>
		/// 基礎単価名称
		/// </summary>
		public string BasicUnitPriceName { get; set; }

		/// <summary>
		/// 基礎単価規格名称
		/// </summary>
		public string BasicUnitPriceStandardName { get; set; }

		/// <summary>
		/// 基礎単価単位
		/// </summary>
		public string Unit { get; set; }

		/// <summary>
		/// 単価
		/// </summary>
		public decimal UnitPrice { get; set; }

		/// <summary>
		/// 基礎単価決定集計区分コード
		/// </summary>
		public string BasicUnitPriceAggregateCategoryCode { get; set; }

		/// <summary>
		/// 現場終い補正対象外フラグ
		/// </summary>
		public bool IsNotSiteClosingCorrectionTarget { get; set; }

		/// <summary>
		/// 更新日付
		/// </summary>
		public DateTime UpdateDate { get; set; }

		/// <summary>
		/// 備考
		/// </summary>
		public string Remarks { get; set; }

		/// <summary>
		/// 表示順序
		/// </summary>
		public long DisplayOrder { get; set; }

		/// <summary>
		/// Overwrites all eleven columns from the arguments with no checks. The first four
		/// parameters are strings in a row, so a swapped name and standard name still compile and
		/// end up crossed.
		/// </summary>
		public void SetOriginalBasicUnitPriceDBEntityProperties(
			string basicUnitPriceCode,
			string basicUnitPriceDisplayCode,
			string basicUnitPriceName,
			string basicUnitPriceStandardName,
			string unit,
			decimal unitPrice,
			string basicUnitPriceAggregateCategoryCode,
			bool isNotSiteClosingCorrectionTarget,
			DateTime updateDate,
			string remarks,
			long displayOrder)
		{
			BasicUnitPriceCode = basicUnitPriceCode;
			BasicUnitPriceDisplayCode = basicUnitPriceDisplayCode;
			BasicUnitPriceName = basicUnitPriceName;
			BasicUnitPriceStandardName = basicUnitPriceStandardName;
			Unit = unit;
			// The price is a decimal, so it keeps exact decimal digits such as 1234.50 without
			// binary rounding.
			UnitPrice = unitPrice;
			BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode;
			IsNotSiteClosingCorrectionTarget = isNotSiteClosingCorrectionTarget;
			UpdateDate = updateDate;
			Remarks = remarks;
			DisplayOrder = displayOrder;
		}

		/// <summary>
		/// Changes only the aggregate category code; a null argument is stored as null.
		/// </summary>
		public void SetBasicUnitPriceAggregateCategoryCode(string basicUnitPriceAggregateCategoryCode)
		{
			BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode;
		}
	}
}
