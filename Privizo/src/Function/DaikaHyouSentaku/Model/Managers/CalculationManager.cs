/*
 * Runs formula calculations for price tables, their ancestors and reference codes, using the
 * variables and rounding settings held by a PriceTableSelectionManager. CalculatePriceTable picks
 * a calculator by stack kind and, when asked, climbs through AggregateParentPriceTable so that
 * each parent is recalculated after its child. CalculateAll instead walks the whole tree from the
 * top node, children first. Both share LatestRoundSetting, a deep copy of the round setting taken
 * once per pass, and every formula entry point ends in CalculatorExecute.
 */
using Newtonsoft.Json;
using Privizo.Common.Calculator.Entities;
using Privizo.Common.Serializers.Json;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Elements;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers
{
    /// <summary>
    /// 計算マネージャークラス
    /// </summary>
    public class CalculationManager
    {
        /// <summary>
        /// Supplies the tree, the common variables, the construction and the machine loss key; it
        /// is set once and is never null after construction.
        /// </summary>
        public PriceTableSelectionManager PriceTableSelectionManager { get; }

        /// <summary>
        /// Every calculation path reads this, so any calculation throws while the selection manager
        /// has no key.
        /// </summary>
        public MachineLossPrimaryKeyEntity MachineLossPrimaryKeyEntity => this.PriceTableSelectionManager.MachineLossPrimaryKeyEntity ?? throw new Exception();
        /// <summary>
        /// The round setting copy used by the current pass; CalculatePriceTable or CalculateAll
        /// replaces it.
        /// </summary>
        public RoundSettingEntity LatestRoundSetting { get; private set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="priceTableSelectionManager"></param>
        public CalculationManager(PriceTableSelectionManager priceTableSelectionManager)
        {
            this.PriceTableSelectionManager = priceTableSelectionManager ?? throw new ArgumentNullException();
        }


        #region 単価表トップ画面
        /// <summary>
        /// 価格表計算（トップ画面）
        /// </summary>
        /// <param name="priceTableHeader"></param>
        /// <param name="isRecursiveAggregateParents"></param>
        /// <param name="isCreatedLatestRoundSetting"></param>
        /// <param name="isLogEnabled"></param>
        /// <exception cref="NotSupportedException"></exception>
        public void CalculatePriceTable(PriceTablePriceTableSelectionEntity priceTableHeader, bool isRecursiveAggregateParents, bool isCreatedLatestRoundSetting = false, bool isLogEnabled = true)
        {
            // Children are handed to the calculator as they stand now, so they must already be up
            // to date; CalculateAll ensures this by computing children first.
            var children = this.PriceTableSelectionManager.GetPriceTableChildren(priceTableHeader.StackId);

            //最新の丸め設定を再作成している可能性があるため、丸め設定が空の場合はばインスタンスを生成
            if (!isCreatedLatestRoundSetting || this.LatestRoundSetting == null)
            {
                this.LatestRoundSetting = this.GetCurrentRoundSettingCopy();
            }

            // The plain, Special and Original forms of a kind share one calculator. The header is
            // cast to the entity class for that kind, so a header whose stack type disagrees with
            // its class throws InvalidCastException.
            switch (priceTableHeader.StackType.Value)
            {
                case StackType.Yardstick:
                case StackType.SpecialYardstick:
                case StackType.OriginalYardstick:

                    var yardstickStack = (YardstickPriceTableSelectionEntity)priceTableHeader;
                    var yardstickRoundSetting = this.LatestRoundSetting.GetYardstickRoundSetting(yardstickStack.PriceTableType.Value);
                    var yardstickCalculator = new YardstickCalculator(this, this.PriceTableSelectionManager.CommonTable.GetVariables(yardstickStack), yardstickStack, children, yardstickRoundSetting, isLogEnabled);

                    break;

                case StackType.MachineOperation:
                case StackType.SpecialMachineOperation:
                case StackType.OriginalMachineOperation:

                    var machineOperationStack = (MachineOperationPriceTableSelectionEntity)priceTableHeader;
                    var machineOperationRoundSetting = this.LatestRoundSetting.GetMachineOperationRoundSetting(machineOperationStack.PriceTableType.Value);
                    var machineOperationCalculator = new MachineOperationCalculator(this, this.PriceTableSelectionManager.CommonTable.GetVariables(machineOperationStack), machineOperationStack, children, machineOperationRoundSetting, isLogEnabled);
                    
                    break;

                case StackType.ConstructionPackage:
                case StackType.SpecialConstructionPackage:
                case StackType.OriginalConstructionPackage:

                    var constructionPackageStack = (ConstructionPackagePriceTableSelectionEntity)priceTableHeader;
                    // Unlike the other two kinds, construction packages get the whole
                    // ConstructionPackages section rather than one section picked by price table
                    // type.
                    var constructionPackageCalculator = new ConstructionPackageCalculator(this, this.PriceTableSelectionManager.CommonTable.GetVariables(constructionPackageStack), constructionPackageStack, children, this.LatestRoundSetting.ConstructionPackages, isLogEnabled);
                    
                    break;

                // Any other stack type throws NotSupportedException, so parent aggregation never
                // runs for it.
                default: throw new NotSupportedException();
            }

            //親がいれば計算開始
            if (isRecursiveAggregateParents) this.AggregateParentPriceTable(priceTableHeader, true, isLogEnabled);
        }



        /// <summary>
        /// 対象価格表を起点として親価格表を再帰的に計算する
        /// </summary>
        /// <param name="current"></param>
        /// <param name="isCreatedLatestRoundSetting"></param>
        /// <param name="isLogEnabled"></param>
        public void AggregateParentPriceTable(PriceTablePriceTableSelectionEntity current, bool isCreatedLatestRoundSetting = false, bool isLogEnabled = true)
        {
            // Trace: a leaf three levels below the top recalculates the leaf, then its parent,
            // then the grandparent, then the top; each step comes back here until
            // GetParentPriceTableAsHeader returns null.
            var parent = this.PriceTableSelectionManager.GetParentPriceTableAsHeader(current.StackId);

            //親がいない場合は終了
            if (parent == null) return;

            // Passing true for isRecursiveAggregateParents makes CalculatePriceTable call back
            // here for this parent, which is how the recursion climbs.
            this.CalculatePriceTable(parent, true, isCreatedLatestRoundSetting, isLogEnabled);
        }

        /// <summary>
        /// 全計算（トップ画面）
        /// </summary>
        /// <param name="isLogEnabled"></param>
        public void CalculateAll(bool isLogEnabled = true)
        {
            // 再帰的に名称計算及び計算を行う
            void RecursiveCalculateChild(BasePriceTableSelectionEntity stack)
            {
                //同階層のスタックを取得
                var children = this.PriceTableSelectionManager.GetPriceTableChildren(stack.StackId);

                //下のスタックへ
                foreach (var child in children)
                {
                    // Post-order: all children finish before their parent is calculated, so each
                    // parent sees up-to-date child results.
                    RecursiveCalculateChild(child);
                }

                // Only tables with committed conditions are calculated, but the children of
                // skipped tables are still visited. No parent aggregation is needed because the
                // traversal reaches every parent, and the round flag true reuses the single copy
                // made below.
                if (stack is PriceTablePriceTableSelectionEntity priceTable && priceTable.ConditionManager.IsConditionCommitted.Value) this.CalculatePriceTable(priceTable, false, true, isLogEnabled);
            }

            // One fresh copy is taken for the whole pass, before the traversal, so every table
            // uses the same settings.
            this.LatestRoundSetting = this.GetCurrentRoundSettingCopy();

            // With no nodes the pass ends here, after LatestRoundSetting has already been
            // refreshed.
            if (this.PriceTableSelectionManager.PriceTableDetailNodes.Count() == 0) return;
            // A missing top node, or one whose stack is not a BasePriceTableSelectionEntity,
            // throws.
            var topNode = (this.PriceTableSelectionManager.GetTopNode()?.Stack as BasePriceTableSelectionEntity) ?? throw new Exception();

            RecursiveCalculateChild(topNode);
        }
        #endregion

        #region 単価表IF選定画面
        /// <summary>
        /// 単価表コンスティテューションリストデータグリッド用参照コード計算
        /// </summary>
        /// <param name="detailConstitutions"></param>
        /// <param name="variables"></param>
        /// <param name="isLogEnabled"></param>
        /// <returns></returns>
        public IEnumerable<CalculationResultEntity> CalculateReferenceCodeFormulas(IEnumerable<UnitPriceTableConstitutionEntity> detailConstitutions, IEnumerable<VariableEntity> variables, bool isLogEnabled = true)
        {
            // Constitutions with a null or empty reference code formula are dropped; each one kept
            // becomes a formula numbered by its ConstitutionSequence, with an empty round formula.
            var formulas = detailConstitutions
                .Where(x => !string.IsNullOrEmpty(x.ReferenceCodeFormula))
                .Select(x => CalculatorUtility.CreateFormulaEntity(x.ConstitutionSequence, x.ReferenceCodeFormula, string.Empty))
                .ToArray();

            // Returning early skips building a calculator, and so skips reading
            // MachineLossPrimaryKeyEntity, when there is nothing to calculate.
            if (formulas.Count() == 0) return new List<CalculationResultEntity>().ToArray();

            // The given variables are used as they are; unlike the price table overload of
            // CalculateComposite, no common table variables are added.
            return this.CalculateComposite(formulas, variables, isLogEnabled);
        }
        #endregion

        #region 単価表/構成要素IF選定画面
        /// <summary>
        /// 最新の丸め設定を取得
        /// </summary>
        /// <returns></returns>
        private RoundSettingEntity GetCurrentRoundSettingCopy()
        {
            // A serialize and deserialize round trip with the same settings yields a separate
            // object graph, so changes to the copy never reach the construction's round setting,
            // and later changes there do not affect a pass in progress.
            return JsonConvert.DeserializeObject<RoundSettingEntity>(JsonConvert.SerializeObject(this.PriceTableSelectionManager.Construction.RoundSetting, JsonSettings.Default), JsonSettings.Default);
        }
        #endregion

        #region 合成計算
        /// <summary>
        /// 合成計算
        /// </summary>
        /// <param name="formulas"></param>
        /// <param name="variables"></param>
        /// <param name="isLogEnabled"></param>
        /// <returns></returns>
        public IEnumerable<CalculationResultEntity> CalculateComposite(IEnumerable<FormulaEntity> formulas, IEnumerable<VariableEntity> variables, bool isLogEnabled = true)
        {
            return CalculatorExecute(formulas, variables, this.MachineLossPrimaryKeyEntity, isLogEnabled);
        }

        /// <summary>
        /// 合成計算
        /// </summary>
        /// <param name="formulas"></param>
        /// <param name="priceTable"></param>
        /// <param name="conditionVariables"></param>
        /// <param name="isLogEnabled"></param>
        /// <returns></returns>
        public IEnumerable<CalculationResultEntity> CalculateComposite(IEnumerable<FormulaEntity> formulas, PriceTablePriceTableSelectionEntity priceTable, IEnumerable<VariableEntity> conditionVariables, bool isLogEnabled = true)
        {
            // The table's common variables come first and the condition variables follow; neither
            // list is deduplicated here.
            var variables = new List<VariableEntity>();

            variables.AddRange(this.PriceTableSelectionManager.CommonTable.GetVariables(priceTable));
            variables.AddRange(conditionVariables);

            return CalculatorExecute(formulas, variables, this.MachineLossPrimaryKeyEntity, isLogEnabled);
        }

        /// <summary>
        /// 前授単計算
        /// </summary>
        /// <param name="formula"></param>
        /// <param name="variables"></param>
        /// <param name="isLogEnabled"></param>
        /// <returns></returns>
        public CalculationResultEntity CalculateSingle(FormulaEntity formula, IEnumerable<VariableEntity> variables, bool isLogEnabled = true)
        {
            return CalculatorExecute(formula, variables, this.MachineLossPrimaryKeyEntity, isLogEnabled);
        }

        /// <summary>
        /// 前授単計算
        /// </summary>
        /// <param name="variables"></param>
        /// <param name="formulaString"></param>
        /// <param name="roundFormulaString"></param>
        /// <param name="isLogEnabled"></param>
        /// <returns></returns>
        public CalculationResultEntity CalculateSingle(IEnumerable<VariableEntity> variables, string formulaString, string roundFormulaString, bool isLogEnabled = true)
        {
            return CalculatorExecute(new FormulaEntity(new RowNumberElement(1), new FormulaElement(formulaString), new FormulaElement(roundFormulaString)), variables, this.MachineLossPrimaryKeyEntity, isLogEnabled);
        }

        /// <summary>
        /// 前授単計算
        /// </summary>
        /// <param name="variables"></param>
        /// <param name="formulaString"></param>
        /// <param name="isLogEnabled"></param>
        /// <returns></returns>
        public CalculationResultEntity CalculateSingle(IEnumerable<VariableEntity> variables, string formulaString, bool isLogEnabled = true)
        {
            return CalculateSingle(variables, formulaString, string.Empty, isLogEnabled);
        }

        /// <summary>
        /// 共通計算処理（複数計算）
        /// </summary>
        /// <param name="formulas"></param>
        /// <param name="variables"></param>
        /// <param name="isLogEnabled"></param>
        /// <returns></returns>
        private static IEnumerable<CalculationResultEntity> CalculatorExecute(IEnumerable<FormulaEntity> formulas, IEnumerable<VariableEntity> variables, MachineLossPrimaryKeyEntity mlpk, bool isLogEnabled = true)
        {
            // Null entries are filtered out of the variables, while a null collection is passed on
            // as null rather than as an empty array.
            var calculator = new Model.Calculator.Calculator(variables is null ? null : variables.Where(x => x is not null).ToArray(), formulas, mlpk, isLogEnabled);
            return calculator.CalculationResults.ToArray();
        }

        /// <summary>
        /// 共通計算処理（前授単）
        /// </summary>
        /// <param name="variables"></param>
        /// <param name="formula"></param>
        /// <param name="isLogEnabled"></param>
        /// <returns></returns>
        private static CalculationResultEntity CalculatorExecute(FormulaEntity formula, IEnumerable<VariableEntity> variables, MachineLossPrimaryKeyEntity mlpk, bool isLogEnabled = true)
        {
            // The formula is wrapped in a one-element array and the first result is taken; if the
            // calculator yields no results, First throws InvalidOperationException.
            return CalculatorExecute(new FormulaEntity[] { formula }, variables, mlpk, isLogEnabled).First();
        }
        #endregion
    }
}
