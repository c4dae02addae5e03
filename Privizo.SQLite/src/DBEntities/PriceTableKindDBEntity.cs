/*
 * Holds, as one row, the applied year, month and revision for the yardstick and for the
 * construction package. The six-argument constructor copies both triples unchanged. The
 * parameterless one leaves the strings null and both revisions 0.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 価格表種別のデータベースエンティティクラス
	/// </summary>
	public sealed class PriceTableKindDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PriceTableKindDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="yardstickYear">適用年度</param>
        /// <param name="yardstickMonth">適用月</param>
        /// <param name="yardstickRevision">適用改訂数</param>
        /// <param name="constructionPackageYear">適用工事工種年度</param>
        /// <param name="constructionPackageMonth">適用工事工種月</param>
        /// <param name="constructionPackageRevision">適用工事工種改訂数</param>
        public PriceTableKindDBEntity(string yardstickYear, string yardstickMonth, short yardstickRevision, string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision)
        {
            // Both triples have the same types (string, string, short), so passing the
            // construction package values first still compiles and stores them under the yardstick
            // columns.
            this.YardstickYear = yardstickYear;
            this.YardstickMonth = yardstickMonth;
            // Revisions are shorts, and no range or sign check is made.
            this.YardstickRevision = yardstickRevision;
            // Year and month stay as text, so "4" and "04" are stored as different values.
            this.ConstructionPackageYear = constructionPackageYear;
            this.ConstructionPackageMonth = constructionPackageMonth;
            this.ConstructionPackageRevision = constructionPackageRevision;
        }

        /// <summary>
        /// 適用年度
        /// </summary>
        public string YardstickYear { get; set; }

		/// <summary>
		/// 適用月
		/// </summary>
		public string YardstickMonth { get; set; }

		/// <summary>
		/// 適用改訂数
		/// </summary>
		public short YardstickRevision { get; set; }

		/// <summary>
		/// 適用工事工種年度
		/// </summary>
		public string ConstructionPackageYear { get; set; }

		/// <summary>
		/// 適用工事工種月
		/// </summary>
		public string ConstructionPackageMonth { get; set; }

		/// <summary>
		/// 適用工事工種改訂数
		/// </summary>
		public short ConstructionPackageRevision { get; set; }
    }
}
