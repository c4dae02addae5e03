/*
 * Builds the tree of row view models from CoreContext.Construction.StackNodes and keeps it in step
 * with the model. A model collection change adds or removes single rows under their parent row, an
 * expense recalculation regenerates the expense rows, and a fix-level change or stack-manager
 * refresh rebuilds the whole root. Refresh builds the root for a view type, or re-creates its
 * children, and publishes it through the home, hierarchical or display-stack property for that
 * view. Undo/redo runs in two steps: remove-reference disposes the tree and detaches the model
 * handlers, then refresh rebuilds the root and attaches them again.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Windows.Threading;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Types;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public sealed class RowHolder : IDisposable
    {
        #region プロパティ

        /// <summary>
        /// 現在の作成、表示タイプ。
        /// </summary>
        private TargetViewType LatestCreateRowType { get; set; }

        #region 初期化

        /// <summary>
        /// 表示操作
        /// </summary>
        private Action NavigateToStackViewByRefreshAction { get; set; }

        #endregion

        #region 破棄チェック

        /// <summary>
        /// Makes Dispose run its cleanup only once; a second call returns at once.
        /// </summary>
        private bool IsDisposed;

        #endregion

        #region 操作イベント

        /// <summary>
        /// rowの状態操作に起因するUIイベント
        /// </summary>
        public event EventHandler<StackEventArgs> StackEvent;

        #endregion

        #region 行キャンセル

        /// <summary>
        /// Copied into every StackEventArgs raised here. It is true between MuteRowSelecting and
        /// RestartRowSelecting.
        /// </summary>
        private bool IsCancelingRowSelection { get; set; }

        #endregion

        #endregion

        #region ViewModelプロパティ

        #region RpHome

        /// <summary>
        /// Read-only view of RpLocalHomeRoot for binding. The local property is written only by
        /// Refresh, which sets it only when it is empty, and it is cleared by the rebuild,
        /// undo/redo and Dispose paths.
        /// </summary>
        public ReadOnlyReactivePropertySlim<RootStackNodeViewModel> RpHomeRoot { get; }
        /// <summary>
        /// 内容がかぶってはいけない！
        /// </summary>
        private ReactivePropertySlim<RootStackNodeViewModel> RpLocalHomeRoot { get; }

        #endregion

        #region RpHierarchical

        /// <summary>
        /// Read-only view of RpLocalHierarchicalRoot, filled and cleared on the same rules as the
        /// home root.
        /// </summary>
        public ReadOnlyReactivePropertySlim<RootStackNodeViewModel> RpHierarchicalRoot { get; }
        /// <summary>
        /// 内容がかぶってはいけない！
        /// </summary>
        private ReactivePropertySlim<RootStackNodeViewModel> RpLocalHierarchicalRoot { get; }

        #endregion

        #region RpDisplayStack

        /// <summary>
        /// Holds the row for the stack shown in the classification view. It is cleared when that
        /// stack is removed from the model or the classification view is left.
        /// </summary>
        public ReadOnlyReactivePropertySlim<BaseStackNodeViewModel> RpDisplayStack { get; }
        /// <summary>
        /// 内容がかぶってはいけない！
        /// </summary>
        private ReactivePropertySlim<BaseStackNodeViewModel> RpLocalDisplayStack { get; }

        #endregion

        #endregion

        #region ViewModelを構成するプロパティ {

        /// <summary>
        /// ツリー構成用のルートノード
        /// </summary>
        private RootStackNodeViewModel Root { get; set; }

        /// <summary>
        /// ディポーザブル登録用リスト
        /// </summary>
        private CompositeDisposable Disposable { get; }

        /// <summary>
        /// The root is built by the first Refresh; the model handlers are attached here, the
        /// stack manager's refresh handler by SetStackManagersEvent.
        /// </summary>
        public RowHolder(Action navigateToStackViewByRefreshAction)
        {
            NavigateToStackViewByRefreshAction = navigateToStackViewByRefreshAction;
            Disposable = new CompositeDisposable();

            RpLocalHomeRoot = new ReactivePropertySlim<RootStackNodeViewModel>().AddTo(Disposable);
            RpHomeRoot = RpLocalHomeRoot.ToReadOnlyReactivePropertySlim().AddTo(Disposable);
            RpLocalHierarchicalRoot = new ReactivePropertySlim<RootStackNodeViewModel>().AddTo(Disposable);
            RpHierarchicalRoot = RpLocalHierarchicalRoot.ToReadOnlyReactivePropertySlim().AddTo(Disposable);
            RpLocalDisplayStack = new ReactivePropertySlim<BaseStackNodeViewModel>().AddTo(Disposable);
            RpDisplayStack = RpLocalDisplayStack.ToReadOnlyReactivePropertySlim().AddTo(Disposable);

            CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
            CoreContext.Construction.Expense.ExpenseCalculated += Expense_Calculated;
            CoreContext.Construction.StackFixLevel.PropertyChanged += StackFixLevel_PropertyChanged;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
        }

        #region EventHandler

        /// <summary>
        /// Applies one model collection change to the row tree. Only Add and Remove are handled;
        /// Replace, Move and Reset throw NotSupportedException, so the model must report its
        /// changes item by item.
        /// </summary>
        private void StackNodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The tree must already be built, because each change is placed under an existing
            // parent row.
            if (Root == null)
            {
                throw new Exception("ルート行未作成");
            }

            void NewAdd()
            {
                foreach (var item in e.NewItems)
                {
                    // Items that are not stack nodes are ignored.
                    if (!(item is IStackNode stackNode))
                    {
                        continue;
                    }

                    // A change is skipped when its parent row is missing or has not created its
                    // children yet; no row is added for it.
                    var operationTargetParent = GetOperationTargetParent(stackNode);
                    if (operationTargetParent == null)
                    {
                        continue;
                    }

                    // 子の作成を待たずにイベントを飛ばして折りたたみマークを作る
                    StackEvent?.Invoke(this, new StackEventArgs(StackEventType.BeforeAdd, IsCancelingRowSelection));

                    // AddChild returns the row to report in the Added event. LatestCreateRowType
                    // decides how the new row's own children are shown.
                    var addTarget = operationTargetParent.AddChild(new RowAdditionInfo(LatestCreateRowType, stackNode));
                    StackEvent?.Invoke(this, new StackEventArgs(StackEventType.Added, IsCancelingRowSelection, addTarget));
                }
            }

            void OldRemove()
            {
                foreach (var item in e.OldItems)
                {
                    if (!(item is IStackNode stackNode))
                    {
                        continue;
                    }

                    // The displayed stack is cleared before the parent check, so it is dropped
                    // even when its parent row was never built.
                    if (RpLocalDisplayStack.Value?.StackId.Value == stackNode.Stack.StackId.Value)
                    {
                        RpLocalDisplayStack.Value = null;
                    }

                    var operationTargetParent = GetOperationTargetParent(stackNode);
                    if (operationTargetParent == null)
                    {
                        continue;
                    }

                    // 子の作成を待たずにイベントを飛ばして折りたたみマークを消す
                    StackEvent?.Invoke(this, new StackEventArgs(StackEventType.BeforeRemove, IsCancelingRowSelection));

                    // RemoveChild returns the row to select next, which the view receives in the
                    // Removed event.
                    var selectTarget = operationTargetParent.RemoveChild(new RowRemoveInfo(LatestCreateRowType, stackNode));
                    StackEvent?.Invoke(this, new StackEventArgs(StackEventType.Removed, IsCancelingRowSelection, selectTarget));
                }
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    NewAdd();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    OldRemove();
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Expense totals changed, so only the expense rows are regenerated; the rest of the tree
        /// stays as it is.
        /// </summary>
        private void Expense_Calculated(object sender, EventArgs e)
        {
            if (Root == null)
            {
                throw new Exception("ルート行未作成");
            }

            Root.CreateExpenseRows();
        }

        /// <summary>
        /// Any fix-level change rebuilds the tree, because the hierarchical view decides which rows
        /// show children by comparing each row's level with the fix level.
        /// </summary>
        private void StackFixLevel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // リセットする。
            RefreshRoot();
        }

        private void RefreshStackNodeViewModelsEvent_PropertyChanged(object sender, EventArgs e)
        {
            // リセットする。
            RefreshRoot();
        }

        /// <summary>
        /// Rebuilds the tree from scratch as a Home tree, whatever view was built before. The three
        /// published properties stay null afterwards until Refresh fills the one for the current
        /// view.
        /// </summary>
        private void RefreshRoot()
        {
            // RootをUI用に登録していた場合、ディソーブしているので参照を捨てる。
            RpLocalHomeRoot.Value = null;
            RpLocalHierarchicalRoot.Value = null;
            RpLocalDisplayStack.Value = null;

            // ルートを作り直す。
            Root?.Dispose();
            // CreateRoot also sets LatestCreateRowType to Home.
            Root = CreateRoot(TargetViewType.Home);

            // スタック構成情報から作ったRootなので、中身再構築する必要はない。視線誘導だけする。
            _ = System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Queued with BeginInvoke at Normal priority, so navigation runs after the
                    // current change handler returns rather than inside it.
                    NavigateToStackViewByRefreshAction?.Invoke();
                }),
                DispatcherPriority.Normal);
        }

        #endregion

        #endregion

        #region 交換ドメイン

        #region ModelコレクションChangedイベント処理

        /// <summary>
        /// ルートを参照する。
        /// </summary>
        public void Refresh(TargetViewType targetViewType)
        {
            // An existing root is reused, and its children are re-created for the new view type
            // instead of building a new root.
            if (Root == null)
            {
                Root = CreateRoot(targetViewType);
            }
            else
            {
                RefreshRoot(targetViewType);
            }

            // Each property is filled only when it is empty, so a root that is already published
            // is not reassigned; calling Refresh(Home) twice sets RpLocalHomeRoot once.
            // TargetViewType.None publishes nothing.
            if (targetViewType == TargetViewType.Home && RpLocalHomeRoot.Value == null)
            {
                RpLocalHomeRoot.Value = Root;
            }
            else if (targetViewType == TargetViewType.Hierarchical && RpLocalHierarchicalRoot.Value == null)
            {
                RpLocalHierarchicalRoot.Value = Root;
            }
            else if (targetViewType == TargetViewType.Classification && RpLocalDisplayStack.Value == null)
            {
                // The classification view shows the single row for RpDisplayStackId. If no row in
                // the tree has that id, an exception is thrown.
                var row = Root.GetDecsendantRow(targetViewType, CoreContext.Construction.RpDisplayStackId.Value)
                    ?? throw new Exception();
                RpLocalDisplayStack.Value = row;
            }
        }

        #endregion

        #region Origin状態参照

        /// <summary>
        /// Each call adds one more subscription. Calling it twice without RemoveStackManagersEvent
        /// makes a single refresh notification rebuild the tree twice.
        /// </summary>
        public void SetStackManagersEvent()
        {
            CoreContext.StackManager.RefreshStackNodeViewModelsEvent += RefreshStackNodeViewModelsEvent_PropertyChanged;
        }

        public void RemoveStackManagersEvent()
        {
            CoreContext.StackManager.RefreshStackNodeViewModelsEvent -= RefreshStackNodeViewModelsEvent_PropertyChanged;

        }

        #endregion

        #region 選択、表示行異動

        /// <summary>
        /// Dropping the displayed row lets the next Refresh(Classification) look it up again.
        /// </summary>
        public void LeavingClassification()
        {
            RpLocalDisplayStack.Value = null;
        }

        /// <summary>
        /// Marks the events raised from now on as raised while row selection is muted; the flag
        /// travels in StackEventArgs.
        /// </summary>
        public void MuteRowSelecting()
        {
            IsCancelingRowSelection = true;
        }

        /// <summary>
        /// Ends the mute and reports one row as Added so the view can select it. A null argument
        /// falls back to the currently selected stack id. When no row has that id, no event is
        /// raised. Root must already be built.
        /// </summary>
        public void RestartRowSelecting(StackIdElement selectTargetId)
        {
            IsCancelingRowSelection = false;

            var id = selectTargetId ?? CoreContext.Construction.RpSelectedStackId.Value;
            var row = Root.GetDecsendantRow(TargetViewType.None, id);

            if (row != null)
            {
                StackEvent?.Invoke(this, new StackEventArgs(StackEventType.Added, false, row));
            }
        }

        #endregion

        #endregion

        #region 取消再cancelRetry処理

        /// <summary>
        /// コンストラクタRefreshで登録したイベトを戻す。
        /// </summary>
        private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
        {
            // The tree built by the previous refresh is required here, since it is disposed next.
            if (Root == null)
            {
                throw new Exception("ルート行未作成");
            }

            // ルートのツリーを捨てる。
            Root.Dispose();
            Root = null;

            // ルートを参照するプロパティを捨てる。
            RpLocalHomeRoot.Value = null;
            RpLocalHierarchicalRoot.Value = null;
            RpLocalDisplayStack.Value = null;

            // Stays None until the undo/redo refresh builds the next tree.
            LatestCreateRowType = TargetViewType.None;

            // イベントの登録を外す。
            CoreContext.Construction.StackNodes.CollectionChanged -= StackNodes_CollectionChanged;
            // These detaches pair with the attaches in UndoRedo_RefreshRaised. As long as the
            // remove-reference notification comes first, each handler stays subscribed exactly
            // once.
            CoreContext.Construction.Expense.ExpenseCalculated -= Expense_Calculated;
            CoreContext.Construction.StackFixLevel.PropertyChanged -= StackFixLevel_PropertyChanged;
            CoreContext.StackManager.RefreshStackNodeViewModelsEvent -= RefreshStackNodeViewModelsEvent_PropertyChanged;
        }

        /// <summary>
        /// Construction → StackNodeViewModelsをリセットする。
        /// （この間に直接参照位置が取れないので仕方ない）
        /// </summary>
        private void UndoRedo_RefreshRaised(object _, AddUndoStackEventArgs e)
        {
            // After the remove-reference step Root is null, so the tree is rebuilt here with view
            // type None; Refresh later re-creates its children for the actual view.
            if (Root == null)
            {
                Root = CreateRoot(TargetViewType.None);
            }

            var documentViewTypeEnitty = CoreContext.Construction.DocumentViewType;

            var targetViewType = documentViewTypeEnitty.DocumentViewType.Value switch
            {
                DocumentViewType.Home => TargetViewType.Home,
                DocumentViewType.Stack when documentViewTypeEnitty.StackViewType.Value == StackViewType.HierarchicalType => TargetViewType.Hierarchical,
                _ => TargetViewType.None,
            };

            // 再設定する。
            CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
            // Subscribing again without an earlier detach would make every model change add or
            // remove rows twice.
            CoreContext.Construction.Expense.ExpenseCalculated += Expense_Calculated;
            CoreContext.Construction.StackFixLevel.PropertyChanged += StackFixLevel_PropertyChanged;
            CoreContext.StackManager.RefreshStackNodeViewModelsEvent += RefreshStackNodeViewModelsEvent_PropertyChanged;
        }

        #endregion

        #region privateメソット

        /// <summary>
        /// Builds a fresh root over the model's root node, creates its children for the view type,
        /// and records that type.
        /// </summary>
        private RootStackNodeViewModel CreateRoot(TargetViewType targetViewType)
        {
            var info = CreateRowCreationInfo(targetViewType);

            var root = new RootStackNodeViewModel(CoreContext.Construction.StackNodes.RootNode);
            root.CreateChildren(info);

            LatestCreateRowType = targetViewType;

            return root;
        }

        /// <summary>
        /// Re-creates the children of the existing Root, which must not be null.
        /// </summary>
        private void RefreshRoot(TargetViewType targetViewType)
        {
            var info = CreateRowCreationInfo(targetViewType);

            Root.CreateChildren(info);
            LatestCreateRowType = targetViewType;
        }

        private RowCreationInfo CreateRowCreationInfo(TargetViewType targetViewType)
        {
            // The classification view needs the path between the model root and the displayed
            // stack, so both ids go into the info; the other views pass only the type.
            if (targetViewType == TargetViewType.Classification)
            {
                return new RowCreationInfo(
                    targetViewType,
                    CoreContext.Construction.StackNodes.RootStackId,
                    CoreContext.Construction.RpDisplayStackId.Value);
            }
            else
            {
                return new RowCreationInfo(targetViewType);
            }
        }

        /// <summary>
        /// Finds the parent row by searching the whole tree with view type None. It returns null
        /// when that row does not exist or has not created its children, and the caller then skips
        /// the change.
        /// </summary>
        private BaseStackNodeViewModel GetOperationTargetParent(IStackNode targetStackNode)
        {
            var parent = Root.GetDecsendantRow(TargetViewType.None, targetStackNode.ParentStackId);
            if (parent == null)
            {
                return null;
            }

            if (!parent.IsCreatedChildren)
            {
                return null;
            }

            return parent;
        }

        #endregion

        #region 破棄処理

        /// <summary>
        /// Detaches every model and undo/redo handler and clears the published rows before the tree
        /// is disposed. It then disposes the registered subscriptions and the tree itself.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            // イベントの登録を外す。
            CoreContext.Construction.StackNodes.CollectionChanged -= StackNodes_CollectionChanged;
            CoreContext.Construction.Expense.ExpenseCalculated -= Expense_Calculated;
            CoreContext.Construction.StackFixLevel.PropertyChanged -= StackFixLevel_PropertyChanged;
            CoreContext.StackManager.RefreshStackNodeViewModelsEvent -= RefreshStackNodeViewModelsEvent_PropertyChanged;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;

            // The published properties are cleared before Root is disposed, as in RefreshRoot, so
            // the views drop their rows first.
            RpLocalHomeRoot.Value = null;
            RpLocalHierarchicalRoot.Value = null;
            RpLocalDisplayStack.Value = null;

            Disposable.Dispose();

            NavigateToStackViewByRefreshAction = null;

            Root?.Dispose();
            Root = null;

            IsDisposed = true;
        }


        #endregion
    }
}
