namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    /// <summary>
    /// 単価地区種別設定間接費項目補正値のエンティティ.
    /// </summary>
    public class UnitPriceKindToCorrectionEntity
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

        // 補正管理マスタ
        /// <summary>
        /// 単価年
        /// </summary>
        /// <value>The correction year.</value>
        public string CorrectionYear { get; set; }

        /// <summary>
        /// 単価月
        /// </summary>
        /// <value>The correction month.</value>
        public string CorrectionMonth { get; set; }

        /// <summary>
        /// 単価改定
        /// </summary>
        /// <value>The correction revision.</value>
        public short CorrectionRevision { get; set; }
    }
}
