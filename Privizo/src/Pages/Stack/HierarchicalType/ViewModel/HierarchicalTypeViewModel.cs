/*
 * Drives the hierarchical tree of estimate rows: it exposes the tree held by the shared row
 * holder, keeps the selected row in step with the construction's selected and display stack IDs,
 * and follows the row holder's add and remove events. Because the instance is kept alive in its
 * region, all event subscriptions are made in OnNavigatedTo and removed in OnLeavingView, which
 * both navigation away and Dispose call. Undo/redo notifications detach handlers from the
 * construction's objects and then attach them again, and the site-closing correction toggle is
 * recorded as one undoable transaction. The flags for unit price kind, unused registered prices
 * and site-closing correction are re-read from the construction whenever its unit prices change.
 */
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.ObjectExtensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Privizo.Common;
using Privizo.Core;
using Privizo.Model;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Properties;
using Privizo.Types;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Entities;

namespace Privizo.Pages.Stack.HierarchicalType.ViewModel
{
    /// <summary>
    /// Prism keeps this instance after navigation away and reuses it on return, so setup belongs in
    /// OnNavigatedTo rather than in a one-time path.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = true)]
    class HierarchicalTypeViewModel : BindableBase, INavigationAware, IDisposable
    {
        #region パブリック プロパティ

        /// <summary>
        /// The tree is owned by the document's row holder and is shared, not built here; it is
        /// rebuilt for this view by RowHolder.Refresh in OnNavigatedTo.
        /// </summary>
        public ReadOnlyReactivePropertySlim<RootStackNodeViewModel> RpRootStackNode => DocumentManager.RowHolder.RpHierarchicalRoot;

        /// <summary>
        /// 現在選択されている明細ノードを保持するプロパティ
        /// </summary>
        public ReactivePropertySlim<BaseStackNodeViewModel> RpSelectedStackNode { get; }

        /// <summary>
        /// ビュー切替ボタンの表示可否
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleViewChangeButton { get; } = new();

        /// <summary>
        /// 追加編集モード切替ボタンの表示可否
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleAddStackEditModeButton { get; } = new(true);

        /// <summary>
        /// 分類追加可否
        /// </summary>
        public ReactivePropertySlim<bool> RpIsAddableClassification { get; } = new();

        /// <summary>
        /// 特殊歩掛ボタンの追加可否
        /// </summary>
        public ReactivePropertySlim<bool> RpIsAddableSpecialYardstickButton { get; } = new();

        /// <summary>
        /// 単価種別の変更
        /// </summary>
        public ReactiveCommand RcChangeUnitPriceKind { get; }

        /// <summary>
        /// Set only from the construction, both on navigation and on every unit price change.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsNeedToUpdateUnitPriceKind { get; } = new();

        /// <summary>
        /// 登録単価の未使用データがあるかどうかのメッセージ
        /// </summary>
        public ReactiveCommand RcExistUnusedRegistrationBasicUnitPriceMessage { get; }

        /// <summary>
        /// 登録単価の未使用データがあるかどうか
        /// </summary>
        public ReactiveProperty<bool> RpExistUnusedRegistrationBasicUnitPrice { get; set; }

        /// <summary>
        /// 登録単価の未使用データ削除ボタンの活性非活性
        /// </summary>
        public ReactivePropertySlim<bool> RpIsExistUnusedRegistrationBasicUnitPriceEnabled { get; } = new();

        /// <summary>
        /// 未使用データがあるかどうか監視用
        /// </summary>
        public ReactiveProperty<bool> RpExistUnusedRegistrationBasicUnitPriceObserver { get; set; }


        /// <summary>
        /// 現場閉所補正ボタンの表示可否
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleSiteClosingCorrectionButton { get; } = new();

        /// <summary>
        /// 現場閉所補正の対象かどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsTargetSiteClosingCorrection { get; } = new();

        /// <summary>
        /// The bool is the requested target state of the site-closing correction, passed on to
        /// ChangeSiteClosingCorrection.
        /// </summary>
        public ReactiveCommand<bool> RcChangeSiteClosingCorrection { get; }

        public ReactivePropertySlim<StackEditMode> RpStackEditMode { get; }

        public ReactiveCommand<StackEditMode> RcChangeStackEditMode { get; }

