/*
 * The screens of the price-table selection, one per layer that the ScreenLayerManager stacks.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 価格表選択画面種別
    /// </summary>
    public enum PriceTableSelectionScreenType
    {
        Table,
        YardstickCondition,
        YardstickDetail,
        MachineOperationCondition,
        MachineOperationDetail,
        ConstructionPackageCondition,
        ConstructionPackageDetail,
        MaterialSelection,
    }
}
