using Privizo.SQLite.DBEntities.Bases;
using System;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 価格表一覧のデータベースエンティティクラス
	/// </summary>
	public sealed class PriceTableListDBEntity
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
		/// 価格表コード
		/// </summary>
		public string PriceTableCode { get; set; }

		/// <summary>
		/// 価格表種別
		/// </summary>
		public short PriceTableType { get; set; }

		/// <summary>
		/// 価格表表示用コード
		/// </summary>
		public string PriceTableDisplayCode { get; set; }

		/// <summary>
		/// 価格表名称
		/// </summary>
		public string PriceTableName { get; set; }

		/// <summary>
		/// 価格表規格名称
		/// </summary>
		public string PriceTableStandardName { get; set; }

		/// <summary>
		/// 価格表単位
		/// </summary>
		public string Unit { get; set; }

		/// <summary>
		/// 更新日付
		/// </summary>
		public DateTime UpdateDate { get; set; }

		/// <summary>
		/// 備考
		/// </summary>
		public string Remarks { get; set; }

		/// <summary>
		/// 表示順序
		/// </summary>
		public long DisplayOrder { get; set; }
    }
}
