using System;

namespace Privizo.Types
{
    /// <summary>
    /// 補正の由来
    /// </summary>
    [Flags]
    public enum CorrectionOriginType
    {
        /// <summary>
        /// 0:通常
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 1:週休二日補正
        /// </summary>
        SiteClosingCorrection = 0b_0000_0001,

        /// <summary>
        /// 2:加算率
        /// </summary>
        AdditionRate = 0b_0000_0010,

        /// <summary>
        /// 4:歩掛係数
        /// </summary>
        Coefficient = 0b_0000_0100,

        /// <summary>
        /// 8:標準単価
        /// </summary>
        StandardUnitPrice = 0b_0000_1000,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>SiteClosingCorrection の別名（003）</summary>
        SiteClosing = SiteClosingCorrection,
        /// <summary>基礎単価の週休二日補正（003）</summary>
        SiteClosingCorrectionForBasicUnitPrice = SiteClosingCorrection,
        /// <summary>単価マスタの週休二日補正（003）</summary>
        SiteClosingCorrectionForUnitPriceMaster = SiteClosingCorrection | Coefficient,
        /// <summary>単価積上げの週休二日補正（003）</summary>
        SiteClosingCorrectionForUnitPriceStock = SiteClosingCorrection | StandardUnitPrice,
        /// <summary>入力（003）</summary>
        Input = 0b_0001_0000,
        /// <summary>その他（003）</summary>
        Other = 0b_0010_0000,
        /// <summary>週休二日補正（異常気象等）（003）</summary>
        SiteClosingCorrectionAbnormalNaturalEvents = SiteClosingCorrection | 0b_0100_0000,
        /// <summary>週休二日補正（単価ベース）（003）</summary>
        SiteClosingCorrectionBasedOnUnitPrice = SiteClosingCorrection | 0b_1000_0000,
    }
}
