/*
 * Holds the price table year, month and revision as one row. The parameterless constructor leaves
 * both strings null and the revision 0. The three-argument constructor copies all three values
 * unchanged.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 資材年月のデータベースエンティティクラス
	/// </summary>
	public sealed class PriceTableYearsDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PriceTableYearsDBEntity()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="priceTableYear">価格表年</param>
        /// <param name="priceTableMonth">価格表月</param>
        /// <param name="priceTableRevision">価格表改訂数</param>
        public PriceTableYearsDBEntity(string priceTableYear, string priceTableMonth, short priceTableRevision)
        {
            // Year and month are kept as the caller's text, so "5" and "05" are stored as
            // different values.
            this.PriceTableYear = priceTableYear;
            this.PriceTableMonth = priceTableMonth;
            // The revision is a short, stored with no sign or range check.
            this.PriceTableRevision = priceTableRevision;
        }

        /// <summary>
        /// 価格表年
        /// </summary>
        public string PriceTableYear { get; set; }

        /// <summary>
        /// 価格表月
        /// </summary>
        public string PriceTableMonth { get; set; }

        /// <summary>
        /// 価格表改訂数
        /// </summary>
        public short PriceTableRevision { get; set; }
    }
}
