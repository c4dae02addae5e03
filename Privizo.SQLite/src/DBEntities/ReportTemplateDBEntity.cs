using Privizo.SQLite.DBEntities.Bases;
using Privizo.Types;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 様式テンプレート情報のデータベースエンティティクラス
	/// </summary>
	public sealed class ReportTemplateDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 様式テンプレートコード
		/// </summary>
		public string ReportTemplateCode { get; set; }

		/// <summary>
		/// 様式テンプレート名
		/// </summary>
		public string ReportTemplateName { get; set; }

		/// <summary>
		/// 様式テンプレート種別
		/// </summary>
		public ReportTemplateType ReportTemplateType { get; set; }

		/// <summary>
		/// 様式テンプレートデータ
		/// </summary>
		public string ReportTemplateData { get; set; }
    }
}
