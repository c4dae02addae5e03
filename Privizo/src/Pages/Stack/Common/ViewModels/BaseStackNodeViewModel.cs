/*
 * Base tree-row model for one estimate item, shared by the home, hierarchy and report views. Each
 * node wraps the item's stack and turns its status list into a single error, warning or normal
 * state. It owns its child rows in one physical collection that the home, hierarchical and
 * classification views filter. Children are built by overridable CreateChildren methods, after
 * which AddChild and RemoveChild, or their report counterparts, keep the physical collection in
 * step with estimate edits, and GetDecsendantRow finds rows by id. Disposing a node releases its
 * filtered views, its status subscription and its whole subtree.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Helpers;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.Common.ViewModel;
using Privizo.Pages.ReportStack.Common;
using Privizo.Types;
using Privizo.Pages.Stack.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public abstract class BaseStackNodeViewModel : DisplayCodeViewModel, IDisposable
    {
        #region IDisposableインターフェイスの実装

        // 重複する呼び出しを検出するには
        private bool disposedValue = false;

        #endregion

        #region Properties

        /// <summary>
        /// Holds the filtered child views so they are released together in Dispose.
        /// </summary>
        protected CompositeDisposable Disposable { get; } = new CompositeDisposable();

        public ReactivePropertySlim<StackType> RpStackType { get; } = new ReactivePropertySlim<StackType>(StackType.None);
        public ReactivePropertySlim<StatusType.EnumStatusType> RpErrorType { get; } = new ReactivePropertySlim<StatusType.EnumStatusType>(StatusType.EnumStatusType.Normal);

        /// <summary>
        /// Starts expanded and ignores writes of the same value; new subscribers get the current
        /// value at once.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsExpanded { get; } = new ReactivePropertySlim<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true);

        public StackIdElement ParentStackId { get; }
        public StackIdElement StackId { get; }

        /// <summary>
        /// Cleared in Dispose, after which the Stack getter throws, so a disposed row cannot keep
        /// reading its item.
        /// </summary>
        private IBaseStack SourceStack { get; set; }
        public IBaseStack Stack
        {
            get
            {
                return this.SourceStack ?? throw new Exception();
            }
        }

        public IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel> HomeChildren { get; }

        public IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel> HierarchicalChildren { get; }

        public IFilteredReadOnlyObservableCollection<BaseStackNodeViewModel> ClassificationChildren { get; }

        /// <summary>
        /// The only collection that rows are inserted into or removed from; the three views above
        /// are filtered projections of it.
        /// </summary>
        protected ObservableCollection<BaseStackNodeViewModel> PhysicalChildren { get; } = new ObservableCollection<BaseStackNodeViewModel>();

        /// <summary>
        /// Must be set by a subclass's child creation before AddChild, RemoveChild or their report
        /// versions are called, because they throw otherwise.
        /// </summary>
        public bool IsCreatedChildren { get; protected set; } = false;
        protected bool IsCreatedHomeChildren { get; set; } = false;
        protected bool IsCreatedHierarchicalChildren { get; set; } = false;

        /// <summary>
        /// 帳票か
        /// </summary>
        protected bool IsReport { get; set; }

        #endregion Properties

        #region Constructors

        protected BaseStackNodeViewModel(IStackNode stackNode, bool isReport = false)
            : base()
        {
            if (stackNode == null)
                throw new ArgumentNullException();

            this.IsReport = isReport;

            this.SourceStack = stackNode.Stack;
            // Subscribed before the first UpdateErrorType call, so any status change from here on
            // refreshes RpErrorType; Dispose removes the handler.
            this.Stack.Status.CollectionChanged += this.Status_CollectionChanged;
            this.UpdateErrorType();

            this.ParentStackId = stackNode.ParentStackId;
            this.StackId = this.Stack.StackId;
            this.RpStackType.Value = this.Stack.StackType.Value;

            // The home and hierarchical views hide every child until AddChild or ReportAddChild
            // refreshes their filter to show all; the classification view shows every child from
            // the start.
            this.HomeChildren = this.PhysicalChildren.ToFilteredReadOnlyObservableCollection(_ => false).AddTo(this.Disposable);
            this.HierarchicalChildren = this.PhysicalChildren.ToFilteredReadOnlyObservableCollection(_ => false).AddTo(this.Disposable);
            this.ClassificationChildren = this.PhysicalChildren.ToFilteredReadOnlyObservableCollection(_ => true).AddTo(this.Disposable);
        }

        #endregion

        #region Methods

        private void Status_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.UpdateErrorType();
        }

        /// <summary>
        /// Error outranks warning, which outranks normal. For example, one error and three warnings
        /// give Error, zero errors and two warnings give Warning, and an empty status list gives
        /// Normal.
        /// </summary>
        private void UpdateErrorType()
        {
            var errorCount = this.Stack.Status.Where(x => x.StatusType.Value == StatusType.EnumStatusType.Error).Count();
            var warningCount = this.Stack.Status.Where(x => x.StatusType.Value == StatusType.EnumStatusType.Warning).Count();

            if (errorCount > 0)
            {
                this.RpErrorType.Value = StatusType.EnumStatusType.Error;
            }
            else if (warningCount > 0)
            {
                this.RpErrorType.Value = StatusType.EnumStatusType.Warning;
            }
            else
            {
                this.RpErrorType.Value = StatusType.EnumStatusType.Normal;
            }
        }

        /// <summary>
        /// Empty by default; subclasses that have children override it to build them.
        /// </summary>
        public virtual void CreateChildren(RowCreationInfo rowCreationInfo)
        {
        }

        public BaseStackNodeViewModel AddChild(RowAdditionInfo rowAddInfo)
        {
            if (!this.IsCreatedChildren)
                throw new Exception("子階層未作成");

            // The filter is widened to show all children only once per view, the first time the
            // addition info reports children visible there; later additions skip the refresh.
            if (!this.IsCreatedHomeChildren && rowAddInfo.IsVisibleChildren(this, TargetViewType.Home))
            {
                this.HomeChildren.Refresh(_ => true);
                this.IsCreatedHomeChildren = true;
            }

            if (!this.IsCreatedHierarchicalChildren && rowAddInfo.IsVisibleChildren(this, TargetViewType.Hierarchical))
            {
                this.HierarchicalChildren.Refresh(_ => true);
                this.IsCreatedHierarchicalChildren = true;
            }

            var addRow = CreateStackViewModel(rowAddInfo.OperationTarget, this.IsReport);
            // Construction-package items get no child rows built here; every other new row builds
            // its own subtree for the addition's target view before it is inserted.
            if (!(rowAddInfo.OperationTarget.Stack is IConstructionPackageStackCore))
            {
                addRow.CreateChildren(new RowCreationInfo(rowAddInfo.TargetViewType));
            }
            var addTargetIndex = rowAddInfo.GetAddTargetIndex();
            this.PhysicalChildren.Insert(addTargetIndex, addRow);
            return addRow;
        }

        public virtual BaseStackNodeViewModel RemoveChild(RowRemoveInfo rowRemoveInfo)
        {
            if (!this.IsCreatedChildren)
                throw new Exception("子階層未作成");

            // Single throws if no child, or more than one, has the target item's id.
            var removeRow = this.PhysicalChildren.Single(x => x.StackId.Value == rowRemoveInfo.OperationTarget.Stack.StackId.Value);
            // Taken before removal so the next current row can be chosen while the removed row is
            // still in the list.
            var next = rowRemoveInfo.GetNextCurrentWhenRemoved(this, this.PhysicalChildren);
            this.PhysicalChildren.Remove(removeRow);

            // Disposeする
            removeRow.Dispose();

            return next;
        }

        /// <summary>
        /// 子孫行を取得する
        /// </summary>
        /// <param name="targetViewType"></param>
        /// <param name="targetStackId"></param>
        /// <returns></returns>
        public BaseStackNodeViewModel GetDecsendantRow(TargetViewType targetViewType, StackIdElement targetStackId)
        {
            if (targetStackId == null)
                return null;

            // Depth-first, pre-order search: the node checks itself, then each child's whole
            // subtree in order, and returns the first match.
            if (this.StackId.Value == targetStackId.Value)
                return this;

            // Home and hierarchical searches follow the filtered views, so children hidden there
            // (all of them before the first AddChild) are not searched; any other view type
            // searches every physical child.
            var children = targetViewType switch
            {
                TargetViewType.Home => (IEnumerable<BaseStackNodeViewModel>)this.HomeChildren,
                TargetViewType.Hierarchical => this.HierarchicalChildren,
                _ => this.PhysicalChildren,
            };

            // Iterates a snapshot so a collection change during the recursion cannot break the
            // enumeration.
            foreach (var child in children.ToArray())
            {
                var decsendantRow = child.GetDecsendantRow(targetViewType, targetStackId);
                if (decsendantRow != null)
                    return decsendantRow;
            }
            return null;
        }

        /// <summary>
        /// Report counterpart of CreateChildren, empty unless overridden.
        /// </summary>
        public virtual void ReportCreateChildren(ReportRowCreationInfo rowCreationInfo)
        {
        }

        public BaseStackNodeViewModel ReportAddChild(ReportRowAdditionInfo rowAddInfo)
        {
            if (!this.IsCreatedChildren)
                throw new Exception("子階層未作成");

            // Only the hierarchical view is used for reports; the home view is left hidden.
            if (!this.IsCreatedHierarchicalChildren && rowAddInfo.IsVisibleChildren(this, ReportStackTargetViewType.ReportHierarchical))
            {
                this.HierarchicalChildren.Refresh(_ => true);
                this.IsCreatedHierarchicalChildren = true;
            }

            // Unlike AddChild, this does not build the new row's own children.
            var addRow = CreateStackViewModel(rowAddInfo.OperationTarget, this.IsReport);
            var addTargetIndex = rowAddInfo.GetAddTargetIndex();
            this.PhysicalChildren.Insert(addTargetIndex, addRow);
            return addRow;
        }

        public virtual BaseStackNodeViewModel ReportRemoveChild(ReportRowRemoveInfo rowRemoveInfo)
        {
            if (!this.IsCreatedChildren)
                throw new Exception("子階層未作成");

            // Same order as RemoveChild: locate exactly one match, pick the next current row,
            // remove it, then dispose it.
            var removeRow = this.PhysicalChildren.Single(x => x.StackId.Value == rowRemoveInfo.OperationTarget.Stack.StackId.Value);
            var next = rowRemoveInfo.GetNextCurrentWhenRemoved(this, this.PhysicalChildren);
            this.PhysicalChildren.Remove(removeRow);

            // Disposeする
            removeRow.Dispose();

            return next;
        }

        /// <summary>
        /// 子孫行を取得する
        /// </summary>
        /// <param name="targetViewType"></param>
        /// <param name="targetStackId"></param>
        /// <returns></returns>
        public BaseStackNodeViewModel ReportGetDecsendantRow(ReportStackTargetViewType targetViewType, StackIdElement targetStackId)
        {
            if (targetStackId == null)
                return null;

            if (this.StackId.Value == targetStackId.Value)
                return this;

            // Only ReportHierarchical follows a filtered view; other report view types search
            // every physical child.
            var children = targetViewType switch
            {
                ReportStackTargetViewType.ReportHierarchical => (IEnumerable<BaseStackNodeViewModel>)this.HierarchicalChildren,
                _ => this.PhysicalChildren,
            };

            foreach (var child in children.ToArray())
            {
                var decsendantRow = child.ReportGetDecsendantRow(targetViewType, targetStackId);
                if (decsendantRow != null)
                    return decsendantRow;
            }
            return null;
        }

        protected IEnumerable<BaseStackNodeViewModel> CreateChildStackViewModels()
        {
            // Normal trees read their children from CoreContext and report trees from
            // ReportCoreContext; the view models are created in parallel and materialised with
            // ToArray.
            if (!this.IsReport)
            {
                return CoreContext.Construction.StackNodes.GetChildStackNodes(this.StackId)
                    .AsParallel().AsOrdered()
                    .Select(x => CreateStackViewModel(x, this.IsReport))
                    .ToArray();
            }
            else
            {
                return ReportCoreContext.Construction.StackNodes.GetChildStackNodes(this.StackId)
                    .AsParallel().AsOrdered()
                    .Select(x => CreateStackViewModel(x, this.IsReport))
                    .ToArray();
            }
        }

        protected static BaseStackNodeViewModel CreateStackViewModel(IStackNode stackNode, bool isReport)
        {
            // Arms are tested in order, so RootStackEntity and IConstructionPackageDetailStack are
            // matched before the general IStack case, which goes through
            // StackNodeViewModelFactory; any other stack type throws NotSupportedException.
            return stackNode.Stack switch
            {
                RootStackEntity stack => new RootStackNodeViewModel(stackNode, isReport),
                IConstructionPackageDetailStack stack => new ConstructionPackageDetailStackNodeViewModel(stackNode, isReport),
                IStack stack => StackNodeViewModelFactory.Create(stackNode, isReport),
                _ => throw new NotSupportedException(),
            };
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeat calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.Disposable.Dispose();
                    // Unsubscribed before SourceStack is cleared, since the Stack getter would
                    // throw afterwards.
                    this.Stack.Status.CollectionChanged -= this.Status_CollectionChanged;

                    // 物理的な子のDisposeを呼び出す
                    foreach (var child in this.PhysicalChildren.ToArray())
                    {
                        // Disposing each child releases its own subtree in turn.
                        child.Dispose();
                    }

                    this.SourceStack = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        #endregion Methods
    }
}
