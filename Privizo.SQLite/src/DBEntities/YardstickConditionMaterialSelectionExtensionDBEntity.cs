using Privizo.SQLite.DBEntities.Bases;
using Privizo.Types;

using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料条件資材選択情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickConditionMaterialSelectionExtensionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		public string YardstickCode { get; set; }
		/// <summary>
		/// 積算資料条件コード
		/// </summary>
		public string ConditionCode { get; set; }
		/// <summary>
		/// 積算資料条件条件項目コード
		/// </summary>
		public string ConditionItemCode { get; set; }
		/// <summary>
		/// 積算資料条件資材基礎単価コード
		/// </summary>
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
		/// <summary>
		/// 基礎単価単価表示コード
		/// </summary>
		public string BasicUnitPriceDisplayCode { get; set; }
		/// <summary>
		/// 基礎単価単価名称
		/// </summary>
		public string BasicUnitPriceName { get; set; }
		/// <summary>
		/// 基礎単価単価名称かな
		/// </summary>
		public string BasicUnitPriceNameKana { get; set; }
		/// <summary>
		/// 基礎単価単価名称別名
		/// </summary>
		public string BasicUnitPriceNameAlias { get; set; }
		/// <summary>
		/// 基礎単価単価標準名称
		/// </summary>
		public string BasicUnitPriceStandardName { get; set; }
		/// <summary>
		/// 基礎単価単価種類
		/// </summary>
		[Column(TypeName = "integer")]
		[Types.EnumType(typeof(BasicUnitPriceType))]
		public BasicUnitPriceType BasicUnitPriceType { get; set; }
		/// <summary>
		/// 基礎単価単位
		/// </summary>
		public string Unit { get; set; }
		/// <summary>
		/// 基礎単価単価
		/// </summary>
		public string UnitPrice { get; set; }
		/// <summary>
		/// 基礎単価単価種別
		/// </summary>
		public string UnitPriceType { get; set; }
		/// <summary>
		/// 基礎単価資料
		/// </summary>
		public string Document { get; set; }
		/// <summary>
		/// 単価
		/// </summary>
		[Column(TypeName = "nvarchar(1024)")]
		public string SelectionUnitPrice { get; set; }
		/// <summary>
		/// 更新年月日
		/// </summary>
		[Column(TypeName = "nvarchar(9)")]
		public string UpdateDate { get; set; }
	}
}
