namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 現場終い補正のデータベースエンティティクラス
	/// </summary>
	public sealed class SiteClosingCorrectionDBEntity
	{
		/// <summary>
		/// 現場終い区分
		/// </summary>
		public short SiteClosingSection { get; set; }

		/// <summary>
		/// 市場単価補正表記
		/// </summary>
		public string MarketUnitPriceCorrectionDisplayName { get; set; }

		/// <summary>
		/// 市場単価補正アイコンファイル名
		/// </summary>
		public string MarketUnitPriceCorrectionIconFileName { get; set; }

		/// <summary>
		/// 標準単価補正アイコン表記
		/// </summary>
		public string StandardUnitPriceCorrectionDisplayName { get; set; }

		/// <summary>
		/// 標準単価補正アイコンファイル名
		/// </summary>
		public string StandardUnitPriceCorrectionIconFileName { get; set; }
    }
}
