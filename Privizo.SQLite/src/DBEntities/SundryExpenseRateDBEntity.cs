using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 諸経費率データ テーブルEntityクラス
	/// </summary>
	public sealed class SundryExpenseRateDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 基礎単価コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string BasicUnitPriceCode { get; set; }
		/// <summary>
		/// 基礎単価通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short BasicUnitPriceSequence { get; set; }
		/// <summary>
		/// 率
		/// </summary>
		public decimal Rate { get; set; }
	}
}
