using System.ComponentModel;

namespace Privizo.Types
{
    public enum BasicUnitPriceAggregateContentsType
    {
        [Description("合算")]
        Total = 0,
        [Description("基礎単価")]
        BasicUnitPrice = 1,
        [Description("施工パッケージ明細")]
        ConstructionPackageDetail = 2,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>全て</summary>
        All = 3,
        /// <summary>材料全て</summary>
        MaterialAll = 4,
        /// <summary>外注全て</summary>
        SubcontractAll = 5,
        /// <summary>作業内容</summary>
        WorkContents = 6,
    }
}
