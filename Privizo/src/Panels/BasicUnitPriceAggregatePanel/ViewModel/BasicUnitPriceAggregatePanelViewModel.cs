/*
 * Builds the rows of the basic unit price aggregate tree and keeps them current as the
 * construction data, the selection, the tabs, the filters and undo/redo change. CreateListItems
 * does the work. It collects the target stack nodes (the selected node and its descendants, or
 * every node), turns them into aggregate targets and keeps those whose category and price type
 * pass the filters. It then groups the targets by ItemGroupKey, builds one row view model per
 * group in parallel, restores the group order and sums the total price. Bursts of StackNodes and
 * Calculated notifications are merged by a one-shot timer that calls back on the UI dispatcher.
 * Page1 shows the totals and Page2 shows the targets behind one row, and Dispose detaches every
 * handler attached here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Common.Utility;
using Privizo.Core;
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Master;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Panels.BasicUnitPriceAggregatePanel.View;
using Privizo.Types;
using Reactive.Bindings.Extensions;
using Privizo.Core.Managers;
using Privizo.Core.UndoRedo;
using Privizo.Core.Util;
using GrapeCity.Viewer.Common;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Privizo.Core.Elements;
using Prism.Regions;
using Privizo.Core.Entities.Report;
using Privizo.Core.Entities.Stack;
using static Privizo.Core.Managers.StackManager;
using NLog;

namespace Privizo.Panels.BasicUnitPriceAggregatePanel.ViewModel
{
    public sealed partial class BasicUnitPriceAggregatePanelViewModel : BindableBase, IDisposable
    {
        #region プロパティ

        /// <summary>
        /// Quiet period for BeginEvTimer, given to System.Timers.Timer as its Interval, so it is
        /// counted in milliseconds.
        /// </summary>
        private readonly long _EventWait;

        /// <summary>
        /// フィルタの[全て]を切り替え中はtrue、それ以外はfalse
        /// </summary>
        private bool IsFilterItemAllChanging { get; set; }


        /// <summary>
        /// One shared comparer handed to GroupBy in CreateListItems; its notion of ItemGroupKey
        /// equality decides which targets merge into one tree row.
        /// </summary>
        private static ItemGroupKeyCorrectionValueEqualityComparer Comparer { get; } =
            new ItemGroupKeyCorrectionValueEqualityComparer();

        /// <summary>
        /// Null while no rebuild is waiting. BeginEvTimer creates it, and the Elapsed handler and
        /// Dispose dispose it and set it back to null.
        /// </summary>
        private System.Timers.Timer EvTimerStackNodes { get; set; }

        /// <summary>
        /// ツリーアイテムの最新のフォーカスを持っているアイテム
        /// </summary>
        public BasicUnitPriceAggregateItemViewModel LatestFocusedTreeItem { get; set; }

        /// <summary>
        /// 修正通知
        /// </summary>
        public CorrectionNotifier CorrectionNotifier { get; }

        /// <summary>
        /// 積算画面での単価修正通知
        /// </summary>
        public UnitPriceCorrectionNotifier UnitPriceCorrectionNotifier { get; }

        /// <summary>
        /// 基本単価集計データのコピー通知
        /// </summary>
        public CopyBasicUnitPriceAggregateNotifier CopyBasicUnitPriceAggregateNotifier { get; }
        public ReadOnlyReactivePropertySlim<bool> RpIsEnablePage1FooterButton { get; set; }

        /// <summary>
        /// True from the start of an input unit price reflection until its end handler has rebuilt
        /// the list.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsRecounting { get; set; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// LowerSelectedStack aggregates only the selected stack node and its descendants; any
        /// other value aggregates every node in StackNodes.
        /// </summary>
        public ReactivePropertySlim<AggregateRangeTabType> RpSelectedAggregateRangeTabTypeTab { get; } =
            new ReactivePropertySlim<AggregateRangeTabType>(AggregateRangeTabType.LowerSelectedStack);
        /// <summary>
        /// 選択したDataGridのタブ
        /// </summary>
        public ReactivePropertySlim<BasicUnitPriceAggregateContentsType> RpSelectedAggregateContentsTabTypeTab { get; } =
            new ReactivePropertySlim<BasicUnitPriceAggregateContentsType>(
                BasicUnitPriceAggregateContentsType.WorkContents);

        /// <summary>
        /// 選択しているTree上のアイテム達
        /// </summary>
        public ReactivePropertySlim<IEnumerable<BasicUnitPriceAggregateItemViewModel>> RpSelectedTreeItems { get; } =
            new ReactivePropertySlim<IEnumerable<BasicUnitPriceAggregateItemViewModel>>();

        /// <summary>
        /// 選択しているSubTree上のアイテム達
        /// </summary>
        public ReactivePropertySlim<IEnumerable<IBasicUnitPriceAggregateItemViewModel>> RpSelectedTreeSubItems { get; } =
            new ReactivePropertySlim<IEnumerable<IBasicUnitPriceAggregateItemViewModel>>();

        /// <summary>
        /// 表示している基本単価集計(集計)の総額
        /// </summary>
        public ReactivePropertySlim<decimal> RpGoukeiKingaku { get; } = new ReactivePropertySlim<decimal>();

        /// <summary>
        /// ツリーに表示するアイテム達(フィルタリング前)
        /// </summary>
        public ReactivePropertySlim<IEnumerable<BasicUnitPriceAggregateItemViewModel>> RpTreeItems { get; } =
            new ReactivePropertySlim<IEnumerable<BasicUnitPriceAggregateItemViewModel>>();

        /// <summary>
        /// ツリーに表示するアイテム達(フィルタリング後)
        /// </summary>
        public ReactivePropertySlim<IEnumerable<BasicUnitPriceAggregateItemViewModel>> RpFilteredTreeItems { get; } =
            new ReactivePropertySlim<IEnumerable<BasicUnitPriceAggregateItemViewModel>>();

        /// <summary>
        /// ツリーで選択しているアイテム
        /// </summary>
        public ReactivePropertySlim<BasicUnitPriceAggregateItemViewModel> RpSelectedTreeItem { get; set; } =
            new ReactivePropertySlim<BasicUnitPriceAggregateItemViewModel>(null);

        /// <summary>
        /// 表示ページ
        /// </summary>
        public ReactivePropertySlim<Visibility> RpPage2Visibility { get; } =
            new ReactivePropertySlim<Visibility>(Visibility.Collapsed);

        /// <summary>
        /// 表示ページ
        /// </summary>
        public ReactivePropertySlim<Visibility> RpPage1Visibility { get; } =
            new ReactivePropertySlim<Visibility>(Visibility.Visible);

        /// <summary>
        /// 見積提出用単価のみ存在しているものを絞り込む
        /// </summary>
        public ReactivePropertySlim<bool> RpMitumoriTankaNomi { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// Category filter. Only the category codes of selected entries become filter keys, so an
        /// empty list or no selected entry yields an empty tree.
        /// </summary>
        public ReactivePropertySlim<IList<FilterItemViewModel>> BunruiFilterItems { get; set; } =
            new ReactivePropertySlim<IList<FilterItemViewModel>>();

        /// <summary>
        /// フィルタの[全て]
        /// </summary>
        public ReactivePropertySlim<bool> RpIsFilterItemAllSelected { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// [戻る]ボタンのクリックイベント
        /// </summary>
        public ReactiveCommand RcClickReturn { get; }

        /// <summary>
        /// [初期化]ボタンのクリックイベント
        /// </summary>
        public ReactiveCommand RcClickInit { get; }

        /// <summary>
        /// [積算書集計データ作成]ボタンのクリックイベント
        /// </summary>
        public ReactiveCommand RcClickCreateReportBasicUnitPriceAggregateData { get; }

        #endregion

        /// <summary>
        /// Made by the view once an estimate is open: loads the category filter, follows the
        /// construction, the tabs, the filters and the notifiers that Dispose detaches, and builds
        /// the first tree. The item button of page 1 needs a selected row.
        /// </summary>
        public BasicUnitPriceAggregatePanelViewModel()
        {
            _EventWait = 500;

            RcClickReturn = new ReactiveCommand().WithSubscribe(OnRcClickReturn).AddTo(Disposable);
            RcClickInit = new ReactiveCommand().WithSubscribe(Initialize).AddTo(Disposable);
            RcClickCreateReportBasicUnitPriceAggregateData = new ReactiveCommand().WithSubscribe(OnRcClickCreateReportBasicUnitPriceAggregateData).AddTo(Disposable);
            RcDoubleClick = new ReactiveCommand<bool>().WithSubscribe(OnDoubleClick).AddTo(Disposable);
            RpIsEnablePage1FooterButton = RpSelectedTreeItem.Select(x => x != null).ToReadOnlyReactivePropertySlim().AddTo(Disposable);

            CorrectionNotifier = new CorrectionNotifier();
            CorrectionNotifier.Received += CorrectionNotifier_Received;
            UnitPriceCorrectionNotifier = new UnitPriceCorrectionNotifier();
            CopyBasicUnitPriceAggregateNotifier = new CopyBasicUnitPriceAggregateNotifier();
            CopyBasicUnitPriceAggregateNotifier.Received += CopyBasicUnitPriceAggregateNotifier_Received;

            RpSelectedAggregateRangeTabTypeTab.PropertyChanged += RpSelectedAggregateRangeTabTypeTab_PropertyChanged;
            RpSelectedAggregateContentsTabTypeTab.PropertyChanged += RpSelectedAggregateContentsTabTypeTab_PropertyChanged;
            RpMitumoriTankaNomi.Skip(1).Subscribe(_ => RpMitumoriTankaNomiChanged()).AddTo(Disposable);
            RpIsFilterItemAllSelected.Skip(1).Subscribe(OnIsFilterItemAllSelectedChanged).AddTo(Disposable);

            BasicUnitPriceAggregateNotifierSingleton.Instance.CreateRequested += BasicUnitPriceAggregate_CreateRequested;
            Core.CoreContext.Construction.RpSelectedStackId.PropertyChanged += RpSelectedStackId_PropertyChanged;
            Core.CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
            Core.CoreContext.StackManager.Calculated += StackManager_Calculated;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
            Core.CoreContext.Construction.UserBasicUnitPriceAggregatesChanged += OnDynamicMasterDataBasicUnitPriceAggregateCategoriesChanged;

            LoadCategories();
            Initialize();
        }

        #region プライベートメソッド

        #region プロパティ変更系

        /// <summary>
        /// 初期化処理
        /// </summary>
        private async void Initialize()
        {
            // First build of the tree; the method is async void, so its caller does not wait for
            // it.
            await CreateListItems();
        }

        /// <summary>
        /// 積算画面の修正があったとき
        /// </summary>
        private async void CorrectionNotifier_Received(object sender, EventArgs e)
        {
            await CreateListItems();
        }


        /// <summary>
        /// 選択しているStackIdが変更されたとき
        /// </summary>
        private async void RpSelectedStackId_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // In the whole-project mode the selected stack does not change the target set, so no
            // rebuild is needed.
            if (RpSelectedAggregateRangeTabTypeTab.Value == AggregateRangeTabType.LowerSelectedStack)
            {
                await CreateListItems();
            }
        }


        /// <summary>
        /// 上部タブが変更されたとき
        /// </summary>
        private async void RpSelectedAggregateRangeTabTypeTab_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            await CreateListItems();
        }

        /// <summary>
        /// 積算書集計タブが変更されたとき
        /// </summary>
        private async void RpSelectedAggregateContentsTabTypeTab_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The contents tab is passed to ToBasicUnitPriceAggregateTargets, so switching it can
            // change which targets exist.
            await CreateListItems();
        }

        #region ダブルクリック

        /// <summary>
        /// ダブルクリックのイベントプロパティです。
        /// </summary>
        public ReactiveCommand<bool> RcDoubleClick { get; }

        /// <summary>
        /// ダブルクリックのイベントです。
        /// </summary>
        /// <param name="isRowClicked">行がクリックされたかどうか</param>
        private void OnDoubleClick(bool isRowClicked)
        { 
            // Ignores double-clicks outside a row, such as on a header, and clicks made while no
            // drill-down row is selected.
            if (!isRowClicked || RpSelectedSubTreeItem.Value == null)
            {
                return;
            }

            // The selected row's StackId is turned into the id pair that NavigateToStackView needs
            // to open the row it came from.
            var (firstId, secondId) = DocumentManager.GetValidAnyLevelIds(RpSelectedSubTreeItem.Value.BaseValue.StackId);

            // 基本単価項目がダブルクリックされたら、積算内訳書ビューに遷移する
            DocumentManager.NavigateToStackView(firstId, secondId, null);
        }


        /// <summary>
        /// ダブルクリックしているアイテム
        /// </summary>
        public ReactivePropertySlim<BasicUnitPriceItemViewModel> RpSelectedSubTreeItem { get; } =
            new ReactivePropertySlim<BasicUnitPriceItemViewModel>(null);







        #endregion


        #endregion

        #region イベント処理系

        /// <summary>
        /// 小計が再計算されたとき
        /// </summary>
        private void StackManager_Calculated(object sender, StackManager.CalculatedEventArgs e)
        {
            // Recalculations restart the shared debounce timer instead of rebuilding at once, so a
            // burst of them causes one rebuild.
            BeginEvTimer();
        }

        /// <summary>
        /// 指定したstackNodeのコレクションに変更があったとき
        /// </summary>
        private void StackNodes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            BeginEvTimer();
        }


        /// <summary>
        /// 基本単価集計に項目が追加されたとき
        /// </summary>
        private async void BasicUnitPriceAggregate_CreateRequested(object sender, BasicUnitPriceAggregateAddEventArgs e)
        {
            // 単価項目内訳書で追加された予定単価等の情報を反映させる
            App.RpConstructionManager.Value.BasicUnitPriceAggregateManager.SyncUnitPrice(e.AddedStack);

            // The prices are synced before the rebuild, so the new rows already include values
            // added in the other view.
            await CreateListItems();
        }

        #endregion

        /// <summary>
        /// Tree上に表示するTreeItemを再構成する
        /// </summary>
        private void BeginEvTimer()
        {
            #region コード解説

            /*
             * EvTimerStackNodesが動作中の場合は一度停止して再度使うので
             * 通知を受けてから_EventWait以上新規通知がなければCreateListItemsが呼ばれる。
             */

            #endregion

            if (EvTimerStackNodes == null)
            {
                // AutoReset is false, so the timer fires once per wait.
                EvTimerStackNodes = new System.Timers.Timer(_EventWait);

                EvTimerStackNodes.AutoReset = false;
                EvTimerStackNodes.Elapsed +=
                    EvTimerStackNodes_Elapsed;
                EvTimerStackNodes.Start();
            }
            else
            {
                // Restarting pushes the rebuild back by a full wait. With a wait of 500 and
                // notifications at 0, 300 and 600 ms, CreateListItems runs at about 1100 ms.
                EvTimerStackNodes.Stop();
                EvTimerStackNodes.BeginInit();
                EvTimerStackNodes.Interval = _EventWait;
                EvTimerStackNodes.EndInit();
                EvTimerStackNodes.Start();
            }
        }

        /// <summary>
        /// Elapsed is raised on a thread-pool thread because no SynchronizingObject is set, which
        /// is why the rebuild is posted to the UI dispatcher.
        /// </summary>
        private void EvTimerStackNodes_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // Dropping the timer here makes the next notification go through the creation
                // branch of BeginEvTimer.
                if (ReferenceEquals(EvTimerStackNodes, sender))
                {
                    EvTimerStackNodes.Stop();
                    EvTimerStackNodes.Dispose();
                    EvTimerStackNodes = null;
                }

                // The returned Task is awaited, so an exception reaches the dispatcher.
                await CreateListItems();
            }));
        }



        /// <summary>
        /// 指定したStackNodeの配下の配下の配下の配下の・・・StackNodeを集める(集計対象集め)
        /// </summary>
        /// <param name="stackId"></param>
        /// <param name="nodes"></param>
        private void GetChildStackNodes(StackIdElement stackId, List<StackNodeEntity> nodes)
        {
            // Only the returned nodes are recursed into, so every level below stackId is reached
            // one call deeper at a time.
            var ienumerableChildNodes = Core.CoreContext.Construction.StackNodes.GetChildStackNodes(stackId);

            // A null result means the node has no children and ends this branch.
            if (ienumerableChildNodes == null)
                return;

            // The foreach consumes the parallel query on the calling thread, so only one thread
            // writes to nodes, but without AsOrdered the order of sibling subtrees is not fixed.
            foreach (var node in ienumerableChildNodes.AsParallel())
                GetChildStackNodes(node.Stack.StackId, nodes);

            // Children are appended after their own descendants. For A above B above C, the list
            // becomes A, C, B.
            nodes.AddRange(ienumerableChildNodes);
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// Tree上に表示するTreeItemを再構成する
        /// </summary>
        public async Task CreateListItems()
        {
            // 表示するフィルタ表示対象をリストアップする
            var filterKeys = new List<string>();
            // Only selected categories become keys; an entry that is not selected excludes its
            // whole category.
            if (BunruiFilterItems.Value.Any())
            {
                filterKeys = BunruiFilterItems.Value.Where(x => x.RpIsSelected.Value)
                    .Select(x => x.BasicUnitPriceAggregateCategoryCode).ToList();
            }

            // 集計対象を集める
            var targetNodes = new List<StackNodeEntity>();
            if (RpSelectedAggregateRangeTabTypeTab.Value == AggregateRangeTabType.LowerSelectedStack)
            {
                // 選択している階層
                var selectedStackId = Core.CoreContext.Construction.RpSelectedStackId.Value;
                // The selected node itself is added first, before its descendants.
                var selectedNode = Core.CoreContext.Construction.StackNodes.GetStackNode(selectedStackId);
                targetNodes.Add(selectedNode);

                // 選択している階層の配下にあるStackNode達をListに集める
                GetChildStackNodes(selectedStackId, targetNodes);
            }
            else
            {
                targetNodes.AddRange(Core.CoreContext.Construction.StackNodes);
            }

            // 集計対象から単価項目にできる可能性のある対象のみ抜き出してグループ化する
            var resultItems = targetNodes.AsParallel().AsOrdered()
                .ToBasicUnitPriceAggregateTargets(Core.CoreContext.Construction.StackNodes,
                    RpSelectedAggregateContentsTabTypeTab.Value)
                .Where(x =>
                {
                    // フィルタ対象外はスキップ
                    if (!filterKeys.Contains(x.AggregateCategoryCode.Value))
                        return false;

                    // 見積提出用単価のみ絞り込む場合
                    if (RpMitumoriTankaNomi.Value)
                    {
                        // Targets that are not IBasicUnitPriceStack count as StandardUnitPrice, so
                        // with the estimate-only flag set, only EstimatedUnitPrice targets pass.
                        if (((x as IBasicUnitPriceStack)?.UnitPriceType ??
                            new UnitPriceTypeElement(UnitPriceType.StandardUnitPrice)).Value !=
                            UnitPriceType.EstimatedUnitPrice)
                            return false;
                    }

                    return true;
                })
                .GroupBy(x => new ItemGroupKey(x), Comparer)
                .ToArray();

            //集計対象からItemGroupKeyが同じものをまとめてTreeItemの1行とする
            var tempTreeItems = new List<(int, BasicUnitPriceAggregateItemViewModel)>();
            // Each group is paired with its position, because Parallel.ForEach finishes the groups
            // in any order.
            Parallel.ForEach(resultItems.Select((grpNode, index) => (grpNode, index)), item =>
            {
                var items = item.Item1.ToArray();

                // itemGroupKeyから入力単価を取り出す
                InputItem inputItem;
                // KeyString looks up the unit price typed in for this group; when there is none,
                // inputItem stays null and the row gets no input price.
                CoreContext.BasicUnitPriceAggregateManager.BasicUnitPriceAggregateEntity.ObInputItems.TryGetValue(
                    item.Item1.Key.KeyString, out inputItem);

                // Each target becomes a triple of target, actual quantity and actual price. The
                // third element is what the totals and the report sum.
                var itemsToCalcActualPrice = items.Select(x =>
                    (x, BasicUnitPriceAggregateUtility.CalculateActualQuantity(
                            CoreContext.StackManager, Core.CoreContext.Construction.StackNodes, x, x.Quantity.ToDecimal()),
                        BasicUnitPriceAggregateUtility.CalculateActualPrice(
                            CoreContext.StackManager, Core.CoreContext.Construction.StackNodes, x, x.Price.ToDecimal()))).ToArray();

                // A new row view model is built on every rebuild; its reflection events drive the
                // recount handlers below.
                BasicUnitPriceAggregateItemViewModel
                    treeItem = new BasicUnitPriceAggregateItemViewModel(Core.CoreContext.StackManager, item.Item1.Key,
                        itemsToCalcActualPrice
                        , inputItem?.InputTanka);
                treeItem.EventBeforeInputUnitPriceReflection += EventHandlerBeforeInputUnitPriceReflection;
                treeItem.EventAfterInputUnitPriceReflection += EventHandlerAfterInputUnitPriceReflection;

                // The lock is needed because Parallel.ForEach runs the bodies at once and List is
                // not thread-safe.
                lock (tempTreeItems)
                {
                    tempTreeItems.Add((item.Item2, treeItem));
                }
            });
            
            // The OrderBy puts the rows back in group order. The query is lazy, but it always
            // yields the same view model instances held in tempTreeItems.
            RpFilteredTreeItems.Value =
                tempTreeItems.OrderBy(item => item.Item1)
                    .Select(item => item.Item2);

            // 総額を計算
            decimal goukeiKingaku = default;
            // The total is the sum of every target's actual price over all rows. Rows with prices
            // 1000 and 500 and a row with 250 give 1750.
            foreach (var aggregateItems in RpFilteredTreeItems.Value)
            {
                var aggregateValue = aggregateItems.Items.Select(x => x.Item3).SumDecimal();
                goukeiKingaku = goukeiKingaku.AddDecimal(aggregateValue);
            }

            RpGoukeiKingaku.Value = goukeiKingaku;

            // 基本単価集計の集計表示に切り替える
            RpPage2Visibility.Value = Visibility.Collapsed;
            // Every rebuild returns to the totals page, even if a drill-down was showing.
            RpPage1Visibility.Value = Visibility.Visible;
        }

        /// <summary>
        /// 入力単価反映の処理が始まるとき
        /// </summary>
        private void EventHandlerBeforeInputUnitPriceReflection(object sender, EventArgs e)
        {
            // 循環参照でInit処理が正常に終わらないため
            CoreContext.StackManager.Calculated -= StackManager_Calculated;

            // The flag is raised before the frame is pumped, so the recount state can appear
            // before the reflection starts.
            RpIsRecounting.Value = true;

            // 描画
            void ReDraw()
            {
                // A nested frame is pushed and ended by a Background-priority callback, so pending
                // higher-priority dispatcher work, rendering included, runs first.
                var df = new DispatcherFrame();
                DispatcherOperationCallback dcb = arg =>
                {
                    DispatcherFrame dframe = (DispatcherFrame)arg;
                    dframe.Continue = false;
                    return null;
                };
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, dcb, df);

                // PushFrame blocks here until the callback sets Continue to false.
                Dispatcher.PushFrame(df);
            }

            ReDraw();
        }


        /// <summary>
        /// 入力単価反映の処理が終わったとき
        /// </summary>
        private async void EventHandlerAfterInputUnitPriceReflection(object sender, EventArgs e)
        {
            try
            {
                // Awaited, so the rebuild finishes before the flag is cleared.
                await CreateListItems();
            }
            finally
            {
                // Cleared only after the rebuild, so the recount state covers the whole reflection.
                RpIsRecounting.Value = false;

                // 循環参照でInit処理が正常に終わらないため
                CoreContext.StackManager.Calculated += StackManager_Calculated;
            }
        }

        /// <summary>
        /// [積算内訳書集計データ作成]ボタンのクリックイベント
        /// </summary>
        private void OnRcClickCreateReportBasicUnitPriceAggregateData()
        {
            // Report rows come from the filtered rows in order. The typed-in unit price wins over
            // the base unit price when it is not null.
            ReportBasicUnitPriceAggregateDocumentManager.ReportBasicUnitPriceAggregateItems = RpFilteredTreeItems.Value.Select(item =>
                new ReportBasicUnitPriceAggregateItemEntity(true, item.AggregateCategoryName, item.DisplayCode,
                    item.Name, item.StandardName, item.ActualQuantity, item.Unit,
                    item.RpInputUnitPrice.Value ?? item.BaseUnitPrice,
                    item.RpActualPrice.Value)).ToList();

            // The range tab and the filter list are handed over with the rows, and the report tab
            // is added only after all three are set.
            ReportBasicUnitPriceAggregateDocumentManager.SelectedTab = RpSelectedAggregateRangeTabTypeTab.Value;
            ReportBasicUnitPriceAggregateDocumentManager.FilterItems = BunruiFilterItems.Value;
            ReportBasicUnitPriceAggregateDocumentManager.AddReportBasicUnitPriceAggregateTab();
        }


        /// <summary>
        /// 基本単価集計データのコピー通知
        /// </summary>
        private void CopyBasicUnitPriceAggregateNotifier_Received(object sender, EventArgs e)
        {
            // A copy notification runs the same path as the report button, so both send the same
            // data.
            OnRcClickCreateReportBasicUnitPriceAggregateData();
        }






        /// <summary>
        /// Treeから項目を選択したとき
        /// </summary>
        public void OnRcClickItem()
        {
            // Needs a selected tree item, because its Items are read to build the detail rows.
            RpSelectedTreeItems.Value = new[] { RpSelectedTreeItem.Value };
            // Each target triple becomes one detail row. Double-clicking such a row navigates by
            // its BaseValue.StackId.
            RpSelectedTreeSubItems.Value = RpSelectedTreeItem.Value.Items.Select(x =>
                new BasicUnitPriceItemViewModel(x.Item1, x.Item2, x.Item3)).ToArray();

            // 基本単価集計の内訳表示に切り替える
            RpPage1Visibility.Value = Visibility.Collapsed;
            RpPage2Visibility.Value = Visibility.Visible;
        }

        /// <summary>
        /// [戻る]ボタンがクリックされたとき
        /// </summary>
        public void OnRcClickReturn()
        {
            // 基本単価集計の集計表示に切り替える
            RpPage2Visibility.Value = Visibility.Collapsed;
            RpPage1Visibility.Value = Visibility.Visible;
        }
        #endregion

        #region フィルタリング

        /// <inheritdoc cref="RpMitumoriTankaNomi"/>
        private async void RpMitumoriTankaNomiChanged()
        {
            await CreateListItems();
        }

        /// <summary>
        /// フィルタのアイテムのIsSelectedが変ったとき
        /// </summary>
        private async void FilterItemIsSelectedChanged()
        {
            // While [All] is being applied, each per-item change returns here, so only one rebuild
            // runs at the end.
            if (IsFilterItemAllChanging)
                return;

            // 全部選択されているか、それとも全部解除されているかを判定
            RpIsFilterItemAllSelected.Value =
                BunruiFilterItems.Value.All(x => x.RpIsSelected.Value) ||
                !BunruiFilterItems.Value.All(x => !x.RpIsSelected.Value) && RpIsFilterItemAllSelected.Value;

            await CreateListItems();
        }


        /// <summary>
        /// [全て]が変ったとき
        /// </summary>
        private async void OnIsFilterItemAllSelectedChanged(bool value)
        {
            // This guard makes FilterItemIsSelectedChanged return early for each item set in the
            // loop.
            IsFilterItemAllChanging = true;

            foreach (var filterItem in BunruiFilterItems.Value)
            {
                filterItem.RpIsSelected.Value = value;
            }

            IsFilterItemAllChanging = false;

            // One rebuild covers every item changed by the loop.
            await CreateListItems();
        }

        #endregion

        /// <summary>
        /// Rebuilds the category filter from the aggregate categories of the construction (master,
        /// special and the user's own); every entry starts selected, and a change of one entry
        /// rebuilds the tree.
        /// </summary>
        private void LoadCategories()
        {
            BunruiFilterItems.Value = BasicUnitPriceAggregateUtility
                .GetCategories(Core.CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData)
                .Select(x =>
                {
                    var item = new FilterItemViewModel(x.BasicUnitPriceAggregateCategoryCode, x.BasicUnitPriceAggregateCategoryName);
                    item.RpIsSelected.PropertyChanged += (sender, e) => FilterItemIsSelectedChanged();
                    return item;
                })
                .ToList();
        }

        /// <summary>
        /// カテゴリが変更されたとき
        /// </summary>
        private void OnDynamicMasterDataBasicUnitPriceAggregateCategoriesChanged(object sender, EventArgs e)
        {
            // Only reloads the categories; this handler starts no rebuild.
            LoadCategories();
        }


        /// <summary>
        /// 参照が外されたとき
        /// </summary>
        private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
        {
            // stackNodesを監視したくないのでソースの登録を解除する
            Core.CoreContext.Construction.RpSelectedStackId.PropertyChanged -= RpSelectedStackId_PropertyChanged;
            // Stops the node and recalculation handlers while undo/redo swaps data, so no
            // debounced rebuild runs on data that is half replaced.
            Core.CoreContext.Construction.StackNodes.CollectionChanged -= StackNodes_CollectionChanged;
            Core.CoreContext.StackManager.Calculated -= StackManager_Calculated;
        }


        /// <summary>
        /// Undo,Redoでデータの再ロードがあるとき
        /// </summary>
        private async void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            // Categories are reloaded before the rebuild, so the filter keys match the restored
            // data.
            LoadCategories();
            await CreateListItems();

            // 離したソースを復帰する
            Core.CoreContext.Construction.RpSelectedStackId.PropertyChanged += RpSelectedStackId_PropertyChanged;
            Core.CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
            Core.CoreContext.StackManager.Calculated += StackManager_Calculated;
        }

        #region IDisposable メンバー

        /// <summary>
        /// ReactiveSubscribeの破棄
        /// </summary>
        private CompositeDisposable Disposable { get; } = new CompositeDisposable();

        /// <summary>
        /// 全てのリソースを解放
        /// </summary>
        public void Dispose()
        {
            // マネージリソース（プロパティでnewしたメンバ）を解放する

            if (EvTimerStackNodes != null)
            {
                // Disposing the timer drops any waiting rebuild.
                EvTimerStackNodes.Dispose();
                EvTimerStackNodes = null;
            }

            CorrectionNotifier.Received -= CorrectionNotifier_Received;
            CorrectionNotifier.Dispose();
            CopyBasicUnitPriceAggregateNotifier.Received -= CopyBasicUnitPriceAggregateNotifier_Received;
            CopyBasicUnitPriceAggregateNotifier.Dispose();

            // Handlers are detached only from the rows in the current result; rows from earlier
            // rebuilds are not visited.
            RpFilteredTreeItems.Value.ForEach(treeItem =>
            {
                treeItem.EventBeforeInputUnitPriceReflection -= EventHandlerBeforeInputUnitPriceReflection;
                treeItem.EventAfterInputUnitPriceReflection -= EventHandlerAfterInputUnitPriceReflection;
            });

            // Removes every handler this class attaches to shared notifiers; removing a handler
            // that is not attached has no effect on standard events.
            BasicUnitPriceAggregateNotifierSingleton.Instance.CreateRequested -= BasicUnitPriceAggregate_CreateRequested;
            Core.CoreContext.Construction.RpSelectedStackId.PropertyChanged -= RpSelectedStackId_PropertyChanged;
            Core.CoreContext.Construction.StackNodes.CollectionChanged -= StackNodes_CollectionChanged;
            Core.CoreContext.StackManager.Calculated -= StackManager_Calculated;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
            Core.CoreContext.Construction.UserBasicUnitPriceAggregatesChanged -= OnDynamicMasterDataBasicUnitPriceAggregateCategoriesChanged;

            // Disposes the reactive subscriptions gathered in Disposable.
            Disposable.Dispose();
        }

        #endregion
    }
}
