using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料条件選択不可情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickConditionDisableConditionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 積算資料条件無効条件通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short DisableConditionSequence { get; set; }
		/// <summary>
		/// 積算資料条件条件無効条件計算式
		/// </summary>
		public string DisableConditionFormula { get; set; }
		/// <summary>
		/// 積算資料条件条件コード
		/// </summary>
		public string DisableConditionCode { get; set; }
		/// <summary>
		/// 積算資料条件条件項目コード
		/// </summary>
		public string DisableConditionItemCode { get; set; }
	}
}
