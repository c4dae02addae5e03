/*
 * Wraps one report selection (year, month, revision, category code and name) as a list entry whose
 * DisplayValue combines the period with the category. The values are fixed by the constructor
 * through private setters.
 */
namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls
{
	public class UnitPriceKindToReportListItemViewModel
	{
		#region 指定時の値

		public string ReportYear { get; private set; }
		public string ReportMonth { get; private set; }
		public short ReportRevision { get; private set; }
		public string ReportCategoryCode { get; private set; }
		public string ReportCategoryName { get; private set; }

		#endregion

		#region 表示用の値

		/// <summary>
		/// 表示用の値
		/// </summary>
		public string DisplayValue
		{
			get
			{
				// The text is rebuilt on each read from GetDisplayYear's result, then " - ", then
				// the code and name joined by a full-width colon. Code "02" and name "B" give " -
				// 02：B".
				return $"{Privizo.Common.Converter.FormatConverter.GetDisplayYear(this.ReportYear, this.ReportMonth, this.ReportRevision)} - {$"{this.ReportCategoryCode}：{this.ReportCategoryName}"}";
			}
		}

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="reportYear">帳票年度</param>
		/// <param name="reportMonth">帳票月</param>
		/// <param name="reportRevision">帳票改訂版数</param>
		/// <param name="reportCategoryCode">帳票カテゴリコード</param>
		/// <param name="reportCategoryName">帳票カテゴリ名</param>
		public UnitPriceKindToReportListItemViewModel(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode, string reportCategoryName)
		{
			this.ReportYear = reportYear;
			this.ReportMonth = reportMonth;
			this.ReportRevision = reportRevision;
			this.ReportCategoryCode = reportCategoryCode;
			this.ReportCategoryName = reportCategoryName;
		}

		#endregion
	}
}
