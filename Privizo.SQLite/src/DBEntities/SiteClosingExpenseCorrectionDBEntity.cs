using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 現場管理費補正データ テーブルEntityクラス
	/// </summary>
	public sealed class SiteClosingExpenseCorrectionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 現場区分対象区分
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public short SiteClosingSection { get; set; }
		/// <summary>
		/// 工事種類分類通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short CorrectionKindSequence { get; set; }
		/// <summary>
		/// 計算式パラメータ
		/// </summary>
		public string FormulaParameter { get; set; }
	}
}
