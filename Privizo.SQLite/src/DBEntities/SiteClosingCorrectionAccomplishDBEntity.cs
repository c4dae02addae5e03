using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 現場終い補正施工対象のデータベースエンティティクラス
	/// </summary>
	public sealed class SiteClosingCorrectionAccomplishDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 現場終い区分
		/// </summary>
		public short SiteClosingSection { get; set; }

		/// <summary>
		/// 施工対象コード
		/// </summary>
		public string AccomplishCode { get; set; }

		/// <summary>
		/// 施工対象順序
		/// </summary>
		public short AccomplishOrder { get; set; }

		/// <summary>
		/// ローカル施工対象名称
		/// </summary>
		public string LocalAccomplishName { get; set; }

		/// <summary>
		/// 初期設定フラグ
		/// </summary>
		public bool DefaultSetting { get; set; }
    }
}
