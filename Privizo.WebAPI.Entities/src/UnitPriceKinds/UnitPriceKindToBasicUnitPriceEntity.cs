namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    /// <summary>
    /// 単価地区種別設定土台用で利用する単価地区種別単価データのエンティティ
    /// </summary>
    public class UnitPriceKindToBasicUnitPriceEntity
    {
        /// <summary>
        /// 単価地区コード
        /// </summary>
        /// <value>The unit price district code.</value>
        public string UnitPriceDistrictCode { get; set; }

        /// <summary>
        /// 単価年
        /// </summary>
        /// <value>The unit price year.</value>
        public string UnitPriceYear { get; set; }

        /// <summary>
        /// 単価月
        /// </summary>
        /// <value>The unit price month.</value>
        public string UnitPriceMonth { get; set; }

        /// <summary>
        /// 単価改定
        /// </summary>
        /// <value>The unit price revision.</value>
        public short UnitPriceRevision { get; set; }

        /// <summary>
        /// 単価年
        /// </summary>
        /// <value>The basic unit price year.</value>
        public string BasicUnitPriceYear { get; set; }

        /// <summary>
        /// 単価月
        /// </summary>
        /// <value>The basic unit price month.</value>
        public string BasicUnitPriceMonth { get; set; }

        /// <summary>
        /// 単価改定
        /// </summary>
        /// <value>The basic unit price revision.</value>
        public short BasicUnitPriceRevision { get; set; }

        /// <summary>
        /// 単価データ区分コード
        /// </summary>
        /// <value>The basic unit price category code.</value>
        public string BasicUnitPriceCategoryCode { get; set; }

        /// <summary>
        /// 単価データ区分名称
        /// </summary>
        /// <value>The basic unit price category name.</value>
        public string BasicUnitPriceCategoryName { get; set; }

        /// <summary>
        /// 優先順
        /// </summary>
        /// <value>The priority.</value>
        public short Priority { get; set; }
    }
}
