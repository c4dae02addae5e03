using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 率内訳のデータベースエンティティクラス
	/// </summary>
	public sealed class RateDetailDBEntity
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
		/// 率順序
		/// </summary>
		public short RateSequence { get; set; }

		/// <summary>
		/// 表示名
		/// </summary>
		public string DisplayName { get; set; }

		/// <summary>
		/// 下限値
		/// </summary>
		public string MinimumValue { get; set; }

		/// <summary>
		/// 上限値
		/// </summary>
		public string MaximumValue { get; set; }

		/// <summary>
		/// 率表示名
		/// </summary>
		public string RateDisplayName { get; set; }

		/// <summary>
		/// 率計算式
		/// </summary>
		public string RateFormula { get; set; }
    }
}
