/*
 * Holds the root of the cost item tree for one expense target area and a filter that hides
 * zero-priced rows unless the zero-yen flag is on. Load builds the tree from the area's mappings
 * that have a non-empty aggregate code. Setting the root then recomputes the flag from the prices
 * in the tree.
 */
using ActiproSoftware.Windows.Data.Filtering;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Entities.Expenses;
using System;
using System.Linq;

namespace Privizo.Pages.ExpenseDetails.ViewModel
{
    public class AggregateTreeViewModel : BindableBase
    {
        public ReactiveProperty<AggregateTreeListItemViewModel> TreeRoot { get; }

        public ReactiveProperty<bool> RpIsVisible0Yen { get; }

        public PredicateFilter TreeFilter { get; }

        public bool IsReadOnly { get; set; }

        public AggregateTreeViewModel()
        {
            TreeRoot = new ReactiveProperty<AggregateTreeListItemViewModel>();
            TreeFilter = new PredicateFilter();
            RpIsVisible0Yen = new ReactiveProperty<bool>(false);
            RpIsVisible0Yen.Subscribe(OnIsVisible0YenChanged);
        }

        private bool FilterTreeList(object obj)
        {
            // Non-item rows always pass; with the flag off, an item priced 0 is hidden and one
            // priced 300 is shown.
            return obj is AggregateTreeListItemViewModel x ? RpIsVisible0Yen.Value ? true : x.RpAggregatePrice.Value != 0 : true;
        }

        private void ApplyFilter()
        {
            TreeFilter.Predicate = FilterTreeList;
        }

        public void Load(ExpenseTargetAreaEntity expenseTargetArea)
        {
            // Mappings with an empty code are dropped here, so every code the tree filter compares
            // against is non-empty.
            var expenseKindToExpenseKindAggregateEntity = expenseTargetArea.GetExpenseKindsToExpenseKindAggregates().Where(x => !string.IsNullOrEmpty(x.ExpenseKindAggregateCode));
            SetRootTree(new AggregateTreeListItemViewModel(expenseTargetArea.AggregateRoot, expenseKindToExpenseKindAggregateEntity));
        }

        private void SetRootTree(AggregateTreeListItemViewModel root)
        {
            TreeRoot.Value?.Dispose();
            TreeRoot.Value = root;
            InitializeIsVisible0Yen();
        }

        public void InitializeIsVisible0Yen()
        {
            AggregateTreeListItemViewModel root = TreeRoot.Value;
            if (root == null)
            {
                return;
            }

            RpIsVisible0Yen.Value = GetIsVisible0Yen(root);

            // True only if every descendant without a user-entered price has AggregatePrice 0; a
            // child with input set skips its own check, but its subtree is still scanned.
            bool GetIsVisible0Yen(AggregateTreeListItemViewModel currentItem)
            {
                foreach (var child in currentItem.Children)
                {
                    if (!child.Entity.InputAggregatePrice.Value.HasValue)
                    {
                        if (child.Entity.AggregatePrice != 0)
                        {
                            return false;
                        }
                    }
                    if (!GetIsVisible0Yen(child))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        private void OnIsVisible0YenChanged(bool isVisible0Yen)
        {
            ApplyFilter();
        }

    }
}