        /// <summary>
        /// True from BeforeRemove until Removed, and while this view is being left.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsCancelItemSelecting { get; }

        public ReactivePropertySlim<bool> RpIsModifyKeyPressing { get; }

        /// <summary>
        /// App-wide drag flag shared with other views, not owned by this instance.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsDragging => App.RpIsDragging;

        /// <summary>
        /// 行選択可否
        /// </summary>
        public ReadOnlyReactivePropertySlim<bool> RpIsHitTestVisibleRow { get; }

        public ReactiveCommand<CreateStackType> RcAddStack { get; }

        public InteractionRequest<Confirmation> ScrollToSelectedStackNodeRequest { get; private set; } = new InteractionRequest<Confirmation>();

        public InteractionRequest<Confirmation> FixInputValueRequest { get; private set; } = new InteractionRequest<Confirmation>();

        protected CompositeDisposable Disposable { get; } = new CompositeDisposable();

        #endregion


        #region プライベート プロパティ

        /// <summary>
        /// Resolved again on every access, so after the construction manager switches constructions
        /// this always reaches the current one.
        /// </summary>
        static ConstructionEntity Construction => App.RpConstructionManager.Value.Construction;

        #endregion


        #region コンストラクタ

        /// <summary>
        /// The view builds this in code, so the commands and properties are made here once; the
        /// event subscriptions that follow the construction are made in OnNavigatedTo.
        /// </summary>
        public HierarchicalTypeViewModel()
        {
            RpSelectedStackNode = new ReactivePropertySlim<BaseStackNodeViewModel>();
            RpIsCancelItemSelecting = new ReactivePropertySlim<bool>(false);
            RpIsModifyKeyPressing = new ReactivePropertySlim<bool>(false);
            // Rows take clicks while neither Shift nor Ctrl is held (the view sets the flag on
            // every key, DocumentManager.ResetIsHitTestVisibleRow clears it).
            RpIsHitTestVisibleRow = RpIsModifyKeyPressing.Select(x => !x).ToReadOnlyReactivePropertySlim(true);
            RpIsHitTestVisibleRow.PropertyChanged += RpIsHitTestVisibleRow_PropertyChanged;
            RpExistUnusedRegistrationBasicUnitPrice = new ReactiveProperty<bool>();
            RpExistUnusedRegistrationBasicUnitPriceObserver = new ReactiveProperty<bool>();
            // Two-way with the main window's mode, which the other views read.
            RpStackEditMode = App.PrivizoMainWindowViewModel.RpStackEditMode.ToReactivePropertySlimAsSynchronized(x => x.Value);

            RcChangeUnitPriceKind = new ReactiveCommand().WithSubscribe(() => App.PrivizoMainWindow.ShowUnitPriceKindSetting());
            RcExistUnusedRegistrationBasicUnitPriceMessage = new ReactiveCommand().WithSubscribe(() => App.PrivizoMainWindow.SwitchPanelByUnusedRegistrationBasicUnitPrice());
            RcChangeSiteClosingCorrection = new ReactiveCommand<bool>().WithSubscribe(ChangeSiteClosingCorrection);
            RcChangeStackEditMode = new ReactiveCommand<StackEditMode>().WithSubscribe(ChangeStackEditMode);
            RcAddStack = new ReactiveCommand<CreateStackType>().WithSubscribe(AddStack);
        }

        #endregion


        #region イベントハンドラ

        private void RpSelectedStackNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null selection leaves the construction's stored IDs untouched, so the last real
            // selection survives.
            if (RpSelectedStackNode.Value == null)
            {
                return;
            }

            // The display ID is the selected row's parent, or the row itself when it has no
            // parent; for a top-level row A both IDs become A.
            var parentId = Construction.StackNodes.GetParentStackId(RpSelectedStackNode.Value.StackId) ?? RpSelectedStackNode.Value.StackId;
            Construction.RpSelectedStackId.Value = RpSelectedStackNode.Value.StackId;
            Construction.RpDisplayStackId.Value = parentId;
            RpIsAddableClassification.Value = CoreContext.StackManager.IsAddable(parentId, StackType.Classification);
        }

