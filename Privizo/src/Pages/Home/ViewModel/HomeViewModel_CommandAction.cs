/*
 * Wires the home screen's commands once and reacts to changes in the open estimate through
 * handlers that are attached on navigation and detached by OnLeavingView. Selection flows both
 * ways. Picking a row writes the selected and displayed stack ids into the shared construction
 * entity. A change of that id from elsewhere re-selects the matching row through SelectRow. A
 * site-closing correction toggle is recorded as one undo step. The flag for unused registered
 * basic unit prices is recomputed from a fresh observer whenever undo/redo raises a refresh.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.ObjectExtensions;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.UndoRedo;
using Privizo.Function.Common.ViewModel;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Privizo.Pages.Home.ViewModel {
	partial class HomeViewModel {
		public ReactiveCommand RcChangeUnitPriceKind { get; } = new ReactiveCommand();
		public ReactivePropertySlim<bool> RpIsNeedToUpdateUnitPriceKind { get; } = new ReactivePropertySlim<bool>(false);
		public ReactiveCommand RcExistUnusedRegistrationBasicUnitPriceMessage { get; } = new ReactiveCommand();
		public ReactivePropertySlim<bool> RpExistUnusedRegistrationBasicUnitPrice { get; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> RpIsExistUnusedRegistrationBasicUnitPriceEnabled { get; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// Replaced on every navigation and every undo/redo refresh, which is why it has a setter;
        /// its value is forwarded into RpExistUnusedRegistrationBasicUnitPrice, whose instance
        /// never changes.
        /// </summary>
        public ReactiveProperty<bool> RpExistUnusedRegistrationBasicUnitPriceObserver { get; set; } = new ReactiveProperty<bool>(false);
        public ReactivePropertySlim<bool> RpIsVisibleSiteClosingCorrectionButton { get; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> RpIsTargetSiteClosingCorrection { get; } = new ReactivePropertySlim<bool>(false);
        public ReactiveCommand<bool> RcChangeSiteClosingCorrection { get; } = new ReactiveCommand<bool>();

		/// <summary>
		/// Returns early in the designer so nothing subscribes to App.PrivizoMainWindow there; these
		/// subscriptions are made once per instance, and the instance is kept alive across
		/// navigations.
		/// </summary>
		public HomeViewModel() {
			if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
				return;

			//単価年度設定のコマンドを流し込む
			RcChangeUnitPriceKind.Subscribe(
				App.PrivizoMainWindow.ShowUnitPriceKindSetting
			);
			// The bool carried by the command is the requested target state, passed straight to
			// ChangeSiteClosingCorrection.
			RcChangeSiteClosingCorrection.Subscribe(ChangeSiteClosingCorrection);

			BasicInformationPopupCommand.Subscribe(GetPopupInformation);

			RcExistUnusedRegistrationBasicUnitPriceMessage.Subscribe(
				App.PrivizoMainWindow.SwitchPanelByUnusedRegistrationBasicUnitPrice
			);
		}

		/// <summary>
		/// 選択行が変更された場合に現場計算書の選択行を更新
		/// </summary>
		private void RpSelectedStackNode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			// Nothing to sync when the selection is cleared, as OnLeavingView does.
			if (RpSelectedStackNode.Value is null)
				return;

			//経費明細の場合は自分ではなく親のIDを設定する。
			if (Construction.RpSelectedStackId.Value?.Value != RpSelectedStackNode.Value.StackId.Value) {
				// The enclosing id check stops a loop: RpSelectedStackId_PropertyChanged calls
				// SelectRow, which sets this node again, and this time the ids match so nothing is
				// written. An expense item points both ids at the root instead of at itself.
				if (RpSelectedStackNode.Value.RpStackType.Value == StackType.ExpenseItem) {
					Construction.RpSelectedStackId.Value = Construction.StackNodes.RootStackId;
					Construction.RpDisplayStackId.Value = Construction.StackNodes.RootStackId;
				}
				else {
					Construction.RpSelectedStackId.Value = RpSelectedStackNode.Value.StackId;
					// The display id is the node itself for the root and its parent otherwise; see
					// GeDisplayItemId.
					Construction.RpDisplayStackId.Value = this.GeDisplayItemId(RpSelectedStackNode.Value);
				}
			}
		}

        /// <summary>
        /// After rows are added or removed, moves the selection to the NextSelection row looked up
        /// in the hierarchical view, which in turn runs the selection sync handler; a null lookup
        /// result leaves the selection unchanged. Only an addition asks the view to scroll, and
        /// other event types are ignored.
        /// </summary>
        private void RowHolder_StackEvent(object sender, StackEventArgs e) {
            switch(e.StackEventType) {
                case StackEventType.Added: {
                        var row = RpRootStackNode.Value?.GetDecsendantRow(TargetViewType.Hierarchical, e.NextSelection?.StackId);
                        if (row != null) {
                             this.RpSelectedStackNode.Value = row;
                             this.ScrollToSelectedStackNodeRequest.Raise(null);
                        }
                    }
                    break;
                case StackEventType.Removed: {
                        var row = this.RpRootStackNode.Value?.GetDecsendantRow(TargetViewType.Hierarchical, e.NextSelection?.StackId);
                        if (row != null) {
                             this.RpSelectedStackNode.Value = row;
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// 単価が変更された場合、画面を更新する
        /// </summary>
        private void Construction_UnitPriceChanged(object sender, EventArgs e) {
            // Re-reads the bound flags after a unit price change; IsTarget is not read here
            // because IsTargetSiteClosingCorrection_PropertyChanged tracks it.
            this.RpIsVisibleSiteClosingCorrectionButton.Value = Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            this.RpIsNeedToUpdateUnitPriceKind.Value = Construction.IsNeedToUpdateUnitPriceKind.Value;
            this.RpIsExistUnusedRegistrationBasicUnitPriceEnabled.Value = Construction.ExistsUnitPriceKindDB.Value;
        }

        /// <summary>
        /// 現場閉鎮修正パートナー計算書オブジェルトの変更を捕らえて当画面の計算書オブジェクトと連動させる
        /// </summary>
        private void IsTargetSiteClosingCorrection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Mirrors the entity's IsTarget into the bound property, so changes made through the
            // entity, such as by undo or redo, reach the toggle.
            this.RpIsTargetSiteClosingCorrection.Value = this.Construction.SiteClosingCorrectionState.IsTarget.Value;
        }

        private void RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
             RpExistUnusedRegistrationBasicUnitPrice.Value = RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
        }

        /// <summary>
        /// A root node yields its own id and any other node yields its parent's, so selecting a
        /// child sets the display id to the parent.
        /// </summary>
        private StackIdElement GeDisplayItemId(BaseStackNodeViewModel value) {
            return value is RootStackNodeViewModel ? value.StackId : value.ParentStackId;
        }

        public void RpSelectedStackId_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            this.SelectRow();
        }

        /// <summary>
        /// Looks the id up with TargetViewType.Home, unlike the hierarchical lookup in
        /// RowHolder_StackEvent, and does nothing before the root row exists. The node it sets
        /// triggers the sync handler, which finds matching ids and writes nothing back.
        /// </summary>
        private void SelectRow() {
            if (this.RpRootStackNode.Value == null) {
                return;
            }
            this.RpSelectedStackNode.Value = this.RpRootStackNode.Value.GetDecsendantRow(TargetViewType.Home, this.Construction.RpSelectedStackId.Value);
        }

        /// <summary>
        /// The first delegate applies flag and the second restores the value captured beforehand.
        /// Each recalculates through StackManager and then notifies listeners through a notifier
        /// disposed right away. The transaction wrapper groups them into a single undo entry tagged
        /// SiteClosingCorrection, with a view record that names the current document view type and
        /// the Stack view.
        /// </summary>
        private void ChangeSiteClosingCorrection(bool flag) {
            // 変更を細分化
            var before = UndoRedo.StartTransactionMode();

            // Captured before AddUndo so the undo delegate restores the state that held before
            // this change; for example, switching from true to false makes undo restore true.
            bool beforeIsTargetValue = this.Construction.SiteClosingCorrectionState.IsTarget.Clone().Value;

            UndoRedo.AddUndo(
                () => {
                    CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(flag);
                    using (var notifier = new SiteClosingCorrectionSettingNotifier()) {
                        notifier.Notify();
                    }
                }
                ,
                () => {
                    CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(beforeIsTargetValue);
                    using (var notifier = new SiteClosingCorrectionSettingNotifier()) {
                        notifier.Notify();
                    }
                }
            );

            // アンドゥスタックの追加
            // 変更をまとめて1つのアンドゥスタックにする
            UndoRedo.ExitTransactionMode(
                before,
                AddUndoStackReasonType.SiteClosingCorrection,
                new UndoRedoStackView(
                    this.Construction.DocumentViewType.DocumentViewType.Value,
                    DocumentViewType.Stack,
                    null,
                    null,
                    null,
                    null
                )
            );
        }

        /// <summary>
        /// Runs on each BasicInformationPopupCommand and reads the construction afresh every time,
        /// so the popup shows current values without any subscription. Each year, month and
        /// revision triple is turned into text through DisplayYears.
        /// </summary>
        private void GetPopupInformation() {
            this.RpConstructionType.Value = GetConstructionType();
            this.RpBusinessClassificationType.Value = Construction.BusinessClassificationType.Value;
            this.RpLicenseDistrictName.Value = Construction.LicenseDistrictCode.LicenseDistrictName.Value;
            this.RpOrdererName.Value = Construction.OrdererCode.OrdererName.Value;
            this.RpUnitPriceDistrictName.Value = Construction.UnitPriceDistrictCode.UnitPriceDistrictName.Value;

            var unitPriceKindYear = new YearMonthRevisionListItemViewModel(
                Construction.UnitPriceYear.UnitPriceKindYear.Value,
                Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                Construction.UnitPriceYear.UnitPriceKindRevision.Value
            );
            var priceTableBaseBusinessYear = new YearMonthRevisionListItemViewModel(
                Construction.UnitPriceKind.SelectedPriceTableStandard.PriceTableStandardYear.Value,
                Construction.UnitPriceKind.SelectedPriceTableStandard.PriceTableStandardMonth.Value,
                Construction.UnitPriceKind.SelectedPriceTableStandard.PriceTableStandardRevision.Value
            );
            var machineLossBaseBusinessYear = new YearMonthRevisionListItemViewModel(
                Construction.UnitPriceKind.MachineLoss.MachineLossYear.Value,
                Construction.UnitPriceKind.MachineLoss.MachineLossMonth.Value,
                Construction.UnitPriceKind.MachineLoss.MachineLossRevision.Value
            );

            this.RpUnitPriceYear.Value = unitPriceKindYear.DisplayYears;
            this.RpPriceTableBaseBusinessYear.Value = priceTableBaseBusinessYear.DisplayYears;
            // 単価年度の値を流用する
            this.RpBasicUnitPriceBaseBusinessYear.Value = unitPriceKindYear.DisplayYears;
            this.RpMachineLossBaseBusinessYear.Value = machineLossBaseBusinessYear.DisplayYears;

            string GetConstructionType() {
                if (Construction.ConstructionType.Value == ConstructionType.Outsource) {
                    if (Construction.Expense.ExpenseTargetAreas.Count < 2)
                        return "単独";
                    return "合算";
                }
                else if (Construction.ConstructionType.Value == ConstructionType.Merger)
                    return "合併";
                return "";
            }
        }

        /// <summary>
        /// Detaches the forwarding handler from the current observer so it stops driving the flag;
        /// UndoRedo_RefreshRaised attaches the handler to a replacement observer.
        /// </summary>
        private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e) {
             this.RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged -= RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
        }            

        private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e) {
             this.Disposable.Remove(this.RpExistUnusedRegistrationBasicUnitPriceObserver);
             // The lambda is true when any registration's Item2 sequence is empty, meaning a
             // registered basic unit price that no item uses; for example, entries with 3 and 0
             // users give true. The previous observer is removed from Disposable, which disposes
             // it; the new one is added to Disposable so it is released with the view model.
             this.RpExistUnusedRegistrationBasicUnitPriceObserver = this.Construction.RegistrationBasicUnitPrices.ObserveEveryValueChanged(_ => this.Construction.RegistrationBasicUnitPrices.Select(x => x.Item2).Any(x => !x.Any())).ToReactiveProperty().AddTo(Disposable);
               this.RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged += RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
               // Seeds the flag at once, because the handler attached above only sees later
               // changes.
               this.RpExistUnusedRegistrationBasicUnitPrice.Value = this.RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
        }

		#region Methods for stand-alone task

		/// <summary>
		/// Removes every subscription made in OnNavigatedTo so the kept-alive instance stops
		/// reacting while another view is shown; removing a handler that was never attached does
		/// nothing. The selection is cleared after its handler is detached, and SelectRow chooses a
		/// row again on return.
		/// </summary>
		private void OnLeavingView() {
			Construction.UnitPriceChanged -= Construction_UnitPriceChanged;
			Construction.RpSelectedStackId.PropertyChanged -= RpSelectedStackId_PropertyChanged;
			Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged -= IsTargetSiteClosingCorrection_PropertyChanged;
			DocumentManager.RowHolder.StackEvent -= RowHolder_StackEvent;
			RpSelectedStackNode.PropertyChanged -= RpSelectedStackNode_PropertyChanged;
			RpSelectedStackNode.Value = null;
			UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
			UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
			this.RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged -= RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
		}

		#endregion Methods for stand-alone task
	}
}
