/*
 * Builds a SundryExpenseCalculationModel for one sundry-expense line. Calculate dispatches on the
 * process type, and each branch sums sibling prices gathered by GetSundryExpenseTargetItems and
 * passes the sum to the model's rate, round or rate-and-round method. The line itself must be a
 * SundryExpensePriceTableSelectionEntity, or reading its rate or sequence throws. The result
 * property stays null until Calculate runs, and each run replaces it.
 */
using Privizo.Common.Utility;
using Privizo.Core.CalculationModels.SundryExpense;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.SystemUnitPrice
{
    /// <summary>
    /// 諸雑費計算クラス
    /// </summary>
    public class SundryExpenseCalculator
    {
        /// <summary>
        /// 単価計算の情報
        /// </summary>
        private SystemUnitPriceCalculationInformation Information { get; }
        /// <summary>
        /// Index into each sibling's IsSundryExpenseTargets; a number past that collection's range
        /// fails when the flagged sum is taken.
        /// </summary>
        private int SundryExpenseNumber { get; }
        private SundryExpenseProcessType ProcessType { get; }
        private bool IsEnableMultiSundryExpenseRound { get; }
        /// <summary>
        /// Evaluated on every access, so each read re-checks the type and throws a plain Exception
        /// when the current line is not a sundry-expense entity.
        /// </summary>
        private SundryExpensePriceTableSelectionEntity SundryExpense =>
            Information.SystemUnitPrice as SundryExpensePriceTableSelectionEntity ?? throw new Exception();

        /// <summary>
        /// Null until Calculate is called; read it only afterwards.
        /// </summary>
        public SundryExpenseCalculationModel SundryExpenseCalculationModelResult { get; private set; }

        public SundryExpenseCalculator(SystemUnitPriceCalculationInformation information, int sundryExpenseNumber, SundryExpenseProcessType processType, bool isEnableMultiSundryExpenseRound)
        {
            Information = information ?? throw new ArgumentNullException();
            SundryExpenseNumber = sundryExpenseNumber;
            ProcessType = processType;
            IsEnableMultiSundryExpenseRound = isEnableMultiSundryExpenseRound;
        }

        public void Calculate()
        {
            switch (ProcessType)
            {
                case SundryExpenseProcessType.Rate:
                    CalculateRate();
                    return;
                case SundryExpenseProcessType.Round:
                    CalculateRound();
                    return;
                case SundryExpenseProcessType.RateRound:
                    CalculateRateRound();
                    return;
                default:
                    throw new NotSupportedException();
            }
        }

        private void CalculateRate()
        {
            var rate = SundryExpense.Rate.ToDecimal();
            SundryExpenseCalculationModelResult = new SundryExpenseCalculationModel();
            // Only siblings flagged for SundryExpenseNumber count toward the rate base, unlike the
            // round path, which sums every target.
            SundryExpenseCalculationModelResult.CalculationRate(
                Utility.SumDecimal(GetSundryExpenseTargetItems()
                    .Where(x => x.IsSundryExpenseTargets[SundryExpenseNumber].Value)
                    .Select(x => x.Price.ToDecimal())),
                rate,
                Information.PriceRoundFormula,
                Information.PriceCommonRoundFormula);
        }

        private void CalculateRound()
        {
            var roundSetting = Information.SundryExpenseRoundSetting?.ToString()
                ?? throw new Exception("諸雑費端数設定を取得できません");
            SundryExpenseCalculationModelResult = new SundryExpenseCalculationModel();
            // The round path ignores the per-item flags and sums the prices of every gathered
            // target.
            SundryExpenseCalculationModelResult.CalculationRound(
                Utility.SumDecimal(GetSundryExpenseTargetItems().Select(x => x.Price.ToDecimal())),
                roundSetting);
        }

        private void CalculateRateRound()
        {
            var rate = SundryExpense.Rate.ToDecimal();
            var roundSetting = Information.SundryExpenseRoundSetting?.ToString()
                ?? throw new Exception("諸雑費端数設定を取得できません");
            SundryExpenseCalculationModelResult = new SundryExpenseCalculationModel();
            // Takes two sums: the unflagged total of all targets, and the subtotal of those
            // flagged for SundryExpenseNumber, which serves as the rate base.
            SundryExpenseCalculationModelResult.CalculationRateRound(
                Utility.SumDecimal(GetSundryExpenseTargetItems().Select(x => x.Price.ToDecimal())),
                Utility.SumDecimal(GetSundryExpenseTargetItems()
                    .Where(x => x.IsSundryExpenseTargets[SundryExpenseNumber].Value)
                    .Select(x => x.Price.ToDecimal())),
                rate,
                roundSetting);
        }

        /// <summary>
        /// Rebuilt on every call, so the rate-and-round path scans the siblings twice, and both
        /// sums see the same list.
        /// </summary>
        private IEnumerable<IStack> GetSundryExpenseTargetItems()
        {
            var sundryExpense = Information.SystemUnitPrice as SundryExpensePriceTableSelectionEntity
                ?? throw new Exception("諸雑費でないものを諸雑費計算した");
            var targets = new List<IStack>();
            // The explicit cast in foreach throws if a sibling is not a PriceTableSelectionEntity.
            foreach (PriceTableSelectionEntity sibling in Information.Siblings)
            {
                // Stops the scan at the first sibling whose sequence is not below this line's. For
                // example, with self at 3 and siblings at 1, 2, 3, 4, only 1 and 2 are considered.
                // Without multi-round, or for Round, every sibling is scanned.
                var isAfterSelf = IsEnableMultiSundryExpenseRound
                    && sibling.ConstitutionSequence.Value >= sundryExpense.ConstitutionSequence.Value
                    && (ProcessType == SundryExpenseProcessType.Rate || ProcessType == SundryExpenseProcessType.RateRound);
                if (isAfterSelf)
                {
                    break;
                }
                // Supplied goods are never counted, but they do not end the scan.
                if (!sibling.IsSuppliedGoodsTarget)
                {
                    targets.Add(sibling);
                }
            }
            return targets;
        }
    }
}
