namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    /// <summary>
    /// 単価地区種別設定ツリー用で利用する単価地区種別単価データのエンティティ
    /// </summary>
    public class UnitPriceKindToExpenseKindAggregateEntity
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

        // 経費項目集計データ
        /// <summary>
        /// 単価年
        /// </summary>
        /// <value>The expense kind aggregate year.</value>
        public string ExpenseKindAggregateYear { get; set; }

        /// <summary>
        /// 単価月
        /// </summary>
        /// <value>The expense kind aggregate month.</value>
        public string ExpenseKindAggregateMonth { get; set; }

        /// <summary>
        /// 単価改定
        /// </summary>
        /// <value>The expense kind aggregate revision.</value>
        public short ExpenseKindAggregateRevision { get; set; }
    }
}
