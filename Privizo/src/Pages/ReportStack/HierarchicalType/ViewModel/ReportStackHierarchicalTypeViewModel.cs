/*
 * Holds the view state for the hierarchical report page. It reads the row tree from the shared
 * report row holder and keeps the selected row in step with the construction's selected and
 * display stack IDs. On entry it refreshes the rows and finds the row for the stored selected ID
 * by walking from that stack up to the top and back down through the created rows. It then
 * subscribes to selection changes and asks the view to scroll. On leaving it asks the view to
 * commit input, then detaches and clears the selection. The instance is kept alive across visits,
 * so this attach and detach pairing must stay balanced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Windows;
using Prism.Commands;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Reactive.Subjects;
using System.Reactive;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using Prism.Services.Dialogs;
using Prism.Interactivity.InteractionRequest;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Pages.ReportStack.Common;
using Privizo.Core.Elements;
using Privizo.Function.ReportSetting.View;
using Privizo.Types;
using System.ComponentModel;

namespace Privizo.Pages.ReportStack.HierarchicalType.ViewModel
{
    /// <summary>
    /// KeepAlive keeps this instance in the region after navigation away, and IsNavigationTarget
    /// always returns true, so one view model serves every visit; any handler attached in
    /// OnNavigatedTo has to be removed in OnNavigatedFrom or it would be attached twice.
    /// </summary>
    [RegionMemberLifetime(KeepAlive =true)]
    internal class ReportStackHierarchicalTypeViewModel : BindableBase, INavigationAware, IDisposable
    { 
        #region プロパティ

        #region 行先頭フィールド

        /// <summary>
        /// ルート行
        /// </summary>
        public ReadOnlyReactivePropertySlim<RootStackNodeViewModel> RpRootStackNode
        {
            // The root is not owned here; the report row holder gives it a value when Refresh is
            // called for the hierarchical view.
            get => Privizo.Common.ReportDocumentManager.ReportRowHolder.RpHierarchicalRoot;
        }

        /// <summary>
        /// 選択行
        /// </summary>
        public ReactivePropertySlim<BaseStackNodeViewModel> RpSelectedStackNode { get; } = new();

        /// <summary>
        /// 選択の変更中
        /// </summary>
        public ReactivePropertySlim<bool> RpIsCancelItemSelecting { get; } = new(false);

        public InteractionRequest<Confirmation> ScrollToSelectedStackNodeRequest { get; private set; }

        public InteractionRequest<Confirmation> FixInputValueRequest { get; private set; }

        /// <summary>
        /// 破棄時通知クラス
        /// </summary>
        protected CompositeDisposable Disposable { get; } = new CompositeDisposable();

        #endregion

        #region 作用領域

        /// <summary>
        /// Read again from the report construction manager on every access, so it always reflects
        /// the current construction; the null-forgiving uses below assume one is loaded.
        /// </summary>
        private static Privizo.Core.Entities.Construction.ConstructionEntity? Construction => App.RpReportConstructionManager.Value.Construction;

        #endregion

        /// <summary>
        /// 出力形態
        /// </summary>
        public ReactivePropertySlim<Privizo.Types.StackOutputRange> RpReportOutputType { get; } = new(StackOutputRange.All);

        /// <summary>
        /// 固定階層数
        /// </summary>
        public ReactiveProperty<int> RpStackFixLevel { get; set; }

        public ReactiveCommand RcDocumentCopy { get; }

        public ReactiveCommand RcOpenReportSettingWindow { get; }

        public ReactivePropertySlim<bool> RpIsSiteClosingCorrectionVisibility { get; private set; }
        public ReactivePropertySlim<bool> RpIsSiteClosingCorrectionState { get; private set; }

        #endregion


        #region メソッド

        public ReportStackHierarchicalTypeViewModel()
        {
            ScrollToSelectedStackNodeRequest = new();
            FixInputValueRequest = new();
            RpStackFixLevel = Construction!.StackFixLevel.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(Disposable);
            RcDocumentCopy = new ReactiveCommand().WithSubscribe(Privizo.Common.ReportDocumentManager.DocumentCopy);
            RcOpenReportSettingWindow = new ReactiveCommand().WithSubscribe(OpenReportSetting);
            RpIsSiteClosingCorrectionVisibility = new();
            RpIsSiteClosingCorrectionState = new();

            Initialize();
            // Attached once Initialize has copied the manager's value in.
            RpReportOutputType.PropertyChanged += RpReportOutputType_PropertyChanged;
            App.RpReportConstructionManager.Value.Reflected += Construction_Reflected;
        }

        private void Initialize()
        {
            // Copies the output type and the site closing correction flags from application state;
            // Construction_Reflected runs this again so they follow a newly reflected
            // construction.
            this.RpReportOutputType.Value = App.ReportManager!.ReportDataManager.ReportOutputType;
            this.RpIsSiteClosingCorrectionVisibility.Value = Construction!.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            this.RpIsSiteClosingCorrectionState.Value = Construction.SiteClosingCorrectionState.IsTarget.Value;
        }

        private void RpReportOutputType_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            App.ReportManager!.ReportDataManager.ReportOutputType = this.RpReportOutputType.Value;
        }

        private void OpenReportSetting()
        {
            var vm = new ReportSettingView(ReportSettingViewType.Construction)
            {
                ShowInTaskbar = false,
                Owner = App.PrivizoMainWindow,
            };

            vm.ShowDialog();
        }

        public void Construction_Reflected(object? sender, EventArgs e)
        {
            Initialize();
        }

        /// <summary>
        /// 表示スタックのカレント行の設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RpSelectedStackNode_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Setting the selection to null, as OnLeavingView does, returns here and leaves the
            // construction's selected and display IDs as they were.
            if (RpSelectedStackNode.Value == null) return;

            // The display ID is the parent of the selected stack, or the selected stack itself
            // when it has no parent; for example, selecting C under B stores C as selected and B
            // as displayed.
            var parent = Construction!.StackNodes.GetParentStackId(RpSelectedStackNode.Value.StackId) ?? RpSelectedStackNode.Value.StackId;

            Construction.RpSelectedStackId.Value = RpSelectedStackNode.Value.StackId;
            Construction.RpDisplayStackId.Value = parent;
        }

        /// <summary>
        /// 選択しているスタックIDから、行を探す
        /// </summary>
        /// <returns></returns>
        private BaseStackNodeViewModel? GetSelectedStackNodeViewModel()
        {
            if (RpRootStackNode.Value == null) return null;

            var target = Construction!.RpSelectedStackId.Value;

            #region 対象頂点までの階層ID一一覧

            var hierarchyList = new List<Guid>();
            // Fills the list from the stored selected stack up to the top; for C under B under A
            // the list becomes C, B, A.
            GetHierarchyList(target, hierarchyList);

            #endregion
            if (!hierarchyList.Any()) return null;

            #region 対象探索

            // Descends from the root through rows whose IDs are in the list and returns the
            // deepest one reached, which is an ancestor when the target's row has not been created
            // yet.
            var selected = GetViewModel(RpRootStackNode.Value, ref hierarchyList);
            if (selected == null) return null;

            // Writes the IDs back for the row actually found, so the construction never points at
            // a stack that has no visible row.
            var parent = Construction.StackNodes.GetParentStackId(selected.StackId) ?? selected.StackId;
            Construction.RpSelectedStackId.Value = selected.StackId;
            Construction.RpDisplayStackId.Value = parent;

            #endregion

            return selected;
        }

        private void OnLeavingView()
        {
            // The handler is removed before the value is cleared, so later changes made while the
            // page is away do not reach the construction.
            RpSelectedStackNode.PropertyChanged -= RpSelectedStackNode_PropertyChanged;
            RpSelectedStackNode.Value = null;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Raised first so the view can commit any pending input while the selection still
            // exists; only then is the selection dropped.
            RpIsCancelItemSelecting.Value = true;
            FixInputValueRequest.Raise(null);
            OnLeavingView();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            RpIsCancelItemSelecting.Value = false;
            // Rows are rebuilt before the lookup so that the search runs over the current tree,
            // and the found row is assigned before the handler is attached so the assignment does
            // not trigger the handler.
            Privizo.Common.ReportDocumentManager.ReportRowHolder.Refresh(ReportStackTargetViewType.ReportHierarchical);
            RpSelectedStackNode.Value = GetSelectedStackNodeViewModel();
            RpSelectedStackNode.PropertyChanged += RpSelectedStackNode_PropertyChanged;
            // Raised last, once the selection is set, so the view can scroll to that row.
            ScrollToSelectedStackNodeRequest.Raise(null);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnLeavingView();
                Disposable.Dispose();
                ScrollToSelectedStackNodeRequest = new();
                FixInputValueRequest = new();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        /// <summary>
        /// 指定されたスタックIDから最上位までの階層ID一覧を取得する
        /// </summary>
        /// <param name="source"></param>
        /// <param name="list"></param>
        internal static void GetHierarchyList(StackIdElement source, List<Guid> list)
        {
            // Recurses through GetParentStackId until it returns null, so the last entry added is
            // the topmost stack.
            list.Add(source.Value);
            var parent = Construction!.StackNodes.GetParentStackId(source);
            if (parent != null)
            {
                GetHierarchyList(parent, list);
            }
        }

        /// <summary>
        /// 階層ID一覧に沿って、対象の行を探す
        /// </summary>
        /// <param name="source"></param>
        /// <param name="hierarchyList"></param>
        /// <returns></returns>
        private static BaseStackNodeViewModel? GetViewModel(BaseStackNodeViewModel source, ref List<Guid> hierarchyList)
        {
            // A row whose ID is not in the list ends that branch with null; for the list C, B, A
            // the walk passes through A and B and returns C, or returns B if none of B's children
            // is C.
            if (hierarchyList.Contains(source.StackId.Value))
            {
                foreach (var c in source.HierarchicalChildren)
                {
                    var row = GetViewModel(c, ref hierarchyList);
                    if (row != null)
                    {
                        return row;
                    }
                }

                // None of the children led further, so this row is the deepest match.
                return source;
            }
            return null;
        }
    }
}
