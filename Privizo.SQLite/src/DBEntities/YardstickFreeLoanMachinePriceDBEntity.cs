using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 貸与品注入単価情報テーブルAccessクラス
	/// </summary>
	public class YardstickFreeLoanMachinePriceDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 貸与品注入単価構成通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short ConstitutionSequence { get; set; }
		/// <summary>
		/// 貸与品注入単価単価項目種類
		/// </summary>
		public string ExpenseKindAggregateCode { get; set; }
		/// <summary>
		/// 貸与品注入単価選択計算式
		/// </summary>
		public string SelectionFormula { get; set; }
		/// <summary>
		/// 貸与品注入単価入力型情報
		/// </summary>
		public string InputType { get; set; }
		/// <summary>
		/// 貸与品注入単価計算式
		/// </summary>
		public string Formula { get; set; }
		/// <summary>
		/// 貸与品注入単価端数処理計算式
		/// </summary>
		public string RoundFormula { get; set; }
	}
}
