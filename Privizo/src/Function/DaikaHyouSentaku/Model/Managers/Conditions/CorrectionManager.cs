/*
 * Works out which correction values apply to one selected price table and writes them into the
 * correction items of its header and detail rows. ResolveCorrectionConditions evaluates the
 * condition manager's code formulas, then the value and target basic-unit-price-code formulas of
 * the conditions whose code produced a result, and stores one application per code in
 * CorrectionApplications. The Set*Corrections methods then keep only rows whose stack type counts
 * as actual execution, rebuild each row's correction list and fill the non-site-closing items from
 * a matching application. Resolve must run first: with an empty CorrectionApplications every
 * lookup goes straight to the parent price tables, searching recursively until no parent is
 * returned.
 */
using Privizo.Common.Calculator.Entities;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.Master.SiteClosingCorrections;
using Privizo.Core.Entities.Master.StandardUnitPrices;
using Privizo.Core.Interfaces.Stack;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Corrections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Utility;
using Privizo.Model.Corrections.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using Privizo.Elements;
using Privizo.Common.Calculator.Calculators;
using Privizo.Core.Entities.Stack;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions
{
    /// <summary>
    /// Holds no state of its own besides the resolved applications; everything else is taken from
    /// the condition manager passed in.
    /// </summary>
    public sealed class CorrectionManager
        : IDisposable
    {
        #region プロパティ

        /// <summary>
        /// Source of the correction conditions and condition variables, and the owner of the price
        /// table being processed.
        /// </summary>
        public ConditionManager ConditionManager { get; }
        /// <summary>
        /// Gives access to the common table, the construction's master data and the parent-table
        /// lookup used by the recursive search.
        /// </summary>
        public PriceTableSelectionManager PriceTableSelectionManager { get; }
        /// <summary>
        /// Evaluates the correction formulas in ResolveCorrectionConditions.
        /// </summary>
        public CalculationManager CalculationManager { get; }
        /// <summary>
        /// The price table whose conditions are resolved; its variables come from the common table.
        /// </summary>
        public PriceTablePriceTableSelectionEntity PriceTable { get; }
        /// <summary>
        /// Starts empty and is replaced as a whole on each resolve, never added to, so a later
        /// resolve fully supersedes an earlier one.
        /// </summary>
        public IEnumerable<PriceTableCorrectionApplicationEntity> CorrectionApplications { get; private set; }
            = Enumerable.Empty<PriceTableCorrectionApplicationEntity>();

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CorrectionManager(ConditionManager conditionManager)
        {
            // The three dependencies below are all reached through the condition manager's price
            // table, so they are fixed for the life of this instance.
            this.ConditionManager = conditionManager ?? throw new ArgumentNullException();
            this.PriceTableSelectionManager = this.ConditionManager.PriceTable.PriceTableSelectionManager ?? throw new Exception();
            this.CalculationManager = this.PriceTableSelectionManager.CalculationManager ?? throw new Exception();
            this.PriceTable = this.ConditionManager.PriceTable ?? throw new Exception();
        }

        /// <summary>
        /// 適用対象の修正条件を解決する
        /// </summary>
        public void ResolveCorrectionConditions(bool isLogEnabled = true)
        {
            // Cleared before any early return, so a resolve that finds no formulas or no results
            // leaves no applications from an earlier call.
            this.CorrectionApplications = Enumerable.Empty<PriceTableCorrectionApplicationEntity>();

            // 払出表修正番号計算式の数が0なら何もしない
            if (this.ConditionManager.CorrectionConditions.Where(x => !string.IsNullOrEmpty(x.CorrectionCodeFormula))
                .Count() == 0) { return; }

            // 修正変数を作る
            var variables = new List<VariableEntity>();
            // One variable list, built from the common table's variables for this price table plus
            // the condition variables, is shared by all three calculations below, so code, value
            // and target-code formulas see the same inputs.
            variables.AddRange(this.PriceTableSelectionManager.CommonTable.GetVariables(this.PriceTable));
            variables.AddRange(this.ConditionManager.GetConditionVariables());

            // 対象の払出表修正番号計算結果群を取得する
            var formulas = this.ConditionManager.CorrectionConditions.Where(x => !string.IsNullOrEmpty(x.CorrectionCodeFormula))
                .Select(x => new FormulaEntity(new RowNumberElement(x.CorrectionConditionSequence), new FormulaElement(x.CorrectionCodeFormula), new FormulaElement("{0}")))
                .ToArray();

            // 計算を行い、結果を取得する
            var codeResults = this.CalculationManager.CalculateComposite(formulas, variables, isLogEnabled)
                .Where(x => !x.HasError && !string.IsNullOrEmpty(x.CalculationResult.Value))
                .ToArray();

            // 結果が無いなら何もしない
            if (codeResults.Count() == 0) { return; }

            // ---------- ここから先はコードが1つ以上存在する ----------

            // 修正値計算式を持つオブジェクトを修正値計算式とコード結果で結合する
            var valueFormulas = this.ConditionManager.CorrectionConditions
                .Where(x => !string.IsNullOrEmpty(x.CorrectionValueFormula))
                .Join(codeResults,
                    value => value.CorrectionConditionSequence,
                    code => code.RowNumber.Value,
                    (value, code) => value)
                .Select(x => new FormulaEntity(new RowNumberElement(x.CorrectionConditionSequence), new FormulaElement(x.CorrectionValueFormula), new FormulaElement("{0}")))
                .ToArray();

            // 修正値計算式が1つ以上存在するなら修正値計算を行い、結果を取得する
            var valueResults = new CalculationResultEntity[] { };
            // Value formulas are evaluated only for conditions whose code formula gave an
            // error-free, non-empty result: the join matches CorrectionConditionSequence to the
            // row number that tagged the code formula. For example, if conditions 1, 2 and 3 have
            // code formulas and 2 fails, only the value formulas of 1 and 3 are calculated. Each
            // value formula is again tagged with its sequence so its result can be paired with the
            // code result later.
            if (valueFormulas.Count() > 0)
            {
                // Failed or empty value results are dropped here, and the affected application
                // then gets an empty correction value.
                valueResults = this.CalculationManager.CalculateComposite(valueFormulas, variables, isLogEnabled)
                                .Where(x => !x.HasError && !string.IsNullOrEmpty(x.CalculationResult.Value))
                                .ToArray();
            }

            // 対象構成明細のコード計算式を持つオブジェクトを対象構成明細のコード計算式とコード結果で結合する
            var basicUnitPriceCodeResults = new CalculationResultEntity[] { };
            // Same join as the value formulas: target basic-unit-price-code formulas are evaluated
            // only for conditions whose code resolved, and are tagged with the condition sequence.
            var basicUnitPriceCodeFormulas = this.ConditionManager.CorrectionConditions
                .Where(x => !string.IsNullOrEmpty(x.CorrectionTargetBasicUnitPriceCodeFormula))
                .Join(codeResults,
                    basicUnitPriceCode => basicUnitPriceCode.CorrectionConditionSequence,
                    code => code.RowNumber.Value,
                    (basicUnitPriceCode, code) => basicUnitPriceCode)
                .Select(x => new FormulaEntity(new RowNumberElement(x.CorrectionConditionSequence), new FormulaElement(x.CorrectionTargetBasicUnitPriceCodeFormula), new FormulaElement("{0}")))
                .ToArray();

            // 対象構成明細のコード計算式が1つ以上存在するなら修正値計算を行い、結果を取得する
            if (basicUnitPriceCodeFormulas.Count() > 0)
            {
                // An application whose target-code formula fails or returns empty gets an empty
                // target code, which makes it a generic application matched by the second search
                // pass.
                basicUnitPriceCodeResults = this.CalculationManager.CalculateComposite(basicUnitPriceCodeFormulas, variables, isLogEnabled)
                                .Where(x => !x.HasError && !string.IsNullOrEmpty(x.CalculationResult.Value))
                                .ToArray();
            }

            // アプリケーション情報を作る
            this.CorrectionApplications = codeResults.Select(code =>
            {
                // One application per successful code result. Single requires exactly one
                // condition per sequence, so duplicate or missing CorrectionConditionSequence
                // values throw InvalidOperationException here. The value and target code are
                // paired by the same row number and fall back to an empty string when their
                // formula was absent or dropped.
                return new PriceTableCorrectionApplicationEntity(this,
                                                                 this.ConditionManager.CorrectionConditions.Single(x => x.CorrectionConditionSequence == code.RowNumber.Value).CorrectionTargetConstitutionSequence,
                                                                 code.CalculationResult.Value,
                                                                 valueResults.FirstOrDefault(value => value.RowNumber.Value == code.RowNumber.Value)?.CalculationResult.Value ?? string.Empty,
                                                                 basicUnitPriceCodeResults.FirstOrDefault(basicUnitPriceCode => basicUnitPriceCode.RowNumber.Value == code.RowNumber.Value)?.CalculationResult.Value ?? string.Empty);
            }).ToArray();
        }

        /// <summary>
        /// 見出しの払出表修正項目に入力値を設定する
        /// </summary>
        public void SetHeaderCorrections(PriceTablePriceTableSelectionEntity header)
        {
            // The header is its own only target, and it is filled only when its stack type is an
            // actual-execution type; otherwise nothing is changed.
            if (header == default) { throw new ArgumentNullException(); }

            // 修正対象なら修正情報を付与する
            if (IsCorrectionTarget(header))
            {
                // Passed as both the header used for parent lookup and the single row to fill.
                this.SetCorrections(header, new[] { header });
            }
        }

        /// <summary>
        /// 明細の払出表修正項目に入力値を設定する
        /// </summary>
        public void SetDetailCorrections(PriceTablePriceTableSelectionEntity header, IEnumerable<PriceTableSelectionEntity> details)
        {
            // Both arguments must be non-null; an empty details sequence simply changes nothing.
            if (header == default) { throw new ArgumentNullException(); }
            if (details == default) { throw new ArgumentNullException(); }

            // 修正対象の明細のみを抜き出して修正情報を付与する
            var targets = details.Where(x => IsCorrectionTarget(x)).ToArray();
            // Rows whose stack type is not an actual-execution type are left untouched, including
            // their existing correction lists.
            this.SetCorrections(header, targets);
        }

        /// <summary>
        /// 工種別内訳の明細の払出表修正項目に入力値を設定する
        /// </summary>
        public void SetConstructionPackageDetailCorrections(ConstructionPackagePriceTableSelectionEntity header, IEnumerable<BasePriceTableSelectionEntity> details)
        {
            // Same null rules as SetDetailCorrections, but the rows are per-work-type breakdown
            // details.
            if (header == default) { throw new ArgumentNullException(); }
            if (details == default) { throw new ArgumentNullException(); }

            // 修正対象の明細のみを抜き出して修正情報を付与する
            var targets = PriceTableUtility.ToConstructionPackageDetailEstimateAreaUnitPrices(details)
                .Where(x => x.EstimateArea != null && IsCorrectionTarget(x.EstimateArea))
                .ToArray();
            // Details are first converted into estimate-area unit-price rows; rows without an
            // estimate area or with a non-execution stack type are dropped before filling.
            this.SetConstructionPackageDetailEstimateAreaUnitPricesCorrections(header, targets);
        }

        /// <summary>
        /// 払出表修正項目に入力値を設定する
        /// </summary>
        private void SetCorrections(PriceTablePriceTableSelectionEntity header, IEnumerable<PriceTableSelectionEntity> targets)
        {
            // Each target's correction list is rebuilt from scratch before filling, so earlier
            // input values on the old list are discarded even if no application matches.
            foreach (var target in targets)
            {
                // 条件式を解決する
                target.PriceTableCorrections = this.GetCorrectionList(target);

                // 枝番号以外なら
                if (target is BranchPriceTableSelectionEntity == false)
                {
                    // 基本単価コードを取得する（見出しか現場閉鎖修正時は空文字）
                    var basicUnitPriceCode = string.Empty;
                    // Only basic-unit-price rows carry a code; for all other rows the code stays
                    // empty, so the lookup skips the code-specific pass and uses only generic
                    // applications.
                    var resultItem = target as BasicUnitPricePriceTableSelectionEntity;
                    if (resultItem != default)
                    {
                        // This code must equal an application's TargetBasicUnitPriceCode for the
                        // first search pass to match.
                        basicUnitPriceCode = resultItem.BasicUnitPriceCode.Value;
                    }

                    // コードと基本単価コードに一致するものを取得して、存在するなら入力値を設定する
                    foreach (var correction in target.PriceTableCorrections.Where(x => (x.CorrectionOrigin & CorrectionOriginType.SiteClosingCorrection) != CorrectionOriginType.SiteClosingCorrection).ToArray())
                    {
                        // Site-closing items were excluded by the filter above, so only ordinary
                        // corrections are looked up, by code, row constitution sequence and
                        // basic-unit-price code.
                        var application = this.GetSourceCorrectionApplication(header, this.CorrectionApplications, correction, target.ConstitutionSequence.Value, basicUnitPriceCode);
                        // A found application that is not available leaves the item unselected,
                        // exactly as if none had matched.
                        if (application != default && application.IsAvailableCorrection)
                        {
                            // The completed application replaces only the local variable, so the
                            // entry stored in CorrectionApplications stays as it is when later
                            // rows or items look it up again.
                            if (application.IsIncomplete)
                            {
                                // 修正適用対象が表示形式の場合、明細修正処理で対象補足を行っています
                                // 対象明細もこのコードを通っています
                                // 処理を移動する場合は注意して下さい
                                application = new PriceTableCorrectionApplicationEntity(application, target);
                            }

                            // 修正区分ごとに修正値を適用する
                            switch (correction.CorrectionType)
                            {
                                // Constant and input items only take the value text.
                                case CorrectionType.Constant:
                                case CorrectionType.Input:
                                    correction.InputValue = application.CorrectionValue;
                                    break;
                                // Selection items also need the selection sequence, so the choice
                                // shown matches the value.
                                case CorrectionType.Select:
                                case CorrectionType.InputSelect:
                                    correction.InputValue = application.CorrectionValue;
                                    correction.SelectionSequence = application.SelectionSequence;
                                    break;
                                // Table selections carry the chosen cell alongside the value.
                                case CorrectionType.TableSelect:
                                    correction.InputValue = application.CorrectionValue;
                                    correction.Cell = application.Cell;
                                    break;
                                // Addition rates take the value the same way as input items.
                                case CorrectionType.AdditionRate:
                                    correction.InputValue = application.CorrectionValue;
                                    break;
                                // Switch items get no value but still fall through to being marked
                                // selected and fixed.
                                case CorrectionType.Switch:
                                    // ここでは何もしない
                                    break;
                                // continue skips the two flag assignments below, so None or
                                // unknown types stay unselected even when an application matched.
                                case CorrectionType.None:
                                default:
                                    continue;
                            }

                            // Marks the item as chosen and fixed by context; this is reached for
                            // every handled type, Switch included.
                            correction.IsSelected = true;
                            correction.IsFixedByContext = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 工種別内訳の明細の払出表修正項目に入力値を設定する
        /// </summary>
        private void SetConstructionPackageDetailEstimateAreaUnitPricesCorrections(PriceTablePriceTableSelectionEntity header, IEnumerable<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity> targets)
        {
            // Same filling steps as SetCorrections, applied to each breakdown row's estimate area;
            // the correction list comes from the breakdown-specific builder instead.
            foreach (var target in targets)
            {
                // 条件式を解決する
                target.EstimateArea.PriceTableCorrections = this.GetConstructionPackageDetailEstimateAreaUnitPricesCorrectionList(target);

                // 枝番号以外なら
                if (target.EstimateArea is BranchPriceTableSelectionEntity == false)
                {
                    // 基本単価コードを取得する（見出しか現場閉鎖修正時は空文字）
                    var basicUnitPriceCode = string.Empty;
                    // Only an estimate area that is a basic unit price provides a code; otherwise
                    // only generic applications can match.
                    var resultItem = target.EstimateArea as BasicUnitPricePriceTableSelectionEntity;
                    if (resultItem != default)
                    {
                        basicUnitPriceCode = resultItem.BasicUnitPriceCode.Value;
                    }

                    // コードと基本単価コードに一致するものを取得して、存在するなら入力値を設定する
                    foreach (var correction in target.EstimateArea.PriceTableCorrections.Where(x => (x.CorrectionOrigin & CorrectionOriginType.SiteClosingCorrection) != CorrectionOriginType.SiteClosingCorrection).ToArray())
                    {
                        // The estimate area's constitution sequence may be zero for breakdown
                        // rows, in which case the lookup ignores sequence matching.
                        var application = this.GetSourceCorrectionApplication(header, this.CorrectionApplications, correction, target.EstimateArea.ConstitutionSequence.Value, basicUnitPriceCode);
                        if (application != default && application.IsAvailableCorrection)
                        {
                            // As above, the completed application is local to this estimate area.
                            if (application.IsIncomplete)
                            {
                                // 修正適用対象が表示形式の場合、明細修正処理で対象補足を行っています
                                // 対象明細もこのコードを通っています
                                // 処理を移動する場合は注意して下さい
                                application = new PriceTableCorrectionApplicationEntity(application, target.EstimateArea);
                            }

                            // 修正区分ごとに修正値を適用する
                            switch (correction.CorrectionType)
                            {
                                // Value assignment per correction type is identical to
                                // SetCorrections.
                                case CorrectionType.Constant:
                                case CorrectionType.Input:
                                    correction.InputValue = application.CorrectionValue;
                                    break;
                                // Selection items also copy the selection sequence.
                                case CorrectionType.Select:
                                case CorrectionType.InputSelect:
                                    correction.InputValue = application.CorrectionValue;
                                    correction.SelectionSequence = application.SelectionSequence;
                                    break;
                                // Table selections also copy the cell.
                                case CorrectionType.TableSelect:
                                    correction.InputValue = application.CorrectionValue;
                                    correction.Cell = application.Cell;
                                    break;
                                // Addition rates take the value only.
                                case CorrectionType.AdditionRate:
                                    correction.InputValue = application.CorrectionValue;
                                    break;
                                // Switch items get no value but are still marked selected.
                                case CorrectionType.Switch:
                                    // ここでは何もしない
                                    break;
                                // None and unknown types skip the flags below.
                                case CorrectionType.None:
                                default:
                                    continue;
                            }

                            // Reached for every handled type that had an available application.
                            correction.IsSelected = true;
                            correction.IsFixedByContext = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 対象物が修正の対象かどうかを返す
        /// </summary>
        private static bool IsCorrectionTarget(PriceTableSelectionEntity detail)
        {
            // A row is a correction target only when its stack type is in
            // Constant.ActualExecutionStackTypes.
            return Constant.ActualExecutionStackTypes.Contains(detail.StackType.Value);
        }

        /// <summary>
        /// 指定明細行がもつ払出表条件式の中で修正可能な項目を返す
        /// </summary>
        private IEnumerable<PriceTableCorrectionEntity> GetCorrectionList(BasePriceTableSelectionEntity detail)
        {
            // Basic-unit-price rows get their full correction list, price-table rows get the
            // master-based price-table list, and any other row type gets an empty list, so nothing
            // can be filled into it.
            return detail switch
            {
                BasicUnitPricePriceTableSelectionEntity basicUnitPrice => this.GetBasicUnitPriceCorrectionList(basicUnitPrice),
                PriceTablePriceTableSelectionEntity _ => this.GetPriceTablePriceCorrectionList(),
                _ => Enumerable.Empty<PriceTableCorrectionEntity>()
            };
        }

        /// <summary>
        /// 指定明細行がもつ払出表条件式の中で修正可能な項目を返す
        /// </summary>
        private IEnumerable<PriceTableCorrectionEntity> GetConstructionPackageDetailEstimateAreaUnitPricesCorrectionList(ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail)
        {
            // 工種別内訳は払出表から修正値を引っ張ってくる作りのせいで想定できない払出表修正情報が生成されることがある
            // 支給品単価と現場分は内訳としての機能が特殊なので条件で除外する
            IEnumerable<PriceTableCorrectionEntity> GetConstructionPackageDetailEstimateAreaUnitPricesNormalCorrectionList(CorrectionMasterData correctionMasterData, ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail)
            {
                // Builds corrections only from the correction master and a basic-unit-price type,
                // passing no row-specific correction records; breakdown types other than supply
                // material, labor cost and sub-material yield an empty list.
                var correctionList = new List<PriceTableCorrectionEntity>();

                // 支給品単価
                if (detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.SupplyMaterial ||
                    detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.SupplyMaterialSixNotation ||
                    detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.SupplyMaterialFiveNotation)
                {
                    // For supply-material breakdowns, a basic-unit-price estimate area of type
                    // Loss, RentMachine or MachineLoss gets only that type's corrections; any
                    // other type gets all three sets.
                    if (detail.EstimateArea is BasicUnitPricePriceTableSelectionEntity workCostEntity)
                    {
                        // 損料機械
                        if (workCostEntity.BasicUnitPriceType == BasicUnitPriceType.Loss)
                        {
                            // Loss machines take only the Loss set.
                            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.Loss));
                        }
                        // 賃料機械
                        else if (workCostEntity.BasicUnitPriceType == BasicUnitPriceType.RentMachine)
                        {
                            // Rented machines take only the RentMachine set.
                            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.RentMachine));
                        }
                        // 機械損料
                        else if (workCostEntity.BasicUnitPriceType == BasicUnitPriceType.MachineLoss)
                        {
                            // MachineLoss takes only its own set.
                            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.MachineLoss));
                        }
                        else
                        {
                            // 6桁と5桁の際の固定修正
                            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.Loss));
                            // Together with the neighbouring calls, adds all three machine-related
                            // sets when the type is none of those three.
                            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.RentMachine));
                            // Last of the three fixed machine sets for an unmatched type.
                            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.MachineLoss));

                        }
                    }
                    else
                    {
                        // 指定の補足できない型だったら固定値を追加しておく
                        correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.Loss));
                        // An estimate area that is not a basic unit price also gets all three
                        // machine sets.
                        correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.RentMachine));
                        // Completes the fixed machine sets for a non-basic-unit-price estimate
                        // area.
                        correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.MachineLoss));
                    }
                }
                // 労務単価
                else if (detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.LaborCost ||
                         detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.LaborCostSixNotation ||
                         detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.LaborCostFiveNotation ||
                         detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.LaborCostFourNotation)
                {
                    // 労務単価にしか修正値は無いのでそれを足しておく
                    correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.LaborCost));
                }
                // 副資材
                else if (detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.SubMaterial ||
                    detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.SubMaterialSixNotation ||
                    detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.SubMaterialFiveNotation ||
                    detail.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.SubMaterialFourNotation)
                {
                    // For sub-material breakdowns, a RentMaterial or Material estimate area gets
                    // only its own set; any other type, or an estimate area that is not a basic
                    // unit price, gets both.
                    if (detail.EstimateArea is BasicUnitPricePriceTableSelectionEntity workCostEntity)
                    {
                        // 賃料材料
                        if (workCostEntity.BasicUnitPriceType == BasicUnitPriceType.RentMaterial)
                        {
                            // Rented material takes only the RentMaterial set.
                            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.RentMaterial));
                        }
                        // 材料
                        else if (workCostEntity.BasicUnitPriceType == BasicUnitPriceType.Material)
                        {
                            // Material takes only the Material set.
                            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.Material));
                        }
                        else
                        {
                            // 6桁と5桁の際の固定修正
                            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.RentMaterial));
                            // Second of the two fixed material sets for an unmatched type.
                            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.Material));
                        }
                    }
                    else
                    {
                        // 指定の補足できない型だったら固定値を追加しておく
                        correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.RentMaterial));
                        // Second of the two fixed sets for a non-basic-unit-price estimate area.
                        correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, default, BasicUnitPriceType.Material));
                    }
                }

                // Distinct drops repeated entries that compare equal, which can arise when several
                // fixed sets are added together.
                return correctionList.Distinct();
            }

            // Read once and shared by both branches below.
            var correctionMasterData = this.PriceTableSelectionManager.Construction.DynamicMasterData.CorrectionMasterData;

            // Basic-unit-price estimate areas get the same list as
            // GetBasicUnitPriceCorrectionList, except that the first part comes from the breakdown
            // type instead of the row's own correction records.
            if (detail.EstimateArea is BasicUnitPricePriceTableSelectionEntity basicUnitPrice)
            {
                var siteClosingCorrectionMasterData = this.PriceTableSelectionManager.Construction.DynamicMasterData.SiteClosingCorrectionMasterData;
                // Standard unit prices are built from this row's own standard-unit-price records.
                var standardUnitPrices = this.PriceTableSelectionManager.Construction.DynamicMasterData.StandardUnitPriceMasterData.Create(basicUnitPrice, basicUnitPrice.StandardUnitPriceDBEntities);

                // Order of addition: type-based corrections, addition rates, coefficients,
                // standard-unit-price corrections, then site-closing corrections.
                var correctionList = new List<PriceTableCorrectionEntity>();
                // Breakdown-type corrections come first in the list.
                correctionList.AddRange(GetConstructionPackageDetailEstimateAreaUnitPricesNormalCorrectionList(correctionMasterData, detail));
                // Each addition-rate record becomes its own correction item.
                correctionList.AddRange(basicUnitPrice.AdditionRateDBEntities.Select(x => new PriceTableCorrectionEntity(x)));
                // Coefficient records are added the same way.
                correctionList.AddRange(basicUnitPrice.CoefficientDBEntities.Select(x => new PriceTableCorrectionEntity(x)));
                // Standard-unit-price corrections are built from the correction master and the
                // prices created above.
                correctionList.AddRange(CorrectionCreationUtility.GetPriceTableSelectionStandardUnitPriceCorrections(correctionMasterData, standardUnitPrices));
                // Site-closing corrections derived from this row are added here.
                correctionList.AddRange(CorrectionCreationUtility.GetPriceTableSelectionSiteClosingCorrections(basicUnitPrice, correctionMasterData));
                // Market-price site-closing corrections are added only when the row has
                // market-price site-closing coefficients.
                if (basicUnitPrice.MarketUnitPriceSiteClosingCoefficients.Any())
                {
                    correctionList.AddRange(CorrectionCreationUtility.GetPriceTableSelectionMarketUnitPriceSiteClosingCorrections(siteClosingCorrectionMasterData));
                }
                // Standard-price site-closing corrections are added only for standard unit prices.
                if (basicUnitPrice.IsStandardUnitPrice.Value == true)
                {
                    // Taken from the site-closing master, not the correction master.
                    correctionList.AddRange(CorrectionCreationUtility.GetPriceTableSelectionStandardUnitPriceSiteClosingCorrections(siteClosingCorrectionMasterData));
                }

                // Materialised so the list is built once and not re-evaluated on each enumeration.
                return correctionList.ToArray();
            }
            else if (detail.EstimateArea is PriceTablePriceTableSelectionEntity)
            {
                // Price-table estimate areas get only the breakdown-type corrections, with no
                // addition rates, coefficients or site-closing items.
                return GetConstructionPackageDetailEstimateAreaUnitPricesNormalCorrectionList(correctionMasterData, detail).ToArray();
            }
            else
            {
                // Any other estimate-area type throws, and the caller filters out only null
                // estimate areas, so a breakdown row of another type stops the whole fill.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 指定明細行がもつ払出表条件式の中で修正可能な項目を返す
        /// </summary>
        private IEnumerable<PriceTableCorrectionEntity> GetBasicUnitPriceCorrectionList(BasicUnitPricePriceTableSelectionEntity basicUnitPrice)
        {
            // Read once and reused by the calls below.
            var correctionMasterData = this.PriceTableSelectionManager.Construction.DynamicMasterData.CorrectionMasterData;
            // Used only for the two conditional site-closing additions.
            var siteClosingCorrectionMasterData = this.PriceTableSelectionManager.Construction.DynamicMasterData.SiteClosingCorrectionMasterData;
            // Standard unit prices are built from this row's own standard-unit-price records.
            var standardUnitPrices = this.PriceTableSelectionManager.Construction.DynamicMasterData.StandardUnitPriceMasterData.Create(basicUnitPrice, basicUnitPrice.StandardUnitPriceDBEntities);

            // Built in this order: the row's own correction records for its basic-unit-price type,
            // addition rates, coefficients, standard-unit-price corrections, then site-closing
            // corrections.
            var correctionList = new List<PriceTableCorrectionEntity>();
            // Unlike the breakdown path, this passes the row's own correction records together
            // with its basic-unit-price type.
            correctionList.AddRange(CorrectionCreationUtility.GetBasicUnitPricePriceTableSelectionCorrections(correctionMasterData, basicUnitPrice.CorrectionDBEntities, basicUnitPrice.BasicUnitPriceType));
            // Addition-rate records become correction items.
            correctionList.AddRange(basicUnitPrice.AdditionRateDBEntities.Select(x => new PriceTableCorrectionEntity(x)));
            // Coefficient records become correction items.
            correctionList.AddRange(basicUnitPrice.CoefficientDBEntities.Select(x => new PriceTableCorrectionEntity(x)));
            // Standard-unit-price corrections are built from the master and the prices created
            // above.
            correctionList.AddRange(CorrectionCreationUtility.GetPriceTableSelectionStandardUnitPriceCorrections(correctionMasterData, standardUnitPrices));
            // Site-closing corrections derived from this row are added next.
            correctionList.AddRange(CorrectionCreationUtility.GetPriceTableSelectionSiteClosingCorrections(basicUnitPrice, correctionMasterData));
            // Added only when the row has market-price site-closing coefficients.
            if (basicUnitPrice.MarketUnitPriceSiteClosingCoefficients.Any())
            {
                // Taken from the site-closing master.
                correctionList.AddRange(CorrectionCreationUtility.GetPriceTableSelectionMarketUnitPriceSiteClosingCorrections(siteClosingCorrectionMasterData));
            }
            // Added only for standard unit prices.
            if (basicUnitPrice.IsStandardUnitPrice.Value == true)
            {
                // Taken from the site-closing master.
                correctionList.AddRange(CorrectionCreationUtility.GetPriceTableSelectionStandardUnitPriceSiteClosingCorrections(siteClosingCorrectionMasterData));
            }

            // Materialised once.
            return correctionList.ToArray();
        }

        /// <summary>
        /// 指定明細行がもつ払出表条件式の中で修正可能な項目を返す
        /// </summary>
        private IEnumerable<PriceTableCorrectionEntity> GetPriceTablePriceCorrectionList()
        {
            // Header rows use only master-defined price-table corrections; a missing correction
            // master throws.
            return CorrectionCreationUtility.GetPriceTablePriceTableSelectionCorrections(this.PriceTableSelectionManager.Construction.DynamicMasterData.CorrectionMasterData ?? throw new Exception());
        }

        /// <summary>
        /// 払出表修正の入力適用情報を再帰的にさかのぼり取得する
        /// </summary>
        private PriceTableCorrectionApplicationEntity GetSourceCorrectionApplication(PriceTablePriceTableSelectionEntity header, IEnumerable<PriceTableCorrectionApplicationEntity> applications, PriceTableCorrectionEntity targetCorrection, short correctionTargetConstitutionSequence, string basicUnitPriceCode)
        {
            // Search order: a code-specific match in the given applications, then a generic match,
            // then the same search in the parent table's applications. An empty set skips straight
            // to the parent.
            if (applications.Any())
            {
                // The code-specific pass runs only when the row supplied a basic-unit-price code.
                if (string.IsNullOrEmpty(basicUnitPriceCode) == false)
                {
                    // First pass: the correction is not site-closing, the application targets
                    // exactly this basic-unit-price code, and the correction codes are equal.
                    var sourceCorrectionApplication = applications.FirstOrDefault(application =>
                    {
                        // 現場閉鎖の条件式で無い かつ 対象の基本単価コードが一致する かつ コードが一致する
                        var result = (targetCorrection.CorrectionOrigin & CorrectionOriginType.SiteClosingCorrection) != CorrectionOriginType.SiteClosingCorrection &&
                            (application.TargetBasicUnitPriceCode == basicUnitPriceCode) &&
                            (application.CorrectionCode == targetCorrection.CorrectionCode);

                        // 工種別内訳の場合は、払出明細のConstitutionSequenceが無い場合があるので、その場合はconstitutionSequenceでの一致条件は除外しています。
                        if ((application.CorrectionTargetConstitutionSequence != 0 && correctionTargetConstitutionSequence != 0) == true)
                        {
                            // The constitution sequence must also match only when both sides are
                            // non-zero. For example, an application with sequence 3 and a row with
                            // sequence 0 match on code alone, while sequences 3 and 4 never match.
                            return result && (application.CorrectionTargetConstitutionSequence == correctionTargetConstitutionSequence);
                        }
                        else
                        {
                            // A zero sequence on either side drops the sequence condition
                            // entirely.
                            return result;
                        }
                    });

                    // Only a match here short-circuits; otherwise the generic pass runs.
                    if (sourceCorrectionApplication != default)
                    {
                        // The first matching application in order wins; later matches are ignored.
                        return sourceCorrectionApplication;
                    }
                }

                // コードが一致するものを返す
                {
                    // Second pass: only applications without a target basic-unit-price code, and
                    // only corrections whose origin has no flags, matched by correction code.
                    // Basic-unit-price rows whose code found nothing above also end up here.
                    var sourceCorrectionApplication = applications.FirstOrDefault(application =>
                    {
                        // 条件を1つ上の件数に集約するのが仕様なので基本単価と現場閉鎖でも一致とする

                        // コードが一致する
                        var result = string.IsNullOrEmpty(application.TargetBasicUnitPriceCode) &&
                            targetCorrection.CorrectionOrigin == default &&
                            (application.CorrectionCode == targetCorrection.CorrectionCode);

                        // 工種別内訳の場合は、払出明細のConstitutionSequenceが無い場合があるので、その場合はconstitutionSequenceでの一致条件は除外しています。
                        if ((application.CorrectionTargetConstitutionSequence != 0 && correctionTargetConstitutionSequence != 0) == true)
                        {
                            // Same rule as the first pass: sequences are compared only when both
                            // are non-zero.
                            return result && (application.CorrectionTargetConstitutionSequence == correctionTargetConstitutionSequence);
                        }
                        else
                        {
                            // A zero sequence on either side drops the sequence condition.
                            return result;
                        }
                    });

                    // Without a match, the search continues at the parent table.
                    if (sourceCorrectionApplication != default)
                    {
                        // The first generic match in order wins.
                        return sourceCorrectionApplication;
                    }
                }
            }

            // 上位のアイテムを取得する
            var parentPriceTableSelectionItem = this.PriceTableSelectionManager.GetParentPriceTableAsHeader(header.StackId);

            // 上位のアイテムが取得できないなら何もしない
            if (parentPriceTableSelectionItem == default) { return default; }

            // 上位の条件適用情報を取得する
            var parentPriceTableApplications = parentPriceTableSelectionItem.ConditionManager.GetCorrectionApplications();

            // Recursion continues with the parent's own applications and a sequence of 0, so
            // sequence matching is never applied above the first level. It ends when
            // GetParentPriceTableAsHeader returns no parent, and then yields default.
            return this.GetSourceCorrectionApplication(parentPriceTableSelectionItem, parentPriceTableApplications, targetCorrection, 0, basicUnitPriceCode);
        }

        /// <summary>
        /// リソースを開放する
        /// </summary>
        public void Dispose()
        {
        }

        #endregion メソッド
    }
}
