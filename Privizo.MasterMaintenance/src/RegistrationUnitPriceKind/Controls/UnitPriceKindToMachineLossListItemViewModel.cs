/*
 * Holds one machine-loss data selection (year, month, revision, category code and name) and turns
 * it into a single line of list text. The constructor sets every value once through private
 * setters, and DisplayValue rebuilds its text from them on each read, so the item does not change
 * after creation.
 */
namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls
{
	public class UnitPriceKindToMachineLossListItemViewModel
	{
		#region 指定時の値

		public string MachineLossYear { get; private set; }
		public string MachineLossMonth { get; private set; }
		public short MachineLossRevision { get; private set; }
		public string MachineLossCategoryCode { get; private set; }
		public string MachineLossCategoryName { get; private set; }

		#endregion

		#region 表示用の値

		/// <summary>
		/// 表示用の値
		/// </summary>
		public string DisplayValue
		{
			get
			{
				// The period text from GetDisplayYear is followed by " - " and the category code
				// and name, joined by a full-width colon. For code "01" and name "A" the tail is "
				// - 01：A". A null code or name appears as empty text.
				return $"{Privizo.Common.Converter.FormatConverter.GetDisplayYear(this.MachineLossYear, this.MachineLossMonth, this.MachineLossRevision)} - {$"{this.MachineLossCategoryCode}：{this.MachineLossCategoryName}"}";
			}
		}

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="machineLossYear">機械損失データの年度</param>
		/// <param name="machineLossMonth">機械損失データの月</param>
		/// <param name="machineLossRevision">機械損失データの改訂版数</param>
		/// <param name="machineLossCategoryCode">機械損失データのカテゴリコード</param>
		/// <param name="machineLossCategoryName">機械損失データのカテゴリ名</param>
		public UnitPriceKindToMachineLossListItemViewModel(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode, string machineLossCategoryName)
		{
			this.MachineLossYear = machineLossYear;
			this.MachineLossMonth = machineLossMonth;
			this.MachineLossRevision = machineLossRevision;
			this.MachineLossCategoryCode = machineLossCategoryCode;
			this.MachineLossCategoryName = machineLossCategoryName;
		}

		#endregion
	}
}
