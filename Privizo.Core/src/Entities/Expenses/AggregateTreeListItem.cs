/*
 * A node of a price-summary tree whose price a user can override, with each parent's total
 * following its children. Price changes go through ChangeAggregatePrice, which registers redo and
 * undo actions. Both actions set InputAggregatePrice and raise InputAggregatePriceChanged. The
 * constructor subscribes each parent to that event on its children so the parent recomputes
 * AggregatePrice. Dispose removes those subscriptions.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Entities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Expenses
{
    public class AggregateTreeListItem : Common.ICloneable<AggregateTreeListItem>, IDisposable
    {
        /// <summary>
        /// Raised by the redo and undo actions after InputAggregatePrice changes, and after this
        /// item recomputes its total; the parent item listens to it to recompute its total.
        /// </summary>
        public event EventHandler InputAggregatePriceChanged;

        /// <summary>
        /// Null means no override, so the parent uses AggregatePrice for this item instead.
        /// </summary>
        public NullableDecimalValueBaseElement InputAggregatePrice { get; set; } = new NullableDecimalValueBaseElement(default(decimal?));

        /// <summary>
        /// Leaves Children null, so Descendants, Clone and Dispose need Children assigned before
        /// they are used.
        /// </summary>
        [JsonConstructor]
        public AggregateTreeListItem() { }
        public AggregateTreeListItem(string variable, string expenseKindAggregateCode, string stackAreaCode, string aggregateName, decimal aggregatePrice, IEnumerable<AggregateTreeListItem> children, decimal? inputAggregatePrice = null)
        {
            Variable = variable;
            ExpenseKindAggregateCode = expenseKindAggregateCode;
            StackAreaCode = stackAreaCode;
            AggregateName = aggregateName;
            AggregatePrice = aggregatePrice;
            Children = children;
            InputAggregatePrice.Value = inputAggregatePrice;

            // Each child notifies this parent when its override changes; the matching unsubscribe
            // is in Dispose. A null children sequence throws here.
            foreach (var x in Children)
            {
                x.InputAggregatePriceChanged += ChildrenInputAggregatePriceChanged;
            }
        }

        public string Variable { get; private set; }
        public string ExpenseKindAggregateCode { get; private set; }
        public string StackAreaCode { get; private set; }

        public string AggregateName { get; private set; }
        public decimal AggregatePrice { get; private set; }
        public IEnumerable<AggregateTreeListItem> Children { get; private set; }

        public void ChangeAggregatePrice(decimal price)
        {
            // Captures the override as it is now, so undo restores the value from before this
            // change.
            var beforeInputAggregatePriceValue = InputAggregatePrice.Clone().Value;
            UndoRedo.UndoRedo.AddUndo(redo: new RecordableAction(() =>
            {
                InputAggregatePrice.Value = price;
                InputAggregatePriceChanged?.Invoke(this, EventArgs.Empty);
            }), undo: new RecordableAction(() =>
            {
                InputAggregatePrice.Value = beforeInputAggregatePriceValue;
                InputAggregatePriceChanged?.Invoke(this, EventArgs.Empty);
            }));
        }

        private void ChildrenInputAggregatePriceChanged(object sender, EventArgs e)
        {
            // A child's override wins over its own AggregatePrice. For example, one child with
            // override 120 and another with no override and AggregatePrice 80 give 200. The event
            // is raised so that the parent of this item recomputes its total too.
            AggregatePrice = Children.Select(x => x.InputAggregatePrice.Value ?? x.AggregatePrice).Sum();
            InputAggregatePriceChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lazy depth-first pre-order walk. For A with children B (which has child C) and D, it
        /// yields B, C, D. Recursion depth equals tree depth.
        /// </summary>
        static internal IEnumerable<AggregateTreeListItem> Descendants(AggregateTreeListItem parent)
        {
            foreach (var child in parent.Children)
            {
                yield return child;

                foreach (var grandchild in Descendants(child))
                {
                    yield return grandchild;
                }
            }
        }

        //https://www.codeproject.com/tips/676776/recursion-in-linq
        [JsonIgnore]
        public IEnumerable<AggregateTreeListItem> Decendants { get => Descendants(this); }

        /// <summary>
        /// Keeps AggregatePrice and the override value, and the new item subscribes to its cloned
        /// children through the constructor.
        /// </summary>
        public AggregateTreeListItem Clone() => new AggregateTreeListItem(Variable, ExpenseKindAggregateCode, StackAreaCode, AggregateName, AggregatePrice, Children.Clone(), InputAggregatePrice.Value);

        public void Dispose()
        {
            foreach (var x in Children)
            {
                x.InputAggregatePriceChanged -= ChildrenInputAggregatePriceChanged;
            }
        }
    }
}
