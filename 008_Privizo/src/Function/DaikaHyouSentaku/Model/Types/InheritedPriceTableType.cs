/*
 * Kind of price table a condition is inherited from, as the master's InheritedPriceTableType
 * column stores it: 1 yardstick, 2 machine operation, 3 construction package, 0 none.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 継承元価格表種別
    /// </summary>
    public enum InheritedPriceTableType
    {
        None = 0,
        Yardstick = 1,
        MachineOperation = 2,
        ConstructionPackage = 3,
    }
}
