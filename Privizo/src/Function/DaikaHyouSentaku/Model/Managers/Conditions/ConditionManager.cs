/*
 * Holds the condition tree of one unit-price table and routes every change to it. One of three
 * constructors copies the table's period and category codes into elements and turns the loaded
 * rows into condition, inherit, disable, correction, material and deployment entities. Init then
 * builds helper managers that all receive this instance. Selection, input and link methods update
 * a condition; any real change clears the commit flag, sets the owning selection manager's
 * TemporaryHasError and marks the gross calculation as stale. CommitCondition snapshots clones and
 * RollbackCondition copies them back. Rows sharing a ConditionCode form one tree linked by Node
 * and ParentNode, and ParentNode 0 marks the top-level row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.SQLite.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Inheritences;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DisableConditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Corrections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Utility;
using Privizo.Function.DaikaHyouSentaku.Model.Conditions;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Learnings;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults;
using Privizo.Core.Entities;
using Privizo.Entities;
using Privizo.Elements;
using Privizo.Core.Elements;
using Privizo.Types;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions
{
    /// <summary>
    /// Owns the helper managers built in Init; Dispose releases the inherit and correction managers
    /// and drops the cached screen source.
    /// </summary>
    public class ConditionManager : IDisposable
    {
        #region "PriceTable固有のプロパティ"

        /// <summary>
        /// Owning table entity, set once by a constructor and never null afterwards; its
        /// PriceTableSelectionManager supplies the learning mode and child rows and receives the
        /// TemporaryHasError flag.
        /// </summary>
        public PriceTablePriceTableSelectionEntity PriceTable { get; private set; }

        #endregion

        #region "conditions"

        /// <summary>
        /// Built once per constructor as an array and never reassigned; edits mutate these entities
        /// in place, so every manager holding the same array sees them.
        /// </summary>
        public IEnumerable<PriceTableConditionEntity> Conditions { get; private set; }

        /// <summary>
        /// Null until the first commit (Init resets it); holds clones, so later edits to Conditions
        /// leave the snapshot unchanged until the next commit.
        /// </summary>
        public IEnumerable<PriceTableConditionEntity> CommittedConditions { get; private set; }

        // 絞込み条件用のマネージャ
        public CurrentConditionManager CurrentConditionManager { get; private set; }

        // 条件が設定されているかどうか
        public bool HasAnyConditions => Conditions != null && Conditions.Count() > 0;

        // 選択学習モード
        public PriceTableLearningType LearningType { get; set; }

        // 推奨学習モード
        public PriceTableRecommendLearningType RecommendLearningType { get; set; }

        #endregion

        #region "未設定"

        /// <summary>
        /// False after Init, true after CommitCondition, false again after any decommitting change,
        /// and after a rollback true only when ConditionHasError finds no error.
        /// </summary>
        public IsSelectedElement IsConditionCommitted { get; private set; }

        #endregion

        #region "引継ぎ条件の管理用の項目"

        /// <summary>
        /// Built once in the constructor from the matching inherited-condition rows; InheritManager
        /// is created with this instance in Init.
        /// </summary>
        public IEnumerable<PriceTableInheritConditionEntity> InheritedConditions { get; private set; }

        // 引継ぎ条件のマネージャ
        private InheritManager InheritManager { get; set; }

        #endregion

        #region "無効化条件の管理用の項目"

        /// <summary>
        /// Built once in the constructor from the disable rows;
        /// DisableManager.ResolveConditionsDisable runs during change resolution.
        /// </summary>
        public IEnumerable<PriceTableDisableConditionEntity> DisableConditions { get; private set; }

        // 無効化条件のマネージャ
        private DisableManager DisableManager { get; set; }

        #endregion

        #region "補正値の管理用の項目"

        /// <summary>
        /// Built once from the correction rows; CorrectionManager exposes the resolved applications
        /// through GetCorrectionApplications.
        /// </summary>
        public IEnumerable<PriceTableCorrectionConditionEntity> CorrectionConditions { get; private set; }

        // 補正条件のマネージャ
        private CorrectionManager CorrectionManager { get; set; }

        // 推奨条件のマネージャ
        private RecommendManager RecommendManager { get; set; }

        #endregion

        #region "材料選択用の項目"

        /// <summary>
        /// Built once from the material-selection rows; lookups for a condition go through
        /// MaterialSelectionManager.
        /// </summary>
        public IEnumerable<PriceTableConditionMaterialSelectionEntity> MaterialSelections { get; private set; }

        // 材料選択のマネージャ
        private MaterialSelectionManager MaterialSelectionManager { get; set; }

        #endregion

        #region "展開用の項目"

        /// <summary>
        /// Getter-only, so it can be assigned only by the constructors.
        /// </summary>
        public IEnumerable<PriceTableConditionDeploymentEntity> ConditionDeployments { get; }

        // 展開のマネージャ
        private DeploymentManager DeploymentManager { get; set; }

        #endregion

        #region "明細積上げ項目"

        /// <summary>
        /// Marked uncalculated on every value change and run on demand by validation,
        /// CalculateGrossConditions and change resolution.
        /// </summary>
        private ConditionGrossCalculationManager ConditionGrossCalculationManager { get; set; }

        #endregion

        #region "価格表年月"

        /// <summary>
        /// 価格資料年(JPRI-C-0410)を取得、または変更します。
        /// </summary>
        public PriceTableYearElement Year { get; private set; }

        /// <summary>
        /// 価格資料月(JPRI-C-0420)を取得、または変更します。
        /// </summary>
        public PriceTableMonthElement Month { get; private set; }

        /// <summary>
        /// 改訂(JPRI-C-0430)を取得、または変更します。
        /// </summary>
        public PriceTableRevisionElement Revision { get; private set; }

        #endregion

        #region "価格表確定項目(JPRI-C-0470)"

        /// <summary>
        /// 発注者区分コードを取得、または変更します。
        /// </summary>
        public PriceTableOrdererCategoryCodeElement OrdererCategoryCode { get; private set; }

        /// <summary>
        /// 標準区分コードを取得、または変更します。
        /// </summary>
        public PriceTableStandardCategoryCodeElement StandardCatecoryCode { get; private set; }

        #endregion

        #region "価格表区分(JPRI-C-0480)"

        /// <summary>
        /// 価格表区分コードを取得、または変更します。
        /// </summary>
        public PriceTableCodeElement PriceTableCode { get; private set; }

        #endregion

        /// <summary>
        /// 条件の積み上げ情報の積み上げIDを取得、または変更します。
        /// </summary>
        public StackIdElement ConditionStackId { get; private set; }

        #region "条件確定画面表示に必要な情報取得用メソッド"

        /// <summary>
        /// Lazily created by GetScreenSourceNode and reused until Dispose clears it.
        /// </summary>
        public Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources.PriceTableDetailNodeScreenSourceEntity ScreenSource { get; private set; }

        /// <summary>
        /// Throws ArgumentNullException for a null table entity. The period and code elements copy
        /// the entity's current Value, so later changes on the entity do not reach this manager.
        /// </summary>
        public ConditionManager(YardstickPriceTableSelectionEntity yardstick, YardstickData yardstickData)
        {
            this.PriceTable = yardstick ?? throw new ArgumentNullException();

            this.Year = new PriceTableYearElement(yardstick.YardstickYear.Value);
            this.Month = new PriceTableMonthElement(yardstick.YardstickMonth.Value);
            this.Revision = new PriceTableRevisionElement(yardstick.YardstickRevision.Value);
            this.OrdererCategoryCode = new PriceTableOrdererCategoryCodeElement(yardstick.YardstickOrdererCategoryCode.Value);
            this.StandardCatecoryCode = new PriceTableStandardCategoryCodeElement(yardstick.YardstickStandardCategoryCode.Value);
            this.PriceTableCode = new PriceTableCodeElement(yardstick.YardstickCode.Value);

            #region "conditions"

            // HasChild is fixed here by scanning every row for one with the same code whose
            // ParentNode equals this row's Node. For example, a row with code A and node 3 has a
            // child when some row has code A and ParentNode 3. The scan is repeated per row, so
            // cost grows with the square of the row count.
            this.Conditions = yardstickData.ConditionDBEntities.Select(x => new PriceTableConditionEntity(x, ConditionHasChild(new ValueTuple<string, long>(x.ConditionCode, x.Node), (from y in yardstickData.ConditionDBEntities select new ValueTuple<string, long>(y.ConditionCode, y.ParentNode))))).ToArray();
            this.InheritedConditions = yardstickData.InheritedConditionDBEntities.Select(x => new PriceTableInheritConditionEntity(x)).ToArray();
            this.DisableConditions = yardstickData.DisableConditionDBEntities.Select(x => new PriceTableDisableConditionEntity(x)).ToArray();
            this.CorrectionConditions = yardstickData.CorrectionConditionDBEntities.Select(x => new PriceTableCorrectionConditionEntity(x)).ToArray();
            this.MaterialSelections = yardstickData.MaterialSelectionDBEntities.Select(x => new PriceTableConditionMaterialSelectionEntity(x)).ToArray();
            this.ConditionDeployments = yardstickData.DeploymentDBEntities.Select(x => new PriceTableConditionDeploymentEntity(x)).ToArray();

            #endregion

            // Must run after all entity arrays are assigned, because the managers built in Init
            // receive Conditions or this instance.
            this.Init();
        }

        /// <summary>
        /// Same steps as the yardstick constructor, reading the machine-operation fields and data.
        /// </summary>
        public ConditionManager(MachineOperationPriceTableSelectionEntity machineOperation, MachineOperationData machineOperationData)
        {
            this.PriceTable = machineOperation ?? throw new ArgumentNullException();

            this.Year = new PriceTableYearElement(machineOperation.MachineOperationYear.Value);
            this.Month = new PriceTableMonthElement(machineOperation.MachineOperationMonth.Value);
            this.Revision = new PriceTableRevisionElement(machineOperation.MachineOperationRevision.Value);
            this.OrdererCategoryCode = new PriceTableOrdererCategoryCodeElement(machineOperation.MachineOperationOrdererCategoryCode.Value);
            this.StandardCatecoryCode = new PriceTableStandardCategoryCodeElement(machineOperation.MachineOperationStandardCategoryCode.Value);
            this.PriceTableCode = new PriceTableCodeElement(machineOperation.MachineOperationCode.Value);

            #region "conditions"

            this.Conditions = machineOperationData.ConditionDBEntities.Select(x => new PriceTableConditionEntity(x, ConditionHasChild(new ValueTuple<string, long>(x.ConditionCode, x.Node), (from y in machineOperationData.ConditionDBEntities select new ValueTuple<string, long>(y.ConditionCode, y.ParentNode))))).ToArray();
            this.InheritedConditions = machineOperationData.InheritedConditionDBEntities.Select(x => new PriceTableInheritConditionEntity(x)).ToArray();
            this.DisableConditions = machineOperationData.DisableConditionDBEntities.Select(x => new PriceTableDisableConditionEntity(x)).ToArray();
            this.CorrectionConditions = machineOperationData.CorrectionConditionDBEntities.Select(x => new PriceTableCorrectionConditionEntity(x)).ToArray();
            this.MaterialSelections = machineOperationData.MaterialSelectionDBEntities.Select(x => new PriceTableConditionMaterialSelectionEntity(x)).ToArray();
            this.ConditionDeployments = machineOperationData.DeploymentDBEntities.Select(x => new PriceTableConditionDeploymentEntity(x)).ToArray();

            #endregion

            this.Init();
        }

        /// <summary>
        /// Same steps as the yardstick constructor, reading the construction-package fields and
        /// data.
        /// </summary>
        public ConditionManager(ConstructionPackagePriceTableSelectionEntity constructionPackage, ConstructionPackageData constructionPackageData)
        {
            this.PriceTable = constructionPackage ?? throw new ArgumentNullException();

            this.Year = new PriceTableYearElement(constructionPackage.ConstructionPackageYear.Value);
            this.Month = new PriceTableMonthElement(constructionPackage.ConstructionPackageMonth.Value);
            this.Revision = new PriceTableRevisionElement(constructionPackage.ConstructionPackageRevision.Value);
            this.OrdererCategoryCode = new PriceTableOrdererCategoryCodeElement(constructionPackage.ConstructionPackageOrdererCategoryCode.Value);
            this.StandardCatecoryCode = new PriceTableStandardCategoryCodeElement(constructionPackage.ConstructionPackageStandardCategoryCode.Value);
            this.PriceTableCode = new PriceTableCodeElement(constructionPackage.ConstructionPackageCode.Value);

            #region "conditions"

            this.Conditions = constructionPackageData.ConditionDBEntities.Select(x => new PriceTableConditionEntity(x, ConditionHasChild(new ValueTuple<string, long>(x.ConditionCode, x.Node), (from y in constructionPackageData.ConditionDBEntities select new ValueTuple<string, long>(y.ConditionCode, y.ParentNode))))).ToArray();
            this.InheritedConditions = constructionPackageData.InheritedConditionDBEntities.Select(x => new PriceTableInheritConditionEntity(x)).ToArray();
            this.DisableConditions = constructionPackageData.DisableConditionDBEntities.Select(x => new PriceTableDisableConditionEntity(x)).ToArray();
            this.CorrectionConditions = constructionPackageData.CorrectionConditionDBEntities.Select(x => new PriceTableCorrectionConditionEntity(x)).ToArray();
            this.MaterialSelections = constructionPackageData.MaterialSelectionDBEntities.Select(x => new PriceTableConditionMaterialSelectionEntity(x)).ToArray();
            this.ConditionDeployments = constructionPackageData.DeploymentDBEntities.Select(x => new PriceTableConditionDeploymentEntity(x)).ToArray();

            #endregion

            this.Init();
        }

        /// <summary>
        /// Checks whether the top-level row with the given code is complete. Single throws when no
        /// top-level row, or more than one, has that code. The selected chain is then walked one
        /// level at a time. For example, A selects B and B still has children but none is selected:
        /// the layer is [B], B.HasChild is true, and the result is an error.
        /// </summary>
        public bool Level0ConditionHasError(PriceTableConditionEntity condition)
        {
            if (condition == null)
            {
                throw new ArgumentNullException();
            }

            var target = this.Conditions.Single(x => x.ConditionCode.Value == condition.ConditionCode.Value && x.ParentNode.Value == 0);

            var layer = new List<PriceTableConditionEntity>();

            this.SetConditionSelectionLayer(layer, target);

            // A hidden or disabled top-level row never counts as an error, whatever its children
            // hold.
            if (!target.IsVisible.Value || !target.IsEnabled.Value)
            {
                return false;
            }

            // An empty layer means no child was selected, and a top-level row without children
            // also yields an empty layer, so both report an error.
            if (layer.Count() == 0)
            {
                return true;
            }

            // The chain must end on a leaf; stopping on a row that still has children is
            // incomplete.
            if (layer.Last().HasChild)
            {
                return true;
            }

            if (layer.Any(x => x.HasError))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An empty condition list has no error; otherwise any top-level row with an error makes
        /// the whole table erroneous.
        /// </summary>
        public bool ConditionHasError()
        {
            if (this.Conditions.Count() == 0)
            {
                return false;
            }

            return GetLevel0Conditions().Any((x) =>
            {
                return this.Level0ConditionHasError(x);
            });
        }

        // 親が0の条件を取得するメソッド
        public IEnumerable<PriceTableConditionEntity> GetLevel0Conditions()
        {
            // Materialized with ToArray, so callers get a fixed snapshot ordered by DisplayOrder.
            return this.Conditions.Where(x => x.ParentNode.Value == 0).OrderBy(x => x.DisplayOrder).ToArray();
        }

        // 親コード、親値から条件を一覧で返却するメソッド
        public IEnumerable<PriceTableConditionEntity> GetConditions(string conditionCode, long parentNode)
        {
            // Returns the siblings under one parent node within a single condition code, ordered
            // for display.
            return this.Conditions.Where(x => x.ConditionCode.Value == conditionCode && x.ParentNode.Value == parentNode).OrderBy(x => x.DisplayOrder).ToArray();
        }

        // 親でくくれる条件ツリーを一覧で返却するメソッド
        public IEnumerable<PriceTableConditionEntity> GetConditionTree(PriceTableConditionEntity root)
        {
            // Depth-first pre-order walk: the parent comes first, then each child's whole subtree
            // in DisplayOrder.
            IEnumerable<PriceTableConditionEntity> list(PriceTableConditionEntity parent)
            {
                yield return parent;

                foreach (var child in this.Conditions.Where(x => x.ConditionCode.Value == parent.ConditionCode.Value && x.ParentNode.Value == parent.Node.Value).OrderBy(x => x.DisplayOrder).ToArray())
                {
                    foreach (var item in list(child))
                    {
                        yield return item;
                    }
                }
            }

            // For a top-level root every row with the same code belongs to the tree, so the rows
            // are returned directly in source order without the walk.
            if (root.ParentNode.Value == 0)
            {
                return this.Conditions.Where(x => x.ConditionCode.Value == root.ConditionCode.Value).ToArray();
            }

            var l = new List<PriceTableConditionEntity>();

            foreach (var result in list(root))
            {
                l.Add(result);
            }

            return l.ToArray();
        }

        /// <summary>
        /// Two rows are related when the code matches and the candidate's ParentNode (Item2) equals
        /// the parent's Node.
        /// </summary>
        private static bool ConditionHasChild(ValueTuple<string, long> parentCondition, IEnumerable<ValueTuple<string, long>> conditions)
        {
            return conditions.Any(x => x.Item1 == parentCondition.Item1 && x.Item2 == parentCondition.Item2);
        }

        /// <summary>
        /// 選択した基礎条件に関わる情報を設定するメソッド
        /// </summary>
        /// <param name="target">選択した条件</param>
        public void SelectCondition(PriceTableConditionEntity target, bool isAppliedLearning = false, PriceTableConditionSelectionFactorType selectionFactor = PriceTableConditionSelectionFactorType.Default)
        {
            // A null target is ignored.
            if (target == null)
            {
                return;
            }

            // Only the unselected-to-selected transition counts as a change; reselecting a row
            // leaves the commit state and calculation flags as they are. Sibling rows are not
            // deselected here.
            if (!target.IsSelected.Value)
            {
                this.DecommitCondition();

                this.ConditionGrossCalculationManager.SetUncalculated();
            }

            // Learning is recorded as applied only when the selection came from the Default factor
            // and the caller says learning was used.
            target.IsAppliedLearning.Value = (selectionFactor == PriceTableConditionSelectionFactorType.Default && isAppliedLearning);
            target.ConditionSelectionFactor.Value = selectionFactor;
            target.IsSelected.Value = true;
        }

        /// <summary>
        /// 選択した条件に対して、入力値を設定するメソッド
        /// </summary>
        public void SetSelectionValue(PriceTableConditionEntity target)
        {
            // A null target is ignored.
            if (target == null)
            {
                return;
            }

            // Only a differing value marks the calculation stale; unlike input changes, this path
            // does not decommit.
            if (target.ConditionItemValue.Value != target.SelectionValue)
            {
                this.ConditionGrossCalculationManager.SetUncalculated();
            }

            target.ConditionItemValue.Value = target.SelectionValue;
        }

        /// <summary>
        /// 入力した値を条件へ設定するメソッド
        /// </summary>
        public void SetInputValue(PriceTableConditionEntity target, string value, bool isLogEnabled = true)
        {
            // A null target is ignored.
            if (target == null)
            {
                return;
            }

            // A different value decommits and marks calculation stale. Validation runs afterwards
            // even when the value is unchanged, so the error message is always refreshed.
            if (target.ConditionItemValue.Value != value)
            {
                this.DecommitCondition();

                this.ConditionGrossCalculationManager.SetUncalculated();
            }

            target.ConditionItemValue.Value = value;

            this.ValidateInputValue(target, isLogEnabled);
        }

        /// <summary>
        /// 選択した材料の情報を設定するメソッド
        /// </summary>
        public void SetReferenceValue(PriceTableConditionEntity target, SelectedMaterialEntity value)
        {
            if (target == null)
            {
                return;
            }

            // Two materials that both exist but differ by ConditionUtility.IsEqual count as a
            // change.
            if (target.SelectedMaterial != null && value != null && !ConditionUtility.IsEqual(target.SelectedMaterial, value))
            {
                this.DecommitCondition();

                this.ConditionGrossCalculationManager.SetUncalculated();
            }
            else if (target.SelectedMaterial == null && value != null || target.SelectedMaterial != null && value == null)
            {
                this.DecommitCondition();

                this.ConditionGrossCalculationManager.SetUncalculated();
            }

            target.SelectedMaterial = value;

            // ConditionItemValue mirrors the material's code and becomes null when the material is
            // removed.
            target.ConditionItemValue.Value = value?.BasicUnitPriceCode;

            // A missing material or an empty code sets the select-material message; otherwise the
            // message is cleared.
            if (string.IsNullOrEmpty(target?.SelectedMaterial?.BasicUnitPriceCode))
            {
                target.InputValueErrorMassage = "材料を選択してください";

                return;
            }

            target.InputValueErrorMassage = string.Empty;
        }

        /// <summary>
        /// 基礎条件を選択解除するメソッド
        /// </summary>
        /// <param name="target">選択解除対象の条件</param>
        public void DeselectCondition(PriceTableConditionEntity target)
        {
            // Descendants are cleared depth-first before the target itself; each recursive call
            // also decommits, which leaves the same flags as one call.
            if (target.HasChild)
            {
                foreach (var child in this.Conditions.Where(x => x.ConditionCode.Value == target.ConditionCode.Value && x.ParentNode.Value == target.Node.Value).ToArray())
                {
                    this.DeselectCondition(child);
                }
            }

            ConditionUtility.ClearValue(target);

            this.DecommitCondition();

            this.ConditionGrossCalculationManager.SetUncalculated();
        }

        /// <summary>
        /// 基礎条件すべてを選択解除するメソッド
        /// </summary>
        public void DeselectAllConditions()
        {
            // With no conditions it returns without decommitting.
            if (this.Conditions == null || this.Conditions.Count() == 0)
            {
                return;
            }

            foreach (var condition in this.Conditions)
            {
                ConditionUtility.ClearValue(condition);
            }

            this.DecommitCondition();

            this.ConditionGrossCalculationManager.SetUncalculated();
        }

        /// <summary>
        /// コミットコンディションメソッド
        /// </summary>
        public void CommitCondition()
        {
            // Stores clones so the snapshot stays independent, then marks committed and clears the
            // owner's TemporaryHasError.
            this.CommittedConditions = this.Conditions.Select(x => x.Clone()).ToArray();

            this.IsConditionCommitted.Value = true;

            this.PriceTable.PriceTableSelectionManager.TemporaryHasError.Value = false;
        }
        /// <summary>
        /// Takes the same snapshot as CommitCondition but leaves IsConditionCommitted and
        /// TemporaryHasError unchanged.
        /// </summary>
        public void CommitConditionTemp()
        {
            this.CommittedConditions = this.Conditions.Select(x => x.Clone()).ToArray();
        }

        /// <summary>
        /// 条件への変更があった時にコンディションのデコミットメソッド
        /// </summary>
        private void DecommitCondition()
        {
            // Resetting LatestCalculationReason to None and setting TemporaryHasError tells the
            // owning table that its last calculation no longer matches the conditions.
            this.IsConditionCommitted.Value = false;

            this.PriceTable.LatestCalculationReason = PriceTableCalculationReasonType.None;

            this.PriceTable.PriceTableSelectionManager.TemporaryHasError.Value = true;
        }

        /// <summary>
        /// 条件をデコミットして、最後にコミットした状態にロールバックするメソッド
        /// </summary>
        public void RollbackCondition()
        {
            // Without a snapshot no values are restored and only the flags below are recomputed.
            if (this.CommittedConditions != null && this.CommittedConditions.Count() > 0)
            {
                foreach (var committed in this.CommittedConditions)
                {
                    // Rows are matched by code and node; a snapshot row with no live match throws.
                    var target = this.Conditions.Where(x => x.ConditionCode.Value == committed.ConditionCode.Value && x.Node.Value == committed.Node.Value).FirstOrDefault() ?? throw new Exception();

                    this.CopyValue(committed, target);
                }
            }

            // The restored values may still be incomplete, so the commit flag is derived from a
            // fresh error check rather than forced to true.
            this.IsConditionCommitted.Value = !this.ConditionHasError();

            this.PriceTable.PriceTableSelectionManager.TemporaryHasError.Value = false;
        }

        private void CopyValue(PriceTableConditionEntity source, PriceTableConditionEntity target)
        {
            if (source == null || target == null)
            {
                throw new ArgumentNullException();
            }

            target.IsSelected.Value = source.IsSelected.Value;
            target.ConditionItemValue.Value = source.ConditionItemValue.Value;
            // A new SelectedMaterialEntity is built so the live row and the snapshot never share a
            // material instance; the error message and derived fields are not copied.
            target.SelectedMaterial = source.SelectedMaterial == null ? null : new SelectedMaterialEntity(source.SelectedMaterial);
            target.IsEnabled.Value = source.IsEnabled.Value;
            target.IsVisible.Value = source.IsVisible.Value;
            target.ConditionSelectionFactor.Value = source.ConditionSelectionFactor.Value;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: empty value, then non-decimal text,
        /// then the range formula. For example, "12.5" passes the parse and "abc" gets the number
        /// message. Passing every check clears the message.
        /// </summary>
        public void ValidateInputValue(PriceTableConditionEntity target, bool isLogEnabled = true)
        {
            if (string.IsNullOrEmpty(target.ConditionItemValue.Value))
            {
                target.InputValueErrorMassage = "入力してください";

                return;
            }

            // decimal.TryParse uses the current culture, so the accepted decimal separator depends
            // on it.
            if (!decimal.TryParse(target.ConditionItemValue.Value, out decimal result))
            {
                target.InputValueErrorMassage = "数値を入力してください";

                return;
            }

            if (!string.IsNullOrEmpty(target.InputCheckFormula))
            {
                // A full gross calculation refreshes InputCheck before it is read; the value "1"
                // marks the input as out of range.
                this.CalculateGrossConditions(isLogEnabled);

                if (target.InputCheck.Value == "1")
                {
                    target.InputValueErrorMassage = "入力が範囲外です";

                    return;
                }
            }

            target.InputValueErrorMassage = string.Empty;
        }

        public void ValidateAllInputValues(bool isLogEnabled = true)
        {
            // Only selected rows of the Input type are validated; selection and reference rows
            // keep their messages.
            var inputConditions = this.Conditions.Where(x => x.InputType == ConditionInputType.Input && x.IsSelected.Value).ToArray();

            foreach (var condition in inputConditions)
            {
                this.ValidateInputValue(condition, isLogEnabled);
            }
        }

        /// <summary>
        /// Builds formula variables for every row except top-level rows; an input type other than
        /// the three handled ones throws.
        /// </summary>
        public IEnumerable<VariableEntity> GetConditionVariables()
        {
            if (this.Conditions == null || this.Conditions.Count() == 0)
            {
                return new List<VariableEntity>();
            }

            var variables = new List<VariableEntity>();

            foreach (var condition in this.Conditions)
            {
                if (condition.ParentNode.Value == 0)
                {
                    continue;
                }

                switch (condition.InputType)
                {
                    case ConditionInputType.Selection:
                    case ConditionInputType.Input:
                        SetInputValueToVariables(variables, condition);
                        break;
                    case ConditionInputType.Reference:
                        SetReferenceValueToVariables(variables, condition);
                        break;
                    default:
                        throw new Exception();
                }
            }

            return variables;
        }

        /// <summary>
        /// For code K01 and item 02 this adds [J.K01.02] and [J.K01.02.1], both holding the bool as
        /// text ("True" or "False"), and [J.K01.02.2] holding the value, or an empty string when
        /// unselected.
        /// </summary>
        private static void SetInputValueToVariables(List<VariableEntity> variables, PriceTableConditionEntity condition)
        {
            var conditionCode = condition.ConditionCode.Value;
            var conditionItemCode = condition.ConditionItemCode.Value;

            var isSelectedVariable = $"[J.{conditionCode}.{conditionItemCode}]";
            var isSelectedValue = $"{condition.IsSelected.Value}";
            variables.Add(CreateVariableEntity(isSelectedVariable, isSelectedValue));

            var selectionVariable = $"[J.{conditionCode}.{conditionItemCode}.1]";
            var selectionValue = $"{condition.IsSelected.Value}";
            variables.Add(CreateVariableEntity(selectionVariable, selectionValue));

            var inputVariable = $"[J.{conditionCode}.{conditionItemCode}.2]";
            var inputValue = condition.IsSelected.Value ? condition.ConditionItemValue.Value : string.Empty;
            variables.Add(CreateVariableEntity(inputVariable, inputValue));
        }

        /// <summary>
        /// Emits the same selection variables as an input row, then material variables .2 to .5;
        /// all material values are empty strings when the row is unselected or has no material.
        /// </summary>
        private static void SetReferenceValueToVariables(List<VariableEntity> variables, PriceTableConditionEntity condition)
        {
            var conditionCode = condition.ConditionCode.Value;
            var conditionItemCode = condition.ConditionItemCode.Value;
            var isSelected = condition.IsSelected.Value;
            var selectedMaterial = condition.SelectedMaterial;

            // The estimate branch needs a selected row, a material flagged IsEstimateUnitPrice,
            // and at least one of name, standard name or unit that is not empty.
            var isSelectedEstimateUnitPrice = isSelected && selectedMaterial != null && selectedMaterial.IsEstimateUnitPrice && (new[] { selectedMaterial.BasicUnitPriceName, selectedMaterial.BasicUnitPriceStandardName, selectedMaterial.Unit }).Any(x => !string.IsNullOrEmpty(x));

            var isSelectedVariable = $"[J.{conditionCode}.{conditionItemCode}]";
            var isSelectedValue = $"{isSelected}";
            variables.Add(CreateVariableEntity(isSelectedVariable, isSelectedValue));

            var selectionVariable = $"[J.{conditionCode}.{conditionItemCode}.1]";
            var selectionValue = $"{isSelected}";
            variables.Add(CreateVariableEntity(selectionVariable, selectionValue));

            var basicUnitPriceCodeVariable = $"[J.{conditionCode}.{conditionItemCode}.2]";

            if (isSelectedEstimateUnitPrice)
            {
                var estimateCode = $"[J.{conditionCode}.{conditionItemCode}.C]";
                var estimateCodeValue = selectedMaterial.BasicUnitPriceCode;
                variables.Add(CreateVariableEntity(estimateCode, estimateCodeValue));

                var estimateName = $"[J.{conditionCode}.{conditionItemCode}.N]";
                var estimateNameValue = selectedMaterial.BasicUnitPriceName;
                variables.Add(CreateVariableEntity(estimateName, estimateNameValue));

                var estimateStandardName = $"[J.{conditionCode}.{conditionItemCode}.S]";
                var estimateStandardNameValue = selectedMaterial.BasicUnitPriceStandardName;
                variables.Add(CreateVariableEntity(estimateStandardName, estimateStandardNameValue));

                var estimateUnit = $"[J.{conditionCode}.{conditionItemCode}.T]";
                var estimateUnitValue = selectedMaterial.Unit;
                variables.Add(CreateVariableEntity(estimateUnit, estimateUnitValue));

                // For code K and item 01, [J.K.01.2] holds the text
                // "[J.K.01.C],[J.K.01.N],[J.K.01.S],[J.K.01.T]", naming the four estimate
                // variables instead of a code.
                var otherCodes = $"{estimateCode},{estimateName},{estimateStandardName},{estimateUnit}";

                variables.Add(CreateVariableEntity(basicUnitPriceCodeVariable, otherCodes));
            }
            else
            {
                // Outside the estimate branch, .2 holds the material code, or an empty string when
                // unselected or when no material is set.
                var basicUnitPriceCodeValue = isSelected ? selectedMaterial?.BasicUnitPriceCode ?? string.Empty : string.Empty;

                variables.Add(CreateVariableEntity(basicUnitPriceCodeVariable, basicUnitPriceCodeValue));
            }

            var quantityVariable = $"[J.{conditionCode}.{conditionItemCode}.3]";
            // Quantity, unit and unit price are emitted in both branches, so an estimate
            // material's unit appears under both .T and .4.
            var quantityValue = isSelected ? selectedMaterial?.Quantity ?? string.Empty : string.Empty;
            variables.Add(CreateVariableEntity(quantityVariable, quantityValue));

            var unitVariable = $"[J.{conditionCode}.{conditionItemCode}.4]";
            var unitValue = isSelected ? selectedMaterial?.Unit ?? string.Empty : string.Empty;
            variables.Add(CreateVariableEntity(unitVariable, unitValue));

            var unitPriceVariable = $"[J.{conditionCode}.{conditionItemCode}.5]";
            var unitPriceValue = isSelected ? selectedMaterial?.UnitPrice ?? string.Empty : string.Empty;
            variables.Add(CreateVariableEntity(unitPriceVariable, unitPriceValue));
        }

        private static VariableEntity CreateVariableEntity(string variable, string variableValue)
        {
            return new VariableEntity(new Privizo.Elements.VariableElement(variable), new Privizo.Elements.VariableValueElement(variableValue));
        }

        /// <summary>
        /// Maps each top-level code to the item code of the deepest selected row in its chain, or
        /// an empty string when nothing is selected. For example, A -&gt; selected B -&gt; selected
        /// C with item 03 gives A = 03. A repeated top-level code makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, string> GetConditionDictionary()
        {
            var dictionary = new Dictionary<string, string>();

            foreach (var level0 in this.GetLevel0Conditions())
            {
                var layer = new List<PriceTableConditionEntity>();

                this.SetConditionSelectionLayer(layer, level0);

                if (layer.Count() > 0)
                {
                    dictionary.Add(layer.Last().ConditionCode.Value, layer.Last().ConditionItemCode.Value);
                }
                else
                {
                    dictionary.Add(level0.ConditionCode.Value, string.Empty);
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Exports only visible, enabled top-level rows that have at least one child row, each
        /// followed by all of its children regardless of selection; returns an empty array when
        /// there are no conditions.
        /// </summary>
        public IEnumerable<ConditionEntity> ToConditionEntities()
        {
            var conditionEntities = new List<ConditionEntity>();

            if (this.Conditions == null || this.Conditions.Count() == 0)
            {
                return conditionEntities.ToArray();
            }

            var level0Conditions = this.Conditions.Where(x => x.ParentNode.Value == 0 && x.IsVisible.Value && x.IsEnabled.Value).OrderBy(x => x.DisplayOrder).ToArray();

            for (var i = 0; i < level0Conditions.Length; i++)
            {
                var level0 = level0Conditions[i];
                // Children are taken in source order and across every depth of the tree, not only
                // direct children.
                var children = this.Conditions.Where(x => x.ConditionCode.Value == level0.ConditionCode.Value && x.ParentNode.Value != 0).ToArray();

                if (children.Count() > 0)
                {
                    conditionEntities.Add(level0.ToConditionEntity());

                    foreach (var child in children)
                    {
                        conditionEntities.Add(child.ToConditionEntity());
                    }
                }
            }

            return conditionEntities.ToArray();
        }

        public PriceTableDetailNodeScreenSourceEntity GetScreenSourceNode()
        {
            // Built once per manager; later calls return the cached node.
            if (this.ScreenSource == null)
            {
                switch (this.PriceTable.StackType.Value)
                {
                    case StackType.Yardstick:
                    case StackType.OriginalYardstick:
                    case StackType.MachineOperation:
                    case StackType.OriginalMachineOperation:
                        this.ScreenSource = new PriceTableDetailNodeScreenSourceEntity(ConditionStackId, new ConditionScreenSourceEntity(PriceTable, this));
                        break;
                    case StackType.ConstructionPackage:
                    case StackType.OriginalConstructionPackage:
                        // The construction-package source receives the table through an as cast.
                        this.ScreenSource = new PriceTableDetailNodeScreenSourceEntity(ConditionStackId, new ConditionConstructionPackageScreenSourceEntity(this.PriceTable as ConstructionPackagePriceTableSelectionEntity, this));
                        break;
                    default:
                        // Stack types other than the six listed throw.
                        throw new Exception();
                }
            }

            return ScreenSource;
        }

        #endregion

        #region "private methods"

        // 初期化処理
        private void Init()
        {
            // A new Guid on every construction gives each manager its own stack id for the screen
            // nodes.
            this.ConditionStackId = new StackIdElement(Guid.NewGuid());

            this.CommittedConditions = null;

            this.IsConditionCommitted = new IsSelectedElement(false);

            // Receives the same Conditions array, so selection changes made here are visible to
            // it.
            this.CurrentConditionManager = new CurrentConditionManager(this.Conditions);

            // Every helper manager is handed this instance, which is why Init must run after all
            // entity arrays are set.
            this.InheritManager = new InheritManager(this);

            this.DisableManager = new DisableManager(this);

            this.CorrectionManager = new CorrectionManager(this);

            this.RecommendManager = new RecommendManager(this);

            this.MaterialSelectionManager = new MaterialSelectionManager(this);

            this.DeploymentManager = new DeploymentManager(this);

            this.ConditionGrossCalculationManager = new ConditionGrossCalculationManager(this);

            // The selection manager decides both learning modes for this table; the public setters
            // allow overriding them later.
            var learningModeEntity = this.PriceTable.PriceTableSelectionManager.GetLearningMode(this.PriceTable);

            this.LearningType = learningModeEntity.Mode;

            this.RecommendLearningType = learningModeEntity.RecommentMode;
        }

        // 親条件を起点に子供の条件一覧を作成するメソッド
        private void SetConditionSelectionLayer(List<PriceTableConditionEntity> list, PriceTableConditionEntity parent)
        {
            // Rows without children end the chain at once, so a top-level row without children
            // yields an empty layer.
            if (!parent.HasChild)
            {
                return;
            }

            // Only the first selected child in source order is followed; other selected siblings
            // are ignored.
            var child = this.Conditions.Where(x => x.ConditionCode.Value == parent.ConditionCode.Value && x.ParentNode.Value == parent.Node.Value && x.IsSelected.Value).FirstOrDefault();

            if (child == null)
            {
                return;
            }

            list.Add(child);

            this.SetConditionSelectionLayer(list, child);
        }

        /// <summary>
        /// Delegates to RecommendManager, passing the chosen upper and lower rows and the recommend
        /// mode.
        /// </summary>
        public PriceTableConditionEntity ApplyRecommend(PriceTableConditionEntity selectedUpperCondition, PriceTableConditionEntity selectedLowerCondition, PriceTableRecommendLearningType recommendLearningType)
        {
            return this.RecommendManager.ApplyRecommend(selectedUpperCondition, selectedLowerCondition, recommendLearningType);
        }

        #endregion

        #region "学習用メソッド"

        // IEnumerable<PriceTableLearningConditionEntity>に変換するメソッド
        public IEnumerable<PriceTableLearningConditionEntity> ToLearningConditions()
        {
            // Returns an empty array when there are no conditions; otherwise every selected
            // non-top-level row is paired with the table's primary key.
            if (this.Conditions.Count() == 0)
            {
                return new List<PriceTableLearningConditionEntity>().ToArray();
            }

            var primaryKey = this.PriceTable.GetPrimaryKey();

            return (from conditionEntity in this.Conditions
                    where conditionEntity.ParentNode.Value != 0 &&
                    conditionEntity.IsSelected.Value
                    select new PriceTableLearningConditionEntity(primaryKey, conditionEntity)).ToArray();
        }

        #endregion

        #region "引継ぎ条件確定用のメソッド群"

        /// <summary>
        /// Delegates to InheritManager, which was built with this instance.
        /// </summary>
        public void InheritConditions()
        {
            this.InheritManager.InheritConditions();
        }
        #endregion

        #region "補正条件確定用のメソッド群"

        /// <summary>
        /// The log flag passes through to the correction manager.
        /// </summary>
        public void ResolveCorrectionConditions(bool isLogEnabled = true)
        {
            this.CorrectionManager.ResolveCorrectionConditions(isLogEnabled);
        }

        /// <summary>
        /// Returns whatever the correction manager last resolved.
        /// </summary>
        public IEnumerable<PriceTableCorrectionApplicationEntity> GetCorrectionApplications()
        {
            return this.CorrectionManager.CorrectionApplications;
        }

        #endregion

        #region "補正値作用用のメソッド群"

        /// <summary>
        /// Applies header corrections to the owning table through CorrectionManager.
        /// </summary>
        public void SetHeaderCorrections()
        {
            this.CorrectionManager.SetHeaderCorrections(this.PriceTable);
        }

        public void SetDetailCorrections()
        {
            // Detail rows are fetched from the selection manager by the table's stack id.
            var detailChildren = this.PriceTable.PriceTableSelectionManager.GetPriceTableChildren(PriceTable.StackId);

            switch (this.PriceTable.StackType.Value)
            {
                case StackType.Yardstick:
                case StackType.OriginalYardstick:
                case StackType.MachineOperation:
                case StackType.OriginalMachineOperation:
                    // Yardstick and machine-operation children are converted to price-table
                    // selections first, while construction packages pass the raw children and a
                    // cast table.
                    this.CorrectionManager.SetDetailCorrections(this.PriceTable, PriceTableUtility.ToPriceTableSelections(detailChildren));
                    break;
                case StackType.ConstructionPackage:
                case StackType.OriginalConstructionPackage:
                    this.CorrectionManager.SetConstructionPackageDetailCorrections(this.PriceTable as ConstructionPackagePriceTableSelectionEntity, detailChildren);
                    break;
                default:
                    // Stack types other than the six listed throw NotSupportedException.
                    throw new NotSupportedException();
            }
        }

        #endregion

        #region "材料選択用のメソッド群"

        /// <summary>
        /// Delegates to MaterialSelectionManager, which supplies the material screen node.
        /// </summary>
        public PriceTableDetailNodeScreenSourceEntity GetMaterialScreenSourceNode()
        {
            return this.MaterialSelectionManager.GetScreenSourceNode();
        }

        /// <summary>
        /// Materials listed for the condition; LinkCondition combines these with the original list
        /// when a link is not automatic.
        /// </summary>
        public IEnumerable<PriceTableConditionMaterialSelectionExtensionEntity> GetConditionMaterialSelections(PriceTableConditionEntity condition)
        {
            return this.MaterialSelectionManager.GetConditionMaterialSelections(condition);
        }

        public PriceTableConditionMaterialSelectionExtensionEntity GetConditionMaterialSelection(PriceTableConditionMaterialSelectionEntity material)
        {
            return this.MaterialSelectionManager.GetConditionMaterialSelection(material);
        }

        public IEnumerable<PriceTableConditionMaterialSelectionExtensionEntity> GetConditionOriginalMaterialSelections(PriceTableConditionEntity condition)
        {
            return this.MaterialSelectionManager.GetOriginalMaterialSelections(condition);
        }

        #endregion

        #region "展開条件用のメソッド群"

        public void DeployConditions(bool isUseOriginalMaterial)
        {
            // The flag selects whether original materials are used when deploying.
            this.DeploymentManager.DeployConditions(isUseOriginalMaterial);
        }

        #endregion

        #region "明細積上げ用のメソッド郡"

        /// <summary>
        /// Also called by ValidateInputValue whenever a row has a check formula.
        /// </summary>
        public void CalculateGrossConditions(bool isLogEnabled = true)
        {
            this.ConditionGrossCalculationManager.Calculate(isLogEnabled);
        }

        /// <summary>
        /// These results come from the same manager that Calculate runs, so they reflect the latest
        /// calculation.
        /// </summary>
        public IEnumerable<DisableConditionCalculationResultEntity> GetDisableConditionCalculationResults()
        {
            return this.ConditionGrossCalculationManager.DisableConditionCalculationResults;
        }

        #endregion

        #region "価格表選定との受け渡し用のメソッド郡"

        /// <summary>
        /// Order matters: calculation runs first, then disabling, correction resolution and header
        /// corrections, so the later steps run after the calculation.
        /// </summary>
        public void ResolveConditionChange(bool isLogEnabled = true)
        {
            this.ConditionGrossCalculationManager.Calculate(isLogEnabled);

            this.DisableManager.ResolveConditionsDisable();

            this.ResolveCorrectionConditions(isLogEnabled);

            this.SetHeaderCorrections();
        }

        /// <summary>
        /// Forces a recalculation with logging on and reapplies disabling, but skips correction
        /// resolution and header corrections.
        /// </summary>
        public void ForceResolveConditionChange()
        {
            this.ConditionGrossCalculationManager.ForceCalculate(true);

            this.DisableManager.ResolveConditionsDisable();
        }
        #endregion

        #region "条件確定画面での条件間連結メソッド"

        /// <summary>
        /// Copies a screen condition's selection and value onto a row of this table.
        /// </summary>
        public void LinkCondition(ConditionEntity source, PriceTableConditionEntity target, bool isAutoLink)
        {
            // An unselected source only decommits and marks calculation stale; the target keeps
            // its own selection and value.
            if (!source.IsSelected.Value)
            {
                this.DecommitCondition();

                this.ConditionGrossCalculationManager.SetUncalculated();

                return;
            }

            // A change in selection state decommits before the value is copied.
            if (target.IsSelected.Value != source.IsSelected.Value)
            {
                this.DecommitCondition();

                this.ConditionGrossCalculationManager.SetUncalculated();
            }

            target.IsSelected.Value = source.IsSelected.Value;

            switch (target.InputType)
            {
                case ConditionInputType.Selection:
                    // A selection row takes its own SelectionValue; the source value is not used.
                    this.SetSelectionValue(target);
                    break;
                case ConditionInputType.Input:
                    // An input row takes the source value and is validated through SetInputValue.
                    this.SetInputValue(target, source.ConditionItemValue.Value);
                    break;
                case ConditionInputType.Reference:
                    var condition = new List<PriceTableConditionMaterialSelectionExtensionEntity>();
                    condition.AddRange(this.GetConditionMaterialSelections(target));

                    // Original materials are added as candidates only for a link that is not
                    // automatic.
                    if (!isAutoLink)
                    {
                        condition.AddRange(this.GetConditionOriginalMaterialSelections(target));
                    }

                    // Single throws when no candidate, or more than one, has the source's code.
                    var materialSelection = condition.Single(x => x.BasicUnitPriceCode == source.ConditionItemValue.Value);
                    if (materialSelection.UnitPriceType == UnitPriceType.EstimatedUnitPrice)
                    {
                        // An estimated unit price is rebuilt together with the source before it
                        // becomes the selected material.
                        materialSelection = new PriceTableConditionMaterialSelectionExtensionEntity(materialSelection, source);
                    }

                    this.SetReferenceValue(target, new SelectedMaterialEntity(materialSelection));

                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        #endregion

        #region "IDisposable Support"

        /// <summary>
        /// Disposes the inherit and correction managers and drops the cached screen source.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.InheritManager.Dispose();

                this.CorrectionManager.Dispose();

                this.ScreenSource = null;
            }
        }

        /// <summary>
        /// Public entry point; always disposes managed members.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
