/*
 * Backs the screen that lists the child rows of one displayed stack node, together with the
 * formula breakdown for that node and several flags driven by the construction's state. The
 * instance is kept alive across navigations. OnNavigatedTo reads the current node from
 * DocumentManager.RowHolder, fills the grid, breadcrumb, formulas and flags, and then attaches
 * handlers to construction, row holder, stack manager and undo/redo events. OnLeavingView detaches
 * those same handlers and empties the grid. It runs on navigating away, when the displayed node
 * changes, and when a row add or remove moves the selection into the listed rows. Site closing
 * correction changes go through an undo transaction, and undo/redo refreshes rebuild the unused
 * registered unit price observer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using NLog;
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
using Privizo.Core.CalculationModels.ConstructionPackage;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.UndoRedo;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Pages.Stack.Common;
using Privizo.Pages.Stack.ClassificationType.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using Privizo.Common.Utility;

namespace Privizo.Pages.Stack.ClassificationTypeForConstructionPackage.ViewModel
{
    /// <summary>
    /// KeepAlive makes the region reuse this instance, so OnNavigatedTo and OnLeavingView run many
    /// times on one object. Each handler attached on arrival must be detached on leaving, or
    /// handlers would accumulate.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = true)]
    class ClassificationTypeForConstructionPackageViewModel : BindableBase, INavigationAware, IDisposable
    {
        /// <summary>
        /// The commands hold no logic of their own; the constructor subscribes each one to a
        /// handler in this class or to an action on the main window.
        /// </summary>
        public ReactiveCommand RcMoveToUpperLevel { get; } = new ReactiveCommand();

        public ReactiveCommand RcSelectTitle { get; } = new ReactiveCommand();

        public ReactiveCommand RcCalculationBasis { get; } = new ReactiveCommand();

        public ReactiveCommand RcExistUnusedRegistrationBasicUnitPriceMessage { get; } = new ReactiveCommand();

        public ReactivePropertySlim<bool> RpIsVisibleViewChangeButton { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpIsVisibleAddStackEditModeButton { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpIsSelectedTitle { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// Holds the display node's ClassificationChildren while the view is active and
        /// EmptyCollection otherwise, so the grid never shows the rows of a node that is no longer
        /// displayed.
        /// </summary>
        public ReactivePropertySlim<IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel>> RpStackNodes { get; } = new ReactivePropertySlim<IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel>>();

        /// <summary>
        /// Owned by DocumentManager.RowHolder rather than by this class. A change to it makes
        /// RpDisplayStackNode_PropertyChanged tear the view down.
        /// </summary>
        public ReadOnlyReactivePropertySlim<BaseStackNodeViewModel> RpDisplayStackNode
            => DocumentManager.RowHolder.RpDisplayStack;

        /// <summary>
        /// With mode None, every assignment raises PropertyChanged, even of the same node, and
        /// subscribing does not replay the value. SelectTitle relies on this to push the selection
        /// again.
        /// </summary>
        public ReactivePropertySlim<BaseStackNodeViewModel> RpSelectedStackNode { get; } = new ReactivePropertySlim<BaseStackNodeViewModel>(mode: ReactivePropertyMode.None);

        private ConstructionEntity Construction => CoreContext.Construction;

        /// <summary>
        /// The filter rejects every item of an empty source, giving a shared, always-empty
        /// placeholder; it is disposed only in Dispose.
        /// </summary>
        private IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel> EmptyCollection { get; } = new ObservableCollection<BaseStackNodeViewModel>().ToFilteredReadOnlyObservableCollection(_ => false);

        public ReactiveCommand RcChangeUnitPriceKind { get; } = new ReactiveCommand();

        /// <summary>
        /// 単価区分の変更が必要かどうかを取得するReactiveProperty
        /// </summary>
        public ReactivePropertySlim<bool> RpIsNeedToUpdateUnitPriceKind { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 未使用登録単価が存在するかを取得するReactiveProperty
        /// </summary>
        public ReactivePropertySlim<bool> RpExistUnusedRegistrationBasicUnitPrice { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 未使用登録単価メッセージボタンを活性化するかを取得するReactiveProperty
        /// </summary>
        public ReactivePropertySlim<bool> RpIsExistUnusedRegistrationBasicUnitPriceEnabled { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Replaced by a new property on each OnNavigatedTo and undo/redo refresh. Its value
        /// reaches RpExistUnusedRegistrationBasicUnitPrice only through the attached
        /// PropertyChanged handler.
        /// </summary>
        public ReactiveProperty<bool> RpExistUnusedRegistrationBasicUnitPriceObserver { get; set; } = new ReactiveProperty<bool>();

        public ReactivePropertySlim<bool> RpIsVisibleSiteClosingCorrectionButton { get; } = new ReactivePropertySlim<bool>();

        public ReactivePropertySlim<bool> RpIsTargetSiteClosingCorrection { get; } = new ReactivePropertySlim<bool>();

        public ReactiveCommand<bool> RcChangeSiteClosingCorrection { get; } = new ReactiveCommand<bool>();

        public ReactivePropertySlim<StackEditMode> RpStackEditMode { get; } = new ReactivePropertySlim<StackEditMode>(StackEditMode.Overwrite);

        /// <summary>
        /// Raised with no content at the end of OnNavigatedTo, after the selected row is settled,
        /// so the view can scroll to that row.
        /// </summary>
        public InteractionRequest<Confirmation> ScrollToSelectedStackNodeRequest { get; private set; } = new InteractionRequest<Confirmation>();

        /// <summary>
        /// Raised in OnNavigatedFrom before any handler is removed, so the view can act on pending
        /// input while the bindings are still live.
        /// </summary>
        public InteractionRequest<Confirmation> FixInputValueRequest { get; private set; } = new InteractionRequest<Confirmation>();

        public ObservableCollection<DisplayFormulaViewModel> DisplayFormulas { get; } = new ObservableCollection<DisplayFormulaViewModel>();

        protected CompositeDisposable Disposable { get; } = new CompositeDisposable();

        public ReactivePropertySlim<BreadcrumbViewModel> RpBreadcrumb { get; } = new ReactivePropertySlim<BreadcrumbViewModel>();

        /// <summary>
        /// One titled group of formula text lines. RefreshDisplayKeisanshiki passes an array, so
        /// Formulas can be enumerated repeatedly.
        /// </summary>
        public class DisplayFormulaViewModel : BindableBase
        {
            public DisplayFormulaViewModel(string name, IEnumerable<string> formulas)
            {
                Name = name;
                Formulas = formulas;
            }

            public string Name { get; }

            public IEnumerable<string> Formulas { get; }
        }

        /// <summary>
        /// Returns early in the designer so that App.PrivizoMainWindow is never touched there. These
        /// command subscriptions last for the instance's lifetime, unlike the event handlers
        /// attached in OnNavigatedTo.
        /// </summary>
        public ClassificationTypeForConstructionPackageViewModel()
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }

            RcChangeUnitPriceKind.Subscribe(App.PrivizoMainWindow.ShowUnitPriceKindSetting);
            RcMoveToUpperLevel.Subscribe(MoveToUpperLevel);
            RcCalculationBasis.Subscribe(On_RcCalculationBasis);
            RcSelectTitle.Subscribe(SelectTitle);
            RcChangeSiteClosingCorrection.Subscribe(this.ChangeSiteClosingCorrection);
            this.RcExistUnusedRegistrationBasicUnitPriceMessage.Subscribe(App.PrivizoMainWindow.SwitchPanelByUnusedRegistrationBasicUnitPrice);
        }

        /// <summary>
        /// Does nothing when no node is displayed. Otherwise DocumentManager supplies both the new
        /// title id and the row to select above the current node.
        /// </summary>
        private void MoveToUpperLevel()
        {
            var vm = this.RpDisplayStackNode.Value;
            if (vm == null)
            {
                return;
            }

            var (titleStackId, selectedStackId) = DocumentManager.GetValidUpperLevelIds(vm.StackId);
            MoveTo(titleStackId, selectedStackId);
        }

        /// <summary>
        /// The clicked crumb becomes the new title. GetValidNewDetailId chooses the row to select
        /// from the target id and the current node id.
        /// </summary>
        private void Breadcrumb_Selected(object sender, BreadcrumbViewModel.BreadcrumbSelectedEventArgs e)
        {
            var vm = this.RpDisplayStackNode.Value;
            if (vm == null)
            {
                return;
            }

            var selectedStackId = DocumentManager.GetValidNewDetailId(e.StackId, vm.StackId);
            MoveTo(e.StackId, selectedStackId);
        }

        /// <summary>
        /// When no selection is given, the title itself is selected.
        /// </summary>
        private void MoveTo(StackIdElement titleStackId, StackIdElement selectedStackId = null)
        {
            DocumentManager.NavigateToStackView(titleStackId, selectedStackId ?? titleStackId);
        }

        /// <summary>
        /// Because RpSelectedStackNode uses mode None, this assignment always runs
        /// RpSelectedStackNode_PropertyChanged. That handler writes the title's id to the
        /// construction and sets RpIsSelectedTitle to true.
        /// </summary>
        private void SelectTitle()
        {
            this.RpSelectedStackNode.Value = this.RpDisplayStackNode.Value;
        }

        /// <summary>
        /// Only tears down; nothing is rebuilt until the next OnNavigatedTo.
        /// </summary>
        private void RpDisplayStackNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnLeavingView();
        }

        /// <summary>
        /// Fires for selection changes made anywhere, including the write in
        /// RpSelectedStackNode_PropertyChanged. A null selection is ignored, and the view's action
        /// runs only if the view has set one.
        /// </summary>
        private void ConstructionRpSelectedStackId_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Construction.RpSelectedStackId.Value is null)
            {
                return;
            }
            this.CtlDataGridItemList_SelectionChangedAction?.Invoke();
            ClassificationTypeViewModel.SetEditEnabled(CtlDataGridItemList_SelectedItems);
        }

        /// <summary>
        /// Mirrors the grid selection into the construction and sets RpIsSelectedTitle by comparing
        /// ids. For example, a displayed node with id 7 and a selected row with id 7 gives true.
        /// </summary>
        private void RpSelectedStackNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.RpSelectedStackNode.Value is null)
            {
                return;
            }
            Construction.RpSelectedStackId.Value = this.RpSelectedStackNode.Value.StackId;
            this.RpIsSelectedTitle.Value = Construction.RpDisplayStackId.Value.Value == Construction.RpSelectedStackId.Value.Value;
            ClassificationTypeViewModel.SetEditEnabled(CtlDataGridItemList_SelectedItems);
        }

        /// <summary>
        /// Assigned by the view; it stays null until then, which is why it is invoked with ?.
        /// </summary>
        public Action CtlDataGridItemList_SelectionChangedAction { get; set; } = null;

        /// <summary>
        /// Viewが渡す、データグリッドで選択されている行（複数選択を含む。全選択で行を加える）
        /// </summary>
        public Func<System.Collections.IList> CtlDataGridItemList_SelectedItems { get; set; }

        /// <summary>
        /// Leaves the view only when the row chosen as the next selection is one of the rows listed
        /// now; other event types and other targets are ignored. For example, removing a row whose
        /// next selection is a sibling in this grid triggers OnLeavingView.
        /// </summary>
        private void RowHolder_StackEvent(object sender, StackEventArgs e)
        {
            switch (e.StackEventType)
            {
                case StackEventType.Added:
                    if (this.RpStackNodes.Value.Any(vm => vm.StackId.Value == e.NextSelection?.StackId.Value))
                    {
                        this.OnLeavingView();
                    }
                    break;
                case StackEventType.Removed:
                    if (this.RpStackNodes.Value.Any(vm => vm.StackId.Value == e.NextSelection?.StackId.Value))
                    {
                        this.OnLeavingView();
                    }
                    break;
            }
        }

        /// <summary>
        /// Every recalculation rebuilds the formula list, so the formulas follow the current
        /// prices.
        /// </summary>
        private void StackManager_Calculated(object sender, StackManager.CalculatedEventArgs e)
        {
            this.RefreshDisplayKeisanshiki();
        }

        private void RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpExistUnusedRegistrationBasicUnitPrice.Value = this.RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
        }

        /// <summary>
        /// Re-reads the three construction flags that a unit price change can alter.
        /// </summary>
        private void Construction_UnitPriceChanged(object sender, EventArgs e)
        {
            this.RpIsVisibleSiteClosingCorrectionButton.Value = Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            this.RpIsNeedToUpdateUnitPriceKind.Value = Construction.IsNeedToUpdateUnitPriceKind.Value;
            this.RpIsExistUnusedRegistrationBasicUnitPriceEnabled.Value = Construction.ExistsUnitPriceKindDB.Value;
        }

        private void IsTargetSiteClosingCorrection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpIsTargetSiteClosingCorrection.Value = Construction.SiteClosingCorrectionState.IsTarget.Value;
        }

        /// <summary>
        /// Detaches the copy handler so that the old observer can no longer write to
        /// RpExistUnusedRegistrationBasicUnitPrice.
        /// </summary>
        private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
        {
            this.RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged -= this.RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
        }

        /// <summary>
        /// Rebuilds the observer over the current RegistrationBasicUnitPrices. The result is true
        /// when any entry's Item2 sequence is empty: Item2 counts {3, 0} give true, {2, 1} give
        /// false, and no entries at all give false. The current value is copied at once because the
        /// handler only sees later changes.
        /// </summary>
        private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            this.Disposable.Remove(this.RpExistUnusedRegistrationBasicUnitPriceObserver);
            this.RpExistUnusedRegistrationBasicUnitPriceObserver = Construction.RegistrationBasicUnitPrices.ObserveEveryValueChanged(_ => Construction.RegistrationBasicUnitPrices.Select(x => x.Item2).Any(x => x.Any() == false)).ToReactiveProperty().AddTo(this.Disposable);

            this.RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged += this.RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;

            this.RpExistUnusedRegistrationBasicUnitPrice.Value = this.RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
        }

        /// <summary>
        /// Clears first, so a display node that is not a branch leaves the list empty. A branch
        /// with an error gets a single entry holding a fixed message and no formulas. A branch
        /// whose stack is not a construction package throws NotSupportedException.
        /// </summary>
        private void RefreshDisplayKeisanshiki()
        {
            this.DisplayFormulas.Clear();
            if (this.RpDisplayStackNode.Value is BranchStackNodeViewModel vm)
            {
                if (vm.RpErrorType.Value == Types.StatusType.EnumStatusType.Error)
                {
                    this.DisplayFormulas.Add(new DisplayFormulaViewModel("エラーがあるため表示できません", Enumerable.Empty<string>()));
                    return;
                }

                var constructionPackage1 = vm.Stack as IConstructionPackageStackCore;
                if (constructionPackage1 == null)
                {
                    throw new NotSupportedException();
                }

                // The master formulas for this package are flattened to (type, text) pairs. They
                // are then combined with the branch's survey unit price and its direct child
                // stacks that are package detail stacks.
                var formulaSet = CoreContext.Construction.DynamicMasterData.ConstructionPackageMasterData.GetConstructionPackageFormulaSet(constructionPackage1);
                (ConstructionPackageFormulaType FormulaType, string DisplayFormula)[] setteiFormulaSet = formulaSet.GetDisplayFormulas().Select(x => (x.FormulaType.Value, x.DisplayFormula.Value)).ToArray();

                var query = vm.RpSurveyUnitPrice.Value;
                var targetStacks = Construction.StackNodes.GetChildStacks(vm.StackId).OfType<IConstructionPackageDetailStack>().ToArray();

                IEnumerable<ConstructionPackageDisplayFormulaSet> displayFormulaSets = DisplayFormulaGenerator.GetDisplayFormulaSets(setteiFormulaSet, query, targetStacks, null);
                this.DisplayFormulas.AddRange(displayFormulaSets.Select(x => new DisplayFormulaViewModel(x.Title, x.Formulas.ToArray())));
            }
        }

        /// <summary>
        /// Linear search for the listed row whose id equals the construction's selected id. It
        /// returns null when none matches, and the caller then falls back to the display node.
        /// </summary>
        private BaseStackNodeViewModel GetSelectedStackNodeViewModel()
        {
            foreach (var item in this.RpStackNodes.Value)
            {
                if (item.StackId.Value == Construction.RpSelectedStackId.Value?.Value)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// The prior IsTarget value is captured before the undo entry is added, so undo restores
        /// the earlier state rather than applying the opposite of flag. For example, false then
        /// flag true: redo sets true and undo sets false. Both directions recalculate and then
        /// notify. The transaction groups them under the SiteClosingCorrection reason together with
        /// the current document view type.
        /// </summary>
        private void ChangeSiteClosingCorrection(bool flag)
        {
            Guid? transactionId = UndoRedo.StartTransactionMode();

            var beforeIsTargetValue = Construction.SiteClosingCorrectionState.IsTarget.Clone().Value;

            UndoRedo.AddUndo(
                redo: () =>
                {
                    CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(flag);
                    using (var notifier = new SiteClosingCorrectionSettingNotifier())
                    {
                        notifier.Notify();
                    }
                },
                undo: () =>
                {
                    CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(beforeIsTargetValue);
                    using (var notifier = new SiteClosingCorrectionSettingNotifier())
                    {
                        notifier.Notify();
                    }
                });

            UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.SiteClosingCorrection, new UndoRedoStackView(Construction.DocumentViewType.DocumentViewType.Value));
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so a repeat call, such as Dispose
        /// after OnNavigatedFrom, leaves the handlers unchanged. The row holder is told about the
        /// leave before the grid is emptied, and the breadcrumb is unhooked before it is disposed.
        /// </summary>
        private void OnLeavingView()
        {
            Construction.UnitPriceChanged -= Construction_UnitPriceChanged;
            this.RpDisplayStackNode.PropertyChanged -= RpDisplayStackNode_PropertyChanged;
            this.RpSelectedStackNode.PropertyChanged -= RpSelectedStackNode_PropertyChanged;
            CoreContext.Construction.RpSelectedStackId.PropertyChanged -= ConstructionRpSelectedStackId_PropertyChanged;

            Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged -= IsTargetSiteClosingCorrection_PropertyChanged;

            DocumentManager.RowHolder.StackEvent -= RowHolder_StackEvent;
            CoreContext.StackManager.Calculated -= this.StackManager_Calculated;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
            this.RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged -= this.RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
            this.Disposable.Remove(this.RpExistUnusedRegistrationBasicUnitPriceObserver);

            DocumentManager.RowHolder.LeavingClassification();
            this.RpStackNodes.Value = this.EmptyCollection;
            if (this.RpBreadcrumb.Value != null)
            {
                this.RpBreadcrumb.Value.Selected -= Breadcrumb_Selected;
                this.RpBreadcrumb.Value.Dispose();
                this.RpBreadcrumb.Value = null;
            }
        }

        /// <summary>
        /// Always true, so every navigation to this region reuses this instance.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            this.FixInputValueRequest.Raise(null);
            OnLeavingView();
            ClassificationTypeViewModel.SetEditEnabled(null, false);
        }

        /// <summary>
        /// RowHolder is refreshed first so that RpDisplayStackNode is current before anything reads
        /// it. The selection is resolved before RpSelectedStackNode_PropertyChanged is attached, so
        /// the initial assignment does not write back to the construction. For that reason
        /// RpIsSelectedTitle is computed directly here.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            DocumentManager.RowHolder.Refresh(TargetViewType.Classification);

            var vm = this.RpDisplayStackNode.Value;
            if (vm != null)
            {
                this.RpStackNodes.Value = vm.ClassificationChildren;
                this.RpBreadcrumb.Value = BreadcrumbViewModel.Create(vm.StackId);
                this.RpBreadcrumb.Value.Selected += Breadcrumb_Selected;
            }
            else
            {
                this.RpStackNodes.Value = this.EmptyCollection;
            }

            RefreshDisplayKeisanshiki();

            RpIsVisibleSiteClosingCorrectionButton.Value = Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            this.RpIsNeedToUpdateUnitPriceKind.Value = Construction.IsNeedToUpdateUnitPriceKind.Value;
            // A listed row matching the construction's selected id wins; otherwise the display
            // node itself, meaning the title, is selected.
            this.RpSelectedStackNode.Value = GetSelectedStackNodeViewModel() ?? this.RpDisplayStackNode.Value;

            this.RpIsSelectedTitle.Value = this.RpDisplayStackNode.Value != null && this.RpSelectedStackNode.Value != null && this.RpDisplayStackNode.Value.StackId.Value == this.RpSelectedStackNode.Value.StackId.Value;

            this.RpIsTargetSiteClosingCorrection.Value = Construction.SiteClosingCorrectionState.IsTarget.Value;

            Construction.UnitPriceChanged += Construction_UnitPriceChanged;
            this.RpDisplayStackNode.PropertyChanged += RpDisplayStackNode_PropertyChanged;
            this.RpSelectedStackNode.PropertyChanged += RpSelectedStackNode_PropertyChanged;
            CoreContext.Construction.RpSelectedStackId.PropertyChanged += ConstructionRpSelectedStackId_PropertyChanged;

            Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged += IsTargetSiteClosingCorrection_PropertyChanged;

            DocumentManager.RowHolder.StackEvent += RowHolder_StackEvent;
            CoreContext.StackManager.Calculated += this.StackManager_Calculated;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;

            // Same condition as in UndoRedo_RefreshRaised, read through App.RpConstructionManager.
            // It is added to Disposable and is disposed on leaving the view or at Dispose.
            this.RpExistUnusedRegistrationBasicUnitPriceObserver = App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices.ObserveEveryValueChanged(_ => App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices.Select(x => x.Item2).Any(x => x.Any() == false)).ToReactiveProperty().AddTo(this.Disposable);

            this.RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged += this.RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;

            this.RpExistUnusedRegistrationBasicUnitPrice.Value = this.RpExistUnusedRegistrationBasicUnitPriceObserver.Value;

            this.RpIsExistUnusedRegistrationBasicUnitPriceEnabled.Value = Construction.ExistsUnitPriceKindDB.Value;
            ClassificationTypeViewModel.SetEditActions(() => CtlDataGridItemList_SelectedItems?.Invoke(), () => RpStackNodes.Value);

            this.ScrollToSelectedStackNodeRequest.Raise(null);
        }

        /// <summary>
        /// The calculation basis button only delegates to DisplayFormulaGenerator.
        /// </summary>
        private void On_RcCalculationBasis()
        {
            DisplayFormulaGenerator.GoAuthorityPage();
        }

        /// <summary>
        /// Runs the leaving steps, disposes the placeholder collection and every observer collected
        /// in Disposable, and then gives both interaction requests new instances.
        /// </summary>
        public void Dispose()
        {
            this.OnLeavingView();

            this.EmptyCollection.Dispose();

            Disposable.Dispose();

            this.ScrollToSelectedStackNodeRequest = new InteractionRequest<Confirmation>();
            this.FixInputValueRequest = new InteractionRequest<Confirmation>();
        }
    }
}
