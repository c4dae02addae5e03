using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 取引額テーブル帳票分類テーブルデータエンティティ
    /// </summary>
    public class PriceTableKindDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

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

        /// <summary>
        /// 物差し年
        /// </summary>
        public string YardstickYear { get; set; }

        /// <summary>
        /// 物差し月
        /// </summary>
        public string YardstickMonth { get; set; }

        /// <summary>
        /// 物差し版
        /// </summary>
        public short YardstickRevision { get; set; }

        /// <summary>
        /// 工事パッケージ年
        /// </summary>
        public string ConstructionPackageYear { get; set; }

        /// <summary>
        /// 工事パッケージ月
        /// </summary>
        public string ConstructionPackageMonth { get; set; }

        /// <summary>
        /// 工事パッケージ版
        /// </summary>
        public short ConstructionPackageRevision { get; set; }

        #endregion プロパティ
    }
}
