using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 現場終い基礎単価補正のデータベースエンティティクラス
	/// </summary>
	public sealed class SiteClosingBasicUnitPriceCorrectionDBEntity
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
		/// 対象基礎単価種別
		/// </summary>
		public short TargetBasicUnitPriceType { get; set; }

		/// <summary>
		/// 補正表示名
		/// </summary>
		public string CorrectionDisplayName { get; set; }

		/// <summary>
		/// 補正アイコンファイル名
		/// </summary>
		public string CorrectionIconFileName { get; set; }

		/// <summary>
		/// 補正対象
		/// </summary>
		public int CorrectionTarget { get; set; }

		/// <summary>
		/// 単価端数処理計算式
		/// </summary>
		public string UnitPriceRoundFormula { get; set; }
    }
}
