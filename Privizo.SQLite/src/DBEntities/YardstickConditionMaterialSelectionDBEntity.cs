using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料条件資材選択情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickConditionMaterialSelectionDBEntity : BaseDBEntity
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
		/// 積算資料条件条件項目コード
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public string ConditionItemCode { get; set; }
		/// <summary>
		/// 積算資料条件資材基礎単価コード
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string BasicUnitPriceCode { get; set; }
		/// <summary>
		/// 積算資料条件推奨計算式
		/// </summary>
		public string RecommendFormula { get; set; }
		/// <summary>
		/// 積算資料条件備考
		/// </summary>
		public string Remarks { get; set; }
		/// <summary>
		/// 積算資料条件表示順
		/// </summary>
		public long DisplayOrder { get; set; }
	}
}
