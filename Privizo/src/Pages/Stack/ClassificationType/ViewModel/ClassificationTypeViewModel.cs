/*
 * Drives the classification list of a cost estimate: it shows the children of the level being
 * displayed, keeps the selected row in sync with the construction's selected stack id, and raises
 * view requests to scroll, refocus or commit input. OnNavigatedTo reads the current state, fills
 * the bound properties and only then attaches the event handlers. OnLeavingView detaches them all
 * and empties the list. It runs when the view is left, when it is disposed, and when the displayed
 * node itself changes. Undo/redo notifications detach and reattach the handlers for the site
 * closing adjustment and for the unused unit price check. The adjustment switch and the edit mode
 * are written through shared state: the undo stack and the user settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using Microsoft.Practices.Unity;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Helpers;
using Reactive.Bindings.ObjectExtensions;
using Privizo.Views.Main.ViewModels;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.ConditionLink.Model.Manager;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Properties;
using Privizo.Types;
using static Privizo.Types.CopyType;

namespace Privizo.Pages.Stack.ClassificationType.ViewModel
{
    /// <summary>
    /// 分類タイプ表示用ViewModel
    /// </summary>
    [RegionMemberLifetime(KeepAlive = true)]
    class ClassificationTypeViewModel : BindableBase, INavigationAware, IDisposable
    {
        /// <summary>
        /// 一つ上の階層に移動するボタンをクリックした時に発火するコマンド
        /// </summary>
        public ReactiveCommand RcMoveToUpperLevel { get; } = new ReactiveCommand();

        /// <summary>
        /// 表題であるデータグリッドアイテムがクリックされた時に発火するコマンド
        /// </summary>
        public ReactiveCommand RcSelectTitle { get; } = new ReactiveCommand();

        /// <summary>
        /// 新規スタックを追加する時に発火するコマンド
        /// </summary>
        public ReactiveCommand<CreateStackType> RcAddStack { get; } = new ReactiveCommand<CreateStackType>();

        /// <summary>
        /// 表示タイプ変更ボタンを表示するかどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleViewChangeButton { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// スタック追加ボタンの表示状態を編集モードにする
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleAddStackEditModeButton { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// 現在の階層のスタック情報を表示する
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleDisplayStackNode { get; } = new ReactivePropertySlim<bool>(false, ReactivePropertyMode.None);

        /// <summary>
        /// 現在表示している階層の表題行の背景色に反映するためのプロパティ
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSelectedTitle { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// スタックのコレクションを保持する
        /// </summary>
        public ReactivePropertySlim<IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel>> RpStackNodes { get; } = new ReactivePropertySlim<IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel>>();

        /// <summary>
        /// RpStackNodesが必要とする型の空のコレクション
        /// </summary>
        private IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel> EmptyCollection { get; } = new ObservableCollection<BaseStackNodeViewModel>().ToFilteredReadOnlyObservableCollection(_ => false);

        /// <summary>
        /// 現在のスタック情報表示行
        /// </summary>
        public ReadOnlyReactivePropertySlim<BaseStackNodeViewModel> RpDisplayStackNode => DocumentManager.RowHolder.RpDisplayStack;

        /// <summary>
        /// 選択状態にあるスタック情報
        /// </summary>
        public ReactivePropertySlim<BaseStackNodeViewModel> RpSelectedStackNode { get; } = new ReactivePropertySlim<BaseStackNodeViewModel>(null, ReactivePropertyMode.None);

        /// <summary>
        /// 新規分類追加が可能かどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsAddableClassification { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// 特別単価ターゲット追加が可能かどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsAddableSpecialYardstickButton { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// 単価マスタのボタンを押下した後に発火するコマンド
        /// </summary>
        public ReactiveCommand RcChangeUnitPriceKind { get; } = new ReactiveCommand();

        /// <summary>
        /// 工事に関連付けられている発注心積もり基本単価を使用するかどうかのbool値
        /// </summary>
        public ReactivePropertySlim<bool> RpIsNeedToUpdateUnitPriceKind { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 未使用の単価情報が存在することを知らせるボタンを押下した後に発火するコマンド
        /// </summary>
        public ReactiveCommand RcExistUnusedRegistrationBasicUnitPriceMessage { get; } = new ReactiveCommand();

        /// <summary>
        /// 未使用の単価情報が存在することを知らせるボタンが表に出ているかどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpExistUnusedRegistrationBasicUnitPrice { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 未使用の単価情報に切り替えるボタンを有効化するかどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsExistUnusedRegistrationBasicUnitPriceEnabled { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 他の画面のUndo/Redoを検知して、NotifierChangeのフラグを監視したいための変数
        /// </summary>
        public ReactiveProperty<bool> RpExistUnusedRegistrationBasicUnitPriceObserver { get; set; } = new ReactiveProperty<bool>();

        /// <summary>
        /// 現場閉め調整ボタンが表に出ているかどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleSiteClosingCorrectionButton { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 現場閉め調整が適用されているかどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsTargetSiteClosingCorrection { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 現場閉め調整を変更する時に発火するコマンド
        /// </summary>
        public ReactiveCommand<bool> RcChangeSiteClosingCorrection { get; } = new ReactiveCommand<bool>();

        /// <summary>
        /// スタック編集モード
        /// </summary>
        public ReactivePropertySlim<StackEditMode> RpStackEditMode { get; } = new ReactivePropertySlim<StackEditMode>(StackEditMode.Add);

        /// <summary>
        /// スタック編集モードを変更する時に発火するコマンド
        /// </summary>
        public ReactiveCommand<StackEditMode> RcChangeStackEditMode { get; } = new ReactiveCommand<StackEditMode>();

        /// <summary>
        /// コレクションの中の行がクリック可能になっているかどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHitTestVisibleRow { get; } = new ReactivePropertySlim<bool>(true, ReactivePropertyMode.DistinctUntilChanged);

        /// <summary>
        /// パス表示用UIに対するViewModel
        /// </summary>
        public ReactivePropertySlim<BreadcrumbViewModel> RpBreadcrumb { get; } = new ReactivePropertySlim<BreadcrumbViewModel>();

        /// <summary>
        /// インスタンス破棄用Disposable
        /// </summary>
        protected CompositeDisposable Disposable { get; } = new CompositeDisposable();

        /// <summary>
        /// Controlに直接指定して、SelectionChangedの時に発火させる
        /// </summary>
        public Action CtlDataGridItemList_SelectionChangedAction { get; set; }

        /// <summary>
        /// Viewが渡す、データグリッドで選択されている行（複数選択を含む。全選択で行を加える）
        /// </summary>
        public Func<System.Collections.IList> CtlDataGridItemList_SelectedItems { get; set; }

        /// <summary>
        /// 選択されたスタック行を表示するリクエスト
        /// </summary>
        public InteractionRequest<Confirmation> ScrollToSelectedStackNodeRequest { get; private set; } = new InteractionRequest<Confirmation>();

        /// <summary>
        /// テーマ付きデータグリッドの入力値を確定させるリクエスト
        /// </summary>
        public InteractionRequest<Confirmation> FixInputValueRequest { get; private set; } = new InteractionRequest<Confirmation>();

        /// <summary>
        /// テーマ付きデータグリッドにフォーカスを戻すリクエスト
        /// </summary>
        public InteractionRequest<Confirmation> FocusThemedDataGridRequest { get; private set; } = new InteractionRequest<Confirmation>();

        /// <summary>
        /// 工事取得用プロパティ
        /// </summary>
        private static ConstructionEntity Construction => CoreContext.Construction;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ClassificationTypeViewModel()
        {
            // In the designer the App window and view model are not available, so all command
            // wiring is skipped and the properties keep their initial values.
            if (DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject())) { return; }

            RcChangeUnitPriceKind.Subscribe(App.PrivizoMainWindow.ShowUnitPriceKindSetting);
            RcMoveToUpperLevel.Subscribe(MoveToUpperLevel);
            RcSelectTitle.Subscribe(SelectTitle);
            RcAddStack.Subscribe(AddStack);
            RcChangeSiteClosingCorrection.Subscribe(ChangeSiteClosingCorrection);
            // This replaces the instance created by the property initializer with one that is
            // synchronized two-way with the main window's RpStackEditMode, so writing here also
            // changes the main window's value.
            RpStackEditMode = App.PrivizoMainWindowViewModel.RpStackEditMode.ToReactivePropertySlimAsSynchronized(x => x.Value);
            RcChangeStackEditMode.Subscribe(ChangeStackEditMode);
            RcExistUnusedRegistrationBasicUnitPriceMessage.Subscribe(App.PrivizoMainWindow.SwitchPanelByUnusedRegistrationBasicUnitPrice);
        }

        /// <summary>
        /// 一つ上の階層に移動
        /// </summary>
        private void MoveToUpperLevel()
        {
            // The upper level is computed from the displayed node's id, so nothing happens while
            // no level is shown.
            var displayViewModel = RpDisplayStackNode.Value;
            if (displayViewModel is null) { return; }

            // The call returns a tuple: the level to show as title and the row to select in it.
            var newIds = DocumentManager.GetValidUpperLevelIds(displayViewModel.StackId);
            var newTitleStackId = newIds.currentTitleId;
            var newSelectedStackId = newIds.currentDetailId;

            MoveTo(newTitleStackId, newSelectedStackId);
        }

        /// <summary>
        /// パス表示用の選択時処理
        /// </summary>
        private void Breadcrumb_Selected(object sender, BreadcrumbViewModel.BreadcrumbSelectedEventArgs e)
        {
            var displayViewModel = RpDisplayStackNode.Value;
            if (displayViewModel is null) { return; }

            // The row to select on the new level is derived from both the clicked path id and the
            // level currently shown.
            var newSelectedStackId = DocumentManager.GetValidNewDetailId(e.StackId, displayViewModel.StackId);

            MoveTo(e.StackId, newSelectedStackId);
        }

        /// <summary>
        /// 状況画面に移る
        /// </summary>
        private void MoveTo(StackIdElement titleStackId, StackIdElement selectedStackId = null)
        {
            // A null selection falls back to the title id, so the target level's own title row is
            // selected.
            DocumentManager.NavigateToStackView(titleStackId, selectedStackId ?? titleStackId);
        }

        /// <summary>
        /// タイトル選択時
        /// </summary>
        private void SelectTitle()
        {
            // Assigning the title node raises RpSelectedStackNode_PropertyChanged, which writes
            // its id into the construction and sets the title highlight.
            RpSelectedStackNode.Value = RpDisplayStackNode.Value;
        }

        // ------------------------------------------
        // 以下、RpPropertyChangedの時に使用するメソッド
        // ------------------------------------------
        
        /// <summary>
        /// RpDisplayStackNodeのプロパティ変更時のアクション
        /// </summary>
        private void RpDisplayStackNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change of the displayed node detaches every handler and clears the list; only
            // OnNavigatedTo attaches them again.
            OnLeavingView();
        }

        /// <summary>
        /// 非表示行を選択した時のアクション
        /// </summary>
        private void ConstructionRpSelectedStackId_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null selected id leaves the title flag unchanged.
            if (Construction.RpSelectedStackId.Value is null) { return; }

            CtlDataGridItemList_SelectionChangedAction?.Invoke();
            // The title row is highlighted only when the selected id equals the displayed id, e.g.
            // display 12 and selected 12 gives true, selected 15 gives false.
            RpIsSelectedTitle.Value = Construction.RpDisplayStackId.Value.Value == Construction.RpSelectedStackId.Value.Value;
            SetEditEnabled(CtlDataGridItemList_SelectedItems);
        }

        /// <summary>
        /// 可視行を選択した時のアクション
        /// </summary>
        private void RpSelectedStackNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both values are checked before the write, because a null node has no StackId to
            // copy.
            if (Construction.RpSelectedStackId.Value is null || RpSelectedStackNode.Value is null) { return; }

            // This pushes the row chosen in the grid into the construction, which raises
            // ConstructionRpSelectedStackId_PropertyChanged in turn.
            Construction.RpSelectedStackId.Value = RpSelectedStackNode.Value.StackId;
            RpIsSelectedTitle.Value = Construction.RpDisplayStackId.Value.Value == Construction.RpSelectedStackId.Value.Value;
            SetEditEnabled(CtlDataGridItemList_SelectedItems);
        }

        /// <summary>
        /// Viewに通知する処理
        /// </summary>
        private void RowHolder_StackEvent(object sender, StackEventArgs e)
        {
            switch (e.StackEventType)
            {
                case StackEventType.Added:
                    // The next selection is applied only when it is a row of the current level and
                    // the event does not cancel row selection; then the grid is asked to scroll to
                    // it.
                    if (!e.IsCancelingRowSelection && IsExistsNextSelection(e.NextSelection))
                    {
                        RpSelectedStackNode.Value = e.NextSelection;
                        ScrollToSelectedStackNodeRequest.Raise(null);
                    }
                    break;
                case StackEventType.Removed:
                    // After a removal a surviving row gets the selection and the grid gets focus
                    // back; otherwise, if the next selection is the displayed level itself, the
                    // title row is selected and highlighted.
                    if (!e.IsCancelingRowSelection && IsExistsNextSelection(e.NextSelection))
                    {
                        RpSelectedStackNode.Value = e.NextSelection;
                        FocusThemedDataGridRequest.Raise(null);
                    }
                    else if (IsSelectedDisplayStackNode(e.NextSelection))
                    {
                        RpSelectedStackNode.Value = RpDisplayStackNode.Value;
                        RpIsSelectedTitle.Value = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 行のクリック可能状態を設定
        /// </summary>
        private void RpIsHitTestVisibleRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only StackNodeViewModel rows carry the flag; other node types in the list are
            // skipped. Because of DistinctUntilChanged, setting the same value again does not get
            // here.
            foreach (var viewModel in RpStackNodes.Value.OfType<StackNodeViewModel>())
            {
                viewModel.RpIsHitTestVisible.Value = RpIsHitTestVisibleRow.Value;
            }
        }

        /// <summary>
        /// 未使用の単価情報が残っているかどうかの情報
        /// </summary>
        private void RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The observer is copied into the flag the view binds to; the observer itself is
            // recreated on navigation and on undo/redo refresh.
            RpExistUnusedRegistrationBasicUnitPrice.Value = RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
        }

        /// <summary>
        /// プロパティ変更通知を行うデリゲートが実行されたかどうか
        /// </summary>
        private void Construction_UnitPriceChanged(object sender, EventArgs e)
        {
            // On a unit price change, three flags are read again from the construction: whether
            // there is site closing data, whether the unit price kind must be updated, and whether
            // a unit price kind database exists.
            RpIsVisibleSiteClosingCorrectionButton.Value = Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            RpIsNeedToUpdateUnitPriceKind.Value = Construction.IsNeedToUpdateUnitPriceKind.Value;
            RpIsExistUnusedRegistrationBasicUnitPriceEnabled.Value = Construction.ExistsUnitPriceKindDB.Value;
        }
        
        /// <summary>
        /// 現場閉め調整を行うプロパティが変更された時に行う処理
        /// </summary>
        private void IsTargetSiteClosingCorrection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpIsTargetSiteClosingCorrection.Value = Construction.SiteClosingCorrectionState.IsTarget.Value;
        }

        /// <summary>
        /// Undo/Redoスタックが減算された時に行う処理
        /// </summary>
        private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
        {
            // Both handlers are detached while the undo/redo stack drops references;
            // UndoRedo_RefreshRaised attaches them again.
            Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged -= IsTargetSiteClosingCorrection_PropertyChanged;
            RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged -= RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
        }

        /// <summary>
        /// Undo/Redoスタックが増減算された時に行う処理
        /// </summary>
        private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            // The IsTarget handler is attached again after an undo/redo refresh.
            Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged += IsTargetSiteClosingCorrection_PropertyChanged;

            // This builds a new observer over the construction's registered basic unit prices. Its
            // value is true when any of them has an empty childStackIds list, e.g. prices with {3,
            // 7} and {} give true. The previous observer is removed from Disposable, which disposes
            // it; the new one is added to Disposable so Dispose releases it.
            Disposable.Remove(RpExistUnusedRegistrationBasicUnitPriceObserver);
            RpExistUnusedRegistrationBasicUnitPriceObserver = Construction.RegistrationBasicUnitPrices.ObserveEveryValueChanged(_ => Construction.RegistrationBasicUnitPrices.Select(x => x.Users).Any(x => !x.Any())).ToReactiveProperty().AddTo(Disposable);
            RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged += RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
            // The flag is set at once, because the new observer only raises PropertyChanged on
            // later changes.
            RpExistUnusedRegistrationBasicUnitPrice.Value = RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
        }
        
        /// <summary>
        /// スタックを追加する
        /// </summary>
        private void AddStack(CreateStackType createStackType)
        {
            // A pending cell edit in the grid is committed first, so the value typed in is not
            // lost when the new stack is created.
            FixInputValueRequest.Raise(null);
            EmptyStackCreator.Create(createStackType);
        }

        /// <summary>
        /// 選択されているスタック行のViewModelを取得する
        /// </summary>
        private BaseStackNodeViewModel GetSelectedStackNodeViewModel()
        {
            // Returns the child row whose id matches the construction's selected id, or null when
            // that id is null or not on this level.
            return RpStackNodes.Value.FirstOrDefault(x => x.StackId.Value == Construction.RpSelectedStackId.Value?.Value);
        }

        /// <summary>
        /// 現場閉め調整の切り替え処理
        /// </summary>
        private void ChangeSiteClosingCorrection(bool flag)
        {
            // The undo entry is recorded inside a transaction. The previous IsTarget value is
            // captured before the entry is added, so the second action can restore it.
            var g = UndoRedo.StartTransactionMode();
            var beforeIsTargetValue = Construction.SiteClosingCorrectionState.IsTarget.Clone().Value;

            // The first action applies the requested flag and the second restores the captured
            // one. Both recalculate through the stack manager and then notify listeners of the new
            // setting.
            UndoRedo.AddUndo(
                () =>
                {
                    CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(flag);
                    using (var notifier = new SiteClosingCorrectionSettingNotifier()) { notifier.Notify(); }
                },
                () =>
                {
                    CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(beforeIsTargetValue);
                    using (var notifier = new SiteClosingCorrectionSettingNotifier()) { notifier.Notify(); }
                }
            );

            // The transaction is closed with the site closing reason and with the view it belongs
            // to, the stack view of the current document view type.
            UndoRedo.ExitTransactionMode(g, AddUndoStackReasonType.SiteClosingCorrection, new UndoRedoStackView(Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// スタック編集モードを変更する処理
        /// </summary>
        private void ChangeStackEditMode(StackEditMode stackEditMode)
        {
            // Because of the synchronization set up in the constructor, this also updates the main
            // window's mode. The mode is stored in user settings as its integer value, and Save
            // writes it to disk so the next start reads it back.
            RpStackEditMode.Value = stackEditMode;
            Settings.Default.StackEditMode = (int)stackEditMode;
            Settings.Default.Save();
        }

        /// <summary>
        /// イベントハンドラを削除する
        /// </summary>
        private void OnLeavingView()
        {
            // This can run several times: on a displayed node change, on navigating away and on
            // Dispose. Removing a handler that is not attached does nothing, so repeated calls
            // only clear again.
            Construction.UnitPriceChanged -= Construction_UnitPriceChanged;
            RpDisplayStackNode.PropertyChanged -= RpDisplayStackNode_PropertyChanged;
            RpSelectedStackNode.PropertyChanged -= RpSelectedStackNode_PropertyChanged;
            CoreContext.Construction.RpSelectedStackId.PropertyChanged -= ConstructionRpSelectedStackId_PropertyChanged;
            RpIsHitTestVisibleRow.PropertyChanged -= RpIsHitTestVisibleRow_PropertyChanged;
            DocumentManager.RowHolder.StackEvent -= RowHolder_StackEvent;
            Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged -= IsTargetSiteClosingCorrection_PropertyChanged;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
            RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged -= RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
            Disposable.Remove(RpExistUnusedRegistrationBasicUnitPriceObserver);

            // The row holder is told the classification view is being left before the list is
            // replaced with the empty collection.
            DocumentManager.RowHolder.LeavingClassification();

            RpStackNodes.Value = EmptyCollection;
            RpIsVisibleDisplayStackNode.Value = false;

            // A breadcrumb exists only when a non-root level was shown. It is unhooked, disposed
            // and cleared.
            if (RpBreadcrumb.Value is not null)
            {
                RpBreadcrumb.Value.Selected -= Breadcrumb_Selected;
                RpBreadcrumb.Value.Dispose();
                RpBreadcrumb.Value = null;
            }
        }

        /// <summary>
        /// どんな時でも、リージョン遷移可能
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // The single kept-alive instance is reused for every navigation to this region.
            return true;
        }

        /// <summary>
        /// 画面遷移の終了時に行う処理
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The grid's pending input is committed before the handlers are detached and the list
            // is emptied.
            FixInputValueRequest.Raise(null);
            OnLeavingView();
            SetEditEnabled(null, false);
        }

        /// <summary>
        /// 画面遷移の登録時に行う処理
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The row holder is refreshed for the classification view first, so RpDisplayStackNode
            // below reflects the level being navigated to.
            DocumentManager.RowHolder.Refresh(TargetViewType.Classification);

            var displayStackNode = RpDisplayStackNode.Value;
            if (displayStackNode is not null)
            {
                // The list shows the displayed node's classification children. The add buttons are
                // enabled according to whether the stack manager allows a classification or a
                // special yardstick under this node.
                RpStackNodes.Value = displayStackNode.ClassificationChildren;
                RpIsVisibleViewChangeButton.Value = DocumentManager.IsNavigatableToHierarchicalView(displayStackNode.StackId);
                // The display row and breadcrumb are shown for every level except the root.
                RpIsVisibleDisplayStackNode.Value = displayStackNode.Stack.StackType.Value != StackType.Root;
                RpIsAddableClassification.Value = CoreContext.StackManager.IsAddable(displayStackNode.StackId, StackType.Classification);
                RpIsAddableSpecialYardstickButton.Value = CoreContext.StackManager.IsAddable(displayStackNode.StackId, StackType.SpecialYardstick);

                if (RpIsVisibleDisplayStackNode.Value)
                {
                    RpBreadcrumb.Value = BreadcrumbViewModel.Create(displayStackNode.StackId);
                    RpBreadcrumb.Value.Selected += Breadcrumb_Selected;
                }
            }
            else
            {
                // With no displayed node the list is emptied and switching and adding are turned
                // off; RpIsAddableSpecialYardstickButton keeps its previous value.
                RpStackNodes.Value = EmptyCollection;
                RpIsVisibleViewChangeButton.Value = false;
                RpIsVisibleDisplayStackNode.Value = false;
                RpIsAddableClassification.Value = false;
            }
            RpIsVisibleSiteClosingCorrectionButton.Value = Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            RpIsNeedToUpdateUnitPriceKind.Value = Construction.IsNeedToUpdateUnitPriceKind.Value;
            // The previously selected row is restored when it belongs to this level; otherwise the
            // displayed node, and with it the title, is selected.
            RpSelectedStackNode.Value = GetSelectedStackNodeViewModel() ?? RpDisplayStackNode.Value;
            // The title is highlighted only when both nodes exist and share an id.
            RpIsSelectedTitle.Value = RpDisplayStackNode.Value is not null
                && RpSelectedStackNode.Value is not null
                && RpDisplayStackNode.Value.StackId.Value == RpSelectedStackNode.Value.StackId.Value
                ;
            RpIsTargetSiteClosingCorrection.Value = Construction.SiteClosingCorrectionState.IsTarget.Value;
            
            // Handlers are attached only after the values above are set, so the initial selection
            // does not fire RpSelectedStackNode_PropertyChanged and write back into the
            // construction.
            Construction.UnitPriceChanged += Construction_UnitPriceChanged;
            RpDisplayStackNode.PropertyChanged += RpDisplayStackNode_PropertyChanged;
            RpSelectedStackNode.PropertyChanged += RpSelectedStackNode_PropertyChanged;
            CoreContext.Construction.RpSelectedStackId.PropertyChanged += ConstructionRpSelectedStackId_PropertyChanged;
            RpIsHitTestVisibleRow.PropertyChanged += RpIsHitTestVisibleRow_PropertyChanged;
            DocumentManager.RowHolder.StackEvent += RowHolder_StackEvent;
            Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged += IsTargetSiteClosingCorrection_PropertyChanged;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;

            // The same unused-price check as in UndoRedo_RefreshRaised, read through
            // App.RpConstructionManager's construction. It is added to Disposable and is disposed
            // on leaving the view or at Dispose.
            RpExistUnusedRegistrationBasicUnitPriceObserver = App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices.ObserveEveryValueChanged(_ => App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices.Select(x => x.Users).Any(x => !x.Any())).ToReactiveProperty().AddTo(Disposable);
            RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged += RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
            RpExistUnusedRegistrationBasicUnitPrice.Value = RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
            RpIsExistUnusedRegistrationBasicUnitPriceEnabled.Value = Construction.ExistsUnitPriceKindDB.Value;
            SetEditActions(() => CtlDataGridItemList_SelectedItems?.Invoke(), () => RpStackNodes.Value);
            
            // After all state is set, the view is asked to scroll the selected row into sight.
            ScrollToSelectedStackNodeRequest.Raise(null);
        }

        /// <summary>
        /// Sculdの仕様上、ユーザーが隣の工事を開いたり閉じたりしてdisposeされる事が確実になったので使用
        /// </summary>
        public void Dispose()
        {
            // The handlers are detached and the list emptied before the owned objects are
            // released.
            OnLeavingView();

            EmptyCollection.Dispose();
            Disposable.Dispose();
            // Fresh request objects have no view handlers attached, so the views stop receiving
            // raises from this instance.
            ScrollToSelectedStackNodeRequest = new InteractionRequest<Confirmation>();
            FixInputValueRequest = new InteractionRequest<Confirmation>();
            FocusThemedDataGridRequest = new InteractionRequest<Confirmation>();
        }

        /// <summary>
        /// メインウィンドウの編集メニュー（切り取り・コピー・貼り付け・条件リンク貼り付け・全選択・削除）を、
        /// 表示階層（貼り付け先）と選択行に向ける。画面を離れる時は DocumentManager.OnBeforeNavigate が外す。
        /// </summary>
        internal static void SetEditActions(Func<System.Collections.IList> selectedItems, Func<IEnumerable<BaseStackNodeViewModel>> rows)
        {
            var copyManager = App.RpConstructionManager.Value.CopyManager;
            var stackManager = App.RpConstructionManager.Value.StackManager;
            copyManager.CutAction = () => { copyManager.Cut(SelectedStackIds(selectedItems)); SetEditEnabled(selectedItems); };
            copyManager.CopyAction = () => { copyManager.Copy(SelectedStackIds(selectedItems)); SetEditEnabled(selectedItems); };
            copyManager.PasteAction = () => Paste(false);
            copyManager.ConditionLinkPasteAction = () => Paste(true);
            copyManager.SelectAllAction = () =>
            {
                var items = selectedItems();
                if (items is null) { return; }
                foreach (var row in rows().Where(x => !items.Contains(x)).ToArray()) { items.Add(row); }
            };
            stackManager.RemoveAction = () =>
            {
                var ids = SelectedStackIds(selectedItems);
                if (ids.Length == 0) { return; }
                var (guid, displayId, selectedId) = (UndoRedo.StartTransactionMode(), Construction.RpDisplayStackId.Value, Construction.RpSelectedStackId.Value);
                var conditionLinkManager = new ConditionLinkManager(stackManager);
                foreach (var id in ids)
                {
                    // 削除前の集計（元に戻す時に削除した行の集計をやり直す）
                    UndoRedo.AddUndo(() => { }, () => { stackManager.CalculateLowerAndUpper(id); stackManager.AggregateLower(id); stackManager.EvaluateUpperErrors(id); });
                    stackManager.Remove(id, x => conditionLinkManager.RemoveLink(x.Stack), DocumentRegistrationUtility.RemoveSundryExpenseKindSelection);
                }
                UndoRedo.AddUndo(() => { stackManager.CalculateUpper(displayId); stackManager.EvaluateUpperErrors(displayId); }, () => { });
                UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.Delete, new UndoRedoStackView(Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, displayId, selectedId, Construction.RpDisplayStackId.Value, Construction.RpSelectedStackId.Value));
                SetEditEnabled(selectedItems);
            };
            SetEditEnabled(selectedItems);

            // 表示階層に貼り付ける。条件リンク貼り付けは、コピー元の積算基準の条件リンクをコピー先に引き継ぐ
            void Paste(bool isConditionLink)
            {
                if (!copyManager.CanPaste(Construction.RpDisplayStackId.Value)) { return; }
                var reason = copyManager.CopyType == EnumCopyType.Cut ? AddUndoStackReasonType.CutPaste : AddUndoStackReasonType.CopyPaste;
                var sources = copyManager.StackNodes.SelectMany(WithDescendants).ToArray();
                var (guid, displayId, selectedId) = (UndoRedo.StartTransactionMode(), Construction.RpDisplayStackId.Value, Construction.RpSelectedStackId.Value);
                var pasted = copyManager.Paste(displayId).ToArray();
                if (isConditionLink && reason == AddUndoStackReasonType.CopyPaste) { new ConditionLinkManager(stackManager).PasteConditionLinkStack(sources, pasted.SelectMany(WithDescendants).ToArray()); }
                UndoRedo.ExitTransactionMode(guid, reason, new UndoRedoStackView(Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, displayId, selectedId, Construction.RpDisplayStackId.Value, Construction.RpSelectedStackId.Value));
                SetEditEnabled(selectedItems);
            }
            IEnumerable<StackNodeEntity> WithDescendants(StackNodeEntity node) => new[] { node }.Concat(Construction.StackNodes.GetChildStackNodes(node.Stack.StackId).SelectMany(WithDescendants));
        }

        /// <summary>
        /// メインウィンドウの編集メニューの活性状態を、選択行とコピー状態から設定する（画面を離れる時はすべて非活性）
        /// </summary>
        internal static void SetEditEnabled(Func<System.Collections.IList> selectedItems, bool isActive = true)
        {
            var main = App.PrivizoMainWindowViewModel;
            main.RpCutEnabled.Value = main.RpCopyEnabled.Value = main.RpRemoveEnabled.Value = isActive && SelectedStackIds(selectedItems).Any();
            main.RpPasteEnabled.Value = isActive && Construction.RpDisplayStackId.Value is not null && App.RpConstructionManager.Value.CopyManager.CanPaste(Construction.RpDisplayStackId.Value);
            main.RpConditionLinkPasteEnabled.Value = main.RpPasteEnabled.Value && App.RpConstructionManager.Value.CopyManager.CopyType == EnumCopyType.Copy;
            main.RpSelectAllEnabled.Value = isActive;
        }

        /// <summary>
        /// 選択行のスタックID（表示階層の表題行は除く）
        /// </summary>
        private static StackIdElement[] SelectedStackIds(Func<System.Collections.IList> selectedItems) =>
            (selectedItems?.Invoke()?.OfType<BaseStackNodeViewModel>() ?? Enumerable.Empty<BaseStackNodeViewModel>())
                .Where(x => x.StackId.Value != Construction.RpDisplayStackId.Value?.Value).Select(x => x.StackId).ToArray();

        /// <summary>
        /// 次に移動するスタック情報が存在するかどうか
        /// </summary>
        private bool IsExistsNextSelection(BaseStackNodeViewModel vm) => RpStackNodes.Value.Any(x => x.StackId.Value == vm?.StackId.Value);

        /// <summary>
        /// 現在表示しているスタック行を選択しているかどうか
        /// </summary>
        private bool IsSelectedDisplayStackNode(BaseStackNodeViewModel vm) => RpDisplayStackNode.Value is not null && RpDisplayStackNode.Value.StackId.Value == vm?.StackId.Value;
    }
}
