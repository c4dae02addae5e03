using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 率詳細テーブルデータエンティティ
    /// </summary>
    public sealed class RateDetailDBEntity : CommonColumnDBEntity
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
        /// 基礎単価コード
        /// </summary>
        public string BasicUnitPriceCode { get; set; }

        /// <summary>
        /// 基礎単価枝番
        /// </summary>
        public short BasicUnitPriceSequence { get; set; }

        /// <summary>
        /// 率連番
        /// </summary>
        public short RateSequence { get; set; }

        /// <summary>
        /// 項目名
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 最小値
        /// </summary>
        public string MinimumValue { get; set; }
 
        /// <summary>
        /// 最大値
        /// </summary>
        public string MaximumValue { get; set; }

        /// <summary>
        /// 率表示名
        /// </summary>   
        public string RateDisplayName { get; set; }

        /// <summary>
        /// 計算式
        /// </summary>
        public string RateFormula { get; set; }

        #endregion プロパティ
    }
}
