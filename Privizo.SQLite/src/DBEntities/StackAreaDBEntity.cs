using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 盛土スパン情報テーブルAccessクラス
	/// </summary>
	public class StackAreaDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 盛土スパン情報年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string StackAreaYear { get; set; }
		/// <summary>
		/// 盛土スパン情報月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string StackAreaMonth { get; set; }
		/// <summary>
		/// 盛土スパン情報リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short StackAreaRevision { get; set; }
		/// <summary>
		/// 盛土スパン情報発注機関区分コード
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string StackAreaOrdererCategoryCode { get; set; }
		/// <summary>
		/// 盛土スパン情報盛土スパン
		/// </summary>
		[Key]
		[Column(Order = 4)]
		public string StackAreaCode { get; set; }
		/// <summary>
		/// 盛土スパン情報盛土スパン名
		/// </summary>
		public string StackAreaName { get; set; }
		/// <summary>
		/// 盛土スパン情報盛土区分
		/// </summary>
		public int StackAreaType { get; set; }
	}
}
