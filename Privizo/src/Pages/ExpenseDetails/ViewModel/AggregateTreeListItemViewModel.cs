/*
 * Wraps one aggregate cost item as a tree node for the grid, building child nodes recursively and
 * pruning those whose expense kind aggregate code is not in the area's mapping. The shown price
 * starts from the user-entered price when one exists, else the computed one. Later edits of
 * RpAggregatePrice are pushed to the entity inside one undo/redo transaction and announced through
 * PriceChanged. Decendants walks the whole subtree below a node.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Privizo.Core.Entities.Expenses;
using System.Reactive.Linq;
using System.ComponentModel;
using Privizo.Core.UndoRedo;
using Privizo.Types;

namespace Privizo.Pages.ExpenseDetails.ViewModel
{
    public sealed class AggregateTreeListItemViewModel : BindableBase
    {
        /// <summary>
        /// Raised after the entity has taken the new price and before the undo transaction exits.
        /// </summary>
        public event EventHandler PriceChanged;
        public AggregateTreeListItem Entity { get; }

        public AggregateTreeListItemViewModel[] Children { get; }
        public IEnumerable<AggregateTreeListItemViewModel> Decendants => GetChildren(this);

        public ReactivePropertySlim<string> RpVariable { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpExpenseKindAggregateCode { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpStackAreaCode { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpAggregateName { get; } = new ReactivePropertySlim<string>();

        public ReactivePropertySlim<decimal> RpAggregatePrice { get; } = new ReactivePropertySlim<decimal>(0);

        public ReactiveProperty<bool> RpIsChanged { get; } = new ReactiveProperty<bool>();

        public CompositeDisposable Disposable { get; internal set; } = new CompositeDisposable();

        public AggregateTreeListItemViewModel(AggregateTreeListItem currentItem, IEnumerable<ExpenseKindToExpenseKindAggregateEntity> expenseKindToExpenseKindAggregateEntity)
        {
            Entity = currentItem ?? throw new ArgumentException();

            RpVariable.Value = currentItem.Variable;
            RpExpenseKindAggregateCode.Value = currentItem.ExpenseKindAggregateCode;
            RpStackAreaCode.Value = currentItem.StackAreaCode;
            RpAggregateName.Value = currentItem.AggregateName;
            // A user-entered price wins over the computed one: input null with AggregatePrice 1200
            // shows 1200, and input 900 shows 900.
            RpAggregatePrice.Value = currentItem.InputAggregatePrice.Value ?? currentItem.AggregatePrice;

            // True exactly while the entity holds a user-entered price, and it follows later
            // changes to InputAggregatePrice.
            RpIsChanged = currentItem.InputAggregatePrice.ObserveProperty(x => x.Value).Select(x => x.HasValue).ToReactiveProperty<bool>(false).AddTo(Disposable);

            var children = currentItem.Children.Select(x => new AggregateTreeListItemViewModel(x, expenseKindToExpenseKindAggregateEntity)).ToList();

            foreach (var child in children)
            {
                Disposable.Add(child.Disposable);
            }

            // Filtering runs on the mutable list before it becomes the array, because the array
            // cannot shrink afterwards.
            ChildrenFilter(children, expenseKindToExpenseKindAggregateEntity);

            Children = children.ToArray();

            // Subscribed only after the initial value is set, so building the tree neither changes
            // the entity nor records an undo step.
            RpAggregatePrice.PropertyChanged += AggregatePriceChanged;
        }

        /// <summary>
        /// Removes children whose code is non-empty and absent from the mapping, then repeats below
        /// each survivor; with codes A and B, children coded A, empty and C keep only A and the
        /// empty one.
        /// </summary>
        private static void ChildrenFilter(IList<AggregateTreeListItemViewModel> children, IEnumerable<ExpenseKindToExpenseKindAggregateEntity> expenseKindToExpenseKindAggregateEntity)
        {
            if (!children.Any())
            {
                return;
            }

            var codes = expenseKindToExpenseKindAggregateEntity.Select(x => x.ExpenseKindAggregateCode).ToArray();
            // ToArray snapshots the matches, so the list is not modified while it is being
            // enumerated.
            foreach (var item in children.Where(x => !string.IsNullOrEmpty(x.RpExpenseKindAggregateCode.Value) && !codes.Contains(x.RpExpenseKindAggregateCode.Value)).ToArray())
            {
                children.Remove(item);
            }

            foreach (var item in children)
            {
                ChildrenFilter(item.Children, expenseKindToExpenseKindAggregateEntity);
            }
        }

        /// <summary>
        /// Start and exit bracket both the entity update and the event, so they land in one undo
        /// step tagged for the expense view.
        /// </summary>
        private void AggregatePriceChanged(object sender, PropertyChangedEventArgs e)
        {
            //UndoRedoトランザクション開始
            var transactionId = UndoRedo.StartTransactionMode();

            Entity.ChangeAggregatePrice(RpAggregatePrice.Value);

            PriceChanged?.Invoke(this, EventArgs.Empty);

            //UndoRedoトランザクション終了
            UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.ExpenseTargetAreaAggregateItem, new UndoRedoStackView(Privizo.Core.CoreContext.Construction.DocumentViewType.DocumentViewType.Value, Privizo.Types.DocumentViewType.Expense, null, null, null, null));

        }

        public void Dispose()
        {
            this.Disposable.Dispose();
        }

        /// <summary>
        /// Pre-order, depth-first and excluding the parent: children A (with child A1) and B yield
        /// A, A1, B.
        /// </summary>
        internal static IEnumerable<AggregateTreeListItemViewModel> GetChildren(AggregateTreeListItemViewModel parent)
        {
            foreach (var child in parent.Children)
            {
                yield return child;
                foreach (var item in GetChildren(child))
                {
                    yield return item;
                }
            }
        }

    }
}
