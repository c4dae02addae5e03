/*
 * What a row takes over from the row it is registered under (or replaces): the corrections that
 * the source fixes for the rows below it, the selection of the expense kind aggregates, and the
 * imported-document source when a row replaces another.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Inheritences
{
    public enum RegistrationInheritationReason
    {
        /// <summary>The row is registered under the source.</summary>
        Stack,
        /// <summary>The row replaces the source.</summary>
        Replace,
    }

    public class RegistrationInheritence
    {
        public RegistrationInheritationReason Reason { get; }
        public IBaseStack Source { get; }
        public StackManager StackManager { get; }
        public bool IsCallUnknownListView { get; }

        /// <summary>The source's imported-document source, which a replacing row takes over.</summary>
        public IPDFSource PDFSource => Reason == RegistrationInheritationReason.Replace ? Util.PDFSourceUtility.GetPDFSourceFromStack(Source) : null;

        public RegistrationInheritence(RegistrationInheritationReason reason, IBaseStack source, StackManager stackManager, bool isCallUnknownListView = true)
        {
            Reason = reason;
            Source = source;
            StackManager = stackManager;
            IsCallUnknownListView = isCallUnknownListView;
        }

        public void Inherit(IBaseStack target)
        {
            InheritCorrections(target);
            if (target is IStack stack && Reason == RegistrationInheritationReason.Replace && Source is IStack source)
            {
                InheritExpenseKindAggregates(stack.ExpenseKindAggregates);
            }
        }

        /// <summary>
        /// Selects on the target the corrections that the source fixes for the rows below it
        /// (a replaced row hands on all its selected ones), and marks them as fixed by the parent.
        /// </summary>
        public void InheritCorrections(IBaseStack target)
        {
            if (!(target is IStack targetStack) || !(Source is IStack source) || ReferenceEquals(target, Source))
            {
                return;
            }
            var inherited = source.Corrections.Where(x => x.IsSelected.Value && (Reason == RegistrationInheritationReason.Replace || x.IsFixedByContext.Value)).ToArray();
            foreach (var correction in targetStack.Corrections)
            {
                var from = inherited.FirstOrDefault(x => x.CorrectionCode.Value == correction.CorrectionCode.Value);
                if (from == null)
                {
                    continue;
                }
                var beforeSelected = correction.IsSelected.Value;
                var beforeFixed = correction.IsFixedByParent.Value;
                var beforeValue = correction.CorrectionValue.Value;
                var isFixed = Reason == RegistrationInheritationReason.Stack;
                UndoRedo.UndoRedo.AddUndo(() =>
                {
                    correction.IsSelected.Value = true;
                    correction.IsFixedByParent.Value = isFixed;
                    correction.CorrectionValue.Value = from.CorrectionValue.Value;
                }, () =>
                {
                    correction.IsSelected.Value = beforeSelected;
                    correction.IsFixedByParent.Value = beforeFixed;
                    correction.CorrectionValue.Value = beforeValue;
                });
            }
        }

        /// <summary>Gives the aggregates the source's selection for the codes both have.</summary>
        public void InheritExpenseKindAggregates(IEnumerable<ExpenseKindAggregateEntity> targetExpenseKindAggregates)
        {
            if (!(Source is IStack source) || targetExpenseKindAggregates == null)
            {
                return;
            }
            foreach (var aggregate in targetExpenseKindAggregates)
            {
                var from = source.ExpenseKindAggregates.FirstOrDefault(x => x.ExpenseKindAggregateCode.Value == aggregate.ExpenseKindAggregateCode.Value);
                if (from == null || from.IsSelected.Value == aggregate.IsSelected.Value)
                {
                    continue;
                }
                var before = aggregate.IsSelected.Value;
                var selected = from.IsSelected.Value;
                UndoRedo.UndoRedo.AddUndo(() => aggregate.IsSelected.Value = selected, () => aggregate.IsSelected.Value = before);
            }
        }
    }
}
