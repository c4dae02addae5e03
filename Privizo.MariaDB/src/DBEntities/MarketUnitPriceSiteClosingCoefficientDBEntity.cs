using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 歩掛係数選択肢テーブルデータエンティティ
    /// </summary>
    public class MarketUnitPriceSiteClosingCoefficientDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 基礎単価年
        /// </summary>
        public string BasicUnitPriceYear { get; set; }

        /// <summary>
        /// 基礎単価月
        /// </summary>
        public string BasicUnitPriceMonth { get; set; }

        /// <summary>
        /// 基礎単価版
        /// </summary>
        public short BasicUnitPriceRevision { get; set; }

        /// <summary>
        /// 基礎単価カテゴリコード
        /// </summary>
        public string BasicUnitPriceCategoryCode { get; set; }

        /// <summary>
        /// 歩掛係数コード
        /// </summary>
        public string CoefficientCode { get; set; }

        /// <summary>
        /// 施工コード
        /// </summary>
        public string AccomplishCode { get; set; }

        /// <summary>
        /// 歩掛係数名
        /// </summary>
        public string CoefficientName { get; set; }

        /// <summary>
        /// 係数区分
        /// </summary>
        public string CoefficientSection { get; set; }

        /// <summary>
        /// 係数
        /// </summary>
        public decimal Coefficient { get; set; }

        #endregion プロパティ
    }
}
