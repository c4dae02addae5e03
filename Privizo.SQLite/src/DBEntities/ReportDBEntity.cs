using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 様式情報のデータベースエンティティクラス
	/// </summary>
	public sealed class ReportDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 様式コード
		/// </summary>
		public string ReportCode { get; set; }

		/// <summary>
		/// 様式名
		/// </summary>
		public string ReportName { get; set; }

		/// <summary>
		/// 表示順序
		/// </summary>
		public long DisplayOrder { get; set; }
    }
}
