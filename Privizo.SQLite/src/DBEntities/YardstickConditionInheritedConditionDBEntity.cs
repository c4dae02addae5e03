using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料条件継承条件情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickConditionInheritedConditionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 積算資料条件コード
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string ConditionCode { get; set; }
		/// <summary>
		/// 継承元条件条件項目コード
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public string ConditionItemCode { get; set; }
		/// <summary>
		/// 継承元単価表種類
		/// </summary>
		public string InheritedPriceTableType { get; set; }
		/// <summary>
		/// 継承元単価表コード
		/// </summary>
		public string InheritedPriceTableCode { get; set; }
		/// <summary>
		/// 継承元条件コード
		/// </summary>
		public string InheritedConditionCode { get; set; }
		/// <summary>
		/// 継承元条件条件項目コード
		/// </summary>
		public string InheritedConditionItemCode { get; set; }
	}
}
