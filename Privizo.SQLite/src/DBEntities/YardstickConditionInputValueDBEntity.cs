using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料条件入力値情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickConditionInputValueDBEntity : BaseDBEntity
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
		[Key]
		[Column(Order = 2)]
		public long Node { get; set; }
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
