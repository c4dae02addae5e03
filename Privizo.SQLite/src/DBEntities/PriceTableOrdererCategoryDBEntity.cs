/*
 * Holds one price table orderer category: a code, its name and a display order. The three-argument
 * constructor copies them without checks. The empty constructor leaves the code and name null and
 * the order 0.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 価格表発注者区分のデータベースエンティティクラス
	/// </summary>
	public sealed class PriceTableOrdererCategoryDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PriceTableOrdererCategoryDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="priceTableOrdererCategoryCode">価格表発注者区分コード</param>
        /// <param name="priceTableOrdererCategoryName">価格表発注者名称</param>
        /// <param name="displayOrder">表示順序</param>
        public PriceTableOrdererCategoryDBEntity(string priceTableOrdererCategoryCode, string priceTableOrdererCategoryName, long displayOrder)
        {
            // Code and name are both strings, so passing them swapped compiles; a null or empty
            // code is stored as given.
            this.PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode;
            this.PriceTableOrdererCategoryName = priceTableOrdererCategoryName;
            // The display order is a long, and nothing here keeps it unique.
            this.DisplayOrder = displayOrder;
        }

        /// <summary>
        /// 価格表発注者区分コード
        /// </summary>
        public string PriceTableOrdererCategoryCode { get; set; }

        /// <summary>
        /// 価格表発注者名称
        /// </summary>
        public string PriceTableOrdererCategoryName { get; set; }

        /// <summary>
        /// 表示順序
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
