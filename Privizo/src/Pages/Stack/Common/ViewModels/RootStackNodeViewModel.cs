/*
 * Builds and maintains the top row of the estimate tree. Child rows are created once into
 * PhysicalChildren, and the per-view collections (home, hierarchical, classification) are then
 * refreshed from it; expense rows show only in the home view. After that, creation descends: in
 * the classification view it follows one child id taken from the creation info, and otherwise it
 * recurses into every child in parallel when the info says this row's children are visible.
 * Removal and the expense rebuild both edit PhysicalChildren and dispose the rows they drop. The
 * report path does the same for report views, without a home view.
 */
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Pages.ReportStack.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using Privizo.Common.Utility;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public sealed class RootStackNodeViewModel : BaseStackNodeViewModel
    {
        /// <summary>
        /// The root overrides the code properties with new ones whose value starts as null, because
        /// this class never sets them.
        /// </summary>
        public override ReactivePropertySlim<string> RpDisplayCode { get; } = new ReactivePropertySlim<string>();

        public override ReactivePropertySlim<string> RpDisplaySubCode { get; } = new ReactivePropertySlim<string>();

        public override ReactivePropertySlim<string> RpNotationCode { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// Starts with no paths, and nothing in this class fills it.
        /// </summary>
        public LocationViewModel Location { get; } = new LocationViewModel();

        public RootStackNodeViewModel(IStackNode stackNode, bool isReport = false) : base(stackNode, isReport) { }

        public override void CreateChildren(RowCreationInfo rowCreationInfo)
        {
            // This guard makes child creation run only once. Later calls skip it and only descend,
            // so children are not appended twice.
            if (!IsCreatedChildren)
            {
                this.PhysicalChildren.AddRange(this.CreateChildStackViewModels());
                this.HomeChildren.Refresh(_ => true);
                // Expense rows are kept out of the hierarchical and classification views, while
                // the home filter accepts every row.
                this.HierarchicalChildren.Refresh(x => !(x is ExpenseItemStackNodeViewModel));
                this.ClassificationChildren.Refresh(x => !(x is ExpenseItemStackNodeViewModel));

                // The home and hierarchical flags are set together with IsCreatedChildren, because
                // all of those collections were just refreshed.
                this.IsCreatedChildren = true;
                this.IsCreatedHomeChildren = true;
                this.IsCreatedHierarchicalChildren = true;
            }

            if (rowCreationInfo.TargetViewType == TargetViewType.Classification)
            {
                // In the classification view only one branch is built: Pop gives the next child
                // id, and Single throws unless exactly one child has it. A null result ends the
                // descent at this row.
                var target = rowCreationInfo.Pop();
                if (target != null)
                {
                    var child = this.PhysicalChildren.Single(x => x.StackId.Value == target.Value);
                    child.CreateChildren(rowCreationInfo);
                }
            }
            else if (rowCreationInfo.IsVisibleChildren(this))
            {
                // Iterating over a ToArray snapshot keeps the loop off the live collection.
                // Children are built concurrently, so a child's CreateChildren runs alongside its
                // siblings.
                Parallel.ForEach(this.PhysicalChildren.ToArray(), child =>
                {
                    child.CreateChildren(rowCreationInfo);
                });
            }
        }

        public override BaseStackNodeViewModel RemoveChild(RowRemoveInfo rowRemoveInfo)
        {
            if (!this.IsCreatedChildren)
                throw new Exception("子階層未作成");

            // This picks the visible list for the view the removal came from. Any other view type
            // throws NotSupportedException.
            var isVisibleChildren = rowRemoveInfo.TargetViewType switch
            {
                TargetViewType.Home => this.HomeChildren,
                TargetViewType.Hierarchical => this.HierarchicalChildren,
                TargetViewType.Classification => this.ClassificationChildren,
                _ => throw new NotSupportedException(),
            };

            var removeTarget = this.PhysicalChildren.Single(x => x.StackId.Value == rowRemoveInfo.OperationTarget.Stack.StackId.Value);
            // The next current row is chosen before removal, while the visible list still holds
            // the removed row. That way the neighbouring position can be worked out.
            var nextCurrent = rowRemoveInfo.GetNextCurrentWhenRemoved(this, isVisibleChildren.ToArray());

            this.PhysicalChildren.Remove(removeTarget);
            // The root owns its physical children, so a removed row is disposed here after it
            // leaves the collection.
            removeTarget.Dispose();

            return nextCurrent;
        }

        /// <summary>
        /// Replaces all expense rows with fresh ones built from the combined expense area. It does
        /// nothing before children exist, so it never builds a partial child list.
        /// </summary>
        public void CreateExpenseRows()
        {
            if (!this.IsCreatedChildren)
                return;

            // The snapshot is needed because removing from PhysicalChildren while enumerating it
            // directly would throw.
            foreach (var child in PhysicalChildren.ToArray())
            {
                if (child is ExpenseItemStackNodeViewModel expenseItemStackNodeViewModel)
                {
                    this.PhysicalChildren.Remove(expenseItemStackNodeViewModel);
                    expenseItemStackNodeViewModel.Dispose();
                }
            }

            // Empty expense items are skipped. Each remaining item becomes a new node under the
            // root, carrying its level-qualified name and price, and is appended after the
            // existing children.
            foreach (var expenseItem in CoreContext.Construction.Expense.CombinedArea.CombinedItems.Where(x => !x.IsEmpty))
            {
                var expenseItemStackEntity = new ExpenseItemStackEntity(expenseItem.GetNameWithLevel(), expenseItem.Price);
                var node = StackNodeEntity.Create(this.StackId, expenseItemStackEntity);
                this.PhysicalChildren.Add(new ExpenseItemStackNodeViewModel(node));
            }
        }

        public override void ReportCreateChildren(ReportRowCreationInfo rowCreationInfo)
        {
            if (!IsCreatedChildren)
            {
                // Report views have no home list. The filters accept every non-null row, so
                // expense rows stay in both the hierarchical and classification lists.
                PhysicalChildren.AddRange(CreateChildStackViewModels());
                HierarchicalChildren.Refresh(x => !(x is null));
                ClassificationChildren.Refresh(x => !(x is null));

                IsCreatedChildren = true;
                IsCreatedHierarchicalChildren = true;
            }

            if (rowCreationInfo.TargetViewType == ReportStackTargetViewType.ReportClassification)
            {
                // Same single-branch descent as CreateChildren: the popped id must match exactly
                // one child, and null stops the descent.
                var target = rowCreationInfo.Pop();
                if (target != null)
                {
                    var child = PhysicalChildren.Single(x => x.StackId.Value == target.Value);
                    child.ReportCreateChildren(rowCreationInfo);
                }
            }
            else if (rowCreationInfo.IsVisibleChildren(this))
            {
                Parallel.ForEach(PhysicalChildren.ToArray(), child =>
                {
                    child.ReportCreateChildren(rowCreationInfo);
                });
            }
        }
    }
}
