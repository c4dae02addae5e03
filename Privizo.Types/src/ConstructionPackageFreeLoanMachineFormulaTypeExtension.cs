/*
 * Maps each free-loan machine formula kind to the placeholder text that stands for it in a formula
 * string.
 */
using System;

namespace Privizo.Types
{
    /// <summary>
    /// ConstructionPackageFreeLoanMachineFormulaTypeの拡張メソッド
    /// </summary>
    public static class ConstructionPackageFreeLoanMachineFormulaTypeExtension
    {
        /// <summary>
        /// プレースホルダ文字列を取得する
        /// </summary>
        public static string GetPlaceHolderValue(this ConstructionPackageFreeLoanMachineFormulaType value)
        {
            // The aliases share the values 1 to 5, so a Japanese-named alias returns the same
            // placeholder as its target. Any other value, such as 0 cast to the enum, reaches the
            // NotSupportedException.
            switch (value)
            {
                case ConstructionPackageFreeLoanMachineFormulaType.Day:
                    return "K*t\'";
                case ConstructionPackageFreeLoanMachineFormulaType.Time:
                    return "K*t''";
                case ConstructionPackageFreeLoanMachineFormulaType.TimeLoan:
                    return "K*t'''";
                case ConstructionPackageFreeLoanMachineFormulaType.DayRepair:
                    return "T*";
                case ConstructionPackageFreeLoanMachineFormulaType.TimeRepair:
                    return "T*'";
            }
            throw new NotSupportedException();
        }
    }
}
