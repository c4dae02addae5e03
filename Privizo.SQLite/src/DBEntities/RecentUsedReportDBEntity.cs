using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 最近使った様式情報のデータベースエンティティクラス
	/// </summary>
	public sealed class RecentUsedReportDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 様式年
		/// </summary>
		public string ReportYear { get; set; }

		/// <summary>
		/// 様式月
		/// </summary>
		public string ReportMonth { get; set; }

		/// <summary>
		/// 様式改訂数
		/// </summary>
		public short ReportRevision { get; set; }

		/// <summary>
		/// 様式分類コード
		/// </summary>
		public string ReportCategoryCode { get; set; }

		/// <summary>
		/// 様式コード
		/// </summary>
		public string ReportCode { get; set; }

		/// <summary>
		/// 表示順序
		/// </summary>
		public long DisplayOrder { get; set; }
    }
}
