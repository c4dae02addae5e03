/*
 * Builds the tree of detail rows for a price table inside the shared PriceTableSelectionManager,
 * starting from a price table code or an existing header row. CreateNewPriceTable clears the
 * manager, loads the top table's data, opens one basic unit price connection pool and hands off to
 * CreatePriceTable. CreatePriceTable adds a header row, applies conditions and calls the private
 * CreatePriceTableDetails. That method removes the header's old children and builds one row per
 * constitution or rate item through CreateAndAddDetailStack, which recurses into CreatePriceTable
 * for nested tables. The build is depth first, so each nested table is finished and calculated
 * before its parent's remaining rows are created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common;
using Privizo.Core.Entities;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.DbModel;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.ConstructionPackageItems;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Core.Util;
using Privizo.SQLite.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Core.Entities.Stack;
using Privizo.Types;
using Privizo.Function.DaikaHyouSentaku.Model.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Core.Elements;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers {

    /// <summary>
    /// 代価表IDからの積み上げ構成品の作成を担当する
    /// </summary>
    public class DetailItemCreationManager {
        /// <summary>
        /// Every row created in this class is added to this manager, which also owns the tree, the
        /// calculation manager, learnings and the Construction data used for database lookups.
        /// </summary>
        private PriceTableSelectionManager PriceTableSelectionManager { get; }
        /// <summary>
        /// Throws a plain Exception when the manager holds no categories; it is only read when a
        /// standard table's primary key is looked up, so original tables do not depend on it.
        /// </summary>
        private PriceTableCategoriesAndKinds PriceTableCategoriesAndKinds => PriceTableSelectionManager.PriceTableCategoriesAndKinds ?? throw new Exception();

        /// <summary>
        /// 代価表IDからの積み上げ構成品の作成を担当する
        /// </summary>
        /// <param name="priceTableSelectionManager"></param>
        public DetailItemCreationManager(PriceTableSelectionManager priceTableSelectionManager) {
            // A null manager is rejected at once, so every other member can dereference it without
            // checks.
            this.PriceTableSelectionManager = priceTableSelectionManager ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// 新規作成（TOP）
        /// </summary>
        /// <param name="priceTableCode"></param>
        /// <param name="priceTableType"></param>
        /// <param name="node"></param>
        /// <param name="isApplyLearning"></param>
        /// <param name="branch"></param>
        /// <param name="isLogEnabled"></param>
        /// <param name="isUseOriginalMaterial"></param>
        public PriceTableDetailNodeEntity CreateNewPriceTable(
            string priceTableCode
            , PriceTableElementType priceTableType
            , long node
            , bool isApplyLearning
            , IBranchStack branch = null
            , bool isLogEnabled = true
            , bool isUseOriginalMaterial = true) {

            // Fails before the manager is cleared, so an empty code leaves the current tree
            // untouched.
            if (string.IsNullOrEmpty(priceTableCode)) {
                throw new ArgumentNullException();
            }

            // Wipes the tree the manager held, so the new table is built from an empty state and
            // nothing from earlier builds survives this call.
            this.PriceTableSelectionManager.Clear();

            // For standard types this throws when no primary key is found; for original types the
            // database utility's result is used as returned.
            var priceTableData = this.GetPriceTableDataSingle(priceTableCode, priceTableType);

            // One pool serves the whole recursive build and is disposed when this block ends,
            // after the top node has been read.
            using (var pool = new BasicUnitPriceDBConnectionPool(this.PriceTableSelectionManager.Construction.UnitPriceKind.BasicUnitPrices)) {
                // A null parent id makes the new header the root; CreatePriceTable sets
                // IsRootPriceTable only in that case.
                StackIdElement parentId = null;
                // The top table is not a row of another table, so it has no constitution entry.
                UnitPriceTableConstitutionEntity unitPriceTableConstitution = null;
                // The branch supplies the caller's condition tree, the name item and, when it is
                // an IPriceTableStack, the PDF source; with a null branch all three are null, so
                // isApplyLearning alone decides how conditions are filled. The false flag says
                // there is no enclosing construction package detail.
                this.CreatePriceTable(priceTableData, parentId, unitPriceTableConstitution, node, isApplyLearning, pool, this.GetConditionTree(branch, priceTableType), this.GetNameItem(branch), false, (branch as IPriceTableStack)?.PDFSource, isLogEnabled, isUseOriginalMaterial);

                // The top node is read back from the manager rather than taken from
                // CreatePriceTable's returned id.
                return this.PriceTableSelectionManager.GetTopNode();
            }
        }

        /// <summary>
        /// 積み上げ構成品を作成する（行削除以外はここから呼び出す）
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="isApplyLearning"></param>
        /// <param name="isLogEnabled"></param>
        /// <param name="isUseOriginalMaterial"></param>
        public void CreatePriceTableDetails(PriceTablePriceTableSelectionEntity parent, bool isApplyLearning, bool isLogEnabled, bool isUseOriginalMaterial) {
            // Rebuilds the rows of an existing header with a pool of its own; passes true so
            // parent tables are re-aggregated after the calculation, and a null condition tree so
            // child tables get no conditions from a caller.
            using (BasicUnitPriceDBConnectionPool pool = new BasicUnitPriceDBConnectionPool(this.PriceTableSelectionManager.Construction.UnitPriceKind.BasicUnitPrices)) {
                this.CreatePriceTableDetails(parent, true, isApplyLearning, pool, null, isLogEnabled, isUseOriginalMaterial);
            }
        }

        /// <summary>
        /// 積み上げ構成品を作成する（行削除以外はここから呼び出す）
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="pool"></param>
        /// <param name="isLogEnabled"></param>
        public void CreatePriceTableDetails(PriceTablePriceTableSelectionEntity parent, BasicUnitPriceDBConnectionPool pool, bool isLogEnabled = true) {
            // Same rebuild with the caller's pool, learning off and original material on; the
            // caller stays responsible for disposing the pool.
            this.CreatePriceTableDetails(parent, true, false, pool, null, isLogEnabled, true);
        }

        /// <summary>
        /// 特定代価表の直下にこれを生成する
        /// </summary>
        /// <param name="priceTableData"></param>
        /// <param name="parentId"></param>
        /// <param name="unitPriceTableConstitution"></param>
        /// <param name="node"></param>
        /// <param name="isApplyLearning"></param>
        /// <param name="pool"></param>
        /// <param name="conditionTree"></param>
        /// <param name="nameItem"></param>
        /// <param name="isExistsUpperConstructionPackageDetail"></param>
        private StackIdElement CreatePriceTable(
            PriceTableData priceTableData
            , StackIdElement parentId
            , UnitPriceTableConstitutionEntity unitPriceTableConstitution
            , long node
            , bool isApplyLearning
            , BasicUnitPriceDBConnectionPool pool
            , ConditionTree conditionTree
            , PriceTableNameItem nameItem
            , bool isExistsUpperConstructionPackageDetail
            , IPDFSource pdfSource
            , bool isLogEnabled
            , bool isUseOriginalMaterial) {

            // Special and Original kinds collapse onto their base kind so one header class serves
            // each family; for example OriginalMachineOperation maps to MachineOperation and gets
            // a MachineOperationPriceTableSelectionEntity. Kinds outside these six pass through
            // unchanged.
            PriceTableElementType t;
            switch (priceTableData.PriceTableType) {
                case PriceTableElementType.SpecialYardstick:
                    t = PriceTableElementType.Yardstick;
                    break;
                case PriceTableElementType.OriginalYardstick:
                    t = PriceTableElementType.Yardstick;
                    break;
                case PriceTableElementType.SpecialMachineOperation:
                    t = PriceTableElementType.MachineOperation;
                    break;
                case PriceTableElementType.OriginalMachineOperation:
                    t = PriceTableElementType.MachineOperation;
                    break;
                case PriceTableElementType.SpecialConstructionPackage:
                    t = PriceTableElementType.ConstructionPackage;
                    break;
                case PriceTableElementType.OriginalConstructionPackage:
                    t = PriceTableElementType.ConstructionPackage;
                    break;
                default:
                    t = priceTableData.PriceTableType;
                    break;
            }
            PriceTablePriceTableSelectionEntity header;
            switch (t) {
                case PriceTableElementType.Yardstick:
                    // The data object must be the subclass matching the collapsed kind, or the
                    // cast fails and a plain Exception is thrown.
                    header = new YardstickPriceTableSelectionEntity(this.PriceTableSelectionManager
                        , priceTableData as YardstickData ?? throw new Exception()
                        , unitPriceTableConstitution
                        , nameItem
                        , node
                        , isExistsUpperConstructionPackageDetail);
                    break;
                case PriceTableElementType.MachineOperation:
                    header = new MachineOperationPriceTableSelectionEntity(this.PriceTableSelectionManager
                        , priceTableData as MachineOperationData ?? throw new Exception()
                        , unitPriceTableConstitution
                        , nameItem
                        , node
                        , isExistsUpperConstructionPackageDetail);
                    break;
                case PriceTableElementType.ConstructionPackage:
                    header = new ConstructionPackagePriceTableSelectionEntity(this.PriceTableSelectionManager
                        , priceTableData as ConstructionPackageData ?? throw new Exception()
                        , unitPriceTableConstitution
                        , nameItem
                        , node
                        , isExistsUpperConstructionPackageDetail);
                    break;
                default:
                    // Any kind that does not collapse to one of the three families is rejected
                    // before anything is added to the tree.
                    throw new NotSupportedException();
            }
            // Only the top table receives a PDF source; nested tables are created with null.
            header.PDFSource = pdfSource;
            // 新規作成時のみtrue
            if (parentId == null) {
                // Only CreateNewPriceTable passes a null parent id; nested tables always pass the
                // id of the row they sit under.
                header.IsRootPriceTable.Value = true;
            }
            // The header must be in the tree before its children are built, because they are added
            // under its StackId and ancestor lookups walk up from it.
            this.PriceTableSelectionManager.Add(parentId, header);
            // Throws when the header's constructor left no condition manager.
            var conditionManager = header.ConditionManager ?? throw new Exception();

            // Only the caller's selected conditions are used, and a null tree gives an empty
            // sequence. The query is deferred, so it is re-evaluated at each Any and
            // FirstOrDefault below.
            IEnumerable<ConditionEntity> conditions = conditionTree?.Conditions.Where(x => x.IsSelected.Value) ?? Enumerable.Empty<ConditionEntity>();

            // 呼び出し元の情報取得完了

            // 条件値の設定をする（条件が何も無い時はplaceholderしかない）
            if (conditions.Any()) {
                // Header conditions with an empty item code are skipped. A caller condition is
                // applied only when both the condition code and the item code match; for a header
                // condition with code A and item 2, a caller entry A/2 is applied while A/3 is
                // ignored, and unmatched header conditions keep their defaults.
                foreach (PriceTableConditionEntity headerCondition in conditionManager.Conditions.Where(x => !string.IsNullOrEmpty(x.ConditionItemCode.Value))) {
                    var x = conditions.FirstOrDefault(x => x.ConditionCode.Value == headerCondition.ConditionCode.Value && x.ConditionItemCode.Value == headerCondition.ConditionItemCode.Value);
                    if (x != null) {
                        ConditionUtility.SelectConditionItem(new PriceTableConditionSource(x), headerCondition, header.ConditionManager, ConditionUtility.GetMaterial, isUseOriginalMaterial);
                    }
                }
            }

            // 呼び出しの際に実行されるConditionUsefulForCalculationに比べて表示用の情報が与えられておらず不正確
            // その後にConditionUsefulForCalculationが更新された時に正確になるはず
            if (header.ConditionManager.HasAnyConditions) {
                // 条件があり、かつ、条件値が設定された時
                if (conditions.Any()) {
                    // All three branches end the same way: resolve the changes, then on an error
                    // set header corrections and commit the temporary state without building any
                    // rows, or else build the rows.
                    conditionManager.ResolveConditionChange(isLogEnabled);
                    if (conditionManager.ConditionHasError()) {
                        conditionManager.SetHeaderCorrections();
                        conditionManager.CommitConditionTemp();
                    } else {
                        this.CreatePriceTableDetails(header, false, isApplyLearning, pool, conditionTree, isLogEnabled, isUseOriginalMaterial);
                    }
                // 条件はあるが、まだ選んでおらず、積み上げ元情報がある場合は、それを反映,それがある代価表から貼り付けた用の情報を取りだす
                } else if (isApplyLearning) {
                    // Learned values are loaded into the condition manager first, so the inherit
                    // and deploy steps that follow work on them.
                    this.PriceTableSelectionManager.LoadLearnings(header.ConditionManager);
                    conditionManager.InheritConditions();
                    conditionManager.DeployConditions(isUseOriginalMaterial);

                    conditionManager.ResolveConditionChange(isLogEnabled);
                    if (conditionManager.ConditionHasError()) {
                        conditionManager.SetHeaderCorrections();
                        conditionManager.CommitConditionTemp();
                    } else {
                        this.CreatePriceTableDetails(header, false, isApplyLearning, pool, conditionTree, isLogEnabled, isUseOriginalMaterial);
                    }
                // 条件はあるが、まだ選んでおらず、積み上げ元情報がない場合
                } else {
                    // With neither caller conditions nor learning, inherited and default condition
                    // values are deployed before resolving.
                    conditionManager.InheritConditions();
                    conditionManager.DeployConditions(isUseOriginalMaterial);

                    conditionManager.ResolveConditionChange(isLogEnabled);
                    if (conditionManager.ConditionHasError()) {
                        conditionManager.SetHeaderCorrections();
                        conditionManager.CommitConditionTemp();
                    } else {
                        this.CreatePriceTableDetails(header, false, isApplyLearning, pool, conditionTree, isLogEnabled, isUseOriginalMaterial);
                    }
                }
            // 条件がない時
            } else {
                // With no conditions there is nothing to resolve, so header corrections are set
                // and the rows are built directly.
                conditionManager.SetHeaderCorrections();
                // 集計行、材料選定理由などの補正をする
                this.CreatePriceTableDetails(header, false, isApplyLearning, pool, conditionTree, isLogEnabled, isUseOriginalMaterial);
            }

            // This id is what CreateAndAddDetailStack returns for a nested table row.
            return header.StackId;
        }

        /// <summary>
        /// 任意の代価表に積み上げ構成品を生成する
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="isApplyLearning"></param>
        /// <param name="pool"></param>
        /// <param name="parentCondition"></param>
        /// <param name="isLogEnabled"></param>
        private void CreatePriceTableDetails(PriceTablePriceTableSelectionEntity parent, bool isRecursiveAggregateParents, bool isApplyLearning, BasicUnitPriceDBConnectionPool pool, ConditionTree parentCondition, bool isLogEnabled, bool isUseOriginalMaterial = true) {

            // The parent must already be in the tree with a non-empty id, since children are
            // removed and added by that id.
            if (parent?.StackId?.Value == null || parent.StackId.Value == Guid.Empty) {
                throw new Exception();
            }
            var conditionManager = parent.ConditionManager;
            if (conditionManager == null) {
                throw new Exception();
            }

            // Existing children are removed first so a rebuild does not duplicate rows.
            this.PriceTableSelectionManager.RemoveChild(parent.StackId);
            // The six yardstick and machine operation kinds, standard, special and original, share
            // one row builder.
            if (parent.StackType.Value == StackType.Yardstick || parent.StackType.Value == StackType.SpecialYardstick || parent.StackType.Value == StackType.OriginalYardstick
                || parent.StackType.Value == StackType.MachineOperation || parent.StackType.Value == StackType.SpecialMachineOperation || parent.StackType.Value == StackType.OriginalMachineOperation) {
                this.CreateYardstickAndMachineOperationDetails(parent, isApplyLearning, pool, parentCondition, isLogEnabled, isUseOriginalMaterial);
            } else if (parent.StackType.Value == StackType.ConstructionPackage || parent.StackType.Value == StackType.SpecialConstructionPackage || parent.StackType.Value == StackType.OriginalConstructionPackage) {
                // Package kinds need the package header subclass; any other object throws a plain
                // Exception.
                this.CreateConstructionPackageDetails((parent as ConstructionPackagePriceTableSelectionEntity) ?? throw new Exception(), isApplyLearning, pool, parentCondition, isLogEnabled, isUseOriginalMaterial);
            } else {
                throw new NotSupportedException();
            }

            // Detail corrections and the condition commit run only after all child rows exist, and
            // before the calculation that depends on them.
            conditionManager.SetDetailCorrections();
            conditionManager.CommitCondition();

            // Each nested table is calculated as soon as its own rows exist, before the parent's
            // loop continues. The first boolean controls re-aggregation of parents: nested builds
            // pass false so each level computes only itself, while the public overloads pass true.
            this.PriceTableSelectionManager.CalculationManager.CalculatePriceTable(parent, isRecursiveAggregateParents, false, isLogEnabled);
            // Marks the table as computed through this normal path.
            parent.LatestCalculationReason = PriceTableCalculationReasonType.Normal;
        }

        /// <summary>
        /// げた積り・機械運転デザインを作成する CreatePriceTableDetailsから呼び出される
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="isApplyLearning"></param>
        /// <param name="pool"></param>
        /// <param name="parentcondition"></param>
        /// <param name="isLogEnabled"></param>
        private void CreateYardstickAndMachineOperationDetails(PriceTablePriceTableSelectionEntity parent, bool isApplyLearning, BasicUnitPriceDBConnectionPool pool, ConditionTree parentcondition, bool isLogEnabled, bool isUseOriginalMaterial) {

            // Standard kinds load constitution rows by the header's primary key; special and
            // original kinds load them from the original table source by price table code.
            IEnumerable<UnitPriceTableConstitutionEntity> unitPriceTableConstitutions;

            switch (parent.StackType.Value) {
                case StackType.Yardstick:
                    unitPriceTableConstitutions = YardstickDBUtility.GetYardstickUnitPriceTableConstitutions(parent.GetPrimaryKey());
                    break;
                case StackType.SpecialYardstick:
                    unitPriceTableConstitutions = PriceTableDBUtility.GetOriginalPriceTableUnitPriceConstitutions(parent.PriceTableCode.Value);
                    break;
                case StackType.OriginalYardstick:
                    unitPriceTableConstitutions = PriceTableDBUtility.GetOriginalPriceTableUnitPriceConstitutions(parent.PriceTableCode.Value);
                    break;
                case StackType.MachineOperation:
                    unitPriceTableConstitutions = MachineOperationDBUtility.GetMachineOperationUnitPriceTableConstitutions(parent.GetPrimaryKey());
                    break;
                case StackType.SpecialMachineOperation:
                    unitPriceTableConstitutions = PriceTableDBUtility.GetOriginalPriceTableUnitPriceConstitutions(parent.PriceTableCode.Value);
                    break;
                case StackType.OriginalMachineOperation:
                    unitPriceTableConstitutions = PriceTableDBUtility.GetOriginalPriceTableUnitPriceConstitutions(parent.PriceTableCode.Value);
                    break;
                default:
                    throw new NotSupportedException();
            }

            // それぞれの行を作る
            var referenceCodeResolver = new ReferenceCodeResolver(this.PriceTableSelectionManager, parent, unitPriceTableConstitutions, pool, isLogEnabled);

            // Each row takes the child condition tree whose ConstitutionSequence equals the row's
            // sequence; with no parent condition tree, or no match, it gets null.
            foreach (UnitPriceTableConstitutionEntity detail in unitPriceTableConstitutions) {
                ConditionTree c = parentcondition?.Children.FirstOrDefault(x => x.ConstitutionSequence.Value == detail.ConstitutionSequence);
                // The flag is true when any ancestor of the parent is a construction package
                // detail row; it is recomputed for each row.
                this.CreateAndAddDetailStack(parent.StackId, detail, referenceCodeResolver, isApplyLearning, pool, c, this.PriceTableSelectionManager.GetAncestors(parent).Any(x => x.StackType.Value == StackType.ConstructionPackageDetails), isLogEnabled, isUseOriginalMaterial);
            }
        }

        /// <summary>
        /// 工事管理項目を作成する
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="isApplyLearning"></param>
        /// <param name="pool"></param>
        /// <param name="parentCondition"></param>
        /// <param name="isLogEnabled"></param>
        private void CreateConstructionPackageDetails(ConstructionPackagePriceTableSelectionEntity parent, bool isApplyLearning, BasicUnitPriceDBConnectionPool pool, ConditionTree parentCondition, bool isLogEnabled, bool isUseOriginalMaterial) {

            // The caller's cast already guarantees a non-null parent here; this guards any other
            // call.
            if (parent == null) {
                throw new Exception();
            }

            var unitPriceKind = this.PriceTableSelectionManager.Construction.UnitPriceKind;
            var basicUnitPrices = unitPriceKind.BasicUnitPrices;

            // The path code selects which rate table and rate items apply; see GetPathCode for how
            // it is chosen.
            long selectedPathCode = this.GetPathCode(parent);

            #region 常駐課率テーブルを作成する

            // Must run before the standard unit price row is created, which reads
            // ContitutionRateTable and throws when it is null.
            parent.SetContitutionRateTable(selectedPathCode);

            #endregion

            // それぞれの行を作る
            var rateItems = parent.StackType.Value == StackType.ConstructionPackage ?
                ConstructionPackageDBUtility.GetConstructionPackageContitutionRateItems(parent.GetPrimaryKey(), selectedPathCode)
                : ConstructionPackageDBUtility.GetOriginalConstructionPackageContitutionRateItems(parent.PriceTableCode.Value);

            // With no rate items the package gets no rows at all, not even the standard unit price
            // row; the caller still corrects and calculates it.
            if (rateItems.Count() == 0) {
                return;
            }
            // The standard unit price row is added first, so it precedes all rate and estimate
            // area rows under the package.
            var standardUnitPriceDetailStack = new ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity(this.PriceTableSelectionManager, parent.ContitutionRateTable ?? throw new Exception());
            this.PriceTableSelectionManager.Add(parent.StackId, standardUnitPriceDetailStack);

            // The resolver is built over the rate items, so reference codes are looked up by rate
            // item sequence.
            var referenceCodeResolver = new ReferenceCodeResolver(this.PriceTableSelectionManager, parent, rateItems, pool, isLogEnabled);

            // Each item becomes a rate row or an estimate area row; items whose key is neither
            // kind produce no row.
            foreach (ConstructionPackageContitutionRateItemEntity rateItem in rateItems) {
                if (rateItem.ConstitutionItemKey.IsMachineLaborMaterialRate()) {
                    var ratedetailStack = new ConstructionPackageDetailRatePriceTableSelectionEntity(this.PriceTableSelectionManager, rateItem);
                    this.PriceTableSelectionManager.Add(parent.StackId, ratedetailStack);
                } else if (rateItem.ConstitutionItemKey.IsMachineLaborMaterialMarketItem()) {
                    // The resolved code is matched by row number equal to the rate item's
                    // sequence.
                    var estimateAreaCodeObj = referenceCodeResolver.ReferenceCodes.FirstOrDefault(x => x.RowNumber == rateItem.Sequence);
                    // Only for original items with a resolved code: the reference type is set to
                    // Unknown when the code is missing from the resolved basic unit prices or
                    // price tables. This runs before the constitution is built from the item
                    // below, so the nested row becomes an unknown item instead of throwing.
                    if (rateItem is OriginalConstructionPackageContitutionRateItemEntity && estimateAreaCodeObj != null) {
                        if (rateItem.ReferenceType.IsBasicUnitPrice(true)
                            && !referenceCodeResolver.BasicUnitPrices.Any(x => x.BasicUnitPriceCode == estimateAreaCodeObj.Code)) {
                            rateItem.ReferenceType = UnitPriceTableReferenceType.Unknown;
                        }
                        if (rateItem.ReferenceType.IsPriceTable()
                            && !referenceCodeResolver.PriceTables.Any(x => x.PriceTableCode == estimateAreaCodeObj.Code)) {
                            rateItem.ReferenceType = UnitPriceTableReferenceType.Unknown;
                        }
                    }

                    // The estimate area row is added even when no code was resolved; in that case
                    // its estimate area is set to null.
                    var estimateAreaStack = new ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity(this.PriceTableSelectionManager, rateItem);
                    this.PriceTableSelectionManager.Add(parent.StackId, estimateAreaStack);
                    // A resolved code gets a child row under the estimate area row, built like an
                    // ordinary constitution row with the flag set to true because it sits inside a
                    // package detail.
                    if (estimateAreaCodeObj != null) {
                        var unitPriceConstitution = new UnitPriceTableConstitutionEntity(rateItem);
                        var c = parentCondition?.Children.FirstOrDefault(x => x.ConstitutionSequence.Value == unitPriceConstitution.ConstitutionSequence);
                        var newStack = this.CreateAndAddDetailStack(estimateAreaStack.StackId, unitPriceConstitution, referenceCodeResolver, isApplyLearning, pool, c, true, isLogEnabled, isUseOriginalMaterial);
                        // The created row is read back from the manager and must be a
                        // PriceTableSelectionEntity, or a plain Exception is thrown.
                        estimateAreaStack.SetEstimateArea(this.PriceTableSelectionManager.GetPriceTableDetail(newStack) as PriceTableSelectionEntity ?? throw new Exception());
                    } else {
                        estimateAreaStack.SetEstimateArea(null);
                    }
                    // A standard area is required; when it is missing this throws with the formula
                    // in the message, after the estimate area row has already been added to the
                    // tree.
                    var standardArea = referenceCodeResolver.GetStandardArea(rateItem.Sequence);
                    if (standardArea != null) {
                        estimateAreaStack.StandardArea = new ConstructionPackageStandardAreaPriceTableSelectionDetailEntity(this.PriceTableSelectionManager, standardArea);
                    } else {
                        throw new Exception("標準地区単価がDBにありません：" + rateItem.StandardAreaReferenceCodeFormula);
                    }
                }
            }
        }

        /// <summary>
        /// 工事管理項目のAccessorに入れるpathCodeを求める
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        private long GetPathCode(ConstructionPackagePriceTableSelectionEntity parent) {
            // Special and original packages always use path code 1.
            if (parent.StackType.Value != StackType.ConstructionPackage) {
                return 1;
            }

            // AccessorでisChildrenはtrueなので参照情報はこうなり常に0でいけるはず
            var priceTablePrimaryKey = parent.GetPrimaryKey();

            // When exactly one value is returned, it is used without consulting conditions.
            var constructionSequenceCounts = ConstructionPackageDBUtility.GetConstructionSequenceCounts(priceTablePrimaryKey);
            if (constructionSequenceCounts.Count() == 1) {
                return constructionSequenceCounts.First();
            }

            // The package's current condition values, keyed by condition code.
            var dictionary = parent.ConditionManager.GetConditionDictionary();

            // The condition codes that take part in choosing a path for this package.
            var validDBEntities = ConstructionPackageDBUtility.GetConstructionPackageConditionPathValids(priceTablePrimaryKey);

            // With no condition values the path is looked up from the primary key alone.
            if (dictionary == null || dictionary.Count == 0) {
                return ConstructionPackageDBUtility.GetConstructionPackageConditionPath(priceTablePrimaryKey);
            }

            // Keeps only conditions whose code appears among the valid entries; for values {A:1,
            // B:2} with valid entries only for A, the lookup receives {A:1}.
            var validDictionary = new Dictionary<string, string>();
            foreach (var item in dictionary) {
                if (validDBEntities.Count((x) => {
                    return x.ConditionCode == item.Key;
                }) > 0) {
                    // The keys come from a dictionary, so Add never meets a duplicate.
                    validDictionary.Add(item.Key, item.Value);
                }
            }


            // 条件値なしでAccessor初期化した場合はValue0は入る　他条件がない時は0が入る
            return ConstructionPackageDBUtility.GetConstructionPackageConditionPath(priceTablePrimaryKey, validDictionary);
        }

        /// <summary>
        /// 代価表を生成する
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="constitution"></param>
        /// <param name="referenceCodeResolver"></param>
        /// <param name="isApplyLearning"></param>
        /// <param name="pool"></param>
        /// <param name="condition"></param>
        /// <param name="isLogEnabled"></param>
        private StackIdElement CreateAndAddDetailStack(
            StackIdElement parentId,
            UnitPriceTableConstitutionEntity constitution,
            ReferenceCodeResolver referenceCodeResolver,
            bool isApplyLearning,
            BasicUnitPriceDBConnectionPool pool,
            ConditionTree condition,
            bool isExistsUpperConstructionPackageDetail,
            bool isLogEnabled,
            bool isUseOriginalMaterial) {

            // Table references: no resolved code gives an unknown item; a table matching both code
            // and type recurses into CreatePriceTable with node 0, no name item and no PDF source;
            // an unmatched original constitution gives an unknown item; an unmatched standard one
            // throws with the code.
            StackIdElement CreatePriceTableItem() {
                var codeObj = referenceCodeResolver.ReferenceCodes.FirstOrDefault(x => x.RowNumber == constitution.ConstitutionSequence);
                if (codeObj == null) {
                    return this.CreateUnknownItem(parentId, constitution, isExistsUpperConstructionPackageDetail);
                }
                // Both the code and the type must match, so a code that resolves to a table of
                // another kind is not used.
                var data = referenceCodeResolver.PriceTables.FirstOrDefault(x => x.PriceTableCode == codeObj.Code && x.IsEqualType(constitution.ReferenceType));
                if (data != null) {
                    return this.CreatePriceTable(data, parentId, constitution, 0, isApplyLearning, pool, condition, null, isExistsUpperConstructionPackageDetail, null, isLogEnabled, isUseOriginalMaterial);
                }
                if (constitution is OriginalUnitPriceTableConstitutionEntity) {
                    return this.CreateUnknownItem(parentId, constitution, isExistsUpperConstructionPackageDetail);
                }
                throw new Exception($"代価表({codeObj.Code})を取得できませんでした");
            }

            // Same pattern for basic unit prices, matched by code only, with no type check.
            StackIdElement CreateBasicUnitPriceItem() {
                var codeObj = referenceCodeResolver.ReferenceCodes.FirstOrDefault(x => x.RowNumber == constitution.ConstitutionSequence);
                if (codeObj == null) {
                    return this.CreateUnknownItem(parentId, constitution, isExistsUpperConstructionPackageDetail);
                }
                var data = referenceCodeResolver.BasicUnitPrices.FirstOrDefault(x => x.BasicUnitPriceCode == codeObj.Code);
                if (data != null) {
                    return this.CreateBasicUnitPrice(parentId, data, codeObj, constitution, isExistsUpperConstructionPackageDetail);
                }
                if (constitution is OriginalUnitPriceTableConstitutionEntity) {
                    return this.CreateUnknownItem(parentId, constitution, isExistsUpperConstructionPackageDetail);
                }
                throw new Exception($"基礎単価({codeObj.Code})を取得できませんでした");
            }

            // The three basic unit price kinds go to CreateBasicUnitPriceItem, the nine table
            // kinds go to CreatePriceTableItem, and Unknown or any unlisted value becomes an
            // unknown item.
            switch (constitution.ReferenceType) {
                case UnitPriceTableReferenceType.BasicUnitPrice: {
                    return CreateBasicUnitPriceItem();
                }
                case UnitPriceTableReferenceType.RegistrationBasicUnitPrice: {
                    return CreateBasicUnitPriceItem();
                }
                case UnitPriceTableReferenceType.Yardstick: {
                    return CreatePriceTableItem();
                }
                case UnitPriceTableReferenceType.MachineOperation: {
                    return CreatePriceTableItem();
                }
                case UnitPriceTableReferenceType.ConstructionPackage: {
                    return CreatePriceTableItem();
                }

                case UnitPriceTableReferenceType.SpecialBasicUnitPrice: {
                    return CreateBasicUnitPriceItem();
                }
                case UnitPriceTableReferenceType.SpecialYardstick: {
                    return CreatePriceTableItem();
                }
                case UnitPriceTableReferenceType.SpecialMachineOperation: {
                    return CreatePriceTableItem();
                }
                case UnitPriceTableReferenceType.SpecialConstructionPackage: {
                    return CreatePriceTableItem();
                }

                case UnitPriceTableReferenceType.OriginalBasicUnitPrice: {
                    return CreateBasicUnitPriceItem();
                }
                case UnitPriceTableReferenceType.OriginalYardstick: {
                    return CreatePriceTableItem();
                }
                case UnitPriceTableReferenceType.OriginalMachineOperation: {
                    return CreatePriceTableItem();
                }
                case UnitPriceTableReferenceType.OriginalConstructionPackage: {
                    return CreatePriceTableItem();
                }

                case UnitPriceTableReferenceType.Unknown: {
                    return this.CreateUnknownItem(parentId, constitution, isExistsUpperConstructionPackageDetail);
                }

                default: {
                    return this.CreateUnknownItem(parentId, constitution, isExistsUpperConstructionPackageDetail);
                }
            }
        }

        /// <summary>
        /// 基礎単価の入力構成品を作成する
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="basicUnitPriceData"></param>
        /// <param name="resolvedReferenceCode"></param>
        /// <param name="unitPriceTableConstitution"></param>
        private StackIdElement CreateBasicUnitPrice(StackIdElement parentId, BasicUnitPriceData basicUnitPriceData, ResolvedReferenceCodeEntity resolvedReferenceCode, UnitPriceTableConstitutionEntity unitPriceTableConstitution, bool isExistsUpperConstructionPackageDetail) {

            // The row kind is derived from the aggregate category code, the stored type and the
            // construction's aggregate master data, not from the stored type alone.
            var type = BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(basicUnitPriceData.BasicUnitPriceDBEntity.BasicUnitPriceAggregateCategoryCode, basicUnitPriceData.BasicUnitPriceDBEntity.BasicUnitPriceType, this.PriceTableSelectionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData);
            // Plain price, loss, labor, rent, machine loss and material kinds all become ordinary
            // basic unit price rows.
            switch (type) {
                case BasicUnitPriceType.BasicUnitPrice:
                case BasicUnitPriceType.Loss:
                case BasicUnitPriceType.LaborCost:
                case BasicUnitPriceType.RentMachine:
                case BasicUnitPriceType.RentMaterial:
                case BasicUnitPriceType.MachineLoss:
                case BasicUnitPriceType.Material: {
                        var detail = new BasicUnitPricePriceTableSelectionEntity(this.PriceTableSelectionManager, basicUnitPriceData, resolvedReferenceCode, unitPriceTableConstitution, isExistsUpperConstructionPackageDetail);
                        return this.PriceTableSelectionManager.Add(parentId, detail);
                    }
                case BasicUnitPriceType.SundryExpenseRate:
                case BasicUnitPriceType.SundryExpenseRateRound:
                case BasicUnitPriceType.SundryExpenseRound: {
                        // Sundry expense rows need their parent header as a price table row; any
                        // other parent throws a plain Exception.
                        var parentStack = this.PriceTableSelectionManager.GetPriceTableDetail(parentId) as PriceTablePriceTableSelectionEntity ?? throw new Exception();

                        // The aggregate sequence is one more than the count of
                        // EstimateTypeItemSpecial and EstimateTypeItemUnion siblings already under
                        // the parent; with two such rows present, the new row gets 3. The count is
                        // taken at creation time, so it depends on the order the rows are built
                        // in.
                        int GetConstitutionAggregateSequence() {
                            return this.PriceTableSelectionManager.GetPriceTableChildren(parentId).Count(x => {
                                var type = x.StackType.Value;
                                if (type != StackType.EstimateTypeItemSpecial
                                    && type != StackType.EstimateTypeItemUnion) {
                                    return false;
                                }
                                return true;
                            }) + 1;
                        }

                        var sundryExpenseStack = new SundryExpensePriceTableSelectionEntity(this.PriceTableSelectionManager, basicUnitPriceData, unitPriceTableConstitution, parentStack, GetConstitutionAggregateSequence(), isExistsUpperConstructionPackageDetail);
                        return this.PriceTableSelectionManager.Add(parentId, sundryExpenseStack);
                    }
                // Memo rows are created without the enclosing package detail flag or the parent
                // header.
                case BasicUnitPriceType.Memo: {
                        var sundryExpenseStack = new MemoPriceTableSelectionEntity(this.PriceTableSelectionManager, basicUnitPriceData, unitPriceTableConstitution);
                        return this.PriceTableSelectionManager.Add(parentId, sundryExpenseStack);
                    }
                // Business loss prevention and temporary cost rows use the same parent check and
                // aggregate sequence rule as sundry expense rows.
                case BasicUnitPriceType.BusinessLossPrevention:
                case BasicUnitPriceType.TemporaryCost: {
                        var parentStack = this.PriceTableSelectionManager.GetPriceTableDetail(parentId) as PriceTablePriceTableSelectionEntity ?? throw new Exception();

                        int GetConstitutionAggregateSequence() {
                            return this.PriceTableSelectionManager.GetPriceTableChildren(parentId).Count(x => {
                                var type = x.StackType.Value;
                                if (type != StackType.EstimateTypeItemSpecial
                                    && type != StackType.EstimateTypeItemUnion) {
                                    return false;
                                }
                                return true;
                            }) + 1;
                        }

                        var detailStack = new RateDetailPriceTableSelectionEntity(this.PriceTableSelectionManager, basicUnitPriceData, unitPriceTableConstitution, parentStack, GetConstitutionAggregateSequence(), isExistsUpperConstructionPackageDetail);
                        return this.PriceTableSelectionManager.Add(parentId, detailStack);
                    }
            }

            // Kinds not handled by the switch above are rejected.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 構成品を生成をスキップする時実行される
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="unitPriceTableConstitutionEntity"></param>
        private StackIdElement CreateUnknownItem(StackIdElement parentId, UnitPriceTableConstitutionEntity unitPriceTableConstitutionEntity, bool isExistsUpperConstructionPackageDetail) {

            // The placeholder row keeps the constitution, so the row stays in its place in the
            // tree without a resolved price.
            var stack = new UnknownPriceTableSelectionEntity(this.PriceTableSelectionManager, unitPriceTableConstitutionEntity, isExistsUpperConstructionPackageDetail);
            return this.PriceTableSelectionManager.Add(parentId, stack);
        }

        /// <summary>
        /// 代価表の積み上げルート探索で使う代価表を取得する
        /// </summary>
        /// <param name="priceTableCode"></param>
        /// <param name="priceTableType"></param>
        /// <returns></returns>
        private PriceTableData GetPriceTableDataSingle(string priceTableCode, PriceTableElementType priceTableType) {
            PriceTableData priceTableData;

            // Standard kinds find a primary key through the accessor from the table standard, the
            // category standard and the code, and throw with the type and code when it is missing;
            // original kinds load by code directly; special kinds are not supported here.
            switch (priceTableType) {
                case PriceTableElementType.Yardstick:
                    priceTableData = YardstickDBUtility.GetYardstick(this.PriceTableSelectionManager.Construction.PriceTableAccessor.GetYardstickPrimaryKey(this.PriceTableSelectionManager.PriceTableStandard.ToPriceTableStandardCore(), this.PriceTableCategoriesAndKinds.GetYardstickStandard(), priceTableCode) ?? throw new Exception($"取得できず {priceTableType} {priceTableCode}"));
                    break;
                case PriceTableElementType.MachineOperation:
                    priceTableData = MachineOperationDBUtility.GetMachineOperation(this.PriceTableSelectionManager.Construction.PriceTableAccessor.GetMachineOperationPrimaryKey(this.PriceTableSelectionManager.PriceTableStandard.ToPriceTableStandardCore(), this.PriceTableCategoriesAndKinds.GetMachineOperationStandard(), priceTableCode) ?? throw new Exception($"取得できず {priceTableType} {priceTableCode}"));
                    break;
                case PriceTableElementType.ConstructionPackage:
                    priceTableData = ConstructionPackageDBUtility.GetConstructionPackage(this.PriceTableSelectionManager.Construction.PriceTableAccessor.GetConstructionPackagePrimaryKey(this.PriceTableSelectionManager.PriceTableStandard.ToPriceTableStandardCore(), this.PriceTableCategoriesAndKinds.GetConstructionPackageStandard(), priceTableCode) ?? throw new Exception($"取得できず {priceTableType} {priceTableCode}"));
                    break;
                case PriceTableElementType.OriginalYardstick:
                    priceTableData = YardstickDBUtility.GetOriginalYardstick(priceTableCode, false);
                    break;
                case PriceTableElementType.OriginalMachineOperation:
                    priceTableData = MachineOperationDBUtility.GetOriginalMachineOperation(priceTableCode, false);
                    break;
                case PriceTableElementType.OriginalConstructionPackage:
                    priceTableData = ConstructionPackageDBUtility.GetOriginalConstructionPackage(priceTableCode, false);
                    break;
                default:
                    throw new NotSupportedException();
            }
            return priceTableData;
        }

        /// <summary>
        /// 代価表の積み上げルート探索時の条件値
        /// </summary>
        /// <param name="branch"></param>
        /// <param name="newElementType"></param>
        /// <returns></returns>
        private ConditionTree GetConditionTree(IBranchStack branch, PriceTableElementType newElementType) {
            ConditionTree conditionTree;

            // Child stacks are materialized into an array so each call returns a stable snapshot
            // of the construction's stack nodes.
            IEnumerable<IBaseStack> GetChildren(StackIdElement stackId) {
                return this.PriceTableSelectionManager.Construction.StackNodes.GetChildStacks(stackId).ToArray();
            }

            // The special stack cases are tested before the general IPriceTableStack case, so the
            // order of these cases decides which one applies.
            switch (branch) {
                case SpecialYardstickStackEntity source:
                    // 入力構成品をブランチした場合は標準系に戻す
                    if (source.Source != null && newElementType != PriceTableElementType.OriginalYardstick) {
                        conditionTree = source.Source.Condition;
                    } else {
                        conditionTree = PriceTableSelectionManager.CreateConditionTree(GetChildren, x => {
                            // Each stack's selected conditions are cloned into an array, so the
                            // new table does not share condition objects with the branch; a stack
                            // without conditions contributes an empty array.
                            return Clone((x as IPriceTableStack)?.Condition?.Conditions.Where(x => x.IsSelected.Value));

                            IEnumerable<ConditionEntity> Clone(IEnumerable<ConditionEntity> conditions) {
                                return (conditions ?? Enumerable.Empty<ConditionEntity>()).Clone().ToArray();
                            }
                        }, source);
                    }
                    break;
                case SpecialMachineOperationStackEntity source:
                    // 入力構成品をブランチした場合は標準系に戻す
                    if (source.Source != null && newElementType != PriceTableElementType.OriginalMachineOperation) {
                        conditionTree = source.Source.Condition;
                    } else {
                        conditionTree = PriceTableSelectionManager.CreateConditionTree(GetChildren, x => {
                            return Clone((x as IPriceTableStack)?.Condition?.Conditions.Where(x => x.IsSelected.Value));

                            IEnumerable<ConditionEntity> Clone(IEnumerable<ConditionEntity> conditions) {
                                return (conditions ?? Enumerable.Empty<ConditionEntity>()).Clone().ToArray();
                            }
                        }, source);
                    }
                    break;
                case SpecialConstructionPackageStackEntity source:
                    // 入力構成品をブランチした場合は標準系に戻す
                    if (source.Source != null && newElementType != PriceTableElementType.OriginalConstructionPackage) {
                        conditionTree = source.Source.Condition;
                    } else {
                        conditionTree = PriceTableSelectionManager.CreateConditionTree(GetChildren, x => {
                            return Clone((x as IPriceTableStack)?.Condition?.Conditions.Where(x => x.IsSelected.Value));

                            IEnumerable<ConditionEntity> Clone(IEnumerable<ConditionEntity> conditions) {
                                return (conditions ?? Enumerable.Empty<ConditionEntity>()).Clone().ToArray();
                            }
                        }, source);
                    }
                    break;
                case IPriceTableStack source:
                    // Any other price table stack supplies its own condition tree unchanged.
                    conditionTree = source.Condition;
                    break;
                default:
                    // A null branch, or a branch of no listed kind, gives no caller conditions.
                    conditionTree = null;
                    break;

            }
            return conditionTree;
        }

        /// <summary>
        /// 代価表の積み上げルート探索時の工種区分工事区分データ項番名
        /// </summary>
        /// <param name="branch"></param>
        /// <returns></returns>
        private PriceTableNameItem GetNameItem(IBranchStack branch) {
            // Without a branch the top header gets no name item.
            if (branch == null) {
                return null;
            }
            // The name item takes the branch's current name and standard name values.
            return new PriceTableNameItem(branch.Name.Value, branch.StandardName.Value);
        }

    }
}
