using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 仮設経費率データ テーブルEntityクラス
	/// </summary>
	public sealed class TemporaryCostRateDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 基礎単価コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string BasicUnitPriceCode { get; set; }
		/// <summary>
		/// 基礎単価通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short BasicUnitPriceSequence { get; set; }
		/// <summary>
		/// 率通番
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short RateSequence { get; set; }
		/// <summary>
		/// 表示名称
		/// </summary>
		public string DisplayName { get; set; }
		/// <summary>
		/// 下限値
		/// </summary>
		public decimal? MinimumValue { get; set; }
		/// <summary>
		/// 上限値
		/// </summary>
		public decimal? MaximumValue { get; set; }
		/// <summary>
		/// 率
		/// </summary>
		public decimal Rate { get; set; }
	}
}