        private void RowHolder_StackEvent(object sender, StackEventArgs e)
        {
            switch (e.StackEventType)
            {
                case StackEventType.Added:

                    // 行選択をキャンセルする場合は画面に反映しない
                    if (e.IsCancelingRowSelection)
                    {
                        break;
                    }

                    // The row to select is looked up by the event's next-selection ID; when that
                    // ID is null or not found in the tree, the current selection is kept.
                    BaseStackNodeViewModel node1 = RpRootStackNode.Value?.GetDecsendantRow(TargetViewType.Hierarchical, e.NextSelection?.StackId);
                    if (node1 is not null)
                    {
                        RpSelectedStackNode.Value = node1;
                        // Only additions scroll the tree; removals just move the selection.
                        ScrollToSelectedStackNodeRequest.Raise(null);
                    }
                    break;
                case StackEventType.BeforeRemove:
                    // Blocks item selection while rows are being removed, so the view's selection
                    // changes during removal are not taken as user choices.
                    RpIsCancelItemSelecting.Value = true;
                    break;
                case StackEventType.Removed:
                    // Reset before the cancel check, so the block is lifted even when the event
                    // also cancels row selection.
                    RpIsCancelItemSelecting.Value = false;

                    if (e.IsCancelingRowSelection)
                    {
                        break;
                    }

                    BaseStackNodeViewModel node2 = RpRootStackNode.Value?.GetDecsendantRow(TargetViewType.Hierarchical, e.NextSelection?.StackId);
                    if (node2 is not null)
                    {
                        RpSelectedStackNode.Value = node2;
                    }
                    break;
                default:
                    break;
            }
        }

        private void RpIsHitTestVisibleRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (RpRootStackNode.Value == null)
            {
                return;
            }
            // Pushes the flag down the whole tree; only StackNodeViewModel rows receive it, but
            // every node type is walked so that rows below other node types are reached too.
            RecursiveChangeIsHitTestVisible(RpRootStackNode.Value);
            
            
            void RecursiveChangeIsHitTestVisible(BaseStackNodeViewModel vm)
            {
                if (vm is StackNodeViewModel model)
                {
                    model.RpIsHitTestVisible.Value = RpIsHitTestVisibleRow.Value;
                }

                foreach (var element in vm.HierarchicalChildren)
                {
                    RecursiveChangeIsHitTestVisible(element);
                }
            }
        }

        private void RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copies the observer's result into the bound property, so the binding keeps its
            // instance even when the observer is recreated after undo/redo.
            RpExistUnusedRegistrationBasicUnitPrice.Value = RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
        }
        #endregion


        #region プライベート メソッド

        private void ChangeStackEditMode(StackEditMode stackEditMode)
        {
            RpStackEditMode.Value = stackEditMode;
            // Stored as an int in user settings and saved at once, so the mode is kept for the
            // next session.
            Settings.Default.StackEditMode = (int)stackEditMode;
            Settings.Default.Save();
        }


        /// <summary>
        /// UnitPriceModel の 単価変更イベントに対してのイベントハンドラです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Construction_UnitPriceChanged(object sender, EventArgs e)
        {
            // Re-reads all three flags from the construction, since a unit price change can alter
            // any of them.
            RpIsVisibleSiteClosingCorrectionButton.Value = Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            RpIsNeedToUpdateUnitPriceKind.Value = Construction.IsNeedToUpdateUnitPriceKind.Value;
            RpIsExistUnusedRegistrationBasicUnitPriceEnabled.Value = Construction.ExistsUnitPriceKindDB.Value;
        }

        private void IsTargetSiteClosingCorrection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpIsTargetSiteClosingCorrection.Value = Construction.SiteClosingCorrectionState.IsTarget.Value;
        }

        private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
        {
            // Detaches from the objects of the construction current before undo/redo runs;
            // UndoRedo_RefreshRaised attaches to whatever construction is current afterwards.
            Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged -= IsTargetSiteClosingCorrection_PropertyChanged;
            RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged -= RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
            Disposable.Remove(RpExistUnusedRegistrationBasicUnitPriceObserver);
        }

        private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            // Attaches to the construction as it stands after undo/redo; the Construction property
            // resolves it again here.
            Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged += IsTargetSiteClosingCorrection_PropertyChanged;
            RpIsTargetSiteClosingCorrection.Value = Construction.SiteClosingCorrectionState.IsTarget.Value;

            // Same check as in OnNavigatedTo: true when any registered basic unit price has an
            // empty second item, for example entries (p1, [a]) and (p2, []) give true.
            RpExistUnusedRegistrationBasicUnitPriceObserver = Construction.RegistrationBasicUnitPrices
                .ObserveEveryValueChanged(_ => 
                    Construction.RegistrationBasicUnitPrices
                        .Select(x => x.Item2)
                        .Any(x => !x.Any()))
                .ToReactiveProperty()
                .AddTo(Disposable);

            RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged += RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
            // Syncs the bound value at once instead of waiting for the next change.
            RpExistUnusedRegistrationBasicUnitPrice.Value = RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
        }

        /// <summary>
        /// Restores the tree selection from the construction's stored selected ID, falling back to
        /// the deepest ancestor that still exists in the tree, and writes the result back to the
        /// construction.
        /// </summary>
        private BaseStackNodeViewModel GetSelectedStackNodeViewModel()
        {
            if (RpRootStackNode.Value == null)
            {
                return null;
            }

            var currentId = Construction.RpSelectedStackId.Value;
            var hierarchyList = new List<Guid>();
            // Builds the chain from the selected ID up to the top: with C under A under R, the
            // list is [C, A, R].
            AddParentIds(currentId, hierarchyList);

            // An empty list means no ID could be collected, so nothing is selected.
            if (!hierarchyList.Any())
            {
                return null;
            }

            // The walk starts at the root, so the root's own ID must be in the chain or the result
            // is null.
            var node = Traverse(RpRootStackNode.Value);
            if (node is null)
            {
                return null;
            }

            // Writes back the node actually found, so a stale selected ID is replaced by the
            // surviving ancestor.
            var parentId = Construction.StackNodes.GetParentStackId(node.StackId) ?? node.StackId;
            Construction.RpSelectedStackId.Value = node.StackId;
            Construction.RpDisplayStackId.Value = parentId;
            return node;

            #region functions

            void AddParentIds(StackIdElement source, List<Guid> list)
            {
                list.Add(source.Value);
                var parent = Construction.StackNodes.GetParentStackId(source);
                if (parent is not null)
                {
                    AddParentIds(parent, list);
                }
            }

            BaseStackNodeViewModel Traverse(BaseStackNodeViewModel source)
            {
                // Descends only through nodes on the chain: for [C, A, R] it goes R to A to C and
                // returns C; if C is no longer in the tree, A has no matching child and A is
                // returned.
                if (hierarchyList.Contains(source.StackId.Value))
                {
                    foreach (var child in source.HierarchicalChildren)
                    {
                        var ret = Traverse(child);
                        if (ret is not null)
                        {
                            return ret;
                        }
                    }
                    return source;
                }
                return null;
            }
            #endregion
        }

        private void ChangeSiteClosingCorrection(bool flag)
        {
            // Everything up to ExitTransactionMode forms one undo step, labelled there with the
            // SiteClosingCorrection reason.
            var transactionNumber = Core.UndoRedo.UndoRedo.StartTransactionMode();

            // The previous state is captured before any change so the undo action can restore it.
            var beforeIsTargetValue = Construction.SiteClosingCorrectionState.IsTarget.Clone().Value;

            // The first action applies the requested flag and the second restores the captured
            // value; both recalculate and then send the setting notification.
            UndoRedo.AddUndo(
                new RecordableAction(() =>
                {
                    CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(flag);
                    using (var notifier = new SiteClosingCorrectionSettingNotifier())
                    {
                        notifier.Notify();
                    }
                }),
                new RecordableAction(() =>
                {
                    CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(beforeIsTargetValue);
                    using (var notifier = new SiteClosingCorrectionSettingNotifier())
                    {
                        notifier.Notify();
                    }
                }),
                AddUndoStackReasonType.None
            );

            // The stack view records which document view and sub-view were active when the step
            // was recorded.
            UndoRedo.ExitTransactionMode(transactionNumber,
                AddUndoStackReasonType.SiteClosingCorrection,
                new UndoRedoStackView(Construction.DocumentViewType.DocumentViewType.Value,
                                      DocumentViewType.Stack));
        }

        private void OnLeavingView()
        {
            Construction.UnitPriceChanged -= Construction_UnitPriceChanged;
            DocumentManager.RowHolder.StackEvent -= RowHolder_StackEvent;
            // Detached before the selection is cleared, so clearing it does not reach the
            // construction and the stored selection can be restored on return.
            RpSelectedStackNode.PropertyChanged -= RpSelectedStackNode_PropertyChanged;
            RpSelectedStackNode.Value = null;
            Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged -= IsTargetSiteClosingCorrection_PropertyChanged;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
            RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged -= RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
            Disposable.Remove(RpExistUnusedRegistrationBasicUnitPriceObserver);
        }

        private void AddStack(CreateStackType createStackType)
        {
            // Raised before the row is created, so the view can settle the value being typed
            // first.
            FixInputValueRequest.Raise(null);
            Privizo.Common.EmptyStackCreator.Create(createStackType);
        }

        #endregion

        #region INavigationAware実装

        /// <summary>
        /// ナビゲーションが可能かどうか示す値を返します。
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Any navigation to this region reuses the kept-alive instance.
            return true;
        }

        /// <summary>
        /// Regionから離れるタイミングの前で呼ばれます。
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Selection is blocked first, so row changes while the view goes away are not taken as
            // selection; OnNavigatedTo lifts it again.
            RpIsCancelItemSelecting.Value = true;
            // Raised before the handlers are detached in OnLeavingView.
            FixInputValueRequest.Raise(null);
            OnLeavingView();
        }

        /// <summary>
        /// Regionにこのビューが表示される時呼ばれます。
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Flags are read directly here because the UnitPriceChanged handler is attached only
            // below and missed changes made while the view was away.
            RpIsVisibleSiteClosingCorrectionButton.Value = Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            RpIsNeedToUpdateUnitPriceKind.Value = Construction.IsNeedToUpdateUnitPriceKind.Value;
            RpIsCancelItemSelecting.Value = false;
            RpIsTargetSiteClosingCorrection.Value = Construction.SiteClosingCorrectionState.IsTarget.Value;

            Construction.UnitPriceChanged += Construction_UnitPriceChanged;
            // The tree must be rebuilt before the selection is looked up, since
            // GetSelectedStackNodeViewModel walks it.
            DocumentManager.RowHolder.Refresh(TargetViewType.Hierarchical);
            // Assigned before the change handler is attached; the lookup has already written the
            // IDs to the construction.
            RpSelectedStackNode.Value = GetSelectedStackNodeViewModel();
            // A classification is added under the displayed row, as on the classification page.
            RpIsAddableClassification.Value = Construction.RpDisplayStackId.Value is not null && CoreContext.StackManager.IsAddable(Construction.RpDisplayStackId.Value, StackType.Classification);
            RpSelectedStackNode.PropertyChanged += RpSelectedStackNode_PropertyChanged;
            DocumentManager.RowHolder.StackEvent += RowHolder_StackEvent;
            Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged += IsTargetSiteClosingCorrection_PropertyChanged;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;

            // Recreated on every visit and re-evaluated whenever its computed value changes, so
            // deleting or using registered prices updates the flag.
            RpExistUnusedRegistrationBasicUnitPriceObserver = App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices
                .ObserveEveryValueChanged(_ =>
                    App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices
                        .Select(x => x.Item2)
                        .Any(x => !x.Any()))
                .ToReactiveProperty()
                .AddTo(Disposable);

            RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged += RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
            RpExistUnusedRegistrationBasicUnitPrice.Value = RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
            RpIsExistUnusedRegistrationBasicUnitPriceEnabled.Value = Construction.ExistsUnitPriceKindDB.Value;

            // Raised last, after the selection has been restored.
            ScrollToSelectedStackNodeRequest.Raise(null);
        }

        #endregion


        #region ディスポーザブル処理 Dispose(), Dispose(bool disposing)

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches every handler first, as on navigation away.
                OnLeavingView();
                RpIsHitTestVisibleRow.Dispose();
                RpExistUnusedRegistrationBasicUnitPrice.Dispose();
                Disposable.Dispose();
                // The requests are replaced with new instances, so handlers attached to the old
                // ones receive no more raises from this instance.
                ScrollToSelectedStackNodeRequest = new InteractionRequest<Confirmation>();
                FixInputValueRequest = new InteractionRequest<Confirmation>();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
