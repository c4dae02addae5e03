using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料情報経費項目区分集計テーブルEntityクラス
	/// </summary>
	public class YardstickToExpenseKindAggregateDBEntity
	{
		/// <summary>
		/// 積算資料年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickYear { get; set; }
		/// <summary>
		/// 積算資料月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string YardstickMonth { get; set; }
		/// <summary>
		/// 積算資料リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short YardstickRevision { get; set; }
		/// <summary>
		/// 積算資料発注機関区分コード
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string YardstickOrdererCategoryCode { get; set; }
		/// <summary>
		/// 積算資料2012年改定体系区分コード
		/// </summary>
		[Key]
		[Column(Order = 4)]
		public string YardstickStandardCategoryCode { get; set; }
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 5)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 積算資料単価項目区分集計コード
		/// </summary>
		[Key]
		[Column(Order = 6)]
		public string ExpenseKindAggregateCode { get; set; }
		/// <summary>
		/// 積算資料項目単価種類初期設定
		/// </summary>
		public short DefaultSetting { get; set; }
	}
}
