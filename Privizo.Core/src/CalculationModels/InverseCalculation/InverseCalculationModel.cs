/*
 * Finds the direct construction costs that yield exactly a planned construction price by running
 * the expense formulas with trial amounts. Execute works on a worker task. A binary search between
 * zero and the planned price finds one matching trial, and two outward walks widen that trial into
 * a band of matches. The parts of the range left over are queued and searched the same way. If no
 * band turns up, a finer search runs around the closest trial seen. The two edges of each band are
 * then turned into full expense breakdowns.
 */
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using Privizo.Common.Utility;
using Privizo.Core.Entities.Expenses;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Core.CalculationModels.InverseCalculation
{
    public sealed class InverseCalculationModel : BaseCalculationModel
    {
        /// <summary>
        /// Holds the expense items computed at the lowest and the highest trial amount of one band
        /// of matching amounts.
        /// </summary>
        public class InverseCalculateResult
        {
            public IEnumerable<ExpenseItemEntity> Lows { get; set; }
            public IEnumerable<ExpenseItemEntity> Highs { get; set; }
        }

        /// <summary>
        /// Raised after each trial is priced, from the worker thread, so handlers never run on the
        /// caller's thread.
        /// </summary>
        public event EventHandler<CalculationStartingEventArgs> CalculationStarting;

        /// <summary>
        /// The fallback window is the nearest trial plus or minus this share, rounded up, and is
        /// cut into StrictSearchDivideCount pieces.
        /// </summary>
        private static readonly decimal SearchRangeRate = 10 / 100M;
        private static readonly int StrictSearchDivideCount = 100;
        /// <summary>
        /// The first step size of the outward walks in SearchLimit, which shrinks tenfold until it
        /// falls below 1.
        /// </summary>
        private static readonly decimal OuterLimitIncrementValue = 1000M;

        public Task<IEnumerable<InverseCalculateResult>> Execute(
            IEnumerable<ExpenseKindConstitutionEntity> constitutions,
            Dictionary<string, string> variables,
            decimal plannedPrice,
            CancellationToken cancelToken)
        {
            // The closest trial and its absolute balance so far, written by the balance function
            // and read by the fallback, all on one worker thread.
            var nearestTrial = decimal.MaxValue;
            var nearestResult = decimal.MaxValue;
            var sw = System.Diagnostics.Stopwatch.StartNew();

            return Task.Run(() =>
            {
                // Returns the result minus the planned price. Zero is a match, and a negative
                // value means the trial is too low, which is the sign the binary search steers by.
                // Checking the token here lets cancellation stop the search between trials.
                var computeBalance = new Func<decimal, decimal>(trialPrice =>
                {
                    cancelToken.ThrowIfCancellationRequested();


                    var result = CalculateConstructionPrice(constitutions, variables, trialPrice);
                    this.CalculationStarting?.Invoke(this, new CalculationStartingEventArgs
                    {
                        TrialPrice = trialPrice,
                        ResultPrice = result,
                        IsSuccess = plannedPrice == result,
                        Elapsed = sw.Elapsed
                    });
                    var balance = Utility.SubtractDecimal(result, plannedPrice);
                    if (Math.Abs(balance) < nearestResult)//一回目でみつからない場合は施工価格の丸めで工事金額が丸められている可能性。
                    {
                        nearestTrial = trialPrice;
                        nearestResult = Math.Abs(balance);
                    }
                    return balance;
                });

                // Bands are kept in a set, so a band found twice is kept once, because PriceRange
                // compares by its bounds.
                var found = new HashSet<PriceRange>();
                var current = new Queue<PriceRange>();
                // Every band is cut out of its range and the parts on either side are queued, so
                // the loop ends when no part left has a hit. For example, the range 0 to 10000
                // with the band 4500 to 4730 queues 0 to 4499 and 4731 to 10000.
                current.Enqueue(new PriceRange(0M, plannedPrice));
                while (current.Any())
                {
                    var range = current.Dequeue();
                    var mymin = SearchRange(computeBalance, range);
                    if (mymin == null) continue;
                    found.Add(mymin);
                    foreach (var p in range.Subtract(mymin))
                    {
                        current.Enqueue(p);
                    }
                }

                //見つからなかったらやや踏み込んだ範囲を細かく指定して探す
                if (!found.Any() && nearestTrial != decimal.MaxValue)
                {
                    // For example, a nearest trial of 8000 gives a window of 7200 to 8800, capped
                    // at the planned price, in pieces of about 16. Unlike the first pass, the
                    // edges of a piece do not stop its walks.
                    var val = Math.Ceiling(Utility.MultiplyDecimal(nearestTrial, SearchRangeRate));
                    var low = Utility.SubtractDecimal(nearestTrial, val);
                    var high = Utility.AddDecimal(nearestTrial, val);
                    high = high > plannedPrice ? plannedPrice : high;
                    foreach (var p in new PriceRange(low, high).Split(StrictSearchDivideCount))
                    {
                        var mymin = this.SearchRangeNoLimit(computeBalance, p);
                        if (mymin == null) continue;
                        found.Add(mymin);
                    }
                }


                // Builds the breakdown for a trial by putting the amount in place of the direct
                // cost row's formula and running the full expense calculation.
                var calculateByTrialPrice = new Func<decimal, IEnumerable<ExpenseItemEntity>>(trialPrice =>
                {
                    var newFormulaAppliedConstitutions = GetNewFormulaAppliedConstitutions(
                        constitutions, IsDirectConstructionCost, trialPrice.ToString());
                    return ExpenseKindCalculationHelper.Execute(newFormulaAppliedConstitutions, variables, false);
                });

                var l = found.Select(r =>
                {
                    return new InverseCalculateResult
                    {
                        Lows = calculateByTrialPrice(r.Low),
                        Highs = calculateByTrialPrice(r.High),
                    };
                });
                // ToList makes the breakdowns compute inside the task, whereas a lazy Select would
                // rerun them on the caller's thread at every enumeration.
                return l.ToList().AsEnumerable();
            }, cancelToken);
        }

        /// <summary>
        /// The direct cost row gets the trial as its formula, and each row becomes a formula named
        /// by its sequence in brackets, so sequence 5 gives [5]. The construction price row is read
        /// back by that name, and the method throws when no such row exists.
        /// </summary>
        private decimal CalculateConstructionPrice(
            IEnumerable<ExpenseKindConstitutionEntity> constitutions,
            Dictionary<string, string> variables,
            decimal trialPrice)
        {
            constitutions = GetNewFormulaAppliedConstitutions(
                constitutions, IsDirectConstructionCost, trialPrice.ToString());
            var constructionPriceConstitution = 
                constitutions.FirstOrDefault(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice)
                ?? throw new InvalidOperationException("工事価格に該当する構成タイプが登録されていません。");
            var constructionFormulaName = 
                $"[{constructionPriceConstitution.ConstitutionSequence}]";
            var nameToFormula = Enumerable.Select
                (
                    constitutions, x => new PartialFormula
                    (
                        $"[{x.ConstitutionSequence}]", x.Formula, x.RoundFormula, true, false
                    )
                )
                .ToArray();
            var formulas = new FormulaSet(nameToFormula);
            Calculator.EvaluateFormulas
                ("run(" + constructionFormulaName + ")", formulas, variables, true);

            return (formulas.Formulas.First(c => c.Name == constructionFormulaName).Result as NumericFactor).ToDecimal();
        }

        /// <summary>
        /// An edge of the range that already balances to zero becomes the edge of the band.
        /// Otherwise SearchLimit walks outward from next to the hit, and a walk that finds nothing
        /// leaves that side at the hit. Returns null when the range has no hit.
        /// </summary>
        private PriceRange SearchRange(Func<decimal, decimal> calculate, PriceRange range)
        {
            var minZeroValue = this.BinarySearch(calculate, range);
            if (minZeroValue == -1.0M) return null;

            var min = calculate.Invoke(range.Low);
            if (min == 0.0M)
            {
                min = range.Low;
            }
            else
            {
                var before = Utility.SubtractDecimal(minZeroValue, 1.0M);
                min = this.SearchLimit(
                    calculate, new PriceRange(range.Low, before), -1.0M * OuterLimitIncrementValue);
            }

            var max = calculate.Invoke(range.High);
            if (max == 0.0M)
            {
                max = range.High;
            }
            else
            {
                var after = Utility.AddDecimal(minZeroValue, 1.0M);
                max = this.SearchLimit(
                    calculate, new PriceRange(after, range.High), 1.0M * OuterLimitIncrementValue);
            }

            min = min == -1.0M ? minZeroValue : min;
            max = max == -1.0M ? minZeroValue : max;

            return new PriceRange(min, max);
        }

        /// <summary>
        /// Like SearchRange, but it always walks outward on both sides without first testing the
        /// edges of the range.
        /// </summary>
        private PriceRange SearchRangeNoLimit(Func<decimal, decimal> calculate, PriceRange range)
        {
            var minZeroValue = this.BinarySearch(calculate, range);
            if (minZeroValue == -1.0M) return null;

            var before = Utility.SubtractDecimal(minZeroValue, 1.0M);
            var min = this.SearchLimit(
                calculate, new PriceRange(range.Low, before), -1.0M * OuterLimitIncrementValue);
            var after = Utility.AddDecimal(minZeroValue, 1.0M);
            var max = this.SearchLimit(
                calculate, new PriceRange(after, range.High), 1.0M * OuterLimitIncrementValue);

            min = min == -1.0M ? minZeroValue : min;
            max = max == -1.0M ? minZeroValue : max;

            return new PriceRange(min, max);
        }

        /// <summary>
        /// Tries the rounded-up midpoint until a trial balances to zero or the bounds are 1 apart,
        /// and the range edges themselves are never tried. For example, 0 to 1000 tries 500, and a
        /// negative balance moves low to 500 so that 750 comes next. Returns −1 when no trial
        /// matches, and callers test for that value.
        /// </summary>
        private decimal BinarySearch(Func<decimal, decimal> calculate, PriceRange range)
        {
            var low = range.Low;
            var high = range.High;
            var result = -1M;
            while (high - low > 1M)
            {
                var half = Utility.DividDecimal(Utility.SubtractDecimal(high, low), 2);
                var middle = Math.Ceiling(Utility.AddDecimal(low, half));
                var c = calculate.Invoke(middle);
                if (c == 0.0M)
                {
                    result = middle;
                    break;
                }
                if (c < 0.0M)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            return result;
        }

        /// <summary>
        /// Walks from High when the step is negative, or from Low when it is positive, while the
        /// balance stays zero. On a nonzero balance it steps back and divides the step by ten, then
        /// returns the last zero point, or −1 if it found none.
        /// </summary>
        private decimal SearchLimit(Func<decimal, decimal> calculate, PriceRange range, decimal incrementValue)
        {
            decimal current;
            if (incrementValue < 0.0M)
            {
                current = range.High;
            }
            else
            {
                current = range.Low;
            }
            var result = -1.0M;

            while (Math.Abs(incrementValue) >= 1.0M)
            {
                var value = calculate.Invoke(current);
                if (value == 0.0M)
                {
                    result = current;
                }
                else
                {
                    // For example, walking upward from 4601 with matches up to 4730: 5601 misses,
                    // steps of 100 reach 4701, steps of 10 reach 4721, steps of 1 reach 4730, and
                    // the step of 0.1 ends the loop.
                    current = Utility.SubtractDecimal(current, incrementValue);
                    incrementValue = Utility.DividDecimal(incrementValue, 10.0M);
                }
                current = Utility.AddDecimal(current, incrementValue);
            }
            return result;
        }


        /// <summary>
        /// An inclusive range of trial amounts, with equality and hash based only on its two
        /// bounds.
        /// </summary>
        private class PriceRange
        {
            public readonly decimal Low;
            public readonly decimal High;
            public PriceRange(decimal low, decimal high)
            {
                Low = low;
                High = high;
            }

            /// <summary>
            /// Yields the parts of this range outside the other range, leaving a 1-unit gap on each
            /// side, and skips a side when the other range reaches that edge.
            /// </summary>
            public IEnumerable<PriceRange> Subtract(PriceRange other)
            {
                if (this.Low < other.Low) yield return new PriceRange(this.Low, Utility.SubtractDecimal(other.Low, 1.0M));
                if (other.High < this.High) yield return new PriceRange(Utility.AddDecimal(other.High, 1.0M), this.High);
            }

            /// <summary>
            /// Cuts the range into non-overlapping pieces of step+1 amounts, and the last piece
            /// stretches to High when one more step would pass it. Yields nothing when the width is
            /// not greater than splitCount.
            /// </summary>
            public IEnumerable<PriceRange> Split(int splitCount)
            {
                var delta = Utility.SubtractDecimal(this.High, this.Low);
                if (splitCount < delta)
                {
                    var step = Math.Ceiling(Utility.DividDecimal(delta, splitCount));
                    var low = this.Low;
                    while (low <= this.High)
                    {
                        var high = Utility.AddDecimal(low, step);
                        if (this.High < Utility.AddDecimal(high, step))
                        {
                            high = this.High;
                        }
                        yield return new PriceRange(low, high);
                        low = Utility.AddDecimal(low, Utility.AddDecimal(step, 1.0M));
                    }
                }
            }

            public override bool Equals(object obj)
            {
                return
                    obj is PriceRange pr &&
                    this.Low == pr.Low &&
                    this.High == pr.High;
            }

            public override int GetHashCode()
            {
                return Utility.AddDecimal(this.Low, this.High).GetHashCode();
            }

            public override string ToString()
            {
                return $"{Low},{High}";
            }
        }

        /// <summary>
        /// A row of the Normal type is the direct cost, and it is the row whose formula becomes the
        /// trial amount.
        /// </summary>
        private static bool IsDirectConstructionCost(ExpenseKindConstitutionEntity entity) =>
            entity.ConstructionCostConstitutionType == ConstructionCostConstitutionType.Normal;

        /// <summary>
        /// Returns a new array in which the target row is rebuilt with newFormula and every other
        /// row goes through Clone. Throws ArgumentException when no row matches, and
        /// SingleOrDefault throws when several rows match.
        /// </summary>
        private static IEnumerable<ExpenseKindConstitutionEntity> GetNewFormulaAppliedConstitutions(
            IEnumerable<ExpenseKindConstitutionEntity> entities,
            Func<ExpenseKindConstitutionEntity, bool> isTargetConstitution,
            string newFormula)
        {
            if (entities.SingleOrDefault(x => isTargetConstitution.Invoke(x)) == null)
            {
                throw new ArgumentException("経費区分構成に対象となる行が見つかりませんでした。");
            }
            var tempEntities = new List<ExpenseKindConstitutionEntity>();
            foreach (var entity in entities)
            {
                if (isTargetConstitution.Invoke(entity))
                {
                    tempEntities.Add(new ExpenseKindConstitutionEntity(
                        entity, newFormula, entity.RoundFormula, entity.IsCombinedArea,
                        entity.IsChanged, entity.IsRebated, entity.IsConstructionPriceRebated));
                }
                else
                {
                    tempEntities.Add(entity.Clone());
                }
            }

            return tempEntities.ToArray();
        }

        /// <summary>
        /// IsSuccess is true only when the priced result equals the planned price exactly.
        /// </summary>
        public class CalculationStartingEventArgs
        {
            public bool IsSuccess { get; set; }
            public decimal TrialPrice { get; set; }
            public decimal ResultPrice { get; set; }
            public TimeSpan Elapsed { get; set; }
        }
    }
}
