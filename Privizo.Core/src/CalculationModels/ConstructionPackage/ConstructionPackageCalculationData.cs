/*
 * Builds the ordered formula rows for a construction package calculation, from formula details or
 * detail sources plus round settings. Each input row becomes two calculator rows. The first holds
 * the original formula with its full round formula, at a number shifted past every original
 * sequence. The second stays at the original sequence and reads that shifted row back with the
 * simple round formula. A lookup delegate supplies the round formula a row inherits. The details
 * constructor prefers an individual per-item stack setting and falls back to the overall setting,
 * while the sources constructor consults only the overall setting. CalculationResultSequence is
 * the highest original sequence, the row callers read as the package result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Core.Entities.Master.ConstructionPackages;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Common.Utility;
using Privizo.Entities;

namespace Privizo.Core.CalculationModels.ConstructionPackage
{
    /// <summary>
    /// 工事パッケージの計算で利用するデータです。
    /// </summary>
    public class ConstructionPackageCalculationData
    {
        /// <summary>
        /// Common shape for details and detail sources, so both constructors share one builder.
        /// FormulaSequence is cast to int from the entity value.
        /// </summary>
        private record ConstructionPackageFormulaRow
        {
            /// <summary>
            /// 行番
            /// </summary>
            public int FormulaSequence { get; }

            /// <summary>
            /// 計算式
            /// </summary>
            public string Formula { get; }

            /// <summary>
            /// 端数設定継承不可
            /// </summary>
            public string RoundInheritedType { get; }

            /// <summary>
            /// 独自端数計算式
            /// </summary>
            public string RoundFormula { get; }

            public ConstructionPackageFormulaRow(ConstructionPackageFormulaDetail detail)
            {
                if (detail is null) throw new ArgumentNullException(nameof(detail));
                this.FormulaSequence = (int)detail.FormulaSequence;
                this.Formula = detail.Formula;
                this.RoundInheritedType = detail.RoundInheritedType;
                this.RoundFormula = detail.RoundFormula;
            }

            public ConstructionPackageFormulaRow(ConstructionPackageFormulaDetailSource source)
            {
                if (source is null) throw new ArgumentNullException(nameof(source));
                this.FormulaSequence = (int)source.FormulaSequence;
                this.Formula = source.Formula;
                this.RoundInheritedType = source.RoundInheritedType;
                this.RoundFormula = source.RoundFormula;
            }
        }

        /// <summary>
        /// 計算結果を出力する行
        /// </summary>
        public int CalculationResultSequence { get; }

        /// <summary>
        /// 計算式
        /// </summary>
        public IEnumerable<FormulaEntity> Formulas { get; }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="roundSettings"></param>
        /// <param name="stackRoundSettings"></param>
        /// <param name="details"></param>
        public ConstructionPackageCalculationData(
            IEnumerable<ConstructionPackageRoundSettingEntity> roundSettings,
            IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> stackRoundSettings,
            IEnumerable<ConstructionPackageFormulaDetail> details)
        {
            if (roundSettings is null)
                throw new ArgumentNullException(nameof(roundSettings));
            if (stackRoundSettings is null)
                throw new ArgumentNullException(nameof(stackRoundSettings));
            if (details is null)
                throw new ArgumentNullException(nameof(details));
            // The lookup returns null for an empty key or a key with no setting, and the builder
            // decides whether that is an error.
            var (calculationResultSequence, formulas) =
                GetConstructionPackageCalculationData(
                    details.Select(x => new ConstructionPackageFormulaRow(x)).ToArray(),
                    roundInheritedType =>
                    {
                        if (string.IsNullOrEmpty(roundInheritedType))
                            return null;
                        var itemStackRoundSetting = stackRoundSettings.FirstOrDefault(x =>
                            x.ConstitutionItemKey.Value == roundInheritedType);
                        // A stack setting that exists but is not marked individual is skipped, so
                        // the overall setting for the same key applies.
                        if (itemStackRoundSetting != null && itemStackRoundSetting.IsIndividualRoundSetting.Value)
                            return itemStackRoundSetting.ConstitutionItemRoundSetting.ToString();
                        var itemRoundSetting =
                            roundSettings.FirstOrDefault(x => x.ConstitutionItemKey.Value == roundInheritedType);
                        if (itemRoundSetting != null) return itemRoundSetting.ConstitutionItemRoundSetting.ToString();
                        return null;
                    });
            this.CalculationResultSequence = calculationResultSequence;
            this.Formulas = formulas;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="roundSettings"></param>
        /// <param name="sources"></param>
        public ConstructionPackageCalculationData(
            IEnumerable<ConstructionPackageRoundSettingEntity> roundSettings,
            IEnumerable<ConstructionPackageFormulaDetailSource> sources)
        {
            if (roundSettings is null)
                throw new ArgumentNullException(nameof(roundSettings));
            if (sources is null)
                throw new ArgumentNullException(nameof(sources));

            // Sources have no per-item stack settings, so only the overall settings are searched
            // here.
            var (calculationResultSequence, formulas) =
                GetConstructionPackageCalculationData(
                    sources.Select(x => new ConstructionPackageFormulaRow(x)).ToArray(),
                    roundInheritedType =>
                    {
                        if (string.IsNullOrEmpty(roundInheritedType))
                            return null;
                        var itemRoundSetting =
                            roundSettings.FirstOrDefault(x => x.ConstitutionItemKey.Value == roundInheritedType);
                        if (itemRoundSetting != null)
                            return itemRoundSetting.ConstitutionItemRoundSetting.ToString();
                        return null;
                    });
            this.CalculationResultSequence = calculationResultSequence;
            this.Formulas = formulas;
        }

        /// <summary>
        /// 計算用データを作成します。
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="getInheritedRoundFormula">継承する端数計算式を返却します。構成項目キーを引数に持ちます。</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private static (int calculationResultSequence, IEnumerable<FormulaEntity> formulas) GetConstructionPackageCalculationData(
            IEnumerable<ConstructionPackageFormulaRow> rows, Func<string, string> getInheritedRoundFormula)
        {
            // The highest sequence is used as the offset for the shifted rows. Enumerable.Max
            // throws InvalidOperationException when rows is empty, so an empty details or sources
            // collection fails here.
            var maxFormulaSequence = rows.Max(x => x.FormulaSequence);
            var resultWork = new List<FormulaEntity>();
            foreach (var row in rows)
            {
                string roundJoinedFormula;
                string simpleFormula;
                // A RoundFormula of exactly "{1}" means the row takes the inherited setting as its
                // round formula. In that case an empty key or a key with no matching setting
                // throws instead of falling back.
                if (row.RoundFormula == "{1}")
                {
                    if (string.IsNullOrEmpty(row.RoundInheritedType))
                        throw new Exception("データ不備(端数設定継承不可)");
                    (roundJoinedFormula, simpleFormula) =
                        Utility.ResolveRoundFormulas(
                            getInheritedRoundFormula(row.RoundInheritedType) ??
                            throw new Exception("データ不備(全体設定に存在しない構成項目キー" + row.RoundInheritedType + ")"),
                            "{0}");
                }
                else
                {
                    // Other rows combine their own round formula with the inherited one when a
                    // setting exists, and with "{0}" otherwise, so a row without a key is never
                    // rejected.
                    var inheritedFormula = getInheritedRoundFormula(row.RoundInheritedType) ?? "{0}";
                    (roundJoinedFormula, simpleFormula) =
                        Utility.ResolveRoundFormulas(row.RoundFormula, inheritedFormula);
                }

                // Example: with sequences 1 to 3 the offset is 3. Row 2 becomes row 2 with formula
                // "[5]" and the simple round formula, plus row 5 holding the original formula with
                // the joined round formula. Row 2 therefore keeps its number and takes the value
                // computed at row 5.
                resultWork.Add(new FormulaEntity(row.FormulaSequence, $"[{row.FormulaSequence + maxFormulaSequence}]",
                    simpleFormula));
                resultWork.Add(new FormulaEntity(row.FormulaSequence + maxFormulaSequence, row.Formula,
                    roundJoinedFormula));
            }

            // Sorting by row number places every shifted row after the original ones, for example
            // 1, 2, 3 then 4, 5, 6. Duplicate sequences produce duplicate row numbers, which
            // OrderBy keeps in input order.
            return (maxFormulaSequence, resultWork.OrderBy(x => x.RowNumber.Value).ToArray());
        }
    }
}
