/*
 * Wraps one basic unit price entry as a read-only list item: the constructor fixes year, month,
 * revision, category code and name, and DisplayValue joins them into one line for the list. Paste
 * in the unit price kind view model reads the year, month, revision and category code back to keep
 * BasicUnitPriceDisplayCodeStore in step with the list.
 */
using Privizo.Common.Converter;

namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls
{
	/// <summary>
	/// [ViewModel] 単価種類（基本単価）　コントロールビューモデルクラス
	/// </summary>
	public class UnitPriceKindToBasicUnitPriceListItemViewModel
	{
		/// <summary>最新つけ替え年度</summary>
		public string BasicUnitPriceYear { get; private set; }

		/// <summary>最新つけ替え月度</summary>
		public string BasicUnitPriceMonth { get; private set; }

		/// <summary>最新つけ替え回数</summary>
		public short BasicUnitPriceRevision { get; private set; }

		/// <summary>単価区分計上コード</summary>
		public string BasicUnitPriceCategoryCode { get; private set; }

		/// <summary>単価区分計上名</summary>
		public string BasicUnitPriceCategoryName { get; private set; }

		/// <summary>
		/// 表示名
		/// </summary>
		public string DisplayValue
		{
			// Builds "<period> - <code>：<name>", where the period text comes from
			// FormatConverter.GetDisplayYear and a full-width colon separates code and name; with
			// code "01" and name "A" the right half is "01：A".
			get { return string.Format("{0} - {1}", FormatConverter.GetDisplayYear(BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision), string.Format("{0}：{1}", BasicUnitPriceCategoryCode, BasicUnitPriceCategoryName)); }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="basicUnitPriceYear"></param>
		/// <param name="basicUnitPriceMonth"></param>
		/// <param name="basicUnitPriceRevision"></param>
		/// <param name="basicUnitPriceCategoryCode"></param>
		/// <param name="basicUnitPriceCategoryName"></param>
		public UnitPriceKindToBasicUnitPriceListItemViewModel(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode, string basicUnitPriceCategoryName)
		{
			this.BasicUnitPriceYear = basicUnitPriceYear;
			this.BasicUnitPriceMonth = basicUnitPriceMonth;
			this.BasicUnitPriceRevision = basicUnitPriceRevision;
			this.BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
			this.BasicUnitPriceCategoryName = basicUnitPriceCategoryName;
		}
	}
}
