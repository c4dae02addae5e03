/*
 * Shows one labour-rate price table and its child tables. When RpContent changes,
 * RpContent_PropertyChanged reads the current screen's node from the ScreenLayerManager, wraps
 * that node and each child in a PriceTableDetailViewModel, and preselects a visible child. The
 * selection decides whether Next is enabled, and the navigation methods pass the selected child, a
 * breadcrumb target or a back request to the same manager. Undo/redo and rounding notifications
 * re-raise the sundry expense type on the listed items. Dispose detaches the handlers and disposes
 * the items and the owned RoundSettingNotifier.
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
    internal class DaikaBugakariMeisaiViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Every handler below dereferences this value without a null check, so it must hold a
        /// manager before any of them runs.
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
        public DaikaBugakariMeisaiViewModel()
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
            // The current screen source must be a YardstickPriceTableSelectionEntity; any other
            // type, or a null source, throws here.
            var screen = RpContent.Value.CurrentScreen.ScreenSource as YardstickPriceTableSelectionEntity;
            if (screen == null) { throw new Exception(); }

            var node = screen.GetNode();
            var oldNode = RpCurrentNode.Value;
            RpCurrentNode.Value = new PriceTableDetailViewModel(node);
            oldNode?.Dispose();
            RpKijyunNendo.Value = RpContent.Value.PriceTableSelectionManager.PriceTableStandard.JapaneseCalendarYear;

            // The children are looked up through a new StackIdElement built from the current
            // node's id value, so RpCurrentNode must be assigned first.
            var items = RpContent.Value.PriceTableSelectionManager.GetPriceTableChildrenNodes(new StackIdElement(RpCurrentNode.Value.PriceTableStackId.Value));
            // Each child gets its own new view model, and the list is exposed read-only, so the
            // view cannot add or remove entries.
            var oldItems = RpItems.Value;
            RpItems.Value = items.Select(x => new PriceTableDetailViewModel(x)).ToList().AsReadOnly();
            if (oldItems != null)
            {
                foreach (var oldItem in oldItems) { oldItem.Dispose(); }
            }
            RpStandardString.Value = screen.ResolveStandardName();
            RpIsEnableGoBackButton.Value = RpContent.Value.IsCurrentScreenBackable();

            // An empty child list clears the selection.
            if (RpItems.Value != null && RpItems.Value.Count() > 0)
            {
                //変な話だけどもここでEntityにいれてるコードが集約されてしまっている
                RpSelectedItem.Value = RpItems.Value.Where(x => !x.RpIsHidden.Value).FirstOrDefault();
            }
            else
            {
                RpSelectedItem.Value = null;
            }
        }
        public void On_GoTo(object param)
        {
            // Breadcrumb parameters that are not a StackIdElement, including null, are ignored.
            if (!(param is StackIdElement stackId)) { return; }

            RpContent.Value.GoTo(stackId);
        }
        public void On_RcNextView()
        {
            // With nothing selected the command does nothing.
            if (RpSelectedItem.Value == null) { return; }
            RpContent.Value.GoToNext(RpSelectedItem.Value.PriceTableStackId);
        }
        private void On_RcGoBack()
        {
            RpContent.Value.BackToPrevious();
        }
        private void RpSelectedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This is recomputed on every selection change, so the Next button follows the type of
            // the selected child.
            RpIsEnableGoNextButton.Value = GetCanGoNext();

        }
        /// <summary>
        /// Only the nine yardstick, machine operation and construction package types (regular,
        /// special and original) can be opened. For example, a child of StackType.SpecialYardstick
        /// gives true, while a null selection or any other stack type gives false.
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
            // Builds a sample yardstick header flagged as an error, so the title area has content
            // without a ScreenLayerManager.
            var curent = new PriceTableDetailViewModel();
            curent.RpStackType.Value = StackType.Yardstick;
            curent.RpStackIconType.Value = StackIconType.Yardstick;
            curent.RpName.Value = "歩掛";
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
                // ForceNotify raises the change even when the value is the same, so bindings
                // re-read a processing type that undo/redo or a rounding change may have altered.
                item.RpSundryExpenseProcessType.ForceNotify();
            }
        }
        /// <summary>
        /// The undo/redo singleton's event would otherwise keep this view model reachable. The
        /// items are disposed here because RpContent_PropertyChanged created them.
        /// </summary>
        public void Dispose()
        {
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
            RoundSettingNotifier.Received -= RoundSettingNotifier_Received;
            RoundSettingNotifier.Dispose();
            RpContent.PropertyChanged -= RpContent_PropertyChanged;
            RpSelectedItem.PropertyChanged -= RpSelectedItem_PropertyChanged;
            if (RpItems.Value != null)
            {
                foreach (var item in RpItems.Value) { item.Dispose(); }
            }
            RpCurrentNode.Value?.Dispose();
        }
    }
}
