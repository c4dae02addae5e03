using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 基礎単価(オリジナル)紐付けのデータベースエンティティクラス
	/// </summary>
	public class OriginalBasicUnitPriceToAggregateDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 基礎単価決定集計区分コード
		/// </summary>
		public string BasicUnitPriceAggregateCategoryCode { get; set; }

		/// <summary>
		/// 初期設定フラグ
		/// </summary>
		public bool DefaultSetting { get; set; }

		/// <summary>
		/// 表示順序
		/// </summary>
		public long DisplayOrder { get; set; }
    }
}
