/*
 * Holds one user-defined material row. It carries a price table code, condition codes, basic unit
 * price codes and names, a unit, the price as text, an aggregate category, a price type, a site
 * closing exclusion flag, an update date, remarks, a set of rounding settings and a display order.
 * Only the implicit parameterless constructor exists, and SetOriginalMaterialDBEntityProperties
 * fills all columns but one in a single call. Unlike in
 * OriginalBasicUnitPriceRoundSettingDBEntity, the rounding settings here are nullable, so a row
 * can carry no rounding values at all.
 */
using Privizo.SQLite.DBEntities.Bases;
using Privizo.Types;
using System;

namespace Privizo.SQLite.DBEntities
{
    /// <summary>
    /// 資材(オリジナル)のデータベースエンティティクラス
    /// </summary>
    public sealed class OriginalMaterialDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 価格表コード
		/// </summary>
		public string PriceTableCode { get; set; }

		/// <summary>
		/// 条件コード
		/// </summary>
		public string ConditionCode { get; set; }

		/// <summary>
		/// 条件細別コード
		/// </summary>
		public string ConditionItemCode { get; set; }

		/// <summary>
		/// 基礎単価コード
		/// </summary>
		public string BasicUnitPriceCode { get; set; }

		/// <summary>
		/// 基礎単価表示用コード
		/// </summary>
		public string BasicUnitPriceDisplayCode { get; set; }

		/// <summary>
		/// 基礎単価表示用補助コード
		/// </summary>
		public string BasicUnitPriceDisplaySubCode { get; set; }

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
		public string UnitPrice { get; set; }

		/// <summary>
		/// 基礎単価決定集計区分コード
		/// </summary>
		public string BasicUnitPriceAggregateCategoryCode { get; set; }

		/// <summary>
		/// 基礎単価種別
		/// </summary>
		public BasicUnitPriceType BasicUnitPriceType { get; set; }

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

		#region 基礎単価(オリジナル)端数処理設定

		/// <summary>
		/// 個別端数処理フラグ
		/// </summary>
		public bool? IsIndividualRoundSettingUnitPrice { get; set; }

		/// <summary>
		/// 円止まりフラグ
		/// </summary>
		public int? IsYenStop { get; set; }

		/// <summary>
		/// 円止まり桁位置
		/// </summary>
		public int? YenStopLength { get; set; }

		/// <summary>
		/// 円止まり処理方法
		/// </summary>
		public int? YenStopMethod { get; set; }

		/// <summary>
		/// 有効桁数フラグ
		/// </summary>
		public int? IsSignificantDigits { get; set; }

		/// <summary>
		/// 有効桁数の桁数
		/// </summary>
		public int? SignificantDigitsLength { get; set; }

		/// <summary>
		/// 有効桁数の処理方法
		/// </summary>
		public int? SignificantDigitsMethod { get; set; }

		/// <summary>
		/// 四捨五入の桁数
		/// </summary>
		public int? RoundLength { get; set; }

		/// <summary>
		/// 四捨五入の処理方法
		/// </summary>
		public int? RoundMethod { get; set; }

		#endregion

		/// <summary>
		/// 表示順序
		/// </summary>
		public long DisplayOrder { get; set; }

		/// <summary>
		/// The form without the site-closing flag and the rounding values: the row is a site-closing
		/// correction target and carries no rounding values.
		/// </summary>
		public void SetOriginalMaterialDBEntityProperties(
			string priceTableCode,
			string conditionCode,
			string conditionItemCode,
			string basicUnitPriceCode,
			string basicUnitPriceDisplayCode,
			string basicUnitPriceDisplaySubCode,
			string basicUnitPriceName,
			string basicUnitPriceStandardName,
			string unit,
			string unitPrice,
			string basicUnitPriceAggregateCategoryCode,
			BasicUnitPriceType basicUnitPriceType,
			DateTime updateDate,
			string remarks,
			long displayOrder
		)
		{
			SetOriginalMaterialDBEntityProperties(priceTableCode, conditionCode, conditionItemCode, basicUnitPriceCode, basicUnitPriceDisplayCode, basicUnitPriceDisplaySubCode,
				basicUnitPriceName, basicUnitPriceStandardName, unit, unitPrice, basicUnitPriceAggregateCategoryCode, basicUnitPriceType, false, updateDate, remarks,
				null, null, null, null, null, null, null, null, displayOrder);
		}

		/// <summary>
		/// Overwrites twenty-four properties from its arguments, in declaration order.
		/// IsIndividualRoundSettingUnitPrice has no parameter, so it keeps whatever value it had,
		/// which is null on a fresh instance. Ten string parameters lead the list, so positional
		/// mix-ups among the codes and names compile silently.
		/// </summary>
		public void SetOriginalMaterialDBEntityProperties(
			string priceTableCode,
			string conditionCode,
			string conditionItemCode,
			string basicUnitPriceCode,
			string basicUnitPriceDisplayCode,
			string basicUnitPriceDisplaySubCode,
			string basicUnitPriceName,
			string basicUnitPriceStandardName,
			string unit,
			string unitPrice,
			string basicUnitPriceAggregateCategoryCode,
			BasicUnitPriceType basicUnitPriceType,
			bool isNotSiteClosingCorrectionTarget,
			DateTime updateDate,
			string remarks,
			int? isYenStop,
			int? yenStopLength,
			int? yenStopMethod,
			int? isSignificantDigits,
			int? significantDigitsLength,
			int? significantDigitsMethod,
			int? roundLength,
			int? roundMethod,
			long displayOrder
		)
		{
			PriceTableCode = priceTableCode;
			ConditionCode = conditionCode;
			ConditionItemCode = conditionItemCode;
			BasicUnitPriceCode = basicUnitPriceCode;
			BasicUnitPriceDisplayCode = basicUnitPriceDisplayCode;
			BasicUnitPriceDisplaySubCode = basicUnitPriceDisplaySubCode;
			BasicUnitPriceName = basicUnitPriceName;
			BasicUnitPriceStandardName = basicUnitPriceStandardName;
			Unit = unit;
			// The unit price is copied as text with no parsing, so a value such as "1,200" or an
			// empty string is stored exactly as passed.
			UnitPrice = unitPrice;
			BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode;
			// The price type is the BasicUnitPriceType enum. As the language allows, an int cast
			// to it that matches no defined member is still stored.
			BasicUnitPriceType = basicUnitPriceType;
			IsNotSiteClosingCorrectionTarget = isNotSiteClosingCorrectionTarget;
			UpdateDate = updateDate;
			Remarks = remarks;
			// Each rounding value is a nullable int; a null argument passes through and replaces
			// any earlier value.
			IsYenStop = isYenStop;
			YenStopLength = yenStopLength;
			YenStopMethod = yenStopMethod;
			IsSignificantDigits = isSignificantDigits;
			SignificantDigitsLength = significantDigitsLength;
			SignificantDigitsMethod = significantDigitsMethod;
			RoundLength = roundLength;
			RoundMethod = roundMethod;
			// Each assignment is independent of the others, so the order of these lines does not
			// affect the result.
			DisplayOrder = displayOrder;
        }
    }
}
