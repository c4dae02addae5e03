/*
 * Builds the row data for the printed reports from one construction's stack tree and its combined
 * expense items. The whole build runs on a worker task, framed by the LoadingStart and Loaded
 * events. SetConstructionManager must be called before SetOutpuConstructiontData, because every
 * builder reads the construction through that manager. The build first fixes the output root, the
 * boundary classification stacks and the filtered expense items, and then maps expense items onto
 * the stacks they cover. It then builds the hierarchical rows and the classification and
 * price-table rows. When parents whose children are all suppressed must be hidden, the
 * classification pass returns their ids and the hierarchical rows are built again without them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XMLParserLibrary;
using Privizo.Types;
using Privizo.Common.Format;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Report;
using Privizo.Core.Entities.Report.Setting;
using Privizo.Core.Entities.Stack;
using System.Text;
using System.Collections;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Core.Managers
{
    /// <summary>
    /// 帳票データ生成マネージャ
    /// </summary>
    public sealed class ReportDataManager : BaseManager, IDisposable
    {
        /// <summary>
        /// 初期処理開始時に発火するイベント
        /// </summary>
        public event EventHandler LoadingStart;

        /// <summary>
        /// 初期処理終了時に発火するイベント
        /// </summary>
        public event EventHandler Loaded;

        /// <summary>
        /// 一式帳票出力
        /// </summary>
        public StackOutputRange ReportOutputType { get; set; }

        /// <summary>
        /// 一式帳票ManagerクラスのConstructionManager
        /// </summary>
        private ConstructionManager ConstructionManager { get; set; }

        /// <summary>
        /// 一式帳票設定
        /// </summary>
        public ReportSettingConstructionEntity ConstructionReportSetting { get; set; }

        /// <summary>
        /// 現場基本情報 / 総括表
        /// </summary>
        public ReportOverViewEntity OverView { get; private set; }

        /// <summary>
        /// 経費情報リスト / 経費内訳書
        /// </summary>
        public IEnumerable<ReportExpenseInformationEntity> ExpenseInformations { get; private set; } = Enumerable.Empty<ReportExpenseInformationEntity>();

        /// <summary>
        /// 階層型 / 数量計算書
        /// </summary>
        public IEnumerable<ReportHierarchicalTypeEntity> HierarchicalTypeEntities { get; private set; } = Enumerable.Empty<ReportHierarchicalTypeEntity>();

        /// <summary>
        /// 分類形（分類型） / 工事費積算書
        /// </summary>
        public IEnumerable<ReportClassificationTypeEntity> ClassificationTypeClassificationEntities { get; private set; } = Enumerable.Empty<ReportClassificationTypeEntity>();

        /// <summary>
        /// 分類形（価格表） / 工事価格表
        /// </summary>
        public IEnumerable<ReportClassificationTypeEntity> ClassificationTypePriceTableEntities { get; private set; } = Enumerable.Empty<ReportClassificationTypeEntity>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="reportSettingEntity"></param>
        public ReportDataManager(ReportSettingConstructionEntity reportSettingEntity)
        {
            // The setting object is kept by reference and is only read while a build runs, so the
            // flags it holds at build time decide every filter applied below.
            this.ConstructionReportSetting = reportSettingEntity;
        }

        /// <summary>
        /// 一式帳票ManagerクラスのConstructionManagerを設定する
        /// </summary>
        /// <param name="constructionManager"></param>
        public void SetConstructionManager(ConstructionManager constructionManager)
        {
            // Must be set before SetOutpuConstructiontData runs; the build reads Construction and
            // StackManager through it, so a null manager makes the first read throw inside the
            // task.
            this.ConstructionManager = constructionManager;
        }

        /// <summary>
        /// 一式帳票出力情報を設定する
        /// ※初期処理とする
        /// </summary>
        public async void SetOutpuConstructiontData()
        {
            // Raised on the caller's thread before any work starts, so a listener can enter a busy
            // state before the result properties begin to change.
            this.LoadingStart?.Invoke(this, EventArgs.Empty);

            // Everything inside runs on a thread-pool thread and assigns the result properties
            // from there, so consumers should read them only after Loaded has fired.
            await Task.Run(() =>
            {
                // 現場基本情報 / 総括表
                this.OverView = this.CreateOverViewData();

                // 経費情報リスト / 経費内訳書
                this.ExpenseInformations = this.CreateExpenseInformationsTypeData();

                // The selected stack becomes the output root only when the range is Selected and
                // RpSelectedStackId has a value; a Selected range with no selection falls back to
                // the tree root, the same as All.
                var reportOutputRootStackNodeEntity = this.ReportOutputType == StackOutputRange.Selected && this.ConstructionManager.Construction.RpSelectedStackId.Value != null ?
                    this.ConstructionManager.Construction.StackNodes.GetStackNode(this.ConstructionManager.Construction.RpSelectedStackId.Value) :
                    this.ConstructionManager.Construction.StackNodes.RootNode;

                // Lazy query: only classification stacks that the stack manager reports as
                // boundary at the construction's fix level. It is evaluated again each time it is
                // enumerated: in GetExpenseInStacks, in the classification pass and in the
                // optional rebuild.
                var boundaryStackNodes = this.ConstructionManager.Construction.StackNodes.Where(x => x.Stack is ClassificationStackEntity classificationStack && this.ConstructionManager.StackManager.IsBoundaryStack(classificationStack, this.ConstructionManager.Construction.StackFixLevel.Value, true));

                // Empty rows and the three excluded cost constitution types are dropped. The query
                // stays lazy, so the optional filters below chain onto it and every consumer sees
                // the fully filtered sequence.
                var expenseItems = this.ConstructionManager.Construction.Expense.CombinedArea.CombinedItems.Where(x => !x.IsEmpty &&
                    x.ConstructionCostConstitutionType != ConstructionCostConstitutionType.N_Taxi &&
                    x.ConstructionCostConstitutionType != ConstructionCostConstitutionType.N_KJSI &&
                    x.ConstructionCostConstitutionType != ConstructionCostConstitutionType.Others);

                if (this.ConstructionReportSetting.IsNotOutputPriceZeroExpenseStack)
                {
                    // Items priced exactly zero are dropped before stack matching, so a stack
                    // named after such an item is no longer treated as an expense stack either.
                    expenseItems = expenseItems.Where(x => x.Price != 0m);
                }
                if (this.ConstructionReportSetting.IsNotOutputExpenseLowerLevelOfOverhead)
                {
                    // Keeps an item if its name does not start with whitespace, or if its level is
                    // 0. For example, an indented name at level 2 is dropped, while an indented
                    // name at level 0 stays.
                    expenseItems = expenseItems.Where(x => !Char.IsWhiteSpace(x.ExpenseKindItemName[0]) || x.ExpenseKindItemLevel == 0);
                }

                // The candidates are the output root's descendants that are StackEntity with a
                // StackArea1 type other than C. GetExpenseInStacks returns those named after an
                // expense item, plus the subtrees under the top-level candidates down to boundary
                // stacks.
                var expenseInStacks = this.GetExpenseInStacks(expenseItems, this.ConstructionManager.Construction.StackNodes.GetDescendantStackNodes(reportOutputRootStackNodeEntity.Stack.StackId).ToArray().Where(x => x.Stack is StackEntity stackEntity && !(stackEntity.StackArea1.StackAreaType.Value == StackAreaType.C)).ToArray(), boundaryStackNodes);

                // 階層型 / 数量計算書
                var hierarchicalTypeEntities = this.CreateHierarchicalTypeData(reportOutputRootStackNodeEntity, this.ConstructionManager.Construction.StackFixLevel.Value, expenseItems, expenseInStacks);
                // 分類形（分類型）/ 工事費積算書
                // もしくは、分類形（価格表） / 工事価格表
                var classificationTypes = this.CreateClassificationTypeClassificationData(reportOutputRootStackNodeEntity, boundaryStackNodes, expenseInStacks, hierarchicalTypeEntities);

                // チェック：子建と建の双方に値が設定されている場合の（子建を非出力と）する
                if (this.ConstructionReportSetting.IsNotOutputParentAllChildrenNotOutput)
                {
                    // Item3 holds the ids that IsAddClassificationStack recorded for branches left
                    // without printable children, together with all their direct children.
                    var notOutPutGridIdList = classificationTypes.Item3;
                    if (notOutPutGridIdList.Any())
                    {
                        // The first hierarchical result is discarded. This second call repeats all
                        // of its filtering, then also removes the recorded stacks and any parent
                        // whose boundary stacks were all recorded.
                        hierarchicalTypeEntities = this.CreateHierarchicalTypeData(reportOutputRootStackNodeEntity, this.ConstructionManager.Construction.StackFixLevel.Value, expenseItems, expenseInStacks, boundaryStackNodes, notOutPutGridIdList);
                    }
                }

                // The hierarchical and classification properties are assigned only after both
                // passes finish; OverView was already assigned at the start of the task.
                this.HierarchicalTypeEntities = hierarchicalTypeEntities;

                this.ClassificationTypeClassificationEntities = classificationTypes.Item1;
                // Item2 is the price-table list. Its groups are appended in a fixed order: special
                // stacks, construction packages, yardsticks, then machine sets.
                this.ClassificationTypePriceTableEntities = classificationTypes.Item2;
            });

            // Reached only when the task completes without throwing; because this is an await, an
            // exception from the build surfaces here instead and Loaded is not raised.
            this.Loaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 現場基本情報 / 総括表出力情報を取得する
        /// </summary>
        /// <returns></returns>
        private ReportOverViewEntity CreateOverViewData()
        {
            // The overview takes the whole construction; what it reads from it is decided by the
            // entity's constructor.
            return new ReportOverViewEntity(this.ConstructionManager.Construction);
        }

        /// <summary>
        /// 経費情報リスト / 経費内訳書出力情報を出力する
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ReportExpenseInformationEntity> CreateExpenseInformationsTypeData()
        {
            var list = new List<ReportExpenseInformationEntity>();

            foreach (var targetArea in this.ConstructionManager.Construction.Expense.ExpenseTargetAreas)
            {
                // One entry is created per expense target area; the flag is true for the area that
                // compares equal (with ==) to MainArea.
                list.Add(new ReportExpenseInformationEntity(targetArea, targetArea == this.ConstructionManager.Construction.Expense.MainArea));
            }

            return list;
        }

        /// <summary>
        /// 階層型 / 数量計算書出力情報を出力する
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ReportHierarchicalTypeEntity> CreateHierarchicalTypeData(StackNodeEntity reportOutputRootStackNodeEntity, int stackFixLevel, IEnumerable<ExpenseItemEntity> expenseItems, IEnumerable<IBaseStack> expenseInStacks, IEnumerable<StackNodeEntity> boundaryStackNodes = null, IEnumerable<string> notOutPutGridIdList = null)
        {
            var list = new List<ReportHierarchicalTypeEntity>();

            // With more than one expense target area and the Default expense output type, the
            // quantity sheet gets no rows; for example, two areas with Default returns an empty
            // array at once.
            if (ConstructionManager.Construction.Expense.ExpenseTargetAreas.Count() > 1 && ConstructionReportSetting.ExpenseOutputType == ReportExpenseOutputType.Default)
            {
                // 計画型は計算書Bを出力しない
                return list.ToArray();
            }

            // The stack manager supplies the stacks under the output root down to the fix level;
            // ToList copies them so the removals below work on a private list.
            var stacks = this.ConstructionManager.StackManager.GetHierarchicalTypeStacks(reportOutputRootStackNodeEntity.Stack.StackId, stackFixLevel).ToList();

            foreach (var expenseInStack in expenseInStacks)
            {
                if (stacks.Any(x => x.StackId.Value == expenseInStack.StackId.Value))
                {
                    // Expense-mapped stacks are removed here because CreateExpenseItem adds them
                    // later beneath their expense item; keeping them would print them twice. Only
                    // the first stack with a given id is removed.
                    stacks.Remove(stacks.First(x => x.StackId.Value == expenseInStack.StackId.Value));
                }
            }

            if (this.ConstructionReportSetting.IsNotOutputPriceZeroStack)
            {
                /// 選択項目：価格０の項目（階層区分項目）を出力しない
                var notOutputPriceZeroStacks = new List<IBaseStack>();

                // Lazy over stacks, but it is enumerated twice before any removal happens, so both
                // passes see the same zero-price stacks.
                var levelOutputPriceZeroStacks = stacks.Where(x => (x as StackEntity).Price.ToDecimal() == decimal.Zero);
                notOutputPriceZeroStacks.AddRange(levelOutputPriceZeroStacks);
                foreach (var outputPriceZeroStack in levelOutputPriceZeroStacks)
                {
                    // Descendants are taken from the whole construction tree, so a zero-price
                    // stack hides its entire subtree; ids that are not in stacks are simply
                    // ignored by the removal loop.
                    notOutputPriceZeroStacks.AddRange(this.ConstructionManager.Construction.StackNodes.GetDescendants(outputPriceZeroStack).ToArray());
                }

                foreach (var notOutputPriceZeroStack in notOutputPriceZeroStacks)
                {
                    if (stacks.Any(x => x.StackId.Value == notOutputPriceZeroStack.StackId.Value))
                    {
                        stacks.Remove(stacks.First(x => x.StackId.Value == notOutputPriceZeroStack.StackId.Value));
                    }
                }
            }

            // 非出力対象とする項目（階層区分項目）を計算書から排除する
            foreach (var stack in stacks)
            {
                // The checks run in order and the first flag that matches skips the stack. Unlike
                // the zero-price rule above, these flags skip only the stack itself and keep its
                // descendants.
                if (this.ConstructionReportSetting.IsNotOutputPriceZeroStack && (stack as StackEntity).Price.ToDecimal() == decimal.Zero)
                {
                    // 価格０設定
                    continue;
                }
                else if (this.ConstructionReportSetting.IsNotOutputAdjustmentPriceStackEntity && stack is AdjustmentPriceStackEntity)
                {
                    // 歩掛調整項目
                    continue;
                }
                else if (this.ConstructionReportSetting.IsNotOutputFreeLoanMachineStackEntity && (stack as StackEntity).IsFreeLoanMachineTarget)
                {
                    // 無料貸機械を出力しない
                    continue;
                }
                else if (this.ConstructionReportSetting.IsNotOutputSuppliedGoodsStackEntity && (stack as StackEntity).IsSuppliedGoodsTarget)
                {
                    // 支給品を出力しない
                    continue;
                }

                // The level from the stack manager becomes the row's indentation level on the
                // sheet.
                var level = this.ConstructionManager.StackManager.GetLevel(stack.StackId);
                list.Add(new ReportHierarchicalTypeEntity(level, (StackEntity)stack, this.ConstructionManager.Construction));
            }

            // Expense rows are appended after all stack rows, each followed by its mapped stack
            // subtree; this call always passes true as isMainArea.
            this.CreateExpenseItem(true, expenseItems, expenseInStacks, ref list);

            #region "対象建内の項目が全部設定されていない項目を出力しない場合の処理"

            if (this.ConstructionReportSetting.IsNotOutputParentAllChildrenNotOutput)
            {
                // Both arguments are non-null only in the rebuild call from
                // SetOutpuConstructiontData, so the first build never removes rows here even when
                // the flag is on.
                if (notOutPutGridIdList != null && boundaryStackNodes != null)
                {
                    foreach (var notOutputParentAllChildrenStack in this.GetAllChildrenNotOutputHierarchicalTypeEntities(notOutPutGridIdList, this.ConstructionManager.Construction.StackNodes.GetDescendantStackNodes(reportOutputRootStackNodeEntity.Stack.StackId).ToArray(), boundaryStackNodes))
                    {
                        if (list.Any(x => x.StackId == notOutputParentAllChildrenStack.StackId.ToString()))
                        {
                            // Rows are matched by the string form of the stack id, and only the
                            // first row with that id is removed.
                            list.Remove(list.First(x => x.StackId == notOutputParentAllChildrenStack.StackId.ToString()));
                        }
                    }
                }
            }

            #endregion

            return list.ToArray();
        }

        /// <summary>
        /// 経費項目と、経費項目に紐づいている工事を階層型リストへ追加する
        /// </summary>
        /// <param name="isMainArea"></param>
        /// <param name="targetAreaExpenseItems"></param>
        /// <param name="expenseInStacks"></param>
        /// <param name="list"></param>
        private void CreateExpenseItem(bool isMainArea, IEnumerable<ExpenseItemEntity> targetAreaExpenseItems, IEnumerable<IBaseStack> expenseInStacks, ref List<ReportHierarchicalTypeEntity> list)
        {
            // Local recursive walk: each child of currentStack that is in expenseInStacks gets a
            // row one level deeper, and then its own children are walked. A child outside the set
            // is skipped together with its whole subtree.
            void AddExpenseChildStacks(int level, IStack currentStack, List<ReportHierarchicalTypeEntity> hierarchicalTypeList)
            {
                foreach (var childStack in this.ConstructionManager.Construction.StackNodes.GetChildStacks(currentStack.StackId).Select(x => x as StackEntity).Where(x => expenseInStacks.Any(y => y.StackId.Value == x.StackId.Value)))
                {
                    var childLevel = level + 1;
                    // For example, an expense item at level 1 gives its matched children level 2
                    // and their matched children level 3.
                    hierarchicalTypeList.Add(new ReportHierarchicalTypeEntity(childLevel, childStack, this.ConstructionManager.Construction));
                    AddExpenseChildStacks(childLevel, childStack, hierarchicalTypeList);
                }
            }

            foreach (var item in targetAreaExpenseItems)
            {
                // Takes the first expense stack whose name equals the item's name once the same
                // format-string extension is applied to both sides; when nothing matches, the
                // result is null.
                var expenseStack = expenseInStacks.Select(x => x as StackEntity).FirstOrDefault(y => y.Name.Value.ReplacePrivizoFormatStringEx() == item.ExpenseKindItemName.ReplacePrivizoFormatStringEx());
                // The expense row is added even when no stack matched, so every filtered expense
                // item appears on the sheet.
                list.Add(new ReportHierarchicalTypeEntity(isMainArea, item.ExpenseKindItemLevel, item, expenseStack));
                if (expenseStack != null)
                {
                    // Child rows are counted from the expense item's own level, so they sit
                    // directly beneath the expense row.
                    AddExpenseChildStacks(item.ExpenseKindItemLevel, expenseStack, list);
                }
            }
        }

        /// <summary>
        /// 各建設項目リストを取得する
        /// ※ Returns Tuple[ 項目別 / 工事費積算書, 項目別 / 工事価格表 ]
        /// </summary>
        /// <returns></returns>
        private (IEnumerable<ReportClassificationTypeEntity>, IEnumerable<ReportClassificationTypeEntity>, IEnumerable<string> notOutPutGridIdList) CreateClassificationTypeClassificationData(StackNodeEntity reportOutputRootStackNodeEntity, IEnumerable<StackNodeEntity> boundaryStackNodes, IEnumerable<IBaseStack> expenseInStacks, IEnumerable<ReportHierarchicalTypeEntity> hierarchicalTypeEntities)
        {
            // Accepted rows are collected here in order of tree level; IsAddClassificationStack
            // reads this list to detect duplicate titles, so what was accepted earlier decides
            // what is accepted later.
            var list = new List<ReportClassificationTypeEntity>();

            var stacks = new List<IBaseStack>();
            // The tree's RootStackEntity never becomes a row, but a selected non-root output stack
            // is itself a candidate.
            if (!(reportOutputRootStackNodeEntity.Stack is RootStackEntity))
            {
                stacks.Add(reportOutputRootStackNodeEntity.Stack);
            }
            // Only branch stacks are candidates, because every accepted stack is later cast to
            // IBranchStack.
            stacks.AddRange(this.ConstructionManager.Construction.StackNodes.GetDescendants(reportOutputRootStackNodeEntity.Stack).ToArray().Where(x => x is IBranchStack));

            // Note: 一式帳票で工事パッケージ以下のデータは非出力とする（建算出後によっては、工事パッケージの一式帳票が大きな値となってしまう為）
            var specialConstructionPackageStackNodes = this.ConstructionManager.Construction.StackNodes.Where(x => x.Stack is ConstructionPackageStackEntity);
            var constructionPackageDescendantStacks = new List<IBaseStack>();
            foreach (var specialConstructionPackageStackNode in specialConstructionPackageStackNodes)
            {
                // Descendants of every construction package in the whole construction are
                // gathered, whatever the output root; the package stacks themselves stay
                // candidates.
                constructionPackageDescendantStacks.AddRange(this.ConstructionManager.Construction.StackNodes.GetDescendants(specialConstructionPackageStackNode.Stack).ToArray());
            }
            if (constructionPackageDescendantStacks.Any())
            {
                foreach (var constructionPackageDescendant in constructionPackageDescendantStacks)
                {
                    var removeConstructionPackageDescendant = stacks.FirstOrDefault(x => x.StackId.Value == constructionPackageDescendant.StackId.Value);
                    if (removeConstructionPackageDescendant != null)
                    {
                        stacks.Remove(removeConstructionPackageDescendant);
                    }
                }
            }

            // Lazy query over the whole tree: classification stacks whose IsLowerClassification is
            // true.
            var lowerClassifications = this.ConstructionManager.Construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().Where(entity => entity.IsLowerClassification.Value);

            // Stacks already shown as hierarchical rows are dropped as candidates, unless they are
            // lower classifications or boundary stacks, which stay on this report as well. The
            // match uses the string form of the stack id.
            foreach (var hierarchicalTypeOnlyStack in hierarchicalTypeEntities.Where(x => !lowerClassifications.Any<ClassificationStackEntity>(y => y.StackId.ToString() == x.StackId) && !boundaryStackNodes.Any(y => y.Stack.StackId.ToString() == x.StackId)))
            {
                var matchStack = stacks.FirstOrDefault(x => x.StackId.ToString() == hierarchicalTypeOnlyStack.StackId);
                if (matchStack != null)
                {
                    stacks.Remove(matchStack);
                }
            }

            foreach (var expenseInStack in expenseInStacks)
            {
                // Expense-mapped stacks are dropped too, except boundary stacks, which remain
                // classification candidates.
                if (!boundaryStackNodes.Any(x => x.Stack.StackId.Value == expenseInStack.StackId.Value))
                {
                    var matchStack = stacks.FirstOrDefault(x => x.StackId.Value == expenseInStack.StackId.Value);
                    if (matchStack != null)
                    {
                        stacks.Remove(matchStack);
                    }
                }
            }

            // For the All range the candidates shrink to classification stacks followed by special
            // yardstick stacks; for a Selected range every remaining branch stack stays a
            // candidate.
            if (this.ReportOutputType == StackOutputRange.All)
            {
                // 選択項目が係数調整リストマスタの場合は、上位につながる基準点までは全て対象とする
                var classificationTypeStartPoints = new List<IBaseStack>();
                foreach (var classificationTypeStartPoint_Classification in stacks.OfType<ClassificationStackEntity>())
                {
                    // The lookup searches stacks itself, so it returns the same element being
                    // visited and is never null here.
                    var classification = stacks.FirstOrDefault(x => x.StackId.Value == classificationTypeStartPoint_Classification.StackId.Value);
                    if (classification != null)
                    {
                        classificationTypeStartPoints.Add(classification);
                    }
                }

                foreach (var specialYardstick in stacks.OfType<SpecialYardstickStackEntity>())
                {
                    var specialYardstickStartPoint = stacks.FirstOrDefault(x => x.StackId.Value == specialYardstick.StackId.Value);
                    if (specialYardstickStartPoint != null)
                    {
                        classificationTypeStartPoints.Add(specialYardstickStartPoint);
                    }
                }

                // Replaces the candidate list, so the order from here on is all classifications
                // first, then the special yardsticks.
                stacks = classificationTypeStartPoints;
            }

            #region "出力しない項目を集約用リストから排除する"

            if (this.ConstructionReportSetting.IsNotOutputPriceZeroStack)
            {
                /// 選択項目：価格０の項目（階層区分項目）を出力しない
                var notOutputPriceZeroStacks = new List<IBaseStack>();

                // Same rule as in the hierarchical build: zero-price candidates plus all their
                // descendants in the whole tree are excluded, and here it is done as one filter
                // pass.
                var levelOutputPriceZeroStacks = stacks.Where(x => (x as StackEntity).Price.ToDecimal() == decimal.Zero);
                notOutputPriceZeroStacks.AddRange(levelOutputPriceZeroStacks);
                foreach (var outputPriceZeroStack in levelOutputPriceZeroStacks)
                {
                    notOutputPriceZeroStacks.AddRange(this.ConstructionManager.Construction.StackNodes.GetDescendants(outputPriceZeroStack).ToArray());
                }

                // ToList creates a new list, so each filter below works on a copy and never
                // changes an earlier sequence.
                stacks = stacks.Where(x => !notOutputPriceZeroStacks.Any(y => x.StackId.Value == y.StackId.Value)).ToList();
            }

            // 非出力対象とする項目（階層区分項目）を集計から排除する
            if (this.ConstructionReportSetting.IsNotOutputAdjustmentPriceStackEntity)
            {
                // 歩掛調整項目
                stacks = stacks.Where(x => !(x is AdjustmentPriceStackEntity)).ToList();
            }

            // Each suppress flag filters independently, so a stack that matches several flags is
            // removed by the first one that applies.
            if (this.ConstructionReportSetting.IsNotOutputFreeLoanMachineStackEntity)
            {
                // 無料貸出機械
                stacks = stacks.Where(x => !(x as StackEntity).IsFreeLoanMachineTarget).ToList();
            }

            if (this.ConstructionReportSetting.IsNotOutputSuppliedGoodsStackEntity)
            {
                // 支給品項目を出力しない
                stacks = stacks.Where(x => !(x as StackEntity).IsSuppliedGoodsTarget).ToList();
            }

            #endregion

            // Grouped by tree level in ascending order, so shallower branches are judged first;
            // GroupBy keeps the original order of stacks within each level.
            var levelStackGroups = stacks.GroupBy(x => this.ConstructionManager.StackManager.GetLevel(x.StackId)).OrderBy(x => x.Key);

            // Ids of branches that had no printable children, plus those branches' direct
            // children. A recorded id is skipped when its own level is reached, so such children
            // are never judged themselves.
            var notOutPutGridIdList = new List<string>();

            foreach (var levelStackGroup in levelStackGroups)
            {
                foreach (var levelStack in levelStackGroup)
                {
                    // The id check runs first and short-circuits; IsAddClassificationStack may add
                    // new ids to this list while it is deciding.
                    if (!notOutPutGridIdList.Any(x => x == levelStack.StackId.ToString()) && this.IsAddClassificationStack(this.ConstructionManager, (IBranchStack)levelStack, list, notOutPutGridIdList))
                    {
                        // The row is built with the current settings, so display marks and
                        // condition texts are fixed at this point.
                        list.Add(new ReportClassificationTypeEntity((IBranchStack)levelStack, this.ConstructionManager.Construction, this.ConstructionReportSetting));
                    }
                }
            }

            // The classification sheet list gets only the four groups below; a row of any other
            // title type appears on it only if it is a lower classification.
            var ReportClassificationTypeClassificationEntityList = new List<ReportClassificationTypeEntity>();
            var ReportClassificationTypePriceTableEntityList = new List<ReportClassificationTypeEntity>();

            #region "基準点となる建を並び替える"

            // 工種マスター
            var pickupClassificationTypeTypes1 = list.Where(x => x.ClassificationTypeTitleStackType == (int)StackType.JuusyuZousyu_SubHeader && !x.ClassificationTypeIsLowerClassification);
            // Rows whose title type is JuusyuZousyu_SubHeader come first, in the order they were
            // accepted.
            ReportClassificationTypeClassificationEntityList.AddRange(pickupClassificationTypeTypes1);

            // 状態細項目（値なし）
            var pickupClassificationTypeTypes2 = list.Where(x => x.ClassificationTypeTitleStackType == (int)StackType.JotaiSaikoumoku && !x.SortNumber.HasValue && !x.ClassificationTypeIsLowerClassification);
            // JotaiSaikoumoku rows without a sort number come next, in the order they were
            // accepted.
            ReportClassificationTypeClassificationEntityList.AddRange(pickupClassificationTypeTypes2);

            // 状態細項目（値あり）
            var sortClassificationTypeTypes1 = list.Where(x => x.ClassificationTypeTitleStackType == (int)StackType.JotaiSaikoumoku && x.SortNumber.HasValue && !x.ClassificationTypeIsLowerClassification).OrderBy(x => x.SortNumber).ToList();
            // JotaiSaikoumoku rows with a sort number follow, in ascending sort order; for
            // example, sort numbers 3, 1 and 2 print as 1, 2, 3.
            ReportClassificationTypeClassificationEntityList.AddRange(sortClassificationTypeTypes1);

            // 下位分類建
            var sortClassificationTypeTypes2 = list.Where(x => x.ClassificationTypeIsLowerClassification).OrderBy(x => x.SortNumberLowerClassificationUnit).ThenBy(x => x.SortNumber).ToList();
            // All lower-classification rows come last, whatever their title type, ordered by
            // SortNumberLowerClassificationUnit and then by SortNumber.
            ReportClassificationTypeClassificationEntityList.AddRange(sortClassificationTypeTypes2);

            #endregion

            #region "特殊建・現場採用建はチェックがONの時のみ"

            // The flag is negated: special and on-site stacks reach the price table only while
            // IsNotOutputSpecialOrOriginal is false.
            if (!this.ConstructionReportSetting.IsNotOutputSpecialOrOriginal)
            {
                // 特殊建を採用した工事
                var sortClassificationTypeTypes3 = list.Where(x => (x.ClassificationTypeTitleStackType == (int)StackType.SpecialItems ||
                    x.ClassificationTypeTitleStackType == (int)StackType.SpecialYardstick ||
                    x.ClassificationTypeTitleStackType == (int)StackType.SpecialMachineSet ||
                    x.ClassificationTypeTitleStackType == (int)StackType.FilterSpecial ||
                    x.ClassificationTypeTitleStackType == (int)StackType.FilterSpecialYardstick ||
                    x.ClassificationTypeTitleStackType == (int)StackType.FilterSpecialMachineSet) && !String.IsNullOrEmpty(x.ClassificationTypeTitleDisplayCode) && x.SortNumber != null).OrderBy(x => x.SortNumber).ToList();
                // First, special rows that have a display code and a sort number, in ascending
                // sort order.
                ReportClassificationTypePriceTableEntityList.AddRange(sortClassificationTypeTypes3);

                var pickupClassificationTypeTypes4 = list.Where(x => (x.ClassificationTypeTitleStackType == (int)StackType.SpecialItems ||
                    x.ClassificationTypeTitleStackType == (int)StackType.SpecialYardstick ||
                    x.ClassificationTypeTitleStackType == (int)StackType.SpecialMachineSet ||
                    x.ClassificationTypeTitleStackType == (int)StackType.FilterSpecial ||
                    x.ClassificationTypeTitleStackType == (int)StackType.FilterSpecialYardstick ||
                    x.ClassificationTypeTitleStackType == (int)StackType.FilterSpecialMachineSet) && !String.IsNullOrEmpty(x.ClassificationTypeTitleDisplayCode) && x.SortNumber == null);
                // Then special rows that have a display code but no sort number, in the order they
                // were accepted.
                ReportClassificationTypePriceTableEntityList.AddRange(pickupClassificationTypeTypes4);

                // 現場採用した工事
                var pickupClassificationTypeTypes5 = list.Where(x =>
                    (x.ClassificationTypeTitleStackType == (int)StackType.SpecialItems ||
                    x.ClassificationTypeTitleStackType == (int)StackType.SpecialYardstick ||
                    x.ClassificationTypeTitleStackType == (int)StackType.SpecialMachineSet ||
                    x.ClassificationTypeTitleStackType == (int)StackType.FilterSpecial ||
                    x.ClassificationTypeTitleStackType == (int)StackType.FilterSpecialYardstick ||
                    x.ClassificationTypeTitleStackType == (int)StackType.FilterSpecialMachineSet) && String.IsNullOrEmpty(x.ClassificationTypeTitleDisplayCode));
                // Last, special rows whose display code is null or empty, in the order they were
                // accepted.
                ReportClassificationTypePriceTableEntityList.AddRange(pickupClassificationTypeTypes5);
            }

            #endregion

            #region "工事パッケージはチェックがONの時のみ"

            if (!this.ConstructionReportSetting.IsNotOutputConstructionPackage)
            {
                // 工事パッケージ
                var pickupClassificationTypeTypes6 = list.Where(x => x.ClassificationTypeTitleStackType == (int)StackType.ConstructionPackage);
                // Package rows are appended only when their suppress flag is off; the yardstick
                // and machine-set groups below follow the same pattern.
                ReportClassificationTypePriceTableEntityList.AddRange(pickupClassificationTypeTypes6);
            }

            #endregion

            #region "ヤードスティックはチェックがONの時のみ"

            if (!this.ConstructionReportSetting.IsNotOutputYardstick)
            {
                // ヤードスティック
                var pickupClassificationTypeTypes7 = list.Where(x => x.ClassificationTypeTitleStackType == (int)StackType.Yardstick);
                ReportClassificationTypePriceTableEntityList.AddRange(pickupClassificationTypeTypes7);
            }

            #endregion

            #region "機械分解費はチェックがONの時のみ"

            if (!this.ConstructionReportSetting.IsNotOutputMachineOperation)
            {
                // 機械分解費
                var pickupClassificationTypeTypes8 = list.Where(x => x.ClassificationTypeTitleStackType == (int)StackType.MachineSet);
                ReportClassificationTypePriceTableEntityList.AddRange(pickupClassificationTypeTypes8);
            }

            #endregion

            // Item3 is the same mutable list that IsAddClassificationStack filled, returned
            // without copying.
            return (ReportClassificationTypeClassificationEntityList.ToArray(), ReportClassificationTypePriceTableEntityList.ToArray(), notOutPutGridIdList);
        }

        /// <summary>
        /// 建設項目を取得判定処理
        /// </summary>
        /// <param name="ConstructionManager"></param>
        /// <param name="branchStack"></param>
        /// <param name="list"></param>
        private bool IsAddClassificationStack(ConstructionManager ConstructionManager, IBranchStack branchStack, IEnumerable<ReportClassificationTypeEntity> list, List<string> notOutPutGridIdList)
        {
            // Only direct children that are IStack are judged; any other child type is dropped
            // from the comparison entirely.
            var childStacks = ConstructionManager.Construction.StackNodes.GetChildStacks(branchStack.StackId).OfType<IStack>().ToArray();
            var childStackList = new List<IStack>();
            foreach (var childStack in childStacks)
            {
                bool notOutPutResult;

                // Note: 下枝を非出力「ヤードスティック」「機械分解費」であった場合は、非出力とする
                if (this.ConstructionReportSetting.IsNotProcessNotOutputSpecialChildren)
                {
                    // The decision depends on the branch type alone, so it is the same for every
                    // child. When it is true, children are kept even if they would fail the
                    // filters below.
                    notOutPutResult = branchStack is SpecialYardstickStackEntity || branchStack is SpecialMachineOperationStackEntity || branchStack is SpecialConstructionPackageStackEntity ? true : false;
                }
                else
                {
                    notOutPutResult = false;
                }

                if (notOutPutResult)
                {
                    // ヤードスティック・機械分解費
                    childStackList.Add(childStack);
                }
                else if (this.ConstructionReportSetting.IsNotOutputPriceZeroStack && (childStack.Price.ToDecimal() == decimal.Zero))
                {
                    // 価格０非出力
                    continue;
                }
                else if (this.ConstructionReportSetting.IsNotOutputAdjustmentPriceStackEntity && childStack is AdjustmentPriceStackEntity)
                {
                    // 歩掛調整項目を非出力
                    continue;
                }
                else if (this.ConstructionReportSetting.IsNotOutputFreeLoanMachineStackEntity && (childStack as StackEntity).IsFreeLoanMachineTarget)
                {
                    // 無料貸出機械を 出力しない
                    continue;
                }
                else if (this.ConstructionReportSetting.IsNotOutputSuppliedGoodsStackEntity && (childStack as StackEntity).IsSuppliedGoodsTarget)
                {
                    // 支給品を出力しない
                    continue;
                }
                else
                {
                    childStackList.Add(childStack);
                }
            }

            // Any branch other than a package, filter special yardstick or filter special machine
            // set gets no row when no child survives. Those three types continue even when all
            // their children were filtered out.
            if (branchStack.StackType.Value != StackType.ConstructionPackage &&
                branchStack.StackType.Value != StackType.FilterSpecialYardstick &&
                branchStack.StackType.Value != StackType.FilterSpecialMachineSet
                && !childStackList.Any())
            {
                // 子枝が存在しない場合は、（基準点が存在しないので）出力しない
                if (this.ConstructionReportSetting.IsNotOutputParentAllChildrenNotOutput)
                {
                    notOutPutGridIdList.Add(branchStack.StackId.ToString());

                    // The children recorded here are all direct IStack children, including the
                    // ones the filters dropped.
                    notOutPutGridIdList.AddRange(childStacks.Select(x => x.StackId.ToString()));
                }

                return false;
            }

            // 建項目名称と内訳書名称の条件に当てはまるか判定する
            var branchStackDisplayCode = !String.IsNullOrEmpty(branchStack.NotationCode.Value) ? branchStack.NotationCode.Value : branchStack.DisplayCode.Value;

            // With unique marks on, the six special branch types get an asterisk prefix; for
            // example, code A12 becomes *A12. The prefix applies to the code compared against
            // existing titles.
            if (this.ConstructionReportSetting.IsOutputUniqueMark)
            {
                if (branchStack.StackType.Value == StackType.SpecialItems ||
                    branchStack.StackType.Value == StackType.FilterSpecial ||
                    branchStack.StackType.Value == StackType.FilterSpecialYardstick ||
                    branchStack.StackType.Value == StackType.SpecialYardstick ||
                    branchStack.StackType.Value == StackType.SpecialMachineSet ||
                    branchStack.StackType.Value == StackType.FilterSpecialMachineSet)
                {
                    branchStackDisplayCode = "*" + branchStackDisplayCode;
                }
            }

            // コレクションの補正リストが「有効」「選択」してもライツが確認する
            var correctedValue = String.Empty;
            foreach (var branchStackCorrection in branchStack.Corrections.Where(x => x.IsSelected.Value && !x.IsInvalid.Value))
            {
                // A selected, valid correction whose code maps to a non-empty correction name in
                // the master data sets the night literal. A null master collection or an unknown
                // code gives an empty name, and then no mark is set.
                if (!String.IsNullOrEmpty(ConstructionManager.Construction.DynamicMasterData.CorrectionMasterData.Corrections?.FirstOrDefault(x => x.CorrectionCode.Value == (branchStackCorrection.CorrectionCode.Value ?? String.Empty))?.CorrectionName.Value ?? String.Empty))
                {
                    correctedValue = "夜間";
                    // One qualifying correction is enough, so the loop stops at the first one.
                    break;
                }
            }

            // 基準点が存在する場合、リストに登録されているか判定する
            var matchReportClassificationTypes = list.Where(x => x.ClassificationTypeTitleStackType == (int)branchStack.StackType.Value &&
                x.ClassificationTypeTitleDisplayCode == branchStackDisplayCode &&
                x.ClassificationTypeTitleName == branchStack.Name.Value &&
                x.ClassificationTypeTitleSurveyUnitPrice == branchStack.SurveyUnitPrice.ToDecimal() &&
                x.ClassificationTypeTitleSurveyQuantity == branchStack.SurveyQuantity.ToDecimal() &&
                x.ClassificationTypeTitleUnit == branchStack.Unit.Value &&
                x.ClassificationTypeTitleTotalPrice == branchStack.TotalPrice.ToDecimal() &&
                x.ClassificationTypeTitleCorrectedValue == correctedValue);

            // When no accepted row has an identical title, the branch always gets its own row.
            if (!matchReportClassificationTypes.Any())
            {
                // 対象が存在しない場合
                return true;
            }

            // For the three exempt types, an identical title alone counts as a duplicate, whatever
            // their children are.
            if (branchStack.StackType.Value == StackType.ConstructionPackage ||
            branchStack.StackType.Value == StackType.FilterSpecialYardstick ||
            branchStack.StackType.Value == StackType.FilterSpecialMachineSet)
            {
                return false;
            }

            // 基準点が存在し、対象が存在した場合、下枝の基準点が変更されているかの判定を行う
            foreach (var matchReportClassification in matchReportClassificationTypes)
            {
                // Each title match is checked in turn; a different child count means the branch
                // differs from that row, for example three surviving children against two grid
                // rows.
                if (childStackList.Count() != matchReportClassification.ReportClassificationTypeGridRows.Count())
                {
                    return true;
                }
                for (var i = 0; i < childStackList.Count(); i++)
                {
                    var childStack = childStackList[i];
                    // Children are compared to grid rows by position, so a row matches only when
                    // the surviving children come in the same order.
                    var gridRows = matchReportClassification.ReportClassificationTypeGridRows.ToArray()[i];

                    // NotationCode takes precedence over DisplayCode whenever it is non-empty; the
                    // title code above follows the same rule.
                    var childStackDisplayCode = !String.IsNullOrEmpty(childStack.NotationCode.Value) ? childStack.NotationCode.Value : childStack.DisplayCode.Value;

                    if (this.ConstructionReportSetting.IsOutputUniqueMark)
                    {
                        // The mark set for children is wider than for branches: Item and Inbetween
                        // children are also prefixed.
                        if (childStack.StackType.Value == StackType.SpecialItems ||
                        childStack.StackType.Value == StackType.FilterSpecial ||
                        childStack.StackType.Value == StackType.FilterSpecialYardstick ||
                        childStack.StackType.Value == StackType.SpecialYardstick ||
                        childStack.StackType.Value == StackType.SpecialMachineSet ||
                        childStack.StackType.Value == StackType.FilterSpecialMachineSet ||

                        childStack.StackType.Value == StackType.Item ||
                        childStack.StackType.Value == StackType.Inbetween)
                        {
                            childStackDisplayCode = "*" + childStackDisplayCode;
                        }
                    }

                    // Stays empty for children that are not IPriceTableStack, so their text
                    // matches only an empty grid standard name.
                    var classificationTypeGridPDFSourceText = String.Empty;

                    if (childStack is IPriceTableStack priceTableStack)
                    {
                        var isPDFSourceConditionOutput = false;

                        if (this.ConstructionReportSetting.IsOutputPDFSourcePriceTableCondition)
                        {
                            if (priceTableStack.PDFSource is PriceTablePDFSourceEntity priceTablePDFSource)
                            {
                                // Once the PDF source has any conditions, this branch wins, even
                                // if every value is empty. Null and empty values are skipped when
                                // joining; for example, A, empty and B join to A,B.
                                if (priceTablePDFSource.PDFConditions.Any())
                                {
                                    classificationTypeGridPDFSourceText = String.Join(",", priceTablePDFSource.PDFConditions.Where(x=>x!=null && !String.IsNullOrEmpty(x.ConditionValue)).Select(x => x.ConditionValue));
                                    isPDFSourceConditionOutput = true;
                                }
                            }
                        }

                        if (!isPDFSourceConditionOutput)
                        {
                            if (this.ConstructionReportSetting.IsOutputPriceTableCondition)
                            {
                                // Without PDF conditions, the selected condition titles are joined
                                // with commas; when that setting is off, the plain StandardName is
                                // compared instead.
                                classificationTypeGridPDFSourceText = String.Join(",", priceTableStack.Condition.Conditions.Where(x => x.IsSelected.Value)
                                    .Select(x => x.ConditionTitle.Value));
                            }
                            else
                            {
                                classificationTypeGridPDFSourceText = priceTableStack.StandardName.Value;
                            }
                        }
                    }

                    // 補正リスト
                    var summaryText = new StringBuilder();
                    // AppendLine adds a line break after the summary, so the compared text always
                    // ends with one.
                    summaryText.AppendLine(childStack.Summary.Value);

                    foreach (var correction in childStack.Corrections.Where(x => x.IsSelected.Value && !x.IsInvalid.Value))
                    {
                        // The night line is added at most once, and never when the summary already
                        // contains the night character.
                        if (!String.IsNullOrEmpty(ConstructionManager.Construction.DynamicMasterData.CorrectionMasterData.Corrections?.FirstOrDefault(x => x.CorrectionCode.Value == (correction.CorrectionCode.Value ?? String.Empty))?.CorrectionName.Value ?? String.Empty) && !childStack.Summary.Value.Contains("夜"))
                        {
                            summaryText.AppendLine("夜間");
                            break;
                        }
                    }

                    var i2 = 0;
                    var expenseKindAggregate1 = String.Empty;
                    var expenseKindAggregate2 = String.Empty;
                    var expenseKindAggregate3 = String.Empty;
                    // The first three selected aggregate codes fill the three slots in order;
                    // further codes are ignored, and unused slots stay as empty strings.
                    foreach (var expense in childStack.ExpenseKindAggregates.Where(x => x.IsSelected.Value).Select(x => x.ExpenseKindAggregateCode.Value))
                    {
                        switch (i2)
                        {
                            case 0: expenseKindAggregate1 = expense; break;
                            case 1: expenseKindAggregate2 = expense; break;
                            case 2: expenseKindAggregate3 = expense; break;
                        }
                        i2++;
                    }

                    // A difference in any printed field, in the unit price correction, or in any
                    // of the six sundry expense flags makes the branch a new row.
                    if (childStackDisplayCode != gridRows.ClassificationTypeGridDisplayCode ||
                        childStack.Name.Value != gridRows.ClassificationTypeGridName ||
                        classificationTypeGridPDFSourceText != gridRows.ClassificationTypeGridStandardName ||
                        childStack.Quantity.ToDecimal() != gridRows.ClassificationTypeGridQuantity ||
                        childStack.UnitPrice.ToDecimal() != gridRows.ClassificationTypeGridUnitPrice ||
                        childStack.Price.ToDecimal() != gridRows.ClassificationTypeGridPrice ||
                        summaryText.ToString() != gridRows.ClassificationTypeGridSummary ||
                        expenseKindAggregate1 != gridRows.ClassificationTypeGridExpenseKindAggregate1 ||
                        expenseKindAggregate2 != gridRows.ClassificationTypeGridExpenseKindAggregate2 ||
                        expenseKindAggregate3 != gridRows.ClassificationTypeGridExpenseKindAggregate3 ||

                        childStack.UnitPriceCorrection.IsSelected.Value != gridRows.IsUnitPriceCorrection ||
                        childStack.UnitPriceCorrection.CorrectionValue.Value != gridRows.UnitPriceCorrectionValue ||

                        childStack.IsSundryExpenseTargets[1].Value != gridRows.IsClassificationTypeGridSundryExpenseTarget1 ||
                        childStack.IsSundryExpenseTargets[2].Value != gridRows.IsClassificationTypeGridSundryExpenseTarget2 ||
                        childStack.IsSundryExpenseTargets[3].Value != gridRows.IsClassificationTypeGridSundryExpenseTarget3 ||
                        childStack.IsSundryExpenseTargets[4].Value != gridRows.IsClassificationTypeGridSundryExpenseTarget4 ||
                        childStack.IsSundryExpenseTargets[5].Value != gridRows.IsClassificationTypeGridSundryExpenseTarget5 ||
                        childStack.IsSundryExpenseTargets[6].Value != gridRows.IsClassificationTypeGridSundryExpenseTarget6
                        )
                    {
                        return true;
                    }
                }
            }

            // Every title match had identical children, so the branch would repeat an existing row
            // and is not added.
            return false;
        }

        /// <summary>
        /// 経費項目別（対象建に紐づいている工事）リストを取得する
        /// </summary>
        /// <returns></returns>
        private IEnumerable<IBaseStack> GetExpenseInStacks(IEnumerable<ExpenseItemEntity> targetAreaExpenseItems, IEnumerable<StackNodeEntity> expenseStackNodes, IEnumerable<StackNodeEntity> boundaryStackNodes)
        {
            #region "対象建に紐づいている工事を取得する"

            // With no expense items or no candidate nodes, there is nothing to map, so an empty
            // sequence is returned.
            if (!targetAreaExpenseItems.Any() || !expenseStackNodes.Any())
            {
                return Enumerable.Empty<IBaseStack>();
            }

            // 対象建で使用されている工事リストを取得する
            var expenseInStacks = expenseStackNodes.Where(x => targetAreaExpenseItems.Any(y => (x.Stack as StackEntity).Name.Value.ReplacePrivizoFormatStringEx() == y.ExpenseKindItemName.ReplacePrivizoFormatStringEx())).Select(x => x.Stack).ToList();

            // 末端工事取得
            var minLevel = expenseStackNodes.Min(x => this.ConstructionManager.StackManager.GetLevel(x.Stack.StackId));

            // 末端工事を取得する
            foreach (var topExpenseStackNode in expenseStackNodes.Where(x => this.ConstructionManager.StackManager.GetLevel(x.Stack.StackId) == minLevel).ToList())
            {
                var descendants = new List<IBaseStack>();

                // Nodes at the smallest level start the walks; a start node is added unless its
                // name already matched an expense item, so it never appears twice.
                if (!expenseInStacks.Any(x => x.StackId.Value == topExpenseStackNode.Stack.StackId.Value))
                {
                    descendants.Add(topExpenseStackNode.Stack);
                }

                void AddRangeChild(IBaseStack current, List<IBaseStack> descendants)
                {
                    // Only children inside the candidate set are followed. Stacks whose names
                    // matched are not added again, but the walk still descends through them.
                    foreach (var child in expenseStackNodes.Where(x => x.ParentStackId.Value == current.StackId.Value).Select(x => x.Stack))
                    {
                        if (!expenseInStacks.Any(x => x.StackId.Value == child.StackId.Value))
                        {
                            descendants.Add(child);
                        }
                        // A boundary child is added but not descended into, so each walk stops at
                        // the first boundary stack on every path.
                        if (!boundaryStackNodes.Any(x => x.Stack.StackId.Value == child.StackId.Value))
                        {
                            AddRangeChild(child, descendants);
                        }
                    }
                }

                AddRangeChild(topExpenseStackNode.Stack, descendants);

                // Added after the walk, so the duplicate checks inside the walk look only at the
                // name matches.
                expenseInStacks.AddRange(descendants);
            }

            #endregion

            return expenseInStacks;
        }

        /// <summary>
        /// 出力対象外にする建（子建も含む）リストを取得します。
        /// ※対象建内の項目が全部設定されていない項目を出力しない場合の時に使用する
        /// </summary>
        /// <param name="notOutPutGridIdList"></param>
        /// <param name="reportOutputRoottDescendants"></param>
        /// <param name="boundaryStackNodes"></param>
        /// <returns></returns>
        private IEnumerable<IBaseStack> GetAllChildrenNotOutputHierarchicalTypeEntities(IEnumerable<string> notOutPutGridIdList, IEnumerable<StackNodeEntity> reportOutputRoottDescendants, IEnumerable<StackNodeEntity> boundaryStackNodes)
        {

            // Any empty input returns an empty sequence; this also keeps Min in
            // AddRangeTargetDescendants from running on an empty sequence.
            if (!notOutPutGridIdList.Any() || !reportOutputRoottDescendants.Any() || !boundaryStackNodes.Any())
            {
                return Enumerable.Empty<IBaseStack>();
            }

            // The recorded ids are matched against the output root's descendants by string form,
            // so recorded ids outside that subtree are ignored.
            var baseStacks = reportOutputRoottDescendants.Where(x => notOutPutGridIdList.Any(y => x.Stack.StackId.ToString() == y)).Select(x => x.Stack).ToList();

            // Extends baseStacks in place with whole parent chains whose boundary stacks were all
            // recorded.
            this.AddRangeTargetDescendants(baseStacks, reportOutputRoottDescendants, boundaryStackNodes);

            return baseStacks;
        }

        /// <summary>
        /// IBaseStack配下のちのカを取得する
        /// </summary>
        /// <param name="baseStacks"></param>
        /// <param name="targetStackNodes"></param>
        /// <param name="boundaryStackNodes"></param>
        private void AddRangeTargetDescendants(List<IBaseStack> baseStacks, IEnumerable<StackNodeEntity> targetStackNodes, IEnumerable<StackNodeEntity> boundaryStackNodes)
        {
            // Walks start at the nodes on the smallest level, and each walk collects its subtree
            // down to, and including, the first boundary stack on each path.
            var minLevel = targetStackNodes.Min(x => this.ConstructionManager.StackManager.GetLevel(x.Stack.StackId));

            foreach (var topTargetStackNode in targetStackNodes.Where(x => this.ConstructionManager.StackManager.GetLevel(x.Stack.StackId) == minLevel))
            {
                var descendants = new List<IBaseStack>();
                descendants.Add(topTargetStackNode.Stack);

                void AddRangeChild(IBaseStack current, List<IBaseStack> descendants)
                {
                    foreach (var child in targetStackNodes.Where(x => x.ParentStackId.Value == current.StackId.Value).Select(x => x.Stack))
                    {
                        descendants.Add(child);

                        if (!boundaryStackNodes.Any(x => x.Stack.StackId.Value == child.StackId.Value))
                        {
                            AddRangeChild(child, descendants);
                        }
                    }
                }

                AddRangeChild(topTargetStackNode.Stack, descendants);

                var hasBaseStacks = descendants.Where(x => boundaryStackNodes.Any(y => y.Stack.StackId.Value == x.StackId.Value));
                if (hasBaseStacks.Any())
                {
                    // The parents are added only when every boundary stack in the subtree is
                    // already recorded. For example, with boundaries B1 and B2 under top T, both
                    // recorded adds T and the stacks between; only B1 recorded adds nothing.
                    if (hasBaseStacks.All(x => baseStacks.Any(y => y.StackId.Value == x.StackId.Value)))
                    {
                        // Boundary stacks are excluded here, so only the stacks above the
                        // boundaries are added; a subtree without any boundary adds nothing.
                        var values = descendants.Where(x => !boundaryStackNodes.Any(y => y.Stack.StackId.Value == x.StackId.Value));
                        baseStacks.AddRange(values);
                    }
                }
            }
        }

        /// <summary>
        /// リソース解放
        /// </summary>
        public void Dispose()
        {
            // Only the result properties are cleared, and they become null rather than the empty
            // sequences they start with; the manager, the settings and the event handlers are
            // kept.
            this.OverView = null;
            this.ExpenseInformations = null;
            this.HierarchicalTypeEntities = null;

            this.ClassificationTypeClassificationEntities = null;
            this.ClassificationTypePriceTableEntities = null;
        }
    }
}
