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
    }
}
