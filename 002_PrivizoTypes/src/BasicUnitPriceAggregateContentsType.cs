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
    }
}
