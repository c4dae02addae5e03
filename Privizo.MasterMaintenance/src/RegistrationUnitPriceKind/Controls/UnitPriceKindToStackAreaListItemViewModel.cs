/*
 * Wraps one stack-area selection (year, month, revision, orderer category code and name) for
 * display in a list. The constructor assigns all five values through private setters, and
 * DisplayValue derives its text from them on each read.
 */
namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls
{
	public class UnitPriceKindToStackAreaListItemViewModel
	{
		#region 指定時の値

		public string StackAreaYear { get; private set; }
		public string StackAreaMonth { get; private set; }
		public short StackAreaRevision { get; private set; }
		public string StackAreaOrdererCategoryCode { get; private set; }
		public string StackAreaOrdererCategoryName { get; private set; }

		#endregion

		#region 表示用の値

		/// <summary>
		/// 表示用の値
		/// </summary>
		public string DisplayValue
		{
			get
			{
				// GetDisplayYear formats the year, month and revision. The orderer category
				// follows after " - " as the code, a full-width colon and the name, for example "
				// - 04：D". Null parts appear as empty text.
				return $"{Privizo.Common.Converter.FormatConverter.GetDisplayYear(this.StackAreaYear, this.StackAreaMonth, this.StackAreaRevision)} - {$"{this.StackAreaOrdererCategoryCode}：{this.StackAreaOrdererCategoryName}"}";
			}
		}

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="stackAreaYear">スタックエリアデータの年度</param>
		/// <param name="stackAreaMonth">スタックエリアデータの月</param>
		/// <param name="stackAreaRevision">スタックエリアデータの改訂版数</param>
		/// <param name="stackAreaOrdererCategoryCode">スタックエリアデータの発注者区分コード</param>
		/// <param name="stackAreaOrdererCategoryName">スタックエリアデータの発注者区分名</param>
		public UnitPriceKindToStackAreaListItemViewModel(string stackAreaYear, string stackAreaMonth, short stackAreaRevision, string stackAreaOrdererCategoryCode, string stackAreaOrdererCategoryName)
		{
			this.StackAreaYear = stackAreaYear;
			this.StackAreaMonth = stackAreaMonth;
			this.StackAreaRevision = stackAreaRevision;
			this.StackAreaOrdererCategoryCode = stackAreaOrdererCategoryCode;
			this.StackAreaOrdererCategoryName = stackAreaOrdererCategoryName;
		}

		#endregion
	}
}
