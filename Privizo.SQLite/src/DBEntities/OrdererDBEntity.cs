using Privizo.SQLite.DBEntities.Bases;
using Privizo.Types;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 発注者情報のデータベースエンティティクラス
	/// </summary>
	public sealed class OrdererDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 発注者コード
		/// </summary>
		public string OrdererCode { get; set; }

		/// <summary>
		/// 発注者名
		/// </summary>
		public string OrdererName { get; set; }

		/// <summary>
		/// 積み上げ 初期値
		/// </summary>
		public StackViewType DefaultStackViewType { get; set; }

		/// <summary>
		/// 積み上げ固定レベル 初期値
		/// </summary>
		public int DefaultStackFixLevel { get; set; }

		/// <summary>
		/// 表示順序
		/// </summary>
		public long DisplayOrder { get; set; }
    }
}
