using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料条件配置情報テーブルAccessクラス
	/// </summary>
	public class YardstickConditionDeploymentDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 対象単価表コード
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string TargetPriceTableCode { get; set; }
		/// <summary>
		/// 対象単価表種類
		/// </summary>
		public string TargetPriceTableType { get; set; }
		/// <summary>
		/// 対象条件コード
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public string TargetConditionCode { get; set; }
		/// <summary>
		/// 対象条件条件項目コード
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string TargetConditionItemCode { get; set; }
		/// <summary>
		/// テキスト入力値
		/// </summary>
		public string TextInputValue { get; set; }
		/// <summary>
		/// 基礎単価コード
		/// </summary>
		public string BasicUnitPriceCode { get; set; }
		/// <summary>
		/// 名称
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// 標準名称
		/// </summary>
		public string StandardName { get; set; }
		/// <summary>
		/// 単位
		/// </summary>
		public string Unit { get; set; }
		/// <summary>
		/// 数量
		/// </summary>
		public decimal Quantity { get; set; }
		/// <summary>
		/// 単価
		/// </summary>
		public decimal UnitPrice { get; set; }
	}
}
