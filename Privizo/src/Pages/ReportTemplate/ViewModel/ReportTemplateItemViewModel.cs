/*
 * Holds one report list entry as bindable properties. The first constructor puts a file path into
 * the report code and leaves year, month, revision and category at their defaults. Because the
 * year stays empty, such entries are never written to the recently used history. The second
 * constructor takes the keys from its arguments and the code and name from the entity.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.SQLite.DBEntities;

namespace Privizo.Pages.ReportTemplate.ViewModel
{
	public class ReportTemplateItemViewModel : BindableBase
	{
		#region バインディング用プロパティー

		/// <summary>
		/// 帳票年度
		/// </summary>
		public ReactivePropertySlim<string> RpReportYear { get; } = new ReactivePropertySlim<string>();

		/// <summary>
		/// 帳票月
		/// </summary>
		public ReactivePropertySlim<string> RpReportMonth { get; } = new ReactivePropertySlim<string>();

		/// <summary>
		/// 帳票リビジョン
		/// </summary>
		public ReactivePropertySlim<short> RpReportRevision { get; } = new ReactivePropertySlim<short>();

		/// <summary>
		/// 帳票区分コード
		/// </summary>
		public ReactivePropertySlim<string> RpReportCategoryCode { get; } = new ReactivePropertySlim<string>();

		/// <summary>
		/// 帳票コード
		/// </summary>
		public ReactivePropertySlim<string> RpReportCode { get; } = new ReactivePropertySlim<string>();

		/// <summary>
		/// 帳票名
		/// </summary>
		public ReactivePropertySlim<string> RpReportName { get; } = new ReactivePropertySlim<string>();
		#endregion

		public ReportTemplateItemViewModel(string filePath, string name)
		{
			this.RpReportCode.Value = filePath;
			this.RpReportName.Value = name;
		}
		public ReportTemplateItemViewModel(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode, ReportDBEntity entity)
		{
			// Year, month, revision, category and code together identify this entry when the
			// recent list is rebuilt after an output.
			this.RpReportYear.Value = reportYear;
			this.RpReportMonth.Value = reportMonth;
			this.RpReportRevision.Value = reportRevision;
			this.RpReportCategoryCode.Value = reportCategoryCode;
			this.RpReportCode.Value = entity.ReportCode;
			this.RpReportName.Value = entity.ReportName;
		}
	}
}
