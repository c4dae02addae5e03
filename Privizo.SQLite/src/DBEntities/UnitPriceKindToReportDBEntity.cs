/*
 * Lists report data versions by year, month, revision, category code and priority, and all five
 * are key columns in that order. Because priority belongs to the key, one version and category can
 * appear several times, for example once with priority 1 and once with priority 2.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報提出資料情報テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceKindToReportDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 提出資料年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string ReportYear { get; set; }
		/// <summary>
		/// 提出資料月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string ReportMonth { get; set; }
		/// <summary>
		/// 提出資料リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short ReportRevision { get; set; }
		/// <summary>
		/// 提出資料分類コード
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string ReportCategoryCode { get; set; }
		/// <summary>
		/// 優先度
		/// </summary>
		[Key]
		[Column(Order = 4)]
		public short Priority { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindToReportDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="reportYear"></param>
		/// <param name="reportMonth"></param>
		/// <param name="reportRevision"></param>
		/// <param name="reportCategoryCode"></param>
		/// <param name="priority"></param>
		public UnitPriceKindToReportDBEntity(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode, short priority)
		{
			// Takes the key parts in column order and stores them unchanged; a zero or negative
			// priority is kept as given.
			ReportYear = reportYear;
			ReportMonth = reportMonth;
			ReportRevision = reportRevision;
			ReportCategoryCode = reportCategoryCode;
			Priority = priority;
		}
	}
}
