/*
 * Represents one price-table selection for a list: a standard period, the table's own period, and
 * an orderer category, where each period is a year, month and revision. The constructor fills all
 * eight values once and nothing else in the class changes them. DisplayValue formats only the
 * table's own period and the orderer category, so the standard period travels with the item
 * without appearing in its text.
 */
namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls
{
	public class UnitPriceKindToPriceTableListItemViewModel
	{
		#region 指定時の値

		public string PriceTableStandardYear { get; private set; }
		public string PriceTableStandardMonth { get; private set; }
		public short PriceTableStandardRevision { get; private set; }
		public string PriceTableYear { get; private set; }
		public string PriceTableMonth { get; private set; }
		public short PriceTableRevision { get; private set; }
		public string PriceTableOrdererCategoryCode { get; private set; }
		public string PriceTableOrdererCategoryName { get; private set; }

		#endregion

		#region 表示用の値

		/// <summary>
		/// 表示用の値
		/// </summary>
		public string DisplayValue
		{
			get
			{
				// The period part comes from GetDisplayYear with PriceTableYear, PriceTableMonth
				// and PriceTableRevision. A category of "01" and "A" then adds " - 01：A" with a
				// full-width colon.
				return $"{Privizo.Common.Converter.FormatConverter.GetDisplayYear(this.PriceTableYear, this.PriceTableMonth, this.PriceTableRevision)} - {$"{this.PriceTableOrdererCategoryCode}：{this.PriceTableOrdererCategoryName}"}";
			}
		}

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="priceTableStandardYear">価格表基準の年度</param>
		/// <param name="priceTableStandardMonth">価格表基準の月</param>
		/// <param name="priceTableStandardRevision">価格表基準の改訂版数</param>
		/// <param name="priceTableYear">価格表の年度</param>
		/// <param name="priceTableMonth">価格表の月</param>
		/// <param name="priceTableRevision">価格表の改訂版数</param>
		/// <param name="priceTableOrdererCategoryCode">価格表の発注者区分コード</param>
		/// <param name="priceTableOrdererCategoryName">価格表の発注者区分名</param>
		public UnitPriceKindToPriceTableListItemViewModel(string priceTableStandardYear, string priceTableStandardMonth, short priceTableStandardRevision, string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode, string priceTableOrdererCategoryName)
		{
			// The standard and table periods have identical parameter types, so swapping the two
			// groups would still compile but would change what DisplayValue shows.
			this.PriceTableStandardYear = priceTableStandardYear;
			this.PriceTableStandardMonth = priceTableStandardMonth;
			this.PriceTableStandardRevision = priceTableStandardRevision;
			this.PriceTableYear = priceTableYear;
			this.PriceTableMonth = priceTableMonth;
			this.PriceTableRevision = priceTableRevision;
			this.PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode;
			this.PriceTableOrdererCategoryName = priceTableOrdererCategoryName;
		}

		#endregion
	}
}
