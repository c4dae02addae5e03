using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 現場終い補正取扱現場終い区分のデータベースエンティティクラス
	/// </summary>
	public sealed class SiteClosingCorrectionRateDBEntity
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
		/// 補正種別順序
		/// </summary>
		public short CorrectionKindSequence { get; set; }

		/// <summary>
		/// 補正率
		/// </summary>
		public decimal CorrectionRate { get; set; }
    }
}
