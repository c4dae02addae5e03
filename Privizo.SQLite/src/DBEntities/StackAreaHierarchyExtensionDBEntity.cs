using Privizo.SQLite.DBEntities.Bases;
using Privizo.Types;

using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 盛土スパン階層情報拡張情報テーブルAccessクラス
	/// </summary>
	public sealed class StackAreaHierarchyExtensionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// ノード
		/// </summary>
		public long Node { get; set; }
		/// <summary>
		/// 親ノード
		/// </summary>
		public long ParentNode { get; set; }
		/// <summary>
		/// 盛土スパンコード
		/// </summary>
		public string StackAreaCode { get; set; }
		/// <summary>
		/// 盛土スパン名
		/// </summary>
		public string StackAreaName { get; set; }
		/// <summary>
		/// 盛土区分
		/// </summary>
		[Column(TypeName = "integer")]
		[Types.EnumType(typeof(StackAreaType))]
		public StackAreaType StackAreaType { get; set; }
		/// <summary>
		/// 表示順
		/// </summary>
		public long DisplayOrder { get; set; }
	}
}
