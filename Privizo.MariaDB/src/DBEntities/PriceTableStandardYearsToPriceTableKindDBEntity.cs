using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 取引額テーブル規格年取引額テーブル帳票分類対応テーブルデータエンティティ
    /// </summary>
    public sealed class PriceTableStandardYearsToPriceTableKindDBEntity : BaseDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 取引額テーブル規格年
        /// </summary>
        public string PriceTableStandardYear { get; set; }

        /// <summary>
        /// 取引額テーブル規格月
        /// </summary>
        public string PriceTableStandardMonth { get; set; }

        /// <summary>
        /// 取引額テーブル規格版
        /// </summary>
        public short PriceTableStandardRevision { get; set; }

        /// <summary>
        /// 取引額テーブル年
        /// </summary>
        public string PriceTableYear { get; set; }

        /// <summary>
        /// 取引額テーブル月
        /// </summary>
        public string PriceTableMonth { get; set; }

        /// <summary>
        /// 取引額テーブル版
        /// </summary>
        public short PriceTableRevision { get; set; }

        /// <summary>
        /// 取引額テーブル発注者別選択肢カテゴリコード
        /// </summary>
        public string PriceTableOrdererCategoryCode { get; set; }

        #endregion プロパティ
    }
}
