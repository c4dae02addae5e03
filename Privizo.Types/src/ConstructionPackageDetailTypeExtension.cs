/*
 * Converts detail code strings into ConstructionPackageDetailType and answers which family a value
 * belongs to. The predicates split the sixteen master codes into the bare family codes K, R and Z,
 * their eleven sub-items, a machine, labor and material subset of those sub-items, and the
 * sub-items plus S. P and every value from 100 up answer false in all predicates.
 */
using System;

namespace Privizo.Types
{
    /// <summary>
    /// ConstructionPackageDetailTypeの拡張メソッド
    /// </summary>
    public static class ConstructionPackageDetailTypeExtension
    {
        /// <summary>
        /// Matches the exact code text with an ordinal, case-sensitive string switch, so "k1" or "
        /// K1" is rejected. A null string matches no case and reaches the throw, and the
        /// concatenation puts nothing between the parentheses of the message.
        /// </summary>
        public static ConstructionPackageDetailType ToConstructionPackageDetailType(this string value)
        {
            switch (value)
            {
                case "P": return ConstructionPackageDetailType.P;
                case "K": return ConstructionPackageDetailType.K;
                case "K1": return ConstructionPackageDetailType.K1;
                case "K2": return ConstructionPackageDetailType.K2;
                case "K3": return ConstructionPackageDetailType.K3;
                case "R": return ConstructionPackageDetailType.R;
                case "R1": return ConstructionPackageDetailType.R1;
                case "R2": return ConstructionPackageDetailType.R2;
                case "R3": return ConstructionPackageDetailType.R3;
                case "R4": return ConstructionPackageDetailType.R4;
                case "Z": return ConstructionPackageDetailType.Z;
                case "Z1": return ConstructionPackageDetailType.Z1;
                case "Z2": return ConstructionPackageDetailType.Z2;
                case "Z3": return ConstructionPackageDetailType.Z3;
                case "Z4": return ConstructionPackageDetailType.Z4;
                case "S": return ConstructionPackageDetailType.S;
            }
            // Any unlisted text ends here. Unlike EnumExtension.ToEnum, there is no fallback
            // value, so the caller receives a NotSupportedException.
            throw new NotSupportedException("施工パッケージ明細タイプに変換不可(" + value + ")");
        }

        /// <summary>
        /// 施工パッケージ明細の機械・労務・材料単価か判定する
        /// </summary>
        public static bool IsMachineLaborMaterialRate(this ConstructionPackageDetailType value)
        {
            // Returns true only for the family header codes K, R and Z. Their sub-items, such as
            // K1, answer false here and true in IsMachineLaborMaterialItem, so the two predicates
            // never both hold for one value.
            switch (value)
            {
                case ConstructionPackageDetailType.K:
                case ConstructionPackageDetailType.R:
                case ConstructionPackageDetailType.Z:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 施工パッケージ明細の機械・労務・材料非単価項目か判定する
        /// </summary>
        public static bool IsMachineLaborMaterialItem(this ConstructionPackageDetailType value)
        {
            // Covers eleven sub-item codes. IsMachineItem, IsLaborItem and IsMaterialItem split
            // exactly these into groups of three, four and four, so a value that is true here is
            // true in exactly one of them.
            switch (value)
            {
                case ConstructionPackageDetailType.K1:
                case ConstructionPackageDetailType.K2:
                case ConstructionPackageDetailType.K3:
                case ConstructionPackageDetailType.R1:
                case ConstructionPackageDetailType.R2:
                case ConstructionPackageDetailType.R3:
                case ConstructionPackageDetailType.R4:
                case ConstructionPackageDetailType.Z1:
                case ConstructionPackageDetailType.Z2:
                case ConstructionPackageDetailType.Z3:
                case ConstructionPackageDetailType.Z4:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 施工パッケージ明細の機械
        /// </summary>
        public static bool IsMachineItem(this ConstructionPackageDetailType value)
        {
            switch (value)
            {
                case ConstructionPackageDetailType.K1:
                case ConstructionPackageDetailType.K2:
                case ConstructionPackageDetailType.K3:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 施工パッケージ明細の労務
        /// </summary>
        public static bool IsLaborItem(this ConstructionPackageDetailType value)
        {
            switch (value)
            {
                case ConstructionPackageDetailType.R1:
                case ConstructionPackageDetailType.R2:
                case ConstructionPackageDetailType.R3:
                case ConstructionPackageDetailType.R4:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 施工パッケージ明細の材料
        /// </summary>
        public static bool IsMaterialItem(this ConstructionPackageDetailType value)
        {
            switch (value)
            {
                case ConstructionPackageDetailType.Z1:
                case ConstructionPackageDetailType.Z2:
                case ConstructionPackageDetailType.Z3:
                case ConstructionPackageDetailType.Z4:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 施工パッケージ明細の機械・労務・材料・市場単価か判定する
        /// </summary>
        public static bool IsMachineLaborMaterialMarketItem(this ConstructionPackageDetailType value)
        {
            // S is checked first, and everything else defers to IsMachineLaborMaterialItem. As a
            // result K, R and Z are false here even though IsMachineLaborMaterialRate returns true
            // for them; for example, Z2 gives true, Z gives false and S gives true.
            if (value == ConstructionPackageDetailType.S)
            {
                return true;
            }

            return IsMachineLaborMaterialItem(value);
        }
    }
}
