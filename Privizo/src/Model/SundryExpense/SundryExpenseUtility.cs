/*
 * Translates a basic unit-price type into the narrower kind that later processing needs. One
 * lookup gives the sundry-expense processing formula and the other gives the rent-detail kind. Any
 * type without a mapping throws, so a caller must pass only a type that the chosen lookup accepts.
 */
using Privizo.Core.Entities.UnitPriceKind;
using System;

namespace Privizo.Model.SundryExpense
{
    /// <summary>
    /// 雑経費・端数処理ユーティリティクラス
    /// </summary>
    public static class SundryExpenseUtility
    {
        #region 公開メソッド定義   

        /// <summary>
        /// 指定した基礎単価種別に対応する雑経費・端数処理式の処理種別を返します
        /// </summary>
        /// <param name="basicUnitPriceType">基礎単価種別</param>
        /// <returns>処理種別</returns>
        /// <exception cref="Exception">指定した基礎単価種別は雑経費式又は端数処理式に対応していない場合にスローされます</exception>
        public static Types.SundryExpenseProcessType GetSundryExpenseProcessType(Types.BasicUnitPriceType basicUnitPriceType)
        {
            // Only the three sundry-expense types map here, each one-to-one by name; for example,
            // SundryExpenseRateRound yields RateRound.
            switch (basicUnitPriceType)
            {
                case Types.BasicUnitPriceType.SundryExpenseRate:
                    return Types.SundryExpenseProcessType.Rate;
                case Types.BasicUnitPriceType.SundryExpenseRateRound:
                    return Types.SundryExpenseProcessType.RateRound;
                case Types.BasicUnitPriceType.SundryExpenseRound:
                    return Types.SundryExpenseProcessType.Round;
                // Every other basic unit-price type ends here with a plain Exception, including
                // BusinessLossPrevention and TemporaryCost, which only GetRateDetailType accepts.
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// 指定した基礎単価種別から賃料詳細の種別を取得
        /// </summary>
        public static Types.RateDetailType.EnumRateDetailType GetRateDetailType(Types.BasicUnitPriceType basicUnitPriceType)
        {
            // Only BusinessLossPrevention and TemporaryCost have a rent-detail kind, each mapped
            // to the member of the same name; any other type throws NotSupportedException, not the
            // plain Exception used above.
            switch (basicUnitPriceType)
            {
                case Types.BasicUnitPriceType.BusinessLossPrevention:
                    return Types.RateDetailType.EnumRateDetailType.BusinessLossPrevention;
                case Types.BasicUnitPriceType.TemporaryCost:
                    return Types.RateDetailType.EnumRateDetailType.TemporaryCost;
                default:
                    throw new NotSupportedException();
            }
        }

        #endregion
    }
}
