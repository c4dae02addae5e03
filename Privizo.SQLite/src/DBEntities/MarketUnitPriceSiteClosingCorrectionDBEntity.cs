using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 市場単価現場終い補正のデータベースエンティティクラス
	/// </summary>
	public class MarketUnitPriceSiteClosingCorrectionDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 基礎単価コード
		/// </summary>
		public string BasicUnitPriceCode { get; set; }

		/// <summary>
		/// 基礎単価順序
		/// </summary>
		public short BasicUnitPriceSequence { get; set; }

		/// <summary>
		/// 係数コード
		/// </summary>
		public string CoefficientCode { get; set; }
    }
}
