/*
 * Shows one machine-operation price table and its child tables. When RpContent changes,
 * RpContent_PropertyChanged takes the current screen's node from the ScreenLayerManager, wraps
 * that node and each child in a PriceTableDetailViewModel, and preselects a visible child. The
 * selected child controls the Next button, and the navigation methods pass the selection, a
 * breadcrumb target or a back request to the same manager. Undo/redo and rounding notifications
 * re-raise the sundry expense type on listed items. Dispose detaches the handlers and disposes the
 * items and the owned RoundSettingNotifier.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
    internal class DaikaKikaiMeisaiViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// The handlers below use this value without checking for null, so it must be set before
        /// any of them runs.
        /// </summary>
        public ReactiveProperty<ScreenLayerManager> RpContent { get; } = new ReactiveProperty<ScreenLayerManager>();
        public ReactiveProperty<PriceTableDetailViewModel> RpCurrentNode { get; private set; } = new ReactiveProperty<PriceTableDetailViewModel>();
        public ReactiveProperty<string> RpKijyunNendo { get; } = new ReactiveProperty<string>();
        public ReactiveProperty<System.Collections.ObjectModel.ReadOnlyCollection<PriceTableDetailViewModel>> RpItems { get; } = new ReactiveProperty<System.Collections.ObjectModel.ReadOnlyCollection<PriceTableDetailViewModel>>();
        public ReactiveProperty<PriceTableDetailViewModel> RpSelectedItem { get; } = new ReactiveProperty<PriceTableDetailViewModel>();
        public ReactiveProperty<string> RpStandardString { get; } = new ReactiveProperty<string>();
        public ReactiveProperty<bool> RpIsEnableGoNextButton { get; } = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> RpIsEnableGoBackButton { get; } = new ReactiveProperty<bool>();
        public ReactiveCommand<StackIdElement> RcBreadCrumbs { get; } = new ReactiveCommand<StackIdElement>();
        public ReactiveCommand RcNextView { get; } = new ReactiveCommand();
        public ReactiveCommand RcGoBack { get; } = new ReactiveCommand();
        private RoundSettingNotifier RoundSettingNotifier { get; } = new RoundSettingNotifier();

        /// <summary>
        /// Binds the commands; outside the designer it attaches the content and selection handlers
        /// and the undo/redo and rounding notifications that Dispose releases, and the designer
        /// gets the sample header instead.
        /// </summary>
        public DaikaKikaiMeisaiViewModel()
        {
            RcBreadCrumbs.Subscribe(x => On_GoTo(x));
            RcNextView.Subscribe(_ => On_RcNextView());
            RcGoBack.Subscribe(_ => On_RcGoBack());
            if (DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                SetDesignDummyData();
                return;
            }

            RpContent.PropertyChanged += RpContent_PropertyChanged;
            RpSelectedItem.PropertyChanged += RpSelectedItem_PropertyChanged;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
            RoundSettingNotifier.Received += RoundSettingNotifier_Received;
        }

        private void RpContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a MachineOperationPriceTableSelectionEntity is accepted as the current screen
            // source; anything else, or null, throws.
            var screen = RpContent.Value.CurrentScreen.ScreenSource as MachineOperationPriceTableSelectionEntity;
            if (screen == null) { throw new Exception(); }

            var node = screen.GetNode();
            var oldNode = RpCurrentNode.Value;
            RpCurrentNode.Value = new PriceTableDetailViewModel(node);
            oldNode?.Dispose();
            RpKijyunNendo.Value = RpContent.Value.PriceTableSelectionManager.PriceTableStandard.JapaneseCalendarYear;

            // The children are fetched with the stack id of the node just wrapped, so
            // RpCurrentNode has to be assigned before this call.
            var items = RpContent.Value.PriceTableSelectionManager.GetPriceTableChildrenNodes(RpCurrentNode.Value.PriceTableStackId);
            // Every child is wrapped in a new view model, and the read-only list stops the view
            // from adding or removing entries.
            var oldItems = RpItems.Value;
            RpItems.Value = items.Select(x => new PriceTableDetailViewModel(x)).ToList().AsReadOnly();

            RpStandardString.Value = screen.ResolveStandardName();
            RpIsEnableGoBackButton.Value = RpContent.Value.IsCurrentScreenBackable();

            // When the child list is empty, the selection is cleared.
            if (RpItems.Value != null && RpItems.Value.Count() > 0)
            {
                //変な話だけどもここでEntityにいれてるコードが集約されてしまっている
                RpSelectedItem.Value = RpItems.Value.Where(x => !x.RpIsHidden.Value).FirstOrDefault();
            }
            else
            {
                RpSelectedItem.Value = null;
            }

            if (oldItems != null)
            {
                foreach (var item in oldItems) { item.Dispose(); }
            }
        }

        #region "RoutedCommand"
        public void On_GoTo(object param)
        {
            // A parameter that is not a StackIdElement, null included, makes the call a no-op.
            if (!(param is StackIdElement stackId)) { return; }

            RpContent.Value.GoTo(stackId);
        }
        public void On_RcNextView()
        {
            // With no selection there is nothing to open, so the command returns without
            // navigating.
            if (RpSelectedItem.Value == null) { return; }
            RpContent.Value.GoToNext(RpSelectedItem.Value.PriceTableStackId);
        }
        private void On_RcGoBack()
        {
            RpContent.Value.BackToPrevious();
        }
        #endregion
        private void RpSelectedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This runs on each selection change and keeps the Next button in step with the
            // selected child's type.
            RpIsEnableGoNextButton.Value = GetCanGoNext();
        }
        /// <summary>
        /// Returns true for the nine yardstick, machine operation and construction package types in
        /// their regular, special and original forms. For example, a child of
        /// StackType.OriginalMachineOperation enables Next, while a null selection or any other
        /// type disables it.
        /// </summary>
        private bool GetCanGoNext()
        {
            if (RpSelectedItem.Value == null) { return false; }
            else
            {
                return RpSelectedItem.Value.RpStackType.Value switch
                {
                    StackType.Yardstick => true,
                    StackType.SpecialYardstick => true,
                    StackType.OriginalYardstick => true,
                    StackType.MachineOperation => true,
                    StackType.SpecialMachineOperation => true,
                    StackType.OriginalMachineOperation => true,
                    StackType.ConstructionPackage => true,
                    StackType.OriginalConstructionPackage => true,
                    StackType.SpecialConstructionPackage => true,
                    _ => false,
                };
            }
        }
        private void SetDesignDummyData()
        {
            // Builds a sample machine-operation header flagged as an error, so the title has
            // content without a ScreenLayerManager.
            var curent = new PriceTableDetailViewModel();
            curent.RpStackType.Value = StackType.MachineOperation;
            curent.RpStackIconType.Value = StackIconType.MachineOperation;
            curent.RpName.Value = "機械運転";
            curent.RpHasError.Value = true;
            curent.RpErrorType.Value = Privizo.Function.DaikaHyouSentaku.Model.Types.PriceTableErrorType.Error;
            RpCurrentNode.Value = curent;
        }
        private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            ReloadSundryExpenseProcessType();
        }
        private void RoundSettingNotifier_Received(object sender, EventArgs e)
        {
            ReloadSundryExpenseProcessType();
        }
        private void ReloadSundryExpenseProcessType()
        {
            //雑費丸め処理に関連する要素を更新する
            foreach (var item in RpItems.Value.Where(x => x.IsSundryExpense))
            {
                // ForceNotify re-raises the change even when the value is unchanged, so the view
                // re-reads a processing type that undo/redo or a rounding change may have
                // affected.
                item.RpSundryExpenseProcessType.ForceNotify();
            }
        }
        /// <summary>
        /// Leaving the undo/redo singleton's handler attached would keep this instance reachable
        /// through that event. The item view models are disposed here because this class created
        /// them.
        /// </summary>
        public void Dispose()
        {
            RpContent.PropertyChanged -= RpContent_PropertyChanged;
            RpSelectedItem.PropertyChanged -= RpSelectedItem_PropertyChanged;
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
            RoundSettingNotifier.Received -= RoundSettingNotifier_Received;
            RoundSettingNotifier.Dispose();
            RpCurrentNode.Value?.Dispose();

            if (RpItems.Value != null)
            {
                foreach (var item in RpItems.Value) { item.Dispose(); }
            }
        }
    }
}
