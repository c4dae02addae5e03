/*
 * Computes unit prices for the visible sundry-expense and rate-detail rows of a price table.
 * ResolveSundryExpenseInformations first gives each such row a 1-based aggregate sequence and
 * flags the rows it draws on. ExeculteCalculate then clears old results and runs
 * CheckCalculatable, which marks rows that have errored targets, circular references or disallowed
 * multiple rounding as both errored and calculated. It then walks the rows in list order, and
 * CalculateSystemUnitPrice recurses into targets that are not yet calculated. Rate-detail rows
 * read rate data from the project's dynamic master data, or from the SQLite library when that has
 * no match.
 */
using Privizo.Common.Calculator.Entities;
using Privizo.Common.Utility;
using Privizo.Core.CalculationModels;
using Privizo.Core.CalculationModels.RateDetail;
using Privizo.Core.CalculationModels.SundryExpense;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Master.RateDetails;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.SystemUnitPrice
{
    /// <summary>
    /// System Unit Price Calculator.
    /// </summary>
    public class SystemUnitPriceCalculator
    {
        /// <summary>
        /// Supplies the selection manager, the latest round setting and the composite formula
        /// evaluation used for rate-detail rows.
        /// </summary>
        private CalculationManager CalculationManager { get; }
        /// <summary>
        /// Captured once in the constructor, so every row in a run has its sundry expense process
        /// type mapped through the same setting.
        /// </summary>
        private RoundSettingEntity RoundSetting { get; }
        private PriceTableCalculationDataSet PriceTableCalculationDataSet { get; }
        /// <summary>
        /// Built fresh for each calculator from the selection manager, and collects per-row errors
        /// until they are settled at the end of ExeculteCalculate.
        /// </summary>
        private PriceTableErrorManager ErrorManager { get; }

        /// <summary>
        /// Rows on the current path of RecursiveCheckCalculatable.
        /// </summary>
        private HashSet<int> VisitingSequences { get; } = new HashSet<int>();

        /// <summary>
        /// Read live on each access; the multi-rounding permission always comes from this
        /// construction's round setting, not from RoundSetting.
        /// </summary>
        private ConstructionEntity Construction => this.CalculationManager.PriceTableSelectionManager.Construction;

        /// <summary>
        /// Initializes a new instance of the <see cref="Privizo.Function.DaikaHyouSentaku.Model.Calculator.SystemUnitPrice.SystemUnitPriceCalculator"/> class.
        /// </summary>
        /// <param name="calculationManager"> Calculation Manager.</param>
        /// <param name="priceTableCalculationDataSet"> Price Table Calculation DataSet.</param>
        public SystemUnitPriceCalculator(
            CalculationManager calculationManager,
            PriceTableCalculationDataSet priceTableCalculationDataSet)
        {
            this.CalculationManager = calculationManager ?? throw new ArgumentNullException();
            this.RoundSetting = calculationManager.LatestRoundSetting ?? throw new ArgumentNullException();
            this.ErrorManager = new PriceTableErrorManager(this.CalculationManager.PriceTableSelectionManager);

            this.PriceTableCalculationDataSet = priceTableCalculationDataSet ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// 計算実行.
        /// </summary>
        public void ExeculteCalculate()
        {
            // 諸経費の算出対象項目（参照先の項目）の設定を解消（空文字・無し項目明細行を無視）

            this.ResolveSundryExpenseInformations();

            // 算出セットアップ（明細行ベースでの実施し直しの為 Must⇒"Can"）

            this.PriceTableCalculationDataSet.SetSystemUnitPriceCalcutationInfos();

            // Returning here skips the error manager setup, the clearing of results and the final
            // evaluation, so nothing is reset when there are no rows.
            if (this.PriceTableCalculationDataSet.SystemUnitPriceInformations == null ||
                this.PriceTableCalculationDataSet.SystemUnitPriceInformations.Count() == 0)
            {
                return;
            }

            // Registers the rows to evaluate, in the same order that the loop below visits them.
            this.ErrorManager.InitAsDetails(
                this.PriceTableCalculationDataSet.SystemUnitPriceInformations.Select(x => x.SystemUnitPrice).ToArray());

            // 結果値を初期化

            this.PriceTableCalculationDataSet.ClearSystemUnitPriceCalculationResults();

            // 事前チェック処理  循環チェック
            // ・諸経費に対象行に諸経費が含まれていたらエラー
            // ・テストとして対象行に集計行（存在しない）が含まれていたらエラー

            this.CheckCalculatable();

            // 各シーケンス前の諸経費が計算完了しているかを算出済みフラグで管理

            var sequence = 0;

            // sequence is the 1-based position in the list and counts skipped rows too. A
            // dependency reached through recursion is computed with the caller's sequence: if row
            // 1 draws on row 2, row 2 is computed with sequence 1 and then skipped at position 2.
            foreach (var calculationInfo in this.PriceTableCalculationDataSet.SystemUnitPriceInformations)
            {
                sequence++;

                // Rows already marked by CheckCalculatable, or computed earlier as a dependency,
                // are skipped here.
                if (!calculationInfo.IsCalculated)
                {
                    this.CalculateSystemUnitPrice(calculationInfo, sequence);
                }
            }

            // Runs only after every row has been processed, so the evaluation sees the final error
            // state of all rows.
            this.ErrorManager.EvaluateOthersAsSystemUnitPrices();
            // Settles the evaluation results on the error manager.
            this.ErrorManager.SettleSystemUnitPriceEvaluateResults();
        }

        /// <summary>
        /// 算出項目特定.
        /// </summary>
        public void ResolveSundryExpenseInformations()
        {
            // Every target flag is cleared first, so a row no longer referenced keeps no flag from
            // an earlier resolution.
            foreach (var line in this.PriceTableCalculationDataSet.PriceTableSelectionDetails)
            {
                line.IsSundryExpenseTargets.TurnOffAll();
            }

            // Only visible sundry-expense or rate-detail rows of the calculable selection type get
            // an aggregate sequence; hidden rows get none.
            var sundryExpenseRows = this.PriceTableCalculationDataSet.PriceTableSelectionDetails.Where(x => x.StackType.Value is StackType.SundryExpense or StackType.RateDetail && !x.IsHidden.Value && x is SystemUnitPriceCalculateSelectionEntity).OfType<SystemUnitPriceCalculateSelectionEntity>().ToArray();

            var sequence = 0;

            foreach (SystemUnitPriceCalculateSelectionEntity sundryExpense in sundryExpenseRows)
            {
                // The aggregate sequence is 1-based, in list order, and serves as the index into
                // every row's IsSundryExpenseTargets. For example, the third such row gets 3, and
                // each row it references gets flag [3] set.
                sundryExpense.ConstitutionAggregateSequence = ++sequence;

                // Candidate targets are matched by constitution sequence against all details,
                // hidden or not.
                foreach (var row in this.PriceTableCalculationDataSet.PriceTableSelectionDetails.Where(x => sundryExpense.ConstitutionSequences.Contains(x.UnitPriceTableConstitution.ConstitutionSequence)).ToArray())
                {
                    // Flags this row as a target of the current sundry expense row.
                    row.IsSundryExpenseTargets[sundryExpense.ConstitutionAggregateSequence].Value = true;
                }
            }
        }

        /// <summary>
        /// システム単価.
        /// </summary>
        /// <param name="info">Calculation Information</param>
        private void CalculateSystemUnitPrice(
            SystemUnitPriceCalculationInformation info,
            int sequence)
        {
            // Needed because recursion can reach a row that the outer loop or another branch has
            // already computed.
            if (info.IsCalculated)
            {
                return;
            }

            // 対象行未計算の場合、対象行に対して本メソッドを実施する

            if (!this.IsCalculatableImmediate(info))
            {
                // A row's targets are the siblings flagged under its aggregate sequence, excluding
                // supplied-goods targets. The same filter appears in CheckCalculatable,
                // RecursiveCheckCalculatable and IsCalculatableImmediate.
                var sequenceList = info.Siblings.Where(x => x.IsSundryExpenseTargets[info.SystemUnitPrice.ConstitutionAggregateSequence].Value && !x.IsSuppliedGoodsTarget).Select(x => (int)x.UnitPriceTableConstitution.ConstitutionSequence).ToList();

                // Computes each uncalculated target first, so its result is in the data set before
                // this row reads it.
                foreach (var targetInfo in this.PriceTableCalculationDataSet.SystemUnitPriceInformations.Where(x => sequenceList.Contains(x.ConstitutionSequence) && !x.IsCalculated).ToList())
                {
                    this.CalculateSystemUnitPrice(targetInfo, sequence);
                }
            }

            BaseCalculationModel result;

            switch (info.SystemUnitPrice.StackType.Value)
            {
                case StackType.SundryExpense:

                    // Throws if the stack type says sundry expense but the entity is of another
                    // type.
                    var sundryExpenseEntity = ((info.SystemUnitPrice as SundryExpensePriceTableSelectionEntity) ?? throw new Exception());

                    // The row's own process type is mapped through the round setting before the
                    // calculator receives it.
                    var sundryExpenseProcessType =
                        this.RoundSetting.Other.GetApplySundryExpenseProcessType(sundryExpenseEntity.SundryExpenseProcessType.Value);

                    var sundryExpenseCalculator =
                        new SundryExpenseCalculator(info, sequence, sundryExpenseProcessType, this.Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value);

                    sundryExpenseCalculator.Calculate();

                    result = sundryExpenseCalculator.SundryExpenseCalculationModelResult;

                    // Only a result with no error writes a price; a null or errored result marks
                    // the row and reports a sundry expense error.
                    if (result is SundryExpenseCalculationModel sundryExpenseResult && !sundryExpenseResult.HasError)
                    {
                        this.PriceTableCalculationDataSet.SetSystemUnitPriceCalculationResultValue(info.ConstitutionSequence, sundryExpenseResult.ResultPrice);

                        info.HasError = false;
                    }
                    else
                    {
                        info.HasError = true;

                        this.ErrorManager.SetSundryExpenseCalculationError(info.SystemUnitPrice);
                    }

                    break;

                case StackType.RateDetail:

                    var rateDetail = ((info.SystemUnitPrice as RateDetailPriceTableSelectionEntity) ?? throw new Exception());

                    // The rate rows for this row's year, month, revision, category and code, taken
                    // from the dynamic master data or from SQLite.
                    var rateDetailMasterData = this.GetRateDetailMasterDate(rateDetail);

                    var rateDetailModel = new RateDetailCalculator(rateDetailMasterData, info, sequence);

                    result = rateDetailModel.ExecuteCalculation();

                    if (result is RateDetailCalculationModel model && !result.HasError)
                    {
                        // The computed rate is written back to the row as a string.
                        info.SystemUnitPrice.Rate.Value = model.ResultRate.ToString();

                        // Two chained formulas: the first rounds the raw price with the row's
                        // price rounding formula, and the second has the expression "[1]" and the
                        // common rounding formula. Only the last result is used.
                        var formulaEntities = new List<FormulaEntity>() { new FormulaEntity(1, model.ResultPrice.ToString(), info.PriceRoundFormula), new FormulaEntity(2, "[1]", info.PriceCommonRoundFormula) };

                        var calculationResults = this.CalculationManager.CalculateComposite(formulaEntities, this.PriceTableCalculationDataSet.Variables, true);

                        // Accepts the result only when exactly two results come back, the last has
                        // no error, and its value parses as a decimal.
                        if (calculationResults is not null && calculationResults.Count() == 2 && calculationResults.Last() is CalculationResultEntity resultEntity &&
                            !resultEntity.HasError && decimal.TryParse(resultEntity.CalculationResult.Value, out var calculationResult))
                        {
                            this.PriceTableCalculationDataSet.SetSystemUnitPriceCalculationResultValue(info.ConstitutionSequence, calculationResult);

                            // Always false at this point, given the condition above.
                            info.HasError = resultEntity.HasError;
                        }
                        else
                        {
                            info.HasError = true;
                        }
                    }

                    // Reports a rate-detail error once per row, whether it comes from the
                    // calculator or from the formula step.
                    if (info.HasError)
                    {
                        this.ErrorManager.SetRateDetailCalculationError(info.SystemUnitPrice);
                    }

                    break;

                case StackType.Memo:

                    throw new NotSupportedException("代価表選択パネルにおいてメモ行のシステム単価計算は想定外");

                default:
                    throw new Exception();
            }

            // Set even on error, so neither the outer loop nor a dependent row tries this row
            // again.
            info.IsCalculated = true;

            // A null result leaves any earlier Result on the row unchanged.
            if (result is not null)
            {
                info.Result = result;
            }
        }

        /// <summary>
        /// 算出内容が循環している可能性のある算出有り小計を検出し、エラー処理.
        /// </summary>
        private void CheckCalculatable()
        {
            // Counts only sundry-expense rows and is passed to each recursive check.
            var sequence = 0;

            foreach (var info in this.PriceTableCalculationDataSet.SystemUnitPriceInformations)
            {
                if (info.SystemUnitPrice.StackType.Value == StackType.SundryExpense)
                {
                    // Flags the row if any of its non-system-unit-price targets carries an Error
                    // status.
                    if (info.Siblings.Where(x => x.IsSundryExpenseTargets[info.SystemUnitPrice.ConstitutionAggregateSequence].Value && !x.IsSuppliedGoodsTarget)
                        .Any(x => !x.IsSystemUnitPrice() && x.Status.Count(y => y.StatusType.Value == StatusType.EnumStatusType.Error) > 0))
                    {
                        info.HasError = true;
                        info.IsCalculated = true;
                        this.ErrorManager.SetSundryExpenseCalculationError(info.SystemUnitPrice);
                        continue;
                    }

                    // The walk starts with this row as both the root and the current row.
                    this.RecursiveCheckCalculatable(info.ConstitutionSequence, info.ConstitutionSequence, ++sequence);
                }
            }

            // Selects the rows whose applied process type rounds, either RateRound or Round.
            var sundryExpences = this.PriceTableCalculationDataSet.SystemUnitPriceInformations.Where(
                x =>
                {
                    var sundryExpenceEntity = x.SystemUnitPrice as SundryExpensePriceTableSelectionEntity;

                    return sundryExpenceEntity is not null &&
                        (this.RoundSetting.Other.GetApplySundryExpenseProcessType(sundryExpenceEntity.SundryExpenseProcessType.Value) == SundryExpenseProcessType.RateRound ||
                        this.RoundSetting.Other.GetApplySundryExpenseProcessType(sundryExpenceEntity.SundryExpenseProcessType.Value) == SundryExpenseProcessType.Round);
                }).ToArray();

            // When multiple rounding is disabled, every rounding row is flagged, not only the
            // extra ones. For example, two Round rows both become errors and neither is
            // calculated.
            if (sundryExpences.Count() > 1 && !this.Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value)
            {
                foreach (var info in sundryExpences)
                {
                    info.HasError = true;

                    info.IsCalculated = true;

                    this.ErrorManager.SetSundryExpenseMultiRoundingRowsError(info.SystemUnitPrice);
                }
            }
        }

        private void RecursiveCheckCalculatable(int rootSequense, int currentSequence, int sequence)
        {
            // First throws if no row has this sequence; callers pass only sequences taken from the
            // same list.
            var currentInfo = this.PriceTableCalculationDataSet.SystemUnitPriceInformations.First(x => x.ConstitutionSequence == currentSequence);

            // A row already flagged is not walked any further.
            if (currentInfo.HasError)
            {
                return;
            }

            //// HasError解除は行わいない

            this.VisitingSequences.Add(currentSequence);

            var aggregateTargetSequenceList = currentInfo.Siblings.Where(x => x.IsSundryExpenseTargets[currentInfo.SystemUnitPrice.ConstitutionAggregateSequence].Value && !x.IsSuppliedGoodsTarget).Select(x => (int)x.UnitPriceTableConstitution.ConstitutionSequence).ToList();

            var aggregateTargetSequenceInfos = this.PriceTableCalculationDataSet.SystemUnitPriceInformations.Where(x => aggregateTargetSequenceList.Contains(x.ConstitutionSequence)).ToList();

            // A cycle is found when a target is the root, the current row itself, a row already in
            // error or a row on the current path. For example, with root 5 targeting 7 and 7
            // targeting 5, the check at current 7 finds 5, so rows 5 and 7 are both flagged.
            if (aggregateTargetSequenceInfos.Any(x => x.ConstitutionSequence == rootSequense || x.ConstitutionSequence == currentSequence || x.HasError || this.VisitingSequences.Contains(x.ConstitutionSequence)))
            {
                foreach (var info in this.PriceTableCalculationDataSet.SystemUnitPriceInformations.Where(x => x.ConstitutionSequence == rootSequense || x.ConstitutionSequence == currentSequence).ToList())
                {
                    info.HasError = true;
                    info.IsCalculated = true;
                    this.ErrorManager.SetSundryExpenseCirculateCalculationError(info.SystemUnitPrice);
                }
            }

            // Only uncalculated targets are walked; flagged rows are set calculated, so the walk
            // stops at them.
            foreach (var info in aggregateTargetSequenceInfos.Where(x => !x.IsCalculated && !this.VisitingSequences.Contains(x.ConstitutionSequence)))
            {
                this.RecursiveCheckCalculatable(rootSequense, info.ConstitutionSequence, sequence);
            }

            this.VisitingSequences.Remove(currentSequence);
        }

        /// <summary>
        /// BeforeCalc and RateRound sundry rows wait for rows beyond their own targets. With
        /// multiple rounding enabled they wait for every row with a lower constitution sequence,
        /// and otherwise for every other row. All other rows are ready once their targets are
        /// calculated. For example, a BeforeCalc row 4 with multiple rounding disabled is not ready
        /// while row 9 is uncalculated.
        /// </summary>
        private bool IsCalculatableImmediate(SystemUnitPriceCalculationInformation calculationInfo)
        {
            if (calculationInfo.SystemUnitPrice is SundryExpensePriceTableSelectionEntity sundryExpenseRow)
            {
                var processType = this.RoundSetting.Other.GetApplySundryExpenseProcessType(sundryExpenseRow.SundryExpenseProcessType.Value);

                if (processType == SundryExpenseProcessType.BeforeCalc ||
                    processType == SundryExpenseProcessType.RateRound)
                {
                    if (this.Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value)
                    {
                        return this.PriceTableCalculationDataSet.SystemUnitPriceInformations.Where(x => x.ConstitutionSequence < calculationInfo.ConstitutionSequence).All(x => x.IsCalculated);
                    }
                    else
                    {
                        return this.PriceTableCalculationDataSet.SystemUnitPriceInformations.Where(x => x.ConstitutionSequence != calculationInfo.ConstitutionSequence).All(x => x.IsCalculated);
                    }
                }
            }

            // The general case applies to rate-detail rows and to sundry rows with other process
            // types.
            var sequenceList = calculationInfo.Siblings.Where(x => x.IsSundryExpenseTargets[calculationInfo.SystemUnitPrice.ConstitutionAggregateSequence].Value && !x.IsSuppliedGoodsTarget).Select(x => (int)x.UnitPriceTableConstitution.ConstitutionSequence).ToList();

            return !this.PriceTableCalculationDataSet.SystemUnitPriceInformations.Any(x => sequenceList.Contains(x.ConstitutionSequence) && !x.IsCalculated);
        }

        private IEnumerable<RateDetailItemEntity> GetRateDetailMasterDate(RateDetailPriceTableSelectionEntity rateDetail)
        {
            // Construction may be null here; the null-conditional access below then leaves masters
            // null.
            var construction = this.CalculationManager.PriceTableSelectionManager.Construction;

            // 動的マスター参照

            var masters = construction?.DynamicMasterData.RateDetailMasterData.RateDetails;

            IEnumerable<RateDetailItemEntity> dynamicResult = Enumerable.Empty<RateDetailItemEntity>();

            // Dynamic project data is preferred, and only entries whose basic unit price sequence
            // is 1 are taken.
            if (masters is not null && masters.Count() != 0)
            {
                dynamicResult = masters.Where(
                    x => x.BasicUnitPriceYear.Value == rateDetail.BasicUnitPriceYear.Value &&
                         x.BasicUnitPriceMonth.Value == rateDetail.BasicUnitPriceMonth.Value &&
                         x.BasicUnitPriceRevision.Value == rateDetail.BasicUnitPriceRevision.Value &&
                         x.BasicUnitPriceCategoryCode.Value == rateDetail.BasicUnitPriceCategoryCode.Value &&
                         x.BasicUnitPriceCode.Value == rateDetail.BasicUnitPriceCode.Value &&
                         x.BasicUnitPriceSequence.Value == 1).ToArray();
            }

            // SQLite is queried only when no dynamic entry matched.
            if (dynamicResult.Any())
            {
                return dynamicResult;
            }

            // SQLite参照

            using (var dbLibrary = new RateDetailDBLibrary(
                rateDetail.BasicUnitPriceYear.Value,
                rateDetail.BasicUnitPriceMonth.Value,
                rateDetail.BasicUnitPriceRevision.Value,
                rateDetail.BasicUnitPriceCategoryCode.Value))
            {
                // The library is opened for this row's year, month, revision and category, and
                // queried by code.
                var rateDetails = dbLibrary.Select(rateDetail.BasicUnitPriceCode.Value);

                // ToArray runs the projection before the library is disposed. Empty minimum or
                // maximum values become null instead of being converted.
                return rateDetails.Select(x => new RateDetailItemEntity(
                    new BasicUnitPriceYearElement(rateDetail.BasicUnitPriceYear.Value),
                    new BasicUnitPriceMonthElement(rateDetail.BasicUnitPriceMonth.Value),
                    new BasicUnitPriceRevisionElement(rateDetail.BasicUnitPriceRevision.Value),
                    new BasicUnitPriceCategoryCodeElement(rateDetail.BasicUnitPriceCategoryCode.Value),
                    new BasicUnitPriceCodeElement(rateDetail.BasicUnitPriceCode.Value),
                    new BasicUnitPriceSequenceElement(x.BasicUnitPriceSequence),
                    new RateSequenceElement(x.RateSequence),
                    new DisplayNameElement(x.DisplayName),
                    new RateDetailMinimumValueElement(string.IsNullOrEmpty(x.MinimumValue) ? null : Utility.ConvertToRoundDecimal(x.MinimumValue)),
                    new RateDetailMaximumValueElement(string.IsNullOrEmpty(x.MaximumValue) ? null : Utility.ConvertToRoundDecimal(x.MaximumValue)),
                    new RateDisplayNameElement(x.RateDisplayName),
                    new RateFormulaElement(x.RateFormula))).ToArray();
            }
        }
    }
}
