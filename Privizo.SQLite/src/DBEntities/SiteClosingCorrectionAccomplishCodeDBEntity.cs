using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 現場終い補正施工対象コードのデータベースエンティティクラス
	/// </summary>
	public class SiteClosingCorrectionAccomplishCodeDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 施工対象コード
		/// </summary>
		public string AccomplishCode { get; set; }

		/// <summary>
		/// 施工対象名称
		/// </summary>
		public string AccomplishName { get; set; }

		/// <summary>
		/// 備考
		/// </summary>
		public string Remarks { get; set; }
    }
}
