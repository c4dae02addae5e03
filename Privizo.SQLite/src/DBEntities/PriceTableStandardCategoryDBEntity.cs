/*
 * Holds one price table standard category: a code, its name and a display order. The
 * three-argument constructor copies them without checks. The empty constructor leaves the code and
 * name null and the order 0.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 価格表標準区分のデータベースエンティティクラス
	/// </summary>
	public sealed class PriceTableStandardCategoryDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PriceTableStandardCategoryDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="priceTableStandardCategoryCode">価格表標準名称コード</param>
        /// <param name="priceTableStandardCategoryName">価格表標準名称名称</param>
        /// <param name="displayOrder">表示順序</param>
        public PriceTableStandardCategoryDBEntity(string priceTableStandardCategoryCode, string priceTableStandardCategoryName, long displayOrder)
        {
            // Code and name are both strings, so passing them swapped compiles; a null or empty
            // code is stored as given.
            this.PriceTableStandardCategoryCode = priceTableStandardCategoryCode;
            this.PriceTableStandardCategoryName = priceTableStandardCategoryName;
            // The display order is a long and may repeat, because nothing here keeps it unique.
            this.DisplayOrder = displayOrder;
        }

        /// <summary>
        /// 価格表標準名称コード
        /// </summary>
        public string PriceTableStandardCategoryCode { get; set; }

        /// <summary>
        /// 価格表標準名称名称
        /// </summary>
        public string PriceTableStandardCategoryName { get; set; }

        /// <summary>
        /// 表示順序
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
