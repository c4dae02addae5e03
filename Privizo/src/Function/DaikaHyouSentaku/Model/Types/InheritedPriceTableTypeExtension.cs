/*
 * Reports whether an inherited price table type and a stack type name the same base kind of table.
 */
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 継承価格表種類区分拡張クラス
    /// </summary>
    public static class InheritedPriceTableTypeExtension
    {
        public static bool IsEqualType(this InheritedPriceTableType inheritedPriceTableType, StackType stackType)
        {
            if (inheritedPriceTableType == InheritedPriceTableType.Yardstick && stackType == StackType.Yardstick) return true;
            if (inheritedPriceTableType == InheritedPriceTableType.MachineOperation && stackType == StackType.MachineOperation) return true;
            if (inheritedPriceTableType == InheritedPriceTableType.ConstructionPackage && stackType == StackType.ConstructionPackage) return true;
            // Only the three plain kinds match; any other pairing, including Special or Original
            // stack types, gives false.
            return false;
        }
    }
}
