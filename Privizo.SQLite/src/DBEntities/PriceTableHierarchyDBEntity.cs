using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 価格表階層情報のデータベースエンティティクラス
	/// </summary>
	public sealed class PriceTableHierarchyDBEntity
		: BaseDBEntity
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
		/// 要素種別
		/// </summary>
		public short ElementType { get; set; }

		/// <summary>
		/// 項目分類コード
		/// </summary>
		public string CategoryCode { get; set; }

		/// <summary>
		/// 項目分類名称
		/// </summary>
		public string CategoryName { get; set; }

		/// <summary>
		/// 価格表コード
		/// </summary>
		public string PriceTableCode { get; set; }

		/// <summary>
		/// 表示順序
		/// </summary>
		public long DisplayOrder { get; set; }
    }
}
