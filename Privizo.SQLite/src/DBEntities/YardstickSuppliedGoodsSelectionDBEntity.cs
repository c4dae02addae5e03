using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 支給品選択情報テーブルAccessクラス
	/// </summary>
	public class YardstickSuppliedGoodsSelectionDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 支給品選択構成通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short ConstitutionSequence { get; set; }
		/// <summary>
		/// 支給品選択単価項目
		/// </summary>
		public string ExpenseKindAggregateCode { get; set; }
		/// <summary>
		/// 支給品選択選択計算式
		/// </summary>
		public string SelectionFormula { get; set; }
	}
}
