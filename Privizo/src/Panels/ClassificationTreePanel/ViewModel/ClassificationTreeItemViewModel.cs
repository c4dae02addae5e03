/*
 * Wraps a classification stack as a tree node, exposing its name, expansion, status and icon as
 * reactive properties for binding. The constructor reads the stack, subscribes to its status
 * collection and picks an icon from the parent and from the stack's own type. It then builds child
 * nodes from the core stack nodes, and each child does the same, so a whole subtree is created
 * when its root is. The floated flag is passed down to every child and selects which node
 * collection is read. Dispose walks the children first, then removes the status handler and
 * releases the name subscription.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Privizo.Common.Utility;
using System.Reactive.Disposables;
using EnumStatusType = Privizo.Types.StatusType.EnumStatusType;

namespace Privizo.Panels.ClassificationTreePanel.ViewModel
{
    public class ClassificationTreeItemViewModel : BindableBase,IDisposable
    {
        protected CompositeDisposable Disposable { get; }
        public ClassificationTreeItemViewModel Parent { get; }
        public ObservableCollection<ClassificationTreeItemViewModel> ObChildTreeItems { get; }
        public StackIdElement StackId { get; }
        public StackEntity Stack { get; }
        public ReactivePropertySlim<bool> RpIsExpanded { get; }
        public ReactivePropertySlim<EnumStatusType> RpErrorType { get; }
        public ReactivePropertySlim<StackIconType> RpStackIconType { get; }
        public ReactivePropertySlim<string> RpName { get; }
        /// <summary>
        /// Chooses PDFFloatedStackNodes over StackNodes when children are built and is handed to
        /// each child, so a whole subtree reads from one collection; IsEnableMovePDFItem is true
        /// only when this is set and the icon is Classification0.
        /// </summary>
        public bool IsFloatedTreeItem { get; }

        // 対象がPDF浮遊スタックアイテムの場合、移動関連のメニューを無効化する。
        public bool IsEnableMovePDFItem { get => IsFloatedTreeItem && RpStackIconType.Value == StackIconType.Classification0; }


        public ClassificationTreeItemViewModel(BaseStackEntity stack, ClassificationTreeItemViewModel parent = null, bool isFloatedStack = false)
        {
            Disposable = new CompositeDisposable();
            ObChildTreeItems = new ObservableCollection<ClassificationTreeItemViewModel>();
            RpIsExpanded = new ReactivePropertySlim<bool>(false);
            RpErrorType = new ReactivePropertySlim<EnumStatusType>(EnumStatusType.Normal);
            RpStackIconType = new ReactivePropertySlim<StackIconType>(StackIconType.None);
            RpName = new ReactivePropertySlim<string>();

            Parent = parent;
            StackId = stack.StackId;
            // Stack is null when the given entity is not a StackEntity; then no status handler is
            // attached, RpErrorType stays Normal and the name is empty.
            Stack = stack as StackEntity;
            IsFloatedTreeItem = isFloatedStack;

            if (Stack != null)
            {
                // UpdateStatus runs once before subscribing so the current state shows without
                // waiting for a change.
                UpdateStatus();
                Stack.Status.CollectionChanged += Status_CollectionChanged;
            }

            // Replaces the property created above with one kept in two-way sync with the stack's
            // Name, and adds its subscription to Disposable so that Dispose ends it.
            RpName = Stack?.Name.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(Disposable) ?? new ReactivePropertySlim<string>(string.Empty);

            bool isLowerClassification = false;
            if (stack is ClassificationStackEntity stack2)
                isLowerClassification = stack2.IsLowerClassification.Value;

            // A parent whose stack is Root counts as no parent, so children of the root get the
            // top-level icons.
            bool isExistParentStack = parent?.Stack != null && parent.Stack.StackType.Value != StackType.Root;
            // Only Classification stacks get an icon. For example, under a non-root parent a lower
            // classification gets LowerClassification and a plain one gets Classification; at top
            // level a plain one gets Classification0 and a lower one gets None.
            RpStackIconType.Value =
                isExistParentStack ?
                    isLowerClassification ?
                        stack.StackType.Value == StackType.Classification ?
                            StackIconType.LowerClassification : StackIconType.None :
                        stack.StackType.Value == StackType.Classification ?
                            StackIconType.Classification : StackIconType.None :
                    isLowerClassification ?
                        StackIconType.None :
                        stack.StackType.Value == StackType.Classification ?
                            StackIconType.Classification0 : StackIconType.None;

            CreateChildTreeItem();

            // A node starts expanded only if it has children.
            RpIsExpanded.Value = ObChildTreeItems.Any();
        }

        void Status_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateStatus();
        }

        /// <summary>
        /// Error takes priority over Warning, so one status of each gives Error; an empty status
        /// collection gives Normal.
        /// </summary>
        void UpdateStatus()
        {
            if (Stack != null)
            {
                if (Stack.Status.Any(x => x.StatusType.Value == EnumStatusType.Error))
                {
                    RpErrorType.Value = EnumStatusType.Error;
                    return;
                }
                if (Stack.Status.Any(x => x.StatusType.Value == EnumStatusType.Warning))
                {
                    RpErrorType.Value = EnumStatusType.Warning;
                    return;
                }
                RpErrorType.Value = EnumStatusType.Normal;
            }
        }

        void CreateChildTreeItem()
        {
            var construction = CoreContext.StackManager.Construction;
            StackNodeCollection stackNodes = IsFloatedTreeItem ? construction.PDFFloatedStackNodes : construction.StackNodes;
            // A missing or empty node collection leaves the children empty.
            if (stackNodes == null ? true : !stackNodes.Any()) return;

            // Only Classification child stacks that are StackEntity become nodes, and each new
            // node builds its own children in its constructor, so this recurses down the whole
            // subtree.
            var stacks = stackNodes.GetChildStacks(this.StackId).Where(x => x.StackType.Value == StackType.Classification).OfType<StackEntity>();
            ObChildTreeItems.AddRange(stacks.Select(x => new ClassificationTreeItemViewModel(x, this, IsFloatedTreeItem)));
        }
        public void UpdateChildTreeItem()
        {
            var construction = CoreContext.StackManager.Construction;
            StackNodeCollection stackNodes = IsFloatedTreeItem ? construction.PDFFloatedStackNodes : construction.StackNodes;
            if (stackNodes == null ? true : !stackNodes.Any()) return;

            // The same filter as CreateChildTreeItem, so a rebuild yields the same kinds of
            // children as the first build.
            var stacks = stackNodes.GetChildStacks(this.StackId).Where(x => x.StackType.Value == StackType.Classification).OfType<StackEntity>();

            var oldItems = ObChildTreeItems.ToList();
            ObChildTreeItems.Clear(); // 子アイテムを初期化する

            foreach (var child in stacks)
            {
                ClassificationTreeItemViewModel newItem = new ClassificationTreeItemViewModel(child, this, IsFloatedTreeItem);

                ClassificationTreeItemViewModel targetOldItem = oldItems.FirstOrDefault(x => x.StackId.Value == child.StackId.Value);

                if (targetOldItem != null)
                {
                    // The new child keeps the expansion state of the old child for the same stack.
                    newItem.RpIsExpanded.Value = targetOldItem.RpIsExpanded.Value;
                    ObChildTreeItems.Remove(targetOldItem);
                }
                else
                {
                    newItem.RpIsExpanded.Value = true;
                }

                ObChildTreeItems.Add(newItem);
                // The new child already built its children in its constructor; this call rebuilds
                // them the same way, down to the leaves.
                newItem.UpdateChildTreeItem(); // 再帰
    }
            foreach (var oldItem in oldItems)
            {
                oldItem.Dispose();
            }
}

        public void Dispose()
        {
            // Children are disposed before the list is cleared so every node in the subtree drops
            // its status handler and its name subscription.
            foreach (var item in ObChildTreeItems)
            {
                item.Dispose();
            }
            ObChildTreeItems.Clear();

            if (Stack != null)
            {
                // Removing the handler stops the stack's status collection from keeping this node
                // alive and from updating it after disposal.
                Stack.Status.CollectionChanged -= Status_CollectionChanged;
            }

            Disposable?.Dispose();
        }
    }
}
