using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料条件拡張情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickConditionExtensionDBEntity : BaseDBEntity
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
		/// ノード
		/// </summary>
		public long Node { get; set; }
		/// <summary>
		/// 親ノード
		/// </summary>
		public long ParentNode { get; set; }
		/// <summary>
		/// 積算資料条件条件項目画面コード
		/// </summary>
		public string ConditionItemDisplayCode { get; set; }
		/// <summary>
		/// 積算資料条件条件項目コード
		/// </summary>
		public string ConditionItemCode { get; set; }
		/// <summary>
		/// 積算資料条件条件名
		/// </summary>
		public string ConditionTitle { get; set; }
		/// <summary>
		/// 積算資料条件条件名別名
		/// </summary>
		public string ConditionTitleAlias { get; set; }
		/// <summary>
		/// 積算資料条件入力型
		/// </summary>
		public string InputType { get; set; }
		/// <summary>
		/// 積算資料条件条件変換データ
		/// </summary>
		public string ConditionConvertData { get; set; }
		/// <summary>
		/// 積算資料条件推奨計算式
		/// </summary>
		public string RecommendFormula { get; set; }
		/// <summary>
		/// 積算資料条件PDF照合不可
		/// </summary>
		public bool CanNotPDFMatching { get; set; }
		/// <summary>
		/// 積算資料条件注釈
		/// </summary>
		public string Annotation { get; set; }
		/// <summary>
		/// 積算資料条件表示順
		/// </summary>
		public long DisplayOrder { get; set; }
		/// <summary>
		/// 積算資料条件選択値
		/// </summary>
		public string SelectionValue { get; set; }
		/// <summary>
		/// 積算資料条件既定値計算式
		/// </summary>
		public string DefaultInputValueFormula { get; set; }
		/// <summary>
		/// 積算資料条件プレースホルダー値計算式
		/// </summary>
		public string PlaceHolderValueFormula { get; set; }
		/// <summary>
		/// 積算資料条件入力チェック計算式
		/// </summary>
		public string InputCheckFormula { get; set; }
	}
}
