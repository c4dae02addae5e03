/*
 * Parses the Japanese display text of a correction type back into a CorrectionType.
 */
using System;

namespace Privizo.Types
{
    /// <summary>
    /// CorrectionTypeの拡張メソッド
    /// </summary>
    public static class CorrectionTypeExtension
    {

        /// <summary>
        /// Accepts only the seven Display names of Constant through AdditionRate, compared exactly.
        /// Any other text throws NotSupportedException, including null and the names 直接 and 夜間
        /// shown for Direct and NightTime.
        /// </summary>
        public static CorrectionType ToCorrectionType(this string value)
        {
            switch(value)
            {
                case "定数値":
                    return CorrectionType.Constant;
                case "入力値":
                    return CorrectionType.Input;
                case "選択値":
                    return CorrectionType.Select;
                case "入力／選択値":
                    return CorrectionType.InputSelect;
                case "表選択値":
                    return CorrectionType.TableSelect;
                case "スイッチ型":
                    return CorrectionType.Switch;
                case "加算率":
                    return CorrectionType.AdditionRate;
            }
            throw new NotSupportedException("補正タイプに変換不可(" + value + ")");
        }
    }
}
