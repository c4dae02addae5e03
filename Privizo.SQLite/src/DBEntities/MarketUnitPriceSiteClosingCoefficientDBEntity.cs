using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 市場単価現場終い係数のデータベースエンティティクラス
	/// </summary>
	public class MarketUnitPriceSiteClosingCoefficientDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 係数コード
		/// </summary>
		public string CoefficientCode { get; set; }

		/// <summary>
		/// 施工対象コード
		/// </summary>
		public string AccomplishCode { get; set; }

		/// <summary>
		/// 係数名称
		/// </summary>
		public string CoefficientName { get; set; }

		/// <summary>
		/// 係数分類
		/// </summary>
		public string CoefficientSection { get; set; }

		/// <summary>
		/// 係数
		/// </summary>
		public decimal Coefficient { get; set; }
    }
}
