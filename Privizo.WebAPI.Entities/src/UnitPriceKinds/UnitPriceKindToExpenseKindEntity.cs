namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    /// <summary>
    /// 単価地区種別設定経費項目で利用する単価地区種別単価データのエンティティ.
    /// </summary>
    public class UnitPriceKindToExpenseKindEntity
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

        // 経費項目マスタ
        /// <summary>
        /// 経費項目年
        /// </summary>
        /// <value>The expense kind year.</value>
        public string ExpenseKindYear { get; set; }

        /// <summary>
        /// 経費項月
        /// </summary>
        /// <value>The expense kind month.</value>
        public string ExpenseKindMonth { get; set; }

        /// <summary>
        /// 経費項目改定
        /// </summary>
        /// <value>The expense kind revision.</value>
        public short ExpenseKindRevision { get; set; }

        /// <summary>
        /// 経費項目グルーピングコード
        /// </summary>
        /// <value>The expense kind category code.</value>
        public string ExpenseKindCategoryCode { get; set; }

        /// <summary>
        /// 経費項目グルーピング名称
        /// </summary>
        /// <value>The name of the expense kind category.</value>
        public string ExpenseKindCategoryName { get; set; }

        /// <summary>
        /// 集計対象デフォルト
        /// </summary>
        /// <value><c>true</c> if this instance is default; otherwise, <c>false</c>.</value>
        public bool IsDefault { get; set; }
    }
}
