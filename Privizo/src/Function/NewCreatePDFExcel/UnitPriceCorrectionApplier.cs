/*
 * Copies a parsed unit-price correction onto a stack's correction settings, writing both the
 * selection flag and the correction factor.
 */
using Privizo.Core.Interfaces.Stack;
using System;
using XMLParserLibrary.Entities;

namespace Privizo.Function.NewCreatePDFExcel
{
    /// <summary>
    /// 単価補正を行うクラスです
    /// </summary>
    public static class UnitPriceCorrectionApplier
    {
        /// <summary>
        /// 単価補正を適応します
        /// </summary>
        /// <param name="stack"></param>
        /// <param name="attachTankaHoseiInformation"></param>
        public static void Apply(IStack stack, AttachTankaHoseiInformationEntity attachTankaHoseiInformation)
        {
            // Both arguments are required, and a null in either stops the call before the stack is
            // touched, so no half-applied correction is left behind.
            if (stack == null)
            {
                throw new ArgumentNullException();
            }

            if (attachTankaHoseiInformation == null)
            {
                throw new ArgumentNullException();
            }

            stack.UnitPriceCorrection.IsSelected.Value = attachTankaHoseiInformation.IsSelected;
            // When no confirmed correction was parsed, the factor is reset to 1 rather than
            // keeping the stack's previous value; the selection flag is copied either way.
            stack.UnitPriceCorrection.CorrectionValue.Value = attachTankaHoseiInformation.ConfirmTankaHoseiInformation == null ? 1m : (decimal)attachTankaHoseiInformation.ConfirmTankaHoseiInformation;
        }
    }
}
