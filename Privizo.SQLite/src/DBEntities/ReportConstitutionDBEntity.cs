using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 様式構成テンプレート情報のデータベースエンティティクラス
	/// </summary>
	public sealed class ReportConstitutionDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 様式コード
		/// </summary>
		public string ReportCode { get; set; }

		/// <summary>
		/// 様式テンプレートコード
		/// </summary>
		public string ReportTemplateCode { get; set; }

		/// <summary>
		/// 構成順序
		/// </summary>
		public short ConstitutionSequence { get; set; }
    }
}
