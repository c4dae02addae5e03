/*
 * Drives a report screen that lists the classification-level children of the currently displayed
 * stack node, which is read from the shared ReportDocumentManager.ReportRowHolder. Each time the
 * screen is navigated to, it refreshes that holder, fills the row list and breadcrumb, restores
 * the selection from Construction.RpSelectedStackId, and only then attaches its change handlers.
 * Moving up a level or picking a breadcrumb asks ReportDocumentManager for valid target ids and
 * navigates there. When the displayed node changes, or on navigating away or disposal,
 * OnLeavingView detaches the handlers and clears the rows and breadcrumb, so the kept-alive
 * instance can be entered again cleanly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;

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
using Privizo.Function.ReportSetting.View;
using Privizo.Pages.ReportStack.Common;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;

namespace Privizo.Pages.ReportStack.ClassificationType.ViewModel {
    /// <summary>
    /// KeepAlive keeps this instance in the region after it is left, so the same object receives
    /// every later OnNavigatedTo/OnNavigatedFrom pair and must rebuild and tear down its state each
    /// time.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = true)]
    internal class ReportStackClassificationTypeViewModel : BindableBase, INavigationAware, IDisposable {
        /*コマンド*/

        public ReactiveCommand RcMoveToUpperLevel { get; }
        public ReactiveCommand RcSelectTitle { get; }

        /*プロパティ*/

        public ReactivePropertySlim<bool> RpIsVisibleDisplayStackNode { get; }
        public ReactivePropertySlim<bool> RpIsSelectedTitle { get; }

        /// <summary>
        /// Swapped between the display node's ClassificationChildren and EmptyCollection, never set
        /// to null in this class.
        /// </summary>
        public ReactivePropertySlim<Reactive.Bindings.Helpers.IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel>> RpStackNodes { get; }

        /// <summary>
        /// Not a stored property: every read goes to the shared row holder, so its value can change
        /// whenever another view navigates.
        /// </summary>
        public ReadOnlyReactivePropertySlim<BaseStackNodeViewModel> RpDisplayStackNode
            => ReportDocumentManager.ReportRowHolder.RpDisplayStack;
        public ReactivePropertySlim<BaseStackNodeViewModel> RpSelectedStackNode { get; }
        /// <summary>
        /// Raised with no content at the end of OnNavigatedTo, after the selection is restored.
        /// </summary>
        public InteractionRequest<Confirmation> ScrollToSelectedStackNodeRequest {
            get;
            private set;
        }

        /// <summary>
        /// Raised in OnNavigatedFrom before the rows are cleared.
        /// </summary>
        public InteractionRequest<Confirmation> FixInputValueRequest {
            get;
            private set;
        }
        public InteractionRequest<Confirmation> FocusThemedDataGridRequest {
            get;
            private set;
        } = new InteractionRequest<Confirmation>();

        public ReactivePropertySlim<BreadcrumbViewModel> RpBreadcrumb { get; }

        /// <summary>
        /// Disposed last in Dispose.
        /// </summary>
        protected CompositeDisposable Disposable { get; }
        private static ConstructionEntity Construction => ReportCoreContext.Construction;
        /// <summary>
        /// Placeholder shown whenever there is nothing to list; disposed in Dispose.
        /// </summary>
        private IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel> EmptyCollection { get; }


        /// <summary>
        /// レポート帳票出力方式 RPプロパティ
        /// </summary>
        public ReactivePropertySlim<StackOutputRange> RpReportOutputType { get; }

        public ReactiveProperty<int> RpStackFixLevel { get; set; }

        /// <summary>
        /// 帳票コピー機能 RCコマンド
        /// </summary>
        public ReactiveCommand RcDocumentCopy { get; }

        /// <summary>
        /// 帳票設定設定 RCコマンド
        /// </summary>
        public ReactiveCommand RcOpenReportSettingWindow { get; }


        /// <summary>
        /// 現場閉じ補正メニュー表示フラグ RPプロパティ
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSiteClosingCorrectionVisibility { get; private set; }

        /// <summary>
        /// 現場閉じ補正メニュー状態取得 RPプロパティ
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSiteClosingCorrectionState { get; private set; }


        /*コンストラクタ*/

        public ReportStackClassificationTypeViewModel() {
            this.RcMoveToUpperLevel = new ReactiveCommand().WithSubscribe(this.MoveToUpperLevel);
            this.RcSelectTitle = new ReactiveCommand().WithSubscribe(this.SelectTitle);
            this.RcDocumentCopy = new ReactiveCommand().WithSubscribe(ReportDocumentManager.DocumentCopy);
            this.RcOpenReportSettingWindow = new ReactiveCommand().WithSubscribe(this.OpenReportSetting);

            this.RpIsVisibleDisplayStackNode = new ReactivePropertySlim<bool>(false);
            this.RpIsSelectedTitle = new ReactivePropertySlim<bool>(false);
            this.EmptyCollection = new ObservableCollection<BaseStackNodeViewModel>().ToFilteredReadOnlyObservableCollection(_ => false);
            this.RpStackNodes = new ReactivePropertySlim<IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel>>(this.EmptyCollection);
            // Mode None: selecting the title again still reaches the handler.
            this.RpSelectedStackNode = new ReactivePropertySlim<BaseStackNodeViewModel>(null, ReactivePropertyMode.None);
            this.RpBreadcrumb = new ReactivePropertySlim<BreadcrumbViewModel>();
            this.ScrollToSelectedStackNodeRequest = new InteractionRequest<Confirmation>();
            this.FixInputValueRequest = new InteractionRequest<Confirmation>();
            this.Disposable = new CompositeDisposable();

            // The output type starts from the report manager's and is written back on each change.
            this.RpReportOutputType = new ReactivePropertySlim<StackOutputRange>(App.ReportManager.ReportDataManager.ReportOutputType);
            this.RpReportOutputType.PropertyChanged += this.RpReportOutputType_PropertyChanged;
            this.RpStackFixLevel = Construction.StackFixLevel.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpIsSiteClosingCorrectionVisibility = new ReactivePropertySlim<bool>(Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value);
            this.RpIsSiteClosingCorrectionState = new ReactivePropertySlim<bool>(Construction.SiteClosingCorrectionState.IsTarget.Value);
        }

        /*メソッド*/

        // 親の分類群階層へ移動
        private void MoveToUpperLevel() {
            // Nothing is displayed, so there is no level to move up from.
            var node = this.RpDisplayStackNode.Value;
            if(node == null) {
                return;
            }

            // The manager supplies both the new title level and the row to select in it.
            var (titleStackId, selectedStackId) = ReportDocumentManager.GetValidUpperLevelIds(node.StackId);

            // When selectedStackId is null, MoveTo selects the title level itself.
            this.MoveTo(titleStackId, selectedStackId);
        }

        // Breadcrumb から階層移動
        private void Breadcrumb_Selected(object sender, BreadcrumbViewModel.BreadcrumbSelectedEventArgs e) {
            // Without a displayed node, the selection to carry over cannot be found, so the
            // breadcrumb click is ignored.
            var node = this.RpDisplayStackNode.Value;
            if(node == null) {
                return;
            }

            // 移動先のStackNodeListから選択行相当の階層を取得
            var stackId = ReportDocumentManager.GetValidNewDetailId(e.StackId, node.StackId);

            // The clicked breadcrumb level becomes the title, and the derived detail id becomes
            // the selected row.
            this.MoveTo(e.StackId, stackId);
        }

        // 指定階層へ移動
        private void MoveTo(StackIdElement titleStackId, StackIdElement selectedStackId = null) {
            // 表示切り替え
            ReportDocumentManager.NavigateToReportStackView(titleStackId, selectedStackId ?? titleStackId, null);
        }

        private void SelectTitle() {
            // Once the handler is attached, this also writes the shared selected id and sets
            // RpIsSelectedTitle.
            this.RpSelectedStackNode.Value = this.RpDisplayStackNode.Value;
        }

        /// <summary>
        /// Any change of the displayed node means another level or view took over, so this screen
        /// tears itself down. It is rebuilt on the next OnNavigatedTo.
        /// </summary>
        private void RpDisplayStackNode_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            this.OnLeavingView();
        }

        private void RpSelectedStackNode_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // A null selection leaves the shared selected id untouched.
            if(this.RpSelectedStackNode.Value == null) {
                return;
            }
            Construction.RpSelectedStackId.Value = this.RpSelectedStackNode.Value.StackId;

            // Compares the Guids of the shared display and selected ids. It is true exactly when
            // the title row is the selected one.
            this.RpIsSelectedTitle.Value = (Construction.RpDisplayStackId.Value.Value == Construction.RpSelectedStackId.Value.Value);
        }

        /// <summary>
        /// レポート帳票出力方式 RpReportOutputType.ValueChange ハンドラ
        /// </summary>
         private void RpReportOutputType_PropertyChanged(object sender, PropertyChangedEventArgs e) {
             // リポートの出力タイプを設定ファイルに保存して次回起動時も同設定になるようにする
             App.ReportManager.ReportDataManager.ReportOutputType = RpReportOutputType.Value;
        }

        /// <summary>
        /// 帳票設定設定ウィンドウを開く
        /// </summary>
        private void OpenReportSetting() {
            // Owned by the main window and kept out of the taskbar, so it stays above the main
            // window.
            ReportSettingView settingWindowView = new ReportSettingView(ReportSettingViewType.Construction) {
                ShowInTaskbar = false,
                Owner = App.PrivizoMainWindow,
            };
            // ShowDialog blocks until the settings window is closed.
            var result = settingWindowView.ShowDialog();
       }

        /*privateメソッド*/

        /// <summary>
        /// <para>private メソッド</para>
        /// <para>選択している分類群又は工種の ViewModel を返却する</para>
        /// </summary>
        /// <returns>選択している分類群又は工種の ViewModel </returns>
        private BaseStackNodeViewModel GetSelectedStackNodeViewModel() {
            // Linear scan in which the first row whose Guid matches wins.
            foreach (var viewModel in this.RpStackNodes.Value) {
                Guid viewModelStackId = viewModel.StackId.Value;
                // With no selection this is null, so the Guid comparison below is always false and
                // the method returns null.
                Guid? selectedStackId = Construction.RpSelectedStackId.Value?.Value;

                if (viewModelStackId == selectedStackId) {
                    return viewModel;
                }
            }
            return null;
        }

        // View 遷移前のハンドラ解除処理
        private void OnLeavingView() {
            // Detaching first makes repeated calls harmless. Removing a handler that is not
            // attached is a no-op, and a display change during teardown cannot re-enter this
            // method.
            this.RpDisplayStackNode.PropertyChanged -= this.RpDisplayStackNode_PropertyChanged;
            this.RpSelectedStackNode.PropertyChanged -= this.RpSelectedStackNode_PropertyChanged;

            ReportDocumentManager.ReportRowHolder.LeavingClassification();

            this.RpStackNodes.Value = this.EmptyCollection;
            this.RpIsVisibleDisplayStackNode.Value = false;

            // A breadcrumb exists only if a non-root node was displayed on the last entry.
            if(this.RpBreadcrumb.Value != null) {
                this.RpBreadcrumb.Value.Selected -= this.Breadcrumb_Selected;
                this.RpBreadcrumb.Value.Dispose();
                this.RpBreadcrumb.Value = null;
            }
        }

        /// <summary>
        /// Always reuse this one instance rather than creating a new view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) {
            return true;
        }
        public void OnNavigatedFrom(NavigationContext navigationContext) {
            // The view is asked to commit pending input while the rows are still bound, before
            // OnLeavingView swaps in EmptyCollection.
            this.FixInputValueRequest.Raise(null);
            this.OnLeavingView();
        }
        public void OnNavigatedTo(NavigationContext navigationContext) {
            // Refreshing first makes RpDisplayStackNode reflect the classification view before it
            // is read below.
            ReportDocumentManager.ReportRowHolder.Refresh(ReportStackTargetViewType.ReportClassification);

            var displayStackNode = this.RpDisplayStackNode.Value;

            if(displayStackNode != null) {
                this.RpStackNodes.Value = displayStackNode.ClassificationChildren;
                // The title row and breadcrumb appear only below the root. A Root display node
                // lists its children with no title and no breadcrumb.
                this.RpIsVisibleDisplayStackNode.Value = (displayStackNode.Stack.StackType.Value != StackType.Root);

                if(this.RpIsVisibleDisplayStackNode.Value) {
                    this.RpBreadcrumb.Value = BreadcrumbViewModel.Create(displayStackNode.StackId);
                    this.RpBreadcrumb.Value.Selected += this.Breadcrumb_Selected;
                }
            } else {
                this.RpStackNodes.Value = this.EmptyCollection;
                this.RpIsVisibleDisplayStackNode.Value = false;
            }

            // If the stored selected id matches none of the children, for example because it
            // points at the title node, the title itself becomes selected.
            this.RpSelectedStackNode.Value = this.GetSelectedStackNodeViewModel() ?? this.RpDisplayStackNode.Value;
            // Null-safe form of the check in RpSelectedStackNode_PropertyChanged, which runs
            // before the handlers are attached.
            this.RpIsSelectedTitle.Value = (this.RpDisplayStackNode.Value != null && this.RpSelectedStackNode.Value != null && this.RpDisplayStackNode.Value.StackId.Value == this.RpSelectedStackNode.Value.StackId.Value);

            // View 遷移後のハンドラ設定
            this.RpDisplayStackNode.PropertyChanged += this.RpDisplayStackNode_PropertyChanged;
            // Attached only after the initial assignment above, so restoring the selection does
            // not write back to Construction.RpSelectedStackId.
            this.RpSelectedStackNode.PropertyChanged += this.RpSelectedStackNode_PropertyChanged;

            // The view can scroll only now that RpStackNodes and RpSelectedStackNode are set.
            this.ScrollToSelectedStackNodeRequest.Raise(null);
        }

        public void Dispose() {
            this.OnLeavingView();
            // EmptyCollection is disposed only after OnLeavingView has assigned it to
            // RpStackNodes.
            this.EmptyCollection.Dispose();
            this.Disposable.Dispose();

            // New instances have no handlers, so later Raise calls on these requests reach no
            // view.
            this.ScrollToSelectedStackNodeRequest = new InteractionRequest<Confirmation>();
            this.FixInputValueRequest = new InteractionRequest<Confirmation>();
            this.FocusThemedDataGridRequest = new InteractionRequest<Confirmation>();
        }
    }
}
