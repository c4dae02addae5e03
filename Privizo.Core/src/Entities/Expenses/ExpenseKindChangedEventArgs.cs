/*
 * Carries the expense kind that was just set, so handlers of the area's change event can read it
 * without querying the area.
 */
using System;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 経費区分変更時にイベントを発行する引数
    /// </summary>
    public class ExpenseKindChangedEventArgs : EventArgs
    {
        public ExpenseKindChangedEventArgs(ExpenseKindEntity expenseKind)
        {
            ExpenseKind = expenseKind;
        }

        /// <summary>
        /// 経費区分Entity Property
        /// </summary>
        public ExpenseKindEntity ExpenseKind { get; }
    }
}
