/*
 * Owns the row tree used by the report pages and publishes it through reactive properties. Refresh
 * builds the private root from the construction's stack nodes, or rebuilds its children. It then
 * publishes either the whole root for the hierarchical view or one descendant row for the
 * classification view. Added and removed stack nodes are applied only to parent rows whose
 * children already exist, and each change is bracketed by a before event and an after event for
 * the views. A full rebuild clears both published values first, replaces the root, and queues the
 * navigate-refresh action on the dispatcher. Dispose detaches the construction handlers and
 * releases the root.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Reactive.Bindings;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Pages.Stack.Common.ViewModels;
using System.ComponentModel;
using Privizo.Types;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Privizo.Pages.ReportStack.Common
{
    /// <summary>
    /// レポート行保持者
    /// </summary>
    public sealed class ReportRowHolder : IDisposable
    {
        #region デリゲート

        /// <summary>
        /// Raised in pairs around every row change: BreforeAdd or BeforeRemove before it, then
        /// Added or Removed carrying the row that the add or remove call returned as the next
        /// selection.
        /// </summary>
        public event EventHandler<ReportStackEventArgs>? ReportStackEvent;

        #endregion

        #region フィールド

        /// <summary>
        /// Lets Dispose run its teardown once; later calls return at once.
        /// </summary>
        private bool IsDisposed;

        #endregion

        #region プロパティ

        #region 行コレクション

        /// <summary>
        /// 公開用Root
        /// </summary>
        public ReadOnlyReactivePropertySlim<RootStackNodeViewModel> RpHierarchicalRoot { get; }

        public ReadOnlyReactivePropertySlim<BaseStackNodeViewModel> RpDisplayStack { get; }

        /// <summary>
        /// 破棄時通知クラス
        /// </summary>
        private CompositeDisposable Disposable { get; } = new CompositeDisposable();

        /// <summary>
        /// 非公開用Root
        /// </summary>
        private RootStackNodeViewModel? Root { get; set; }

        #endregion

        /// <summary>
        /// Set only by Refresh for the hierarchical view, and cleared by RefreshRoot and Dispose,
        /// so a null value means the root must be published again.
        /// </summary>
        private ReactivePropertySlim<RootStackNodeViewModel?> RpLocalHierarchicalRoot { get; } = new();

        /// <summary>
        /// The single row shown by the classification view; cleared when its stack is removed, by
        /// LeavingClassification, and on a rebuild.
        /// </summary>
        private ReactivePropertySlim<BaseStackNodeViewModel?> RpLocalDisplayStack { get; } = new();

        /// <summary>
        /// 最後に作られたレポート行の種類
        /// </summary>
        private ReportStackTargetViewType ReportLatestCreateRowType { get; set; } = ReportStackTargetViewType.None;

        /// <summary>
        /// 画面遷移イベントから、階層にある行をリフレッシュするイベント
        /// </summary>
        private Action? NavigateToStackViewByRefreshAction { get; set; }

        #endregion

        /// <summary>
        /// Follows the report copy's stack nodes, fix level and stack-manager refreshes; the root
        /// is built by the first Refresh.
        /// </summary>
        public ReportRowHolder(Action navigateToStackViewByRefreshAction)
        {
            NavigateToStackViewByRefreshAction = navigateToStackViewByRefreshAction;
            RpHierarchicalRoot = RpLocalHierarchicalRoot.ToReadOnlyReactivePropertySlim()!;
            RpDisplayStack = RpLocalDisplayStack.ToReadOnlyReactivePropertySlim()!;
            Disposable.Add(RpHierarchicalRoot);
            Disposable.Add(RpDisplayStack);

            Privizo.Core.ReportCoreContext.Construction.StackNodes.CollectionChanged += this.StackNodes_CollectionChanged;
            Privizo.Core.ReportCoreContext.Construction.StackFixLevel.PropertyChanged += this.StackFixLevel_PropertyChanged;
            Privizo.Core.ReportCoreContext.StackManager!.RefreshStackNodeViewModelsEvent += this.RefreshStackNodeViewModelsEvent_PropertyChanged;
        }

        #region イベントハンドラ

        /// <summary>
        /// 階層に関する行の増減
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <exception cref="Exception"></exception>
        private void StackNodes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection changes are applied to existing rows, so they cannot be handled before
            // Refresh has created the root.
            if (Root == null) throw new Exception("ルート行未作成");

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each added stack node goes to its parent row on its own; nodes whose parent
                    // row does not exist or has no children yet are skipped without any event.
                    foreach (var newItem in e.NewItems!) // 対象スタック1件(新規作成の場合は、対象スタック+内包スタック1件)
                    {
                        if (newItem is IStackNode target)
                        {
                            var parent = GetOperationTargetParent(target);
                            if (parent != null)
                            {
                                // 相手Viewにイベント通知する
                                this.ReportStackEvent?.Invoke(this, new(ReportStackEventType.BreforeAdd));
                                // リフレッシュ
                                var newCurrent = parent.ReportAddChild(new(this.ReportLatestCreateRowType, target));
                                // 相手Viewにイベント通知する
                                this.ReportStackEvent?.Invoke(this, new(ReportStackEventType.Added, newCurrent));
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // 削除するときだけ、削除前の通知をviewに投げる
                    foreach (var oldItem in e.OldItems!)
                    {
                        if (oldItem is IStackNode target)
                        {
                            // Checked before the parent lookup, so the shown row is cleared even
                            // when the tree has no parent row to update.
                            if (this.RpLocalDisplayStack.Value?.StackId.Value == target.Stack.StackId.Value)
                            {
                                // 表示中の階層を削除しようとしている場合は、表示を空にする
                                this.RpLocalDisplayStack.Value = null;
                            }
                            var parent = GetOperationTargetParent(target);
                            if (parent != null)
                            {
                                // 相手Viewにイベント通知する
                                this.ReportStackEvent?.Invoke(this, new(ReportStackEventType.BeforeRemove));
                                // リフレッシュ
                                var newCurrent = parent.ReportRemoveChild(new(this.ReportLatestCreateRowType, target));
                                // 相手Viewにイベント通知する
                                this.ReportStackEvent?.Invoke(this, new(ReportStackEventType.Removed, newCurrent));
                            }
                        }
                    }
                    break;
                default:
                    // Only Add and Remove are handled; Replace, Move and Reset throw.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 行操作に関係する追加行場所を探す
        /// </summary>
        /// <param name="targetStackNode"></param>
        /// <returns></returns>
        private BaseStackNodeViewModel? GetOperationTargetParent(IStackNode targetStackNode)
        {
            // The lookup is by the node's parent stack ID, so the result is the row that would
            // hold the new or removed child.
            var parent = this.Root!.GetDecsendantRow(TargetViewType.None, targetStackNode.ParentStackId);

            if (parent == null)
            {
                // 相手側に対象行が無い場合は、表示されないので反映しない
                return null;
            }
            else
            {
                // A parent whose children were never generated has no child rows to change; its
                // children are built from the current stack nodes when they are generated.
                if (!parent.IsCreatedChildren)
                {
                    // 相手側に対象行が無く、親行でも子行生成状態が未生成の場合は、表示されないので反映しない
                    return null;
                }
                else
                {
                    return parent;
                }
            }
        }

        /// <summary>
        /// 行再生成イベント
        /// 行の再生成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshStackNodeViewModelsEvent_PropertyChanged(object? sender, EventArgs e)
        {
            RefreshRoot();
        }

        /// <summary>
        /// 固定階層数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackFixLevel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.RefreshRoot();
        }

        /// <summary>
        /// ルートの再生成
        /// </summary>
        private void RefreshRoot()
        {
            // Both published values are cleared before the old root is disposed, so no view keeps
            // a disposed row; the new root is always built for the hierarchical view.
            RpLocalHierarchicalRoot.Value = null;
            RpLocalDisplayStack.Value = null;

            this.Root?.Dispose();
            this.Root = this.CreateRoot(ReportStackTargetViewType.ReportHierarchical);

            // The action is queued at Normal priority instead of being called here, so it runs
            // after the current handler has returned and the new root is in place.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                NavigateToStackViewByRefreshAction?.Invoke();
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="targetViewType"></param>
        public void Refresh(ReportStackTargetViewType targetViewType)
        {
            // The first call creates the root; later calls keep the root object and regenerate its
            // children with creation info for the requested view.
            if (Root == null)
            {
                Root = CreateRoot(targetViewType);
            }
            else
            {
                RefreshRoot(targetViewType);
            }

            // The hierarchical view publishes the root itself and returns; the root is published
            // only while the published value is null.
            if (targetViewType == ReportStackTargetViewType.ReportHierarchical && RpLocalHierarchicalRoot.Value == null)
            {
                RpLocalHierarchicalRoot.Value = Root;
                return;
            }

            if (targetViewType == ReportStackTargetViewType.ReportClassification && RpLocalDisplayStack.Value == null)
            {
                // The classification view shows the row for the construction's display stack ID;
                // if no such row exists, this throws instead of publishing null.
                var row = Root.ReportGetDecsendantRow(targetViewType, Privizo.Core.ReportCoreContext.Construction.RpDisplayStackId.Value) ?? throw new Exception();
                RpLocalDisplayStack.Value = row;
            }
        }

        /// <summary>
        /// 内訳形式から離脱
        /// </summary>
        public void LeavingClassification()
        {
            // Clearing the shown row makes the next Refresh for the classification view look it up
            // again.
            this.RpLocalDisplayStack.Value = null;
        }

        private RootStackNodeViewModel CreateRoot(ReportStackTargetViewType targetViewType)
        {
            var creationInfo = CreateRowCreationInfo(targetViewType);
            var root = new RootStackNodeViewModel(Privizo.Core.ReportCoreContext.Construction.StackNodes.RootNode, true);
            // Children are created at once from the creation info, so the returned root already
            // holds the rows for the requested view.
            root.ReportCreateChildren(creationInfo);
            return root;
        }

        /// <summary>
        /// ルート行の子行を再作成する
        /// </summary>
        /// <param name="targetViewType"></param>
        private void RefreshRoot(ReportStackTargetViewType targetViewType)
        {
            var creationInfo = CreateRowCreationInfo(targetViewType);
            this.Root!.ReportCreateChildren(creationInfo);
        }

        /// <summary>
        /// レポートの行作成情報
        /// </summary>
        /// <param name="targetViewType"></param>
        /// <returns></returns>
        private ReportRowCreationInfo CreateRowCreationInfo(ReportStackTargetViewType targetViewType)
        {
            ReportRowCreationInfo creationInfo;
            if (targetViewType == ReportStackTargetViewType.ReportClassification)
            {
                // For the classification view the creation info carries the path from the root
                // stack down to the displayed stack; other views get no path.
                var top = Privizo.Core.ReportCoreContext.Construction.StackNodes.RootStackId;
                var end = Privizo.Core.ReportCoreContext.Construction.RpDisplayStackId.Value;
                creationInfo = new ReportRowCreationInfo(targetViewType, top, end);
            }
            else
            {
                creationInfo = new ReportRowCreationInfo(targetViewType);
            }

            return creationInfo;
        }

        public void Dispose()
        {
            // Teardown order: detach the construction handlers so no rebuild can start, clear the
            // published values, dispose the subscriptions, and then release the root.
            if (IsDisposed) return;

            Privizo.Core.ReportCoreContext.StackManager!.RefreshStackNodeViewModelsEvent -= this.RefreshStackNodeViewModelsEvent_PropertyChanged;
            Privizo.Core.ReportCoreContext.Construction.StackFixLevel.PropertyChanged -= this.StackFixLevel_PropertyChanged;

            RpLocalHierarchicalRoot.Value = null;
            RpLocalDisplayStack.Value = null;
            Disposable.Dispose();

            this.NavigateToStackViewByRefreshAction = null;
            this.Root?.Dispose();
            this.Root = null;
            IsDisposed = true;
        }

        #endregion


    }

    /// <summary>
    /// レポートスタック行のイベント情報クラス
    /// </summary>
    public class ReportStackEventArgs : EventArgs
    {
        /// <summary>
        /// イベント種類
        /// </summary>
        public ReportStackEventType StackEventType { get; }

        /// <summary>
        /// イベント終了時に選択状態にする行
        /// </summary>
        public BaseStackNodeViewModel? NextSelection { get; }

        /// <summary>
        /// NextSelection defaults to null, which is what the before events carry.
        /// </summary>
        public ReportStackEventArgs(ReportStackEventType stackEventType, BaseStackNodeViewModel? nextSelection = null)
        {
            this.StackEventType = stackEventType;
            this.NextSelection = nextSelection;
        }
    }
}
