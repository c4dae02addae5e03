using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 盛土スパン階層情報テーブルAccessクラス
	/// </summary>
	public class StackAreaHierarchyDBEntity : BaseDBEntity
	{
		/// <summary>
		/// ノード
		/// </summary>
		[Key, Column(Order = 0)]
		public long Node { get; set; }
		/// <summary>
		/// 親ノード
		/// </summary>
		public long ParentNode { get; set; }
		/// <summary>
		/// 盛土スパン情報年度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string StackAreaYear { get; set; }
		/// <summary>
		/// 盛土スパン情報月度
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public string StackAreaMonth { get; set; }
		/// <summary>
		/// 盛土スパン情報リビジョン
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public short StackAreaRevision { get; set; }
		/// <summary>
		/// 盛土スパン情報発注機関区分コード
		/// </summary>
		[Key]
		[Column(Order = 4)]
		public string StackAreaOrdererCategoryCode { get; set; }
		/// <summary>
		/// 盛土スパン情報盛土スパン
		/// </summary>
		[Key]
		[Column(Order = 5)]
		public string StackAreaCode { get; set; }
		/// <summary>
		/// 表示順
		/// </summary>
		public long DisplayOrder { get; set; }
	}
}
