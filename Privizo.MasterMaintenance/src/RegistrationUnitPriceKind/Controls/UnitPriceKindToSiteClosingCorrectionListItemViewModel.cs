/*
 * Describes one site-closing-correction selection as a bindable list item: a year, month and
 * revision, plus an orderer category code and name, all set once by the constructor. DisplayValue
 * combines the formatted period with the category each time it is read. The class derives from
 * Prism's BindableBase, but nothing here raises change notifications, so bound text stays as it
 * was created.
 */
using Prism.Mvvm;

namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls
{
	public class UnitPriceKindToSiteClosingCorrectionListItemViewModel : BindableBase
	{
		#region 指定時の値

		/// <summary>
		/// These getter-only auto-properties can be assigned only in the constructor, so no code
		/// can alter them afterwards.
		/// </summary>
		public string SiteClosingCorrectionYear { get; }
		public string SiteClosingCorrectionMonth { get; }
		public short SiteClosingCorrectionRevision { get; }
		public string SiteClosingCorrectionOrdererCategoryCode { get; }
		public string SiteClosingCorrectionOrdererCategoryName { get; }

		#endregion

		#region 表示用の値

		/// <summary>
		/// 表示用の値
		/// </summary>
		public string DisplayValue
		{
			get
			{
				// Unlike the other list item view models here, the code and name are joined by " :
				// ", an ASCII colon with spaces. Code "03" and name "C" give " - 03 : C".
				return $"{Privizo.Common.Converter.FormatConverter.GetDisplayYear(SiteClosingCorrectionYear, SiteClosingCorrectionMonth, SiteClosingCorrectionRevision)} - {SiteClosingCorrectionOrdererCategoryCode} : {SiteClosingCorrectionOrdererCategoryName}";
			}
		}

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="siteClosingCorrectionYear">現場清算補正データの年度</param>
		/// <param name="siteClosingCorrectionMonth">現場清算補正データの月</param>
		/// <param name="siteClosingCorrectionRevision">現場清算補正データの改訂版数</param>
		/// <param name="siteClosingCorrectionOrdererCategoryCode">現場清算補正データの発注者区分コード</param>
		/// <param name="siteClosingCorrectionOrdererCategoryName">現場清算補正データの発注者区分名</param>
		public UnitPriceKindToSiteClosingCorrectionListItemViewModel(string siteClosingCorrectionYear, string siteClosingCorrectionMonth, short siteClosingCorrectionRevision, string siteClosingCorrectionOrdererCategoryCode, string siteClosingCorrectionOrdererCategoryName)
		{
			this.SiteClosingCorrectionYear = siteClosingCorrectionYear;
			this.SiteClosingCorrectionMonth = siteClosingCorrectionMonth;
			this.SiteClosingCorrectionRevision = siteClosingCorrectionRevision;
			this.SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode;
			this.SiteClosingCorrectionOrdererCategoryName = siteClosingCorrectionOrdererCategoryName;
		}

		#endregion
	}
}
