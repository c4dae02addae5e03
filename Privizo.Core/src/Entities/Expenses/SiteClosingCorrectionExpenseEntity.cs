/*
 * Holds one site-closing correction row that cannot be changed after creation: a section, an
 * accomplish code and order, a formula parameter and a correction rate. The constructor rejects
 * missing text values. It is also the JSON constructor, so deserialized rows pass the same checks,
 * and Clone builds a new instance from the same values through it.
 */
using System;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 現場閉所補正経費Entity
    /// </summary>
    public class SiteClosingCorrectionExpenseEntity : Privizo.Common.ICloneable<SiteClosingCorrectionExpenseEntity>
    {
        /// <summary>
        /// 現場閉所対象区分 Property
        /// </summary>
        public short SiteClosingSection { get; }

        /// <summary>
        /// 施工区分 Property
        /// </summary>
        public string AccomplishCode { get; }

        /// <summary>
        /// 施工内順位 Property
        /// </summary>
        public short AccomplishOrder { get; }

        /// <summary>
        /// 計算式パラメータ Property
        /// </summary>
        public string FormulaParameter { get; }

        /// <summary>
        /// 補正比率
        /// </summary>
        public decimal CorrectionRate { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public SiteClosingCorrectionExpenseEntity(
            short siteClosingSection,
            string accomplishCode,
            short accomplishOrder,
            string formulaParameter,
            decimal correctionRate)
        {
            // Both null and empty strings are rejected with an ArgumentNullException that names no
            // parameter, so the message does not show which argument failed.
            if (string.IsNullOrEmpty(formulaParameter))
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrEmpty(accomplishCode))
            {
                throw new ArgumentNullException();
            }
            // Numeric values are not range checked; any section, order or rate is accepted.
            SiteClosingSection = siteClosingSection;
            AccomplishCode = accomplishCode;
            AccomplishOrder = accomplishOrder;
            FormulaParameter = formulaParameter;
            CorrectionRate = correctionRate;
        }

        /// <summary>
        /// コピー
        /// </summary>
        public SiteClosingCorrectionExpenseEntity Clone()
            => new SiteClosingCorrectionExpenseEntity(
                SiteClosingSection,
                AccomplishCode,
                AccomplishOrder,
                FormulaParameter,
                CorrectionRate);
    }
}
