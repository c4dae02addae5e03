using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 現場終い補正種別のデータベースエンティティクラス
	/// </summary>
	public sealed class SiteClosingCorrectionKindDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 現場終い区分
		/// </summary>
		public short SiteClosingSection { get; set; }

		/// <summary>
		/// 補正種別順序
		/// </summary>
		public short CorrectionKindSequence { get; set; }

		/// <summary>
		/// 補正種別名称
		/// </summary>
		public string CorrectionKindName { get; set; }
    }
}
